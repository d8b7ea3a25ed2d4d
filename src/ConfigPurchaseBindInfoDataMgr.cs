/// <summary>
/// Scans the bind rows for the given currency item and picks the one with the smallest num that is
/// still at least the shortfall.
/// </summary>
public static class ConfigPurchaseBindInfoDataMgr
{
    /// <summary>
    /// 能补足差额的最小绑定计费点，没有则为 0。
    /// </summary>
    public static int GetPurchaseId(int currencyItemId, int shortfall)
    {
        ConfigPurchaseBindInfoData best = null;
        foreach (ConfigPurchaseBindInfoData row in ConfigManager.Rows<ConfigPurchaseBindInfoData>())
        {
            if (row.item_id != currencyItemId || row.num < shortfall)
                continue;
            // On equal num the earlier row is kept, because the comparison is strict.
            if (best == null || row.num < best.num)
                best = row;
        }
        return best != null ? best.purchase_id : 0;
    }
}
