using System.Collections.Generic;
using UnityEngine;

public class GetRankInfoPktAck : HttpPacketBase
{
    /// <summary>
    /// Leaderboard rows, JSON field "list".
    /// </summary>
    public List<RankInfo> rankInfos = new List<RankInfo>();

    /// <summary>
    /// This player's rank, JSON field "rank"; 0 = not ranked.
    /// </summary>
    public int rank;

    public GetRankInfoPktAck()
    {
        action_ = "getRankInfo";
    }
}
