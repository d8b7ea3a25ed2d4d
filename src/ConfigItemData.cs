/// <summary>
/// 物品表。
/// </summary>
public class ConfigItemData : ConfigBase
{
    /// <summary>
    /// Fixed item ids for the diamond and gold rows, the same values the id field holds for them.
    /// </summary>
    public const int INT_ID_DIAMOND = 1;
    public const int INT_ID_GOLD = 2;

    public int id;
    public string name;
    public string icon;
    public int gold_add;
    public int hp_add;
    public int buff_id;             // 开局道具带来的 buff，0 为无
}
