/*
 * Reuses the rank-info reply parsing for the sendScore action. It only swaps in a SendScorePktAck
 * through NewPacket.
 */
using CodeTitans.JSon;
using UnityEngine;

public class SendScorePktFactory : GetRankInfoPktFactory
{
    public SendScorePktFactory()
    {

    }

    protected override GetRankInfoPktAck NewPacket()
    {
        return new SendScorePktAck();
    }

    public override string GetPacketAction()
    {
        return "sendScore";
    }
}
