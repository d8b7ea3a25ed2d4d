/// <summary>
/// 无尽模式一局：本局数据 KupaoData、无尽模式、主角，打开 HUD。
/// </summary>
public class GameState_Kupao : GameState
{
	/// <summary>
	/// Override point for the run's mode; this state always starts the infinite mode.
	/// </summary>
	protected virtual IKupaoMode CreateMode()
	{
		return new KupaoModeInfinite();
	}

	public override void Enter()
	{
		base.Enter();
		// Releasing before Create gives each run a fresh KupaoData even if the last one was never
		// released.
		Singleton<KupaoData>.Release();
		Singleton<KupaoData>.Create();
		Module<KupaoModeMgr>.Instance.StartMode(CreateMode());
		SingletonWindow<HUDWindow>.Instance.Open();
		SingletonWindow<HUDWindow>.Instance.Refresh();
	}

	public override void Update()
	{
		base.Update();
		Module<KupaoModeMgr>.Instance.Update();
	}

	public override void Exit()
	{
		Module<KupaoModeMgr>.Instance.StopMode();
		Singleton<KupaoData>.Release();
		// 本局登记的定时事件（HUD 的技能特效、语音）随本局结束
		Scheduler.Clear();
		base.Exit();
	}
}
