/// <summary>
/// 角色等级表：每个角色 lv 1..最高级 + 1。
/// </summary>
public class ConfigPlayerLvData : ConfigBase
{
    public int id;
    public int player_id;
    /// <summary>
    /// lv together with player_id forms the lookup key in ConfigPlayerLvDataMgr.GetData.
    /// </summary>
    public int lv;
    public int life;
    public float jet_time;
    public float magnet;
    public float double_score_time;
    public float double_gold_time;
    public float conv_time;
}
