/*
 * Drives the player for one run. Create adds the component, and its Awake stores it as Instance
 * and adds head and center points. Init then reads the level data, fills in playerInfo and makes
 * one Skill per job skill. While the player is alive, each Update adds distance and score from
 * speed, ticks the skills, drains hp on a timer unless a skill is casting, and then updates the
 * buffs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本局的主角：生命、buff、技能。每帧跑出距离并得分、每隔一段时间掉一次血（buffParms.hpRatio 为倍率，负值即回血），
/// 并驱动身上的 buff 和技能。
/// </summary>
public class Player : MonoBehaviour
{
	public const float BaseSpeed = 10f;			// 基础跑速（米/秒）
	public const float HpDrainInterval = 20f;	// 每隔多少秒掉一次血
	public const float HpDrainAmount = 10f;		// 每次掉血量
	public const float ScorePerMeter = 5f;		// 每米得分

	static Player s_instance;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points to this object, so a newer
	/// player is never unset by an older one.
	/// </summary>
	public static Player Instance { get { return s_instance; } }

	ConfigPlayerData m_data;
	int m_baseId;
	KupaoData.PlayerInfo m_playerInfo;
	Transform m_cachedTr;
	Transform m_headPoint;
	Transform m_centerPoint;
	List<Buff> m_buffs = new List<Buff>();
	List<int> m_lateBuffs = new List<int>();
	List<Skill> m_skills = new List<Skill>();
	int m_shieldCount;
	float m_alpha = 1f;
	float m_drainTime;

	public bool isDead;
	public bool isJump;
	public bool isRoll;

	public ConfigPlayerData data { get { return m_data; } }
	public int baseId { get { return m_baseId; } }
	public KupaoData.PlayerInfo playerInfo { get { return m_playerInfo; } }
	public Transform cachedTr { get { return m_cachedTr; } }
	public Transform HeadPoint { get { return m_headPoint; } }
	public Transform CenterPoint { get { return m_centerPoint; } }
	public List<Buff> buffs { get { return m_buffs; } }
	public float speedRatio1 { get; set; }
	public float speedRatio2 { get; set; }
	/// <summary>
	/// For example, ratios 1.2 and 0.5 give 10 × 1.2 × 0.5 = 6 metres per second. A dead player
	/// always reports 0.
	/// </summary>
	public float speed { get { return isDead ? 0f : BaseSpeed * speedRatio1 * speedRatio2; } }
	public bool hasShield { get { return m_shieldCount > 0; } }
	public int shieldCount { get { return m_shieldCount; } }
	public float alpha { get { return m_alpha; } }

	/// <summary>
	/// 按角色表建立主角：生命 = 角色等级表 life + 全角色加成生命。
	/// </summary>
	public static Player Create(int playerId, Transform parent)
	{
		GameObject go = new GameObject("Player");
		go.transform.parent = parent;
		// AddComponent runs Awake here, so Instance and the transforms exist before Init reads the
		// tables.
		Player player = go.AddComponent<Player>();
		player.Init(playerId);
		return player;
	}

	void Awake()
	{
		s_instance = this;
		m_cachedTr = transform;
		speedRatio1 = 1f;
		speedRatio2 = 1f;
		m_headPoint = new GameObject("HeadPoint").transform;
		m_headPoint.parent = m_cachedTr;
		m_headPoint.localPosition = new Vector3(0f, 2f, 0f);
		m_centerPoint = new GameObject("CenterPoint").transform;
		m_centerPoint.parent = m_cachedTr;
		m_centerPoint.localPosition = new Vector3(0f, 1f, 0f);
	}

	void Init(int playerId)
	{
		m_baseId = playerId;
		m_data = ConfigPlayerDataMgr.Get(playerId);
		// 未拥有的角色（试用）按 1 级算
		int level = Mathf.Clamp(GameData.GetPlayerLevel(playerId), 1, ConfigPlayerLvDataMgr.GetMaxLv(playerId) + 1);
		ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(playerId, level);
		m_playerInfo = Singleton<KupaoData>.Instance.playerInfo;
		m_playerInfo.id = playerId;
		m_playerInfo.level = level;
		// For example, a level life of 100 and a global bonus of 20 give hpMax 120; the run starts
		// at full hp.
		m_playerInfo.hpMax = lvData.life + GameData.globalData.allPlayerAddLife;
		m_playerInfo.hp = m_playerInfo.hpMax;
		List<ConfigSkillData> skills = ConfigSkillDataMgr.GetByJob(playerId);
		// Skill levels are 1-based in list order, so the job's third skill gets level 3.
		for (int i = 0; i < skills.Count; ++i)
			m_skills.Add(new Skill(skills[i], i + 1));
	}

	void OnDestroy()
	{
		// 正常退出时 ClearBuffs 已结束所有 buff；这里只丢掉引用
		m_buffs.Clear();
		m_lateBuffs.Clear();
		if (s_instance == this)
			s_instance = null;
	}

	/// <summary>
	/// 结束并移除所有 buff（退出本局时，在释放 KupaoData 之前调用）。
	/// </summary>
	public void ClearBuffs()
	{
		for (int i = 0; i < m_buffs.Count; ++i)
			m_buffs[i].Destroy();
		m_buffs.Clear();
		m_lateBuffs.Clear();
	}

	void Update()
	{
		if (isDead)
			return;
		float dt = Time.deltaTime;
		// For example, a speed of 10 and a 0.02 s frame add 0.2 m and 0.2 × 5 = 1 point.
		float meters = speed * dt;
		Singleton<KupaoData>.Instance.AddDistance(meters);
		Singleton<KupaoData>.Instance.AddScore(meters * ScorePerMeter);
		// 技能释放中不掉血
		bool casting = false;
		for (int i = 0; i < m_skills.Count; ++i)
		{
			m_skills[i].OnUpdate(dt);
			casting |= m_skills[i].isCasting;
		}
		if (!casting)
		{
			m_drainTime += dt;
			if (m_drainTime >= HpDrainInterval)
			{
				// Subtracts the interval instead of zeroing the timer, so the overshoot carries
				// over. At 20.5 s the timer keeps 0.5. Only one drain happens per frame, even
				// after a very long frame.
				m_drainTime -= HpDrainInterval;
				// An hpRatio of 0.5 drains 5. An hpRatio of -1 passes -10, which heals 10.
				DrainHp(HpDrainAmount * Singleton<KupaoData>.Instance.buffParms.hpRatio);
			}
		}
		UpdateBuffs();
	}

	/// <summary>
	/// 掉血（负数为加血，不超过上限）；额外血先扣。
	/// </summary>
	void DrainHp(float drain)
	{
		// Only damage uses extra hp. For example, a drain of 10 with hpEx 4 leaves hpEx 0 and
		// takes 6 from hp. Healing never touches hpEx.
		if (drain > 0f && m_playerInfo.hpEx > 0f)
		{
			float used = Mathf.Min(drain, m_playerInfo.hpEx);
			m_playerInfo.hpEx -= used;
			drain -= used;
		}
		// Keeps hp between 0 and hpMax. This method does not set isDead when hp reaches 0.
		m_playerInfo.hp = Mathf.Clamp(m_playerInfo.hp - drain, 0f, m_playerInfo.hpMax);
	}

	void UpdateBuffs()
	{
		bool changed = false;
		for (int i = 0; i < m_buffs.Count; ++i)
		{
			Buff buff = m_buffs[i];
			buff.OnUpdate();
			if (buff.isEnd)
			{
				buff.Destroy();
				m_buffs.RemoveAt(i);
				// Steps back so the element that slid into the removed slot is not skipped.
				--i;
				changed = true;
			}
		}
		// 结束时追加的 buff 在循环之后才加上
		if (m_lateBuffs.Count > 0)
		{
			// Copies the queue and clears it before adding. Any ids queued while these buffs start
			// then wait for the next frame instead of changing the list being read.
			List<int> lateBuffs = new List<int>(m_lateBuffs);
			m_lateBuffs.Clear();
			for (int i = 0; i < lateBuffs.Count; ++i)
				AddBuff(lateBuffs[i]);
		}
		// Refreshes only for removals here, because AddBuff refreshes the HUD itself.
		if (changed)
			SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
	}

	/// <summary>
	/// 加一个 buff。同类型已在运行时按叠加方式处理：Alone 各自独立运行，Replace 结束旧的，
	/// Overlap 并入旧的（同 id 加一层，不同等级加上它的时长）。
	/// </summary>
	public Buff AddBuff(int buffId)
	{
		Buff buff = Buff.Create(buffId);
		// An id that Buff.Create cannot build gives null, and nothing is added.
		if (buff == null)
			return null;
		// Ended buffs still in the list are skipped, so a buff that ended this frame does not
		// block a new one of its type.
		Buff running = FindBuff(buff.type);
		if (running != null)
		{
			// Any flag other than Replace or Overlap, Alone included, leaves the running buff as
			// is and adds the new one beside it.
			switch (buff.overlapFlags)
			{
			case Buff.OverlapFlags.Replace:
				running.Destroy();
				m_buffs.Remove(running);
				break;
			case Buff.OverlapFlags.Overlap:
				// Same id: the running buff gains one layer. Different id: it gains the new buff's
				// Duration, so a 5 s buff merged into a running one adds 5 to overlapTimes. The
				// caller gets back the running buff, and the new one is never started.
				if (running.buffId == buff.buffId)
					running.overlapLayers += 1;
				else
					running.overlapTimes += buff.Duration;
				SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
				return running;
			}
		}
		m_buffs.Add(buff);
		buff.Start();
		SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
		return buff;
	}

	public void AddLateBuff(int buffId)
	{
		// Applied at the end of the next UpdateBuffs, after that frame's ended buffs have been
		// removed.
		m_lateBuffs.Add(buffId);
	}

	public Buff FindBuff(Buff.Types type)
	{
		for (int i = 0; i < m_buffs.Count; ++i)
		{
			if (m_buffs[i].type == type && !m_buffs[i].isEnd)
				return m_buffs[i];
		}
		return null;
	}

	public bool HasBuffs(Buff.Types type)
	{
		return FindBuff(type) != null;
	}

	/// <summary>
	/// 护盾计数，碰撞时消耗；不低于 0。
	/// </summary>
	public void AddShield(int delta)
	{
		// For example, a count of 1 with a delta of -2 gives 0, not -1.
		m_shieldCount = Mathf.Max(m_shieldCount + delta, 0);
	}

	public void SetTransparent(float alpha)
	{
		m_alpha = alpha;
	}

	public void SetScale(float scale)
	{
		// Scales all three axes by the same factor.
		m_cachedTr.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// 该技能按钮位置上等级最高的技能（角色的技能都在第 0 个按钮，id 越大等级越高）。
	/// </summary>
	public Skill FindSkillByUIPosMaxLv(int uiPos)
	{
		Skill result = null;
		for (int i = 0; i < m_skills.Count; ++i)
		{
			if (m_skills[i].uiPos != uiPos)
				continue;
			// A strictly greater level is needed to win, so on equal levels the first match stays.
			// With no skill at that position the result is null.
			if (result == null || m_skills[i].level > result.level)
				result = m_skills[i];
		}
		return result;
	}

	/// <summary>
	/// 复活：生命回满继续跑。
	/// </summary>
	public void Revive()
	{
		isDead = false;
		// Resetting the timer puts the next drain a full interval away. Extra hp, buffs and skill
		// timers are left as they are.
		m_drainTime = 0f;
		m_playerInfo.hp = m_playerInfo.hpMax;
	}
}
