/*
 * Creates the ConfigManager singleton if Instance is null, loads every table from StreamingAssets
 * synchronously, then calls the optional callback before returning.
 */
using System;
using UnityEngine;

/// <summary>
/// 启动时加载全部配置表（同步），完成后回调。
/// </summary>
public static class ConfigControl
{
    public static void Load(Action onLoaded)
    {
        ConfigManager mgr = Singleton<ConfigManager>.Instance;
        if (mgr == null)
            mgr = Singleton<ConfigManager>.Create();
        mgr.LoadAll(Application.streamingAssetsPath);
        if (onLoaded != null)
            onLoaded();
    }
}
