using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理: knows every live window object. Framework.Update ticks the open ones; a game-state
/// change drops those not registered here, so their next Instance starts fresh.
/// </summary>
public class WindowManager : Singleton<WindowManager>
{
    /// <summary>
    /// What the manager needs of a window (SingletonWindow implements it explicitly).
    /// </summary>
    public interface IWindow
    {
        string Name { get; }
        string Bundle { get; }
        bool IsOpened { get; }
        void Update();
        void Drop();
    }

    /// <summary>
    /// Hidden object that runs a window's coroutines (windows are not MonoBehaviours); it lives
    /// as long as the window object.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
    }

    private HashSet<string> m_registered = new HashSet<string>();
    private List<IWindow> m_windows = new List<IWindow>();

    /// <summary>
    /// Keeps that window (by class or bundle name) across game-state changes.
    /// </summary>
    public void Register(string windowName)
    {
        m_registered.Add(windowName);
    }

    public void Add(IWindow wnd)
    {
        if (!m_windows.Contains(wnd))
            m_windows.Add(wnd);
    }

    public void Remove(IWindow wnd)
    {
        m_windows.Remove(wnd);
    }

    /// <summary>
    /// The live window with that bundle, or null.
    /// </summary>
    public IWindow Find(string bundle)
    {
        return m_windows.Find(w => w.Bundle == bundle);
    }

    /// <summary>
    /// OnUpdate of every open window.
    /// </summary>
    public void Update()
    {
        // A window's update may open, close or drop windows, so the list is copied.
        IWindow[] windows = m_windows.ToArray();
        for (int i = 0; i < windows.Length; ++i)
        {
            if (m_windows.Contains(windows[i]) && windows[i].IsOpened)
            {
                windows[i].Update();
            }
        }
    }

    /// <summary>
    /// Closes and drops every window that is not registered (on a game-state change).
    /// </summary>
    public void DropUnregistered()
    {
        foreach (IWindow wnd in m_windows.ToArray())
        {
            if (!m_registered.Contains(wnd.Name) && !m_registered.Contains(wnd.Bundle))
            {
                wnd.Drop();
            }
        }
    }

    /// <summary>
    /// Closes and drops every window (at quit or a restart of the framework).
    /// </summary>
    public void DropAll()
    {
        foreach (IWindow wnd in m_windows.ToArray())
        {
            wnd.Drop();
        }
    }
}
