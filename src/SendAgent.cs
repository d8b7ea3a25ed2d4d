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

    /// <summary>
    /// Asks for the leaderboard; the reply refreshes an open KupaoResultWindow.
    /// </summary>
    public static void GetRankInfoReq()
    {
        BusyWindow.Instance.Open();
        Framework.Dispatch.Send(new GetRankInfoPktReq());
    }

    /// <summary>
    /// Asks the server for that name; the reply sets it.
    /// </summary>
    public static void ModifyNameReq(string name)
    {
        BusyWindow.Instance.Open();
        Framework.Dispatch.Send(new ModifyNamePktReq(name));
    }
}
