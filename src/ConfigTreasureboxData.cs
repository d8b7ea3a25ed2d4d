/// <summary>
/// 结算宝箱奖品：min_key..max_key 为关卡星数（0..3）或无尽模式分数的范围。
/// </summary>
public class ConfigTreasureboxData : ConfigBase
{
    public int id;
    /// <summary>
    /// Both bounds are inclusive in the range test of ConfigTreasureboxDataMgr.
    /// </summary>
    public int min_key;
    public int max_key;
    public int item_id;
    public int num;
}
