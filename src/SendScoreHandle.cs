using UnityEngine;

/// <summary>
/// Stores the rank and leaderboard of the SendScore reply as GetRankInfoHandle does; on a new best
/// the result window waits for this reply to draw its rank panel.
/// </summary>
public class SendScoreHandle : GetRankInfoHandle
{
    public override string GetAction()
    {
        return "sendScore";
    }
}
