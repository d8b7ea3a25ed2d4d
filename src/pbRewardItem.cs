// 奖励条目：物品（或角色）id 与数量
public class pbRewardItem
{
    public int base_id;
    public int num;
}
