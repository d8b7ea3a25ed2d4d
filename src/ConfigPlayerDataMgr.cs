/*
 * Answers questions about the player-character table: lookup by id, a cached list of all
 * characters, which characters the save data shows as unowned, and which level awards which
 * character. Only PlayerLists caches, and its cache is tied to the loaded array instance.
 */
using System.Collections.Generic;

public static class ConfigPlayerDataMgr
{
    private static ConfigPlayerData[] s_source;
    private static List<ConfigPlayerData> s_playerLists = new List<ConfigPlayerData>();

    public static ConfigPlayerData Get(int playerId)
    {
        ConfigPlayerData[] all = ConfigManager.Rows<ConfigPlayerData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == playerId)
                return all[i];
        return null;
    }

    public static bool IsPlayer(int id)
    {
        // Any id that has a row counts as a character, which is how ConfigPurchaseData tells
        // characters from items.
        return Get(id) != null;
    }

    /// <summary>
    /// 全部角色（选角轮播的顺序）。
    /// </summary>
    public static List<ConfigPlayerData> PlayerLists
    {
        get
        {
            ConfigPlayerData[] all = ConfigManager.Rows<ConfigPlayerData>();
            // A reload yields a new array, so the list is rebuilt; until then every caller shares
            // the same list.
            if (s_source != all)
            {
                s_source = all;
                s_playerLists = new List<ConfigPlayerData>(all);
            }
            return s_playerLists;
        }
    }

    /// <summary>
    /// 还没有拥有（等级 <= 0）的角色 id。
    /// </summary>
    public static List<int> GetNotOwnPlayers()
    {
        List<int> list = new List<int>();
        foreach (ConfigPlayerData data in ConfigManager.Rows<ConfigPlayerData>())
        {
            if (GameData.GetPlayerLevel(data.id) <= 0)
                list.Add(data.id);
        }
        return list;
    }

    /// <summary>
    /// 关卡 id → 在该关卡赢得的角色 id。
    /// </summary>
    public static Dictionary<int, int> GetLevelPlayer()
    {
        Dictionary<int, int> dict = new Dictionary<int, int>();
        foreach (ConfigPlayerData data in ConfigManager.Rows<ConfigPlayerData>())
        {
            // Rows with get_type 2 store the winning level id in cost[0]; if two characters name
            // the same level, the later row overwrites the earlier one.
            if (data.get_type == 2 && data.cost != null && data.cost.Count > 0)
                dict[data.cost[0]] = data.id;
        }
        return dict;
    }
}
