using System.Collections;
using UnityEngine;

/// <summary>
/// 单例界面: base of every window. Instance is created on first use; Open loads the prefab named
/// Bundle under the window's layer, runs OnStart once per loaded prefab and then OnActive(true);
/// Close runs OnActive(false) and hides it. OnUpdate runs each frame while open. A game-state
/// change drops the window (OnDestroy, Instance null) unless WindowManager.Register names it.
/// </summary>
public class SingletonWindow<T> : WindowManager.IWindow where T : SingletonWindow<T>, new()
{
    private static T s_instance;

    private WindowDef.LayerType m_layer;
    private bool m_opened;
    private bool m_done;

    /// <summary>
    /// Root object of the loaded prefab, null before the first Open.
    /// </summary>
    protected GameObject m_wnd;

    private WindowManager.CoroutineRunner m_runner;
    private WindowManager m_manager;

    protected SingletonWindow(WindowDef.LayerType layer)
    {
        m_layer = layer;
    }

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            // Known to the live WindowManager (also when made before it was created).
            WindowManager mgr = Singleton<WindowManager>.Instance;
            if (mgr != null && s_instance.m_manager != mgr)
            {
                s_instance.m_manager = mgr;
                mgr.Add(s_instance);
            }
            return s_instance;
        }
    }

    public bool IsOpened
    {
        get { return m_opened && m_wnd != null; }
    }

    /// <summary>
    /// The prefab is loaded and OnStart has run.
    /// </summary>
    public bool Done
    {
        get { return m_done && m_wnd != null; }
    }

    /// <summary>
    /// Name of the window prefab (and of the window in the guide).
    /// </summary>
    public virtual string Bundle
    {
        get { return typeof(T).Name; }
    }

    public GameObject Wnd
    {
        get { return m_wnd; }
    }

    public virtual void Open()
    {
        if (IsOpened)
            return;
        if (m_wnd == null)
        {
            // First open, or the root was destroyed: load the prefab again.
            m_done = false;
            GameObject prefab = Singleton<AssetMgr>.Instance.LoadPrefab(Bundle);
            m_wnd = Utils.Instantiate(prefab, Singleton<LayerDefine>.Instance.GetLayer(m_layer));
            if (m_wnd == null)
            {
                Logger.Error("SingletonWindow.Open: no prefab '{0}'", Bundle);
                return;
            }
            m_wnd.SetActive(true);
            OnStart();
            m_done = true;
        }
        m_wnd.SetActive(true);
        m_opened = true;
        OnActive(true);
    }

    public virtual void Close()
    {
        if (!m_opened)
            return;
        if (m_wnd != null)
        {
            m_wnd.SetActive(false);
        }
        m_opened = false;
        OnActive(false);
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnActive(bool active)
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public GameObject Find(string path)
    {
        return Utils.Find(m_wnd, path);
    }

    public TC Find<TC>(string path) where TC : Component
    {
        return Utils.Find<TC>(m_wnd, path);
    }

    public UIEventListener Register(string path)
    {
        return UIEventListener.Get(Find(path));
    }

    public UIEventListener Register(GameObject go)
    {
        return UIEventListener.Get(go);
    }

    /// <summary>
    /// Runs routine on the window's hidden runner object (kept across scenes, running while the
    /// window is hidden; stopped when the window is dropped).
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (m_runner == null)
        {
            GameObject go = new GameObject(typeof(T).Name + "Coroutines");
            go.hideFlags = HideFlags.HideInHierarchy;
            Object.DontDestroyOnLoad(go);
            m_runner = go.AddComponent<WindowManager.CoroutineRunner>();
        }
        return m_runner.StartCoroutine(routine);
    }

    string WindowManager.IWindow.Name
    {
        get { return typeof(T).Name; }
    }

    void WindowManager.IWindow.Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Closes the window, calls OnDestroy, destroys the root and forgets the instance.
    /// </summary>
    void WindowManager.IWindow.Drop()
    {
        if (IsOpened)
        {
            m_wnd.SetActive(false);
            OnActive(false);
        }
        m_opened = false;
        OnDestroy();
        if (m_wnd != null)
        {
            Object.Destroy(m_wnd);
        }
        m_wnd = null;
        m_done = false;
        if (m_runner != null)
        {
            m_runner.StopAllCoroutines();
            Object.Destroy(m_runner.gameObject);
            m_runner = null;
        }
        if (m_manager != null)
        {
            m_manager.Remove(this);
            m_manager = null;
        }
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
