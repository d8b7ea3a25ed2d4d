using UnityEngine;

/// <summary>
/// The daily sign-in gift, opened after each server time sync: shows the signed days
/// (GameData.signData) and whether today was signed already.
/// </summary>
public class SignGiftWindow : SingletonWindow<SignGiftWindow>
{
    private const int DayCount = 8;

    public SignGiftWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "SignGiftWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }


    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        SignData sign = GameData.signData;
        // The clock has the server time here, so "today" is the server's day.
        bool signedToday = sign.Login_Reward_TimeStamp != 0 && GameMgr.DiffDay(sign.Login_Reward_TimeStamp) == 0;
        Find<UILabel>("AnchorCenter/lb_day").text = sign.Login_Reward_Day.ToString();
        Find("AnchorCenter/lb_signed").SetActive(signedToday);
        for (int day = 1; day <= DayCount; day++)
        {
            Find(string.Format("AnchorCenter/Day{0}/got", day)).SetActive(sign.GetDayRewardFlag(day) != 0);
        }
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
