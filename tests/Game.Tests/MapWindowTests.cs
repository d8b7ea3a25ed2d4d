/*
 * Drives the level map end to end through GameHarness. Each test gets a freshly started server and
 * game, then seeds save data through GameData before opening the map from MainWindow. Helpers find
 * nodes, detail-panel cells and buttons by their path in the scene, so the tests depend on that
 * hierarchy. Time only moves through EngineLoop.Run, Step or StepUntil. An assertion made right
 * after a click therefore sees only what the click handler did at once, and state switches such as
 * entering a level need extra frames. Every test ends with GameHarness.AssertNoErrors.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The level map from MainWindow's map button: nodes and stars, the detail panel, start items and
// blessings, buying them, Play into the level, star rewards, characters won on a level.
public class MapWindowTests
{
    /// <summary>
    /// xUnit builds a new instance for every Fact, so this setup runs before each test. StepUntil
    /// is needed because the sign-in gift only opens once the start's time sync has finished; it is
    /// closed so it does not sit over the map.
    /// </summary>
    public MapWindowTests()
    {
        GameHarness.StartServer();
        GameHarness.Start();
        // the start's time sync opens the sign-in gift; the player closes it
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        SingletonWindow<SignGiftWindow>.Instance.Close();
    }

    private static MapWindow Map { get { return SingletonWindow<MapWindow>.Instance; } }

    private static void Click(string path)
    {
        // Paths given to Click are relative to the map window's root.
        GameHarness.Click(Map.Find(path));
    }

    // Opens the map from the main window and lets the "new stage" animation finish.
    private static void OpenMap()
    {
        GameHarness.Click(MainWindow.Instance.Find("Bottom/BtnMap"));
        // The run gives the opening animation time to finish before a test clicks a node.
        EngineLoop.Run(60);
    }

    private static GameObject Node(int stage)
    {
        // Stage nodes sit under chapter 1001 and are named by a three-digit stage number, so
        // Node(3) finds ".../1001/003". That node belongs to dungeon id 1001003 in GameData.
        return Map.Find("AnchorCenter/MapScroll/Dungeon/1001/" + stage.ToString("000"));
    }

    // The shop cell of that item in the detail panel's grid.
    private static GameObject Cell(int itemId)
    {
        // Scans the grid's children in order, matching on ItemShopCell.itemId.
        Transform grid = Map.Find("AnchorCenter/LevelDetail/SCV_Items/Grid").transform;
        for (int i = 0; i < grid.childCount; i++)
            if (grid.GetChild(i).GetComponent<MapWindow.ItemShopCell>().itemId == itemId)
                return grid.GetChild(i).gameObject;
        // Returns null when the item is not offered, so a chained .transform call then fails the
        // test with a NullReferenceException.
        return null;
    }

    private static void OpenDetail(int stage)
    {
        OpenMap();
        GameHarness.Click(Node(stage));
        // Checking the panel here makes a failed open show up as this assertion rather than as a
        // null cell later.
        Assert.True(Map.Find("AnchorCenter/LevelDetail").activeSelf);
    }

    private static string StateName()
    {
        // The state is compared by runtime type name: "GameState_Task" while a level runs and
        // "GameState_Main" on the menu.
        return Singleton<GameStateMgr>.Instance.Current.GetType().Name;
    }

    [Fact]
    public void StageOnePlayedFromTheMapShowsItsStarsOpensStageTwoAndEarnsTheStarReward()
    {
        OpenMap();
        // A fresh save shows six stage nodes in chapter 1001.
        Assert.Equal(6, Map.Find("AnchorCenter/MapScroll/Dungeon/1001").transform.childCount);
        // Returns to the main window so that OpenDetail's OpenMap can press BtnMap again.
        Click("AnchorBL/panel/BTN-Return");
        OpenDetail(1);
        Assert.Equal(3, Map.Find("AnchorCenter/LevelDetail/star").transform.childCount);
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        EngineLoop.Run(100);
        Assert.Equal("GameState_Task", StateName());
        Singleton<KupaoData>.Instance.AddScore(3456f / GameData.globalData.scoringMultiple);   // the third star ends the level
        // A single step is enough for the result window to open once the score is added.
        EngineLoop.Step();
        LevelResultWindow result = SingletonWindow<LevelResultWindow>.Instance;
        Assert.True(result.IsOpened);
        // Clicking the box before its collider is enabled would do nothing.
        GameHarness.StepUntil(() => result.Find("AnchorCenter/RewardPanel/ItemList/box_item_1/box_close").GetComponent<BoxCollider>().enabled);
        GameHarness.Click(result.Find("AnchorCenter/RewardPanel/ItemList/box_item_1/box_close"));
        // ClickTime reaches 1 once the first box has been opened.
        GameHarness.StepUntil(() => result.ClickTime == 1);
        GameHarness.Click(result.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        // btn_left is followed by two RewardWindows in turn, and each must be confirmed.
        for (int i = 0; i < 2; i++)
        {
            GameHarness.StepUntil(() => SingletonWindow<RewardWindow>.Instance.IsOpened);
            GameHarness.Click(SingletonWindow<RewardWindow>.Instance.Find("AnchorCenter/Btn_sure"));
        }
        // BTN_Strong leads from the result window back to the map.
        GameHarness.Click(result.Find("AnchorTop/Background/BTN_Strong"));
        EngineLoop.Run(60);
        Assert.True(Map.IsOpened);
        // "lab-dengji001" marks an earned star and "lab-dengji002" an unearned one. The next test
        // shows this: one star on stage 2 gives 001, 002, 002.
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal("lab-dengji001", Node(1).transform.Find("star").GetChild(i).GetComponent<UISprite>().spriteName));
        // Finishing stage 1 enables stage 2's collider and hides its lock.
        Assert.True(Node(2).GetComponent<BoxCollider>().enabled);
        Assert.False(Node(2).transform.Find("lock").gameObject.activeSelf);
        int gold = GameData.gold;
        Click("AnchorBR/panel/btn_star");
        GameHarness.Click(SingletonWindow<StarRewardWindow>.Instance.Find("AnchorCenter/Btn_sure"));
        // Three stars reach the first tier, which pays 500 gold.
        Assert.Equal(gold + 500, GameData.gold);
        Click("AnchorBL/panel/BTN-Return");   // back on the main screen (clears the level result's return flag)
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void MapShowsStarsAndUnlocksUpToTheFirstStageWithoutStars()
    {
        // Dungeon ids join the chapter and stage: 1001001 is stage 1 of chapter 1001.
        GameData.SetDungeonStar(1001001, 3);
        GameData.SetDungeonStar(1001002, 1);
        OpenMap();
        Assert.True(Map.IsOpened);
        Assert.False(MainWindow.Instance.Find("Bottom").activeSelf);
        Assert.Equal("1-1", Node(1).transform.Find("name").GetComponent<UILabel>().text);
        // A local helper that reads the sprite names of a node's three star children.
        string[] Stars(int stage)
        {
            Transform star = Node(stage).transform.Find("star");
            return new[] { star.GetChild(0), star.GetChild(1), star.GetChild(2) }.Select(s => s.GetComponent<UISprite>().spriteName).ToArray();
        }
        Assert.Equal(new[] { "lab-dengji001", "lab-dengji001", "lab-dengji001" }, Stars(1));
        Assert.Equal(new[] { "lab-dengji001", "lab-dengji002", "lab-dengji002" }, Stars(2));
        // stage 3 is the newest open one (its path animation has run); 4 and on are locked
        Assert.Equal(1001003, GameData.dungeonData.cur);
        foreach (int stage in new[] { 1, 2, 3 })
        {
            Assert.True(Node(stage).GetComponent<BoxCollider>().enabled);
            Assert.False(Node(stage).transform.Find("lock").gameObject.activeSelf);
        }
        foreach (int stage in new[] { 4, 5, 6 })
        {
            Assert.False(Node(stage).GetComponent<BoxCollider>().enabled);
            Assert.True(Node(stage).transform.Find("lock").gameObject.activeSelf);
        }
        // The label is stars held over the first tier still unclaimed: 3 + 1 = 4 against 3.
        Assert.Equal("4/3", Map.Find<UILabel>("AnchorBR/panel/btn_star/Label").text);

        Click("AnchorBL/panel/BTN-Return");
        // Closing the map shows the main window's bottom bar again, which opening it had hidden.
        Assert.False(Map.IsOpened);
        Assert.True(MainWindow.Instance.Find("Bottom").activeSelf);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void DetailPanelShowsTheStageItsStarsAndTheLifeAgainstTheRecommended()
    {
        GameData.SetDungeonStar(1001001, 2);
        OpenDetail(1);
        // Clicking a node sets curDungeonId to that stage's id.
        Assert.Equal(1001001, MapWindow.curDungeonId);
        Assert.Equal("第1关", Map.Find<UILabel>("AnchorCenter/LevelDetail/Bg/levelname").text);
        Assert.Equal("得分达到1000", Map.Find<UILabel>("AnchorCenter/LevelDetail/Bg/dosth").text);
        Transform stars = Map.Find("AnchorCenter/LevelDetail/star").transform;
        // Star 2's score threshold is 2000. With two stars earned, star 2's marker sprite is shown
        // and star 3's is not.
        Assert.Equal("2000", stars.Find("2/num").GetComponent<UILabel>().text);
        Assert.True(stars.Find("2/Bg/Sprite").gameObject.activeSelf);
        Assert.False(stars.Find("3/Bg/Sprite").gameObject.activeSelf);
        // first character at level 1: life 30 against the recommended 20
        Assert.Equal("推荐生命20，当前生命[FFFFFF]30[-]", Map.Find<UILabel>("AnchorCenter/LevelDetail/Bg/tili").text);
        // the start items of the level mode, with price and owned count
        Assert.Equal("500", Cell(21001).transform.Find("btn_buy/Label").GetComponent<UILabel>().text);
        // The blessing cell has no use toggle, because buying a blessing applies it at once.
        Assert.Equal("祝福", Cell(22001).transform.Find("name").GetComponent<UILabel>().text);
        Assert.False(Cell(22001).transform.Find("BTN_Open").gameObject.activeSelf);

        // Btn_return only hides the detail panel; the map stays open.
        Click("AnchorCenter/LevelDetail/Bg/Btn_return");
        Assert.False(Map.Find("AnchorCenter/LevelDetail").activeSelf);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StartItemsToggleAndBuyWithGoldOrDiamondsAndBlessingsRoll()
    {
        // With these amounts, one gold item takes 1000 to 500 gold. Diamonds fall from 15 to 10
        // after the diamond item and to 0 after a blessing, so the last blessing press has neither
        // card nor diamonds.
        GameData.gold = 1000;
        GameData.diamond = 15;
        OpenDetail(1);
        // the use toggle of an item flips its start flag
        GameObject toggle = Cell(21002).transform.Find("BTN_Open").gameObject;
        GameHarness.Click(toggle);
        // TaskStartUsingItemDict is keyed by item id and records whether the item is used at the
        // level's start.
        Assert.True(ItemShopDataMgr.TaskStartUsingItemDict[21002]);
        // The toggle's BG child shows the on state.
        Assert.True(toggle.transform.Find("BG").gameObject.activeSelf);
        GameHarness.Click(toggle);
        Assert.False(ItemShopDataMgr.TaskStartUsingItemDict[21002]);

        // buying an item takes its price, adds one and switches it on
        GameHarness.Click(Cell(21001).transform.Find("btn_buy").gameObject);
        Assert.Equal(500, GameData.gold);
        Assert.Equal(1, GameData.GetItemNum(21001));
        Assert.True(ItemShopDataMgr.TaskStartUsingItemDict[21001]);
        // The cell's count label updates at once, without a frame step.
        Assert.Equal("1", Cell(21001).transform.Find("count").GetComponent<UILabel>().text);
        GameHarness.Click(Cell(21003).transform.Find("btn_buy").gameObject);
        // Item 21003 is priced in diamonds: 15 - 10 leaves 5 spent.
        Assert.Equal(10, GameData.diamond);
        Assert.Equal(1, GameData.GetItemNum(21003));

        // a blessing costs 10 diamonds and rolls one of the buffs of item 22001
        GameHarness.Click(Cell(22001).transform.Find("btn_buy").gameObject);
        Assert.Equal(0, GameData.diamond);
        // bless_task holds the id of the buff that was rolled.
        Assert.Contains(GameData.globalData.bless_task, new[] { 24001, 24002, 29001 });
        UILabel bless = Map.Find<UILabel>("AnchorCenter/LevelDetail/Bg/bless");
        Assert.True(bless.gameObject.activeSelf);
        // The bless label shows the rolled buff's desc from ConfigBuffDataMgr.
        Assert.Equal(ConfigBuffDataMgr.Get(GameData.globalData.bless_task).desc, bless.text);
        // an owned blessing card is used instead of diamonds
        GameData.SetItemNum(22001, 1);
        GameHarness.Click(Cell(22001).transform.Find("btn_buy").gameObject);
        // The card is used up while diamonds stay at 0, so a card takes priority over paying.
        Assert.Equal(0, GameData.GetItemNum(22001));
        Assert.Equal(0, GameData.diamond);
        Assert.NotEqual(0, GameData.globalData.bless_task);
        // no card and no diamonds left: the bound diamond pack is offered
        GameHarness.Click(Cell(22001).transform.Find("btn_buy").gameObject);
        // With nothing left to pay with, a message box opens instead of a purchase.
        Assert.Equal("钻石不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void NotEnoughGoldOffersTheBoundGoldPackWhichAnswersUnpaidUnlessPaid()
    {
        // 100 gold is short of item 21001's 500 price.
        GameData.gold = 100;
        OpenDetail(1);
        GameObject buy = Cell(21001).transform.Find("btn_buy").gameObject;
        GameHarness.Click(buy);
        Assert.True(MessageBox.Instance.IsOpened);
        Assert.Equal("金币不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        GameHarness.Click(MessageBox.Instance.Find("AnchorCenter/Btn_ok"));
        // Confirming the box records an onPurchase call on AndroidStandIn carrying pack id
        // 40060201.
        Assert.Contains(AndroidStandIn.Calls, c => c.StartsWith("CallStatic:onPurchase(") && c.Contains("40060201"));
        // The unpaid answer is only handled on the next step, which then shows a failure caption.
        EngineLoop.Step();
        Assert.Equal("购买失败", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal(100, GameData.gold);
        // A failed purchase leaves gold and the item count unchanged.
        Assert.Equal(0, GameData.GetItemNum(21001));
        MessageBox.Instance.Close();

        // paid: the 2000 gold pack arrives and the item is bought with it
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(buy);
        GameHarness.Click(MessageBox.Instance.Find("AnchorCenter/Btn_ok"));
        EngineLoop.Step();
        // 100 held + 2000 from the pack - 500 for the item = 1600.
        Assert.Equal(100 + 2000 - 500, GameData.gold);
        Assert.Equal(1, GameData.GetItemNum(21001));
        Assert.True(ItemShopDataMgr.TaskStartUsingItemDict[21001]);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void PlaySpendsStaminaUsesTheBlessingCardAndEntersTheLevel()
    {
        // One star on stage 1 opens stage 2; the blessing card is then spent by Play.
        GameData.SetDungeonStar(1001001, 1);
        GameData.SetItemNum(22001, 1);
        OpenDetail(2);
        // tili is the stamina that Play spends, one per start.
        int tili = GameData.globalData.tili;
        DataEyeLog.Calls.Clear();
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        Assert.Equal(tili - 1, GameData.globalData.tili);
        Assert.Equal(0, GameData.GetItemNum(22001));
        Assert.NotEqual(0, GameData.globalData.bless_task);
        // The state is still Main right after the click, because entering the level takes frames.
        Assert.Equal("GameState_Main", StateName());
        // a second press while the level starts does nothing
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        Assert.Equal(tili - 1, GameData.globalData.tili);
        // The 100-step run lets the level load finish.
        EngineLoop.Run(100);
        Assert.Equal("GameState_Task", StateName());
        Assert.Equal(1001002, MapWindow.curDungeonId);
        Assert.True(SingletonWindow<HUDWindow>.Instance.IsOpened);
        // Entering the level logs a DCLevels.begin call with the stage id.
        Assert.Contains("DCLevels.begin(1001002)", DataEyeLog.Calls);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void PlayWithAToggledItemOutOfStockAndTheItemBagSoldOutStartsTheLevel()
    {
        GameData.SetPurchaseData(40060603, 5);   // the item bag's limit of five reached
        OpenDetail(1);
        GameHarness.Click(Cell(21002).transform.Find("BTN_Open").gameObject);
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        // A toggled item with none owned would otherwise lead to the item bag; with the bag sold
        // out, Play goes straight on.
        Assert.False(SingletonWindow<GiftBagWindow>.Instance.IsOpened);
        EngineLoop.Run(100);
        Assert.Equal("GameState_Task", StateName());
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void NotEnoughStaminaOpensTheShopOnTheStaminaTabAndStaysOnTheMap()
    {
        // Zero stamina makes Play refuse before any level loading starts.
        GameData.globalData.tili = 0;
        OpenDetail(1);
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        Assert.Equal("体力不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        GameHarness.Click(MessageBox.Instance.Find("AnchorCenter/Btn_ok"));
        Assert.True(SingletonWindow<ShopWindow>.Instance.IsOpened);
        Transform packs = SingletonWindow<ShopWindow>.Instance.Find("AnchorCenter/ItemList").transform;
        Assert.Equal(new[] { "40060101", "40060205" }, Enumerable.Range(0, packs.childCount).Select(i => packs.GetChild(i).name));   // the stamina tab
        EngineLoop.Run(100);
        // The state stays Main: refusing for lack of stamina never enters the level.
        Assert.Equal("GameState_Main", StateName());
        // Stamina is still 0, so opening the shop spent nothing.
        Assert.Equal(0, GameData.globalData.tili);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void LifeBelowTheRecommendedWarnsAndPlayAnywayStartsTheLevel()
    {
        // One star on each of stages 1 to 3 opens stage 4.
        for (int id = 1001001; id <= 1001003; id++)
            GameData.SetDungeonStar(id, 1);
        ConfigGiftDefaultDataMgr.auto_choose_prop = 0;   // no start items picked by chance (the SDK's B10)
        OpenDetail(4);   // recommends 40 life, the first character has 30
        int tili = GameData.globalData.tili;
        Click("AnchorCenter/LevelDetail/Bg/BTN-Play");
        Assert.Equal("生命不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        // The warning comes before stamina is spent; only Btn_middle goes on and takes the one
        // point.
        Assert.Equal(tili, GameData.globalData.tili);
        GameHarness.Click(MessageBox.Instance.Find("AnchorCenter/Btn_middle"));
        Assert.Equal(tili - 1, GameData.globalData.tili);
        EngineLoop.Run(100);
        Assert.Equal("GameState_Task", StateName());
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StarRewardIsClaimedOnceTheStarsReachTheTierAndNotBefore()
    {
        // Two stars are below the first tier's 3, so only Btn_hasget is shown.
        GameData.SetDungeonStar(1001001, 2);
        OpenMap();
        Click("AnchorBR/panel/btn_star");
        StarRewardWindow stars = SingletonWindow<StarRewardWindow>.Instance;
        Assert.True(stars.IsOpened);
        Assert.Equal("领取当前奖励需要星星数：3", stars.Find<UILabel>("AnchorCenter/lb_needstar").text);
        Assert.False(stars.Find("AnchorCenter/Btn_sure").activeSelf);
        Assert.True(stars.Find("AnchorCenter/Btn_hasget").activeSelf);
        // btn_reback closes the window, so a later btn_star click opens it afresh with the new
        // star count.
        GameHarness.Click(stars.Find("AnchorCenter/btn_reback"));
        Assert.False(stars.IsOpened);

        // This brings the total to 2 + 1 = 3, which reaches the first tier.
        GameData.SetDungeonStar(1001002, 1);
        int gold = GameData.gold;
        Click("AnchorBR/panel/btn_star");
        Assert.True(stars.Find("AnchorCenter/Btn_sure").activeSelf);
        GameHarness.Click(stars.Find("AnchorCenter/Btn_sure"));
        Assert.Equal(gold + 500, GameData.gold);
        // Cur_StarReward_Lv counts the tiers claimed so far.
        Assert.Equal(1, GameData.dungeonData.Cur_StarReward_Lv);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);
        // on to the next tier (6 stars), not yet reached
        Assert.Equal("领取当前奖励需要星星数：6", stars.Find<UILabel>("AnchorCenter/lb_needstar").text);
        Assert.False(stars.Find("AnchorCenter/Btn_sure").activeSelf);
        // After the claim, the map label measures against the next tier: 3 held over 6 needed.
        Assert.Equal("3/6", Map.Find<UILabel>("AnchorBR/panel/btn_star/Label").text);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void CharacterWonOnALevelIsClaimedOnlyAfterAStarThere()
    {
        GameData.SetDungeonStar(1001001, 1);
        GameData.SetDungeonStar(1001002, 1);
        OpenMap();
        // The badge sits under the star button and names the stage whose character can be won.
        GameObject badge = Map.Find("AnchorBR/panel/btn_star/getplayer");
        Assert.True(badge.activeSelf);
        // The badge points at stage 3, the first stage with no star yet, and that node shows its
        // own getplayer marker.
        Assert.Equal("1001003", badge.transform.Find("offest/BG/level").GetComponent<UILabel>().text);
        Assert.True(Node(3).transform.Find("getplayer").gameObject.activeSelf);
        GameHarness.Click(badge.transform.Find("offest/Icon").gameObject);
        Assert.True(MessageBox.Instance.IsOpened);
        // Without a star on stage 3, clicking only opens a message, and character 10006 stays at
        // level 0.
        Assert.Equal(0, GameData.GetPlayerLevel(10006));
        MessageBox.Instance.Close();

        // a star there: back on the map the character can be claimed, once
        GameData.SetDungeonStar(1001003, 1);
        // The map is closed and opened again so the badge is rebuilt from the new star data.
        Click("AnchorBL/panel/BTN-Return");
        OpenMap();
        GameHarness.Click(badge.transform.Find("offest/Icon").gameObject);
        // Claiming sets character 10006 to level 1 and hides the badge.
        Assert.Equal(1, GameData.GetPlayerLevel(10006));
        Assert.False(badge.activeSelf);
        Click("AnchorBL/panel/BTN-Return");
        OpenMap();
        // After reopening the map, both markers stay hidden, so the character can only be claimed
        // once.
        Assert.False(badge.activeSelf);
        Assert.False(Node(3).transform.Find("getplayer").gameObject.activeSelf);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void NewPlayerIsGuidedToTheFirstStageAndIntoIt()
    {
        // A new save starts at the guide's first step (the harness plays a returning player).
        PlayerPrefs.DataFolder = Path.Combine(PlayerPrefs.DataFolder, "new");
        // Reloads the data from the new folder before GameData.Init, so the game starts from an
        // empty save.
        DataMgr.Load();
        GameData.Init();
        // The log is cleared so the guide events asserted below come only from this run.
        DataEyeLog.Calls.Clear();
        OpenMap();
        GuideWindow guide = SingletonWindow<GuideWindow>.Instance;
        Assert.True(GuideWindow.isActive);
        Assert.Equal("点击第一关", guide.Find<UILabel>("AnchorCenter/lb_tips").text);

        // Each tap on the guide presses what it points at.
        GameHarness.Click(guide.Find("AnchorCenter/Mask"));
        // The first tap presses stage 1's node, which opens its detail panel just as a direct
        // click would.
        Assert.Equal(1001001, MapWindow.curDungeonId);
        Assert.True(Map.Find("AnchorCenter/LevelDetail").activeSelf);
        Assert.Equal("开始游戏", guide.Find<UILabel>("AnchorCenter/lb_tips").text);
        Assert.Contains("DCEvent.onEvent(新手引导开始)", DataEyeLog.Calls);
        GameHarness.Click(guide.Find("AnchorCenter/Mask"));
        // The second tap presses Play, ends the guide and clears the newbie flag.
        Assert.False(GuideWindow.HasNewbieGuide);
        Assert.False(GuideWindow.isActive);
        Assert.Contains("DCEvent.onEvent(新手引导结束)", DataEyeLog.Calls);
        EngineLoop.Run(100);
        Assert.Equal("GameState_Task", StateName());
        GameHarness.AssertNoErrors();
    }
}
