/*
 * Applies a leaderboard reply. On success it replaces the cached rank list, stores the player's
 * rank in globalData.lastRank, and redraws the result window's ranking if that window is open. An
 * error reply changes nothing and returns false.
 */
using UnityEngine;

public class GetRankInfoHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        GetRankInfoPktAck ack = packet as GetRankInfoPktAck;
        if (ack.error_code != 0)
        {
            return false;
        }

        GameData.SetRankDatas(ack.rankInfos);
        GameData.globalData.lastRank = ack.rank;

        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<KupaoResultWindow>.Instance.RefreshRankInfo();
        }

        return true;
    }

    public override string GetAction()
    {
        return "getRankInfo";
    }
}
