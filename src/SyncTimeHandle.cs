/*
 * Handles the currentTime reply by closing the busy window. Only when error_code is 0 does it set
 * the game clock from the timestamp and open SignGiftWindow.
 */
using UnityEngine;

public class SyncTimeHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        SyncTimePktAck ack = packet as SyncTimePktAck;
        if (ack.error_code != 0)
        {
            return false;
        }

		Singleton<Clock>.Instance.SetGameTime (ack.timestamp);

        SingletonWindow<SignGiftWindow>.Instance.Open();

        return true;
    }

    public override string GetAction()
    {
        return "currentTime";
    }
}
