/*
 * Request for the modifyName action. It appends the device id and the new name, each URL-escaped,
 * to the base query string.
 */
using System;
using UnityEngine;

public class ModifyNamePktReq : HttpPacketBase
{
    public string name;

    public ModifyNamePktReq(string name)
    {
        action_ = "modifyName";
        this.name = name;
    }

    public override string GetRequire()
    {
        return base.GetRequire()
            + "&device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier)
            + "&name=" + Uri.EscapeDataString(name);
    }
}
