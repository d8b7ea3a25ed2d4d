
/// <summary>
/// 模块基类: a game module (KupaoModeMgr, MainManager). Same life as Singleton: null until
/// Create(), dropped by Release().
/// </summary>
public class Module<T> where T : class, new()
{
    private static T s_instance;

    public static T Instance
    {
        get { return s_instance; }
    }

    public static T Create()
    {
        if (s_instance == null)
        {
            s_instance = new T();
        }
        return s_instance;
    }

    public static void Release()
    {
        s_instance = null;
    }

    /// <summary>
    /// This module seen as U; modules that hold a current part (KupaoModeMgr) give that instead.
    /// </summary>
    public U To<U>() where U : class
    {
        return this as U;
    }
}
