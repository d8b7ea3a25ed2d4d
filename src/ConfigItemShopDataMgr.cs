/*
 * Builds and caches, for each play mode, the item-shop rows of that mode sorted by ascending id.
 */
using System.Collections.Generic;

public static class ConfigItemShopDataMgr
{
    private static ConfigItemShopData[] s_source;
    private static Dictionary<IKupaoMode.Types, List<ConfigItemShopData>> s_lists = new Dictionary<IKupaoMode.Types, List<ConfigItemShopData>>();

    /// <summary>
    /// 该模式的开局道具列表（按 id 排序）；同一张表每次返回同一个列表。
    /// </summary>
    public static List<ConfigItemShopData> GetFlyAwayItemsList(IKupaoMode.Types mode)
    {
        ConfigItemShopData[] all = ConfigManager.Rows<ConfigItemShopData>();
        // The cache is tied to the loaded array instance; a reload produces a new array and drops
        // every cached list.
        if (s_source != all)
        {
            s_source = all;
            s_lists.Clear();
        }
        List<ConfigItemShopData> list;
        if (!s_lists.TryGetValue(mode, out list))
        {
            // Task mode maps to table mode 1, and every other mode maps to 2.
            int modeId = mode == IKupaoMode.Types.Task ? 1 : 2;
            list = new List<ConfigItemShopData>();
            for (int i = 0; i < all.Length; i++)
                if (all[i].mode == modeId)
                    list.Add(all[i]);
            list.Sort((a, b) => a.id - b.id);
            s_lists[mode] = list;
        }
        // Callers receive the cached list itself, so any change they make to it persists until the
        // next reload.
        return list;
    }
}
