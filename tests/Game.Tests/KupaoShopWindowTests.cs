using UnityEngine;
using Xunit;

// The endless shop: opened from MainWindow, start items bought with gold or diamonds (or offered as a bound
// pack when short), the blessing, the description panel, Start into GameState_Kupao.
public class KupaoShopWindowTests
{
    // rows of the endless items (ConfigItemShopData mode 2): jet 500 gold, magnet 300 gold, shield 5 diamonds, blessing 10 diamonds
    private const int Jet = 0, Shield = 2, Bless = 3;

    private readonly KupaoShopWindow shop;

    public KupaoShopWindowTests()
    {
        // xUnit builds a new instance per test, so every test gets a freshly started game with the
        // shop already open.
        GameHarness.StartServer();
        GameHarness.Start();
        GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
        shop = SingletonWindow<KupaoShopWindow>.Instance;
    }

    private GameObject Row(int i)
    {
        // Rows are the children of the list in config order, which is what the row constants
        // index.
        return shop.Find("AnchorCenter/SCV_Items/Item").transform.GetChild(i).gameObject;
    }

    private string Label(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<UILabel>().text;
    }

    private static string State
    {
        get { return Singleton<GameStateMgr>.Instance.Current.GetType().Name; }
    }

    [Fact]
    public void MainOpensTheShopWithTheEndlessStartItemsAndReturnCloses()
    {
        Assert.True(shop.IsOpened);
        Transform list = shop.Find("AnchorCenter/SCV_Items/Item").transform;
        Assert.Equal(4, list.childCount);
        Assert.Equal(("冲刺", "500"), (Label(Row(Jet), "name"), Label(Row(Jet), "btn_buy/Label")));
        Assert.Equal(("护盾", "5"), (Label(Row(Shield), "name"), Label(Row(Shield), "btn_buy/Label")));
        Assert.Equal("祝福", Label(Row(Bless), "name"));
        Assert.False(Row(Bless).transform.Find("BTN_Open").gameObject.activeSelf);   // a blessing is not selected, it is used
        Assert.False(Row(Jet).transform.Find("count").gameObject.activeSelf);      // none in stock
        Assert.False(Row(Jet).transform.Find("BTN_Open/BG").gameObject.activeSelf); // not selected
        Assert.Equal(ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId).icon, shop.Find<UISprite>("AnchorCenter/Bg/Top/icon").spriteName);
        Assert.False(shop.Find("AnchorBottom/lb_bless").activeSelf);
        Assert.Equal(GameData.globalData.scoringMultiple.ToString(), shop.Find<UILabel>("AnchorCenter/Bg/Bei/num").text);

