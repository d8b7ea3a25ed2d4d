/*
 * Collects the skill rows whose job equals the character id and sorts them by ascending id into a
 * new list on each call.
 */
using System.Collections.Generic;

public static class ConfigSkillDataMgr
{
    /// <summary>
    /// 该角色的技能（按 id 排序）。
    /// </summary>
    public static List<ConfigSkillData> GetByJob(int playerId)
    {
        List<ConfigSkillData> list = new List<ConfigSkillData>();
        foreach (ConfigSkillData data in ConfigManager.Rows<ConfigSkillData>())
        {
            if (data.job == playerId)
                list.Add(data);
        }
        list.Sort((a, b) => a.id - b.id);
        return list;
    }
}
