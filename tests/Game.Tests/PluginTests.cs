/*
 * Tests the round trip between the game and the Android SDK: requests go out through PluginRequest
 * and are recorded as call strings, and replies come back as messages to PluginResponse.
 * PluginResponse's purchaseAction picks the handler that grants a paid pack. The constructor
 * restarts the game for every test, so each test begins with the start-up calls (channel id,
 * login, exit flag) that several of them assert on. A purchase succeeds only when PayNextPurchase
 * was armed before it, and its reply is handled on the next EngineLoop.Step.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using PurchaseAction = PluginResponse.PurchaseAction;

// The SDK round trip through PluginRequest / PluginResponse: paid purchases reaching their windows, the
// failure tip, the channel id, the login, the SDK's gift config from the setting, the exit flag and the exit, the analytics.
public class PluginTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so every test gets a freshly started game.
    /// </summary>
    public PluginTests()
    {
        GameHarness.Start();
    }

    /// <summary>
    /// The current config and purchaseAction are set before the request because the reply, handled
    /// on the following step, routes by the action and grants that config; PayNextPurchase must
    /// come before Purchase for the reply to be a success.
    /// </summary>
    private static void PaidPurchase(PurchaseAction action, int purchaseId)
    {
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        PluginResponse.Instance.purchaseAction = action;
        AndroidStandIn.PayNextPurchase();
        PluginRequest.Instance.Purchase(data);
        EngineLoop.Step();
    }

    /// <summary>
    /// Each row gives the action, the purchase id, the window to open first (null for none), the
    /// item to watch and its expected gain; the first row expects item 2 to rise by 2000.
    /// </summary>
    [Theory]
    [InlineData(PurchaseAction.Action_Strengthen, 40060201, "StrengthenWindow", 2, 2000)]
    [InlineData(PurchaseAction.Action_BuyPlayer, 40060103, null, 1, 50)]                 // 水娃 and 50 diamonds
    public void PaidPurchaseReachesItsWindowWhichGrantsThePack(PurchaseAction action, int purchaseId, string window, int itemId, int gain)
    {
        if (window == "StrengthenWindow") SingletonWindow<StrengthenWindow>.Instance.Open();
        int before = GameData.GetItemNum(itemId);
        DataEyeLog.Calls.Clear();
        PaidPurchase(action, purchaseId);
        Assert.Equal(before + gain, GameData.GetItemNum(itemId));
        if (action == PurchaseAction.Action_BuyPlayer) Assert.Equal(1, GameData.GetPlayerLevel(10006));
        string name = ConfigPurchaseDataMgr.Get(purchaseId).name;
        // The config's name must sit between commas in the logged paymentSuccess call, as in its
        // id,name,amount layout.
        Assert.Contains(DataEyeLog.Calls, c => c.StartsWith("DCVirtualCurrency.paymentSuccess(") && c.Contains("," + name + ","));
    }

    [Fact]
    public void PaidLevelAndStrengthenPurchasesRaiseTheLevels()
    {
        int player = GameData.globalData.curPlayerId;
        int level = GameData.GetPlayerLevel(player);
        // Both level purchases use one purchase id; only purchaseAction separates raising one
        // level from raising to the max level.
        PaidPurchase(PurchaseAction.Action_LevelUp, 40060801);
        Assert.Equal(level + 1, GameData.GetPlayerLevel(player));
        PaidPurchase(PurchaseAction.Action_LevelUpMax, 40060801);
        Assert.Equal(ConfigPlayerLvDataMgr.GetMaxLv(player), GameData.GetPlayerLevel(player));
        Assert.False(StrengthenWindow.IsAllMax());
        PaidPurchase(PurchaseAction.Action_StrengthenAll, 40060902);
        Assert.True(StrengthenWindow.IsAllMax());
    }

    /// <summary>
    /// The game was started by the constructor; entering the run state and stepping once opens the
    /// HUD.
    /// </summary>
    private static HUDWindow StartRun()
    {
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        EngineLoop.Step();
        return SingletonWindow<HUDWindow>.Instance;
    }

    [Fact]
    public void PaidSkillPotionInARunReachesTheHud()
    {
        HUDWindow hud = StartRun();
        // the skill potion (5 diamonds) with no diamonds: the 20-diamond pack first
        GameData.SetItemNum(1, 0);
        int potions = GameData.GetItemNum(21005);
        hud.purchaseDlg.itemId = 21005;
        hud.purchaseDlg.Open();
        // With item 1 at zero the potion's 5 cannot be paid, so the buy button leads to a message
        // box offering the pack; its OK sends the purchase, armed to succeed just before.
        GameHarness.Click(hud.Wnd, "Panel_Center/PurchaseDialog/btn_purchase");
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        EngineLoop.Step();
        Assert.Equal(potions + 1, GameData.GetItemNum(21005));
        // The pack adds 20 and the pending potion then takes its 5, leaving 15, with no second
        // click.
        Assert.Equal(20 - 5, GameData.GetItemNum(1));
        SingletonWindow<RewardWindow>.Instance.Close();
        Assert.False(hud.purchaseDlg.opened);
    }

    [Fact]
    public void PaidRescueInARunReachesTheHud()
    {
        HUDWindow hud = StartRun();
        // 15 is below this rescue's price, so btn_save sends purchase 40060320 to the SDK instead
        // of spending item 1.
        GameData.SetItemNum(1, 15);
        // 老三 is rescued with the paid 救援角色 pack (60 diamonds)
        hud.OpenFriendShipDialog(10004, 21006, null);
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(hud.Wnd, "Panel_Center/FriendshipDialog/btn_save");
        Assert.Contains(AndroidStandIn.Calls, c => c.StartsWith("CallStatic:onPurchase(") && c.EndsWith(",40060320)"));
        EngineLoop.Step();
        Assert.Equal(1, GameData.GetPlayerLevel(10004));
        // The pack's 60 land in full, 15 + 60 = 75, so the rescue granted the character without
        // spending them.
        Assert.Equal(15 + 60, GameData.GetItemNum(1));
        Assert.False(hud.friendDlg.opened);
    }

    [Fact]
    public void FailedRevivePurchaseClosesBusyShowsTheTipAndResumesTheCountdownAPaidOneRevives()
    {
        HUDWindow hud = StartRun();
        Player.Instance.playerInfo.hp = 0f;
        EngineLoop.Step();
        Assert.True(hud.reviveDlg.opened);
        GameObject exit = hud.Wnd.transform.Find("Panel_Center/ReviveDialog/btn_exit").gameObject;

        // Busy is opened by hand to show that the failed reply closes it; nothing is armed, so the
        // reply on the next step is a failure.
        BusyWindow.Instance.Open();
        GameHarness.Click(hud.Wnd, "Panel_Center/ReviveDialog/btn_tehui");
        EngineLoop.Step();
        Assert.False(BusyWindow.isOpened);
        Assert.True(MessageBox.Instance.IsOpened);
        Assert.Equal("购买失败", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal("购买失败，请稍后再试", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_content").text);
        // Six seconds at 60 frames a second pass with the failure box open, and the exit button
        // stays hidden.
        EngineLoop.Run(6 * 60);
        Assert.False(exit.activeSelf);   // the countdown waits for the purchase
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        EngineLoop.Run(6 * 60);
        Assert.True(exit.activeSelf);    // resumed and ran out
        Assert.True(Player.Instance.isDead);

        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(hud.Wnd, "Panel_Center/ReviveDialog/btn_tehui");
        EngineLoop.Step();
        Assert.False(hud.reviveDlg.opened);
        Assert.False(Player.Instance.isDead);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ChannelIdFromTheSdkSetsTheChannelAndStartsDataEye()
    {
        // At start the SDK was asked for its channel id and answered 0, and analytics was
        // initialised with that channel.
        Assert.Contains("Call:GetOwnChannelId()", AndroidStandIn.Calls);
        Assert.Equal("0", GameDef.ChannelId);
        Assert.Contains("DCAgent.initWithAppIdAndChannelId(YOUR_DATAEYE_APP_ID,0)", DataEyeLog.Calls);
        // SendMessage invokes ClassifyChannelId as the SDK's reply would; a new id initialises
        // analytics again, so the latest call carries 1024.
        GameObject.Find("PluginResponse").SendMessage("ClassifyChannelId", "1024");
        Assert.Equal("1024", GameDef.ChannelId);
        Assert.Equal("DCAgent.initWithAppIdAndChannelId(YOUR_DATAEYE_APP_ID,1024)", DataEyeLog.Calls[DataEyeLog.Calls.Count - 1]);
    }

    [Fact]
    public void TheStartLogsInToTheSdkAndDataEyeOnce()
    {
        // Assert.Single fails on a repeated call as well as a missing one, so the start must log
        // in exactly once.
        Assert.Single(AndroidStandIn.Calls, "Call:Login()");
        Assert.Single(AndroidStandIn.Calls, "CallStatic:SumbitPlayerInfo(" + SystemInfo.deviceUniqueIdentifier + ",,1,1)");
        Assert.Single(DataEyeLog.Calls, "DCAccount.login(" + SystemInfo.deviceUniqueIdentifier + ")");
    }

    private static bool CityBagOnReturnFromTheEndlessShop()
    {
        GameData.SetDungeonStar(1001001, 1);   // the SDK's bags open once the first stage is passed
        GameHarness.Click(MainWindow.Instance.Wnd, "Bottom/BtnKupao");
        GameHarness.Click(SingletonWindow<KupaoShopWindow>.Instance.Wnd, "AnchorCenter/Bg/Btn_return");
        return SingletonWindow<GiftBagWindow>.Instance.IsOpened;
    }

    [Fact]
    public void TheSdkConfigurationFromTheSettingTurnsOnTheCityBagsTheSwitchAndAutoSelect()
    {
        Assert.True(CityBagOnReturnFromTheEndlessShop());
        Assert.Equal((1, 1), (ConfigGiftDefaultDataMgr.player_change_flag, ConfigGiftDefaultDataMgr.auto_choose_prop));

        string path = Path.Combine(Application.streamingAssetsPath, "settings.json");
        string shipped = File.ReadAllText(path);
        try
        {
            // Only sdk_default_info is replaced in the shipped settings.json, and the game is
            // restarted to read it; finally restores the shipped text because other tests read the
            // same file.
            File.WriteAllText(path, Regex.Replace(shipped, "\"sdk_default_info\": \"[^\"]*\"", "\"sdk_default_info\": \"A0#C0#D0\""));
            GameHarness.Start();
            Assert.False(CityBagOnReturnFromTheEndlessShop());
            Assert.Equal((0, 0), (ConfigGiftDefaultDataMgr.player_change_flag, ConfigGiftDefaultDataMgr.auto_choose_prop));
        }
        finally
        {
            File.WriteAllText(path, shipped);
        }
    }

    [Fact]
    public void ExitFlagMakesTheBackKeyAskFirstAndTheExitGoesThroughTheSdkToQuit()
    {
        // the time sync has answered (or found no server); the sign-in gift it opens is closed first
        GameHarness.StepUntil(() => Debug.Logs.Exists(l => l.Contains("Clock.SetGameTime") || l == "[error] OnDisconnect" || l == "[error] OnTimeOut"));
        SingletonWindow<SignGiftWindow>.Instance.Close();
        Assert.True(GameDef.HasExitOwnFlag);   // the SDK sent SetExitFlag at the start
        // With the exit flag set, Escape opens a confirm box instead of exiting.
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(MessageBox.Instance.IsOpened);
        Assert.Equal("退出游戏", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");   // 继续游戏
        EngineLoop.Step();
        // The OK button continues, so no ExitGame call is recorded and the application keeps
        // running.
        Assert.DoesNotContain("Call:ExitGame()", AndroidStandIn.Calls);
        Assert.False(Application.isQuit);

        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.Equal("确定", MessageBox.Instance.Find<UILabel>("AnchorCenter/Btn_cancel/Label").text);   // row 20, as a bag's custom buy button
        // Cancel is the exit button here: it calls ExitGame and submits player info ending in 3,
        // but quitting waits for the SDK's OnExit on the next step.
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_cancel");
        Assert.Contains("Call:ExitGame()", AndroidStandIn.Calls);
        Assert.Contains(AndroidStandIn.Calls, c => c.StartsWith("CallStatic:SumbitPlayerInfo(" + SystemInfo.deviceUniqueIdentifier + ",") && c.EndsWith(",3)"));
        EngineLoop.Step();   // the SDK answers OnExit
        Assert.True(Application.isQuit);
    }

    [Fact]
    public void AnalyticsCallsReachDataEye()
    {
        PluginRequest r = PluginRequest.Instance;
        DataEyeLog.Calls.Clear();
        r.BeginLevel("1001001");
        r.CompleteLevel("1001001");
        r.FailLevel("1001002", "hp");
        r.CancelLevel("1001003");
        r.BeginTask("t1");
        r.CompleteTask("t1");
        r.FailTask("t2", "time");
        r.BuyItem("21001", "磁铁", 1, 10, "钻石", "开局道具");
        r.GetItem("1", "钻石", 20, "充值获得");
        r.ConsumeItem("2", "金币", 300, "强化");
        r.paymentSuccess("42", "钻石小包", 2.0);
        r.SetCoinNum(500, "金币");
        r.GainCoin("跑酷", "金币", 50, 550);
        r.LostCoin("强化", "金币", 300, 250);
        r.OnEvent("e1");
        r.OnEvent("e2", "l2");
        // Each request becomes one logged call, compared in order. CancelLevel is logged as an
        // event, and BeginTask adds DC_Daily. paymentSuccess writes 2.0 as 2 and appends the
        // currency and a payment type.
        Assert.Equal(new[]
        {
            "DCLevels.begin(1001001)",
            "DCLevels.complete(1001001)",
            "DCLevels.fail(1001002,hp)",
            "DCEvent.onEvent(玩家退出,关卡id：1001003)",
            "DCTask.begin(t1,DC_Daily)",
            "DCTask.complete(t1)",
            "DCTask.fail(t2,time)",
            "DCItem.buy(21001,磁铁,1,10,钻石,开局道具)",
            "DCItem.get(1,钻石,20,充值获得)",
            "DCItem.consume(2,金币,300,强化)",
            "DCVirtualCurrency.paymentSuccess(42,钻石小包,2,CNY,短代支付)",
            "DCCoin.setCoinNum(500,金币)",
            "DCCoin.gain(跑酷,金币,50,550)",
            "DCCoin.lost(强化,金币,300,250)",
            "DCEvent.onEvent(e1)",
            "DCEvent.onEvent(e2,l2)",
        }, DataEyeLog.Calls);
    }
}
