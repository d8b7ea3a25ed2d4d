using System.Collections.Generic;
using UnityEngine;

public class ExchangePktAck : HttpPacketBase
{
    /// <summary>
    /// 10000 ok, 10001 unknown code, 10002 code used, 10004 other refusal; -1 when the reply has no
    /// "code".
    /// </summary>
    public int code = -1;

    public string msg = string.Empty;

    /// <summary>
    /// Items granted, from "items": {"&lt;baseId&gt;":"&lt;num&gt;"}.
    /// </summary>
    public List<ItemData> items = new List<ItemData>();

    public ExchangePktAck()
    {
        action_ = "exchange";
    }
}
