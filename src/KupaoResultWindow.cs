/*
 * Runs the settlement screen shown after an endless-mode run. When the window becomes active it
 * writes the run's coins, score, items, rolls and jumps into GameData. It then builds a grid of
 * treasure boxes from the first entry of GetFinalBoxList for the final score plus the gift items
 * of purchase config 40060314, shuffled together. Timed coroutines animate the boxes and then let
 * the player open one, which reveals what the others hold; the all-get button starts a purchase
 * for the rest. The result panel then counts score and gold up, updates the high score and rank,
 * and chains the paid-reward and free-reward popups before the restart and back buttons appear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KupaoResultWindow : SingletonWindow<KupaoResultWindow>
{
    /// <summary>
    /// Inactive while the boxes are shown; SwtichToResultPanel and StartShowBg turn it on 0.8
    /// seconds after the background.
    /// </summary>
    private GameObject m_ResultPanel;
    private GameObject m_RewardPanel;
    private GameObject m_bgPanel;
    private GameObject m_bg;
    private UILabel lb_reward_price;
    /// <summary>
    /// Six box objects found by name in OnStart; Init positions them and wraps them in BoxItem, so
    /// the box count must not exceed six.
    /// </summary>
    private GameObject[] m_ItemPrefab;
    private GameObject m_ItemList;
    private UISlider sp_count;
    private UISprite spr_cd;
    private UILabel lab_count;  
    private GameObject btn_left;
    private UILabel lb_tips;
    private GameObject lb_firsttips;
    private UILabel lb_allget_cost;
    private GameObject btn_allget;

    private GameObject libaogugu_effect;
    private GameObject goumai_shouzhi_effect;

    private const float startX = -150f;
    private const float intervalX = 150f;
    private const float startY = 60f;
    private const float intervalY = -170f;

    public float clickEndTime = 11f;
    private const float TimeMax = 9.9f;
    /// <summary>
    /// Real-time reference point: onPause and onResume shift it so that time spent paused is not
    /// counted as elapsed.
    /// </summary>
    private float m_lastTime = 0f;
    private float m_advanceTime = 0f;
    private float m_tick = 0f;
    private int m_tick_2 = 0;
    /// <summary>
    /// Elapsed real time captured by onPause and restored by onResume.
    /// </summary>
    private float diff_Time = 0f;
    private bool _clickState = false;

    /// <summary>
    /// Number of boxes opened so far: 0 after Init and 1 after the first box is revealed;
    /// UpdateClickPay reads it to decide whether the all-get button shows.
    /// </summary>
    private int clickTime = 0;
    /// <summary>
    /// Where the score count-up in scoreAni begins; set from GetNum of the final score.
    /// </summary>
    private int StartScore = 0;
    private int EndScore = 0;
    private int EndGoldNum = 0;
    /// <summary>
    /// Static return flags: Init clears all three, and the restart and back handlers set different
    /// combinations before changing state.
    /// </summary>
    public static bool ReturnToMain = false;

    public static bool HasReturnToMain = false;
    public static bool HasReturnToMainShop = false;

    /// <summary>
    /// One BoxItem per shuffled reward, index-aligned with m_ItemPrefab; StartOpenBox and
    /// RewardForBoxAll walk it as six entries.
    /// </summary>
    private List<BoxItem> boxList = new List<BoxItem>();
    /// <summary>
    /// Index into boxList of the box the player picked; StartOpenBox reads it 0.05 seconds after
    /// OnClickBox, and the RewardForPurchase close handler reads it later.
    /// </summary>
    public int clickBoxIndex;
    
    /// <summary>
    /// Progress of the scoreAni count-up in seconds of animation, compared against RunTime.
    /// </summary>
    private float StartTime = 0f;
    private float RunTime = 0.5f;

    private KupaoResultBgPanel kupaoBgPanel;
    private KupaoResultPassPanel kupaoPassPanel;
    /// <summary>
    /// Written only through KupaoResultBgPanel.ShowBtn, so it is true exactly while the restart and
    /// back buttons are shown.
    /// </summary>
    public bool HasShowBgPanel = false;

    private RankPanel m_rankPanel;

    #region Unity methods

    /// <summary>
    /// Places the window on the Panel2 layer.
    /// </summary>
    public KupaoResultWindow()
		: base(WindowDef.LayerType.Panel2)	
	{}


    public int ClickTime
    {
        get
        {
            return clickTime;
        }
        set
        {
            clickTime = value;
        }
    }

    /// <summary>
    /// Name of the asset bundle the window loads from.
    /// </summary>
    public override string Bundle
	{
        get { return "KupaoResultWindow"; }
	}

    public override void Open()
    {
        // Clears buff audio so that in-run buff sounds do not carry over into the settlement
        // screen.
        base.Open();
        Buff.ClearBuffAudio();
    }

    #endregion
    #region SingletonWindow methods

    /// <summary>
    /// Looks up every UI node once by hierarchy path and builds the three helper panels around
    /// them. The paths must match the prefab, or the lookups come back empty. Button callbacks are
    /// registered here, so they exist before Init first runs.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        m_bgPanel = Find("AnchorTop/Background");
        m_ResultPanel = Find("AnchorTop/Background/SCV_Items/ResultPanel");
        m_RewardPanel = Find("AnchorCenter");
        lb_reward_price = Find<UILabel>("AnchorCenter/RewardPanel/lb_price");
        lb_tips = Find<UILabel>("AnchorCenter/RewardPanel/lb_tips");
        lb_firsttips = Find("AnchorCenter/RewardPanel/lb_firsttips");
        // Box objects are named box_item_1 to box_item_6, so index i maps to name i + 1.
        m_ItemPrefab = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            m_ItemPrefab[i] = Find("AnchorCenter/RewardPanel/ItemList/box_item_" + (i + 1));
        }
        m_ItemList = Find("AnchorCenter/RewardPanel/ItemList");

        sp_count = Find<UISlider>("AnchorCenter/RewardPanel/ProgressBar");
        spr_cd = Find<UISprite>("AnchorCenter/RewardPanel/ProgressBar/spr_cd");
        lab_count = Find<UILabel>("AnchorCenter/RewardPanel/sp_count/lab_count");
        btn_left = Find("AnchorCenter/RewardPanel/Panel/btn_left");
        lb_allget_cost = Find<UILabel>("AnchorCenter/RewardPanel/btn_allget/Label");
        libaogugu_effect = Find("AnchorCenter/RewardPanel/btn_allget/ui_libaogugu_effect01");
        goumai_shouzhi_effect = Find("AnchorCenter/RewardPanel/btn_allget/ui_goumaishouzhi_effect01");

        kupaoBgPanel = new KupaoResultBgPanel(m_bgPanel);
        kupaoPassPanel = new KupaoResultPassPanel(m_ResultPanel);
        m_rankPanel = new RankPanel(Find("AnchorTop/Background/SCV_Items/RankPanel"));
        btn_allget = Find("AnchorCenter/RewardPanel/btn_allget");


        Register(btn_left).onClick = _OnClickLeftBoxPanel;
        Register(btn_allget).onClick = _OnClickAllGet;
        Register("AnchorTop/Background/SCV_Items/BTN_Restart").onClick = _OnClickStartAgain;
        Register("AnchorTop/Background/SCV_Items/BTN_Back").onClick = _OnClickBack;

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        // Only activation does the settlement work; deactivation just passes to the base class.
        if (active)
        {
            // The run's coins, score, picked items, rolls and jumps are written into GameData once
            // per activation, before Init reads the same totals for display.
            GameData.AddGameTimeOnce();
            GameData.RefleshCoins(Singleton<KupaoData>.Instance.GetTotalCoins(true));
            GameData.RefleshScore(Singleton<KupaoData>.Instance.GetTotalScore(true));
            GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
            GameData.AddRoll(Singleton<KupaoData>.Instance.numRolls);
            GameData.AddJump(Singleton<KupaoData>.Instance.numJumps);
            // WaitForSeconds uses scaled time, so a timeScale of 0 would stall every coroutine on
            // this screen; restoring 1 lets the box and count-up timers advance.
            Time.timeScale = 1f;
            GameData.globalData.bless_infinite = 0;
            PluginRequest.Instance.OnEvent("无尽模式结算");
            Init();
        }
    }



    #endregion

    /// <summary>
    /// Resets the window for a new result: it computes the score and gold targets, credits the
    /// gold, builds and lays out the boxes, hides the price, progress and left-button UI, and
    /// starts the box animation. The gold is added to GameData here as well as by OnActive's
    /// RefleshCoins; this method only adds to GameData.gold.
    /// </summary>
    public void Init()
    {
        SwitchWindow.Succeed = false;
        StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
        EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true);
        EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true);
        // The run's gold is credited here and reported through PluginRequest.GetItem.
        GameData.gold += EndGoldNum;
        PluginRequest.Instance.GetItem("2", "金币", EndGoldNum, "无尽中获得");
        List<ConfigTreasureboxData> configTreasureList =  ConfigTreasureboxDataMgr.GetFinalBoxList(EndScore);
        List<ItemData> boxItems = new List<ItemData>();
        ItemData tmpData = new ItemData();
        // Only the first entry of the final box list is used, so GetFinalBoxList must return at
        // least one entry for the score.
        tmpData.id = configTreasureList[0].item_id;
        tmpData.num = configTreasureList[0].num;
        boxItems.Add(tmpData);

        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060314);
        for (int i = 0; i < data.GetGiftItems().Count; i++)
        {
            ItemData giftItem = new ItemData();
            giftItem.id = data.GetGiftItems()[i].base_id;
            giftItem.num = data.GetGiftItems()[i].num;
            boxItems.Add(giftItem);
        }
        // The boxes are shuffled, so the box order varies from round to round.
        boxItems = ConfigGiftDefaultDataMgr.RandomSortList(boxItems);

        // A new round's boxes replace the last round's.
        boxList.Clear();
        for (int i = 0; i < boxItems.Count; i++)
        {
            // Three columns, then rows: column i % 3, row i / 3. For i = 4, x = -150 + 150 * 1 = 0
            // and y = 60 - 170 * 1 = -110.
            m_ItemPrefab[i].transform.localPosition = new Vector3(startX + intervalX * (i % 3), startY + intervalY * (i / 3), 0);       
            boxList.Add(new BoxItem(m_ItemPrefab[i], boxItems[i],i));
        }
        m_ResultPanel.SetActive(false);
        m_RewardPanel.SetActive(true);
        m_bgPanel.SetActive(false);

        // Going through the property and UpdateClickPay with 0 hides the all-get button until a
        // box has been opened.
        ClickTime = 0;
        UpdateClickPay(ClickTime);

        ShowCountSp(false);
        ShowRewardPriceSp(false);
        ShowLeftSp(false);

        ReturnToMain = false;
        HasReturnToMain = false;
        HasReturnToMainShop = false;

        StartCoroutine(StartGameTimeout());
    }

    /// <summary>
    /// 获取最高位
    /// </summary>
    private int GetNum(int num)
    {
        int powerOfTen = 1;
        while (num / 10 != 0)
        {
            num = num / 10;
            powerOfTen = powerOfTen * 10;
        }
        return powerOfTen/10;
    }

    public void _OnClickLeftBoxPanel(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // Clearing the reference time before switching means a pause during the result panel
        // measures from zero.
        m_lastTime = 0f;
        SwtichToResultPanel();
    }

    /// <summary>
    /// Closes the window and returns to GameState_Main with ReturnToMain and HasReturnToMainShop
    /// set. _OnClickBack sets only HasReturnToMain, and that difference is what separates the two
    /// exits. Both clear the LevelResultWindow return flags.
    /// </summary>
    public void _OnClickStartAgain(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        base.Close();
        ReturnToMain = true;
        HasReturnToMain = true;
        HasReturnToMainShop = true;
        LevelResultWindow.ReturnToMap = false;
        LevelResultWindow.HasReturnToMap = false;
        LevelResultWindow.HasReturnToMain = false;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
        
    }
    public void _OnClickBack(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        base.Close();
        ReturnToMain = false;
        HasReturnToMain = true;
        HasReturnToMainShop = false;
        LevelResultWindow.ReturnToMap = false;
        LevelResultWindow.HasReturnToMap = false;
        LevelResultWindow.HasReturnToMain = false;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }
    /// <summary>
    /// Makes purchase 40060314 the current purchase and tags the action as TreasureBoxAll before
    /// requesting payment. The box-opening response is left to whatever handles that action.
    /// </summary>
    public void _OnClickAllGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060314);
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
        PluginRequest.Instance.Purchase(data, string.Empty);
    }

    /// <summary>
    /// Box animation timeline: open-box visuals at 0.5 seconds, then a state change and animation
    /// at 2.95 seconds, then clicks enabled and animations reset at 4.5 seconds. Boxes can't be
    /// clicked until the last step.
    /// </summary>
    IEnumerator StartGameTimeout()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ShowOpenBox(true);
        }
        yield return new WaitForSeconds(2.45f);

        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeState(true);
            boxList[i].StartAni();
        }
        yield return new WaitForSeconds(1.55f);

        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(true);
            boxList[i].ResetAni();
        }
    
    }

    /// <summary>
    /// Counts score from StartScore and gold from 0 toward their end values. StartTime rises 0.02
    /// per pass, because each of the two values adds 0.01, so about 25 passes cover RunTime 0.5 at
    /// one 0.01-second wait each. Gold is computed after the first increment, so it runs one step
    /// ahead of score. Once the loop ends, the exact end values are written, the high score is
    /// updated half a second later, and the reward popups begin.
    /// </summary>
    IEnumerator scoreAni()
    {
        while (StartTime <= RunTime)
        {
            // Example: StartScore 1000, EndScore 12345 and StartTime 0.25 give 1000 + ceil(0.5 *
            // 11345) = 6673.
            int RunScore = StartScore + Mathf.CeilToInt(StartTime / RunTime * (EndScore - StartScore));
            kupaoPassPanel.RefreshScore(RunScore.ToString());
            StartTime += 0.01f;

            int RunGoldNum = 0+ Mathf.CeilToInt(StartTime / RunTime * EndGoldNum);
            kupaoPassPanel.RefreshGoldNum(RunGoldNum.ToString());
            StartTime += 0.01f;

            yield return new WaitForSeconds(0.01f);
        }
        // Reset so that the next round's count-up starts again from zero.
        StartTime = 0;

        kupaoPassPanel.RefreshScore(EndScore.ToString());
        kupaoPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        yield return new WaitForSeconds(0.5f);
        kupaoPassPanel.RefreshLastHighScore(EndScore);

        OpenBoxReward();
    }

    /// <summary>
    /// Shows the background panel, hides the box panel and plays the result sound. StartShowBg then
    /// reveals the result and rank panels 0.8 seconds later.
    /// </summary>
    private void SwtichToResultPanel()
    {
        SoundManager.PlayAudio("jiesuan");
        m_bgPanel.SetActive(true);
        m_RewardPanel.SetActive(false);
        kupaoBgPanel.ShowBg();
        StartCoroutine(StartShowBg());
    }

    IEnumerator StartShowBg()
    {
        yield return new WaitForSeconds(0.8f);
        m_ResultPanel.SetActive(true);
        m_rankPanel.ShowBg();
        StartCoroutine(scoreAni());
    }


    public void ShowRewardPriceSp(bool isShow)
    {
        lb_reward_price.gameObject.SetActive(isShow);
        lb_tips.gameObject.SetActive(isShow);
    }
    public void ShowCountSp(bool isShow)
    {
        sp_count.gameObject.SetActive(isShow);
    }
    public void ShowLeftSp(bool isShow)
    {
        btn_left.SetActive(isShow);
    }

    /// <summary>
    /// Sets the purchase price label and the all-get button look for the current
    /// ConfigGiftDefaultDataMgr.pattern. Pattern 0 shows a buy label with no effects, pattern 1 a
    /// confirm label with effects, and pattern 2 a claim label with effects, a dimmed price and the
    /// left button moved to the other side. The price is config price / 100 in integer division, so
    /// 650 shows as 6, and a result of 0 leaves the old text in place.
    /// </summary>
    public void UpdateClickPay(int _clickIndex)
    {
        int price = ConfigPurchaseDataMgr.Get(40060314).price / 100;
        if (price != 0)
        {
            lb_reward_price.text = string.Format("{0}元", price);
        } 
        if (ConfigGiftDefaultDataMgr.pattern == 0)
        {
            lb_allget_cost.text = string.Format("{0}元 购买", price);
            btn_left.transform.localPosition = new Vector3(280f, 160f, 0);

            libaogugu_effect.SetActive(false);
            goumai_shouzhi_effect.SetActive(false);
            lb_reward_price.alpha = 1f;
        }
        else if (ConfigGiftDefaultDataMgr.pattern == 1)
        {
            lb_allget_cost.text = "确定";
            lb_reward_price.alpha = 1f;
            btn_left.transform.localPosition = new Vector3(280f, 160f, 0);

            libaogugu_effect.SetActive(true);
            goumai_shouzhi_effect.SetActive(true);
        }
        else if (ConfigGiftDefaultDataMgr.pattern == 2)
        {
            lb_allget_cost.text = "领取";
            lb_reward_price.alpha = 0.7058824f;
            btn_left.transform.localPosition = new Vector3(-285f, 160f, 0);

            libaogugu_effect.SetActive(true);
            goumai_shouzhi_effect.SetActive(true);
        }


        // The all-get button is hidden before any box is opened (0) and at 3. Otherwise it shows,
        // and the price label shows unless pattern is 0.
        if (_clickIndex == 3 || _clickIndex == 0)
        {
            btn_allget.gameObject.SetActive(false);
        }
        else
        {
            btn_allget.gameObject.SetActive(true);

            lb_reward_price.gameObject.SetActive(ConfigGiftDefaultDataMgr.pattern != 0);
        }

       
    }
    /// <summary>
    /// Entry point when a box is clicked; clickBoxIndex must already name that box. The first-tip
    /// label is hidden at once, while the reveal runs in StartOpenBox.
    /// </summary>
    public void OnClickBox()
    {
        StartCoroutine(StartOpenBox());
        lb_firsttips.gameObject.SetActive(false);
    }

    public void DelayMessageBoxClick()
    {
        StartCoroutine(ClickMessageBox());
    }

    /// <summary>
    /// After 1.6 seconds, if a MessageBox is still open, it asks for the current purchase again
    /// with the single-box action. Nothing happens if the message box has closed.
    /// </summary>
    IEnumerator ClickMessageBox()
    {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    public void DelayClickBoxAll()
    {
        StartCoroutine(ClickBoxAll());
    }

    /// <summary>
    /// Same delayed re-request as ClickMessageBox, but it tags the purchase as all-get.
    /// </summary>
    IEnumerator ClickBoxAll()
    {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    /// <summary>
    /// Disables all box clicks, reveals the picked box's icon, and after a second fills every
    /// unopened box with gift items of purchase 40060314 in order. If box 2 is open, boxes 0, 1, 3,
    /// 4 and 5 get gift entries 0 to 4. The gift list must have at least as many entries as there
    /// are unopened boxes. It ends with clickTime at 1 and the left button and price UI shown.
    /// </summary>
    IEnumerator StartOpenBox()
    {
        ChangeBtnState(false);
        yield return new WaitForSeconds(0.05f);
        boxList[clickBoxIndex].ShowIcon();
        yield return new WaitForSeconds(1f);
        List<ConfigPurchaseData.GiftData> giftDatas = ConfigPurchaseDataMgr.Get(40060314).GetGiftItems();
        int index = 0;
        for (int i = 0; i < 6; i++)
        {
            if (boxList[i].IsOpen)
            {
                continue;
            }
            ItemData giftItem = new ItemData();
            giftItem.id = giftDatas[index].base_id;
            giftItem.num = giftDatas[index].num;
            index++;
            boxList[i].ShowLastAllBox(giftItem);
        }
        clickTime = 1;
        ShowLeftSp(true);
        UpdateClickPay(1);
    }
    /// <summary>
    /// Shows a reward popup, and the picked box is opened only once that popup closes, through its
    /// close handler.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, ConfigMultilingualDataMgr.Get(89).value, string.Empty);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            boxList[clickBoxIndex].OpenTreasureBox();
        });
    }

    /// <summary>
    /// Opens each box not yet open with the next gift entry from the purchased data, using the same
    /// in-order matching as StartOpenBox. It then moves straight to the result panel, so no further
    /// box clicks are possible.
    /// </summary>
    public void RewardForBoxAll(ConfigPurchaseData data)
    {
        List<ConfigPurchaseData.GiftData> giftDatas = data.GetGiftItems();
        int index = 0;
        for (int i = 0; i < 6; i++)
        {
            if (boxList[i].IsOpen)
            {
                continue;
            }
            ItemData m_lastdata = new ItemData();
            m_lastdata.id = giftDatas[index].base_id;
            m_lastdata.num = giftDatas[index].num;
            index++;
            boxList[i].OpenTreasureBox(m_lastdata);
        }

        SwtichToResultPanel();
    }

    /// <summary>
    /// Stores how much real time has passed since m_lastTime. With m_lastTime 100 and a pause at
    /// 130, diff_Time is 30.
    /// </summary>
    public void onPause()
    {
        diff_Time = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = 0f;

    }

    public void onResume()
    {
        // Rebuilds the reference time so that elapsed time excludes the pause. Resuming at 200
        // after the example above gives m_lastTime 170, and 30 seconds still count as elapsed.
        m_lastTime = Time.realtimeSinceStartup - diff_Time ;
    }

    public void ChangeBtnState( bool state)
    {

        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(state);
        }
    }

    public void RefreshRankInfo()
    {
        m_rankPanel.RefreshData();
    }


    #region 开宝箱之后弹框

    /// <summary>
    /// Free rewards collected through AddFreeBoxReward; OpenFreeBoxReward shows them and then
    /// clears them.
    /// </summary>
    private List<ItemData> freeDatas = new List<ItemData>();//免费领取
    

    public void AddFreeBoxReward(int baseId, int num)
    {
        ItemData data = new ItemData();
        data.id = baseId;
        data.num = num;
        freeDatas.Add(data);
    }

    /// <summary>
    /// Paid rewards collected through AddBoxReward; OpenBoxReward merges them by id, shows them and
    /// then clears them.
    /// </summary>
    private List<ItemData> datas = new List<ItemData>();//付费购买领取

    public void AddBoxReward(int baseId, int num)
    {
        ItemData data = new ItemData();
        data.id = baseId;
        data.num = num;
        datas.Add(data);
    }

    /// <summary>
    /// Last step of the popup chain. If any free rewards are queued they are shown and cleared, and
    /// the buttons and default gift bag follow only after that popup closes; otherwise they follow
    /// at once. The gift bag opens only when the default gift config is valid, non-empty and passes
    /// GiftBagWindow.CheckOpen.
    /// </summary>
    public void OpenFreeBoxReward()
    {
        if (freeDatas != null && freeDatas.Count > 0)
        {
            SingletonWindow<RewardWindow>.Instance.OpenByType(RewardModel.RewardType.Type6, freeDatas, ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value);
            freeDatas.Clear();
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
            {
                kupaoBgPanel.ShowBtn(true);

                if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count > 0)
                {
                    // The default gift list is copied into a new list before GetData is called on
                    // it.
                    List<GiftBagWindow.GiftDefaultData> giftBuyType = new List<GiftBagWindow.GiftDefaultData>();
                    for (int i = 0; i < ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count; i++)
                    {
                        giftBuyType.Add(ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas[i]);
                    }
                    GiftBagWindow.GiftDefaultData selfGiftData = ConfigGiftDefaultDataMgr.GetData(giftBuyType);
                    if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(selfGiftData))
                    {
                        SingletonWindow<GiftBagWindow>.Instance.Open(null);
                    }
                }
            });

        }
        else
        {
            kupaoBgPanel.ShowBtn(true);

            if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count > 0)
            {
                List<GiftBagWindow.GiftDefaultData> giftBuyType = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count; i++)
                {
                    giftBuyType.Add(ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData selfGiftData = ConfigGiftDefaultDataMgr.GetData(giftBuyType);
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(selfGiftData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open(null);
                }
            }
        }
    }

    public ItemData FindItemData(List<ItemData> dataList,int id)
    {
       return dataList.Find((ItemData d) => { return d.id == id; });
    }

    /// <summary>
    /// Called at the end of scoreAni, it merges queued paid rewards that share an id into one entry
    /// each. Datas (5,2), (7,1) and (5,3) become (5,5) and (7,1). It then shows them and opens the
    /// free rewards when that popup closes. Merging goes into new ItemData objects, so the queued
    /// entries keep their own counts.
    /// </summary>
    public void OpenBoxReward()
    {
        if (datas.Count > 0)
        {
            List<ItemData> readyData = new List<ItemData>();
            for (int i = 0; i < datas.Count;i++)
            {
                ItemData existing =  FindItemData(readyData, datas[i].id);
                if (existing != null)
                {
                    existing.num += datas[i].num;
                }
                else
                {
                    readyData.Add(new ItemData(datas[i].id, datas[i].num));
                }

            }

            datas.Clear();
            SingletonWindow<RewardWindow>.Instance.OpenByType(RewardModel.RewardType.Type6, readyData, ConfigMultilingualDataMgr.Get(89).value);
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
            {
                OpenFreeBoxReward();
            });

        }
        else
        {
            OpenFreeBoxReward();
        }
    }

    #endregion
}

/// <summary>
/// Drives the score, gold and best-score labels of the result panel and plays the new-record
/// effect.
/// </summary>
public class KupaoResultPassPanel
{
    private GameObject m_panel;
    private UILabel lb_score;
    private UILabel lb_reward_GoldNum;
    private UILabel lb_History;
    

    private GameObject m_effect;
    private GameObject m_effect_target;

    public KupaoResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_score = Utils.Find<UILabel>(m_panel, "Panel/LB_Score");
        lb_reward_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");
        lb_History = Utils.Find<UILabel>(m_panel, "BG_History/LB_Content");
        m_effect_target = Utils.Find(m_panel, "LB_Score");

        // The effect anchor stays hidden until a record effect is first loaded into it.
        m_effect_target.SetActive(false);

    }

    public void RefreshScore(string score)
    {
        lb_score.text = score;
    }

    /// <summary>
    /// A score equal to or above the stored best counts as a new record: it is stored with a clock
    /// timestamp and sent, and the effect is loaded on first use or shown again later. Otherwise,
    /// when rank data exists and BiggerThanLastHighScore holds, the stored best is sent again; in
    /// every other case only rank info is requested. The history label always ends showing the
    /// stored best.
    /// </summary>
    public void RefreshLastHighScore(int score)
    {   
        //保存无尽最高分
        if (GameData.resultData.LastKuapoHighScore <= score)
        {
            //创建特效
            GameData.resultData.LastKuapoHighScore = score;
            GameData.resultData.KuapoHighScoreTimestamp = (int)Singleton<Clock>.Instance.seconds;

            SendAgent.SendScoreReq(score);

            if (m_effect == null)
            {
                // The effect loads asynchronously, so the anchor is activated and the effect
                // positioned only in the callback. m_effect stays null until then.
                Singleton<AssetMgr>.Instance.LoadEffect("ui_lszjjs_effect001", delegate (GameObject prefab)
                {
                    m_effect = Utils.Instantiate(prefab, m_effect_target.transform);
                    m_effect_target.gameObject.SetActive(true);
                    m_effect.transform.localPosition = new Vector3(0, -191,0);
                }, false);
            }else
            {
                m_effect.SetActive(true);
            }
        }
        else if (GameData.GetRankDatas().Count > 0 && GameData.BiggerThanLastHighScore(GameData.resultData.LastKuapoHighScore, GameData.GetRankDatas()))
        {
            SendAgent.SendScoreReq(GameData.resultData.LastKuapoHighScore);
        }
        else
        {
           SendAgent.GetRankInfoReq();
        }
        lb_History.gameObject.SetActive(true);
        lb_History.text = string.Format(ConfigMultilingualDataMgr.Get(60).value, GameData.resultData.LastKuapoHighScore);
    }

    public void RefreshGoldNum(string goldNum)
    {
        lb_reward_GoldNum.text = goldNum;
        lb_reward_GoldNum.gameObject.SetActive(true);
    }
}


/// <summary>
/// Controls the result background and the restart and back buttons, and mirrors their visibility
/// into the window's HasShowBgPanel.
/// </summary>
public class KupaoResultBgPanel
{
    private GameObject m_panel;
    private UILabel lb_reward_restart;
    private GameObject btn_Restart;
    private GameObject btn_Back;
    private GameObject bg;
    public KupaoResultBgPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        bg = Utils.Find(m_panel, "SCV_Items/BG");
        lb_reward_restart = Utils.Find<UILabel>(m_panel, "SCV_Items/BTN_Restart/Label");
        btn_Restart = Utils.Find(m_panel, "SCV_Items/BTN_Restart");
        btn_Back = Utils.Find(m_panel, "SCV_Items/BTN_Back");
        bg.SetActive(false);
        // Buttons start hidden and come back only at the end of the reward popup chain.
        ShowBtn(false);
    }

    public void ShowBg()
    {
        bg.SetActive(true);
    }

    public void ShowBtn(bool isShow)
    {
        btn_Restart.SetActive(isShow);
        btn_Back.SetActive(isShow);
        // Goes through the window singleton, so HasShowBgPanel follows every show or hide call,
        // including the one made while this panel is built in OnStart.
        SingletonWindow<KupaoResultWindow>.Instance.HasShowBgPanel = isShow;
    }

}

/// <summary>
/// Builds the ranking rows by cloning one template row under rankInfo.
/// </summary>
public class RankPanel
{
    private GameObject m_panel;
    private GameObject m_item_prefab;
    private GameObject m_item_target;

    private GameObject rank_bg;

    private List<ResultRankItem> rankItemList;
    public RankPanel(GameObject panel)
    {
        m_panel = panel;
        m_item_prefab = Utils.Find(m_panel, "RankBg/rankInfo/RankItem");
        m_item_target = Utils.Find(m_panel, "RankBg/rankInfo");
        rankItemList = new List<ResultRankItem>();
    }
    /// <summary>
    /// Each call replaces the rows of rankItemList with new ones. Rows are spaced 100 apart from y =
    /// -108, so row 4 sits at -508.
    /// </summary>
    public void RefreshData()
    {
        m_item_target.SetActive(true);
        // Old rows are destroyed first, so repeated refreshes don't stack duplicates under the
        // target.
        for (int i = 0; i < rankItemList.Count; i++)
        {
            rankItemList[i].Destroy();
        }
        rankItemList.Clear();
        // With no rank data the list stays empty and only the cleared container shows.
        if (GameData.GetRankDatas().Count > 0)
        {
            List<RankInfo> datas = GameData.GetFiveRankDatas(GameData.globalData.lastRank, GameData.GetRankDatas());

            for (int i = 0; i < datas.Count; i++)
            {
                GameObject go = Utils.Instantiate(m_item_prefab, m_item_target.transform);
                go.SetActive(true);
                go.transform.localPosition = new Vector3(0, -108 - 100 * i, 0);
                ResultRankItem item = new ResultRankItem(go, datas[i], i);
                rankItemList.Add(item);
            }
        }
    }

    public void ShowBg()
    {
        m_panel.SetActive(true);
    }

    /// <summary>
    /// Looks up the label by path on each call instead of caching it.
    /// </summary>
    public void SetLastRank(string rank)
    {
        Utils.Find<UILabel>(m_panel, "RankBg/rankInfo/lab_rank_num/Label").text = rank;
    }
}

/// <summary>
/// Fills one ranking row from a RankInfo, for the row position given by index.
/// </summary>
public class ResultRankItem
{
    GameObject container;

    UISprite background;
    UILabel white_point;

    UISprite rank_icon;
    UILabel rank_label;
    UISprite player_icon;
    UILabel player_name;
    UILabel player_score;


    GameObject m_go;
    RankInfo m_rankData;
    int m_index;
    public ResultRankItem(GameObject go, RankInfo rankData, int index)
    {
        m_go = go;
        m_index = index;
        m_rankData = rankData;
        container = Utils.Find(m_go, "Container");
        background = Utils.Find<UISprite>(m_go, "Container/Background");
        white_point = Utils.Find<UILabel>(m_go, "WhitePoint");
        rank_icon = Utils.Find<UISprite>(m_go, "Container/RankIcon");
        rank_label = Utils.Find<UILabel>(m_go, "Container/Rank");
        player_icon = Utils.Find<UISprite>(m_go, "Container/PlayerIcon");
        player_score = Utils.Find<UILabel>(m_go, "Container/Score");
        player_name = Utils.Find<UILabel>(m_go, "Container/Name");
        Init();
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref m_go);
    }

    private void Init()
    {
        // Row index 2 becomes a plain white-point placeholder when globalData.lastRank is 0, and
        // its container is hidden.
        if (m_index == 2 && GameData.globalData.lastRank == 0)
        {
            white_point.enabled = true;
            container.SetActive(false);
        }
        else
        {
            white_point.enabled = false;
            container.SetActive(true);
            // The player's own entry is picked out by comparing device ids and gets the other
            // background sprite.
            if (m_rankData.device_id == SystemInfo.deviceUniqueIdentifier)
            {
                background.spriteName = "bg_pmdk003";
            }
            else
            {
                background.spriteName = "bg_pmdk001";
            }

            // Ranks 1 to 3 use an icon named from the rank, so rank 2 gives ico-paim002; higher
            // ranks show the number as text.
            if (m_rankData.rank > 3)
            {
                rank_icon.enabled = false;
                rank_label.enabled = true;
                rank_label.text = m_rankData.rank.ToString();
            }
            else
            {
                rank_icon.enabled = true;
                rank_label.enabled = false;
                rank_icon.spriteName = "ico-paim00" + m_rankData.rank.ToString();
            }
            // The avatar sprite name is built by appending image_id, so image_id 3 gives
            // icon_tx_10003.
            player_icon.spriteName = "icon_tx_1000" + m_rankData.image_id;
            player_name.text = m_rankData.name;
            player_score.text = m_rankData.score.ToString();
        }
    }
}
