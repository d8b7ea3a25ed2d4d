using UnityEngine;

/// <summary>
/// 三次贝塞尔曲线：p0 起点，c1/c2 控制点，p3 终点。
/// </summary>
public class Bezier
{
	Vector3 m_p0;
	Vector3 m_c1;
	Vector3 m_c2;
	Vector3 m_p3;

	public void SetBezier(Vector3 p0, Vector3 c1, Vector3 c2, Vector3 p3)
	{
		m_p0 = p0;
		m_c1 = c1;
		m_c2 = c2;
		m_p3 = p3;
	}

	/// <summary>
	/// t 取 0..1，0 为起点，1 为终点。
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		float u = 1f - t;
		return m_p0 * (u * u * u) + m_c1 * (3f * u * u * t) + m_c2 * (3f * u * t * t) + m_p3 * (t * t * t);
	}
}
