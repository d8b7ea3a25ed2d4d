/*
 * Reply packet for currentTime, carrying the server timestamp.
 */
using CodeTitans.JSon;
using UnityEngine;

public class SyncTimePktAck : HttpPacketBase
{
    public int timestamp;
    public SyncTimePktAck()
    {
        action_ = "currentTime";
    }
}
