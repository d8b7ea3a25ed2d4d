using UnityEngine;
using Xunit;

// The character carousel of the main screen (SwitchWindow with the CityPlayer models) and the chance-based
// switch to a character not owned yet when the main screen comes back after a level.
public class SwitchWindowTests
{
    public SwitchWindowTests()
    {
        GameHarness.StartServer();
        GameHarness.Start();
    }

    private static SwitchWindow Carousel
    {
        get { return SingletonWindow<SwitchWindow>.Instance; }
    }

    private static void Click(string path)
    {
        GameHarness.Click(Carousel.Find(path));
    }

    private static void Drag(float fromX, float toX)
    {
        GameObject go = Carousel.Find("AnchorC/drag");
        Input.mousePosition = new Vector3(fromX, 300f, 0f);
        UIEventListener.Get(go).onDragStart(go);
        Input.mousePosition = new Vector3(toX, 300f, 0f);
        UIEventListener.Get(go).onDragEnd(go);
    }

    /// <summary>Steps until the shown model has played in (CityPlayer.inEnd sets LoadDone).</summary>
    private static void WaitForModel()
    {
        for (int i = 0; i < 200 && !Carousel.LoadDone; i++)
            EngineLoop.Step();
        Assert.True(Carousel.LoadDone);
    }

    private static string Slot(int i)
    {
        return Carousel.Find("AnchorC/grid").transform.GetChild(i).GetComponent<UISprite>().spriteName;
    }

    private static int Cur
    {
        get { return GameData.globalData.curPlayerId; }
    }

    [Fact]
    public void LeftRightDragAndSlotTapStepThroughThePlayersLockedWhileAModelLoads()
    {
        Assert.True(Carousel.IsOpened);
        Assert.False(Carousel.LoadDone);   // the first model is playing in
        WaitForModel();
        Assert.Equal(10001, Cur);
        Assert.Equal(7, Carousel.Find("AnchorC/grid").transform.childCount);
        Assert.Equal(("bg-fy001", "bg-fy002"), (Slot(0), Slot(1)));

        Click("AnchorC/BTN-Right");
        Assert.Equal(10002, Cur);
        Assert.Equal(("bg-fy002", "bg-fy001"), (Slot(0), Slot(1)));
        Click("AnchorC/BTN-Right");   // ignored while the model loads (out, then the next one in)
        Assert.Equal(10002, Cur);
        WaitForModel();

        Click("AnchorC/BTN-Left");
        WaitForModel();
        Click("AnchorC/BTN-Left");   // wraps to the last player
        Assert.Equal(10007, Cur);
        WaitForModel();

        Drag(300f, 200f);   // leftward swipe steps left
        Assert.Equal(10006, Cur);
        WaitForModel();
        Drag(200f, 300f);
        Assert.Equal(10007, Cur);
        WaitForModel();
        Drag(200f, 215f);   // 20 px or less is a tap
        Assert.Equal(10007, Cur);
        Assert.True(Carousel.LoadDone);

        Click("AnchorC/grid/3");
        Assert.Equal(10004, Cur);
        Assert.Equal("bg-fy001", Slot(3));
        WaitForModel();
        EngineLoop.Run(300);   // idles and the arrow pulse
        GameHarness.AssertNoErrors();
    }

    [Fact]
    public void AfterALevelTheMainScreenSwitchesToAnUnownedPlayerByChance()
    {
        ConfigConstantData succeedChance = ConfigConstantDataMgr.Get("succeed_change_player_chance");
        ConfigConstantData failChance = ConfigConstantDataMgr.Get("fail_change_player_chance");
        string succeedValue = succeedChance.value, failValue = failChance.value;
        int level = ConfigConstantDataMgr.GetInt("succeed_change_player_level");
        try
        {
            PluginResponse.Instance.ClassifyDefaultInfo("A0#C1#D0");   // the SDK turns the switch on
            Assert.Equal(1, ConfigGiftDefaultDataMgr.player_change_flag);
            succeedChance.value = "100";
            failChance.value = "100";

            // a won level before that level is passed: no switch
            SwitchWindow.Succeed = true;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            Assert.Equal(10001, Cur);

            GameData.SetDungeonStar(level, 1);
            SwitchWindow.Succeed = true;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            Assert.Contains(Cur, ConfigPlayerDataMgr.GetNotOwnPlayers());
            Assert.Equal("bg-fy001", Slot(ConfigPlayerDataMgr.PlayerLists.FindIndex(p => p.id == Cur)));
            Assert.True(SwitchWindow.Succeed);   // reset after every attempt
            WaitForModel();

            // a chance of 0 never switches
            succeedChance.value = "0";
            failChance.value = "0";
            int shown = Cur;
            for (int i = 0; i < 500; i++)
            {
                SwitchWindow.Succeed = (i % 2) == 0;
                Carousel.RealChangePlayer();
            }
            Assert.Equal(shown, Cur);

            // a lost level switches on the fail chance, the level does not matter
            failChance.value = "100";
            GameData.globalData.curPlayerId = 10001;
            GameData.SetDungeonStar(level, 0);
            SwitchWindow.Succeed = false;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            Assert.Contains(Cur, ConfigPlayerDataMgr.GetNotOwnPlayers());

            // the switch turned off by the SDK
            PluginResponse.Instance.ClassifyDefaultInfo("A0#C0#D0");
            GameData.globalData.curPlayerId = 10001;
            SwitchWindow.Succeed = false;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            Assert.Equal(10001, Cur);
            WaitForModel();
            GameHarness.AssertNoErrors();
        }
        finally
        {
            succeedChance.value = succeedValue;
            failChance.value = failValue;
            ConfigGiftDefaultDataMgr.player_change_flag = 0;
            SwitchWindow.Succeed = true;
        }
    }

    // An endless run quit from its pause, the main screen switches to a player not owned (the SDK's
    // switch on, a certain chance): the city shows that player's model alone.
    [Fact]
    public void AfterARunThatSwitchesThePlayerTheCityShowsOneModel()
    {
        ConfigConstantData chance = ConfigConstantDataMgr.Get("succeed_change_player_chance");
        string value = chance.value;
        try
        {
            chance.value = "100";   // the SDK's shipped configuration has turned the switch on
            GameData.SetDungeonStar(ConfigConstantDataMgr.GetInt("succeed_change_player_level"), 1);
            WaitForModel();
            GameHarness.Click(SingletonWindow<MainWindow>.Instance.Wnd, "Bottom/BtnKupao");
            GameHarness.Click(SingletonWindow<KupaoShopWindow>.Instance.Wnd, "AnchorBottom/btn_start");
            EngineLoop.Run(100);
            GameHarness.Click(SingletonWindow<HUDWindow>.Instance.Find("Panel_BottomLeft/btn_pause"));
            GameHarness.Click(SingletonWindow<HUDWindow>.Instance.Find("Panel_Center/PauseDialog/btn_quit"));
            GameHarness.Click(MessageBox.Instance.Find("AnchorCenter/Btn_cancel"));
            WaitForModel();
            Assert.NotEqual(10001, Cur);
            Assert.Equal(new[] { Cur }, ConfigPlayerDataMgr.PlayerLists.FindAll(p => GameObject.Find("CityPlayer_" + p.id) != null).ConvertAll(p => p.id));
            GameHarness.AssertNoErrors();
        }
        finally
        {
            chance.value = value;
        }
    }
}
