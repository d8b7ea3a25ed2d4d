/// <summary>
/// 跑酷模式管理：持有当前模式（无尽或关卡），本局之外没有模式。
/// </summary>
public class KupaoModeMgr : Module<KupaoModeMgr>
{
	IKupaoMode m_mode;

	public bool taskMode { get { return m_mode != null && m_mode.type == IKupaoMode.Types.Task; } }
	public bool infiniteMode { get { return m_mode != null && m_mode.type == IKupaoMode.Types.Infinite; } }

	/// <summary>
	/// 当前模式转成 T（关卡模式也是 KupaoModeInfinite）；没有或类型不符时为 null。
	/// </summary>
	public new T To<T>() where T : class
	{
		return m_mode as T;
	}

	/// <summary>
	/// 结束旧模式，进入新模式。
	/// </summary>
	public void StartMode(IKupaoMode mode)
	{
		// The old mode's Exit runs before the new mode is stored, so only one mode is entered at a
		// time; mode must not be null, since Enter is called on it.
		StopMode();
		m_mode = mode;
		m_mode.Enter();
	}

	public void StopMode()
	{
		if (m_mode == null)
			return;
		m_mode.Exit();
		// Once cleared, taskMode and infiniteMode both read false and Update does nothing until
		// the next StartMode.
		m_mode = null;
	}

	public void Update()
	{
		if (m_mode != null)
			m_mode.Update();
	}
}
