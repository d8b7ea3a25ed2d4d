/*
 * Keeps a stack of camera preset names that buffs push and pop by name; the static Instance refers
 * to this controller from Awake until it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 跑酷镜头：buff 按名字压入 / 弹出镜头预设，栈顶为当前预设。
/// </summary>
public class CameraController : MonoBehaviour
{
	static CameraController s_instance;
	public static CameraController Instance { get { return s_instance; } }

	List<string> m_states = new List<string>();

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	/// <summary>
	/// Duplicate names are kept as separate entries, so each push needs its own pop.
	/// </summary>
	public void PushState(string name, bool immediately)
	{
		m_states.Add(name);
	}

	/// <summary>
	/// 弹出最近压入的同名预设。
	/// </summary>
	public void PopState(string name)
	{
		// Searching from the end removes only the newest entry with this name and leaves entries
		// above it in place; an unknown name does nothing.
		int index = m_states.LastIndexOf(name);
		if (index >= 0)
			m_states.RemoveAt(index);
	}
}
