// Stand-in for the Unity engine's Time and Input (no Unity runs here): simulated frame time, keys pressed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
        internal static void ResetTime()
        {
            s_timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_next = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_now = new HashSet<KeyCode>();

        /// <summary>Host: the key goes down and up during the next Step only (GetKeyDown, GetKeyUp, GetKey, anyKey).</summary>
        public static void Press(KeyCode key) { s_next.Add(key); }
        /// <summary>Host-settable pointer position in pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyUp(KeyCode key) { return s_now.Contains(key); }
        public static bool anyKey { get { return s_now.Count > 0; } }

        internal static void BeginFrame() { s_now.Clear(); s_now.UnionWith(s_next); s_next.Clear(); }
        internal static void EndFrame() { s_now.Clear(); }
        internal static void ResetInput() { s_now.Clear(); s_next.Clear(); mousePosition = Vector3.zero; }
    }
}
