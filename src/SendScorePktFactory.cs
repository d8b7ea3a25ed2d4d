using CodeTitans.JSon;
using UnityEngine;

public class SendScorePktFactory : HttpPacketFactory
{
    public SendScorePktFactory()
    {

    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        SendScorePktAck packet = new SendScorePktAck();

        if (json.Contains("rank"))
        {
            packet.rank = json["rank"].Int32Value;
        }
        packet.rankInfos = GetRankInfoPktFactory.ReadRankInfos(json);

        return packet;
    }

    public override string GetPacketAction()
    {
        return "sendScore";
    }
}
