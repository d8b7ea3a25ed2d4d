using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// 工具函数
/// </summary>
public static class Utils
{
    public delegate void VoidHandle();

    [Flags]
    public enum FormatTimeFlags
    {
        Hour = 1,
        Minute = 2,
        Second = 4,
        All = Hour | Minute | Second,
    }

    private static System.Random s_random = new System.Random();

    /// <summary>
    /// The child of root at the slash path (inactive ones too), null if absent.
    /// </summary>
    public static GameObject Find(GameObject root, string path)
    {
        if (root == null)
            return null;
        Transform tr = root.transform.Find(path);
        return tr != null ? tr.gameObject : null;
    }

    public static T Find<T>(GameObject root, string path) where T : Component
    {
        GameObject go = Find(root, path);
        return go != null ? go.GetComponent<T>() : null;
    }

    /// <summary>
    /// Clones prefab under parent, keeping the prefab's name (CachePools and the windows look
    /// clones up by it) and its local position, rotation and scale.
    /// </summary>
    public static GameObject Instantiate(GameObject prefab, Transform parent)
    {
        if (prefab == null)
            return null;
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
            go.transform.localScale = prefab.transform.localScale;
        }
        return go;
    }

    /// <summary>
    /// true: shows fx and restarts its particle systems; false: stops them and hides fx.
    /// </summary>
    public static void PlayEffect(GameObject fx, bool play)
    {
        if (fx == null)
            return;
        if (play)
        {
            fx.SetActive(true);
            foreach (ParticleSystem ps in fx.GetComponentsInChildren<ParticleSystem>())
            {
                ps.Stop();
                ps.Play();
            }
        }
        else
        {
            foreach (ParticleSystem ps in fx.GetComponentsInChildren<ParticleSystem>())
            {
                ps.Stop();
            }
            fx.SetActive(false);
        }
    }

    public static float Rnd(float min, float max)
    {
        return min + (float)s_random.NextDouble() * (max - min);
    }

    public static void SafeDestroy(ref GameObject go)
    {
        if (go != null)
        {
            UnityEngine.Object.Destroy(go);
        }
        go = null;
    }

    /// <summary>
    /// Moves the panels under root to start at depth, keeping their order.
    /// </summary>
    public static void SetNGUIPanelDepth(GameObject root, int depth)
    {
        if (root == null)
            return;
        UIPanel[] panels = root.GetComponentsInChildren<UIPanel>();
        if (panels.Length == 0)
            return;
        int min = int.MaxValue;
        foreach (UIPanel p in panels)
            min = Math.Min(min, p.depth);
        foreach (UIPanel p in panels)
            p.depth = depth + (p.depth - min);
    }

    /// <summary>
    /// Loads the texture by name into tex; pixelPerfect also sizes the widget to it.
    /// </summary>
    public static void SetUITexture(UITexture tex, string textureName, bool pixelPerfect)
    {
        if (tex == null || string.IsNullOrEmpty(textureName))
            return;
        Texture texture = Singleton<AssetMgr>.Instance.LoadTexture(textureName);
        tex.mainTexture = texture;
        if (pixelPerfect)
        {
            tex.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Device unix time in seconds (not corrected by the server).
    /// </summary>
    public static int UnixNowTicksInSecond()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static bool IsNullOrWhiteSpace(string s)
    {
        return string.IsNullOrWhiteSpace(s);
    }

    /// <summary>
    /// "hh:mm:ss", with the parts named by flags.
    /// </summary>
    public static string FormatTime(int seconds, FormatTimeFlags flags)
    {
        StringBuilder sb = new StringBuilder();
        if ((flags & FormatTimeFlags.Hour) != 0)
            sb.AppendFormat("{0:00}", seconds / 3600);
        if ((flags & FormatTimeFlags.Minute) != 0)
            sb.Append(sb.Length > 0 ? ":" : "").AppendFormat("{0:00}", (flags & FormatTimeFlags.Hour) != 0 ? seconds / 60 % 60 : seconds / 60);
        if ((flags & FormatTimeFlags.Second) != 0)
            sb.Append(sb.Length > 0 ? ":" : "").AppendFormat("{0:00}", (flags & (FormatTimeFlags.Hour | FormatTimeFlags.Minute)) != 0 ? seconds % 60 : seconds);
        return sb.ToString();
    }

    /// <summary>
    /// URL prefix of the streaming assets that WWW accepts (a file URL on this machine; on an
    /// Android phone it would be "jar:file://" + dataPath + "!/assets").
    /// </summary>
    public static string StreamingAssetsPath
    {
        get { return "file://" + Application.streamingAssetsPath; }
    }

    /// <summary>
    /// Gives go back to CachePools after seconds, then calls onFree.
    /// </summary>
    public static void BindAutoFreePools(GameObject go, float seconds, Action onFree)
    {
        // A coroutine of GameMgr rather than a Scheduler event, which the end of the run clears.
        GameMgr.Instance.StartCoroutine(AutoFreePools(go, seconds, onFree));
    }

    private static IEnumerator AutoFreePools(GameObject go, float seconds, Action onFree)
    {
        yield return new WaitForSeconds(seconds);
        if (Singleton<CachePools>.Instance != null)
        {
            Singleton<CachePools>.Instance.Free(go);
        }
        if (onFree != null)
        {
            onFree();
        }
    }

    /// <summary>
    /// Floating number over a world position (no HUD text prefab here: logged).
    /// </summary>
    public static void CreateHUDTextNGUI(Vector3 worldPos, int value, Color color, float delay)
    {
        Logger.Debug("HUDText {0} at ({1}, {2}, {3})", value, worldPos.x, worldPos.y, worldPos.z);
    }
}
