/*
 * Runs purchases, message box buttons and the reward window through the game harness. Each
 * purchase and button press goes through the same calls the game makes. Before each check the test
 * advances a frame or simulates a click. Currency and item counts are read before and after each
 * action, so the checks compare changes rather than totals. Callbacks only bump counters, so one
 * tuple assertion shows which ones ran.
 */
using System;
using UnityEngine;
using Xunit;

// The windows src/ calls: purchases granted through them, the message box buttons, the reward window.
public class WindowsTests
{
    public WindowsTests()
    {
        // A fresh harness for every test, since xUnit builds a new instance per test.
        GameHarness.Start();
    }

    [Fact]
    public void PaidShopPurchaseAddsThePackItems()
    {
        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
        ConfigPurchaseData pack = ConfigPurchaseDataMgr.Get(40060207);   // 5000 gold, 50 diamonds, 10 stamina
        // Balances taken before the purchase, so the checks test the increase only.
        int gold = GameData.gold, diamond = GameData.diamond;
        ConfigPurchaseDataMgr.CurPurchaseData = pack;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
        // Only the next purchase is paid, so the second Purchase call fails.
        AndroidStandIn.PayNextPurchase();
        PluginRequest.Instance.Purchase(pack, string.Empty);
        // The purchase result is handled on the next frame.
        EngineLoop.Step();
        Assert.Equal(gold + 5000, GameData.gold);
        Assert.Equal(diamond + 50, GameData.diamond);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);

        // unpaid: nothing more, the "purchase failed" box instead
        PluginRequest.Instance.Purchase(pack, string.Empty);
        EngineLoop.Step();
        Assert.Equal(gold + 5000, GameData.gold);
        Assert.True(MessageBox.Instance.IsOpened);
    }

    [Fact]
    public void MessageBoxRunsTheCallbackOfThePressedButton()
    {
        int ok = 0, cancel = 0, closed = 0, middle = 0;
        MessageBox.Open("t", "c", "ok", "cancel", MessageBox.Mode.OkCancel, a => ok++, a => cancel++, () => closed++);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_ok");
        // The ok button runs only the ok callback, not the close callback, and closes the box.
        Assert.Equal((1, 0, 0), (ok, cancel, closed));
        Assert.False(MessageBox.Instance.IsOpened);

        MessageBox.Open("t", "c", "ok", "cancel", MessageBox.Mode.OkCancel, a => ok++, a => cancel++, () => closed++);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_cancel");
        // Cancel runs both the cancel callback and the close callback.
        Assert.Equal((1, 1, 1), (ok, cancel, closed));

        // the back key closes through Close(): onClose only
        MessageBox.Open("t", "c", MessageBox.Mode.Ok, a => ok++, null, () => closed++);
        MessageBox.Instance.Close();
        Assert.Equal((1, 1, 2), (ok, cancel, closed));
        Assert.False(MessageBox.Instance.IsOpened);

        // three buttons: the second one runs the third callback
        MessageBox.Open("t", "c", "b1", "b2", string.Empty, MessageBox.Mode.OkMultilingual, a => ok++, null, () => middle++, () => closed++);
        // In this mode the cancel button is hidden.
        Assert.False(MessageBox.Instance.Wnd.transform.Find("AnchorCenter/Btn_cancel").gameObject.activeSelf);
        GameHarness.Click(MessageBox.Instance.Wnd, "AnchorCenter/Btn_middle");
        // The middle button does not run the close callback, which stays at 2.
        Assert.Equal((1, 1, 2, 1), (ok, cancel, closed, middle));
    }

    [Fact]
    public void RewardWindowType3GrantsNoDiamondPackAgainAndRunsTheHandlesAddedOnClose()
    {
        // paid in diamonds: GiftBagWindow granted it already
        ConfigPurchaseDataMgr.CurPurchaseData = ConfigPurchaseDataMgr.Get(40060501);
        int drugs = GameData.GetItemNum(21005);
        SingletonWindow<RewardWindow>.Instance.Open(3, null, "title", string.Empty);
        // With a diamond-paid pack, opening type 3 must not add the drugs a second time.
        Assert.Equal(drugs, GameData.GetItemNum(21005));
        int reopened = 0;
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            // a handler that reopens the window with a new handle (the reward chain)
            reopened++;
            SingletonWindow<RewardWindow>.Instance.OpenByType(6, new System.Collections.Generic.List<ItemData> { new ItemData(2, 1) }, "t");
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() => reopened++);
        });
        EngineLoop.Step();
        GameHarness.Click(SingletonWindow<RewardWindow>.Instance.Wnd, "AnchorCenter/Btn_sure");
        // Only the first handle ran on this close; the handle it added waits for the next close.
        Assert.Equal(1, reopened);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);
        SingletonWindow<RewardWindow>.Instance.Close();
        // The next Close runs the handle added during the previous close.
        Assert.Equal(2, reopened);
    }
}
