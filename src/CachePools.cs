/*
 * Pools GameObjects by prefab name. Alloc takes an idle instance and creates a batch when none is
 * left; Free hides the object and returns it under its own name, so Alloc and Free pair by name.
 * Idle instances survive scene loads and are hidden from the hierarchy. Clear destroys idle
 * instances and forgets every pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class CachePools : Singleton<CachePools>
{
    class Parms
    {
        /// <summary>
        /// Size of the next batch; it grows 1, 2, 4, 8, 16 and then stays at 16.
        /// </summary>
        public float cacheNum = 1;
        public List<GameObject> cacheObjects = new List<GameObject>();
    }
    Dictionary<string, Parms> m_pools = new Dictionary<string, Parms>();

	/// <summary>
	/// Only idle objects are destroyed; allocated ones are not in the lists and are left alone.
	/// </summary>
	public void Clear()
	{
		foreach (var pool in m_pools)
		{
			List<GameObject> objects = pool.Value.cacheObjects;
			for (int j = 0; j < objects.Count; ++j)
			{
				if (objects[j] != null)
				{
					GameObject.Destroy(objects[j]);
				}
			}
		}
		m_pools.Clear();
	}

    GameObject Instantiate(GameObject prefab)
    {
        GameObject go = Utils.Instantiate(prefab, null);
        GameObject.DontDestroyOnLoad(go);
        return go;
    }

	/// <summary>
	/// Creates the pool on first use and refills it only when it is empty, then doubles the batch
	/// below 16, so successive refills make 1, 2, 4, 8, 16, 16 objects.
	/// </summary>
	Parms CacheObjects(GameObject prefab)
    {
        Parms parms = null;

        if(!m_pools.TryGetValue(prefab.name, out parms))
        {
            parms = new Parms();
            m_pools.Add(prefab.name, parms);
        }
        if(parms.cacheObjects.Count <= 0)
        {
            for(int i = 0; i < parms.cacheNum; ++i)
            {
                GameObject go = Instantiate(prefab);
                go.hideFlags = HideFlags.HideInHierarchy;
                go.SetActive(false);
                parms.cacheObjects.Add(go);
            }

            if (parms.cacheNum < 16)
                parms.cacheNum *= 2;

            Logger.Debug("CacheObjects by '{0}', count is {1}, next cache num = {2}", prefab.name, parms.cacheObjects.Count, parms.cacheNum);
        }
        return parms;
    }

	/// <summary>
	/// Takes the last cached object, so the most recently freed one is reused first, then parents,
	/// unhides and activates it.
	/// </summary>
	public GameObject Alloc(GameObject prefab, Transform parent)
    {
        Parms parms = CacheObjects(prefab);

        GameObject go = parms.cacheObjects[parms.cacheObjects.Count - 1];
        parms.cacheObjects.RemoveAt(parms.cacheObjects.Count - 1);

        go.transform.parent = parent;
        go.hideFlags = HideFlags.None;
        go.SetActive(true);

        return go;
    }

	public T Alloc<T>(GameObject prefab, Transform parent) where T : Component
	{
		return Alloc(prefab, parent).GetComponent<T>();
	}

	/// <summary>
	/// An object whose name has no pool is destroyed instead, e.g. one whose pool was dropped by
	/// Clear.
	/// </summary>
	public void Free(GameObject go)
    {
        if (go == null)
            return;

		Parms parms;
		if(!m_pools.TryGetValue(go.name, out parms))
		{
			GameObject.Destroy(go);
			return;
		}

        // Detaching before deactivating keeps the pooled object from being destroyed with its
        // former parent; detached, it is a root of that parent's scene again, so it is marked to
        // survive scene loads once more.
        go.transform.parent = null;
        GameObject.DontDestroyOnLoad(go);
        go.hideFlags = HideFlags.HideInHierarchy;
        go.SetActive(false);

		parms.cacheObjects.Add(go);
    }

	public void Free<T>(T obj) where T : Component
	{
		Free(obj.gameObject);
	}
}
