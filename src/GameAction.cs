using System;

/// <summary>
/// 全局事件: windows subscribe, the data code fires them (callers check for null).
/// </summary>
public static class GameAction
{
    // (itemId, newNum)
    public static Action<int, int> itemChangeAction;
    // (playerId, level)
    public static Action<int, int> playerChangeAction;
    // (playerId)
    public static Action<int> switchPlayerAction;
    public static Action taskChangeAction;
    public static Action scoringMultipleChangeAction;
    // (tili, tiliInfinite)
    public static Action<int, int> tiliChangeAction;
    public static Action giftBagChangeAction;
    public static Action taskComputeAction;
}
