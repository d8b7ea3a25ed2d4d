/*
 * Request packet for the currentTime action. It adds nothing to the base request.
 */
using UnityEngine;
using CodeTitans.JSon;

public class SyncTimePktReq : HttpPacketBase
{
    public SyncTimePktReq()
    {
        action_ = "currentTime";
    }

    public override string GetRequire()
    {
        return base.GetRequire();
    }
}
