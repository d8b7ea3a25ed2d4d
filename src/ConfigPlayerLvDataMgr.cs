/// <summary>
/// Finds level rows by character and level, and derives a character's maximum level from the
/// highest lv in the table.
/// </summary>
public static class ConfigPlayerLvDataMgr
{
    public static ConfigPlayerLvData GetData(int playerId, int level)
    {
        ConfigPlayerLvData[] all = ConfigManager.Rows<ConfigPlayerLvData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].player_id == playerId && all[i].lv == level)
                return all[i];
        return null;
    }

    /// <summary>
    /// 可升到的最高等级（表里该角色最后一行是最高级 + 1，只用来显示满级后的数值）。
    /// </summary>
    public static int GetMaxLv(int playerId)
    {
        int max = 0;
        foreach (ConfigPlayerLvData data in ConfigManager.Rows<ConfigPlayerLvData>())
        {
            if (data.player_id == playerId && data.lv > max)
                max = data.lv;
        }
        // Example: rows with lv 1 to 11 give 10; a character with no rows gives 0.
        return max > 0 ? max - 1 : 0;
    }
}
