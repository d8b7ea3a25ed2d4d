/*
 * Component for one runner object. While enabled it is listed in Item.all, and a magnet asks
 * IsAttract whether to pull it. Once isAttracted is set, each Update moves it toward the player's
 * center until it is close enough to collect. Collecting credits the current KupaoData, with coins
 * through AddCoins and other scene props as items, then destroys the object. Create loads the
 * prefab from Resources by sub-type name, adds this component and runs Init before calling back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 跑酷中的一个物体（金币、道具或障碍物）。启用的物体登记在 all 中（LayerDefine.AllItems）。
/// 被磁铁吸引后飞向主角并被拾取。
/// </summary>
public class Item : MonoBehaviour
{
	/// <summary>
	/// 物体的配置行：conv_id 0 不可转换，17/18 只被同值的转换器转换。
	/// </summary>
	public class Row
	{
		public int conv_id;
	}

	public const float AttractSpeed = 40f;		// 被吸引时的飞行速度
	public const float CollectDistance = 0.5f;	// 距主角多近算拾取
	public const int ComboScore = 10;			// 每连击一次的加分
	public const int AttractFlagSceneProps = 2;	// 磁铁 flags 第 2 位：也吸道具（金币总是被吸）

	/// <summary>
	/// 活着（启用）的物体，LayerDefine.AllItems 由它给出。
	/// </summary>
	public static List<Item> all = new List<Item>();

	ItemDef.Types m_type;
	ItemDef.SubTypes m_subType;
	Row m_data = new Row();
	Transform m_moveTrans;
	bool m_isAttracted;
	bool m_enabledScripts = true;

	public ItemDef.Types type { get { return m_type; } }
	public Row data { get { return m_data; } }
	public Transform moveTrans { get { return m_moveTrans != null ? m_moveTrans : transform; } }
	public bool isAttracted { get { return m_isAttracted; } set { m_isAttracted = value; } }
	public bool enabledScripts { get { return m_enabledScripts; } set { m_enabledScripts = value; } }

	public static int GetComboScore(int combo)
	{
		// For example, a combo of 3 scores 30.
		return combo * ComboScore;
	}

	/// <summary>
	/// 在 parent 下生成一个物体（占位模型），生成后回调。
	/// </summary>
	public static Item Create(ItemDef.Types type, ItemDef.SubTypes subType, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Action<Item> onCreated)
	{
		// The path comes from the sub-type's enum name, for example "Items/GoldCoin".
		GameObject prefab = Resources.Load<GameObject>("Items/" + subType.ToString());
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.transform.parent = parent;
		go.transform.position = pos;
		go.transform.rotation = rot;
		go.transform.localScale = scale;
		Item item = go.AddComponent<Item>();
		item.Init(type, subType);
		if (onCreated != null)
			onCreated(item);
		return item;
	}

	void Init(ItemDef.Types type, ItemDef.SubTypes subType)
	{
		m_type = type;
		m_subType = subType;
		// 金币本身不再转换，其它道具和障碍物都能被转换成金币
		m_data.conv_id = (type == ItemDef.Types.SceneProp && subType == ItemDef.SubTypes.GoldCoin) ? 0 : 1;
	}

	void OnEnable()
	{
		// OnEnable and OnDisable keep Item.all in step with active objects; destroying an object
		// removes it through OnDisable.
		all.Add(this);
	}

	void OnDisable()
	{
		all.Remove(this);
	}

	public bool IsAttract(int flags)
	{
		// A collected item has enabledScripts false, so it can never be pulled a second time.
		if (m_type != ItemDef.Types.SceneProp || !m_enabledScripts)
			return false;
		if (m_subType == ItemDef.SubTypes.GoldCoin)
			return true;
		// Example: flags 2 or 3 pull every scene prop; flags 0 or 1 pull coins only.
		return (flags & AttractFlagSceneProps) != 0;
	}

	/// <summary>
	/// 变成金币；已经是金币时不做任何事。
	/// </summary>
	public void SetGoldCoinConvert()
	{
		if (m_type == ItemDef.Types.SceneProp && m_subType == ItemDef.SubTypes.GoldCoin)
			return;
		// Only the type, the conversion id and the object name change; nothing here touches the
		// loaded model.
		m_type = ItemDef.Types.SceneProp;
		m_subType = ItemDef.SubTypes.GoldCoin;
		m_data.conv_id = 0;
		gameObject.name = m_subType.ToString();
	}

	void Update()
	{
		if (!m_enabledScripts || !m_isAttracted)
			return;
		Player player = Player.Instance;
		if (player == null || player.isDead)
			return;
		Vector3 target = player.CenterPoint.position;
		Vector3 offset = target - transform.position;
		float step = AttractSpeed * Time.deltaTime;
		// Snapping when within one step stops the item from overshooting. Example: at speed 40 and
		// a 0.02 s frame the step is 0.8, so anything within 0.8 of the center is collected that
		// frame.
		if (offset.magnitude <= Mathf.Max(step, CollectDistance))
		{
			transform.position = target;
			Collect();
			return;
		}
		transform.position = transform.position + offset.normalized * step;
	}

	/// <summary>
	/// 被主角拾取：金币记入本局金币，其它道具记入本局拾取物品。
	/// </summary>
	void Collect()
	{
		// Cleared first so Update and IsAttract ignore this object until Destroy takes effect at
		// the end of the frame.
		m_enabledScripts = false;
		KupaoData data = Singleton<KupaoData>.Instance;
		// Outside a run, KupaoData is null, so nothing is credited but the object is still
		// destroyed.
		if (data != null && m_type == ItemDef.Types.SceneProp)
		{
			if (m_subType == ItemDef.SubTypes.GoldCoin)
				data.AddCoins(1);
			else
				data.AddItem(ItemDef.GetItemId(m_type, m_subType), 1);
		}
		Destroy(gameObject);
	}
}
