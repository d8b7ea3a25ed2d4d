using System.Collections.Generic;
using UnityEngine;

public class SendScorePktAck : HttpPacketBase
{
    /// <summary>
    /// The leaderboard after the score was taken, JSON field "list".
    /// </summary>
    public List<RankInfo> rankInfos = new List<RankInfo>();

    /// <summary>
    /// This player's new rank, JSON field "rank"; 0 = not ranked.
    /// </summary>
    public int rank;

    public SendScorePktAck()
    {
        action_ = "sendScore";
    }
}
