using System.Collections.Generic;
using CodeTitans.JSon;
using UnityEngine;

public class GetRankInfoPktFactory : HttpPacketFactory
{
    public GetRankInfoPktFactory()
    {

    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        GetRankInfoPktAck packet = new GetRankInfoPktAck();

        if (json.Contains("rank"))
        {
            packet.rank = json["rank"].Int32Value;
        }
        packet.rankInfos = ReadRankInfos(json);

        return packet;
    }

    /// <summary>
    /// Reads the leaderboard rows of "list"; the SendScore reply carries them the same way.
    /// </summary>
    public static List<RankInfo> ReadRankInfos(IJSonObject json)
    {
        List<RankInfo> list = new List<RankInfo>();
        if (!json.Contains("list"))
        {
            return list;
        }
        foreach (IJSonObject item in json["list"].ArrayItems)
        {
            RankInfo info = new RankInfo();
            info.name = item["name"].StringValue;
            info.device_id = item["device_id"].StringValue;
            info.score = item["score"].Int32Value;
            info.image_id = item["image_id"].Int32Value;
            info.rank = item["rank"].Int32Value;
            list.Add(info);
        }
        return list;
    }

    public override string GetPacketAction()
    {
        return "getRankInfo";
    }
}
