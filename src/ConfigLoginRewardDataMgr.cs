/*
 * Reads login reward rows: one day looked up by id, or every row whose type is 1 or 2.
 */
using System.Collections.Generic;

public static class ConfigLoginRewardDataMgr
{
    /// <summary>
    /// 第 day 天的登录奖励；没有为 null。
    /// </summary>
    public static ConfigLoginRewardData Get(int day)
    {
        ConfigLoginRewardData[] all = ConfigManager.Rows<ConfigLoginRewardData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == day)
                return all[i];
        return null;
    }

    /// <summary>
    /// 奖励为角色或宠物的登录奖励。
    /// </summary>
    public static List<ConfigLoginRewardData> GetPlayerOrPetReward()
    {
        // A new list is built on each call in table order; an empty or unloaded table gives an
        // empty list.
        List<ConfigLoginRewardData> list = new List<ConfigLoginRewardData>();
        foreach (ConfigLoginRewardData data in ConfigManager.Rows<ConfigLoginRewardData>())
        {
            if (data.type == 1 || data.type == 2)
                list.Add(data);
        }
        return list;
    }
}
