// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (no Unity runs here): coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }
        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }
        internal override bool IsAlive { get { return !destroyed && m_gameObject != null && !m_gameObject.destroyed; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool awoken, started, reportedEnabled;

        public bool enabled
        {
            get { return m_enabled; }
            set { if (m_enabled == value) return; m_enabled = value; if (m_gameObject != null) EngineLoop.RefreshComponent(this); }
        }
        internal void SetEnabledRaw(bool v) { m_enabled = v; }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (System.Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    var routine = (IEnumerator)m.Invoke(this, n == 0 ? null : new object[] { value });
                    return StartCoroutine(routine);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// Unlike Unity, where a coroutine that yields an AsyncOperation resumes once the operation is
    /// done, Coroutine.Advance gives this type no wait, so such a coroutine resumes on the next
    /// frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    /// <summary>A running coroutine: a stack of iterators (nested IEnumerators) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        int m_resumeFrame;
        float m_resumeTime;
        object m_wait;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            m_stack.Push(routine);
        }

        internal void Stop() { done = true; EngineLoop.coroutines.Remove(this); }

        internal bool Ready
        {
            get
            {
                if (EngineLoop.frameCount < m_resumeFrame || Time.time < m_resumeTime) return false;
                if (m_wait is WWW) return ((WWW)m_wait).isDone;
                if (m_wait is Coroutine) return ((Coroutine)m_wait).done;
                return true;
            }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Advance()
        {
            m_wait = null; m_resumeTime = 0f;
            while (!done)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogError(e.ToString()); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator) { m_stack.Push((IEnumerator)cur); continue; }
                m_resumeFrame = EngineLoop.frameCount + 1;
                if (cur is WaitForSeconds) m_resumeTime = Time.time + ((WaitForSeconds)cur).seconds;
                else if (cur is WWW || cur is Coroutine) m_wait = cur;
                return;
            }
        }
    }
}
