/// <summary>
/// 游戏框架: creates the game's services and modules and the HTTP dispatch at start, ticks them
/// every frame (GameMgr.Update) and shuts them down at quit.
/// </summary>
public class Framework
{
    /// <summary>
    /// The HTTP dispatch of the game server (SendAgent sends through it).
    /// </summary>
    public static HttpDispatch Dispatch { get; private set; }

    public void Initialize()
    {
        Logger.Debug("Framework.Initialize");
        // A second start in the same process (tests) begins from fresh services and windows.
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.DropAll();
        }
        Release();
        Scheduler.Clear();

        Singleton<WindowManager>.Create();
        Singleton<AssetMgr>.Create();
        Singleton<LayerDefine>.Create();
        Singleton<GameStateMgr>.Create();
        Singleton<Clock>.Create();
        Singleton<ConfigManager>.Create();
        Singleton<SceneHelper>.Create();
        Singleton<CachePools>.Create();
        Module<KupaoModeMgr>.Create();
        Module<MainManager>.Create();

        Dispatch = new GameDispatch();
        // The server time arrives later; SyncTimeHandle sets the clock.
        Dispatch.Send(new SyncTimePktReq());
    }

    public void Update()
    {
        Singleton<WindowManager>.Instance.Update();
        Singleton<GameStateMgr>.Instance.Update();
        Scheduler.Update();
        if (Dispatch != null)
        {
            Dispatch.Update();
        }
    }

    public void Dispose()
    {
        Logger.Debug("Framework.Dispose");
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.DropAll();
        }
        if (Singleton<CachePools>.Instance != null)
        {
            Singleton<CachePools>.Instance.Clear();
        }
        Scheduler.Clear();
        Dispatch = null;
    }

    private static void Release()
    {
        Singleton<WindowManager>.Release();
        Singleton<AssetMgr>.Release();
        Singleton<LayerDefine>.Release();
        Singleton<GameStateMgr>.Release();
        Singleton<Clock>.Release();
        Singleton<ConfigManager>.Release();
        Singleton<SceneHelper>.Release();
        Singleton<CachePools>.Release();
        Module<KupaoModeMgr>.Release();
        Module<MainManager>.Release();
    }
}
