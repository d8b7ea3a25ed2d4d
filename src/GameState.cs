
/// <summary>
/// 游戏状态: one screen flow of the game (main menu, endless run, level run), entered and left by
/// GameStateMgr and ticked every frame while current.
/// </summary>
public abstract class GameState
{
    public virtual void Enter()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Update()
    {
    }
}
