using System;
using UnityEngine;
using Xunit;

// The gift bag window: CheckOpen, the Open forms, buying through the billing SDK or with diamonds, Close, Free at quit.
public class GiftBagWindowTests
{
    /// <summary>
    /// Player id read with GetPlayerLevel after the Lucky and JueSe bags are bought: 0 before, 1
    /// after.
    /// </summary>
    private const int Hapi = 10007;

    public GiftBagWindowTests()
    {
        // xUnit makes a new instance for every test, so each test starts a fresh game with an
        // empty DataEye log.
        GameHarness.Start();
        DataEyeLog.Calls.Clear();
    }

    private static GiftBagWindow Bag
    {
        get { return SingletonWindow<GiftBagWindow>.Instance; }
    }

    private static GiftBagWindow.GiftDefaultData Data(GiftBagWindow.GiftBagType type)
    {
        return ConfigGiftDefaultDataMgr.GetGiftDefaultData(type);
    }

    // no exception or error of the game (the time sync finding no server aside)
    private static void NoErrors()
    {
        // The only error tolerated is the exact OnDisconnect line; any other error line fails the
        // test.
        Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("[error]") && l != "[error] OnDisconnect");
    }

    [Fact]
    public void CheckOpenRefusesMissingInvalidAndOwnedBagsAndOpenShowsTheBag()
    {
        Assert.False(Bag.CheckOpen(null));
        GiftBagWindow.GiftDefaultData invalid = Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented);
        // Valid is cleared on this object only. The Invented bag fetched again below is expected
        // to pass, so the test relies on Data not returning this same changed object.
        invalid.Valid = 0;
        Assert.False(Bag.CheckOpen(invalid));
        // 大宝 is the starting character: his bag is not offered
        Assert.True(GameData.GetPlayerLevel(10001) > 0);
        Assert.False(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_BigBaby)));

        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented)));
        // Open without a bag shows the one the last successful CheckOpen accepted.
        Bag.Open();
        Assert.True(Bag.IsOpened);
        Assert.Equal("6元 原价", Bag.Find<UILabel>("AnchorCenter/Panel/BtnOk/Label").text);
        Assert.Equal("3", Bag.Find<UILabel>("AnchorCenter/Panel/Item2/num").text);   // the pack's third item
        Assert.Contains("DCEvent.onEvent(礼包_道具礼包弹出)", DataEyeLog.Calls);
        // 320 frames is a little over 5 s, so the button effect plays at least once before the
        // error check.
        EngineLoop.Run(320);   // the button effect plays every 5 s
        NoErrors();
    }

    [Fact]
    public void PaidBagThroughTheSdkGrantsItClosesAndRunsOnSucButNotOnClose()
    {
        int closed = 0, suc = 0, diamonds = GameData.GetItemNum(1);
        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_Lucky)));
        Bag.Open(() => closed++, () => suc++);

        // unpaid: the "purchase failed" box, nothing granted, the bag stays
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        Assert.Contains("CallStatic:onPurchase(12,1000,哈皮礼包,哈皮礼包,40060311)", AndroidStandIn.Calls);
        EngineLoop.Step();
        Assert.Equal("购买失败", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal(0, GameData.GetPlayerLevel(Hapi));
        Assert.True(Bag.IsOpened);

        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        EngineLoop.Step();
        Assert.Equal(1, GameData.GetPlayerLevel(Hapi));
        Assert.Equal(diamonds + 30, GameData.GetItemNum(1));
        Assert.False(Bag.IsOpened);
        Assert.False(MessageBox.Instance.IsOpened);
        // A paid purchase closes the bag without running onClose; onSuc runs only once the reward
        // window is closed.
        Assert.Equal(0, closed);
        Assert.Contains("DCEvent.onEvent(礼包_哈皮礼包购买成功)", DataEyeLog.Calls);
        Assert.Contains(DataEyeLog.Calls, c => c.StartsWith("DCVirtualCurrency.paymentSuccess(") && c.Contains(",哈皮礼包,10,CNY,"));
        SingletonWindow<RewardWindow>.Instance.Close();
        Assert.Equal(1, suc);
        Assert.False(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_Lucky)));   // owned now
        NoErrors();
    }

    [Theory]
    [InlineData(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented, 21001, 3)]       // the item bag: its items through the reward window
    [InlineData(GiftBagWindow.GiftBagType.GiftBagType_CZ_FourBrothers, 10002, 1)]   // the four-brothers pack: its characters
    public void PaidBagOfTheOtherKindsGrantsItsContent(GiftBagWindow.GiftBagType type, int id, int gain)
    {
        // IsPlayer picks which counter holds the bag's content: a character's level or an item's
        // count.
        bool player = ConfigPlayerDataMgr.IsPlayer(id);
        int before = player ? GameData.GetPlayerLevel(id) : GameData.GetItemNum(id);
        Assert.True(Bag.CheckOpen(Data(type)));
        Bag.Open();
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        EngineLoop.Step();
        Assert.Equal(before + gain, player ? GameData.GetPlayerLevel(id) : GameData.GetItemNum(id));
        Assert.False(Bag.IsOpened);
        NoErrors();
    }

    [Fact]
    public void DiamondBagWithEnoughDiamondsGrantsTheCharacterAndTakesThePrice()
    {
        GameData.SetItemNum(1, 120);
        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_JueSe)));
        Bag.Open(null);
        Assert.Equal("100", Bag.Find<UILabel>("AnchorCenter/Panel/lb_price_new").text);
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        // A price of 100 out of 120 leaves 20. There is no SDK round trip, so the result holds
        // without a Step.
        Assert.Equal(20, GameData.GetItemNum(1));
        Assert.Equal(1, GameData.GetPlayerLevel(Hapi));
        Assert.False(Bag.IsOpened);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);
        Assert.Contains("DCItem.consume(1,钻石,100,友情角色购买)", DataEyeLog.Calls);
        Assert.Empty(AndroidStandIn.Calls.FindAll(c => c.Contains("onPurchase")));
        NoErrors();
    }

    [Fact]
    public void DiamondBagShortOfDiamondsOffersTheTopUpPackThroughTheSdk()
    {
        GameData.SetItemNum(1, 30);   // 70 short: the 80-diamond pack is offered
        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_JueSe)));
        Bag.Open(null);
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        Assert.True(MessageBox.Instance.IsOpened);
        Assert.Equal("购买钻石大包\n立即获得钻石大包：80钻石", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_content").text);

        // unpaid
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        Assert.Contains("CallStatic:onPurchase(7,600,钻石大包,钻石大包,40060204)", AndroidStandIn.Calls);
        EngineLoop.Step();
        Assert.Equal("购买失败", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal(30, GameData.GetItemNum(1));
        Assert.Equal(0, GameData.GetPlayerLevel(Hapi));

        // paid: the pack's diamonds come in and pay for the character
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        // The bag's OK was clicked again to bring the offer back, and the purchase is marked paid
        // before the offer's OK; 30 + 80 - 100 leaves 10 diamonds.
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        EngineLoop.Step();
        Assert.Equal(30 + 80 - 100, GameData.GetItemNum(1));
        Assert.Equal(1, GameData.GetPlayerLevel(Hapi));
        Assert.False(Bag.IsOpened);
        Assert.Contains("DCItem.get(1,钻石,80,充值获得)", DataEyeLog.Calls);
        NoErrors();
    }

    [Fact]
    public void DiamondBagShortBeyondAnyTopUpPackSendsToTheDiamondShop()
    {
        GameData.SetItemNum(1, 10);   // 90 short: no pack binds that much
        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_JueSe)));
        Bag.Open(null);
        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/BtnOk");
        // The confirm button becomes a shop link; following it opens ShopWindow and spends
        // nothing.
        Assert.Equal("去商店", MessageBox.Instance.Find<UILabel>("AnchorCenter/Btn_ok/Label").text);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        Assert.True(SingletonWindow<ShopWindow>.Instance.IsOpened);
        Assert.Equal(10, GameData.GetItemNum(1));
        Assert.Equal(0, GameData.GetPlayerLevel(Hapi));
        Assert.Empty(AndroidStandIn.Calls.FindAll(c => c.Contains("onPurchase")));
        NoErrors();
    }

    [Fact]
    public void CloseButtonClosesAndRunsOnCloseOnceTheBackKeyDoesNothing()
    {
        int closed = 0;
        Assert.True(Bag.CheckOpen(Data(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented)));
        Bag.Open(() => closed++);
        EngineLoop.Run(3);
        // The back key, pressed a few frames after opening, must neither close the bag nor quit
        // the game.
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(Bag.IsOpened);
        Assert.DoesNotContain("Call:ExitGame()", AndroidStandIn.Calls);

        GameHarness.Click(Bag.Wnd, "AnchorCenter/Panel/btn_close");
        Assert.False(Bag.IsOpened);
        Assert.Equal(1, closed);
        Assert.Contains("DCEvent.onEvent(礼包_道具礼包关闭)", DataEyeLog.Calls);
        // A second Close on the already closed bag must not run onClose again.
        Bag.Close();
        Assert.Equal(1, closed);
        NoErrors();
    }

    [Fact]
    public void OpenWithoutABagClosesAgainAndRunsOnClose()
    {
        int closed = 0;
        // In this fresh game no CheckOpen has chosen a bag, so Open closes straight away and still
        // runs onClose.
        Bag.Open(() => closed++);
        Assert.False(Bag.IsOpened);
        Assert.Equal(1, closed);
        Bag.Open();
        Assert.False(Bag.IsOpened);
        NoErrors();
    }

    [Fact]
    public void OncePerLoginBagIsShownOnceAndFreeAtQuitClearsTheRecord()
    {
        ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData();
        GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Find(d => d.PopupFreq == 1);
        // The once-per-login record is kept in GameData under the bag id joined to the device id.
        string key = string.Format("{0}_{1}", data.Id, SystemInfo.deviceUniqueIdentifier);
        Assert.True(Bag.CheckOpen(data));
        Bag.Open(null);
        Bag.Close();
        Assert.True(GameData.GetGiftBagDataById(key).open_times >= 1);
        Assert.False(Bag.CheckOpen(data));

        // Quitting clears the record on the next frame, so the bag may be offered again.
        Application.Quit();
        EngineLoop.Step();
        Assert.True(Application.isQuit);
        Assert.Equal(0, GameData.GetGiftBagDataById(key).open_times);
        Assert.True(Bag.CheckOpen(data));
    }
}
