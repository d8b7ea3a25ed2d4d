
/// <summary>
/// 主界面状态: the city screen (MainWindow with the character carousel). Coming back from a
/// result window it reopens where the player asked to go: the level map or the endless shop.
/// </summary>
public class GameState_Main : GameState
{
    public override void Enter()
    {
        base.Enter();
        SingletonWindow<MainWindow>.Instance.Open();
        SingletonWindow<MainFrameTopWindow>.Instance.Open();
        SingletonWindow<SwitchWindow>.Instance.Open();

        // The map reads ReturnToMap while it opens (no gift-bag popup then), so it is cleared after.
        if (LevelResultWindow.ReturnToMap)
        {
            SingletonWindow<MapWindow>.Instance.Open();
            LevelResultWindow.ReturnToMap = false;
        }
        else if (KupaoResultWindow.ReturnToMain)
        {
            SingletonWindow<KupaoShopWindow>.Instance.Open();
            KupaoResultWindow.ReturnToMain = false;
        }
    }
}
