/*
 * Counts hits on the boss, capped at HitsMax, and exposes remaining health as a fraction through
 * the static Instance, which is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Boss 场景中的 Boss：bossHpPercent 从 1 降到 0，每次被击中下降一段（HUD 的血条分三段）。
/// </summary>
public class BossController : MonoBehaviour
{
	public const int HitsMax = 3;

	static BossController s_instance;
	public static BossController Instance { get { return s_instance; } }

	int m_hits;

	/// <summary>
	/// The float cast avoids integer division: one hit of three gives 1 - 1/3 ≈ 0.667.
	/// </summary>
	public float bossHpPercent { get { return 1f - (float)m_hits / HitsMax; } }

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public void Hit()
	{
		if (m_hits < HitsMax)
			++m_hits;
	}
}
