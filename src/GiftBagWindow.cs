/*
 * Runs a popup that offers one configured gift bag at a time, bought either through the platform
 * purchase plugin or by spending the in-game item 1. CheckOpen applies the popup-frequency, quota,
 * progress, ownership and location rules and stores the chosen bag in _giftDefaultData and
 * _currId. When the window activates, OnActive calls _OpenByPurchaseData, which builds a
 * GiftContent, lays out the widgets through Refresh and calls Open; Open then records the showing
 * under a key made from the bag id and the device identifier. The purchase handlers grant items,
 * update buy counters and open the reward window, and Close runs the close callback and tears down
 * the spawned item views.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton popup on layer Panel5. Its fields hold the state of a single bag, so CheckOpen must
/// store a bag before the window opens, or OnActive closes it again at once.
/// </summary>
public class GiftBagWindow : SingletonWindow<GiftBagWindow>
{
    public enum GiftBagType
    {
        GiftBagType_HappyPlay = 1,       //快乐套装
        GiftBagType_Four_Brothers = 2,   //四骰子兄弟
        GiftBagType_Lucky = 3,           //哈皮
        GiftBagType_BigBaby = 4,         //小的陶子
        GiftBagType_Invented = 5,         //新品降时礼包
        GiftBagType_Six_Brothers = 6,     //六骰子兄弟
        GiftBagType_Daimond = 7,          //宝石礼包（补充石）
        GiftBagType_Money = 8,            //金币礼包（补充币
        GiftBagType_MaxLvFast = 9,         //满级升级礼包
        GiftBagType_MaxStrengthenFast = 10, //强化升级礼包

        GiftBagType_TeHui = 11,            //特惠礼包

        GiftBagType_CZ_FourBrothers = 12,    //超值大礼包_大陶
        GiftBagType_CZ_Lucky = 13,           //超值大礼包_波比
        GiftBagType_CZ_BigBaby = 14,         //超值大礼包_炼金陶
        GiftBagType_CZ_JueSe = 15,           //超值礼包(角色)
        GiftBagType_CZ_MaxLvFast = 16,         //超值礼包(升级)
        GiftBagType_CZ_MaxStrengthenFast = 17, //超值礼包(强化)

        GiftBagType_CZ_Invented = 18,         //超值礼包(新品)
    };

    //=================礼包配置表================
    private int _currId = 0;
    /// <summary>
    /// Invoked at most once, from Close, and only when no purchase succeeded during this showing.
    /// It is then set to null.
    /// </summary>
    private Action _onClose;
    /// <summary>
    /// Runs only when the RewardWindow opened by the generic branch of BuyGiftBagSuc is closed.
    /// </summary>
    private Action _onSuc;

    /// <summary>
    /// Pending bag set by CheckOpen and cleared at the end of Close. OnActive treats null as
    /// nothing to show and closes the window.
    /// </summary>
    private GiftDefaultData _giftDefaultData = null;

    // initial gift
    private GiftContent _currGift = null;

    // all gifts to be presented to player
    private List<GiftContent> _giftContentList = new List<GiftContent>();

    /// <summary>
    /// Resolved from the UI config's purchase_id in _OpenByPurchaseData. It may be null for bags
    /// with cost_type 1, and Refresh then takes its single-character layout branch.
    /// </summary>
    private ConfigPurchaseData _purchaseData;

    //=================礼包配置表================

    private UILabel lb_price;
    private UILabel lb_init_price;
    private UILabel lb_price_new;
    private UISprite title;

    private UILabel lb_ok;
    private GameObject btn_ok;
    private GameObject btn_close;
    private UITexture sp_pic;
    private UISprite sp_dec;
    private GameObject sp_bg;

    private UITexture bg;

    private GameObject btn_buy;

    private GameObject m_effect;

    private GameObject libaogugu_effect;

    private GameObject itemTemplate;
    private List<RewardWindow.RewardItem> rewardItemList = new List<RewardWindow.RewardItem>();

    /// <summary>
    /// Start positions for item icons, indexed by layoutIndex in Refresh. That index is the item
    /// count minus one, capped at 4; entry 0 places a single icon higher, at y 120.
    /// </summary>
    private Vector3[] initPos = new Vector3[]
        {
            new Vector3(0, 120, 0), 
            new Vector3(90, 45, 0),
            new Vector3(48, 45, 0),
            new Vector3(-80, 45, 0), 
            new Vector3(-80, 45, 0),
        };

    /// <summary>
    /// Per-item step for the same layout index. All y steps are zero, so every row shares one
    /// height even though Refresh multiplies y by i / 5.
    /// </summary>
    private Vector2[] interval = new Vector2[]
        {            
            new Vector2(0, 0), 
            new Vector2(90, 0),
            new Vector2(90, 0),
            new Vector2(85, 0),
            new Vector2(80, 0),
        };

    public GiftBagWindow()
        : base(WindowDef.LayerType.Panel5)
    {
     
    }

    /// <summary>
    /// Asset bundle name. OnActive also passes it to the newbie guide as the window key.
    /// </summary>
    public override string Bundle
    {
        get
        {
            return "GiftBagWindow";
        }
    }
    /// <summary>
    /// When positive, this is a real-time stamp: OnUpdate shows the close button once TimeMax
    /// seconds have passed since it, then resets the stamp to 0.
    /// </summary>
    float m_lastTime = 0;						//角色选择解锁时间
    float TimeMax = 3;
    /// <summary>
    /// Reset to false on every activation and set to true by BuyGiftBagSuc. While it is true, Close
    /// skips _onClose.
    /// </summary>
    bool isPurchaseSuc = false;
    /// <summary>
    /// Calls OnDestroy on an existing instance, which zeroes the open counts of bags that pop up
    /// once per login. Free does the same.
    /// </summary>
    public static void Init()
    {
        if (Instance != null) Instance.OnDestroy();
    }

    //不会及时清理内存
    public static void Free()
    {
        if (Instance != null) Instance.OnDestroy();
    }

    public override void Open()
    {
        // If the window is not already open, callbacks left over from an earlier showing are
        // dropped. Open(Action) sets its callbacks and then calls the base Open directly, so it
        // does not pass through this reset.
        if (!IsOpened)
            _onClose = _onSuc = null;
        base.Open();
        // Activation closes a bag it cannot show, which clears its data: nothing was shown.
        if (_giftDefaultData == null)
            return;
   
        // PopupFreq 1 means once per login. Each showing increments open_times, which CheckOpen
        // checks, and OnDestroy zeroes it. A missing record is created with the current Clock
        // seconds and a count of 1.
        if (_giftDefaultData.PopupFreq == 1)
        {
            string giftBagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);

            Logger.Debug("Open giftbadid == " + giftBagId);

            GiftBagData data = GameData.GetGiftBagDataById(giftBagId);
            if (data != null)
            {
                ++data.open_times;
                Logger.Debug("data.open_times == " + data.open_times);
                GameData.SetGiftBagData(giftBagId, data.open_times);
            }
            else
            {
                GameData.SetGiftBagData(giftBagId, (int)Clock.Instance.seconds, 1);
            }
        }
        else if (_giftDefaultData.PopupFreq == 2)
        {
            string giftBagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);
            GiftBagData data = GameData.GetGiftBagDataById(giftBagId);

            if (data != null)
            {
                if (GameMgr.DiffDay(data.open_timestamp) == 0)
                {
                    ++data.open_times;
                    GameData.SetGiftBagData(giftBagId, data.open_times);
                }
                else
                {
                    GameData.SetGiftBagData(giftBagId, (int)Clock.Instance.seconds, 1);
                }
            }
            else
            {
                GameData.SetGiftBagData(giftBagId, (int)Clock.Instance.seconds, 1);
            }
        }

        // Analytics event named after the bag's gift_name. It needs _currGift, which
        // _OpenByPurchaseData builds before it calls Open.
        PluginRequest.Instance.OnEvent("礼包_"+ _currGift._uiData.gift_name+"弹出");
    }

    private static Action<Array> md;
    /// <summary>
    /// Caches the widgets by their hierarchy path and wires both the OK button and the buy button
    /// to OnBuy. The item template is hidden so that only the clones made by Refresh are visible.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        itemTemplate = Find("AnchorCenter/Panel/Item");
        itemTemplate.SetActive(false);

        lb_price = Find<UILabel>("AnchorCenter/Panel/lb_price");
        lb_init_price = Find<UILabel>("AnchorCenter/Panel/lb_init_price");
        lb_price_new = Find<UILabel>("AnchorCenter/Panel/lb_price_new");
        title = Find<UISprite>("AnchorCenter/Panel/BG/title");

        lb_ok = Find<UILabel>("AnchorCenter/Panel/BtnOk/Label");
        sp_pic = Find<UITexture>("AnchorCenter/Panel/BG/pic");
        sp_dec = Find<UISprite>("AnchorCenter/Panel/BG/dec");
        sp_bg = Find("AnchorCenter/Panel/BG/title/bg");
        bg = Find<UITexture>("AnchorCenter/Panel/BG");

        btn_ok = Find("AnchorCenter/Panel/BtnOk");
        btn_close = Find("AnchorCenter/Panel/btn_close");
        libaogugu_effect = Find("AnchorCenter/Panel/BtnOk/ui_libaogugu_effect01");

        btn_buy = Find("AnchorCenter/Panel/btn_buy");

        Register(btn_ok).onClick = OnBuy;
        Register("AnchorCenter/Panel/btn_close").onClick = OnClose;
        Register(btn_buy).onClick = OnBuy;

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // A stamp of 0 means the timer is idle. For example, with a stamp of 10.0 and a current
        // time of 13.2, dt is 3.2, which is at least 3, so the close button appears and the timer
        // stops.
        if (m_lastTime > 0)
        {
            float dt = Time.realtimeSinceStartup - m_lastTime;
            if (dt >= TimeMax)
            {
                m_lastTime = 0;
                ShowCloseBtn();
            }
        }
    }

    private void OnBuy(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("onBuy");
        // cost_type 0 is paid through the purchase plugin. Any other value is paid by spending
        // item 1 in-game.
        if (_currGift._uiData.cost_type == 0)
        {
            BuyGiftBag();
        }
        else
        {
            BuyGiftByDiamond();
        }
    }

    public void BuyGiftBag()
    {
        // Purchase id 40060701 is granted immediately, without the plugin, and the window closes.
        // Every other id is handed to PluginRequest.Purchase with the Action_BuyGiftBag tag, and
        // this method grants nothing itself on that path. CurPurchaseData is set on both paths
        // because BuyGiftBagSuc reads it rather than _purchaseData.
        if (_purchaseData.id == 40060701)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;
            BuyGiftBagSuc();
            Close();
        }
        else
        {
            ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;

            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyGiftBag;
            PluginRequest.Instance.Purchase(_purchaseData,string.Empty);
        }
    }

    /// <summary>
    /// uiData.price is a string in hundredths, so dividing it by 100 gives the amount of item 1
    /// needed; for example, "3000" needs 30.
    /// </summary>
    public void BuyGiftByDiamond()
    {
        Logger.Debug(string.Format("_giftDefaultData.id == {0} price = {1}", _giftDefaultData.Id,_currGift._uiData.price));

        int cur = GameData.GetItemNum(1);
        // With enough of item 1, the bag is settled at once: BuyPlayerBagSuc deducts the amount
        // and shows the reward, then the window closes.
        if (cur >= int.Parse(_currGift._uiData.price) / 100)
        {
            BuyPlayerBagSuc();
            Close();
        }
        else
        {
            ConfigTipsData tips = null;
            ConfigMultilingualData regult = null;

            tips = ConfigTipsDataMgr.Get(10024);

            // Looks up a purchase bound to item 1 that covers the shortfall. For example, a price
            // of "3000" with 12 held asks for 18. An id of 0 or a missing config sends the flow to
            // the shop prompt below.
            int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1,(int.Parse(_currGift._uiData.price) / 100) - cur);
            ConfigPurchaseData nowCpd = ConfigPurchaseDataMgr.Get(purchaseId);

            // Inside the purchase-bind time window, the shortfall is offered directly, and
            // sdk_logic chooses how the purchase is started. Outside that window, the player is
            // sent to the shop.
            if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds) && purchaseId != 0 && nowCpd != null)
            {
               
                regult = ConfigMultilingualDataMgr.Get(19);
                // Mode 0 shows a confirmation box whose OK callback starts the purchase. Literal
                // "\\n" sequences in the tip text become real line breaks, and the button shows
                // nowCpd.price / 100 followed by text 19.
                if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                {
                    MessageBox.Open(tips.caption, string.Format(tips.content,nowCpd.name,nowCpd.name,nowCpd.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", nowCpd.price / 100, regult.value),
                      null,
                      MessageBox.Mode.Ok,
                      (args) =>
                      {
                          ConfigPurchaseDataMgr.CurPurchaseData = nowCpd;
                          PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
                          PluginRequest.Instance.Purchase(nowCpd, string.Empty);
                      },
                      null);

                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                {
                    // Mode 1 shows the same box without the line-break replacement. Independently
                    // of the box, it also sets CurPurchaseData and schedules
                    // DelayClickBuyPlayerBag, which requests the purchase after 1.6 seconds.
                    MessageBox.Open(tips.caption, string.Format(tips.content, nowCpd.name, nowCpd.name, nowCpd.GetFirstItemNum()), string.Format("￥ {0}{1}", nowCpd.price / 100, regult.value),
                      null,
                      MessageBox.Mode.Ok,
                      (args) =>
                      {
                          ConfigPurchaseDataMgr.CurPurchaseData = nowCpd;
                          PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
                          PluginRequest.Instance.Purchase(nowCpd, string.Empty);
                      },
                      null);

                    ConfigPurchaseDataMgr.CurPurchaseData = nowCpd;
                    DelayClickBuyPlayerBag();
                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                {
                    // Mode 2 skips the box and requests the purchase immediately.
                    ConfigPurchaseDataMgr.CurPurchaseData = nowCpd;
                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
                    PluginRequest.Instance.Purchase(nowCpd, string.Empty);
                }

            }
            else
            {    
                // The OK button of this box switches an open ShopWindow to the Diamond tab, or
                // opens the shop on that tab. If no ShopWindow instance exists, it does nothing.
                MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value,
                     null,
                     MessageBox.Mode.Ok,
                     (args) =>
                     {
                         if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                         {
                             SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                         }
                         else if(SingletonWindow<ShopWindow>.Instance != null)
                         {
                             SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                         }
                     },
                     null);
            }
            
        }
    }

    /// <summary>
    /// Grants a completed bag purchase. It reads ConfigPurchaseDataMgr.CurPurchaseData, so that
    /// must be set beforehand. It also sets isPurchaseSuc so that Close does not run _onClose.
    /// </summary>
    public void BuyGiftBagSuc()
    {
        isPurchaseSuc = true;
        PluginRequest.Instance.OnEvent("礼包_" + _currGift._uiData.gift_name + "购买成功");

        // Buy counter keyed by the bundle id alone, with no device suffix. CheckOpenContent reads
        // it for quota type 1.
        GameData.SetGiftBagDataBuyNum(string.Format("{0}", _giftDefaultData.BundleId), 1);

        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.CurPurchaseData; 

        // Diamond-priced purchases are settled locally: every listed item is added, price / 100 of
        // item 1 is deducted, and the same amount is passed to AddSpeedDiamond.
        if (purchaseData.price_type == (int)PurchaseType.Diamond)
        {
            List<ConfigPurchaseData.GiftData> items = purchaseData.GetGiftItems();
            if (items != null)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    GameData.AddItem(items[i].base_id, items[i].num);
                }
            }

            GameData.SetItemNum(1, GameData.GetItemNum(1) - purchaseData.price / 100);
            GameData.AddSpeedDiamond(purchaseData.price / 100);
        }

        // Only the first gift item is inspected. A DoubleGold item sets doublegold_infinite to 2,
        // the value CheckOpenContent compares against.
        if (purchaseData.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData firstGiftData = purchaseData.GetGiftItems()[0];
            //购买双倍金币
            if (firstGiftData.base_id == (int)ItemType.DoubleGold)
            {
                GameData.globalData.doublegold_infinite = 2;
            }
        }

        // The two new-gift ids set tili_infinite to 1, and an open shop refreshes. After this,
        // CheckOpenContent and _OpenByPurchaseData refuse normal_gift bags whose first item id is
        // 11.
        if (purchaseData.id == (int)PurchaseDataIdType.purchase_new_gift_id ||
            purchaseData.id == (int)PurchaseDataIdType.purchase_new_gift_WeChat_id)	// 新手礼包或者微信礼包
        {
            GameData.globalData.tili_infinite = 1;

            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened) SingletonWindow<ShopWindow>.Instance.RefreshAll();
        }
        else if(purchaseData.id == (int)PurchaseDataIdType.purchase_wowa_gift_id)	// 购买水娃成功
        {
            PluginRequest.Instance.OnEvent("角色购买", "购买水娃成功");
        }

        // For purchase_package_id, the items from index 1 onward are added. The first item id is
        // instead set as a player at level 1.
        if ((int)PurchaseDataIdType.purchase_package_id == purchaseData.id)
        {
            List<ConfigPurchaseData.GiftData> items = purchaseData.GetGiftItems();
            if (items != null)
            {
                for (int i = 1; i < items.Count; ++i)
                {
					GameData.AddItem(items[i].base_id, items[i].num);
                }

                GameData.SetPlayerLevel(purchaseData.GetFirstItemId(),1);
            }
        }
        else if (purchaseData.id != (int)PurchaseDataIdType.purchase_skill_gift_first_id &&
                 purchaseData.id != (int)PurchaseDataIdType.purchase_skill_gift_second_id)
        {
            if (purchaseData.quota != (int)PurchaseQuotaType.eType_LifeNoLimit)
            {
                PurchaseData pd = GameData.GetPurchaseDataById(purchaseData.id);
                if (pd != null)
                {
                    // A purchase on the same day as buy_timestamp increments buy_num. A purchase
                    // on an earlier day, or with no record, restarts the count at 1 with the
                    // current seconds.
                    if (GameMgr.DiffDay(pd.buy_timestamp) == 0)
                    {
                        ++pd.buy_num;

                        GameData.SetPurchaseData(pd.purchase_id, pd.buy_num);
                    }
                    else
                    {
                        GameData.SetPurchaseData(pd.purchase_id, (int)Clock.Instance.seconds, 1);
                    }
                }
                else
                {
                    GameData.SetPurchaseData(purchaseData.id, (int)Clock.Instance.seconds, 1);
                }
            }

            // The upgrade purchase lifts the current player to its configured maximum level. It
            // then plays the SwitchWindow effect if that instance exists; otherwise it shows the
            // level-up window with the levels before and after.
            if (purchaseData.id == (int)PurchaseDataIdType.purchase_big_baby_upgrade_id)
            {
                int maxLvBefore = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
                int maxLvAfter = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
                GameData.SetPlayerLevel(GameData.globalData.curPlayerId, maxLvAfter);

                if (SingletonWindow<SwitchWindow>.Instance != null)
                {
                    SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();

                }
                else if (SingletonWindow<LevelupWindow>.Instance != null)
                {
                    SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(GameData.globalData.curPlayerId, maxLvBefore, maxLvAfter);

                }

            }
            else if (purchaseData.id == (int)PurchaseDataIdType.purchase_big_baby_strengthen_id)
            {
                // The strengthen purchase sets every prop in StrengthenPropIdList to its maximum
                // strengthen level. Open strengthen and main windows are then refreshed.
                int propStrenthenDataCount = ConfigStrengthenDataMgr.GetStrengthenDataCount();
                for (int i = 0; i < propStrenthenDataCount; ++i)
                {
                    GameData.SetPropStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], 
                                                   ConfigStrengthenDataMgr.GetMaxStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
                }
                if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                {
                    SingletonWindow<StrengthenWindow>.Instance.RefreshAll();
                }
                if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
                {
                    SingletonWindow<MainWindow>.Instance.PlayEffect();
                    SingletonWindow<MainWindow>.Instance.ShowStrengthenTips(false);
                }

            }
            else
            {
                // Generic purchase: RewardWindow opens in mode 3 without a list. _onSuc runs only
                // when that window closes, so the caller hears of success after the reward is
                // dismissed.
                SingletonWindow<RewardWindow>.Instance.Open(3,
                                                        null,
                                                        ConfigMultilingualDataMgr.Get((int)(TextForMatType.TextForMat_GetReward)).value,
                                                        String.Empty);


                SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() => {

                    if (_onSuc != null)
                    {
                        _onSuc();
                    }
                });
            }
        }
        else if (purchaseData.id == (int)PurchaseDataIdType.purchase_skill_gift_first_id || purchaseData.id == (int)PurchaseDataIdType.purchase_skill_gift_second_id)
        {
            // Skill gifts unlock player ids at level 1 if they are not yet owned, and grant
            // nothing for players already owned. Other items are added and reported to analytics.
            List<ConfigPurchaseData.GiftData> items = purchaseData.GetGiftItems();
            if (items != null)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    if (ConfigPlayerDataMgr.IsPlayer(items[i].base_id))
                    {
                        if (GameData.GetPlayerLevel(items[i].base_id) <= 0)
                            GameData.SetPlayerLevel(items[i].base_id, 1);
                    }
                    else if (!ConfigPlayerDataMgr.IsPlayer(items[i].base_id))
						{
							GameData.AddItem(items[i].base_id, items[i].num);

							ConfigItemData configItem = ConfigItemDataMgr.Get(items[i].base_id);
							PluginRequest.Instance.GetItem(items[i].base_id.ToString(), configItem.name, items[i].num, "充值获得");
						}
                }

            }
        }

        // After any grant, Buy_Player_Flag is set if the player of any type-1 login reward is now
        // owned. The loop stops at the first match.
        List<ConfigLoginRewardData> pRewardData = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
        for (int i = 0; i < pRewardData.Count; i++)
        {
            if (pRewardData[i].type == 1 && GameData.GetPlayerLevel(pRewardData[i].item_id) >= 1)
            {
                GameData.signData.Buy_Player_Flag = 1;
                break;
            }
        }


        // Lets listeners react to the changed bag state.
        if (GameAction.giftBagChangeAction != null)
        {
            GameAction.giftBagChangeAction();
        }
    }

    /// <summary>
    /// Settles a bag paid with item 1: it deducts price / 100, unlocks uiData.item[0] at level 1 if
    /// not yet owned, and shows that id in RewardWindow mode 1. It does not check the balance
    /// itself.
    /// </summary>
    public void BuyPlayerBagSuc()
    {
        GameData.SetItemNum(1, GameData.GetItemNum(1) - int.Parse(_currGift._uiData.price) / 100);

        GameData.AddSpeedDiamond(int.Parse(_currGift._uiData.price) / 100);

        PluginRequest.Instance.ConsumeItem("1", "钻石", int.Parse(_currGift._uiData.price) / 100, "友情角色购买");

        // Only the first configured item is unlocked and shown, even when uiData.item lists
        // several.
        int id = _currGift._uiData.item[0];
        if (GameData.GetPlayerLevel(id) <= 0)
        {
            GameData.SetPlayerLevel(id, 1);
        }

		ConfigPlayerData configPlayer = ConfigPlayerDataMgr.Get(id);
		if(configPlayer != null)
		{
			PluginRequest.Instance.OnEvent("角色购买", "购买" + configPlayer.name + "成功");
		}

        pbRewardItemList itemList = new pbRewardItemList();
        pbRewardItem item = new pbRewardItem();
        item.base_id = _currGift._uiData.item[0];
        item.num = 1;
        itemList.reward_list.Add(item);

        SingletonWindow<RewardWindow>.Instance.Open(1,
                                                    itemList,
                                                    ConfigMultilingualDataMgr.Get((int)(TextForMatType.TextForMat_GetReward)).value,
                                                    String.Empty);
    }

    /// <summary>
    /// Adds the items of a finished top-up purchase and reports each one that has an item config,
    /// then settles the bag through BuyPlayerBagSuc. The added items therefore arrive before the
    /// deduction.
    /// </summary>
    public void ReveiceForBuyPlayerBag(ConfigPurchaseData m_cpd)
    {
        List<ConfigPurchaseData.GiftData> items = m_cpd.GetGiftItems();
        if (items != null)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                GameData.AddItem(items[i].base_id, items[i].num);
                ConfigItemData configItem = ConfigItemDataMgr.Get(items[i].base_id);
                if (configItem != null)
                {
					PluginRequest.Instance.GetItem(items[i].base_id.ToString(), configItem.name, items[i].num, "充值获得");
                }
            }
        }

        BuyPlayerBagSuc();
    }

    private void OnClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("OnClose()");

        // Analytics close event, sent before Close so that _currGift is still available.
        PluginRequest.Instance.OnEvent("礼包_" + _currGift._uiData.gift_name + "关闭");

        Close();
    }

    /// <summary>
    /// Order matters here: the base close runs first, then the close callback (once, and only
    /// without a successful purchase), then the finger effect and the spawned item views are
    /// destroyed, so the next Refresh starts from an empty rewardItemList.
    /// </summary>
    public override void Close()
    {
        base.Close();

        Logger.Debug("Close()");

        if (_onClose != null && isPurchaseSuc == false)
        {

            Logger.Debug("_onClose()");

            _onClose();
            _onClose = null;
        }

        if (m_effect != null)
        {
            GameObject.Destroy(m_effect);
            m_effect = null;
        }

        if (rewardItemList.Count > 0)
        {
            for (int i = 0; i < rewardItemList.Count; ++i)
            {
                rewardItemList[i].Destroy();
            }
            rewardItemList.Clear();
            // Releases assets left unreferenced after the item views are destroyed.
            Resources.UnloadUnusedAssets();
        }

        // With no pending bag, a later activation that is not preceded by a new CheckOpen closes
        // itself in OnActive.
        _giftDefaultData = null;
    }

    /// <summary>
    /// Walks local indices 0 to giftDefaultLocalId - 1 and zeroes the open count of every
    /// once-per-login bag, so CheckOpen lets each of them show again. The key is built from the
    /// index i, so it matches the key written in Open (built from Id) when a bag's Id equals its
    /// index.
    /// </summary>
    public void OnDestroy()
    {
        Logger.Debug("OnDestroy");
        // clear record for all gift bags that pops up each login
        for (int i = 0, count = ConfigGiftDefaultDataMgr.giftDefaultLocalId; i < count; ++i)
        {
            GiftDefaultData data = ConfigGiftDefaultDataMgr.GetDefaultData(i);
            if (data != null && data.PopupFreq == 1)
            {
                Logger.Debug("giftbadid == " + string.Format("{0}_{1}", i, SystemInfo.deviceUniqueIdentifier));
                GameData.SetGiftBagData(string.Format("{0}_{1}", i,SystemInfo.deviceUniqueIdentifier), 0);
            }
        }
    }
   
    public void Open(Action onClose,Action onSuc)
    {
        // _onSuc is set afterward because Open(onClose) resets it to null.
        Open(onClose);
        _onSuc = onSuc;
    }

    public void Open(Action onClose)
    {
        // Sets the callbacks and then calls the base Open directly, bypassing this class's Open
        // override and its callback reset.
        _onClose = onClose;
        _onSuc = null;
        base.Open();
    }

    protected override void OnActive(bool active)
    {
        // On each activation, isPurchaseSuc is reset. If a bag is pending, its content is built
        // and shown, the button pulse starts, and the newbie guide is triggered when one is
        // waiting; with no bag pending, the window closes.
        base.OnActive(active);
        if (active)
        {
            Logger.Debug("_giftDefaultData.BundleId == " + (_giftDefaultData != null ? _giftDefaultData.BundleId : 0));

            isPurchaseSuc = false;
            ConfigGiftBagUIData uiData = _giftDefaultData != null ? ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId) : null;
       
            if (_giftDefaultData != null)
            {
                _OpenByPurchaseData();
           
                // The coroutine loops with no exit, playing the OK button animation every 5
                // seconds.
                StartCoroutine(PlayButtonEffect());
                if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
                {
                    GuideWindow.DoGuiGuide(Bundle);
                }
            }
            else
            {
                Close();
            }
        }
    }
    /// <summary>
    /// Resolves the UI and purchase config for the pending bag, picks the content id and builds
    /// _currGift. It closes the window instead when the bag cannot be shown: a missing plugin
    /// purchase, id 11 while tili_infinite is positive, content that is not normal_gift, or a
    /// chosen character already owned. Otherwise it calls Refresh and then Open.
    /// </summary>
    private void _OpenByPurchaseData()
    {
        ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId);
        _purchaseData = ConfigPurchaseDataMgr.Get(uiData.purchase_id);

        if (_purchaseData == null && uiData.cost_type == 0)
        {
            Logger.Warning("purchaseData == null, ConfigGiftBagData id is {0}", _giftDefaultData.Id);
            Close();
            return;
        }
       
        // hasGift means already owned. It stays true unless a GiftContent is built below.
        bool hasGift = true;
        int content_baseId = 0;                 //显示的ID

        _currGift = null;
        if (_purchaseData != null && uiData.cost_type == 0)
        {

            // Item bags paid through the plugin must have normal_gift content, and their first
            // item id becomes the content id.
            if (uiData.content_type != 1)
            {
                String content_type = _purchaseData.GetItemIdToString();
                if (content_type == "normal_gift")
                {
                    content_baseId = _purchaseData.GetFirstItemId();     //强制购买的id表示类型   物品：12
                    if (content_baseId == 11 && GameData.globalData.tili_infinite > 0)
                    {
                        Logger.Warning("已经拥有无限体力");
                        Close();
                        return;
                    }
                   
                }
                else
                {
                    Logger.Warning("{0} 不是normal_gift ",_giftDefaultData.BundleId);
                    Close();
                    return;
                }
            }
            else if (uiData.content_type == 1)                       //当这个礼包是角色的时候 content_baseId 只能是礼包对应的角色  
            {
               
                // Character bags pick the last unowned entry of uiData.item. For example, with
                // items A, B and C and only B owned, C is chosen. The id stays 0 when all are
                // owned.
                for (int i = 0; i < uiData.item.Length; ++i)
                {
                    if (GameData.GetPlayerLevel(uiData.item[i]) <= 0)
                    {
                        content_baseId = uiData.item[i];
                    }
                }

            }
           

        }
        else if(uiData.cost_type == 1  && uiData.content_type == 1)
        {
            // Character bags with cost_type 1 always select item[0], owned or not; the ownership
            // test below then decides.
            content_baseId = uiData.item[0];
            
        }
        else if (uiData.content_type == 1)                           //多个角色兑换   只针对花钻石的礼包
        {
           
            for (int i = 0; i < uiData.item.Length; ++i)
            {
                if (GameData.GetPlayerLevel(uiData.item[i]) <= 0)
                {
                    content_baseId = uiData.item[i];
                }
            }

        }

        // For character bags, the chosen id must still be unowned, or the bag counts as owned and
        // the window closes. Other bags always build content. A GiftContent type of 1 marks a
        // character bag.
        if (uiData.content_type == 1)
        {
            if (GameData.GetPlayerLevel(content_baseId) <= 0)
            {
                hasGift = false;
                _currGift = new GiftContent(content_baseId, uiData.purchase_id, 1, 0, uiData, _giftDefaultData.ButtonStyle, _giftDefaultData.PriceStyle, _giftDefaultData.AnniuStyle);
              
            }
        }
        else
        {
            hasGift = false;
            _currGift = new GiftContent(content_baseId, uiData.purchase_id, 0, 0, uiData, _giftDefaultData.ButtonStyle, _giftDefaultData.PriceStyle, _giftDefaultData.AnniuStyle);
        }

      
        if (!hasGift)
        {
           
            Refresh();
            // open the window
            Open();
        }
        else
        {
            Logger.Warning("已拥有:{0}", _giftDefaultData.Id);
            Close();
            return;
           
        }
    }

    /// <summary>
    /// Fills the widgets from _currGift. With purchase data, it clones one item view per gift item
    /// and shows the plugin price labels; UI ids 10002, 10003, 10005, 10010 and 10011 get no item
    /// views. Without purchase data, it shows the single character uiData.item[0] with the in-game
    /// price. Clones go into rewardItemList so that Close can destroy them.
    /// </summary>
    public void Refresh()
    {
        if (_purchaseData != null)
        { 
            int itemCount = _purchaseData.GetGiftItems() != null ? _purchaseData.GetGiftItems().Count : 0;
            // Examples of the layout index: 1 item gives 0, 3 items give 2, and 5 or more give 4.
            // Zero items give -1, and the loop below then does not run.
            int layoutIndex = itemCount >= 5 ? 4 : itemCount - 1;

        if (_currGift._uiData.id != 10002
            && _currGift._uiData.id != 10003
            && _currGift._uiData.id != 10005
            && _currGift._uiData.id != 10010
            && _currGift._uiData.id != 10011
            )
        {
            for (int i = 0; i < itemCount; i++)
            {
                GameObject itemObj = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
                itemObj.name = string.Format("Item{0}", i);
                if (_currGift._uiData.id != 10001)
                {
                    // Icons are spaced along x as initPos.x + interval.x × (i % 5). For example, 3
                    // items use index 2, giving x values of 48, 138 and 228 at y 45.
                    itemObj.transform.localPosition = new Vector3(initPos[layoutIndex].x + interval[layoutIndex].x * (i % 5),
                                                                                    initPos[layoutIndex].y + interval[layoutIndex].y * (i / 5),
                                                                                    initPos[layoutIndex].z);
                }
                else
                {
                    // UI id 10001 uses the same x positions with a fixed y of 160.
                    itemObj.transform.localPosition = new Vector3(initPos[layoutIndex].x + interval[layoutIndex].x * (i % 5),
                                                                                   160f,
                                                                                   initPos[layoutIndex].z);
                }
                itemObj.SetActive(true);
                pbRewardItem pbItem = new pbRewardItem();
                pbItem.base_id = _purchaseData.GetGiftItems()[i].base_id;
                pbItem.num = _purchaseData.GetGiftItems()[i].num;

                RewardWindow.RewardItem rItem = new RewardWindow.RewardItem(itemObj, pbItem);
                rewardItemList.Add(rItem);

                itemObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }


        }

        // An empty price string hides the label. Otherwise, the label shows only when btn_flag is
        // non-zero, because style 0 already puts the price into the button text.
        if (_currGift.lb_price == string.Empty)
        {
            lb_price.gameObject.SetActive(false);
        }
        else
        {
            lb_price.gameObject.SetActive(_currGift.btn_flag != 0);
            lb_price.text = _currGift.lb_price;
                
         
            // price_flag 2 dims the label; flags 0 and 1 leave it fully opaque.
            if (_currGift.price_flag == 0)
            {
                lb_price.alpha = 1;
            }
            if (_currGift.price_flag == 1)
            {
                lb_price.alpha = 1;

            }
            else if (_currGift.price_flag == 2)
            {
                    lb_price.alpha = 0.7058824f;

            }


        }

        if (_currGift.lb_init_price == string.Empty)
        {
            lb_init_price.gameObject.SetActive(false);
        }
        else
        {
            // The original-price text and alpha are still prepared, but the label stays hidden in
            // this branch.
            lb_init_price.text = _currGift.lb_init_price;
            lb_init_price.gameObject.SetActive(false);
               


            Logger.Debug("_currGift.price_flag = " + _currGift.price_flag);
            if (_currGift.price_flag == 0)
            {
                lb_init_price.alpha = 1;
            }
            if (_currGift.price_flag == 1)
            {
                lb_init_price.alpha = 1;

            }
            else if (_currGift.price_flag == 2)
            {
                    lb_init_price.alpha = 0.19607843f;
                   
            }
        }
        lb_price_new.gameObject.SetActive(false);
        }
        else
        {
            // Character layout: one item view at initPos[0] (0, 120) with a count of 1, and the
            // title sprite named after the character config. The tip_1 step below may overwrite
            // that sprite.
            GameObject itemObj = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
            itemObj.name = string.Format("Item{0}", 0);
            itemObj.transform.localPosition = new Vector3(initPos[0].x + interval[0].x * (0),
                                                                            initPos[0].y + interval[0].y * (0),
                                                                            initPos[0].z);
            itemObj.SetActive(true);
            pbRewardItem pbItem = new pbRewardItem();
            pbItem.base_id = _currGift._uiData.item[0];
            pbItem.num = 1;

            RewardWindow.RewardItem rItem = new RewardWindow.RewardItem(itemObj, pbItem);
            rewardItemList.Add(rItem);

            ConfigPlayerData p_conf = ConfigPlayerDataMgr.Get(_currGift._uiData.item[0]);
            title.spriteName = p_conf.name;

            if (_currGift.lb_price_new == string.Empty)
            {
                lb_price_new.gameObject.SetActive(false);
            }
            else
            {
                lb_price_new.gameObject.SetActive(true);
                lb_price_new.text = _currGift.lb_price_new;
            }
            lb_price.gameObject.SetActive(false);
            lb_init_price.gameObject.SetActive(false);
            // price_flag 2 hides the in-game price even when it is set.
            if (_currGift.price_flag == 2)
            {
                lb_price_new.gameObject.SetActive(false);
            }
        }
   
   
        lb_ok.text = _currGift.sp_btn;
        // Button style 0 carries the price and a suffix in its text, so it uses a smaller font
        // (46) than the other styles (60).
        if (_currGift.btn_flag == 0) //只有样式一 的时候字体大小为46    其他样式都是60
        {
            lb_ok.fontSize = 46;
        }
        else
        {
            lb_ok.fontSize = 60;
        }

        // Each tip value drives an optional widget: tip_1 names the title sprite, a non-zero tip_2
        // shows the title backdrop, tip_3 names the picture texture and tip_4 the decoration
        // sprite. Positions come from the UI config.
        if (_currGift.tip_1 != string.Empty)
        {
            title.spriteName = _currGift.tip_1;
            title.MakePixelPerfect();
            title.gameObject.SetActive(true);
            title.transform.localPosition = new Vector3(_currGift._uiData.GetTipPosition1()[0], _currGift._uiData.GetTipPosition1()[1], 0);
        }
        else
        {
            title.gameObject.SetActive(false);
        }

        sp_bg.SetActive(_currGift.tip_2 != 0);

        if (_currGift.tip_3 != string.Empty)
        {
            Utils.SetUITexture(sp_pic, _currGift.tip_3,true);
            sp_pic.gameObject.SetActive(true);
            sp_pic.transform.localPosition = new Vector3(_currGift._uiData.GetTipPosition3()[0], _currGift._uiData.GetTipPosition3()[1], 0);
        }
        else
        {
            sp_pic.gameObject.SetActive(false);
        }

        if (_currGift.tip_4 != string.Empty)
        {
           
                sp_dec.spriteName = _currGift.tip_4;
                sp_dec.MakePixelPerfect();
                sp_dec.gameObject.SetActive(true);
                sp_dec.transform.localPosition = new Vector3(_currGift._uiData.GetTipPosition4()[0], _currGift._uiData.GetTipPosition4()[1], 0);
             


        }
        else
        {
            sp_dec.gameObject.SetActive(false);

        }

        if (_currGift._uiData.bg_flag == string.Empty)
        {
            bg.enabled = false;
        }
        else
        {
            Utils.SetUITexture(bg, _currGift._uiData.bg_flag,true);
            bg.enabled = true;
        }

        // An empty btn_tr leaves the OK button where it was last placed.
        if (_currGift._uiData.btn_tr != string.Empty)
        {
            btn_ok.transform.localPosition = new Vector3(_currGift._uiData.GetBtnPosition()[0], _currGift._uiData.GetBtnPosition()[1], 0.0f);
        }
        // Button style 2 puts the close button in the left corner at (-270, 285); every other
        // style puts it in the right corner at (270, 285).
        if (_currGift.btn_flag == 2)
        {
            btn_close.transform.localPosition = new Vector3(-270, 285, 0);
        }
        else
        {
            btn_close.transform.localPosition = new Vector3(270, 285, 0);
        }
      
        Logger.Debug("annniu_flag== "  + _currGift.anniu_flag);

        // anniu_flag 2 shows a finger effect on the OK button. The effect loads once,
        // asynchronously, and is reused afterward; Close destroys it.
        if (_currGift.anniu_flag == 2)
        {                       // 点击效果
            if (m_effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_goumaishouzhi_effect01", (prefab) =>
                {
                    m_effect = Utils.Instantiate(prefab, btn_ok.transform);
                    m_effect.transform.localPosition = new Vector3(45.0f, -60.0f, 0.0f);
                    m_effect.SetActive(true);
                }, false);
            }
            else
            {
                m_effect.SetActive(true);
            }
        }
        else if (m_effect != null)
        {
            m_effect.SetActive(false);
        }
       

        // The global pattern value controls the extras: any non-zero value shows the OK button
        // glow, and only 2 shows the separate buy button.
        libaogugu_effect.SetActive(ConfigGiftDefaultDataMgr.pattern != 0);
        btn_buy.SetActive(ConfigGiftDefaultDataMgr.pattern == 2);

    }

    IEnumerator PlayButtonEffect()
    {
        while(true)
        {
            yield return new WaitForSeconds(5.0f);
            PlayBtnEffect();
        }
    }

    /// <summary>
    /// Waits 0.6 seconds, then runs BuyGiftBag.
    /// </summary>
    IEnumerator BuyGiftBagDelay()
    {
        yield return new WaitForSeconds(0.6f);
        BuyGiftBag();
    }

    public void PlayBtnEffect()
    {
        btn_ok.animation.Play();
    }
    /// <summary>
    /// Check to run before opening. It rejects null configs and those with Valid 0; otherwise it
    /// stores the bag as pending before testing further, then applies the popup-frequency rule
    /// ahead of CheckOpenContent. PopupFreq 1 allows one showing per login (open_times), 2 one per
    /// day (open_timestamp), 3 every time, and any other value never.
    /// </summary>
    public bool CheckOpen(GiftDefaultData data)
    {
        if (data == null || data.Valid == 0)
        {
            return false;
        }

        

        _giftDefaultData = data;
        _currId = data.Id;

        bool isOpen = false;

        string giftBagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);

        GiftBagData giftData = GameData.GetGiftBagDataById(giftBagId);

        Logger.Debug("CheckOpen giftBagId == " + giftBagId);

        if (data.PopupFreq == 1)
        {
            if (giftData != null && giftData.open_times >= 1)
            {
                Logger.Debug(string.Format("giftData.open_times = {0} {1} 每次登录弹一次 已弹过!", giftData.open_times,data.BundleId));
                return false;
            }

            if (CheckOpenContent(data))
            {
               return true;
            }
            else
            {
                return false;
            }
        }
        else if (data.PopupFreq == 2)
        {
            if (giftData != null && GameMgr.DiffDay(giftData.open_timestamp) == 0)
            {
                Logger.Debug("每天登录弹一次 已弹过!");
                return false;
            }


            if (CheckOpenContent(data))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if(data.PopupFreq == 3)
        {
            if (CheckOpenContent(data))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;


    }
    /// <summary>
    /// Returns whether the bag's content may still be offered. It checks the quotas, dungeon
    /// progress, first-item unlocks, character ownership, the dungeon filter and the upgrade cap,
    /// and returns false at the first failing rule.
    /// </summary>
    public bool CheckOpenContent(GiftDefaultData data)
    {
        bool isOpen = true;

        ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get(data.BundleId);
        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(uiData.purchase_id);

        List<ConfigPurchaseData> tempList = new List<ConfigPurchaseData>();
        Logger.Debug("uiData.cost_type == " + uiData.cost_type);
        if (purchaseData == null && uiData.cost_type == 0)
        {
            Logger.Debug("没有该计费点!");
            return false;
        }

        string giftId = string.Format("{0}", data.BundleId);

        GiftBagData giftData = GameData.GetGiftBagDataById(giftId);
        // Quota type 1 (buy once) is checked against the bundle-keyed counter written by
        // BuyGiftBagSuc, and again below against the counter for the purchase id.
        if (giftData != null && giftData.buy_num >= 1 && purchaseData.quota == 1)
        {
            Logger.Debug("已购买过限购类型为1的该礼包! " + giftId);
            return false;
        }

        int giftBaseId = 0;

        if (purchaseData != null)
        {
            PurchaseData pd = GameData.GetPurchaseDataById(purchaseData.id);
            // Quota type 2 caps buy_num at quota_num. For example, quota_num 3 with buy_num 3
            // hides the bag.
            if (pd != null && purchaseData.quota == 2 && pd.buy_num >= purchaseData.quota_num)
            {
                Logger.Debug("已购买过限购类型为2的该礼包! " + giftId);
                return false;
            }

            if (pd != null && purchaseData.quota == 1 && pd.buy_num >= 1)
            {
                Logger.Debug("已购买过限购类型为1的该礼包! " + giftId);
                return false;
            }

            int minLv = 0;
            int maxLv = 0;
            // Dungeon progress must strictly exceed Open_lv. For example, Open_lv 10 needs a maxLv
            // of 11 or more.
            GameData.GetDungeonMinMax(out minLv, out maxLv);
		

            if (maxLv <= data.Open_lv)
            {
                Logger.Debug("没通关对应关卡!");
                return false;
            }

            String content_type = purchaseData.GetItemIdToString();
            // Id 11 is refused once tili_infinite is positive, and id 12 once doublegold_infinite
            // is 2. Content that is not normal_gift is only logged here, whereas
            // _OpenByPurchaseData closes the window for it.
            if (content_type == "normal_gift")
            {
                giftBaseId = purchaseData.GetFirstItemId();
                if (giftBaseId == 11)
                {
                    if (GameData.globalData.tili_infinite > 0)
                    {
                        Logger.Debug("已购买过无限体力!");
						return false;
                    }
                }
                else if (giftBaseId == 12)
                {
                    if (GameData.globalData.doublegold_infinite == 2)
                    {
                        Logger.Debug("已购买过双倍金币!");
                        return false;
                    }
                }

            }
            else
            {
                Logger.Debug("{0} 不是normal_gift",data.BundleId);

            }


            bool isOwn = false;
            // Character bags: the scan stops at the first owned character, and that rejects the
            // whole bag, so any owned character hides it.
            if (uiData.content_type == 1)
            {
                for (int i = 0; i < uiData.item.Length; ++i)
                {
                    giftBaseId = uiData.item[i];

                    if (GameData.GetPlayerLevel(giftBaseId) <= 0)
                    {
                        isOwn = false;
                        tempList.Add(purchaseData);

                    }
                    else
                    {
                        isOwn = true;
                        break;
                    }
                }
            }
            else
            {
                isOwn = false;
                tempList.Add(purchaseData);

            }
            

            if (!isOwn)
            {
                if (uiData.content_type != 1 && uiData.content_type != 2)//属性 或者 道具
                {
                    isOpen = true;
                }
                else
                {
                    isOpen = true;
                }
            }
            else
            {
                Logger.Debug("isOwn is true!" + uiData.purchase_id);
                return false;
            }



            // With LocationType.LayerType, the bag is restricted to the dungeons listed in
            // LocationArgs, compared against MapWindow.curDungeonId. This result replaces isOpen,
            // but the next check can still return false.
            if (data.LocationArgs != null && data.LocationArgs.Length > 0)
            {
                if (data.LocationId == (int)LocationType.LayerType)
                {
                    bool isLevelId = false;

                    for (int i = 0; i < data.LocationArgs.Length; ++i)
                    {
                        if (MapWindow.curDungeonId == data.LocationArgs[i])
                        {

                            isLevelId = true;
                            break;
                        }
                    }
                    isOpen = isLevelId;
                    Logger.Debug("isLevelId is " + isLevelId);
                  
                }
            }

            // The upgrade bag is hidden once the current player has reached its configured maximum
            // level.
            if (purchaseData.id == (int)PurchaseDataIdType.purchase_big_baby_upgrade_id
                && GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId))
            { //大宝等级不需要升级
                return false;
            }
          
        }
        else
        {
            // Without purchase config, only the ownership rule applies: any owned character hides
            // a character bag, and other bags always pass.
            bool isOwn = false;
            if (uiData.content_type == 1)
            {
                for (int i = 0; i < uiData.item.Length; ++i)
                {
                    giftBaseId = uiData.item[i];

                    if (GameData.GetPlayerLevel(giftBaseId) > 0)
                    {
                        isOwn = true;
                        break;
                    }

                }
            }
            else                                  //对于属性  没有已拥有这一说
            {
                isOwn = false;

            }


            if (!isOwn)
            {
                if (uiData.content_type != 1 && uiData.content_type != 2)//属性 或者 道具
                {
                    isOpen = true;
                }
                else
                {
                    isOpen = true;
                }
            }
            else
            {
                Logger.Debug("isOwn is true!");
                return false;
            }
        }

       

        return isOpen;
    }

    void ShowCloseBtn()
    {
        btn_close.gameObject.SetActive(true);
    }

    // Delay for sdk bill
    public void DelayClickBuyPlayerBag()
    {
        // Requests the purchase after 1.6 seconds. CurPurchaseData is read when the wait ends, so
        // a change made in between changes what is bought.
        StartCoroutine(ClickBuyPlayerBag());
    }

        // Delay for sdk bill
    IEnumerator ClickBuyPlayerBag()
    {
        yield return new WaitForSeconds(1.6f);

        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
        PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, String.Empty);
    }

    // shared content object
    private class GiftContent
    {
        public int baseId;
        public int purchaseId;
        public int type;
        public int forceBuy;

        /// <summary>
        /// Up to three item counts and item names, padded with 0 and empty strings. A slot whose
        /// item has no config keeps the array default.
        /// </summary>
        public int[] num;
        public string[] icon;
        public string lb_price;
        public string lb_init_price;
        public string lb_price_new;
        public string sp_btn;
        public string tip_1;        //title
        public int tip_2;           //底部装饰图片
        public string tip_3;        //提示背包的字体
        public string tip_4;        //提示点击的字体
        public int anniu_flag;
        public int price_flag;
        public int btn_flag;

        public ConfigGiftBagUIData _uiData;

        /// <summary>
        /// Builds the price texts, item slots, button text and style flags that Refresh reads.
        /// </summary>
        public GiftContent(int _id, int _purchaseId, int _type, int _forceBuy, ConfigGiftBagUIData uiData, int button_style, int price_style, int anniu_style)
        {
            baseId = _id;
            purchaseId = _purchaseId;
            type = _type;
            forceBuy = _forceBuy;
            _uiData = uiData;
           
            ConfigMultilingualData regult_1 = ConfigMultilingualDataMgr.Get(25);
            ConfigMultilingualData currencyUnit = ConfigMultilingualDataMgr.Get(19);
            ConfigMultilingualData regult_3 = ConfigMultilingualDataMgr.Get(78);
            ConfigPurchaseData _purchaseData = ConfigPurchaseDataMgr.Get(uiData.purchase_id);
            // Prices are in hundredths: 1250 becomes "12" plus the unit (the fraction is dropped),
            // 50 becomes "0.5", 25 becomes "0.2" and 5 becomes "0.05". A price of 0 gives an empty
            // string, which Refresh uses to hide the label.
            if (_purchaseData != null)
            {
                if (_purchaseData.price == 0)
                {
                    lb_price = string.Empty;
                }
                else if (_purchaseData.price >= 100)
                {
                    lb_price = string.Format("{0}{1}", _purchaseData.price / 100, currencyUnit.value);
                }
                else if(_purchaseData.price >= 10)
                {
                    lb_price = string.Format("0.{0}{1}", _purchaseData.price / 10, currencyUnit.value);
                }
                else
                {
                    lb_price = string.Format("0.0{0}{1}", _purchaseData.price, currencyUnit.value);
                }

                if (_purchaseData.init_price == 0)
                {
                    lb_init_price = string.Empty;
                }
                else if (_purchaseData.init_price >= 100)
                {
                    lb_init_price = string.Format("{0}{1}", _purchaseData.init_price / 100, currencyUnit.value);
                }
                else if (_purchaseData.init_price >= 10)
                {
                    lb_init_price = string.Format("0.{0}{1}", _purchaseData.init_price / 10, currencyUnit.value);
                }
                else
                {
                    lb_init_price = string.Format("0.0{0}{1}", _purchaseData.init_price, currencyUnit.value);
                }


                lb_price_new = String.Empty;
                icon = new String[3];
                num = new int[3];

                List<ConfigPurchaseData.GiftData> items = _purchaseData.GetGiftItems();
                int itemCount = items != null ? items.Count : 0;
                // Only the first three gift items are captured; for example, 5 items fill all
                // three slots and 1 item leaves two slots empty.
                if (itemCount >= 3)
                {
                    itemCount = 3;
                }

                if (items != null)
                {
                    for (int i = 0; i < itemCount; ++i)
                    {
                        ConfigItemData configItem = ConfigItemDataMgr.Get(items[i].base_id);
                        if (configItem != null)
                        {
                            icon[i] = configItem.name;
                            num[i] = items[i].num;
                        }
                    }
                    for (int i = itemCount; i < 3; ++i)
                    {
                        icon[i] = string.Empty;
                        num[i] = 0;
                    }
                }
                else
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        icon[i] = string.Empty;
                        num[i] = 0;
                    }
                }
            }
            else
            {
                // Without purchase config, the in-game price becomes lb_price_new as a whole
                // number; for example, "3000" becomes "30". int.Parse throws on a non-numeric
                // price.
                if (int.Parse(_uiData.price) == 0)
                {
                    lb_price_new = string.Empty;
                }
                else
                {
                    lb_price_new = string.Format("{0}", int.Parse(_uiData.price)/100);
                }

                lb_price = string.Empty;
                lb_init_price = string.Empty;
            }
            ///////////////////////////////////////////按钮样式
            Logger.Debug("button_style == "+ button_style);
            // Style 1 uses text 20, and style 2 uses the get-reward text. Any other value builds
            // the price followed by text 23, so an empty price leaves only the suffix.
            btn_flag = button_style;//0表示两个以上价格和 ：     1表示  自定义文字     2表示   免费购买
            if (btn_flag == 1)
            {
                sp_btn = ConfigMultilingualDataMgr.Get(20).value;
            }
            else if (btn_flag == 2)
            {
                sp_btn = ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value;
            }
            else
            {
                sp_btn = string.Format("{0} {1}", lb_price, ConfigMultilingualDataMgr.Get(23).value).Replace("\\n", "\n");
                
            }
            
            tip_1 = uiData.tip1_list;
            tip_2 = uiData.tip2_list;
            tip_3 = uiData.tip3_list;
            tip_4 = uiData.tip4_list;
            Logger.Debug(" tip_1 = " + tip_1 + " tip_2 = " + tip_2 + " tip_3 = " + tip_3 + " tip_4 = " + tip_4);
            price_flag = price_style;
            // The finger flag comes from the config looked up by purchase id.
            anniu_flag = ConfigGiftDefaultDataMgr.GetGiftFingerFlagByPurchaseId(purchaseId);
        }




        /// <summary>
        /// Resets the ids, price texts, button text and item slots. The tip fields, flags and
        /// _uiData keep their values.
        /// </summary>
        public void Clear()
        {
            baseId = 0;
            purchaseId = 0;
            type = 0;
            forceBuy = 0;

            for (int i = 0; i < 3; ++i)
            {
                icon[i] = string.Empty;
                num[i] = 0;
            }
          
            lb_price = string.Empty;
            lb_init_price = string.Empty;
            sp_btn = string.Empty;
        }
    }

    /// <summary>
    /// Per-bag popup configuration used by CheckOpen, CheckOpenContent and OnActive. Valid 0
    /// disables the bag, PopupFreq picks the showing rule, Open_lv sets the progress gate,
    /// LocationId and LocationArgs form the dungeon filter, and the style fields feed GiftContent.
    /// </summary>
    public class GiftDefaultData
    {
        public GiftDefaultData()
        {

        }

        private int id;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        private int bundle_id;
        public int BundleId
        {
            get
            {
                return bundle_id;
            }
            set
            {
                bundle_id = value;
            }
        }

        private int valid;
        public int Valid
        {
            get
            {
                return valid;
            }
            set
            {
                valid = value;
            }
        }

        private int priority;
        public int Priority
        {
            get
            {
                return priority;
            }
            set
            {
                priority = value;
            }
        }

        private int location_id;
        public int LocationId
        {
            get
            {
                return location_id;
            }
            set
            {
                location_id = value;
            }
        }

        /// <summary>
        /// When null or empty, no dungeon filter applies.
        /// </summary>
        private int[] location_args;
        public int[] LocationArgs
        {
            get
            {
                return location_args;
            }
            set
            {
                location_args = value;
            }
        }

        /// <summary>
        /// 1 means once per login, 2 once per day and 3 on every check; CheckOpen never shows a bag
        /// with any other value.
        /// </summary>
        private int popup_freq;
        public int PopupFreq
        {
            get
            {
                return popup_freq;
            }
            set
            {
                popup_freq = value;
            }
        }

        private int button_style;
        public int ButtonStyle
        {
            get
            {
                return button_style;
            }
            set
            {
                button_style = value;
            }
        }

        private int btn_close_style;
        public int BtnCloseStyle
        {
            get
            {
                return btn_close_style;
            }
            set
            {
                btn_close_style = value;
            }
        }

        private int open_lv;
        public int Open_lv
        {
            get
            {
                return open_lv;
            }
            set
            {
                open_lv = value;
            }
        }

        private int anniu_style;
        public int AnniuStyle
        {
            get
            {
                return anniu_style;
            }
            set
            {
                anniu_style = value;
            }
        }
        
        private int cost_type;
        private int price_style;
        public int PriceStyle
        {
            get
            {
                return price_style;
            }
            set
            {
                price_style = value;
            }
        }
    }
}
