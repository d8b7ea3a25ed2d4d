/*
 * Row type for one star-reward tier, whose flat reward array is expanded into ItemData pairs on
 * each call.
 */
using System.Collections.Generic;

/// <summary>
/// 星星奖励档位：tier 1..N，集满 star 颗星可领 reward（[物品或角色 id, 数量, ...]）。
/// </summary>
public class ConfigDungeonStarRewardData : ConfigBase
{
    public int id;
    public int star;
    public int[] reward;

    public List<ItemData> GetRewardList()
    {
        List<ItemData> list = new List<ItemData>();
        if (reward != null)
        {
            // An odd trailing entry is skipped, and each call builds a new list.
            for (int i = 0; i + 1 < reward.Length; i += 2)
                list.Add(new ItemData(reward[i], reward[i + 1]));
        }
        return list;
    }
}
