/// <summary>
/// 关卡一局：同无尽模式，模式为 MapWindow.curDungeonId 的关卡。
/// </summary>
public class GameState_Task : GameState_Kupao
{
	protected override IKupaoMode CreateMode()
	{
		return new KupaoModeTask();
	}
}
