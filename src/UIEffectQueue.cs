using UnityEngine;

/// <summary>
/// Keeps a particle effect drawn just above an NGUI widget: each time it is enabled it takes the
/// render order right above basewidget's.
/// </summary>
public class UIEffectQueue : MonoBehaviour
{
    public UIWidget basewidget;
    public int renderQueue;

    void OnEnable()
    {
        if (basewidget != null)
        {
            renderQueue = basewidget.depth + 1;
        }
    }
}
