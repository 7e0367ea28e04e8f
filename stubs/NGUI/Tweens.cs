// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenColor): enabled tweens advance each frame by Time.deltaTime and run onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays from (factor 0) to to (factor 1) over duration after delay; reversed plays go back to 0. On reaching the end it
/// disables itself and runs onFinished. A tween component that starts enabled plays forward.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    bool mForward = true;
    bool mStarted;
    float mWait;

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction (shown at once); the delay applies again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor);
    }

    public void AddOnFinished(EventDelegate.Callback callback) { onFinished.Add(new EventDelegate(callback)); }
    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

    void Update()
    {
        if (!mStarted) { mStarted = true; mWait = delay; }
        if (mWait > 0f) { mWait -= Time.deltaTime; return; }
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
        Sample(mFactor);
        if (mForward ? mFactor < 1f : mFactor > 0f) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected void Sample(float factor) { OnUpdate(factor); }
    protected abstract void OnUpdate(float factor);

    /// <summary>The tween of type T on go (added if missing), set to play forward from the start over duration.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.GetComponent<T>();
        if (tween == null) tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.mForward = true;
        tween.mStarted = false;
        tween.mFactor = 0f;
        tween.enabled = true;
        return tween;
    }
}

/// <summary>Moves localPosition.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = from + (to - from) * factor; }

    /// <summary>Moves go from where it is to pos over duration; a duration of 0 puts it there at once.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        if (duration <= 0f) { tween.Sample(1f); tween.enabled = false; }
        return tween;
    }
}

/// <summary>Scales localScale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = from + (to - from) * factor; }
}

/// <summary>Tints the UIWidget on the same object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        var w = GetComponent<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, factor);
    }

    /// <summary>Tints go's widget from its colour to color over duration; a duration of 0 sets it at once.</summary>
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var tween = Begin<TweenColor>(go, duration);
        var w = go.GetComponent<UIWidget>();
        tween.from = w != null ? w.color : color;
        tween.to = color;
        if (duration <= 0f) { tween.Sample(1f); tween.enabled = false; }
        return tween;
    }
}
