using UnityEngine;

/// <summary>
/// The top bar of the city screen (player name). Its clock is the one stamina regen runs on.
/// </summary>
public class MainFrameTopWindow : SingletonWindow<MainFrameTopWindow>
{
    public MainFrameTopWindow() : base(WindowDef.LayerType.Panel1)
    {
    }

    public override string Bundle
    {
        get
        {
            return "MainFrameTopWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.Register("AnchorTop/lb_name").onClick = new UIEventListener.VoidDelegate(this.OnClickName);
    }

    /// <summary>
    /// Now in unix seconds, corrected by the server time.
    /// </summary>
    public static int GetNowSeconds()
    {
        return (int)Singleton<Clock>.Instance.seconds;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            RefleshName();
        }
    }

    public void RefleshName()
    {
        Find<UILabel>("AnchorTop/lb_name").text = GameData.globalData.name;
    }

    private void OnClickName(GameObject go)
    {
        if (GameData.globalData.canModifyName == 1)
        {
            SingletonWindow<SetNameWindow>.Instance.Open();
        }
    }
}
