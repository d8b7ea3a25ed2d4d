/*
 * Exercises the endless and task runs through GameHarness. Each test starts the game and enters
 * GameState_Kupao or GameState_Task, either directly or through the main and shop windows. It then
 * advances frames with EngineLoop, counting 60 steps to a second. Checks read the singletons the
 * run builds (Player.Instance, KupaoData, the KupaoModeMgr mode) and the HUD's dialogs and widget
 * paths. Time.timeScale is the pause signal shared by all of them: a dialog that stops play sets
 * it to 0, and the way out restores 1.
 */
using UnityEngine;
using Xunit;

// The run: GameState_Kupao, the player and its buffs, pause / ready countdown, death and revive, the friendship dialog.
public class RunTests
{
    /// <summary>
    /// Skips the main and shop windows; the state change alone builds the player and HUD within one
    /// step.
    /// </summary>
    private static HUDWindow StartRun()
    {
        GameHarness.Start();
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        EngineLoop.Step();
        return SingletonWindow<HUDWindow>.Instance;
    }

    // A run as the player starts it: the main screen's endless button, then the shop's start.
    private static HUDWindow StartFromTheShop()
    {
        GameHarness.Start();
        GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
        GameHarness.Click(SingletonWindow<KupaoShopWindow>.Instance.Wnd, "AnchorBottom/btn_start");
        // 100 steps let the shop's start finish switching into the run before the HUD is returned.
        EngineLoop.Run(100);
        return SingletonWindow<HUDWindow>.Instance;
    }

    private static void Click(HUDWindow hud, string path)
    {
        GameHarness.Click(hud.Wnd, path);
    }

    [Fact]
    public void EnteringKupaoOpensTheHudWithThePlayersHp()
    {
        HUDWindow hud = StartRun();
        Assert.True(hud.IsOpened);
        Assert.True(Module<KupaoModeMgr>.Instance.infiniteMode);
        Player player = Player.Instance;
        Assert.NotNull(player);
        Assert.Equal(GameData.globalData.curPlayerId, player.baseId);
        // A level of 0 or below still reads level 1's row, so hpMax is that row's life plus the
        // global bonus for all players.
        int level = Mathf.Max(GameData.GetPlayerLevel(player.baseId), 1);
        float hpMax = ConfigPlayerLvDataMgr.GetData(player.baseId, level).life + GameData.globalData.allPlayerAddLife;
        Assert.Equal(hpMax, player.playerInfo.hpMax);
        Assert.Equal(hpMax, player.playerInfo.hp);
        // The label shows whole numbers as current/max, e.g. 120/120 when hpMax is 120.
        Assert.Equal(string.Format("{0}/{0}", (int)hpMax), hud.Wnd.transform.Find("Panel_TopLeft/HpBar/lab_hp").GetComponent<UILabel>().text);
        // One second of steps must move the clock past 0.9 s and cover some distance.
        EngineLoop.Run(60);
        Assert.True(Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().elapsedTime > 0.9f);
        Assert.True(Singleton<KupaoData>.Instance.GetTotalDistance() > 0f);
    }

    [Fact]
    public void ShieldBuffStartsAndEndsAndTheShieldCountReturnsToZero()
    {
        HUDWindow hud = StartRun();
        Player player = Player.Instance;
        Buff buff = player.AddBuff(12001);
        Assert.IsType<Buff_Shield>(buff);
        Assert.True(player.hasShield);
        Assert.True(player.HasBuffs(Buff.Types.Shield));
        Assert.True(hud.Wnd.transform.Find("Panel_TopLeft/BuffStatus/buff1").gameObject.activeSelf);
        // Steps at most the duration in frames plus 10, stopping once no buff is left; a 5 s buff
        // gives 310 steps.
        int frames = (int)(buff.Duration * 60f) + 10;
        for (int i = 0; i < frames && player.buffs.Count > 0; i++)
            EngineLoop.Step();
        Assert.Empty(player.buffs);
        Assert.False(player.hasShield);
        Assert.Equal(0, player.shieldCount);
        Assert.False(hud.Wnd.transform.Find("Panel_TopLeft/BuffStatus/buff1").gameObject.activeSelf);
        // a shield ended after being used up does not take the counter below zero
        player.AddBuff(12001);
        player.AddShield(-1);
        EngineLoop.Step();
        Assert.Empty(player.buffs);
        Assert.Equal(0, player.shieldCount);
    }

