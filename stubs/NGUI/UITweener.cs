// Stand-in for NGUI's tweens UITweener, TweenPosition, TweenAlpha, TweenRotation and EventDelegate (the NGUI UI library is not available here): tweens advance with the engine's frames and call their finish callbacks.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback in a list such as UITweener.onFinished.</summary>
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    public bool Execute()
    {
        if (mCallback == null)
            return false;
        mCallback();
        return true;
    }

    /// <summary>Runs every delegate of the list (a copy, so callbacks may change the list).</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null)
                del.Execute();
    }
}

/// <summary>
/// Base of the tweens: while enabled, the factor moves 0 to 1 over duration seconds,
/// then the tween disables itself and runs onFinished. As NGUI by default it ignores Time.timeScale.
/// A tween on a placeholder prefab starts disabled, as the prefab's tweens wait to be played.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor = 0f;

    protected void Awake()
    {
        if (gameObject.isPlaceholder)
            enabled = false;
    }

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        mFactor += (duration > 0f ? 1f / duration : 1000f) * delta;
        if (duration == 0f || mFactor > 1f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            OnUpdate(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            OnUpdate(mFactor, false);
        }
    }

    /// <summary>Puts the tween at its start (the "from" end) without playing it.</summary>
    public void ResetToBeginning()
    {
        mFactor = 0f;
        OnUpdate(mFactor, false);
    }

    public void PlayForward()
    {
        enabled = true;
        Update();
    }

    /// <summary>Replaces the finish callbacks with this one.</summary>
    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(del));
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(new Vector3(
            Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    private float mValue = 1f;

    /// <summary>The alpha of the widget or panel on this object (kept here when there is none).</summary>
    public float value
    {
        get
        {
            UIRect[] rects = GetComponents<UIRect>();
            return rects.Length > 0 ? rects[0].alpha : mValue;
        }
        set
        {
            mValue = value;
            UIRect[] rects = GetComponents<UIRect>();
            if (rects.Length > 0)
                rects[0].alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}
