using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SwitchWindowTests
{
    [Fact]
    public void Probe()
    {
        GameHarness.Start();
        SwitchWindow w = SingletonWindow<SwitchWindow>.Instance;
        System.Console.WriteLine("opened " + w.IsOpened + " loaddone " + w.LoadDone + " cur " + GameData.globalData.curPlayerId);
        System.Console.WriteLine("players " + string.Join(",", ConfigPlayerDataMgr.PlayerLists.ConvertAll(p => p.id)));
        for (int i = 0; i < 70 && !w.LoadDone; i++) EngineLoop.Step();
        System.Console.WriteLine("loaddone " + w.LoadDone + " frame " + EngineLoop.frameCount);
        foreach (string l in Debug.Logs) if (l.StartsWith("[error]") || l.StartsWith("[warn]")) System.Console.WriteLine(l);
    }
}
