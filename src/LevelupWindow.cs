/*
 * Shows one character's name together with its level before and after a level-up. ShowLevelUp
 * stores the three values, then either redraws the window if it is already open or opens it.
 * Opening leads to OnActive, which redraws from the same stored fields, so both paths show the
 * values passed last.
 */
using UnityEngine;

/// <summary>
/// The level-up popup shown when SwitchWindow is not there to play its effect.
/// </summary>
public class LevelupWindow : SingletonWindow<LevelupWindow>
{
    private int m_playerId;
    private int m_levelBefore;
    private int m_levelAfter;

    public LevelupWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "LevelupWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }

    public void ShowLevelUp(int playerId, int levelBefore, int levelAfter)
    {
        m_playerId = playerId;
        m_levelBefore = levelBefore;
        m_levelAfter = levelAfter;
        // If the window is already showing, a second level-up overwrites the labels in place.
        if (IsOpened)
        {
            Refresh();
        }
        else
        {
            Open();
        }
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
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(m_playerId);
        // An id with no character row gives an empty name instead of failing.
        Find<UILabel>("AnchorCenter/lb_name").text = data != null ? data.name : string.Empty;
        Find<UILabel>("AnchorCenter/lb_level_before").text = string.Format("Lv.{0}", m_levelBefore);
        Find<UILabel>("AnchorCenter/lb_level_after").text = string.Format("Lv.{0}", m_levelAfter);
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
