using System;
using System.IO;
using System.Linq;
using CodeTitans.JSon;
using UnityEngine;

/// <summary>
/// 资源管理: loads prefabs, effects, sounds and textures by name. Loads are synchronous here
/// (Resources); the callbacks run before the call returns.
/// </summary>
public class AssetMgr : Singleton<AssetMgr>
{
    private IJSonObject m_prefabComponents;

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
        GameObject prefab = Resources.Load<GameObject>(name);
        if (prefab != null && prefab.isPlaceholder)
        {
            AddPrefabComponents(name, prefab);
        }
        return prefab;
    }

    /// <summary>
    /// The components that the code needs of a specific kind or number on a prefab's node (a
    /// placeholder adds only one plain component when asked): StreamingAssets/PrefabComponents.json,
    /// {"prefab": {"node/path": ["Type", ...]}}.
    /// </summary>
    private void AddPrefabComponents(string name, GameObject prefab)
    {
        if (m_prefabComponents == null)
        {
            m_prefabComponents = new JSonReader().ReadAsJSonObject(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "PrefabComponents.json")));
        }
        if (!m_prefabComponents.Contains(name))
        {
            return;
        }
        IJSonObject nodes = m_prefabComponents[name];
        foreach (string path in nodes.Names)
        {
            GameObject node = prefab.transform.Find(path).gameObject;
            string[] typeNames = nodes[path].ArrayItems.Select(t => t.StringValue).ToArray();
            foreach (string typeName in typeNames.Distinct())
            {
                Type type = typeof(AssetMgr).Assembly.GetType(typeName) ?? typeof(UIWidget).Assembly.GetType(typeName);
                // The prefab stays loaded, so a second load finds them there already.
                for (int n = node.GetComponents<Component>().Count(c => c.GetType() == type); n < typeNames.Count(t => t == typeName); n++)
                {
                    node.AddComponent(type);
                }
            }
        }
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
