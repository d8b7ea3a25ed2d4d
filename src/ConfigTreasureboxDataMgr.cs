/*
 * Builds a shuffled prize list for a star count or score and keeps a copy of it as a draw pool.
 * GetFinalBoxList must run first; callers then read GetDataByIndex and call RemoveData to take a
 * prize out. Both lists are static and are replaced on each GetFinalBoxList call.
 */
using System.Collections.Generic;

public static class ConfigTreasureboxDataMgr
{
    private static List<ConfigTreasureboxData> s_finalList = new List<ConfigTreasureboxData>();
    private static List<ConfigTreasureboxData> s_pool = new List<ConfigTreasureboxData>();

    /// <summary>
    /// key（星数或分数）所在范围的奖品，打乱顺序；同时作为 GetDataByIndex 抽取的奖池。
    /// 超出所有范围时取最接近的范围。
    /// </summary>
    public static List<ConfigTreasureboxData> GetFinalBoxList(int key)
    {
        ConfigTreasureboxData[] all = ConfigManager.Rows<ConfigTreasureboxData>();
        List<ConfigTreasureboxData> list = new List<ConfigTreasureboxData>();
        for (int i = 0; i < all.Length; i++)
            if (key >= all[i].min_key && key <= all[i].max_key)
                list.Add(all[i]);
        if (list.Count == 0 && all.Length > 0)
        {
            // The nearest range has the smallest gap to key, and ties keep the earlier row; every
            // row with exactly that range is then collected.
            ConfigTreasureboxData nearest = all[0];
            for (int i = 1; i < all.Length; i++)
                if (Distance(all[i], key) < Distance(nearest, key))
                    nearest = all[i];
            for (int i = 0; i < all.Length; i++)
                if (all[i].min_key == nearest.min_key && all[i].max_key == nearest.max_key)
                    list.Add(all[i]);
        }
        s_finalList = ConfigGiftDefaultDataMgr.RandomSortList(list);
        // The pool is a separate copy, so removing drawn prizes leaves the returned list
        // unchanged.
        s_pool = new List<ConfigTreasureboxData>(s_finalList);
        return s_finalList;
    }

    /// <summary>
    /// 奖池里的下一个奖品；奖池抽空后重新装满。
    /// </summary>
    public static ConfigTreasureboxData GetDataByIndex()
    {
        if (s_pool.Count == 0)
            s_pool = new List<ConfigTreasureboxData>(s_finalList);
        // Returns the head without removing it, so repeated calls give the same prize until
        // RemoveData takes it out.
        return s_pool[0];
    }

    public static void RemoveData(ConfigTreasureboxData data)
    {
        s_pool.Remove(data);
    }

    private static long Distance(ConfigTreasureboxData data, int key)
    {
        // Long arithmetic keeps the gap from overflowing at extreme bounds; the range 1000..2000
        // gives 200 for key 800 and 500 for key 2500.
        if (key < data.min_key)
            return (long)data.min_key - key;
        return (long)key - data.max_key;
    }
}