    [Fact]
    public void PauseAndResumeThroughTheReadyCountdownRestoresPlay()
    {
        HUDWindow hud = StartRun();
        KupaoModeInfinite mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        Click(hud, "Panel_BottomLeft/btn_pause");
        Assert.True(hud.pauseDlg.opened);
        // Pausing sets timeScale to 0, so 30 steps leave elapsedTime exactly where it was.
        Assert.Equal(0f, Time.timeScale);
        float elapsed = mode.elapsedTime;
        EngineLoop.Run(30);
        Assert.Equal(elapsed, mode.elapsedTime);

        Click(hud, "Panel_Center/PauseDialog/btn_resume");
        Assert.False(hud.pauseDlg.opened);
        Assert.True(hud.readyDlg.opened);
        // Resume goes through the ready countdown, still at timeScale 0; one second in, it is
        // still open.
        EngineLoop.Run(60);
        Assert.True(hud.readyDlg.opened);
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.Run(70);   // 3 shown seconds run 1.5 times faster: 2 real seconds
        Assert.False(hud.readyDlg.opened);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(mode.playing);
        EngineLoop.Run(10);
        // Ten steps at full speed move the clock past the value frozen at the pause.
        Assert.True(mode.elapsedTime > elapsed);
    }

    [Fact]
    public void HpZeroOpensTheReviveDialogAndItsExitOpensTheKupaoResult()
    {
        HUDWindow hud = StartRun();
        Player.Instance.playerInfo.hp = 0f;
        // One step lets the player see hp 0, die and open the revive dialog with play stopped.
        EngineLoop.Step();
        Assert.True(Player.Instance.isDead);
        Assert.True(hud.reviveDlg.opened);
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.Run(5 * 60);   // the 4.9 s countdown shows the exit button
        Assert.True(hud.Wnd.transform.Find("Panel_Center/ReviveDialog/btn_exit").gameObject.activeSelf);
        // The exit closes the dialog, opens the run result and brings timeScale back to 1.
        Click(hud, "Panel_Center/ReviveDialog/btn_exit");
        Assert.False(hud.reviveDlg.opened);
        Assert.True(SingletonWindow<KupaoResultWindow>.Instance.IsOpened);
        Assert.Equal(1f, Time.timeScale);
    }

    // A run started from the endless shop has the save's free revives per run (one on a new save);
    // once used, the next death offers the paid revive.
    [Fact]
    public void ARunStartsWithItsFreeReviveWhichRestoresHpAndContinues()
    {
        HUDWindow hud = StartFromTheShop();
        Assert.Equal(1, GameData.globalData.everyGameCanReFullLife);
        Player.Instance.playerInfo.hp = 0f;
        EngineLoop.Step();
        Assert.True(hud.reviveDlg.opened);
        // The free revive refills hp to hpMax and resumes at once, with no ready countdown in
        // between.
        Click(hud, "Panel_Center/ReviveDialog/btn_free");
        Assert.False(hud.reviveDlg.opened);
        Assert.False(Player.Instance.isDead);
        Assert.Equal(Player.Instance.playerInfo.hpMax, Player.Instance.playerInfo.hp);
        Assert.Equal(1f, Time.timeScale);
        Player.Instance.playerInfo.hp = 0f;
        EngineLoop.Step();
        // With the free revive used, the second death hides btn_free and shows the paid btn_tehui.
        Assert.False(hud.Wnd.transform.Find("Panel_Center/ReviveDialog/btn_free").gameObject.activeSelf);
        Assert.True(hud.Wnd.transform.Find("Panel_Center/ReviveDialog/btn_tehui").gameObject.activeSelf);
    }

