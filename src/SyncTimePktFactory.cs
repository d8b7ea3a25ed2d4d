/*
 * Builds a SyncTimePktAck from a currentTime reply, reading its "time" field as a 32-bit integer.
 */
using CodeTitans.JSon;
using UnityEngine;

public class SyncTimePktFactory : HttpPacketFactory
{
    public SyncTimePktFactory()
    {

    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        SyncTimePktAck packet = new SyncTimePktAck();

        packet.timestamp = json["time"].Int32Value;

        return packet;
    }

    public override string GetPacketAction()
    {
        return "currentTime";
    }
}
