/*
 * Runs the shop screen that is shown before an infinite-mode run. The window builds one ShopItem
 * row per configured item and shows the last high score, the active blessing and the score
 * multiplier. It lets the player pick starting items, buy them with gold or diamonds, and start
 * the run. ShopItem rows share their selection state with the window through
 * ItemShopDataMgr.InfiniteStartUsingItemDict. They reach back into the window through its
 * singleton instance to record which row is buying and to apply a blessing. A purchase made
 * outside the game returns through RewardForPurchase, which finishes the buy on the row stored in
 * CurItemIndex.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KupaoShopWindow : SingletonWindow<KupaoShopWindow>
{
    private UIScrollView m_scroll_view;
    private UIPanel m_scroll_panel;
    private GameObject m_ItemPrefab;
    private GameObject m_ItemList;
    private UISprite icon;
    private UILabel score;
    private UILabel lb_tips;
    private UILabel LabBless;
    private GameObject descPanel;
    private UILabel instrucDesc;
    private UILabel LabBeiNum;
    /// <summary>
    /// Index of the row whose purchase is in progress; each _OnClickBuy call sets it so
    /// RewardForPurchase can later credit the right row.
    /// </summary>
    private int curItemIndex;
    /// <summary>
    /// Rows built by Init; RemoveAll destroys them and empties the list.
    /// </summary>
    private List<ShopItem> m_ShopItemList = new List<ShopItem>();
    /// <summary>
    /// Local Y of the first row; each following row sits interval lower, so rows 0 to 3 land at
    /// 205, 64, -77 and -218.
    /// </summary>
    private float startPositionY = 205;
    private float interval = 141;
    public bool canClickGo = true;

    /// <summary>
    /// Result callback for the current purchase; every _OnClickBuy overwrites it, null included,
    /// and RewardForPurchase reports Success through it.
    /// </summary>
    public Action<BuyResult> buyResultAction;
    private GameObject mask_panel;
    /// <summary>
    /// Static flag that is true while the description panel is open; ShowDescPanel sets it and
    /// OnClickInstrucMask clears it.
    /// </summary>
    public static bool openInstruct = false;
    /// <summary>
    /// Set once a run is starting so that OnClickClose ignores further clicks; OnActive clears it
    /// whenever the window is shown again.
    /// </summary>
    private bool mask_enable = false;

    public KupaoShopWindow()
        : base(WindowDef.LayerType.Panel2)
    {
    }

    public int CurItemIndex
    {
        get { return curItemIndex; }
        set { curItemIndex = value; }
    }

    public override string Bundle
    {
        get
        {
            return "KupaoShopWindow";
        }
    }

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Caches the widgets by their path under the window root and wires the return, start and
    /// description-mask clicks; Init depends on these references being set.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        m_scroll_view = Find("AnchorCenter/SCV_Items").GetComponent<UIScrollView>();
        m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
        m_ItemPrefab = Find("AnchorCenter/ShopItem");
        m_ItemList = Find("AnchorCenter/SCV_Items/Item");
        icon = Find("AnchorCenter/Bg/Top/icon").GetComponent<UISprite>();
        score = Find("AnchorCenter/Bg/Top/score").GetComponent<UILabel>();
        lb_tips = Find("AnchorCenter/Bg/Top/lb_tips").GetComponent<UILabel>();
        LabBless = Find("AnchorBottom/lb_bless").GetComponent<UILabel>();
        descPanel = Find("AnchorCenter/instruc");
        instrucDesc = this.Find<UILabel>("AnchorCenter/instruc/desc");
        LabBeiNum = this.Find<UILabel>("AnchorCenter/Bg/Bei/num");

        mask_panel = Find("AnchorCenter/Panel");

        Register("AnchorCenter/Bg/Btn_return").onClick = OnClickClose;
        Register("AnchorBottom/btn_start").onClick = OnClickStartGame;
        Register("AnchorCenter/instruc/mask").onClick = OnClickInstrucMask;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // The dictionary must be filled before Init, because each ShopItem row reads its entry
            // by indexer, and a missing key would throw KeyNotFoundException.
            ItemShopDataMgr.InitInfiniteStartUsingItemDict();
            mask_enable = false;
            mask_panel.SetActive(false);
            Init();
            //引导
            if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(Bundle);
            }
        }
    }

    /// <summary>
    /// Resets the scroll area, then builds one row per infinite-mode item from the cloned template
    /// and fills in the top and bottom labels. Rows are appended to m_ShopItemList, so the list is
    /// expected to be emptied by RemoveAll before Init runs again.
    /// </summary>
    public void Init()
    {
        m_scroll_view.ResetPosition();
        // Puts the scroll view and its clip region back to a fixed start so a reopened window does
        // not keep the last scroll offset.
        m_scroll_view.transform.localPosition = new Vector3(0, -55, 0);
        m_scroll_panel.baseClipRegion = new Vector4(0, 0, 640, 580);
        m_scroll_panel.clipOffset = Vector2.zero;
        List<ConfigItemShopData> items = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite);
        for (int i = 0; i < items.Count; i++)
        {
            GameObject panel = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            // Row i is placed interval units below row 0; for example, i = 2 gives 205 - 141 * 2 =
            // -77.
            panel.transform.localPosition = new Vector3(7, startPositionY - interval * i, 0);
            m_ShopItemList.Add(new ShopItem(panel, items[i], i));
            // Each clone is activated explicitly because the template is hidden after the first
            // build, and later clones would copy that hidden state.
            panel.SetActive(true);
        }
        // Hides the template itself so only the cloned rows show.
        m_ItemPrefab.SetActive(false);
        ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId);
        icon.spriteName = configPlayerData.icon;

        score.text = string.Format("{0}", GameData.resultData.LastKuapoHighScore);
        // 此时再判断是否超过30天 就是使用第一次无尽模式开始的时候设置的时间戳
        // 如果是0 要么就是时间戳到现在的时间超过了30天，要么就是从来没打过
        if (GameData.resultData.KuapoHighScoreTimestamp == 0)
        {
            lb_tips.gameObject.SetActive(false);
        }
        else
        {
            // 如果时间戳到现在的时间大于0天小于1天
            if (GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) == 0)
            {
                lb_tips.text = "刚刚创建";
            }
            else if (GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) >= 1 &&
                 GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) <= 30)
            {
                lb_tips.text = string.Format("{0}天前创建", GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp));
            }
            // 如果大于30天
            else
            {
                lb_tips.text = "30天前创建";
            }
        }

        RefleshBless();

        // Up to four rows fit the 580-high clip area, so scrolling is switched off; with five or
        // more rows it is switched on.
        if (items.Count <= 4)
        {
            m_scroll_view.enabled = false;
        }
        else
        {
            m_scroll_view.enabled = true;
        }

        descPanel.SetActive(false);
    }

    /// <summary>
    /// Closes the window and destroys its rows, then runs the follow-ups in order: it restores the
    /// main window's bottom buttons, applies any pending player change, and may offer a default
    /// gift bag.
    /// </summary>
    public void OnClickClose(GameObject go)
    {
        // Clicks are ignored once a run has begun loading, which keeps the window open during the
        // start effect.
        if (mask_enable)
            return;
        SoundManager.PlayBtnClickSnd();
        Close();
        RemoveAll();
        if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
        }

        // The flag is cleared after use so the player change is applied only once per return.
        if (KupaoResultWindow.HasReturnToMainShop)
        {
            if (SingletonWindow<SwitchWindow>.Instance != null)
            {
                SingletonWindow<SwitchWindow>.Instance.RealChangePlayer();
            }
            KupaoResultWindow.HasReturnToMainShop = false;
        }

        if (ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count > 0)
        {
            Logger.Debug("ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count == " + ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count);

            // The gift list is copied before sorting, so RandomSortList works on a separate list
            // rather than the shared config list.
            List<GiftBagWindow.GiftDefaultData> datas = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count; i++)
            {
                datas.Add(ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList<GiftBagWindow.GiftDefaultData>(datas));
            if (data != null)
            {
                Logger.Debug("data == " + data.BundleId + " Open_lv = " + data.Open_lv);
            }

            // The gift window opens only when a gift was found and CheckOpen accepts it.
            if ((data != null) && SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }
    }

    /// <summary>
    /// Gate before a run. Only when tili_infinite is 0 must tili cover the configured cost; if it
    /// falls short, a tips box offers the shop and the run does not start. Otherwise control goes
    /// to _OnClickPlay.
    /// </summary>
    private void OnClickStartGame(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // 如果不是仙桃无限的情况下，你要判断你体力是否足够消耗.
        if (GameData.globalData.tili_infinite == 0)
        {
            int consume = ConfigConstantDataMgr.GetInt("tili_wujing_cost");
            if (GameData.globalData.tili < consume)
            {
                ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10026);

                // Confirming the box opens the shop on the Tili tab; either way this click ends
                // here without starting.
                MessageBox.Open(tipsData.caption, tipsData.content, "去购买", null, MessageBox.Mode.Cancel, delegate(Array args)
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili, null, false);
                });
                return;
            }
        }
        _OnClickPlay();
    }

    /// <summary>
    /// Checks whether any selected starting item has a stock of zero. If one does and the gift bag
    /// can open, the run waits for the gift window's callbacks; otherwise OnPlay runs at once.
    /// </summary>
    private void _OnClickPlay()
    {
        bool itemIsLacking = false;
        // Iterates over a copy of the keys so the dictionary can be used freely while looping.
        List<int> itemIds = new List<int>(ItemShopDataMgr.InfiniteStartUsingItemDict.Keys);
        for (int i = 0; i < itemIds.Count; i++)
        {
            if ((!itemIsLacking) && ItemShopDataMgr.InfiniteStartUsingItemDict[itemIds[i]] && 
                GameData.GetItemNum(itemIds[i]) <= 0)
            {
                itemIsLacking = true;
                break;
            }
        }
        if (itemIsLacking)
        {
            // Looks up the configured gift bag that is offered for the missing items.
            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented /* 无尽可选道具礼包 */);
            // If the gift bag cannot be opened, the run starts without the missing items.
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(delegate
                {
                    // Keys are copied because the loop writes values back into the dictionary, and
                    // in .NET assigning through the indexer while enumerating Keys directly would
                    // invalidate the enumerator.
                    List<int> tempIds = new List<int>(ItemShopDataMgr.InfiniteStartUsingItemDict.Keys);
                    for (int j = 0; j < tempIds.Count; j++)
                    {
                        // Unselects every selected item that still has no stock, so the run will
                        // not expect it.
                        if ((ItemShopDataMgr.InfiniteStartUsingItemDict[tempIds[j]]) && GameData.GetItemNum(tempIds[j]) <= 0)
                        {
                            ItemShopDataMgr.InfiniteStartUsingItemDict[tempIds[j]] = false;
                        }
                    }

                    for (int j = 0; j < m_ShopItemList.Count; j++)
                    {
                        // Redraws each row so the selection marks and counts match the updated
                        // state.
                        m_ShopItemList[j].Init();
                    }
                },() =>
                {
                    for (int j = 0; j < m_ShopItemList.Count; j++)
                    {
                        // Rows are refreshed before OnPlay so the counts shown match any items the
                        // gift added.
                        m_ShopItemList[j].Init();
                    }
                    OnPlay();
                });
            }
            else
            {
                OnPlay();
            }
        }
        else
        {
            OnPlay();
        }
    }

    /// <summary>
    /// Starts the run: it first applies a selected blessing, then spends the run cost and switches
    /// game state. The mask is shown in both paths, which blocks the close button.
    /// </summary>
    private void OnPlay()
    {
        // A selected blessing item is used automatically only while no blessing is active, so the
        // first one makes it active. It is used through _OnClickBuy with no callback, and because
        // the stock is above zero this takes one from stock instead of charging currency.
        if (GameData.globalData.bless_infinite == 0)
        {
            List<int> itemIds = new List<int>(ItemShopDataMgr.InfiniteStartUsingItemDict.Keys);
            for (int i = 0; i < itemIds.Count; ++i)
            {
                if (ItemShopDataMgr.InfiniteStartUsingItemDict[itemIds[i]] && GameData.GetItemNum(itemIds[i]) > 0)
                {
                    for (int j = 0; j < m_ShopItemList.Count; j++)
                    {
                        // bless_infinite is checked again inside the loop because the first
                        // blessing applied sets it, so later selected blessing items are skipped.
                        if (m_ShopItemList[j].m_data.GetItemId() == itemIds[i] && m_ShopItemList[j].m_data.bless != 0 && GameData.globalData.bless_infinite == 0)
                        {
                            // 这里也是重要逻辑处理的地方
                            m_ShopItemList[j]._OnClickBuy(null, null);
                        }
                    }
                }
            }
        }

        int consume = ConfigConstantDataMgr.GetInt("tili_wujing_cost");
        // 开始游戏之后的逻辑处理
        if (consume == 1)
        {
            // The cost is taken from tili only when tili_infinite is 0, the same condition
            // OnClickStartGame checked before coming here.
            if (GameData.globalData.tili_infinite == 0)
            {
                GameData.globalData.tili -= consume;
                PluginRequest.Instance.ConsumeItem("3", "仙桃", consume, "无尽消耗");
            }
            
            mask_enable = true;
            mask_panel.SetActive(true);
            Singleton<AssetMgr>.Instance.LoadEffect("ui_xiantaofei_effect01", delegate(GameObject prefab)
            {
                // The effect loads asynchronously, so the window instance may be gone by the time
                // it arrives; the clone is attached only if it still exists.
                if (SingletonWindow<KupaoShopWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<KupaoShopWindow>.Instance.m_wnd.transform);
                }
            }, false);
            // The state change is delayed by the coroutine so the effect can play on the window
            // first.
            StartCoroutine(ChangeState());
        }
        else
        {
            mask_enable = true;
            mask_panel.SetActive(true);
            PluginRequest.Instance.OnEvent("无尽模式开始");
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");

            // Clears the return-to-main flag as the run starts, when it is set.
            if (KupaoResultWindow.HasReturnToMain)
            {
                KupaoResultWindow.HasReturnToMain = false;
            }
        }
    }

    /// <summary>
    /// Waits 1.6 seconds of scaled game time, then reports the start event and switches to the game
    /// state, the same two steps the immediate branch of OnPlay takes.
    /// </summary>
    private IEnumerator ChangeState()
    {
        //飘一下，砸一下
        yield return new WaitForSeconds(1.6f);
        PluginRequest.Instance.OnEvent("无尽模式开始");
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
    }

    /// <summary>
    /// Destroys every row's panel and empties the list; unused assets are unloaded only when there
    /// were rows to remove.
    /// </summary>
    public void RemoveAll()
    {
        if (m_ShopItemList.Count > 0)
        {
            for (int i = 0; i < m_ShopItemList.Count; i++)
            {
                m_ShopItemList[i].Destroy();
            }
            m_ShopItemList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Shows the blessing label only while bless_infinite is nonzero, filling its text and its
    /// child icon from that buff's config, and always refreshes the multiplier label after.
    /// </summary>
    public void RefleshBless()
    {
        LabBless.gameObject.SetActive(GameData.globalData.bless_infinite != 0);
        if (LabBless.gameObject.activeSelf)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);
            LabBless.text = buffData.desc;
            // The icon is a child named icon under the blessing label and is found on every
            // refresh.
            LabBless.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = buffData.icon;
        }
        RefleshBeiNum();
    }

    /// <summary>
    /// Completes a purchase that finished outside the game. It shows the reward window, then
    /// charges and credits the row at CurItemIndex through BuySuc. Last, it reports Success to the
    /// callback stored by that row's _OnClickBuy.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, ConfigMultilingualDataMgr.Get(89).value, string.Empty);
        m_ShopItemList[CurItemIndex].BuySuc();
        if (buyResultAction != null)
        {
            buyResultAction(BuyResult.Success);
        }
    }

    public void ShowDescPanel()
    {
        descPanel.SetActive(true);
        openInstruct = true;
        // The config text holds literal backslash-n pairs, which are turned into real line breaks.
        instrucDesc.text = ConfigMultilingualDataMgr.Get(68).value.Replace("\\n", "\n");
    }

    public void OnClickInstrucMask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        descPanel.SetActive(false);
        openInstruct = false;
    }

    /// <summary>
    /// Shows scoringMultiple plus a bonus. The bonus is the value of the active buff, counted only
    /// when its id lies from 26000 to 26999. For example, a multiple of 2 and a buff value of 3
    /// make 2 + 3 evaluate as an int first, so the label reads 5 in green; with no bonus it would
    /// read 2 in white.
    /// </summary>
    private void RefleshBeiNum()
    {
        int bless = 0;
        if (GameData.globalData.bless_infinite != 0)
        {
            ConfigBuffData data = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);
            if (data.id >= 26000 && data.id <= 26999)
            {
                // The buff value is cast to int, so any fraction is dropped.
                bless = (int)data.value;
            }
        }
        
        LabBeiNum.color = (bless > 0) ? Color.green : Color.white;
        LabBeiNum.text = GameData.globalData.scoringMultiple + bless + "";
    }

    /// <summary>
    /// Used in the TreasureBox purchase mode to start the stored purchase after a delay.
    /// </summary>
    public void DelayClickBuy()
    {
        StartCoroutine(ClickBuyProp());
    }

    private IEnumerator ClickBuyProp()
    {
        yield return new WaitForSeconds(1.6f);
        // The purchase goes ahead only if a message box is still open after the 1.6-second wait;
        // it uses whatever CurPurchaseData holds at that time.
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    /// <summary>
    /// Applies a random buff chosen for the blessing item and redraws the labels. Only when isBuy
    /// is true, meaning currency was spent rather than stock, are the consume and buy events
    /// reported.
    /// </summary>
    private void SucceedBuyBless(int itemId, int price_type, int price, bool isBuy)
    {
        GameData.globalData.bless_infinite = ConfigBlessDataMgr.GetRandomBuffIdByItemId(itemId);
        RefleshBless();
        if (isBuy)
        {
            // Looks up the currency item by price_type to get the name used in the consume report.
            ConfigItemData itemData1 = ConfigItemDataMgr.Get(price_type);

            PluginRequest.Instance.ConsumeItem(price_type.ToString(), itemData1.name, price, "购买祝福");
            PluginRequest.Instance.BuyItem(itemId.ToString(), "无尽_购买祝福", 1, price, "钻石", "无尽祝福");
        } 
    }

    /// <summary>
    /// Passes null as the clicked object; OnClickStartGame does not read it.
    /// </summary>
    private void OnClickGuidePlay()
    {
        OnClickStartGame(null);
    }

    /// <summary>
    /// One shop row bound to a cloned panel and one config entry. It draws the row, toggles whether
    /// the item is used at the start of a run, and runs the gold or diamond purchase flow for the
    /// item.
    /// </summary>
    private class ShopItem
    {
        private UILabel name;
        private UILabel desc;
        private UISprite icon;
        private UISprite buy_icon;

        private GameObject buy;
        private GameObject use;
        private GameObject use_flag;
        private UILabel lb_count;
        private UILabel lb_price;

        private GameObject m_panel;
        private GameObject LabBless;
        private GameObject sp_des;

        public ConfigItemShopData m_data;
        /// <summary>
        /// Position of this row in the window's list; it is written to CurItemIndex when a purchase
        /// begins.
        /// </summary>
        private int m_index;

        private UILabel lb_tip;
        private UISprite bIcon;

        /// <summary>
        /// Finds the row's child widgets by path, wires the buy, use-toggle and description clicks,
        /// then draws the row once.
        /// </summary>
        public ShopItem(GameObject panel, ConfigItemShopData data, int index)
        {
            m_panel = panel;
            m_data = data;
            this.m_index = index;
            name = Utils.Find(m_panel, "name").GetComponent<UILabel>();
            desc = Utils.Find(m_panel, "desc").GetComponent<UILabel>();
            lb_count = Utils.Find(m_panel, "count").GetComponent<UILabel>();
            lb_price = Utils.Find(m_panel, "btn_buy/Label").GetComponent<UILabel>();
            lb_tip = Utils.Find(m_panel, "btn_buy/Label2").GetComponent<UILabel>();
            icon = Utils.Find(m_panel, "Icon").GetComponent<UISprite>();
            // bIcon and buy_icon are found from the same path, so both refer to one sprite.
            bIcon = Utils.Find(m_panel, "btn_buy/Icon").GetComponent<UISprite>();
            buy_icon = Utils.Find(m_panel, "btn_buy/Icon").GetComponent<UISprite>();
            buy = Utils.Find(m_panel, "btn_buy");
            use = Utils.Find(m_panel, "BTN_Open");
            use_flag = Utils.Find(m_panel, "BTN_Open/BG");
            sp_des = Utils.Find(m_panel, "sp_des");

            UIEventListener.Get(buy).onClick = OnClickBuy;
            UIEventListener.Get(use).onClick = _OnUserFlagClick;
            UIEventListener.Get(sp_des).onClick = _OnClickDesc;
            Init();
        }

        /// <summary>
        /// Redraws the row from config and current stock. The count is hidden when the stock is 0.
        /// The use toggle shows when use_flag is 0 or above. Price and currency icon show for
        /// ordinary items, and for blessing items only when none are in stock; otherwise the tip
        /// label shows, since the next click uses one from stock for free.
        /// </summary>
        public void Init()
        {
            int id = m_data.GetItemId();
            int curNum = GameData.GetItemNum(id);
            this.name.text = m_data.name;
            this.desc.text = m_data.desc;
            this.lb_price.text = string.Format("{0}", m_data.price);
            lb_tip.text = ConfigMultilingualDataMgr.Get(86).value;
            this.lb_count.gameObject.SetActive(curNum != 0);
            this.lb_count.text = string.Format("{0}", curNum);
            this.icon.spriteName = m_data.icon;
            this.use.gameObject.SetActive(m_data.use_flag >= 0);
            this.buy_icon.spriteName = ConfigItemDataMgr.Get(m_data.price_type).icon;
            // The indexer needs this item's id to be present in the dictionary, or it throws
            // KeyNotFoundException.
            this.use_flag.gameObject.SetActive(ItemShopDataMgr.InfiniteStartUsingItemDict[id]);
            sp_des.SetActive(m_data.bless != 0);
            lb_price.gameObject.SetActive(m_data.bless == 0 || (m_data.bless != 0 && curNum <= 0));
            bIcon.gameObject.SetActive(lb_price.gameObject.activeSelf);
            lb_tip.gameObject.SetActive(!lb_price.gameObject.activeSelf);
        }

        public void OnClickBuy(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            _OnClickBuy(go, null);
        }

        /// <summary>
        /// Entry for both clicks and the automatic blessing in OnPlay. Ordinary items and blessing
        /// items with no stock are bought with currency. A blessing item with stock instead uses
        /// one unit and applies it. The callback, when given, receives Success, Fail or Interrupt.
        /// </summary>
        public void _OnClickBuy(GameObject go, Action<BuyResult> cb)
        {
            SoundManager.PlayBtnClickSnd();

            // 只能用金币或钻石购买
            if (m_data.price_type != ConfigItemData.INT_ID_GOLD && m_data.price_type != ConfigItemData.INT_ID_DIAMOND)
            {
                return;
            }

            // Records this row and its callback on the window before any branch, so a purchase
            // finished later through RewardForPurchase credits this row.
            SingletonWindow<KupaoShopWindow>.Instance.CurItemIndex = m_index;
            SingletonWindow<KupaoShopWindow>.Instance.buyResultAction = cb;
            // curNum is the player's balance of the price currency, and num is the stock of the
            // item itself.
            int curNum = GameData.GetItemNum(m_data.price_type);
            int itemId = m_data.GetItemId();
            int num = GameData.GetItemNum(itemId);
            
            // 如果是祝福道具或者是无尽开局道具不是祝福并且数量不足
            if (m_data.bless == 0 || (m_data.bless != 0 && num <= 0))
            {
                if (curNum < m_data.price)
                {
                    // 背包中的钻石或者金币数量不足
                    ConfigTipsData configTipsData;

                    if (m_data.price_type == ConfigItemData.INT_ID_GOLD)
                    {
                        // 检查是否在绑定的时间范围内是否有购买金币
                        int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(m_data.price_type, m_data.price - curNum);
                        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
                        // A bound purchase is offered only when the clock is inside the bind
                        // window, an id was found and its config exists; otherwise the player is
                        // sent to the gold shop.
                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && purchaseData != null)
                        {
                            configTipsData = ConfigTipsDataMgr.Get(10023);
                            if (ConfigGiftDefaultDataMgr.sdk_logic == ConfigGiftDefaultDataMgr.SDKLogic.Logic_Normal)
                            {
                                MessageBox.Open(configTipsData.caption, string.Format(configTipsData.content, purchaseData.GetFirstItemNum()),
                                                string.Format("￥ {0}元", purchaseData.price / 100), null,
                                                MessageBox.Mode.Ok,
                                                delegate(Array arr)
                                                {
                                                    ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                                    PluginRequest.Instance.Purchase(purchaseData);
                                                }, null,
                                                () =>
                                                {
                                                    if (cb != null)
                                                    {
                                                        cb(BuyResult.Fail);
                                                    }
                                                });
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == ConfigGiftDefaultDataMgr.SDKLogic.Logic_TreasureBox)
                            {
                                MessageBox.Open(configTipsData.caption, string.Format(configTipsData.content, purchaseData.GetFirstItemNum()), 
                                                string.Format("￥ {0}元", purchaseData.price / 100), null, 
                                                MessageBox.Mode.Ok, 
                                                delegate (Array arr) 
                                                {
                                                    ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
                                                    PluginRequest.Instance.Purchase(purchaseData);
                                                }, null, null);
                                
                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                // Besides the box, this mode stores the purchase and calls
                                // DelayClickBuy, which starts it after 1.6 seconds if a message
                                // box is still open.
                                SingletonWindow<KupaoShopWindow>.Instance.DelayClickBuy();
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == ConfigGiftDefaultDataMgr.SDKLogic.Logic_NoTip)
                            {
                                // In this mode the purchase starts at once with no box.
                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                PluginRequest.Instance.Purchase(purchaseData);
                            }
                        }
                        else
                        {
                            configTipsData = ConfigTipsDataMgr.Get(10008);
                            MessageBox.Open(configTipsData.caption, configTipsData.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, delegate(Array args)
                            {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                                }
                            });

                            // Interrupt is reported right away, before the player answers the box.
                            if (cb != null)
                            {
                                cb(BuyResult.Interrupt);
                            }
                        }
                    }
                    else
                    {
                        //检查是否在绑定的时间范围内是否有购买砖石 
                        int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(m_data.price_type, m_data.price - curNum);
                        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);

                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && purchaseData != null)
                        {
                            // 这已经从绑定信息表中拿到了购买信息，购买信息可以购买多个钻石
                            if (cb != null)
                            {
                                // The tips entry depends on whether a callback was given, so the
                                // automatic path and a plain click show different text.
                                configTipsData = ConfigTipsDataMgr.Get(10031);
                            }
                            else
                            {
                                configTipsData = ConfigTipsDataMgr.Get(10024);
                            }

                            // The content format receives the purchase name twice and then the
                            // first item count; literal backslash-n pairs become line breaks.
                            MessageBox.Open(configTipsData.caption, string.Format(configTipsData.content, purchaseData.name, purchaseData.name, purchaseData.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", purchaseData.price / 100), null, MessageBox.Mode.Ok, 
                                            delegate(Array arr)
                                            {
                                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                                PluginRequest.Instance.Purchase(purchaseData);
                                            }, null,
                                            () =>
                                            {
                                                if (cb != null)
                                                {
                                                    cb(BuyResult.Fail);
                                                }
                                            });
                        }
                        else
                        {
                            configTipsData = ConfigTipsDataMgr.Get(10013);
                            MessageBox.Open(configTipsData.caption, configTipsData.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, delegate(Array args)
                            {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                                }

                            },null,
                            () =>
                            {
                                if (cb != null)
                                {
                                    cb(BuyResult.Fail);
                                }
                            });
                        }
                    }
                }
                else
                {
                    // The balance covers the price, so the item is charged and credited right
                    // away.
                    BuySuc();

                    if (cb != null)
                    {
                        cb(BuyResult.Success);
                    }
                }
            }
            else if (m_data.bless != 0 && num > 0)
            {
                // 减少祝福道具数量
                GameData.SetItemNum(itemId, num - 1);
                SingletonWindow<KupaoShopWindow>.Instance.SucceedBuyBless(m_data.GetItemId(), m_data.price_type, m_data.price, false);
                // Redraws the row so the lower stock and the price or tip label swap match the new
                // count.
                Init();

                if (cb != null)
                {
                    cb(BuyResult.Success);
                }
            }
            else
            {
                Logger.Error("error!");
            }
        }

        /// <summary>
        /// Flips whether this item is used at the start of a run, and shows or hides the mark to
        /// match.
        /// </summary>
        private void _OnUserFlagClick(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()] = !ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()];
            this.use_flag.gameObject.SetActive(ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()]);
        }

        private void _OnClickDesc(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            // Opens the window's shared description panel, which shows one fixed text for every
            // row.
            SingletonWindow<KupaoShopWindow>.Instance.ShowDescPanel();
        }

        // 这里是钻石购买的入口函数之一（另外一个是响应PluginRequest）
        // 购买逻辑的门面函数
        public void BuySuc()
        {
            // Deducts the price from the currency stock with no check here; callers test the
            // balance first. For example, 500 diamonds and a price of 200 leave 300.
            GameData.SetItemNum(m_data.price_type, (GameData.GetItemNum(m_data.price_type) - m_data.price));
            if (m_data.price_type == ConfigItemData.INT_ID_GOLD)
            {
                GameData.AddSpeedGold(m_data.price);
            }
            else if (m_data.price_type == ConfigItemData.INT_ID_DIAMOND)
            {
                GameData.AddSpeedDiamond(m_data.price);
            }

            // Ordinary items are added to stock and selected for the run; blessing items are
            // applied at once through SucceedBuyBless.
            if (m_data.bless == 0)
            {
                // 如果不是祝福道具的话
                List<ItemData> itemDataList = new List<ItemData>();
                itemDataList.Add(new ItemData(m_data.GetItemId(), m_data.GetItemNum()));
                // 如果这个道具当前使用状态是禁用状态
                if (!ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()])
                {
                    // 更新其状态为初始使用状态
                    ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()] = true;
                    Init();
                }

                // Adds the configured quantity for this entry, then updates the count label to the
                // new stock.
                GameData.AddItem(m_data.GetItemId(), m_data.GetItemNum());
                lb_count.gameObject.SetActive(m_data.bless == 0 && GameData.GetItemNum(m_data.GetItemId()) != 0);
                lb_count.text = string.Format("{0}", GameData.GetItemNum(m_data.GetItemId()));
                ConfigItemData itemData1 = ConfigItemDataMgr.Get(m_data.GetItemId());

                PluginRequest.Instance.ConsumeItem("1", "钻石", m_data.price, "无尽_购买" + itemData1.name);
                PluginRequest.Instance.BuyItem(m_data.id.ToString(), "无尽_" + itemData1.name, 1, m_data.price, "钻石", "无尽开局道具");
            }
            else
            {
                // 如果是祝福道具的话
                SingletonWindow<KupaoShopWindow>.Instance.SucceedBuyBless(m_data.GetItemId(), m_data.price_type, m_data.price, true);
            }
        }

        /// <summary>
        /// Destroys this row's panel through SafeDestroy, which takes the field by ref.
        /// </summary>
        public void Destroy()
        {
            Utils.SafeDestroy(ref m_panel);
        }
    }
}
