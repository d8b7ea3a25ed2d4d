using UnityEngine;

public class SendScoreHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        SendScorePktAck ack = packet as SendScorePktAck;
        if (ack.error_code != 0)
        {
            return false;
        }

        GameData.SetRankDatas(ack.rankInfos);
        GameData.globalData.lastRank = ack.rank;

        // On a new best the result window waits for this reply to draw its rank panel.
        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<KupaoResultWindow>.Instance.RefreshRankInfo();
        }

        return true;
    }

    public override string GetAction()
    {
        return "sendScore";
    }
}
