
/// <summary>
/// 模块基类: a game module (KupaoModeMgr, MainManager). Same life as Singleton: null until
/// Create(), dropped by Release().
/// </summary>
public class Module<T> : Singleton<T> where T : class, new()
{
}
