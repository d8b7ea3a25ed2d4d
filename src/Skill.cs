/// <summary>
/// 角色技能：Cast 后释放 data.duration 秒（期间加上 data.buff_id 的 buff），结束后冷却 data.cooldown 秒。
/// </summary>
public class Skill
{
	ConfigSkillData m_data;
	int m_level;
	int m_uiPos;
	float m_cdSeconds;
	float m_remainSeconds;
	bool m_isCasting;

	public Skill(ConfigSkillData data, int level)
	{
		m_data = data;
		m_level = level;
		// Every skill starts at button position 0, which FindSkillByUIPosMaxLv in Player relies
		// on.
		m_uiPos = 0;
	}

	public ConfigSkillData data { get { return m_data; } }
	public int level { get { return m_level; } }
	public int uiPos { get { return m_uiPos; } }
	public float cdSeconds { get { return m_cdSeconds; } }
	public float remainSeconds { get { return m_remainSeconds; } }
	public bool isCD { get { return m_cdSeconds > 0f; } }
	public bool isCasting { get { return m_isCasting; } }

	public void Cast()
	{
		// A cast while casting or cooling down is ignored, so the buff is not added twice.
		if (m_isCasting || isCD)
			return;
		m_isCasting = true;
		// A duration of 0 or less becomes 0.1 s, so every cast lasts at least a few frames.
		m_remainSeconds = System.Math.Max(m_data.duration, 0.1f);
		// A buff id of 0 means the skill adds no buff; the buff is also skipped when no player
		// exists.
		if (m_data.buff_id != 0 && Player.Instance != null)
			Player.Instance.AddBuff(m_data.buff_id);
	}

	public void OnUpdate(float deltaTime)
	{
		// Cooldown does not tick during a cast, so it only starts when the cast ends.
		if (m_isCasting)
		{
			m_remainSeconds -= deltaTime;
			if (m_remainSeconds <= 0f)
			{
				// Overshoot past the end of the cast is dropped, and the full cooldown starts.
				m_remainSeconds = 0f;
				m_isCasting = false;
				m_cdSeconds = m_data.cooldown;
			}
		}
		else if (m_cdSeconds > 0f)
		{
			// Clamped at 0, so isCD turns false on the frame the cooldown runs out.
			m_cdSeconds = System.Math.Max(m_cdSeconds - deltaTime, 0f);
		}
	}
}
