// Replacement for NGUI: tweeners (position, alpha, colour, scale) run over frames, and IgnoreTimeScale.
using UnityEngine;

// Base of NGUI behaviours that run on real time; the stand-in's Time has no time scale, so it adds nothing.
public class IgnoreTimeScale : MonoBehaviour { }

// Runs `factor` from 0 to 1 (forward) or 1 to 0 over `duration` seconds after `delay`, while enabled.
// Once style: at the end it calls `callWhenFinished` on `eventReceiver`, then disables itself unless the
// callback played it again. Loop restarts; PingPong turns back at each end.
public abstract class UITweener : IgnoreTimeScale
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mFactor;
    float mDirection = 1f;
    bool mStarted;
    float mWaited;

    public float factor { get { return mFactor; } }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    // Back to the start of the current direction, with the start value applied; the delay counts again.
    public void Reset()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    void Update()
    {
        float delta = Time.deltaTime;
        if (!mStarted) { mStarted = true; mWaited = 0f; }
        if (mWaited < delay) { mWaited += delta; return; }

        mFactor += mDirection * (duration > 0f ? delta / duration : 1000f);
        if (style == Style.Loop && (mFactor > 1f || mFactor < 0f)) mFactor -= (float)System.Math.Floor(mFactor);
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1f; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1f; }
            mFactor = Mathf.Clamp01(mFactor);
        }

        if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
            // A callback that played the tween the other way keeps it running.
            if ((mFactor >= 1f && mDirection > 0f) || (mFactor <= 0f && mDirection < 0f)) enabled = false;
        }
        else Sample(mFactor);
    }

    protected abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

// Alpha of the widget on the same object, or else of every widget under it.
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Sample(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        UIWidget[] ws = w != null ? new[] { w } : GetComponentsInChildren<UIWidget>();
        foreach (UIWidget x in ws) x.alpha = Mathf.Lerp(from, to, f);
    }
}

// Colour of the widget on the same object.
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    protected override void Sample(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, f);
    }
}
