/*
 * Derives from the strengthen table the distinct prop ids in first-seen order, cached per loaded
 * table array, and the highest lv of each prop.
 */
using System.Collections.Generic;

public static class ConfigStrengthenDataMgr
{
    private static ConfigStrengthenData[] s_source;
    private static List<int> s_propIds = new List<int>();

    /// <summary>
    /// 可强化的道具 id（按表中出现的顺序）。
    /// </summary>
    public static IList<int> StrengthenPropIdList
    {
        get
        {
            ConfigStrengthenData[] all = ConfigManager.Rows<ConfigStrengthenData>();
            if (s_source != all)
            {
                s_source = all;
                s_propIds = new List<int>();
                for (int i = 0; i < all.Length; i++)
                    if (!s_propIds.Contains(all[i].prop_id))
                        s_propIds.Add(all[i].prop_id);
            }
            return s_propIds;
        }
    }

    public static int GetStrengthenDataCount()
    {
        return StrengthenPropIdList.Count;
    }

    public static int GetMaxStrengthenLv(int propId)
    {
        int max = 0;
        foreach (ConfigStrengthenData data in ConfigManager.Rows<ConfigStrengthenData>())
        {
            if (data.prop_id == propId && data.lv > max)
                max = data.lv;
        }
        // A prop with no rows gives 0.
        return max;
    }
}
