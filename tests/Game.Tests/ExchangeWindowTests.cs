using System.Linq;
using UnityEngine;
using Xunit;

// The code exchange: the window hands the typed code to the phone's SDK (the Android stand-in), which
// asks the game server; PluginResponse.ExchangeResult grants the items or shows the server's message.
public class ExchangeWindowTests
{
    static UILabel Typed()
    {
        return SingletonWindow<ExchangeWindow>.Instance.Find<UIInput>("AnchorCenter/Input").label;
    }

    static void Submit(string code)
    {
        // Setting the label text stands in for typing, and the click handler is called directly,
        // as a press on the button would call it.
        Typed().text = code;
        GameObject ok = SingletonWindow<ExchangeWindow>.Instance.Find("AnchorCenter/BtnOk");
        UIEventListener.Get(ok).onClick(ok);
    }

    static void OpenFromMainWindow()
    {
        GameHarness.StartServer();
        GameHarness.Start();
        // Steps the engine until SignGiftWindow is open, so startup has reached that point before
        // MainWindow's button is clicked.
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        GameObject button = SingletonWindow<MainWindow>.Instance.Find("Bottom/BtnExchange");
        UIEventListener.Get(button).onClick(button);
        Assert.True(SingletonWindow<ExchangeWindow>.Instance.IsOpened);
        Assert.Equal("请输入兑换码", Typed().text);
    }

    [Fact]
    public void ACodeGrantsItsItemsOnceAndIsRefusedTheSecondTime()
    {
        OpenFromMainWindow();
        int gold = GameData.gold;
        string code = "GOLD1000";

        Submit(code);
        Assert.Contains("Call:ExchangeCDKey(" + code + "," + SystemInfo.deviceUniqueIdentifier + ")", AndroidStandIn.Calls);
        Assert.True(BusyWindow.isOpened);
        GameHarness.StepUntil(() => !BusyWindow.isOpened);
        Assert.Equal(gold + 1000, GameData.gold);
        Assert.True(SingletonWindow<RewardWindow>.Instance.IsOpened);

        // The server keeps the code as used: the second try shows its message and grants nothing.
        Submit(code);
        GameHarness.StepUntil(() => !BusyWindow.isOpened);
        Assert.Equal(gold + 1000, GameData.gold);
        Assert.True(SingletonWindow<MessageBox>.Instance.IsOpened);
        Assert.NotEqual("", SingletonWindow<MessageBox>.Instance.Find<UILabel>("AnchorCenter/lb_content").text);
        Assert.DoesNotContain(UnityEngine.Debug.Logs, l => l.StartsWith("[error]"));
    }

    [Fact]
    public void AnEmptyCodeSendsNothing()
    {
        OpenFromMainWindow();
        // A code of whitespace alone counts as empty, so neither the request nor BusyWindow
        // appears.
        Submit("  ");
        Assert.DoesNotContain(AndroidStandIn.Calls, c => c.Contains("ExchangeCDKey"));
        Assert.False(BusyWindow.isOpened);
    }

    [Fact]
    public void AnUnreachableServerShowsTheExchangeFailedTip()
    {
        OpenFromMainWindow();
        GameHarness.Server.Stop();
        try
        {
            Submit("DIAMOND50");
            GameHarness.StepUntil(() => !BusyWindow.isOpened);
            Assert.Equal(ConfigTipsDataMgr.Get(10002).content,
                SingletonWindow<MessageBox>.Instance.Find<UILabel>("AnchorCenter/lb_content").text);
        }
        finally
        {
            // Restarted even when an assertion fails, since GameHarness.Server outlives this test.
            GameHarness.Server.Start();
        }
    }
}
