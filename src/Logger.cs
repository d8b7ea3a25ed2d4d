
/// <summary>
/// 日志: formats its arguments (when there are any) and writes through Unity's Debug.
/// </summary>
public static class Logger
{
    public static void Debug(string fmt, params object[] args)
    {
        UnityEngine.Debug.Log(Format(fmt, args));
    }

    public static void Warning(string fmt, params object[] args)
    {
        UnityEngine.Debug.LogWarning(Format(fmt, args));
    }

    public static void Error(string fmt, params object[] args)
    {
        UnityEngine.Debug.LogError(Format(fmt, args));
    }

    // A message without arguments is written as it is, so braces in it do no harm.
    private static string Format(string fmt, object[] args)
    {
        if (args == null || args.Length == 0)
            return fmt;
        return string.Format(fmt, args);
    }
}
