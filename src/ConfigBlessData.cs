/// <summary>
/// 祝福卡表：使用祝福卡 item_id 时按权重 weight 随机得到一个 buff_id。
/// </summary>
public class ConfigBlessData : ConfigBase
{
    public int id;
    public int item_id;
    public int buff_id;
    public int weight;
}
