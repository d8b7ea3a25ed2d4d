/*
 * Handles the "exchange" HTTP reply. It closes the busy indicator and shows the configured tips
 * box when the request failed or the code is -1. On code 10000 it adds every returned item to the
 * save and opens the reward window. Codes 10001, 10002 and 10004 show the server's own message,
 * and any other code returns false without showing anything.
 */
using UnityEngine;

/// <summary>
/// Same outcome as PluginResponse.ExchangeResult, for a code sent over HTTP.
/// </summary>
public class ExchangeHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        ExchangePktAck ack = packet as ExchangePktAck;
        ConfigTipsData tips = ConfigTipsDataMgr.Get(10002);
        // error_code is checked before code, so a failed request shows the tips box even if code
        // happens to hold a success value.
        if (ack.error_code != 0 || ack.code == -1)
        {
            MessageBox.Open(tips.caption, tips.content, MessageBox.Mode.Ok);
            return false;
        }

        if (ack.code == 10000)
        {
            for (int i = 0; i < ack.items.Count; i++)
            {
                GameData.AddItem(ack.items[i].id, ack.items[i].num);
            }
            // A successful exchange with an empty item list still returns true but opens no reward
            // window.
            if (ack.items.Count > 0)
            {
                SingletonWindow<RewardWindow>.Instance.OpenByType(1, ack.items, ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value);
            }
            return true;
        }

        if (ack.code == 10001 || ack.code == 10002 || ack.code == 10004)
        {
            MessageBox.Open(tips.caption, ack.msg, MessageBox.Mode.Ok);
        }
        return false;
    }

    public override string GetAction()
    {
        return "exchange";
    }
}
