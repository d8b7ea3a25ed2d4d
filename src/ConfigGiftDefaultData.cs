/// <summary>
/// 礼包默认投放表：id 为 GiftBagWindow.GiftBagType；location_id / popup_freq / open_lv 为平行数组。
/// </summary>
public class ConfigGiftDefaultData : ConfigBase
{
    public int id;
    public int bundle_id;
    public int[] location_id;
    public int[] popup_freq;
    public int[] open_lv;
    public int[] location_args;     // 关卡 id（LocationType.LayerType 时只在这些关卡投放）
    public int priority;
}
