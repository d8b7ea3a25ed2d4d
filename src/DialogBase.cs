using UnityEngine;

/// <summary>
/// 对话框基类: a part of a window (the HUD's dialogs) shown and hidden on its own root object.
/// </summary>
public class DialogBase
{
    protected GameObject m_root;
    private bool m_opened;

    public DialogBase(GameObject root)
    {
        m_root = root;
    }

    public bool opened
    {
        get { return m_opened; }
    }

    public virtual void Open()
    {
        if (m_root != null)
        {
            m_root.SetActive(true);
        }
        m_opened = true;
    }

    public virtual void Close()
    {
        if (m_root != null)
        {
            m_root.SetActive(false);
        }
        m_opened = false;
    }

    protected virtual void Refresh()
    {
    }

    public GameObject Find(string path)
    {
        return Utils.Find(m_root, path);
    }

    public T Find<T>(string path) where T : Component
    {
        return Utils.Find<T>(m_root, path);
    }

    public UIEventListener Register(string path)
    {
        return UIEventListener.Get(Find(path));
    }
}
