using System.Reflection;
using UnityEngine;

/// <summary>
/// The newbie guide overlay. The saved step (GameData.guideData.guide_id) names a row of
/// ConfigGuideData; the guide is pending while that row exists (a new save starts at the first step,
/// a finished guide leaves 0). A window calls DoGuiGuide with its Bundle; the overlay shows the step
/// bound to that window, and a tap on it moves the save on to next_id and calls the step's hook.
/// </summary>
public class GuideWindow : SingletonWindow<GuideWindow>
{
    private UILabel lb_tips;
    private ConfigGuideData m_step;

    public GuideWindow() : base(WindowDef.LayerType.Panel5)
    {
    }

    public override string Bundle
    {
        get
        {
            return "GuideWindow";
        }
    }

    public static bool HasNewbieGuide
    {
        get { return CurStep() != null; }
    }

    /// <summary>
    /// The overlay is showing.
    /// </summary>
    public static bool isActive { get; private set; }

    /// <summary>
    /// A guide was started and is not finished yet.
    /// </summary>
    public static bool isGuiding { get; private set; }

    // The dungeon guides do not occur in this game part: the back key is never blocked by them.
    public static bool HasDungeon1Guide { get { return false; } }
    public static bool HasDungeon2Guide { get { return false; } }
    public static bool HasDungeon3Guide { get { return false; } }

    protected override void OnStart()
    {
        base.OnStart();
        this.lb_tips = this.Find<UILabel>("AnchorCenter/lb_tips");
        this.Register("AnchorCenter/Mask").onClick = new UIEventListener.VoidDelegate(this.OnClickMask);
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        isActive = active;
        if (active)
        {
            lb_tips.text = m_step.desc;
        }
    }

    /// <summary>
    /// Shows the current step if it belongs to the window with that bundle.
    /// </summary>
    public static void DoGuiGuide(string bundle)
    {
        ConfigGuideData step = CurStep();
        if (step == null || isActive || step.bundle != bundle)
        {
            return;
        }
        isGuiding = true;
        Instance.m_step = step;
        Instance.Open();
    }

    /// <summary>
    /// The run was quit from the pause box: its step is dropped from the screen and shown again
    /// in the next run.
    /// </summary>
    public static void CheckPauseQuit()
    {
        if (Instance != null && Instance.IsOpened)
        {
            Instance.Close();
        }
    }

    /// <summary>
    /// The skill was clicked in the run: the HUD's step is done.
    /// </summary>
    public void CheckGuideClickSkill()
    {
        if (IsOpened && m_step.bundle == SingletonWindow<HUDWindow>.Instance.Bundle)
        {
            Next();
        }
    }

    private static ConfigGuideData CurStep()
    {
        if (GameData.guideData == null || GameData.guideData.guide_id == 0)
        {
            return null;
        }
        ConfigGuideData[] all = ConfigManager.Rows<ConfigGuideData>();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].id == GameData.guideData.guide_id)
            {
                return all[i];
            }
        }
        return null;
    }

    // A tap on the step presses what it points at: the step's hook, a method of its window.
    private void OnClickMask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ConfigGuideData step = m_step;
        Next();
        WindowManager.IWindow wnd = Singleton<WindowManager>.Instance.Find(step.bundle);
        if (wnd != null && !string.IsNullOrEmpty(step.hook))
        {
            wnd.GetType().GetMethod(step.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(wnd, null);
        }
    }

    // Saves the next step; it shows at once when it is on the same window.
    private void Next()
    {
        string bundle = m_step.bundle;
        GameData.guideData.guide_id = m_step.next_id;
        Close();
        isGuiding = HasNewbieGuide;
        DoGuiGuide(bundle);
    }
}
