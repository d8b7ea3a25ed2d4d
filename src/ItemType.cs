/// <summary>
/// 特殊物品 id（与物品表 id 一致）。
/// </summary>
public enum ItemType
{
	DoubleGold		= 12,		// 双倍金币
}
