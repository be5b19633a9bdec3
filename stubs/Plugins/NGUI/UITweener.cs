// Stand-in for NGUI's UITweener and TweenAlpha: a tween runs in Update over its duration, forwards
// from 0 to 1 or in reverse, samples its value each frame, and when it reaches the end turns itself
// off and executes its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private bool mForward = true;
    private bool mStarted;
    private float mStartTime;
    private float mLastTime;

    /// <summary>Real time, so the tween also runs while the game is paused.</summary>
    private float Now
    {
        get { return Time.realtimeSinceStartup; }
    }

    void OnEnable()
    {
        mLastTime = Now;
    }

    void Update()
    {
        float now = Now;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = now;
        }
        float elapsed = now - Mathf.Max(mLastTime, mStartTime);
        mLastTime = now;

        float step = duration > 0f ? elapsed / duration : 1f;
        mFactor += mForward ? step : -step;
        if (mForward ? mFactor < 1f : mFactor > 0f)
        {
            OnUpdate(mFactor, false);
            return;
        }
        mFactor = Mathf.Clamp01(mFactor);
        OnUpdate(mFactor, true);
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    /// <summary>
    /// Goes back to the start of the current direction (0 forwards, 1 in reverse) and applies it.
    /// </summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mForward ? 0f : 1f;
        OnUpdate(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }
    public void ClearEvents() { onFinished.Clear(); }

    /// <summary>Applies the tween at factor (0..1).</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>
    /// Sets the alpha of the widget or panel on this object.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
            rect.alpha = Mathf.Lerp(from, to, factor);
    }
}