    // Life is on the HUD's scale (warning below 30): a full-life player shows no warning until the
    // run's drain takes a level-1 player below it.
    [Fact]
    public void FullLifeShowsNoLowLifeWarningUntilTheDrainTakesItBelow()
    {
        HUDWindow hud = StartFromTheShop();
        UISprite warning = hud.Find<UISprite>("Panel_TopLeft/HpBar/spr_warning");
        float blink = 0f;
        // The step sits in the loop's increment, so each alpha read comes before a step; blink
        // keeps the highest alpha seen over 18 s.
        for (int i = 0; i < 18 * 60; i++, EngineLoop.Step())
            blink = Mathf.Max(blink, warning.alpha);
        Assert.Equal(0f, blink);
        // After 18 s the drain leaves hp at exactly 30, which still shows no warning; three more
        // seconds take it to 20 and the warning blinks.
        Assert.Equal(30f, Player.Instance.playerInfo.hp);
        for (int i = 0; i < 3 * 60; i++, EngineLoop.Step())
            blink = Mathf.Max(blink, warning.alpha);
        Assert.True(blink > 0f);
        Assert.Equal(20f, Player.Instance.playerInfo.hp);
    }

    [Fact]
    public void FriendshipDialogWithEnoughCurrencyDeductsItAndGrantsTheCharacter()
    {
        HUDWindow hud = StartRun();
        const int playerId = 10002;   // rescue price save_cost [1, 1, 50]: 50 diamonds
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(playerId);
        Assert.Equal(1, data.save_cost[0]);
        Assert.True(GameData.GetPlayerLevel(playerId) <= 0);
        // The cost item is set to the price plus 7, so exactly 7 remain after the rescue: 57
        // before, 7 after.
        GameData.SetItemNum(data.save_cost[1], data.save_cost[2] + 7);
        hud.OpenFriendShipDialog(playerId, 21006, null);
        Assert.True(hud.friendDlg.opened);
        Click(hud, "Panel_Center/FriendshipDialog/btn_save");
        Assert.Equal(7, GameData.GetItemNum(data.save_cost[1]));
        Assert.Equal(1, GameData.GetPlayerLevel(playerId));
        Assert.False(hud.friendDlg.opened);
    }

