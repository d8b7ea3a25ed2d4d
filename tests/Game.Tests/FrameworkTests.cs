using System;
using UnityEngine;
using Xunit;

// The framework and the start: GameMgr up to GameState_Main, the back key, pools, splash, days.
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
    public void EscapeOnTheMainWindowExitsTheGame()
    {
        GameHarness.StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        // The first back closes the sign-in gift that the time sync opened; the next one exits.
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.False(SingletonWindow<SignGiftWindow>.Instance.IsOpened);
        Assert.DoesNotContain("Call:ExitGame()", AndroidStandIn.Calls);
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.Contains("Call:ExitGame()", AndroidStandIn.Calls);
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
        Assert.Same(first, pools.Alloc(prefab, null));
    }

    [Fact]
    public void SplashFadesInWaitsAndLoadsItsSceneOnce()
    {
        EngineLoop.Reset();
        GameObject go = new GameObject("Splash");
        go.SetActive(false);
        SplashScreen splash = go.AddComponent<SplashScreen>();
        splash.showSplash = true;
        splash.fadeSpeed = 2f;
        splash.waitTime = 0.5f;
        splash.sceneWaitLoad = "Main";
        GameObject tex = new GameObject("Texture");
        tex.transform.parent = go.transform;
        splash.splashSprite = tex.AddComponent<UITexture>();
        GameObject.DontDestroyOnLoad(go);
        go.SetActive(true);

        float maxAlpha = 0f;
        int loads = 0, loadFrame = 0;
        for (int frame = 1; frame <= 200; frame++)
        {
            GameObject marker = new GameObject("marker");   // a scene object: a level load destroys it
            EngineLoop.Step();
            maxAlpha = Math.Max(maxAlpha, splash.splashSprite.color.a);
            if (marker == null) { loads++; loadFrame = frame; }
            else GameObject.Destroy(marker);
        }
        Assert.Equal(1f, maxAlpha);
        Assert.Equal(1, loads);
        Assert.True(loadFrame > 80, "loaded at frame " + loadFrame);   // 0.5 s in, 0.5 s wait, 0.5 s out
        Assert.Equal("Main", Application.loadedLevelName);
    }

    [Fact]
    public void DiffDayCountsOneDayAcrossTheYearEnd()
    {
        Clock clock = Singleton<Clock>.Create();
        clock.SetGameTime(Unix(new DateTime(2027, 1, 1, 0, 30, 0, DateTimeKind.Local)));
        Assert.Equal(1, GameMgr.DiffDay(Unix(new DateTime(2026, 12, 31, 23, 0, 0, DateTimeKind.Local))));
        Assert.Equal(0, GameMgr.DiffDay(Unix(new DateTime(2027, 1, 1, 0, 10, 0, DateTimeKind.Local))));
    }

    private static int Unix(DateTime local)
    {
        return (int)new DateTimeOffset(local).ToUnixTimeSeconds();
    }
}
