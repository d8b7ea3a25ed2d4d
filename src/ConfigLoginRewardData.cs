/// <summary>
/// 登录奖励表：type 1 角色，2 宠物，其它为物品。
/// </summary>
public class ConfigLoginRewardData : ConfigBase
{
    public int id;
    public int type;
    public int item_id;
    public int num;
}
