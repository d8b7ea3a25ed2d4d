/// <summary>
/// Looks up dungeon rows by id and finds the next level as the smallest id above the given one,
/// scanning the whole table on each call.
/// </summary>
public static class ConfigDungeonDataMgr
{
    public static ConfigDungeonData Get(int dungeonId)
    {
        ConfigDungeonData[] all = ConfigManager.Rows<ConfigDungeonData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == dungeonId)
                return all[i];
        return null;
    }

    /// <summary>
    /// 下一关的 id（表里比它大的最小 id）；已是最后一关时返回它自己。
    /// </summary>
    public static int GetNextDungeonId(int dungeonId)
    {
        int next = 0;
        foreach (ConfigDungeonData data in ConfigManager.Rows<ConfigDungeonData>())
        {
            // Example: ids 1001, 1002 and 2001 with input 1002 give 2001; next == 0 means that
            // nothing has been found yet.
            if (data.id > dungeonId && (next == 0 || data.id < next))
                next = data.id;
        }
        return next != 0 ? next : dungeonId;
    }
}
