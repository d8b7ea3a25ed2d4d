using System;
using System.IO;
using UnityEngine;
using Xunit;

// The framework and the start: the splash scene, GameMgr up to GameState_Main, pools, days.
public class FrameworkTests
{
    [Fact]
    public void StartReachesTheMainStateWithMainWindowOpen()
    {
        GameHarness.Start();
        Assert.IsType<GameState_Main>(Singleton<GameStateMgr>.Instance.Current);
        Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
        Assert.True(SingletonWindow<MainWindow>.Instance.Done);
    }

    [Fact]
    public void CachePoolsGivesBackAFreedObjectForTheSamePrefab()
    {
        EngineLoop.Reset();
        CachePools pools = Singleton<CachePools>.Create();
        GameObject prefab = Resources.Load<GameObject>("fx_pool_test");
        GameObject first = pools.Alloc(prefab, null);
        Assert.Equal("fx_pool_test", first.name);
        pools.Free(first);
        // Free keeps the object for reuse, so the next Alloc of the same prefab hands back that
        // very instance.
        Assert.Same(first, pools.Alloc(prefab, null));

        // freed from under a scene object, it is still there after a scene load
        pools.Free(pools.Alloc(prefab, new GameObject("scene").transform));
        Application.LoadLevel("Main");
        EngineLoop.Step();
        // The overloaded != treats a destroyed object as null, so a destroyed instance handed back
        // would fail here, where a plain reference check would pass.
        Assert.True(pools.Alloc(prefab, null) != null);
    }

    [Fact]
    public void TheSplashSceneFadesItsLogoInAndOutThenLoadsTheGameSceneOnce()
    {
        EngineLoop.Reset();
        Debug.Logs.Clear();
        // A fresh folder for each run, so preferences saved by earlier runs never reach the splash
        // scene.
        PlayerPrefs.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scenes.Register();
        Application.LoadLevel(Scenes.Splash);   // the first scene, as the program starts
        EngineLoop.Step();
        UITexture logo = GameObject.Find("SplashScreen").GetComponent<SplashScreen>().splashSprite;

        float maxAlpha = 0f;
        int frames = 0;
        for (; frames < 400 && GameMgr.Instance == null; frames++)
        {
            EngineLoop.Step();
            maxAlpha = Math.Max(maxAlpha, logo.color.a);
        }
        Assert.Equal("logo1", logo.mainTexture.name);
        // The logo becomes fully opaque before fading out; the 3 s span at about 60 frames a
        // second comes to about 180 frames, inside the asserted range.
        Assert.Equal(1f, maxAlpha);
        Assert.InRange(frames, 150, 250);   // 1 s in, 1 s held, 1 s out
        Assert.True(GameObject.Find("SplashScreen") == null);
        EngineLoop.Run(100);
        // One LoadLevel log for the game scene after 100 more frames shows it is loaded once, not
        // again on later frames.
        Assert.Single(Debug.Logs, "[log] Application.LoadLevel " + Scenes.Game);
        Assert.IsType<GameState_Main>(Singleton<GameStateMgr>.Instance.Current);
        Assert.Equal(Scenes.Game, Application.loadedLevelName);
    }

    [Fact]
    public void DiffDayCountsOneDayAcrossTheYearEnd()
    {
        Clock clock = Singleton<Clock>.Create();
        clock.SetGameTime(Unix(new DateTime(2027, 1, 1, 0, 30, 0, DateTimeKind.Local)));
        // 23:00 on 31 December is only 1.5 hours before the game time yet counts as one day, so
        // days are counted by local calendar date rather than by 24-hour spans.
        Assert.Equal(1, GameMgr.DiffDay(Unix(new DateTime(2026, 12, 31, 23, 0, 0, DateTimeKind.Local))));
        Assert.Equal(0, GameMgr.DiffDay(Unix(new DateTime(2027, 1, 1, 0, 10, 0, DateTimeKind.Local))));
    }

    private static int Unix(DateTime local)
    {
        // A Local-kind DateTime takes the machine's UTC offset, so these seconds match the local
        // dates as written.
        return (int)new DateTimeOffset(local).ToUnixTimeSeconds();
    }
}
