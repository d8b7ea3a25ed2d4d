/*
 * Starts the server and game in each test and waits for the sign-in gift. The test then drives
 * either the name dialog, opened from the top bar's name label, or the gift's claim button.
 * NameSent scans the captured debug log for the modifyName request, so a refused name is shown by
 * that entry being absent. The name test ends an endless run through ResultWindowTests helpers to
 * read the name back from the leaderboard. The gift test moves the game clock forward a day to
 * reach the next reward.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The city screen's top bar with the name set through SetNameWindow (ModifyName to the server
// stand-in), and the daily sign-in gift.
public class NameAndSignGiftTests
{
    /// <summary>
    /// Unlike the map tests, the gift is left open because one test claims from it.
    /// </summary>
    private static void StartGame()
    {
        GameHarness.StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
    }

    private static void SubmitName(string name)
    {
        SetNameWindow wnd = SingletonWindow<SetNameWindow>.Instance;
        // The text goes straight into the input's label, so no typing events are involved.
        wnd.Find<UIInput>("AnchorCenter/Input").label.text = name;
        GameHarness.Click(wnd.Find("AnchorCenter/BtnOk"));
    }

    private static bool NameSent()
    {
        // The scan holds a lock on Debug.Logs so entries added meanwhile cannot break the
        // enumeration.
        lock (Debug.Logs) return Debug.Logs.Any(l => l.Contains("action=modifyName"));
    }

    [Fact]
    public void ANameSetFromTheTopBarShowsThereAndOnTheLeaderboard()
    {
        StartGame();
        MainFrameTopWindow top = SingletonWindow<MainFrameTopWindow>.Instance;
        Assert.True(top.IsOpened);
        GameHarness.Click(top.Find("AnchorTop/lb_name"));
        Assert.True(SingletonWindow<SetNameWindow>.Instance.IsOpened);

        // an empty name sends nothing; a filtered word is refused with a tip
        SubmitName(" ");
        SubmitName("the admin");
        Assert.Equal("名字含有屏蔽字，请重新输入", SingletonWindow<TipsWindow>.Instance.Find<UILabel>("AnchorCenter/lb_text").text);
        Assert.False(NameSent());

        // A random six-character suffix makes the name unique, so the leaderboard check cannot be
        // met by a name left from another run.
        string name = "Runner" + Guid.NewGuid().ToString("N").Substring(0, 6);
        SubmitName(name);
        // BusyWindow stays open while the request is pending; the dialog closes once the reply has
        // arrived.
        Assert.True(BusyWindow.isOpened);
        GameHarness.StepUntil(() => !BusyWindow.isOpened);
        Assert.False(SingletonWindow<SetNameWindow>.Instance.IsOpened);
        Assert.Equal(name, top.Find<UILabel>("AnchorTop/lb_name").text);
        GameHarness.Click(top.Find("AnchorTop/lb_name"));
        // Once a name is set, clicking the label no longer opens the dialog.
        Assert.False(SingletonWindow<SetNameWindow>.Instance.IsOpened);

        // the next endless result's leaderboard holds the name
        KupaoResultWindow wnd = ResultWindowTests.EndKupaoRun(100, 0, false);
        ResultWindowTests.PickBox(wnd, 1, () => wnd.ClickTime);
        GameHarness.Click(wnd.Find("AnchorCenter/RewardPanel/Panel/btn_left"));
        GameHarness.StepUntil(() => ResultWindowTests.RewardShown() && !BusyWindow.isOpened);
        // OwnRankRow finds the player's own row, whose Name label must show the new name.
        Assert.Equal(name, ResultWindowTests.OwnRankRow(wnd).Find("Container/Name").GetComponent<UILabel>().text);
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void TheSignInGiftGrantsTodaysRewardOnceAndTheNextDayTheNext()
    {
        StartGame();
        SignGiftWindow wnd = SingletonWindow<SignGiftWindow>.Instance;
        int gold = GameData.gold, diamond = GameData.diamond;
        GameHarness.Click(wnd.Find("AnchorCenter/btn_get"));
        // Day 1 pays 500 gold and records its flag, the day reached and a timestamp.
        Assert.Equal(gold + 500, GameData.gold);
        Assert.Equal(1, GameData.signData.GetDayRewardFlag(1));
        Assert.Equal(1, GameData.signData.Login_Reward_Day);
        // The timestamp must lie within the two seconds before now.
        Assert.InRange(GameData.signData.Login_Reward_TimeStamp, MainFrameTopWindow.GetNowSeconds() - 2, MainFrameTopWindow.GetNowSeconds());
        Assert.True(wnd.Find("AnchorCenter/Day1/got").activeSelf);

        // a second claim the same day is refused
        GameHarness.Click(wnd.Find("AnchorCenter/btn_get"));
        // The refused claim changes neither gold nor the day, and only a tip is shown.
        Assert.Equal(gold + 500, GameData.gold);
        Assert.Equal(1, GameData.signData.Login_Reward_Day);
        Assert.True(SingletonWindow<TipsWindow>.Instance.IsOpened);

        // the next day by the clock, the day-2 reward
        Singleton<Clock>.Instance.SetGameTime(MainFrameTopWindow.GetNowSeconds() + 24 * 3600);
        GameHarness.Click(wnd.Find("AnchorCenter/btn_get"));
        // Day 2 pays 10 diamonds.
        Assert.Equal(diamond + 10, GameData.diamond);
        Assert.Equal(1, GameData.signData.GetDayRewardFlag(2));
        Assert.Equal(2, GameData.signData.Login_Reward_Day);
        GameHarness.AssertNoErrors();
    }
}
