using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ResultWindowTests
{
    private readonly ITestOutputHelper output;
    public ResultWindowTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Explore()
    {
        GameHarness.Start();
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        EngineLoop.Step();
        HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
        Singleton<KupaoData>.Instance.AddScore(4567);
        Singleton<KupaoData>.Instance.AddCoins(321);
        Player.Instance.playerInfo.hp = 0f;
        EngineLoop.Step();
        GameObject go = hud.Wnd.transform.Find("Panel_Center/ReviveDialog/btn_exit").gameObject;
        UIEventListener.Get(go).onClick(go);
        KupaoResultWindow w = SingletonWindow<KupaoResultWindow>.Instance;
        output.WriteLine("opened " + w.IsOpened + " gold " + GameData.gold);
        EngineLoop.Run(300);
        GameObject box = w.Find("AnchorCenter/RewardPanel/ItemList/box_item_1/box_close");
        UIEventListener.Get(box).onClick(box);
        EngineLoop.Run(300);
        output.WriteLine("click " + w.ClickTime);
        foreach (var l in Debug.Logs) output.WriteLine(l);
    }
}
