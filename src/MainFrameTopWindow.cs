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
}
