/// <summary>
/// 礼包投放位置（ConfigGiftDefaultData.location_id）。
/// </summary>
public enum LocationType
{
    LayerType = 16,
}
