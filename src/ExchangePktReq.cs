using System;
using UnityEngine;

public class ExchangePktReq : HttpPacketBase
{
    public string code;
    public string imei;

    public ExchangePktReq(string code, string imei)
    {
        action_ = "exchange";
        this.code = code;
        this.imei = imei;
    }

    public override string GetRequire()
    {
        string appId = GameDef.DataEyeAppId;
        return base.GetRequire()
            + "&code=" + Uri.EscapeDataString(code)
            + "&appId=" + Uri.EscapeDataString(appId)
            + "&imei=" + Uri.EscapeDataString(imei)
            + "&sign=" + ExchangeWindow.MD5(code, appId, imei);
    }
}
