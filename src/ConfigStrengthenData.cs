/// <summary>
/// 道具强化表：每个道具 prop_id 的每一级一行。
/// </summary>
public class ConfigStrengthenData : ConfigBase
{
    public int id;
    public int prop_id;
    public int lv;
}
