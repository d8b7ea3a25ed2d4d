/*
 * Shows each strengthen prop's current and max level, plus the gold count. Props are taken by
 * index from StrengthenPropIdList, and each one's label path uses index + 1. The static helpers
 * read and write GameData directly, so they work while the window is closed. They and
 * RewardForPurchase go through RefreshAll, which draws only when the window is open.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strengthen levels of the props. "Strengthen all" and gold bought while short are granted
/// here; the statics work while the window is closed.
/// </summary>
public class StrengthenWindow : SingletonWindow<StrengthenWindow>
{
    public StrengthenWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get
        {
            return "StrengthenWindow";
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
            RefreshAll();
        }
    }

    /// <summary>
    /// Every strengthen prop is at its max level.
    /// </summary>
    public static bool IsAllMax()
    {
        // With no strengthen props, the loop never runs and the result is true.
        for (int i = 0, count = ConfigStrengthenDataMgr.GetStrengthenDataCount(); i < count; i++)
        {
            int propId = ConfigStrengthenDataMgr.StrengthenPropIdList[i];
            // Returns false at the first prop below its max level.
            if (GameData.GetPropStrengthenData(propId) < ConfigStrengthenDataMgr.GetMaxStrengthenLv(propId))
            {
                return false;
            }
        }
        return true;
    }

    public static void RewardForStrengthenAllSuc(ConfigPurchaseData data)
    {
        for (int i = 0, count = ConfigStrengthenDataMgr.GetStrengthenDataCount(); i < count; i++)
        {
            int propId = ConfigStrengthenDataMgr.StrengthenPropIdList[i];
            // Sets every prop straight to its max level, whatever its level was.
            GameData.SetPropStrengthenData(propId, ConfigStrengthenDataMgr.GetMaxStrengthenLv(propId));
        }
        // The levels are saved even when the window is missing or closed; only the redraw is
        // skipped.
        if (Instance != null && Instance.IsOpened)
        {
            Instance.RefreshAll();
        }
    }

    /// <summary>
    /// Gold bought when short while strengthening (Action_Strengthen).
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // Grants the bought gold, shows the reward window, then redraws the new gold count.
        List<ItemData> items = RewardWindow.GrantGifts(data);
        SingletonWindow<RewardWindow>.Instance.OpenByType(1, items, ConfigMultilingualDataMgr.Get(89).value);
        RefreshAll();
    }

    public void RefreshAll()
    {
        if (!IsOpened)
        {
            return;
        }
        for (int i = 0, count = ConfigStrengthenDataMgr.GetStrengthenDataCount(); i < count; i++)
        {
            int propId = ConfigStrengthenDataMgr.StrengthenPropIdList[i];
            // Index 0 writes to Prop1, for example as "3/10" for level 3 of 10.
            Find<UILabel>(string.Format("AnchorCenter/Prop{0}/lb_level", i + 1)).text =
                string.Format("{0}/{1}", GameData.GetPropStrengthenData(propId), ConfigStrengthenDataMgr.GetMaxStrengthenLv(propId));
        }
        Find<UILabel>("AnchorTop/lb_gold").text = GameData.gold.ToString();
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
