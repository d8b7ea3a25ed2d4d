using System;
using UnityEngine;

public class SendScorePktReq : HttpPacketBase
{
    public int score;

    public SendScorePktReq(int score)
    {
        action_ = "sendScore";
        this.score = score;
    }

    public override string GetRequire()
    {
        // The row shows the name and the avatar of the current character: icon_tx_1000<image_id>
        // is the icon of player 1000<image_id>.
        return base.GetRequire()
            + "&device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier)
            + "&name=" + Uri.EscapeDataString(GameData.globalData.name)
            + "&score=" + score
            + "&image_id=" + (GameData.globalData.curPlayerId % 10000);
    }
}