    [Fact]
    public void LeavingTheRunReleasesItsData()
    {
        StartRun();
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
        EngineLoop.Step();
        Assert.Null(Singleton<KupaoData>.Instance);
        Assert.Null(Player.Instance);
        Assert.False(Module<KupaoModeMgr>.Instance.infiniteMode);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TaskRunCountsStarsByItsGoalsAndEndsInTheLevelResult()
    {
        GameHarness.Start();
        MapWindow.curDungeonId = 1001001;   // goals: score 1000 / 2000 / 3000
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        EngineLoop.Step();
        HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
        KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
        Assert.True(Module<KupaoModeMgr>.Instance.taskMode);
        // To<KupaoModeInfinite> hands back the same object, so the task mode also answers as the
        // infinite mode.
        Assert.Same(mode, Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>());
        Assert.Equal(1001001, mode.dungeonData.id);
        Assert.Equal(0, mode.numStars);
        // AddScore takes raw points that the scoring multiple scales, so dividing by it gives 1500
        // shown points: past the 1000 goal and short of 2000, for one star.
        Singleton<KupaoData>.Instance.AddScore(1500f / GameData.globalData.scoringMultiple);
        EngineLoop.Step();
        Assert.Equal(1, mode.numStars);
        Assert.True(mode.CheckObjectiveStatus(0));
        Assert.False(mode.CheckObjectiveStatus(1));
        Assert.True(int.Parse(hud.Wnd.transform.Find("Panel_Bottom/Quests/Tips/lab_tips").GetComponent<UILabel>().text) >= 1500);
        // A further 2000 shown points end the task run in the level result window, with two stars
        // counted.
        Singleton<KupaoData>.Instance.AddScore(2000f / GameData.globalData.scoringMultiple);
        EngineLoop.Step();
        Assert.True(SingletonWindow<LevelResultWindow>.Instance.IsOpened);
        Assert.Equal(2, mode.numStars);
    }

    // The level blessing 开局得分+1 adds one to the multiple, as the map's detail panel shows it.
    [Fact]
    public void TaskRunWithTheStartScoreBlessingScoresAtTheMultipleThePanelShows()
    {
        GameHarness.Start();
        MapWindow.curDungeonId = 1001001;
        GameData.globalData.bless_task = 29001;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        EngineLoop.Run(60);
        KupaoData data = Singleton<KupaoData>.Instance;
        // The blessing raises the multiple by one: with a multiple of 2 and a raw score of 100,
        // the shown score must lie between 300 and 303.
        int multiple = GameData.globalData.scoringMultiple + 1;
        Assert.InRange(data.GetTotalScore(true), data.GetTotalScore(false) * multiple, (data.GetTotalScore(false) + 1) * multiple);
    }

    [Fact]
    public void SkillButtonUsesASkillDrugAndCastsTheSkill()
    {
        HUDWindow hud = StartRun();
        Skill skill = Player.Instance.FindSkillByUIPosMaxLv(0);
        Assert.NotNull(skill);

        // none held: the in-run purchase dialog opens and the run pauses until it closes
        GameData.SetItemNum(21005, 0);
        // With none held, the tap opens the purchase dialog and pauses; closing it resumes play
        // without a cast.
        hud.GuideClickSkill();
        Assert.True(hud.purchaseDlg.opened);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(skill.isCasting);
        hud.purchaseDlg.Close();
        Assert.Equal(1f, Time.timeScale);

        GameData.SetItemNum(21005, 1);
        // With one held, the tap spends it, casts the skill and adds the God buff; after the
        // duration in frames plus two, the cast ends and the cooldown runs.
        hud.GuideClickSkill();
        Assert.Equal(0, GameData.GetItemNum(21005));
        Assert.True(skill.isCasting);
        Assert.True(Player.Instance.HasBuffs(Buff.Types.God));
        EngineLoop.Run((int)(skill.data.duration * 60f) + 2);
        Assert.False(skill.isCasting);
        Assert.True(skill.isCD);
    }

    // The skill's voice comes half a second after the cast, and not at all once the run is left by
    // the pause dialog's quit.
    [Fact]
    public void SkillVoicePlaysHalfASecondAfterTheCastAndNotAfterTheRunIsLeft()
    {
        GameHarness.StartServer();
        HUDWindow hud = StartRun();
        GameData.SetItemNum(21005, 1);
        hud.GuideClickSkill();
        // 25 steps is under half a second and 35 is over it, so the voice appears only in the
        // second check.
        EngineLoop.Run(25);
        Assert.DoesNotContain(Debug.Logs, l => l.Contains("[sound] voice wa"));
        EngineLoop.Run(10);
        Assert.Contains(Debug.Logs, l => l.Contains("[sound] voice wa"));

        hud = StartRun();
        GameData.SetItemNum(21005, 1);
        hud.GuideClickSkill();
        Click(hud, "Panel_BottomLeft/btn_pause");
        // Quit from the pause dialog, followed by the message box's cancel, leaves the run right
        // after the cast; a second later Player.Instance is gone.
        Click(hud, "Panel_Center/PauseDialog/btn_quit");
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_cancel");
        EngineLoop.Run(60);
        Assert.Null(Player.Instance);
        Assert.DoesNotContain(Debug.Logs, l => l.Contains("[sound] voice wa"));
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void RunStartsWithTheSelectedStartItemsAndTheBlessing()
    {
        GameHarness.Start();
        // The start-item choices are reset before the shield item is picked; with 2 held, the run
        // spends one and starts with the shield buff.
        ItemShopDataMgr.InitInfiniteStartUsingItemDict();
        ItemShopDataMgr.InfiniteStartUsingItemDict[21003] = true;   // shield start item
        GameData.SetItemNum(21003, 2);
        GameData.globalData.bless_infinite = 24001;                 // extra hp blessing
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        EngineLoop.Step();
        Player player = Player.Instance;
        Assert.Equal(1, GameData.GetItemNum(21003));
        Assert.True(player.HasBuffs(Buff.Types.Shield));
        Assert.True(player.hasShield);
        // The blessing's configured value lands in hpEx.
        Assert.Equal(ConfigBuffDataMgr.Get(24001).value, player.playerInfo.hpEx);
    }
}
