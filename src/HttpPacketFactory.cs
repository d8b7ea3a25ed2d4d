using CodeTitans.JSon;

/// <summary>
/// Builds the reply packet of one action from the parsed JSON.
/// </summary>
public abstract class HttpPacketFactory
{
    public abstract HttpPacketBase Create(IJSonObject json);

    public abstract string GetPacketAction();
}
