/*
 * Runs a level on top of the endless mode. The level's table row is read once, when the mode is
 * built, and gives each star a condition type and a target. Progress for a star is read from the
 * run's KupaoData totals. Update ends the run the first frame the last star's target is met.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡模式：关卡为 MapWindow.curDungeonId，每颗星一个目标（分数、金币或距离）；
/// 达成第三颗星即结算。
/// </summary>
public class KupaoModeTask : KupaoModeInfinite
{
	public const int StarsMax = 3;
	public const int ConditionScore = 1;		// 目标类型：分数
	public const int ConditionCoins = 2;		// 金币
	public const int ConditionDistance = 3;		// 距离（米）

	ConfigDungeonData m_dungeonData;
	bool m_finished;

	public KupaoModeTask()
	{
		// The row is fetched in the constructor, so MapWindow.curDungeonId must already hold the
		// chosen level when the mode is created.
		m_dungeonData = ConfigDungeonDataMgr.Get(MapWindow.curDungeonId);
	}

	public override IKupaoMode.Types type { get { return IKupaoMode.Types.Task; } }
	public ConfigDungeonData dungeonData { get { return m_dungeonData; } }
	protected override int blessBuffId { get { return GameData.globalData.bless_task; } }
	protected override Dictionary<int, bool> startItems { get { return ItemShopDataMgr.TaskStartUsingItemDict; } }

	/// <summary>
	/// 已达成的星数 0..2（HUD 用它选当前的目标条，第三颗星达成即结算）。
	/// </summary>
	public int numStars
	{
		get
		{
			int stars = 0;
			// Counts stars in order and stops at the first unmet one. If star 0 is unmet but star
			// 1 is met, the result is still 0.
			while (stars < StarsMax - 1 && CheckObjectiveStatus(stars))
				++stars;
			return stars;
		}
	}

	/// <summary>
	/// 该星目标的进度：按目标类型取本局分数、金币或距离。
	/// </summary>
	public int GetObjectiveNum(int star)
	{
		KupaoData data = Singleton<KupaoData>.Instance;
		if (data == null)
			return 0;
		// Any condition type other than coins or distance falls through to the score total.
		switch (m_dungeonData.GetConditionByStar(star).type)
		{
		case ConditionCoins:
			return data.GetTotalCoins(true);
		case ConditionDistance:
			return (int)data.GetTotalDistance();
		case ConditionScore:
		default:
			return data.GetTotalScore(true);
		}
	}

	public bool CheckObjectiveStatus(int star)
	{
		return GetObjectiveNum(star) >= m_dungeonData.GetTargetNum(star);
	}

	public override void Enter()
	{
		// Cleared before base.Enter, so a mode object that is entered again can finish again.
		m_finished = false;
		base.Enter();
	}

	public override void Update()
	{
		base.Update();
		// m_finished keeps Finish from running on every frame after the target is reached.
		if (m_playing && !m_finished && CheckObjectiveStatus(StarsMax - 1))
			Finish();
	}

	void Finish()
	{
		m_finished = true;
		Pause(true, true);
		DisableSceneObjects(true);
		// Set back to 1 after Pause, so the result window runs at normal speed.
		Time.timeScale = 1f;
		SingletonWindow<HUDWindow>.Instance.Close();
		SingletonWindow<LevelResultWindow>.Instance.Open();
	}
}
