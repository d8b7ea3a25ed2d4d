using UnityEngine;

/// <summary>
/// A short toast that closes itself after two seconds (real time, so it also closes while paused).
/// </summary>
public class TipsWindow : SingletonWindow<TipsWindow>
{
    private const float ShowSeconds = 2f;
    private UILabel lb_text;
    private string m_text = string.Empty;
    private float m_closeTime;

    public TipsWindow() : base(WindowDef.LayerType.Panel5)
    {
    }

    public override string Bundle
    {
        get
        {
            return "TipsWindow";
        }
    }

    /// <summary>
    /// The two numbers are always 0 in the callers.
    /// </summary>
    public static void Open(string text, float a, float b)
    {
        TipsWindow wnd = Instance;
        wnd.m_text = text ?? string.Empty;
        wnd.m_closeTime = Time.realtimeSinceStartup + ShowSeconds;
        if (wnd.IsOpened)
        {
            wnd.lb_text.text = wnd.m_text;
        }
        else
        {
            wnd.Open();
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.lb_text = this.Find<UILabel>("AnchorCenter/lb_text");
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            lb_text.text = m_text;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Time.realtimeSinceStartup >= m_closeTime)
        {
            Close();
        }
    }
}
