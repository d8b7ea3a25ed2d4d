// Stand-in for NGUI's drawing classes UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel (the NGUI UI library is not available here): each keeps its state, nothing is drawn.
using UnityEngine;

/// <summary>Base of widgets and panels.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>The UIRect on the nearest parent object. On a placeholder prefab the parent's widget is made when none is there.</summary>
    public UIRect parent
    {
        get
        {
            Transform p = transform.parent;
            for (Transform t = p; t != null; t = t.parent)
            {
                UIRect[] rects = t.GetComponents<UIRect>();
                if (rects.Length > 0)
                    return rects[0];
            }
            if (p != null && p.gameObject.isPlaceholder)
                return p.GetComponent<UIWidget>();
            return null;
        }
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
    public int fontSize = 16;
}

/// <summary>Atlas data of one sprite (no atlas here: the paddings stay 0 unless set).</summary>
public class UISpriteData
{
    public string name;
    public int paddingLeft;
    public int paddingRight;
}

public class UISprite : UIWidget
{
    public string spriteName;
    private float mFillAmount = 1f;
    private UISpriteData mData;

    /// <summary>Filled part of a filled sprite, 0..1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>Data of the current sprite.</summary>
    public UISpriteData GetAtlasSprite()
    {
        if (mData == null || mData.name != spriteName)
            mData = new UISpriteData { name = spriteName };
        return mData;
    }

    public void MakePixelPerfect() { }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    /// <summary>Sizes the widget to its texture.</summary>
    public void MakePixelPerfect()
    {
        if (mainTexture == null)
            return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}

public class UIPanel : UIRect
{
    private float mAlpha = 1f;
    public int depth;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
