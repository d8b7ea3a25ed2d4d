/// <summary>
/// Applies the reply packet of one action; returns false on error.
/// </summary>
public abstract class HttpHandleBase
{
    public abstract bool Excute(HttpPacketBase packet);

    public abstract string GetAction();
}
