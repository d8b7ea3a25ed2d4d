// Stand-in for NGUI's controls UISlider, UIInput, UIButtonColor, UIButton, UIScrollView, SpringPanel, UIGrid, UITable, UIEventListener (the NGUI UI library is not available here): they keep their state and lay out children; a click is a call of a listener's delegate.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    private float mValue = 1f;

    /// <summary>Slider position, 0..1.</summary>
    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UIInput : MonoBehaviour
{
    private UILabel mLabel;

    /// <summary>The label showing the typed text: the "Label" child, as the prefab wires it.</summary>
    public UILabel label
    {
        get
        {
            if (mLabel == null)
            {
                Transform t = transform.Find("Label");
                if (t != null)
                    mLabel = t.GetComponent<UILabel>();
            }
            return mLabel;
        }
        set { mLabel = value; }
    }
}

public class UIButtonColor : MonoBehaviour
{
    private Color mDefaultColor = Color.white;

    /// <summary>Normal colour of the button; applied to the widget on the button's object.</summary>
    public Color defaultColor
    {
        get { return mDefaultColor; }
        set
        {
            mDefaultColor = value;
            UIWidget[] widgets = GetComponents<UIWidget>();
            if (widgets.Length > 0)
                widgets[0].color = value;
        }
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>Whether the button takes clicks (state only here).</summary>
    public bool isEnabled = true;
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>Scrolls back to the start: the panel's clip offset goes to zero and the panel moves back by the same amount.</summary>
    public void ResetPosition()
    {
        UIPanel[] panels = GetComponents<UIPanel>();
        if (panels.Length == 0)
            return;
        UIPanel panel = panels[0];
        Vector3 pos = transform.localPosition;
        pos.x += panel.clipOffset.x;
        pos.y += panel.clipOffset.y;
        transform.localPosition = pos;
        panel.clipOffset = Vector2.zero;
    }
}

/// <summary>Spring that moves a panel toward a target after a drag; there is no dragging here, so it does nothing.</summary>
public class SpringPanel : MonoBehaviour { }

/// <summary>Lays its active children out in cells; it does so on the frame after it is enabled, then disables itself (as NGUI).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;
    public bool hideInactive = true;

    protected void Update()
    {
        Reposition();
        enabled = false;
    }

    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf)
                continue;
            int posInLine = maxPerLine > 0 ? index % maxPerLine : index;
            int line = maxPerLine > 0 ? index / maxPerLine : 0;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * posInLine, -cellHeight * line, z)
                : new Vector3(cellWidth * line, -cellHeight * posInLine, z);
            index++;
        }
    }
}

/// <summary>Lays its active children out in rows of "columns" (0: one row), each cell as big as the child's widget.</summary>
public class UITable : MonoBehaviour
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int column = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf)
                continue;
            UIWidget[] widgets = t.GetComponents<UIWidget>();
            float w = widgets.Length > 0 ? widgets[0].width : 0f;
            float h = widgets.Length > 0 ? widgets[0].height : 0f;
            t.localPosition = new Vector3(x + padding.x, -y - padding.y, t.localPosition.z);
            x += w + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, h + padding.y * 2f);
            if (++column >= columns && columns > 0)
            {
                column = 0;
                x = 0f;
                y += rowHeight;
                rowHeight = 0f;
            }
        }
    }
}

/// <summary>Holds the delegates that a click, press or drag on its object calls; tests and the example click by calling them.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragEnd;

    /// <summary>The listener of the object, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
            listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
