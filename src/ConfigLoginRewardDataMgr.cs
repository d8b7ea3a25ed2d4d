using System.Collections.Generic;

public static class ConfigLoginRewardDataMgr
{
    /// <summary>
    /// 奖励为角色或宠物的登录奖励。
    /// </summary>
    public static List<ConfigLoginRewardData> GetPlayerOrPetReward()
    {
        List<ConfigLoginRewardData> list = new List<ConfigLoginRewardData>();
        foreach (ConfigLoginRewardData data in ConfigManager.Rows<ConfigLoginRewardData>())
        {
            if (data.type == 1 || data.type == 2)
                list.Add(data);
        }
        return list;
    }
}
