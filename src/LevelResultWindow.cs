/*
 * Runs the end-of-level screen for the task mode. When the window becomes active it records the
 * run's totals, derives a 0 to 3 star result from the task's objectives and builds a grid of
 * treasure boxes. On a pass it shows the boxes first, after an optional gift window, and lets the
 * player reveal one or buy the rest before switching to the result panel; on a fail it goes
 * straight to the result panel. The result panel picks a pass or fail view from the task's
 * numStars, counts score and gold up, then shows merged box rewards, first-pass rewards, star
 * saving and gift or guide pop-ups. Purchase replies and delayed message-box confirmations
 * re-enter through the public reward and Delay methods, and the exit buttons set the static return
 * flags before changing to the main game state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using IF.Data.Challenge;

/// <summary>
/// The box list is cleared and rebuilt by Init for every result, while the two reward lists keep
/// their entries until OpenBoxReward or OpenFreeBoxReward consumes them.
/// </summary>
public class LevelResultWindow : SingletonWindow<LevelResultWindow>
{
    // 打开星界连续闯关
    public static bool ReturnToMap = false;
    // 是否已出过地图
    public static bool HasReturnToMap = false;
    // 是否已出过主界面
    public static bool HasReturnToMain = false;

    public bool HasShowBgPanel = false;

    /// <summary>
    /// Star count from CheckCurrentDungeonStar, 0 to 3. Zero marks a failed level: it picks Init's
    /// fail branch, clears SwitchWindow.Succeed and sends _OnClickStrong down the upgrade path
    /// instead of to the next dungeon.
    /// </summary>
    private int curDungeonStar = 0;
    public int CurDungeonStar
    {
        get
        {
            return curDungeonStar;
        }

        set
        {
            curDungeonStar = value;
        }
    }
    /// <summary>
    /// Index into boxList of the box the player picked; StartOpenBox reveals that box and
    /// RewardForPurchase opens it once the reward window closes.
    /// </summary>
    public int clickBoxIndex;
    /// <summary>
    /// Real-time stamp used with diff_Time by onPause and onResume so that time spent paused is
    /// left out; _OnClickLeftBoxPanel sets it back to 0.
    /// </summary>
    private float m_lastTime = 0;
    private float m_advanceTime = 0;
    private float m_tick = 0;
    private int m_tick_2 = 0;
    private float diff_Time = 0f;
    /// <summary>
    /// Length of the score count-up measured in scoreAni's own steps: StartTime grows by 0.01 per
    /// step rather than by real time, so a count-up takes about fifty steps.
    /// </summary>
    private float RunTime = 0.5f;
    private float StartTime = 0f;
    /// <summary>
    /// Box-opening stage handed to UpdateClickPay: Init sets 0 so the buy-all button is hidden, and
    /// StartOpenBox sets 1 after the first box is revealed so the button shows.
    /// </summary>
    private int clickTime = 0;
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
    /// Score and gold endpoints for scoreAni; Init fills them from the run totals before any
    /// count-up can start.
    /// </summary>
    private int StartScore = 0;
    private int EndScore = 0;
    private int EndGoldNum = 0;
    /// <summary>
    /// The star count is the number of objectives met in order from the first, stopping at the
    /// first unmet one. Example: objective 0 met, objective 1 unmet gives 1 star even if objective
    /// 2 is met; all three met gives 3. Every path through the loop assigns the field, so no value
    /// from an earlier level survives.
    /// </summary>
    private void CheckCurrentDungeonStar()
    {
        for (int i = 0; i < 3; i++)
        {
            if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(i))
            {
                if (i == 2)
                {
                    CurDungeonStar = 3;
                }
            }
            else
            {
                CurDungeonStar = i;
                break;
            }
        }
    }

    LevelResultBgPanel levelBgPanel;
    LevelResultPassPanel levelPassPanel;
    LevelResultFailPanel levelFailPanel;
    /// <summary>
    /// One BoxItem per shuffled reward in Init; methods that index it with fixed counts of 3 or 6
    /// assume it has been filled to that size.
    /// </summary>
    List<BoxItem> boxList = new List<BoxItem>();

    public LevelResultWindow() : base(WindowDef.LayerType.Panel1)
    {
    }

    /// <summary>
    /// The same name is passed to GuideWindow.DoGuiGuide as the guide key for this window.
    /// </summary>
    public override string Bundle
    {
        get
        {
            return "LevelResultWindow";
        }
    }

    /// <summary>
    /// Box slots form rows of three. Slot i goes to x = startX + intervalX * (i % 3) and y = startY
    /// + intervalY * (i / 3); for i = 4 that is x = 0, y = -110.
    /// </summary>
    private const float startX = -150f;
    private const float intervalX = 150f;
    private const float startY = 60f;
    private const float intervalY = -170f;
    private const float TimeMax = 9.9f;

    private GameObject m_ResultPanel;
    private GameObject m_RewardPanel;
    private GameObject m_FailPanel;
    private GameObject m_bgPanel;
    private GameObject top_Panel;
    private UILabel lb_reward_price;
    /// <summary>
    /// Six fixed box slots, box_item_1 to box_item_6; Init can place at most six rewards.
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
    private GameObject btn_back;
    private GameObject btn_strong;
    private GameObject btn_restart;

    private GameObject libaogugu_effect;
    private GameObject goumai_shouzhi_effect;     
    
    public override void Open()
    {
        base.Open();
        // Clears buff audio left over from the run as the result window opens.
        Buff.ClearBuffAudio();
    }

    /// <summary>
    /// Caches every panel, label and button by hierarchy path and wires the click handlers. Init,
    /// the coroutines and UpdateClickPay all read these references, so they rely on this lookup
    /// having run first.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        m_bgPanel = Find("AnchorTop/Background");
        m_ResultPanel = Find("AnchorTop/ResultPanel");
        m_FailPanel = Find("AnchorTop/FailPanel");
        m_RewardPanel = Find("AnchorCenter");
        top_Panel = Find("AnchorTop");
        lb_reward_price = Find<UILabel>("AnchorCenter/RewardPanel/lb_price");
        lb_tips = Find<UILabel>("AnchorCenter/RewardPanel/lb_tips");
        lb_firsttips = Find("AnchorCenter/RewardPanel/lb_firsttips");
        lb_allget_cost = Find<UILabel>("AnchorCenter/RewardPanel/btn_allget/Label");
        m_ItemPrefab = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            m_ItemPrefab[i] = Find(string.Format("AnchorCenter/RewardPanel/ItemList/box_item_{0}", i + 1));
        }
        m_ItemList = Find("AnchorCenter/RewardPanel/ItemList");
        sp_count = Find<UISlider>("AnchorCenter/RewardPanel/ProgressBar");
        spr_cd = Find<UISprite>("AnchorCenter/RewardPanel/ProgressBar/spr_cd");
        lab_count = Find<UILabel>("AnchorCenter/RewardPanel/sp_count/lab_count");
        btn_left = Find("AnchorCenter/RewardPanel/Panel/btn_left");
        btn_allget = Find("AnchorCenter/RewardPanel/btn_allget");
        btn_back = Find("AnchorTop/Background/BTN_Back");
        btn_restart = Find("AnchorTop/Background/BTN_Restart");
        btn_strong = Find("AnchorTop/Background/BTN_Strong");

        libaogugu_effect = Find("AnchorCenter/RewardPanel/btn_allget/ui_libaogugu_effect01");
        goumai_shouzhi_effect = Find("AnchorCenter/RewardPanel/btn_allget/ui_goumaishouzhi_effect01");

        // The three panel wrappers receive their root objects here; the bg wrapper drives the pass
        // or fail background and buttons, and the pass wrapper shows score, gold and first-pass
        // rewards.
        levelBgPanel = new LevelResultBgPanel(m_bgPanel);
        levelFailPanel = new LevelResultFailPanel(m_FailPanel);
        levelPassPanel = new LevelResultPassPanel(m_ResultPanel); 

        Register(btn_left).onClick = _OnClickLeftBoxPanel;
        Register(btn_allget).onClick = _OnClickAllGet;
        Register(btn_restart).onClick = _OnClickStartAgain;
        Register(btn_back).onClick = _OnClickBack;
        Register(btn_strong).onClick = _OnClickStrong;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        // Pushes the run's coins, score, items, rolls and jumps into GameData once per activation,
        // before Init reads the same totals.
        if (active)
        {
            GameData.AddGameTimeOnce();
            GameData.RefleshCoins(Singleton<KupaoData>.Instance.GetTotalCoins(true));
            GameData.RefleshScore(Singleton<KupaoData>.Instance.GetTotalScore(true));
            GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
            GameData.AddRoll(Singleton<KupaoData>.Instance.numRolls);
            GameData.AddJump(Singleton<KupaoData>.Instance.numJumps);
            GameData.globalData.bless_task = 0;
            // WaitForSeconds runs on scaled time, so every coroutine in this window would stall if
            // the time scale were left at 0 from the run.
            Time.timeScale = 1f;
            Init();
        }
    }

    /// <summary>
    /// Rebuilds the result screen for the finished level. Stars decide the path: zero goes straight
    /// to the result panel, while a pass hides all panels, resets the box stage and lets
    /// ShowFriendShip start the box sequence.
    /// </summary>
    public void Init()
    {
        CheckCurrentDungeonStar();
        SwitchWindow.Succeed = curDungeonStar > 0;

        // Only the first entry of the list for this star count is used, so the list must not be
        // empty.
        List<ConfigTreasureboxData> data = ConfigTreasureboxDataMgr.GetFinalBoxList(CurDungeonStar);
        Logger.Debug("data.count = " + data.Count);
        List<ItemData> itemList = new List<ItemData>();
        ItemData firstData = new ItemData();
        firstData.id = data[0].item_id;
        firstData.num = data[0].num;
        itemList.Add(firstData);
        // The rest of the box rewards come from the gift items of purchase 40060314, the same
        // purchase that _OnClickAllGet and StartOpenBox use, so box contents match what buying
        // them all would give.
        ConfigPurchaseData pData = ConfigPurchaseDataMgr.Get(40060314);
        for (int i = 0 ; i < pData.GetGiftItems().Count; i++)
        {
            ItemData tempItem = new ItemData();
            tempItem.id = pData.GetGiftItems()[i].base_id;
            tempItem.num = pData.GetGiftItems()[i].num;
            itemList.Add(tempItem);
        }
        // The reward order is shuffled, so the star reward can land in any slot.
        itemList = ConfigGiftDefaultDataMgr.RandomSortList(itemList);
        // A new level's boxes replace the last level's.
        boxList.Clear();
        for (int i = 0; i < itemList.Count; i++)
        {
            // Slot placement uses the grid constants; itemList.Count above six would index past
            // m_ItemPrefab.
            m_ItemPrefab[i].transform.localPosition = new Vector3(startX + intervalX * (i % 3), startY + intervalY * (i / 3), 0);
            boxList.Add(new BoxItem(m_ItemPrefab[i], itemList[i], i));
        }

        // The count-up starts from GetNum of the total rather than from zero; for a total of 4567
        // it starts at 100.
        StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
        EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true);
        EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true);
        // The gold earned is added to GameData.gold here and reported as an item gain with its
        // amount.
        GameData.gold += EndGoldNum;
        PluginRequest.Instance.GetItem("2", "金币", EndGoldNum, "关卡中获得");
        // Zero stars is reported as a failed level and shows the result panel at once; the box
        // panel is never shown on this path.
        if (CurDungeonStar == 0)
        {
            PluginRequest.Instance.FailLevel(MapWindow.curDungeonId.ToString(), "关卡星数不足");
            m_bgPanel.SetActive(false);

            // Needs boxList to hold at least three boxes, since SwtichToResultPanel resets the
            // first three.
            SwtichToResultPanel();

            ReturnToMap = false;
            HasReturnToMap = false;
            HasReturnToMain = false;
        }
        else
        {
            PluginRequest.Instance.CompleteLevel(MapWindow.curDungeonId.ToString());
            m_ResultPanel.SetActive(false);
            m_RewardPanel.SetActive(false);
            m_FailPanel.SetActive(false);
            m_bgPanel.SetActive(false);
            // 环珍重置礼物点击的次数
            ClickTime = 0;
            // 根据点击宝箱所处的选取index
            UpdateClickPay(ClickTime);
            // On a pass the count bar, price labels and leave button start hidden; StartOpenBox
            // later shows the leave button.
            ShowCountSp(false);
            ShowRewardPriceSp(false);
            ShowLeftSp(false);
            SoundManager.PlayAudio("huode");
            ReturnToMap = false;
            HasReturnToMap = false;
            HasReturnToMain = false;
            // The box sequence starts from here, after any gift window.
            ShowFriendShip();
        }
    }

    /// <summary>
    /// Starts StartGameTimeout on every path. A character gift window can come first when the
    /// active role is not the current player, that role is at level 1 or below, and level-pass gift
    /// data exists; the coroutine then starts from either window callback.
    /// </summary>
    void ShowFriendShip()
    {
        int role = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().activeRoleId; 
        Logger.Debug("curPlayerId = " + role);
        if(role != GameData.globalData.curPlayerId && GameData.GetPlayerLevel(role) <= 1 && ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count> 0){
            GiftBagWindow.GiftDefaultData data = null;
            // The gift type is chosen by the HUD player id: 10001 and 10007 each have their own
            // type, and any other id uses the third.
            if(HUDWindow.Instance.PlayerId == 10001){
                data = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_BigBaby);
            }else if(HUDWindow.Instance.PlayerId == 10007){
                data = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_Lucky);
            }else{
                data = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_FourBrothers);
            }
            // If CheckOpen rejects the gift, the box sequence starts at once instead of waiting on
            // the gift window.
            if (GiftBagWindow.Instance.CheckOpen(data))
            {
                GiftBagWindow.Instance.Open(()=>{
                    StartCoroutine(StartGameTimeout());
                }, ()=>{
                    StartCoroutine(StartGameTimeout());
                });
            }else{
                StartCoroutine(StartGameTimeout());
            }
        }else{
            StartCoroutine(StartGameTimeout());
        }
    }

    /// <summary>
    /// Returns 10 to the power of the digit count minus two, found by dividing by 10 until one
    /// digit is left. Examples: 4567 gives 100, 45 gives 1, any one-digit value gives 0 because 1 /
    /// 10 is 0 in integer division.
    /// </summary>
    private int GetNum(int num)
    {
        int powerOfTen = 1;
        while (num / 10 != 0)
        {
            num = num / 10;
            powerOfTen = powerOfTen * 10;
        }
        return powerOfTen / 10;
    }

    /// <summary>
    /// Writes the star count only when it beats the stored value for the current dungeon, so
    /// replaying a level with fewer stars never lowers the record.
    /// </summary>
    public  void SaveDungeonStarInfo()
    {
        int saveStar = GameData.GetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id);
        if (saveStar < curDungeonStar) 
        {
            GameData.SetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id, curDungeonStar);
        }
    }

    /// <summary>
    /// Starts the purchase of 40060314 with the TreasureBoxAll action, which tags the purchase
    /// reply for the buy-all-boxes flow.
    /// </summary>
    public void _OnClickAllGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // 弹出支付框
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060314);
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
        PluginRequest.Instance.Purchase(data, string.Empty);
    }

    /// <summary>
    /// Leaves the box panel for the result panel; the score count-up and rewards follow from
    /// SwtichToResultPanel.
    /// </summary>
    public  void _OnClickLeftBoxPanel(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        m_lastTime = 0;
        SwtichToResultPanel();
    }

    /// <summary>
    /// Sets all three return flags and clears KupaoResultWindow's return flags and
    /// MapWindow.openWithDetail before changing to the main state.
    /// </summary>
    public  void _OnClickStartAgain(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickStartAgain");
        ReturnToMap = true;
        HasReturnToMap = true;
        HasReturnToMain = true;
        KupaoResultWindow.ReturnToMain = false;
        KupaoResultWindow.HasReturnToMain = false;
        KupaoResultWindow.HasReturnToMainShop = false;
        MapWindow.openWithDetail = false;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    /// <summary>
    /// Click-free entry point that runs the Back handler with no sender.
    /// </summary>
    public void OnClickBack()
    {
        _OnClickBack(null);
    }

    /// <summary>
    /// Unlike the restart handler, this sets only HasReturnToMain and clears the map flags.
    /// </summary>
    public  void _OnClickBack(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickBack");
        ReturnToMap = false;
        HasReturnToMap = false;
        HasReturnToMain = true;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    public void OnClickStrong()
    {
        _OnClickStrong(null);
    }

    /// <summary>
    /// On a pass, or when the player is at max level and all strengthening is maxed, moves
    /// MapWindow.curDungeonId to the next dungeon and returns to the main state with the map flags
    /// set. At max level with strengthening not maxed it starts the strengthen-all purchase
    /// instead.
    /// </summary>
    public void _OnClickStrong(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("_OnClickStrong");
        // Any star count above zero takes the next-dungeon path without checking level or
        // strengthening.
        if (curDungeonStar != 0)
        {
            MapWindow.curDungeonId = ConfigDungeonDataMgr.GetNextDungeonId(MapWindow.curDungeonId);
            ReturnToMap = true;
            HasReturnToMap = true;
            KupaoResultWindow.ReturnToMain = false;
            KupaoResultWindow.HasReturnToMain = false;
            MapWindow.openWithDetail = false;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            return;
        }
        else
        {
            // The max level is looked up per character, using the current player id.
            int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
            // 是否升到最大人物等级
            if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= maxLv)
            {
                // 检查强化等级是否都升级了
                if (StrengthenWindow.IsAllMax())
                {
                    MapWindow.curDungeonId = ConfigDungeonDataMgr.GetNextDungeonId(MapWindow.curDungeonId);
                    ReturnToMap = true;
                    HasReturnToMap = true;
                    KupaoResultWindow.ReturnToMain = false;
                    KupaoResultWindow.HasReturnToMain = false;
                    MapWindow.openWithDetail = false;
                    Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                    return;
                }
                else
                {
                    // 弹出对话框：购买所有技能最大升级
                    ConfigPurchaseDataMgr.CurPurchaseData = ConfigPurchaseDataMgr.Get(40060902);
                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_StrengthenAll;
                    PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
                    return;
                }
            }
        }
        // Reached only on a failed level with the player below max level.
        CharacterWindow.OnMaxLevelup(GameData.globalData.curPlayerId);
    }

    /// <summary>
    /// Box intro timeline: the reward panel appears, after 0.5 s the boxes show as open, after a
    /// further 2.45 s they change state and start animating, and after another 1.55 s they become
    /// clickable with their animation reset.
    /// </summary>
    IEnumerator StartGameTimeout()
    {
        m_RewardPanel.SetActive(true);
        yield return new WaitForSeconds(1f * 0.5f);
        for(int i = 0;i < boxList.Count;++i){
            boxList[i].ShowOpenBox(true);
        }
        yield return new WaitForSeconds(0.49f * 5);
        for (int i = 0; i < boxList.Count; ++i)
        {
            boxList[i].ChangeState(true);
            boxList[i].StartAni();
        }
        yield return new WaitForSeconds(0.31f * 5);
        for (int i = 0; i < boxList.Count; ++i)
        {
            boxList[i].ChangeClickState(true);
            boxList[i].ResetAni();
        }
    }

    /// <summary>
    /// Reveals the clicked box, then after a second fills every still-closed box of the six with
    /// the gift items of purchase 40060314, in order, and moves the stage to 1 so the leave and
    /// buy-all buttons appear.
    /// </summary>
    IEnumerator StartOpenBox()
    {
        // All boxes are made unclickable first so no second box can be picked during the reveal.
        LevelResultWindow.Instance.ChangeBtnState(false);
        yield return new WaitForSeconds(0.05f);
        boxList[clickBoxIndex].ShowIcon();
        yield return new WaitForSeconds(1);

        List<ConfigPurchaseData.GiftData> giftDatas = ConfigPurchaseDataMgr.Get(40060314).GetGiftItems();
        int index = 0;
        // The loop assumes boxList holds six boxes and that the gift list has one entry per
        // unopened box; the gift index advances only for closed boxes.
        for (int i = 0; i < 6; i++)
        {
            if (boxList[i].IsOpen)
            {
                continue;
            }
            ItemData iData = new ItemData();
            iData.id = giftDatas[index].base_id;
            iData.num = giftDatas[index].num;
            index++;
            boxList[i].ShowLastAllBox(iData);
        }
        // 改变点击次数
        ClickTime = 1;
        ShowLeftSp(true);
        UpdateClickPay(1);
    }

    /// <summary>
    /// Waits 0.45 s and then shows the icon of every one of the six boxes.
    /// </summary>
    IEnumerator StartOpenBoxAll()
    {
        yield return new WaitForSeconds(0.45f);
        for(int i = 0;i < 6;i++){
            boxList[i].ShowIcon();
        }
    }

    /// <summary>
    /// After 0.6 s shows the pass or fail background and, on a pass, the level-clear effect; after
    /// another 0.4 s shows the matching panel.
    /// </summary>
    IEnumerator StartShowBg()
    {
        yield return new WaitForSeconds(0.6f);
        // 星的个数计算 m_Dungeon.numStars
        levelBgPanel.ShowPassOrFail(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        PlayEffect(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        yield return new WaitForSeconds(0.4f);
        ShowPassOrFail();
    }

    /// <summary>
    /// Hides the box panel, resets the first three boxes' animation, shows the background for pass
    /// or fail and starts StartShowBg. Both the pass and fail paths lead here.
    /// </summary>
    private void SwtichToResultPanel()
    {
        SoundManager.PlayAudio("jiesuan");
        m_RewardPanel.SetActive(false);
        // Only the first three boxes are reset, so boxList needs at least three entries.
        for(int i = 0;i < 3;++i){
            boxList[i].ResetAni();
        }
        m_bgPanel.SetActive(true);
        // 星的个数计算 m_Dungeon.numStars
        levelBgPanel.ShowBg(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        StartCoroutine(StartShowBg());
    }

    public void ShowCountSp(bool isShow)
    {
        sp_count.gameObject.SetActive(isShow);
    }

    public void ShowRewardPriceSp(bool isShow)
    {
        lb_reward_price.gameObject.SetActive(isShow);
        lb_tips.gameObject.SetActive(isShow);
    }

    public void ShowLeftSp(bool isShow)
    {
        btn_left.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Pass or fail is read from the task's numStars here, not from curDungeonStar. A pass starts
    /// the score count-up; a fail refreshes the task view, shows the buttons, and then either
    /// offers a level-result gift or, during the newbie guide, starts the guide if it is not
    /// already active.
    /// </summary>
    public void ShowPassOrFail()
    {
        if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0)
        {
            m_ResultPanel.SetActive(true);
            m_FailPanel.SetActive(false);
            StartCoroutine(scoreAni());
        }
        else
        {
            m_ResultPanel.SetActive(false);
            m_FailPanel.SetActive(true);
            levelFailPanel.RefreshTaskData();
            levelBgPanel.ShowBtn(true);
            // Gift pop-ups appear only when no newbie guide is pending, the gift config is valid
            // and level-result gift data exists.
            if (!GuideWindow.HasNewbieGuide && ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count> 0 )
            {
                List<GiftBagWindow.GiftDefaultData> GiftList = new List<GiftBagWindow.GiftDefaultData>();
                for(int i=0;i<ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count;++i){
                    GiftList.Add(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(GiftList));
                if (GiftBagWindow.Instance.CheckOpen(data))
                {
                   GiftBagWindow.Instance.Open();
                }
            }else if(GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(LevelResultWindow.Instance.Bundle);
            }
        }
    }

    /// <summary>
    /// Counts score from StartScore to EndScore and gold from 0 to EndGoldNum, one 0.01 step at a
    /// time, then opens the box rewards after 0.5 s.
    /// </summary>
    IEnumerator scoreAni()
    {
        SoundManager.PlayAudio("jisuan");
        while (StartTime <= RunTime)
        {
            // The running value counts from StartScore up to EndScore; the final labels are set to
            // the exact totals after the loop.
            int RunScore = StartScore + Mathf.CeilToInt((StartTime / RunTime) * (EndScore - StartScore));
            levelPassPanel.RefreshScore(RunScore.ToString());
            // Example: with EndGoldNum 300 and StartTime 0.25, the gold shows ceil(0.5 * 300) =
            // 150; with StartScore 100 and EndScore 4567 the score shows 100 + ceil(0.5 * 4467) =
            // 2334.
            int RunGoldNum = 0 + Mathf.CeilToInt((StartTime / RunTime) * EndGoldNum);
            levelPassPanel.RefreshGoldNum(RunGoldNum.ToString());
            StartTime += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        levelPassPanel.RefreshScore(EndScore.ToString());
        levelPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        // StartTime is a field, so it must go back to 0 or the next count-up would skip straight
        // to the end.
        StartTime = 0;

        yield return new WaitForSeconds(0.5f);
        // 显示奖励
        OpenBoxReward();
    }

    public void ShowAfterFirstPassReward()
    {
        // 显示第一次本关卡通关的额外奖励
        OpenFreeBoxReward();
    }

    List<ItemData> freeDatas = new List<ItemData>();
    List<ItemData> datas = new List<ItemData>();

    /// <summary>
    /// Queues a first-pass reward for OpenFreeBoxReward; entries build up until it shows them.
    /// </summary>
    public void AddFreeBoxReward(int baseId, int num)
    {
        ItemData data = new ItemData();
        data.id = baseId;
        data.num = num;
        freeDatas.Add(data);
    }

    /// <summary>
    /// Queues a box reward for OpenBoxReward, which merges entries with the same id before showing
    /// them.
    /// </summary>
    public void AddBoxReward(int baseId, int num)
    {
        Logger.Debug("baseId = " + baseId + " num = " + num);
        ItemData data = new ItemData();
        data.id = baseId;
        data.num = num;
        datas.Add(data);
    }

    /// <summary>
    /// Shows queued first-pass rewards, then, after the reward window closes or at once if there
    /// are none, shows the buttons, saves the star record, starts the newbie guide if due and
    /// offers a level-pass gift when no guide is running.
    /// </summary>
    public void OpenFreeBoxReward()
    {
        if (freeDatas.Count > 0)
        {
            RewardWindow.Instance.OpenByType(RewardModel.RewardType.Type6, freeDatas, ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value);
            freeDatas.Clear();
            // The follow-up steps wait for the reward window's close handler, so the star record
            // is saved only after the player dismisses it.
            RewardWindow.Instance.AddCloseHandle(() =>
            {
                levelBgPanel.ShowBtn(true);
                // 保存关卡星数信息
                SaveDungeonStarInfo();
                // 检查是否有新手引导
                if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
                {
                    GuideWindow.DoGuiGuide(LevelResultWindow.Instance.Bundle);
                }
                // 显示限时礼包信息
                if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count> 0 && !GuideWindow.isGuiding)
                {
                    // 通关弹出礼包
                    List<GiftBagWindow.GiftDefaultData> GiftList = new List<GiftBagWindow.GiftDefaultData>();
                    for(int i=0;i<ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count;++i){
                        GiftList.Add(ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas[i]);
                    }
                    GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(GiftList));
                    if (GiftBagWindow.Instance.CheckOpen(data))
                    {
                        GiftBagWindow.Instance.Open();
                    }
                }
            });
        }
        else
        {
            // 显示按钮
            levelBgPanel.ShowBtn(true);
            // 保存关卡星数信息
            SaveDungeonStarInfo();
            // 检查是否有新手引导
            if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(LevelResultWindow.Instance.Bundle);
            }

            // 显示限时礼包信息
            if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count> 0 && !GuideWindow.isGuiding)
            {
                // 通关弹出礼包
                List<GiftBagWindow.GiftDefaultData> GiftList = new List<GiftBagWindow.GiftDefaultData>();
                for(int i=0;i<ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count;++i){
                    GiftList.Add(ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(GiftList));
                if (GiftBagWindow.Instance.CheckOpen(data))
                {
                   GiftBagWindow.Instance.Open();
                }
            }
        }
    }

    /// <summary>
    /// Returns the first entry whose id matches, or null when none does.
    /// </summary>
    public ItemData FindItemData(List<ItemData> dataList, int id)
    {
        return dataList.Find(d =>
        {
            return d.id == id;
        });
    }

    /// <summary>
    /// Merges queued box rewards by id and shows them in one reward window, then shows the
    /// first-pass reward on close or at once when the queue is empty. Example: (5, 10), (7, 1), (5,
    /// 3) become (5, 13) and (7, 1).
    /// </summary>
    public void OpenBoxReward()
    {
        if (datas.Count > 0)
        {
            // 合并数据
            List<ItemData> lastData = new List<ItemData>();
            for (int i = 0; i < datas.Count; i++)
            {
                ItemData tempData =FindItemData(lastData, datas[i].id);
                if(tempData!=null)
                {
                    tempData.num += datas[i].num;
                }else{
                    // A new ItemData is added, so the later += changes only the merged copy, never
                    // the queued entries.
                    lastData.Add(new ItemData(datas[i].id, datas[i].num));
                }
            }
            datas.Clear();

            RewardWindow.Instance.OpenByType(RewardModel.RewardType.Type6, lastData, ConfigMultilingualDataMgr.Get(89).value);
            RewardWindow.Instance.AddCloseHandle(() =>
            {
                // 显示第一次本关卡通关的额外奖励
                RefreshFirstPassReward();
            });
        }
        else
        {
            RefreshFirstPassReward();
        }
    }

    public void RefreshLastHighScore()
    {
        levelPassPanel.RefreshLastHighScore();
    }

    public void RefreshFirstPassReward()
    {
        levelPassPanel.RefreshFirstPassReward();
    }


    /// <summary>
    /// Sets the price text and the buy-all button layout for the configured pattern, then shows the
    /// buy-all button only at stages other than 0 and 3.
    /// </summary>
    public void UpdateClickPay(int _clickIndex)
    {
        // The configured price is divided by 100 in integer math: 600 shows as 6, while any price
        // under 100 gives 0 and leaves the old label text in place.
        int price = ConfigPurchaseDataMgr.Get(40060314).price / 100;
        if (price != 0)
            lb_reward_price.text = string.Format("{0}元", price);

        // Patterns 0, 1 and 2 each set the button text, price opacity, leave-button position and
        // effects; any other pattern leaves these as they were.
        if (ConfigGiftDefaultDataMgr.pattern == 0)
        {
            lb_allget_cost.text = string.Format("{0}元 购买", price);
            btn_left.transform.localPosition = new Vector3(280f, 160f, 0f);
            lb_reward_price.alpha = 1;
            libaogugu_effect.SetActive(false);
            goumai_shouzhi_effect.SetActive(false);
        }
        else if (ConfigGiftDefaultDataMgr.pattern == 1)
        {
            lb_allget_cost.text = "确定";
            lb_reward_price.alpha = 1;
            btn_left.transform.localPosition = new Vector3(280f, 160f, 0f);
            libaogugu_effect.SetActive(true);
            goumai_shouzhi_effect.SetActive(true);
        }
        else if (ConfigGiftDefaultDataMgr.pattern == 2)
        {
            lb_allget_cost.text = "领取";
            lb_reward_price.alpha = 0.7058824f;
            btn_left.transform.localPosition = new Vector3(-285f, 160f, 0f);
            libaogugu_effect.SetActive(true);
            goumai_shouzhi_effect.SetActive(true);
        }
        // When the button is shown, the price label is visible for every pattern except 0.
        if (_clickIndex == 3 || _clickIndex == 0)
        {
            btn_allget.gameObject.SetActive(false);
        }
        else
        {
            btn_allget.gameObject.SetActive(true);
            lb_reward_price.gameObject.SetActive(!(ConfigGiftDefaultDataMgr.pattern == 0));
        }
    }


    /// <summary>
    /// Starts the reveal of the box at clickBoxIndex and hides the first-time hint.
    /// </summary>
    public void OnClickBox()
    {
        StartCoroutine(StartOpenBox());
        lb_firsttips.gameObject.SetActive(false);
    } 

    /// <summary>
    /// Stores the time elapsed since m_lastTime so onResume can restore it.
    /// </summary>
    public void onPause(){
        diff_Time = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = 0;
    }

    /// <summary>
    /// Moves m_lastTime forward so realtime minus m_lastTime equals the stored diff_Time again,
    /// leaving the paused interval out.
    /// </summary>
    public void onResume(){
        m_lastTime = Time.realtimeSinceStartup - diff_Time;
    }
    #region 收到回复

    /// <summary>
    /// On a single-box purchase reply, shows the reward window and opens the box at clickBoxIndex
    /// once it closes.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        RewardWindow.Instance.Open(RewardModel.RewardType.Type3, null, ConfigMultilingualDataMgr.Get(89).value);
        RewardWindow.Instance.AddCloseHandle(() =>
        {
            // 播放开箱动画
            boxList[clickBoxIndex].OpenTreasureBox();
        });
    }

    /// <summary>
    /// On a buy-all reply, opens each still-closed box of the six with the purchase's gift items in
    /// order, then switches to the result panel. It holds the same six-box and
    /// one-gift-per-closed-box assumption as StartOpenBox.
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
            ItemData iData = new ItemData();
            iData.id = giftDatas[index].base_id;
            iData.num = giftDatas[index].num;
            index++;
            boxList[i].OpenTreasureBox(iData);
        }
        SwtichToResultPanel();
    }

    #endregion

    #region 控制宝箱点击
    /// <summary>
    /// Enables or disables clicking on every box in boxList.
    /// </summary>
    public void ChangeBtnState(bool state)
    {
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(state);
        }
    }
    #endregion

    #region 播放特效

    GameObject effect = null;

    /// <summary>
    /// Loads the level-clear effect on first use and re-shows it afterwards; a false argument does
    /// nothing.
    /// </summary>
    public void PlayEffect(bool isShow)
    {
        if (isShow)
        {
            if (effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_guankajiesuancg_effect01", (GameObject prefab) =>
                {
                    // The load completes through a callback, so the instance is checked again
                    // before the effect is attached to the window.
                    if (LevelResultWindow.Instance != null)
                    {
                        effect = Utils.Instantiate(prefab, LevelResultWindow.Instance.m_wnd.transform);
                        effect.SetActive(true);
                    }
                });
            }
            else
            {
                effect.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Showing the top panel also refreshes the bg panel's labels.
    /// </summary>
    public void ShowTopPanel(bool isShow)
    {
        top_Panel.SetActive(isShow);
        if (isShow)
        {
            levelBgPanel.RefreshLabel();
        }
    }

    public void DelayMessageBoxClick()
    {
        StartCoroutine(ClickMessageBox());
    }

    /// <summary>
    /// 主界面点击一键抽宝箱确定按钮
    /// </summary>
    IEnumerator ClickMessageBox()
    {
        // After 1.6 s, starts the TreasureBox purchase of the current purchase data, but only if
        // the message box is still open.
        yield return new WaitForSeconds(1.6f);
        if (MessageBox.Instance != null && MessageBox.Instance.IsOpened)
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
    /// 打开所有宝箱获得所有奖励
    /// </summary>
    IEnumerator ClickBoxAll()
    {
        // Same delayed check as ClickMessageBox, tagged with the TreasureBoxAll action.
        yield return new WaitForSeconds(1.6f);
        if (MessageBox.Instance != null && MessageBox.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    public void DelayClickLevelUpMax()
    {
        StartCoroutine(ClickLevelUpMax());
    }

    /// <summary>
    /// 购买等级的最大升级
    /// </summary>
    IEnumerator ClickLevelUpMax()
    {
        // Same delayed check, tagged with the LevelUpMax action.
        yield return new WaitForSeconds(1.6f);
        if (MessageBox.Instance != null && MessageBox.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    /// <summary>
    /// Sets every strengthen property to its max level, refreshes the star count on the bg panel
    /// and plays the strengthen effect.
    /// </summary>
    public void RefreshStrengthenMax()
    {
        Logger.Debug("RefreshStrengthenMax");
        for (int i = 0, length = ConfigStrengthenDataMgr.GetStrengthenDataCount(); i < length; i++)
        {
            GameData.SetPropStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], ConfigStrengthenDataMgr.GetMaxStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
        }
        // 刷新星级数量
        levelBgPanel.RefreshStarNum();
        // 播放特效
        PlayEffect();
    }

    GameObject strengthenEffect = null;

    /// <summary>
    /// Loads the strengthen effect on first use and re-shows it afterwards, then schedules
    /// ShowEffect to hide it.
    /// </summary>
    public void PlayEffect()
    {

        if (strengthenEffect == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_qianghuacg_effect001", (GameObject prefab) =>
            {
                if (LevelResultWindow.Instance != null)
                {
                    strengthenEffect = Utils.Instantiate(prefab, LevelResultWindow.Instance.m_wnd.transform);
                    strengthenEffect.SetActive(true);
                }
            });
        }
        else
        {
            strengthenEffect.SetActive(true);
        }

        StartCoroutine(ShowEffect());

    }

    /// <summary>
    /// Hides the strengthen effect after 2 s if it has loaded by then; an effect that loads later
    /// stays visible.
    /// </summary>
    IEnumerator ShowEffect()
    {
        yield return new WaitForSeconds(2.0f);
        if (strengthenEffect != null)
        {
            strengthenEffect.SetActive(false);
        }
    }

    #endregion

}
