/// <summary>
/// 跑酷模式（无尽 / 关卡）的公共接口，KupaoModeMgr 持有当前模式。
/// </summary>
public interface IKupaoMode
{
	public enum Types
	{
		Task,			// 关卡
		Infinite,		// 无尽
	}

	Types type { get; }

	void Enter();
	void Exit();
	void Update();
}
