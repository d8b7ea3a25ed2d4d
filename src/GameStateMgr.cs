using System;

/// <summary>
/// 游戏状态管理: switches between the GameState classes by their class name.
/// </summary>
public class GameStateMgr : Singleton<GameStateMgr>
{
    private GameState m_current;

    public GameState Current
    {
        get { return m_current; }
    }

    /// <summary>
    /// Leaves the current state, drops the windows not registered with WindowManager, and enters
    /// the state class named name.
    /// </summary>
    public void ChangeState(string name)
    {
        Type type = typeof(GameState).Assembly.GetType(name);
        if (type == null || !typeof(GameState).IsAssignableFrom(type) || type.IsAbstract)
        {
            Logger.Error("GameStateMgr.ChangeState: no game state '{0}'", name);
            return;
        }
        Logger.Debug("GameStateMgr.ChangeState {0} -> {1}", m_current != null ? m_current.GetType().Name : "none", name);

        GameState next = (GameState)Activator.CreateInstance(type);
        if (m_current != null)
        {
            m_current.Exit();
        }
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.DropUnregistered();
        }
        m_current = next;
        m_current.Enter();
    }

    public void Update()
    {
        if (m_current != null)
        {
            m_current.Update();
        }
    }
}
