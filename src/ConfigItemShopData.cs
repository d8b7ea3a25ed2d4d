/// <summary>
/// 开局道具商店表：mode 1 关卡（Task），2 无尽（Infinite）；item 为 [物品 id, 数量]。
/// </summary>
public class ConfigItemShopData : ConfigBase
{
    public int id;
    public int mode;
    public string name;
    public string desc;
    public string icon;
    public string hot_icon;         // "0" 无角标
    public int price;
    public int price_type;          // 货币物品 id
    public int use_flag;            // >= 0 显示数量与勾选
    public int bless;               // 0 道具，否则祝福卡
    public int[] item;

    public int GetItemId()
    {
        return item != null && item.Length > 0 ? item[0] : 0;
    }

    public int GetItemNum()
    {
        return item != null && item.Length > 1 ? item[1] : 1;
    }
}
