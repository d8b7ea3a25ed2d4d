using UnityEngine;

/// <summary>
/// The reply to SendScore: the player's new rank and the leaderboard, as GetRankInfo gives them.
/// </summary>
public class SendScorePktAck : GetRankInfoPktAck
{
    public SendScorePktAck()
    {
        action_ = "sendScore";
    }
}
