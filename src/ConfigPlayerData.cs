using System.Collections.Generic;

/// <summary>
/// 角色表。get_type 2 为关卡赢得的角色，此时 cost[0] 是赢得它的关卡 id；
/// 其它角色 cost 为救援价 [货币物品 id, 数量]。save_cost：[1, 货币物品 id, 数量] 或 [2, 计费点 id, 0]。
/// </summary>
public class ConfigPlayerData : ConfigBase
{
    public int id;
    public string name;
    public string eng_name;
    public string icon;
    public string save_icon;
    public int get_type;
    public List<int> cost;
    public int[] save_cost;
}
