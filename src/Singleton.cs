
/// <summary>
/// 单例基类: a plain object that Framework creates. Instance stays null until Create() is called,
/// and Release() drops it.
/// </summary>
public class Singleton<T> where T : class, new()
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
}
