using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Starts the game as the program does once its splash has loaded the game scene (example/Scenes.cs;
// FrameworkTests plays the splash): the game scene on a fresh engine and an empty save folder, and the
// first frame, which brings the SDK's messages.
public static class GameHarness
{
    /// <summary>The game on a fresh save, or restarted on that save folder.</summary>
    public static GameMgr Start(string save = null)
    {
        EngineLoop.Reset();
        Debug.Logs.Clear();
        DataEyeLog.Calls.Clear();
        PlayerPrefs.DataFolder = save ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scenes.BuildGame();
        // A returning player: the newbie guide is done (GuideTests plays it).
        GameData.guideData.guide_id = 0;
        // What the phone's SDK sets lives as long as the process: each game starts as a fresh one.
        GameDef.HasExitOwnFlag = false;
        GameDef.ChannelId = "0";
        ConfigGiftDefaultDataMgr.auto_choose_prop = 0;
        EngineLoop.Step();
        return GameMgr.Instance;
    }

    /// <summary>The one game server stand-in of the test run, on the port of settings.json.</summary>
    public static GameServer.Server Server { get; private set; }

    public static GameServer.Server StartServer()
    {
        if (Server == null)
        {
            Server = new GameServer.Server();
            Server.Start();
        }
        return Server;
    }

    /// <summary>Steps frames (replies arrive on other threads) until the condition holds.</summary>
    public static void StepUntil(Func<bool> condition)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting");
            EngineLoop.Step();
            Thread.Sleep(1);
        }
    }

    /// <summary>A tap on that button, as NGUI's camera would give it.</summary>
    public static void Click(GameObject go)
    {
        UIEventListener.Get(go).onClick(go);
    }

    public static void Click(GameObject root, string path)
    {
        Click(root.transform.Find(path).gameObject);
    }

    /// <summary>No exception was logged by the frame loop (messages and coroutines log theirs).</summary>
    public static void AssertNoErrors()
    {
        lock (Debug.Logs) Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("[error]"));
    }
}
