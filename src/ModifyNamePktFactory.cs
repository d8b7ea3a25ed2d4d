/*
 * Builds the ack for the modifyName action from its JSON reply. It copies name and msg only when
 * the reply has them, so a missing key leaves that field at its default.
 */
using CodeTitans.JSon;
using UnityEngine;

public class ModifyNamePktFactory : HttpPacketFactory
{
    public ModifyNamePktFactory()
    {

    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        ModifyNamePktAck packet = new ModifyNamePktAck();

        if (json.Contains("name"))
        {
            packet.name = json["name"].StringValue;
        }
        if (json.Contains("msg"))
        {
            packet.msg = json["msg"].StringValue;
        }

        return packet;
    }

    public override string GetPacketAction()
    {
        return "modifyName";
    }
}
