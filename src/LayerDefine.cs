using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 层级定义: the scene roots that windows (one per WindowDef.LayerType) and world effects are
/// placed under, kept across scene loads; and the items alive in the run.
/// </summary>
public class LayerDefine : Singleton<LayerDefine>
{
    private Transform m_uiRoot;
    private Dictionary<WindowDef.LayerType, Transform> m_layers = new Dictionary<WindowDef.LayerType, Transform>();
    private Transform m_effects;

    /// <summary>
    /// Parent of world effects.
    /// </summary>
    public Transform Effects
    {
        get
        {
            if (m_effects == null)
            {
                GameObject go = new GameObject("Effects");
                GameObject.DontDestroyOnLoad(go);
                m_effects = go.transform;
            }
            return m_effects;
        }
    }

    /// <summary>
    /// Root of the windows of one layer.
    /// </summary>
    public Transform GetLayer(WindowDef.LayerType layer)
    {
        if (m_uiRoot == null)
        {
            GameObject root = new GameObject("UIRoot");
            GameObject.DontDestroyOnLoad(root);
            m_uiRoot = root.transform;
            m_layers.Clear();
        }
        Transform tr;
        if (!m_layers.TryGetValue(layer, out tr) || tr == null)
        {
            tr = new GameObject(layer.ToString()).transform;
            tr.parent = m_uiRoot;
            m_layers[layer] = tr;
        }
        return tr;
    }

    /// <summary>
    /// Every live item of the run (items list themselves in Item.all while enabled).
    /// </summary>
    public Item[] AllItems()
    {
        return Item.all.ToArray();
    }
}
