using System;
using UnityEngine;

/// <summary>
/// 资源管理: loads prefabs, effects, sounds and textures by name. Loads are synchronous here
/// (Resources); the callbacks run before the call returns.
/// </summary>
public class AssetMgr : Singleton<AssetMgr>
{
    /// <summary>
    /// Reads the resource list, then calls back.
    /// </summary>
    public void InitResourceCfg(Action onDone)
    {
        Logger.Debug("AssetMgr.InitResourceCfg");
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// The prefab of that name (windows, models, effects), null if there is none.
    /// </summary>
    public GameObject LoadPrefab(string name)
    {
        return Resources.Load<GameObject>(name);
    }

    public void LoadEffect(string name, Action<GameObject> onLoaded, bool async = false)
    {
        GameObject prefab = LoadPrefab(name);
        if (prefab == null)
        {
            Logger.Warning("AssetMgr.LoadEffect: no effect '{0}'", name);
        }
        if (onLoaded != null)
        {
            onLoaded(prefab);
        }
    }

    public void LoadSound(string name, Action<AudioClip> onLoaded)
    {
        AudioClip clip = Resources.Load<AudioClip>(name);
        if (onLoaded != null)
        {
            onLoaded(clip);
        }
    }

    public Texture LoadTexture(string name)
    {
        return Resources.Load<Texture>(name);
    }
}
