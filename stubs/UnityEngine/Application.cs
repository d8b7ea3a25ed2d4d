// Stand-in for the Unity engine's Application, Screen, SystemInfo, Debug, LayerMask and Resources (no Unity runs here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>True once Quit() was called (EngineLoop.Run stops).</summary>
        public static bool isQuit { get; private set; }
        public static string loadedLevelName { get; private set; } = "";

        /// <summary>Sends OnApplicationQuit to the active behaviours and stops EngineLoop.Run.</summary>
        public static void Quit()
        {
            if (isQuit) return;
            isQuit = true;
            Debug.Log("Application.Quit");
            EngineLoop.Broadcast("OnApplicationQuit", null);
        }

        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();

        /// <summary>The host's part of the build's scenes: build creates what the scene of that name holds.</summary>
        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        /// <summary>No scene file is read: destroys every object not marked DontDestroyOnLoad (end of frame),
        /// then builds the scene registered under that name on the next frame.</summary>
        public static void LoadLevel(string name)
        {
            Debug.Log("Application.LoadLevel " + name);
            loadedLevelName = name;
            EngineLoop.UnloadScene();
            Action build;
            if (s_scenes.TryGetValue(name, out build)) EngineLoop.Post(build);
        }

        internal static void ResetApp() { isQuit = false; loadedLevelName = ""; }
    }

    public enum ScreenOrientation { Portrait = 1 }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public static class SystemInfo
    {
        static string s_id;
        /// <summary>Stable per machine and user (SHA-1 hex of both), the same every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id == null)
                {
                    byte[] h = System.Security.Cryptography.SHA1.HashData(
                        System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_id = Convert.ToHexString(h).ToLowerInvariant();
                }
                return s_id;
            }
        }
    }

    public static class Debug
    {
        /// <summary>Every message logged ("[log] ...", "[warn] ...", "[error] ..."), for tests to read or clear.</summary>
        public static readonly List<string> Logs = new List<string>();

        static void Write(string prefix, object message)
        {
            string line = prefix + " " + (message == null ? "Null" : message.ToString());
            lock (Logs) Logs.Add(line);
            Console.Out.WriteLine(line);
        }
        public static void Log(object message) { Write("[log]", message); }
        public static void LogWarning(object message) { Write("[warn]", message); }
        public static void LogError(object message) { Write("[error]", message); }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, and the game's own layers (src/Global.cs LayerDef) as user layers from 8.
        static readonly string[] s_names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Skybox", "Model", "UI_Inner", "Model_Mid", "OverlayUI", "Floor"
        };
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>No assets exist: a blank placeholder prefab GameObject named after the last path segment
        /// (not in the scene; see GameObject.isPlaceholder), holding the nodes that the game's layout data
        /// gives for it (see Layout). The same path gives the same asset.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            string key = type.FullName + ":" + path;
            Object o;
            if (s_cache.TryGetValue(key, out o) && !o.destroyed) return o;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || type == typeof(Object))
                o = Layout(new GameObject(name) { asset = true, isPlaceholder = true }, path);
            else if (type == typeof(Texture) || type == typeof(Texture2D))
                o = new Texture2D(1, 1);
            else if (type == typeof(AudioClip))
                o = new AudioClip();
            else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type))
                o = (Object)Activator.CreateInstance(type, true);
            else
                return null;
            o.name = name;
            s_cache[key] = o;
            return o;
        }
        /// <summary>Builds the prefab's nodes given in StreamingAssets/PrefabComponents.json,
        /// {"prefab": {"node/path": ["Component type", ...]}}, in order, with their components. Nodes given
        /// with their parent are real, as in the real prefab (Find of a child or GetComponent of a component
        /// not given gives null); a node given alone stays a placeholder holding those components.</summary>
        static GameObject Layout(GameObject prefab, string path)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "PrefabComponents.json"))))
            {
                JsonElement nodes;
                if (!doc.RootElement.TryGetProperty(path, out nodes)) return prefab;
                foreach (JsonProperty node in nodes.EnumerateObject())
                {
                    GameObject go = prefab.transform.Find(node.Name).gameObject;
                    foreach (JsonElement typeName in node.Value.EnumerateArray())
                        go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.GetString())).First(t => t != null));
                }
                foreach (JsonProperty node in nodes.EnumerateObject())
                {
                    int slash = node.Name.LastIndexOf('/');
                    if (slash > 0 && nodes.TryGetProperty(node.Name.Substring(0, slash), out _))
                    {
                        Transform t = prefab.transform.Find(node.Name);
                        t.gameObject.isPlaceholder = t.parent.gameObject.isPlaceholder = false;
                    }
                }
            }
            return prefab;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        internal static void ClearCache() { s_cache.Clear(); }
    }
}
