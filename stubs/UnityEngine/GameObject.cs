// Stand-in for the Unity engine's GameObject (no Unity runs here): components, activity, messages, placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool m_active = true;
        internal bool asset;                 // a Resources placeholder prefab (root): not in the scene
        internal bool dontDestroyOnLoad;

        /// <summary>Blank placeholder (from Resources, a clone of one, or a child made by Find on one):
        /// Transform.Find creates missing children and GetComponent adds missing components.</summary>
        internal bool isPlaceholder { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            AttachRaw(new Transform());
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        internal bool ActiveChain { get { return m_active && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }
        internal bool IsAsset { get { return transform.root.gameObject.asset; } }
        public bool activeInHierarchy { get { return !destroyed && ActiveChain && !IsAsset; } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            EngineLoop.RefreshTree(this);
        }
        internal void SetActiveRaw(bool value) { m_active = value; }

        // ---- components ----
        internal void AttachRaw(Component c)
        {
            c.m_gameObject = this;
            components.Add(c);
            if (c is Behaviour) EngineLoop.behaviours.Add((Behaviour)c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachRaw(c);
            EngineLoop.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // Unlike Unity, where GetComponent never adds anything, a placeholder that lacks a
            // concrete component type gets a new one through AddComponent, which also sends Awake
            // and OnEnable to it right away when the object is active.
            if (isPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
                return AddComponent(type);
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || ActiveChain) Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (Component c in go.components)
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            foreach (Transform child in go.transform.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, list, includeInactive);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && EngineLoop.Send(c, methodName, value == null ? null : new object[] { value }))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- scene lookup ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in EngineLoop.objects.ToArray())
                {
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = parts.Length > 1 ? go.transform.FindRaw(parts[1]) : go.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.objects.ToArray())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
