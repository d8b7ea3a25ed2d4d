using UnityEngine;

/// <summary>
/// Sends the game's requests through Framework.Dispatch; the busy window stays open until the
/// handle (or GameDispatch on a network error) closes it.
/// </summary>
public static class SendAgent
{
    /// <summary>
    /// Sends the endless-mode best score; the reply brings the new rank and the leaderboard.
    /// </summary>
    public static void SendScoreReq(int score)
    {
        BusyWindow.Instance.Open();
        Framework.Dispatch.Send(new SendScorePktReq(score));
    }
}
