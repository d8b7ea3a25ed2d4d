// Stand-in for the Unity engine's player loop (no Unity runs here): frames stepped by the host, messages found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_delivered = new List<Action>();
        static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();

        /// <summary>Frames stepped so far (during a Step: the number of that frame, from 1).</summary>
        public static int frameCount { get; private set; }

        /// <summary>One frame: time, Start, Update, coroutines, LateUpdate, queued deliveries, end-of-frame destroys.</summary>
        public static void Step()
        {
            // Unlike Unity's player loop, a step sends only Start, Update and LateUpdate, and
            // never FixedUpdate or any other per-frame message. Each step also runs coroutines and
            // queued work, and advances time by the fixed FrameTime.
            frameCount++;
            Time.Advance(FrameTime);
            Input.BeginFrame();

            Behaviour[] snapshot = behaviours.ToArray();
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour && !b.started && Runs(b)) { b.started = true; Send(b, "Start", null); }
            }
            foreach (Behaviour b in snapshot)
                if (b is MonoBehaviour && b.started && Runs(b)) Send(b, "Update", null);
            foreach (Behaviour b in snapshot)
                if (b is Animator && Runs(b)) ((Animator)b).FireEndEvent();

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.IsAlive) { co.Stop(); continue; }
                if (co.Ready) co.Advance();
            }

            foreach (Behaviour b in snapshot)
                if (b is MonoBehaviour && b.started && Runs(b)) Send(b, "LateUpdate", null);

            RunDeliveries();
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        static bool Runs(Behaviour b) { return !b.destroyed && b.isActiveAndEnabled; }

        /// <summary>Steps until Application.Quit() was called or maxFrames were run; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !Application.isQuit) { Step(); n++; }
            return n;
        }

        /// <summary>For tests: destroys every object at once and clears time, input, quit flag, coroutines,
        /// pending messages, the Android call log and the Resources cache.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            s_destroyQueue.Clear();
            lock (s_pending) { s_pending.Clear(); s_delivered.Clear(); }
            frameCount = 0;
            Time.ResetTime();
            Input.ResetInput();
            Application.ResetApp();
            Resources.ClearCache();
            AndroidStandIn.ResetStandIn();
            AudioListener.volume = 1f;
        }

        // ---- queued deliveries (Android answers): run on the frame after they were queued ----
        /// <summary>Runs action during the next Step (thread-safe).</summary>
        public static void Post(Action action)
        {
            lock (s_pending) s_pending.Add(new KeyValuePair<int, Action>(frameCount + 1, action));
        }

        static void RunDeliveries()
        {
            lock (s_pending)
            {
                for (int i = 0; i < s_pending.Count; i++)
                    if (s_pending[i].Key <= frameCount) { s_delivered.Add(s_pending[i].Value); s_pending.RemoveAt(i); i--; }
            }
            Action[] now;
            lock (s_pending) { now = s_delivered.ToArray(); s_delivered.Clear(); }
            foreach (Action a in now)
            {
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        // ---- activity and messages ----
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform t in go.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        /// <summary>Awake once when first active, then OnEnable/OnDisable when active-and-enabled changes.</summary>
        internal static void RefreshComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed) return;
            bool act = b.gameObject.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null);
                if (b.destroyed) return;
                act = b.gameObject.activeInHierarchy;
            }
            bool on = act && b.enabled && b.awoken;
            if (on == b.reportedEnabled) return;
            b.reportedEnabled = on;
            if (!on && !act) StopCoroutines(b);
            Send(b, on ? "OnEnable" : "OnDisable", null);
        }

        internal static void StopCoroutines(Behaviour b)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == (object)b) co.Stop();
        }

        internal static void Broadcast(string message, object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && !b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Send(b, message, args);
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { found = m; break; }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls the named method (private too) on c; false when it has none. Exceptions are logged, as Unity does.</summary>
        internal static bool Send(Component c, string name, object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] call = null;
            if (ps.Length == 1)
            {
                object arg = args != null && args.Length > 0 ? args[0] : null;
                if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                call = new[] { arg };
            }
            try { m.Invoke(c, call); }
            catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
            return true;
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        static void ProcessDestroyQueue()
        {
            var due = new List<Object>();
            for (int i = 0; i < s_destroyQueue.Count; i++)
                if (s_destroyQueue[i].Value <= Time.time) { due.Add(s_destroyQueue[i].Key); s_destroyQueue.RemoveAt(i); i--; }
            foreach (Object o in due) if (!o.destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                Transform p = go.transform.parent;
                DestroyTree(go);
                if (p != null) p.children.Remove(go.transform);
                return;
            }
            Component c = obj as Component;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (c != null)
            {
                DestroyComponent(c);
                if (c.gameObject != null) c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (b.reportedEnabled) { b.reportedEnabled = false; Send(b, "OnDisable", null); }
                StopCoroutines(b);
                if (b.awoken) Send(b, "OnDestroy", null);
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        /// <summary>Application.LoadLevel: destroys every scene root not marked DontDestroyOnLoad (at end of frame).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.asset && !go.dontDestroyOnLoad) QueueDestroy(go, 0f);
        }
    }
}
