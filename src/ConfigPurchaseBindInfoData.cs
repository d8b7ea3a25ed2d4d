/// <summary>
/// 货币不足时绑定推荐的计费点：item_id 货币，num 该计费点给的数量。
/// </summary>
public class ConfigPurchaseBindInfoData : ConfigBase
{
    public int id;
    public int item_id;
    public int num;
    public int purchase_id;
}