        // Return closes the shop at once, but its rows are destroyed only on the next Step, since
        // Destroy is queued.
        GameHarness.Click(shop.Wnd, "AnchorCenter/Bg/Btn_return");
        Assert.False(shop.IsOpened);
        EngineLoop.Step();
        Assert.Equal(0, list.childCount);
        // opened again: one set of rows, not two
        GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
        Assert.Equal(4, list.childCount);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void BuyingWithGoldOrDiamondsDeductsThePriceAndSelectsTheItem()
    {
        GameData.gold = 1000;
        GameData.diamond = 10;
        GameHarness.Click(Row(Jet), "btn_buy");
        // 500 out of 1000 leaves 500; the bought item becomes selected and its count label
        // appears.
        Assert.Equal(500, GameData.gold);
        Assert.Equal(1, GameData.GetItemNum(21001));
        Assert.Equal("1", Label(Row(Jet), "count"));
        Assert.True(ItemShopDataMgr.InfiniteStartUsingItemDict[21001]);
        Assert.True(Row(Jet).transform.Find("BTN_Open/BG").gameObject.activeSelf);

        GameHarness.Click(Row(Shield), "btn_buy");
        Assert.Equal(5, GameData.diamond);
        Assert.Equal(1, GameData.GetItemNum(21003));
        // the use flag deselects without selling
        GameHarness.Click(Row(Shield), "BTN_Open");
        Assert.False(ItemShopDataMgr.InfiniteStartUsingItemDict[21003]);
        Assert.Equal(1, GameData.GetItemNum(21003));
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void NotEnoughGoldOffersTheBoundPackAndAnUnpaidPurchaseBuysNothing()
    {
        GameData.gold = 100;
        GameHarness.Click(Row(Jet), "btn_buy");
        MessageBox box = MessageBox.Instance;
        Assert.True(box.IsOpened);
        Assert.Equal("超值推荐：2000", box.Find<UILabel>("AnchorCenter/lb_content").text);   // the 2000-gold pack covers the 400 missing
        GameHarness.Click(box.Wnd, "AnchorCenter/Btn_ok");
        // The purchase request ends with the pack's id. Left unpaid, the next Step brings the
        // failure and nothing changes.
        Assert.Contains(AndroidStandIn.Calls, c => c.StartsWith("CallStatic:onPurchase(") && c.EndsWith(",40060201)"));
        EngineLoop.Step();
        Assert.Equal("购买失败", box.Find<UILabel>("AnchorCenter/lb_caption").text);
        Assert.Equal(100, GameData.gold);
        Assert.Equal(0, GameData.GetItemNum(21001));

        // paid: the pack is granted and the item bought from it
        box.Close();
        GameHarness.Click(Row(Jet), "btn_buy");
        // Paid this time: 100 + 2000 - 500 leaves 1600 gold, the pack having covered the price.
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        EngineLoop.Step();
        Assert.Equal(100 + 2000 - 500, GameData.gold);
        Assert.Equal(1, GameData.GetItemNum(21001));

        // not enough diamonds: the diamond pack is offered; closing the offer buys nothing
        GameData.diamond = 0;
        GameHarness.Click(Row(Shield), "btn_buy");
        Assert.Equal("钻石不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        // The call count taken before closing shows that dismissing the diamond offer sends no
        // purchase request.
        int calls = AndroidStandIn.Calls.Count;
        MessageBox.Instance.Close();
        EngineLoop.Step();
        Assert.Equal(calls, AndroidStandIn.Calls.Count);
        Assert.Equal(0, GameData.GetItemNum(21003));
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void BlessingBoughtWithDiamondsShowsItsBuffAndTheDescriptionPanelOpensAndCloses()
    {
        GameData.diamond = 10;
        GameHarness.Click(Row(Bless), "btn_buy");
        Assert.Equal(0, GameData.diamond);
        ConfigBuffData buff = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);
        // The test accepts either buff, so it reads whichever one was given.
        Assert.Contains(buff.id, new[] { 26001, 26002 });
        Assert.True(shop.Find("AnchorBottom/lb_bless").activeSelf);
        Assert.Equal(buff.desc, shop.Find<UILabel>("AnchorBottom/lb_bless").text);
        UILabel bei = shop.Find<UILabel>("AnchorCenter/Bg/Bei/num");
        // The shown multiple is the save's scoringMultiple plus the buff's value cut to an int;
        // for example, 2 plus a value of 1.5 shows 3.
        Assert.Equal((GameData.globalData.scoringMultiple + (int)buff.value).ToString(), bei.text);
        Assert.Equal(Color.green, bei.color);

        GameHarness.Click(Row(Bless), "sp_des");
        Assert.True(shop.Find("AnchorCenter/instruc").activeSelf);
        // The description is multilingual row 68 with its literal backslash-n pairs turned into
        // line breaks.
        Assert.Equal(ConfigMultilingualDataMgr.Get(68).value.Replace("\\n", "\n"), shop.Find<UILabel>("AnchorCenter/instruc/desc").text);
        GameHarness.Click(shop.Wnd, "AnchorCenter/instruc/mask");
        Assert.False(shop.Find("AnchorCenter/instruc").activeSelf);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StartSpendsStaminaUsesAStockBlessingAndEntersTheEndlessRun()
    {
        GameData.SetItemNum(22002, 1);
        GameHarness.Click(shop.Wnd, "AnchorCenter/Bg/Btn_return");
        EngineLoop.Step();   // the old rows go at the end of the frame
        GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
        Assert.False(Row(Bless).transform.Find("btn_buy/Label").gameObject.activeSelf);   // in stock: "使用" instead of a price
        int tili = GameData.globalData.tili;
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        // Start takes tili_wujing_cost stamina, uses up the stock blessing and records it as
        // bless_infinite.
        Assert.Equal(tili - ConfigConstantDataMgr.GetInt("tili_wujing_cost"), GameData.globalData.tili);
        Assert.Equal(0, GameData.GetItemNum(22002));
        Assert.NotEqual(0, GameData.globalData.bless_infinite);
        Assert.True(shop.Find("AnchorCenter/Panel").activeSelf);   // input masked during the effect
        // Right after the click the state is still Main; the switch to GameState_Kupao comes only
        // after the effect, within 100 frames.
        Assert.Equal("GameState_Main", State);
        EngineLoop.Run(100);   // 1.6 s
        Assert.Equal("GameState_Kupao", State);
        Assert.True(SingletonWindow<HUDWindow>.Instance.IsOpened);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StartWithoutStaminaOffersTheStaminaShop()
    {
        GameData.globalData.tili = 0;
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        Assert.Equal("体力不足", MessageBox.Instance.Find<UILabel>("AnchorCenter/lb_caption").text);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        Assert.True(SingletonWindow<ShopWindow>.Instance.IsOpened);
        // 100 frames is enough for a run to start, so staying in Main shows none was started.
        EngineLoop.Run(100);
        Assert.Equal("GameState_Main", State);
        Assert.Equal(0, GameData.globalData.tili);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StartWithASelectedItemOutOfStockOffersTheItemBagAndClosingItDeselects()
    {
        // BTN_Open selects an item even with none in stock, which is what makes Start offer the
        // item bag.
        GameHarness.Click(Row(Jet), "BTN_Open");
        Assert.True(ItemShopDataMgr.InfiniteStartUsingItemDict[21001]);
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        GiftBagWindow bag = SingletonWindow<GiftBagWindow>.Instance;
        Assert.True(bag.IsOpened);
        EngineLoop.Run(100);
        Assert.Equal("GameState_Main", State);

        GameHarness.Click(bag.Wnd, "AnchorCenter/Panel/btn_close");
        Assert.False(ItemShopDataMgr.InfiniteStartUsingItemDict[21001]);
        Assert.False(Row(Jet).transform.Find("BTN_Open/BG").gameObject.activeSelf);
        Assert.Equal("GameState_Main", State);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void StartWithASelectedItemOutOfStockAndTheItemBagSoldOutStartsTheRun()
    {
        GameData.SetPurchaseData(40060603, 5);   // the item bag's limit of five reached
        GameHarness.Click(Row(Jet), "BTN_Open");
        // With the bag sold out there is nothing to offer, so Start does not stop at the missing
        // item and the run begins.
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        Assert.False(SingletonWindow<GiftBagWindow>.Instance.IsOpened);
        EngineLoop.Run(100);
        Assert.Equal("GameState_Kupao", State);
        GameHarness.AssertNoErrors();
    }

    // A bag's callbacks are its opening's own: the item bag closed, the city bag bought on leaving
    // the shop does not start a run. The item bag has a purchase of its own: bought, its reward's
    // close refreshes the rows and starts the run.
    [Fact]
    public void ItemBagCallbacksStayWithItsOpeningAndBuyingItStartsTheRun()
    {
        GiftBagWindow bag = SingletonWindow<GiftBagWindow>.Instance;
        // The message goes to the PluginResponse object as the SDK would send it.
        GameObject.Find("PluginResponse").SendMessage("ClassifyDefaultInfo", "A1#B14");   // the SDK's city bag 10008, custom-text button
        GameData.SetDungeonStar(1001001, 3);   // shown once the first level is passed
        GameHarness.Click(Row(Jet), "BTN_Open");
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        // Closing the item bag runs that opening's onClose, which deselects the jet, so Return
        // then leaves the shop.
        GameHarness.Click(bag.Wnd, "AnchorCenter/Panel/btn_close");
        GameHarness.Click(shop.Wnd, "AnchorCenter/Bg/Btn_return");
        Assert.True(bag.IsOpened);   // the city bag
        Assert.Equal("确定", bag.Find<UILabel>("AnchorCenter/Panel/BtnOk/Label").text);   // row 20, as the exit box's confirm
        int tili = GameData.globalData.tili;
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(bag.Wnd, "AnchorCenter/Panel/BtnOk");
        EngineLoop.Step();
        GameHarness.Click(SingletonWindow<RewardWindow>.Instance.Wnd, "AnchorCenter/Btn_sure");
        EngineLoop.Run(100);
        // After the city bag's reward is closed the game stays in Main: the run-starting callback
        // belonged to the item bag's closed opening, not to this bag.
        Assert.Equal("GameState_Main", State);
        Assert.Equal(tili + 10, GameData.globalData.tili);   // the bag's 10, none spent

        GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
        GameHarness.Click(Row(Jet), "BTN_Open");
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        AndroidStandIn.PayNextPurchase();
        GameHarness.Click(bag.Wnd, "AnchorCenter/Panel/BtnOk");
        Assert.Contains(AndroidStandIn.Calls, c => c.StartsWith("CallStatic:onPurchase(17,600,道具礼包,道具礼包,40060603"));
        EngineLoop.Step();
        Assert.Equal(1, GameData.GetPurchaseDataById(40060603).buy_num);
        GameHarness.Click(SingletonWindow<RewardWindow>.Instance.Wnd, "AnchorCenter/Btn_sure");
        // The bag gives three of item 21001, and the refreshed row shows them before the run
        // starts.
        Assert.Equal("3", Label(Row(Jet), "count"));   // the rows refreshed
        EngineLoop.Run(100);
        Assert.Equal("GameState_Kupao", State);
        GameHarness.AssertNoErrors();
    }

    // The run scores with the multiple the shop shows: the save's multiple plus the blessing's.
    [Fact]
    public void TheRunScoresWithTheMultipleTheShopShows()
    {
        GameData.diamond = 10;
        GameHarness.Click(Row(Bless), "btn_buy");
        int shown = int.Parse(shop.Find<UILabel>("AnchorCenter/Bg/Bei/num").text);
        GameHarness.Click(shop.Wnd, "AnchorBottom/btn_start");
        EngineLoop.Run(100);
        HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
        GameHarness.Click(hud.Wnd, "Panel_BottomLeft/btn_pause");   // no running meanwhile
        EngineLoop.Step();
        // The score is read once the pause has taken effect, so only AddScore changes it.
        int before = int.Parse(hud.Find<UILabel>("Panel_TopRight/lab_score").text);
        Singleton<KupaoData>.Instance.AddScore(100);
        EngineLoop.Step();
        // AddScore(100) must raise the shown score by 100 times the shown multiple; with 3 that is
        // 300, and one either side allows for rounding.
        Assert.InRange(int.Parse(hud.Find<UILabel>("Panel_TopRight/lab_score").text) - before, 100 * shown - 1, 100 * shown + 1);
        GameHarness.AssertNoErrors();
    }
}
