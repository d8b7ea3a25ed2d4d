// Stand-in for the DataEye analytics SDK (DCAgent, DCAccount, DCLevels...; not available here): every call is recorded in DataEyeLog.Calls and logged, nothing is sent anywhere.
using System.Collections.Generic;

/// <summary>Every DataEye call made, e.g. "DCLevels.begin(1001001)", in call order (tests read and clear it).</summary>
public static class DataEyeLog
{
    public static readonly List<string> Calls = new List<string>();

    internal static void Record(string call, params object[] args)
    {
        // Arguments are joined by commas without quoting and formatted with the invariant culture,
        // so DCItem.get("gem","shop",2,"quest") records "DCItem.get(gem,shop,2,quest)", and a
        // double 1.5 is written "1.5" in any locale.
        string line = call + "(" + string.Join(",", System.Array.ConvertAll(args, a => System.Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
        Calls.Add(line);
        UnityEngine.Debug.Log("DataEye " + line);
    }
}

public enum DCTaskType
{
    DC_Daily
}

public class DCAgent
{
    private static DCAgent instance;

    public static DCAgent getInstance()
    {
        if (instance == null)
            instance = new DCAgent();
        return instance;
    }

    public void initWithAppIdAndChannelId(string appId, string channelId) { DataEyeLog.Record("DCAgent.initWithAppIdAndChannelId", appId, channelId); }
}

public static class DCAccount
{
    public static void login(string accountId) { DataEyeLog.Record("DCAccount.login", accountId); }
}

public static class DCLevels
{
    public static void begin(string levelId) { DataEyeLog.Record("DCLevels.begin", levelId); }
    public static void complete(string levelId) { DataEyeLog.Record("DCLevels.complete", levelId); }
    public static void fail(string levelId, string failReason) { DataEyeLog.Record("DCLevels.fail", levelId, failReason); }
}

public static class DCTask
{
    public static void begin(string taskId, DCTaskType type) { DataEyeLog.Record("DCTask.begin", taskId, type); }
    public static void complete(string taskId) { DataEyeLog.Record("DCTask.complete", taskId); }
    public static void fail(string taskId, string reason) { DataEyeLog.Record("DCTask.fail", taskId, reason); }
}

public static class DCEvent
{
    public static void onEvent(string eventId) { DataEyeLog.Record("DCEvent.onEvent", eventId); }
    public static void onEvent(string eventId, string label) { DataEyeLog.Record("DCEvent.onEvent", eventId, label); }
}

public static class DCItem
{
    public static void buy(string itemId, string itemType, int itemCount, int virtualCurrency, string currencyType, string consumePoint)
    {
        DataEyeLog.Record("DCItem.buy", itemId, itemType, itemCount, virtualCurrency, currencyType, consumePoint);
    }

    public static void get(string itemId, string itemType, int itemCount, string reason) { DataEyeLog.Record("DCItem.get", itemId, itemType, itemCount, reason); }
    public static void consume(string itemId, string itemType, int itemCount, string reason) { DataEyeLog.Record("DCItem.consume", itemId, itemType, itemCount, reason); }
}

public static class DCVirtualCurrency
{
    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        DataEyeLog.Record("DCVirtualCurrency.paymentSuccess", orderId, iapId, currencyAmount, currencyType, paymentType);
    }
}

public static class DCCoin
{
    public static void setCoinNum(long total, string coinType) { DataEyeLog.Record("DCCoin.setCoinNum", total, coinType); }
    public static void gain(string reason, string coinType, long gain, long left) { DataEyeLog.Record("DCCoin.gain", reason, coinType, gain, left); }
    public static void lost(string reason, string coinType, long lost, long left) { DataEyeLog.Record("DCCoin.lost", reason, coinType, lost, left); }
}
