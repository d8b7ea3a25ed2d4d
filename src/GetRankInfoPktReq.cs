using System;
using UnityEngine;

public class GetRankInfoPktReq : HttpPacketBase
{
    public GetRankInfoPktReq()
    {
        action_ = "getRankInfo";
    }

    public override string GetRequire()
    {
        // The server finds this player's own rank by the device id.
        return base.GetRequire() + "&device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier);
    }
}
