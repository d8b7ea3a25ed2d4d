/// <summary>
/// Looks up an item row by id with a linear scan of the item table; ids absent from it return null.
/// </summary>
public static class ConfigItemDataMgr
{
    /// <summary>
    /// 物品配置；不是物品的 id（如角色 id）为 null。
    /// </summary>
    public static ConfigItemData Get(int itemId)
    {
        ConfigItemData[] all = ConfigManager.Rows<ConfigItemData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == itemId)
                return all[i];
        return null;
    }
}
