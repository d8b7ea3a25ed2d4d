using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The result windows at the end of a run (KupaoResultWindow, LevelResultWindow with their panels and
// BoxItem): settling the run into the save, the treasure boxes, the rank panel, restart and back.
public class ResultWindowTests
{
    private const string Boxes = "AnchorCenter/RewardPanel/ItemList/box_item_";
    private const string KupaoButtons = "AnchorTop/Background/SCV_Items/";

    // Steps frames until the condition holds (at most maxFrames).
    private static void RunUntil(Func<bool> condition, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            EngineLoop.Step();
        Assert.True(condition(), "condition not reached");
    }

    // Steps frames until the condition holds, noting each new text of the label on the way.
    private static List<string> Watch(UILabel label, Func<bool> condition)
    {
        var seen = new List<string>();
        for (int i = 0; i < 600 && !condition(); i++)
        {
            EngineLoop.Step();
            if (seen.Count == 0 || seen[seen.Count - 1] != label.text)
                seen.Add(label.text);
        }
        Assert.True(condition(), "condition not reached");
        return seen;
    }

    internal static bool RewardShown()
    {
        return SingletonWindow<RewardWindow>.Instance.IsOpened;
    }

    // The counts shown by the reward window's cells, in order.
    private static string[] RewardNums()
    {
        Transform list = SingletonWindow<RewardWindow>.Instance.Find("AnchorCenter/ItemList").transform;
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.Find("num").GetComponent<UILabel>().text).ToArray();
    }

    // The rank panel's row of this device (drawn on its own background).
    internal static Transform OwnRankRow(KupaoResultWindow wnd)
    {
        Transform rankInfo = wnd.Find(KupaoButtons + "RankPanel/RankBg/rankInfo").transform;
        return Enumerable.Range(0, rankInfo.childCount).Select(i => rankInfo.GetChild(i))
            .Single(t => t.gameObject.activeSelf && t.Find("Container/Background").GetComponent<UISprite>().spriteName == "bg_pmdk003");
    }

    private static void CloseReward()
    {
        GameHarness.Click(SingletonWindow<RewardWindow>.Instance.Find("AnchorCenter/Btn_sure"));
    }

    // The game on a fresh save, its start-up time sync answered by the server stand-in.
    private static void StartGame()
    {
        GameHarness.StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        DataEyeLog.Calls.Clear();
    }

    // An endless run ended through the HUD: the revive dialog's exit opens the result window. The
    // server stand-in answers the score the result panel sends.
    internal static KupaoResultWindow EndKupaoRun(int score, int coins, bool fresh = true)
    {
        if (fresh)
            StartGame();
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        EngineLoop.Step();
        Singleton<KupaoData>.Instance.AddScore(score);
        Singleton<KupaoData>.Instance.AddCoins(coins);
        Singleton<KupaoData>.Instance.numJumps = 7;
        Player.Instance.playerInfo.hp = 0f;
        EngineLoop.Step();
        HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
        GameHarness.Click(hud.Find("Panel_Center/ReviveDialog/btn_exit"));
        KupaoResultWindow wnd = SingletonWindow<KupaoResultWindow>.Instance;
        Assert.True(wnd.IsOpened);
        return wnd;
    }

    // A level run: the third star ends it (KupaoModeTask opens the result), a lower score ends it
    // through the revive dialog's exit.
    private static LevelResultWindow EndLevel(int dungeonId, int score, int coins)
    {
        StartGame();
        MapWindow.curDungeonId = dungeonId;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        EngineLoop.Step();
        Singleton<KupaoData>.Instance.AddScore(score);
        Singleton<KupaoData>.Instance.AddCoins(coins);
        EngineLoop.Step();
        LevelResultWindow wnd = SingletonWindow<LevelResultWindow>.Instance;
        if (!wnd.IsOpened)
        {
            Player.Instance.playerInfo.hp = 0f;
            EngineLoop.Step();
            GameHarness.Click(SingletonWindow<HUDWindow>.Instance.Find("Panel_Center/ReviveDialog/btn_exit"));
        }
        Assert.True(wnd.IsOpened);
        return wnd;
    }

    // Waits for the boxes to become clickable, then opens box `index` (1..6) and waits until the
    // window counts the pick (the other boxes then turn to show their gifts).
    internal static void PickBox<T>(SingletonWindow<T> wnd, int index, Func<int> clickTime) where T : SingletonWindow<T>, new()
    {
        GameObject box = wnd.Find(Boxes + index + "/box_close");
        RunUntil(() => box.GetComponent<BoxCollider>().enabled);
        GameHarness.Click(box);
        RunUntil(() => clickTime() == 1);
    }

    [Fact]
    public void KupaoResultCreditsCoinsAndDailyTasks()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 321);
        Assert.Equal(321, GameData.gold);
        Assert.Contains("DCItem.get(2,金币,321,无尽中获得)", DataEyeLog.Calls);
        // three of the five daily quests are drawn, so at least one of these three counts
        for (int i = 0; i < GameData.GetTaskNum(); i++)
        {
            TaskItemData task = GameData.GetTask(i);
            string trigger = ConfigDailyQuestDataMgr.Get(task.id).trigger;
            if (trigger == "challenge_score") Assert.Equal(4567, task.num);
            if (trigger == "get_coins") Assert.Equal(321, task.num);
            if (trigger == "jump_times") Assert.Equal(7, task.num);
        }
        // the boxes come first: six, none open, the buy-all button hidden until a pick
        Assert.True(wnd.Find("AnchorCenter").activeSelf);
        Assert.False(wnd.Find("AnchorCenter/RewardPanel/btn_allget").activeSelf);
        Assert.Equal(0, wnd.ClickTime);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void FreeBoxGivesAPrizeAndShowsTheOtherBoxesGifts()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        int diamonds = GameData.diamond;
        int before = GameData.GetItemNum(2) + GameData.GetItemNum(1) + GameData.GetItemNum(21001);
        PickBox(wnd, 1, () => wnd.ClickTime);
        // score 4567 draws from the 1000..4999 chest rows: 500 gold, 5 diamonds or one 21001
        int prize = GameData.GetItemNum(2) + GameData.GetItemNum(1) + GameData.GetItemNum(21001) - before;
        Assert.Contains(prize, new[] { 500, 5, 1 });
        Assert.Equal(diamonds + (prize == 5 ? 5 : 0), GameData.diamond);   // box_cost_1 is 0: nothing charged
        Assert.True(wnd.Find("AnchorCenter/RewardPanel/btn_allget").activeSelf);
        Assert.Equal("6元 购买", wnd.Find<UILabel>("AnchorCenter/RewardPanel/btn_allget/Label").text);
        Assert.True(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left").activeSelf);
        RunUntil(() => Enumerable.Range(1, 6).All(i => wnd.Find(Boxes + i + "/box_open").activeSelf));

        // leaving the boxes shows the free prize in the reward window
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        Assert.Equal(new[] { prize.ToString() }, RewardNums());
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void BuyAllPaidOpensEveryBoxWithThePurchasesGifts()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        PickBox(wnd, 1, () => wnd.ClickTime);
        int gold = GameData.gold, diamonds = GameData.diamond, potions = GameData.GetItemNum(21005);
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/btn_allget"));
        Assert.Contains(AndroidStandIn.Calls, c => c.Contains("onPurchase(") && c.Contains("40060314"));
        EngineLoop.Step();
        // the five closed boxes get the gifts of 40060314: 500 gold, 10 diamonds, 5 stamina, 1 potion, 1000 gold
        Assert.Equal(gold + 1500, GameData.gold);
        Assert.Equal(diamonds + 10, GameData.diamond);
        Assert.Equal(potions + 1, GameData.GetItemNum(21005));
        // on to the results: the bought items first (gold merged), then the free prize
        RunUntil(RewardShown);
        Assert.Equal(new[] { "1500", "10", "5", "1" }, RewardNums());
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void BuyAllUnpaidGrantsNothingAndShowsTheFailTip()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        PickBox(wnd, 2, () => wnd.ClickTime);
        int gold = GameData.gold, diamonds = GameData.diamond;
        // after the free pick a tap on another box asks for the same buy-all purchase
        GameHarness.Click(wnd.Find(Boxes + "5/box_close"));
        Assert.Contains(AndroidStandIn.Calls, c => c.Contains("onPurchase(") && c.Contains("40060314"));
        EngineLoop.Step();
        Assert.True(SingletonWindow<MessageBox>.Instance.IsOpened);
        Assert.Equal("购买失败", SingletonWindow<MessageBox>.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal(gold, GameData.gold);
        Assert.Equal(diamonds, GameData.diamond);
        Assert.True(wnd.Find("AnchorCenter").activeSelf);
        Assert.Equal(1, wnd.ClickTime);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void PaidBoxCostsDiamondsAndTooFewDiamondsKeepsItClosed()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        ConfigConstantData cost = ConfigConstantDataMgr.Get("box_cost_1");
        string free = cost.value;
        cost.value = "10";
        try
        {
            GameData.diamond = 9;
            GameObject box = wnd.Find(Boxes + "3/box_close");
            RunUntil(() => box.GetComponent<BoxCollider>().enabled);
            GameHarness.Click(box);
            EngineLoop.Run(90);
            Assert.Equal(9, GameData.diamond);
            Assert.Equal(0, wnd.ClickTime);
            Assert.True(box.activeSelf);

            GameData.diamond = 15;
            GameHarness.Click(box);
            RunUntil(() => wnd.ClickTime == 1);
            int prize = GameData.diamond - 5;   // a diamond prize comes on top of what is left
            Assert.Contains(prize, new[] { 0, 5 });
            Assert.Contains("DCItem.consume(1,钻石,10,抽取宝箱)", DataEyeLog.Calls);
        }
        finally
        {
            cost.value = free;
        }
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void NewBestIsSentAndTheLeaderboardFillsTheRankPanel()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        int best = GameData.resultData.LastKuapoHighScore;
        PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        // the score counts up from 100 (a round value below it) to the run's 4567
        var shown = Watch(wnd.Find<UILabel>(KupaoButtons + "ResultPanel/Panel/LB_Score"), RewardShown).Where(t => t != "").Select(int.Parse).ToList();
        Assert.Equal(100, shown.First());
        Assert.Equal(4567, shown.Last());
        Assert.All(shown, n => Assert.InRange(n, 100, 4567));
        Assert.Equal("历史最高：4567", wnd.Find<UILabel>(KupaoButtons + "ResultPanel/BG_History/LB_Content").text);
        Assert.True(best < 4567);
        Assert.Equal(4567, GameData.resultData.LastKuapoHighScore);
        Assert.True(GameData.resultData.KuapoHighScoreTimestamp > 0);
        GameHarness.StepUntil(() => !BusyWindow.isOpened);
        // the reply's board (the server keeps this device's best) fills the panel, own row marked
        RankInfo own = GameData.GetRankDatas().Find(r => r.device_id == SystemInfo.deviceUniqueIdentifier);
        Assert.True(own.score >= 4567);
        Assert.Equal(own.rank, GameData.globalData.lastRank);
        Assert.Equal(own.score.ToString(), OwnRankRow(wnd).Find("Container/Score").GetComponent<UILabel>().text);

        // after a restart (the board empty) a lower score is not sent: the panel shows the server's board
        GameHarness.Start(PlayerPrefs.DataFolder);
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        wnd = EndKupaoRun(100, 0, false);
        PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        GameHarness.StepUntil(() => !BusyWindow.isOpened);
        Assert.Equal(4567, GameData.resultData.LastKuapoHighScore);
        Assert.DoesNotContain(Debug.Logs, l => l.Contains("action=sendScore"));
        Assert.Equal(own.score.ToString(), OwnRankRow(wnd).Find("Container/Score").GetComponent<UILabel>().text);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void KupaoRestartGoesBackToTheEndlessShopAndBackToTheMainScreen()
    {
        KupaoResultWindow wnd = EndKupaoRun(4567, 0);
        PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        CloseReward();
        Assert.True(wnd.Find(KupaoButtons + "BTN_Restart").activeSelf);
        GameHarness.Click(wnd.Find(KupaoButtons + "BTN_Restart"));
        EngineLoop.Step();
        Assert.Null(Singleton<KupaoData>.Instance);
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
        Assert.True(SingletonWindow<KupaoShopWindow>.Instance.IsOpened);

        wnd = EndKupaoRun(4567, 0, false);
        PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        CloseReward();
        GameHarness.Click(wnd.Find(KupaoButtons + "BTN_Back"));
        EngineLoop.Step();
        Assert.Null(Singleton<KupaoData>.Instance);
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
        Assert.False(SingletonWindow<KupaoShopWindow>.Instance.IsOpened);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void LevelWonSavesStarsCoinsAndTheFirstPassReward()
    {
        LevelResultWindow wnd = EndLevel(1001001, 3456, 123);   // targets 1000 / 2000 / 3000
        Assert.Equal(3, wnd.CurDungeonStar);
        Assert.Equal(123, GameData.gold);
        Assert.Contains("DCLevels.complete(1001001)", DataEyeLog.Calls);
        PickBox(wnd, 2, () => wnd.ClickTime);
        int gold = GameData.gold, diamonds = GameData.diamond;
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        // the score counts up from 100 to 3456; then the first-pass reward of 1001001 (200 gold and
        // 5 diamonds), then the free prize
        var shown = Watch(wnd.Find<UILabel>("AnchorTop/ResultPanel/LB_Score"), RewardShown).Where(t => t != "").Select(int.Parse).ToList();
        Assert.Equal(100, shown.First());
        Assert.Equal(3456, shown.Last());
        Assert.All(shown, n => Assert.InRange(n, 100, 3456));
        Assert.Equal(new[] { "200", "5" }, RewardNums());
        Assert.Equal(gold + 200, GameData.gold);
        Assert.Equal(diamonds + 5, GameData.diamond);
        Assert.Equal(0, GameData.GetDungeonStar(1001001));
        CloseReward();
        Assert.True(RewardShown());
        CloseReward();
        Assert.Equal(3, GameData.GetDungeonStar(1001001));
        Assert.True(wnd.Find("AnchorTop/Background/BTN_Back").activeSelf);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void LevelBuyAllPaidOpensTheClosedBoxes()
    {
        LevelResultWindow wnd = EndLevel(1001001, 3456, 0);
        PickBox(wnd, 4, () => wnd.ClickTime);
        int gold = GameData.gold;
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/btn_allget"));
        EngineLoop.Step();
        Assert.Equal(gold + 1500, GameData.gold);
        RunUntil(RewardShown);
        Assert.Equal(new[] { "1500", "10", "5", "1" }, RewardNums());
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void LevelLostShowsTheFailPanelAndKeepsTheStars()
    {
        LevelResultWindow wnd = EndLevel(1001002, 1500, 40);   // first target 2000
        Assert.Equal(0, wnd.CurDungeonStar);
        Assert.Equal(40, GameData.gold);
        Assert.Contains("DCLevels.fail(1001002,关卡星数不足)", DataEyeLog.Calls);
        RunUntil(() => wnd.Find("AnchorTop/Background/BTN_Back").activeSelf);
        Assert.True(wnd.Find("AnchorTop/FailPanel").activeSelf);
        Assert.False(wnd.Find("AnchorCenter").activeSelf);
        Assert.Equal(Singleton<KupaoData>.Instance.GetTotalScore(true) + "/2000", wnd.Find<UILabel>("AnchorTop/FailPanel/lb_task").text);
        Assert.Equal(0, GameData.GetDungeonStar(1001002));
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void LevelNextGoesToTheMapAndBackGoesToTheMainScreen()
    {
        LevelResultWindow wnd = EndLevel(1001001, 3456, 0);
        PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        CloseReward();
        CloseReward();
        GameHarness.Click(wnd.Find("AnchorTop/Background/BTN_Strong"));
        EngineLoop.Step();
        Assert.Equal(1001002, MapWindow.curDungeonId);
        Assert.True(SingletonWindow<MapWindow>.Instance.IsOpened);
        Assert.False(LevelResultWindow.ReturnToMap);

        wnd = EndLevel(1001002, 100, 0);
        RunUntil(() => wnd.Find("AnchorTop/Background/BTN_Back").activeSelf);
        GameHarness.Click(wnd.Find("AnchorTop/Background/BTN_Back"));
        EngineLoop.Step();
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
        Assert.False(SingletonWindow<MapWindow>.Instance.IsOpened);
        GameHarness.AssertNoErrors();
    }

    // Back on a result does nothing until its buttons show (the boxes still come), then goes to the
    // main screen: after an endless run's exit and after a level's third star.
    [Fact]
    public void BackOnAResultWaitsForItsButtonsThenGoesToTheMainScreen()
    {
        KupaoResultWindow kupao = EndKupaoRun(4567, 0);
        Input.Press(KeyCode.Escape);
        PickBox(kupao, 1, () => kupao.ClickTime);
        GameHarness.Click(kupao.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        CloseReward();
        GameHarness.StepUntil(() => !BusyWindow.isOpened);   // the score sent
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);

        LevelResultWindow level = EndLevel(1001001, 3456, 0);
        Input.Press(KeyCode.Escape);
        PickBox(level, 1, () => level.ClickTime);
        GameHarness.Click(level.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        RunUntil(RewardShown);
        CloseReward();
        CloseReward();
        // the SDK's level-result bag shows over the result; the player closes it first
        GameHarness.Click(SingletonWindow<GiftBagWindow>.Instance.Wnd, "AnchorCenter/Panel/btn_close");
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
        GameHarness.AssertNoErrors();
    }
}
