/*
 * Picks a buff id for a bless card by weighted random choice over the rows that share its item id.
 */
using UnityEngine;

public static class ConfigBlessDataMgr
{
    /// <summary>
    /// 按权重随机取祝福卡对应的一个 buff id；没有配置时为 0。
    /// </summary>
    public static int GetRandomBuffIdByItemId(int itemId)
    {
        ConfigBlessData[] all = ConfigManager.Rows<ConfigBlessData>();
        int total = 0;
        for (int i = 0; i < all.Length; i++)
            if (all[i].item_id == itemId)
                total += all[i].weight;
        if (total <= 0)
            return 0;
        // Example: weights 3 and 1 give a total of 4; ran 0–2 returns the first buff, and ran 3
        // drops to 0 after subtracting 3, which returns the second.
        int ran = Random.Range(0, total);
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].item_id != itemId)
                continue;
            if (ran < all[i].weight)
                return all[i].buff_id;
            ran -= all[i].weight;
        }
        return 0;
    }
}
