using UnityEngine;

/// <summary>
/// The character panel of the current player. The purchase results (character bought, one level,
/// max level) are granted by the statics, which also work while the window is closed.
/// </summary>
public class CharacterWindow : SingletonWindow<CharacterWindow>
{
    // The player OnMaxLevelup was asked for; 0 = the current player.
    private static int s_levelUpPlayerId = 0;

    private UILabel lb_name;
    private UILabel lb_level;

    public CharacterWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get
        {
            return "CharacterWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.lb_name = this.Find<UILabel>("AnchorCenter/lb_name");
        this.lb_level = this.Find<UILabel>("AnchorCenter/lb_level");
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

    /// <summary>
    /// Offers "level to max" for that player (Action_LevelUpMax; granted in RefreshLevelMaxUp):
    /// sdk_logic 0 asks first, 1 asks and buys after 1.6 s unless the box was closed, 2 buys at once.
    /// </summary>
    public static void OnMaxLevelup(int playerId)
    {
        if (GameData.GetPlayerLevel(playerId) >= ConfigPlayerLvDataMgr.GetMaxLv(playerId))
        {
            return;
        }
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get((int)PurchaseDataIdType.purchase_big_baby_upgrade_id);
        if (data == null)
        {
            return;
        }
        s_levelUpPlayerId = playerId;
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
        {
            BuyLevelMax(data);
            return;
        }
        MessageBox.Open(data.name, data.desc, string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, (System.Array args) =>
        {
            BuyLevelMax(data);
        });
        if (ConfigGiftDefaultDataMgr.sdk_logic == 1 && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<LevelResultWindow>.Instance.DelayClickLevelUpMax();
        }
    }

    private static void BuyLevelMax(ConfigPurchaseData data)
    {
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
        PluginRequest.Instance.Purchase(data, string.Empty);
    }

    /// <summary>
    /// A character bought: its gifts (the character, plus any items) are granted.
    /// </summary>
    public static void RefreshCreatePlayer(ConfigPurchaseData data)
    {
        RewardWindow.GrantGifts(data);
        RefreshIfOpened();
    }

    public static void RefreshLevelUp(ConfigPurchaseData data)
    {
        int playerId = LevelUpPlayerId();
        int level = GameData.GetPlayerLevel(playerId);
        if (level < ConfigPlayerLvDataMgr.GetMaxLv(playerId))
        {
            GameData.SetPlayerLevel(playerId, level + 1);
        }
        RefreshIfOpened();
    }

    public static void RefreshLevelMaxUp(ConfigPurchaseData data)
    {
        int playerId = LevelUpPlayerId();
        GameData.SetPlayerLevel(playerId, ConfigPlayerLvDataMgr.GetMaxLv(playerId));
        s_levelUpPlayerId = 0;
        RefreshIfOpened();
    }

    private static int LevelUpPlayerId()
    {
        return s_levelUpPlayerId != 0 ? s_levelUpPlayerId : GameData.globalData.curPlayerId;
    }

    private static void RefreshIfOpened()
    {
        if (Instance != null && Instance.IsOpened)
        {
            Instance.Refresh();
        }
    }

    private void Refresh()
    {
        int playerId = GameData.globalData.curPlayerId;
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(playerId);
        lb_name.text = data != null ? data.name : string.Empty;
        lb_level.text = string.Format("Lv.{0}", GameData.GetPlayerLevel(playerId));
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
