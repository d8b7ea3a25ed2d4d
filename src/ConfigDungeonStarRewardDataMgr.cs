/// <summary>
/// Counts star-reward tiers and finds a tier by matching its id, so tiers are addressed by id and
/// not by their position in the table.
/// </summary>
public static class ConfigDungeonStarRewardDataMgr
{
    public static int GetCount()
    {
        return ConfigManager.Rows<ConfigDungeonStarRewardData>().Length;
    }

    /// <summary>
    /// 第 tier 档（1 起）；超出档数为 null。
    /// </summary>
    public static ConfigDungeonStarRewardData Get(int tier)
    {
        ConfigDungeonStarRewardData[] all = ConfigManager.Rows<ConfigDungeonStarRewardData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == tier)
                return all[i];
        return null;
    }
}
