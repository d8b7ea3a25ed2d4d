/// <summary>
/// 跑酷中物体的类型定义，以及身上携带道具的使用。
/// </summary>
public class ItemDef
{
	public enum Types
	{
		SceneProp,		// 场景道具（可拾取）
		Obstacle,		// 障碍物
	}

	public enum SubTypes
	{
		GoldCoin,		// 金币
		SkillDrug,		// 技能丹
	}

	public const int ItemIdGoldCoin = 2;		// 金币
	public const int ItemIdSkillDrug = 21005;	// 技能丹

	/// <summary>
	/// 对应的物品 id，0 表示不是背包物品。
	/// </summary>
	public static int GetItemId(Types type, SubTypes subType)
	{
		if (type != Types.SceneProp)
			return 0;
		switch (subType)
		{
		case SubTypes.GoldCoin:
			return ItemIdGoldCoin;
		case SubTypes.SkillDrug:
			return ItemIdSkillDrug;
		}
		return 0;
	}

	/// <summary>
	/// 消耗一个身上携带的该类道具（存档并触发 itemChangeAction）；没有时返回 false。
	/// </summary>
	public static bool Use(Types type, SubTypes subType, bool save, bool notify)
	{
		int itemId = GetItemId(type, subType);
		if (itemId == 0)
			return false;
		int num = GameData.GetItemNum(itemId);
		if (num <= 0)
			return false;
		GameData.SetItemNum(itemId, num - 1);
		return true;
	}
}
