/// <summary>
/// Looks up purchase rows by id or by in-game shop item, and holds the purchase in progress in a
/// static property shared across the purchase flow.
/// </summary>
public static class ConfigPurchaseDataMgr
{
    /// <summary>
    /// 商店页签。
    /// </summary>
    public enum PurchaseType
    {
        Tili,
        Gold,
        Diamond,
    }

    /// <summary>
    /// 正在进行的购买（调用 PluginRequest.Purchase 之前设置）。
    /// </summary>
    public static ConfigPurchaseData CurPurchaseData { get; set; }

    public static ConfigPurchaseData Get(int purchaseId)
    {
        ConfigPurchaseData[] all = ConfigManager.Rows<ConfigPurchaseData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == purchaseId)
                return all[i];
        return null;
    }

    /// <summary>
    /// 关卡内商店里该物品的计费点（首个赠品为该物品）。
    /// </summary>
    public static ConfigPurchaseData GetInGameShopItemData(int itemId)
    {
        ConfigPurchaseData[] all = ConfigManager.Rows<ConfigPurchaseData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].shop_type == 4 && all[i].GetFirstItemId() == itemId)
                return all[i];
        return null;
    }
}
