using UnityEngine;

public class ModifyNamePktAck : HttpPacketBase
{
    /// <summary>
    /// The name the server took, JSON field "name".
    /// </summary>
    public string name = string.Empty;

    /// <summary>
    /// Why the name was refused (taken or empty), JSON field "msg".
    /// </summary>
    public string msg = string.Empty;

    public ModifyNamePktAck()
    {
        action_ = "modifyName";
    }
}
