using UnityEngine;

/// <summary>
/// The daily sign-in gift, opened after each server time sync: shows the signed days
/// (GameData.signData) and whether today was signed already; once a day it grants the next day's
/// login reward (ConfigLoginRewardData).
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
        this.Register("AnchorCenter/btn_get").onClick = new UIEventListener.VoidDelegate(this.OnClickGet);
    }


    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Refresh();
        }
    }

    // The clock has the server time here, so "today" is the server's day.
    private static bool SignedToday()
    {
        SignData sign = GameData.signData;
        return sign.Login_Reward_TimeStamp != 0 && GameMgr.DiffDay(sign.Login_Reward_TimeStamp) == 0;
    }

    private void Refresh()
    {
        SignData sign = GameData.signData;
        Find<UILabel>("AnchorCenter/lb_day").text = sign.Login_Reward_Day.ToString();
        Find("AnchorCenter/lb_signed").SetActive(SignedToday());
        for (int day = 1; day <= DayCount; day++)
        {
            Find(string.Format("AnchorCenter/Day{0}/got", day)).SetActive(sign.GetDayRewardFlag(day) != 0);
        }
    }

    private void OnClickGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SignData sign = GameData.signData;
        int day = sign.Login_Reward_Day + 1;
        ConfigLoginRewardData reward = ConfigLoginRewardDataMgr.Get(day);
        if (SignedToday() || reward == null)
        {
            TipsWindow.Open("今天的奖励已经领取过了", 0f, 0f);
            return;
        }
        RewardWindow.Grant(reward.item_id, reward.num);
        sign.SetDayRewardFlag(day, 1);
        sign.Login_Reward_Day = day;
        sign.Login_Reward_TimeStamp = MainFrameTopWindow.GetNowSeconds();
        Refresh();
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
