/*
 * Turns leaderboard JSON into a GetRankInfoPktAck. The player's own rank is read only when
 * present, and each row of "list" is copied field by field into a RankInfo. Subclasses override
 * NewPacket to reuse this parsing for another reply type.
 */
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
        GetRankInfoPktAck packet = NewPacket();

        if (json.Contains("rank"))
        {
            packet.rank = json["rank"].Int32Value;
        }
        packet.rankInfos = ReadRankInfos(json);

        return packet;
    }

    /// <summary>
    /// The reply packet to fill; the SendScore reply carries the same fields.
    /// </summary>
    protected virtual GetRankInfoPktAck NewPacket()
    {
        return new GetRankInfoPktAck();
    }

    /// <summary>
    /// Reads the leaderboard rows of "list".
    /// </summary>
    private static List<RankInfo> ReadRankInfos(IJSonObject json)
    {
        List<RankInfo> list = new List<RankInfo>();
        // A reply without "list" yields an empty list, never null.
        if (!json.Contains("list"))
        {
            return list;
        }
        foreach (IJSonObject item in json["list"].ArrayItems)
        {
            RankInfo info = new RankInfo();
            // Unlike the top-level keys, row fields are read without Contains checks, so each row
            // is expected to carry name, device_id, score, image_id and rank.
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
