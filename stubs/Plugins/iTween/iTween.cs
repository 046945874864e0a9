// Replacement for iTween: MoveTo, ScaleTo, FadeTo and AudioTo, run over frames by a component on the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Keys are read case-insensitively and numbers may be int, float or double. Common keys: time (default 1),
// delay, easetype (default easeOutExpo), oncomplete (a method name sent with SendMessage at the end, with
// oncompleteparams when given) and oncompletetarget (default the target). The start values are taken when
// the delay is over; a tween of the same kind already running on the object then stops.
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    // MoveTo: position (Vector3) or any of x, y, z; islocal moves localPosition instead of position.
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    // ScaleTo: scale (Vector3) or any of x, y, z, of localScale.
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    // FadeTo: alpha, the material colour alpha of the renderers of the target and its children.
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "fade", args); }
    // AudioTo: volume of audiosource (default the target's AudioSource).
    public static void AudioTo(GameObject target, Hashtable args) { Launch(target, "audio", args); }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        foreach (DictionaryEntry e in args) tween.mArgs[e.Key.ToString()] = e.Value;
        tween.time = tween.Number("time", 1f);
        tween.delay = tween.Number("delay", 0f);
        tween.easeType = tween.mArgs.ContainsKey("easetype") ? (EaseType)tween.mArgs["easetype"] : EaseType.easeOutExpo;
    }

    // Stand-in only: what the tween does, as read from its arguments.
    public string kind;
    public float time, delay;
    public EaseType easeType;
    public bool isRunning { get; private set; }

    readonly Dictionary<string, object> mArgs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    float mElapsed;
    bool mDone, mLocal;
    Vector3 mFrom, mTo;             // fade and audio use x only
    Renderer[] mRenderers;
    float[] mAlphaFrom;
    AudioSource mAudio;

    void Update()
    {
        if (mDone) return;
        mElapsed += Time.deltaTime;
        if (mElapsed < delay) return;
        if (!isRunning) Begin();
        float t = time > 0f ? (mElapsed - delay) / time : 1f;
        if (t < 1f) { Apply(Ease(easeType, t)); return; }

        Apply(1f);
        mDone = true;
        isRunning = false;
        Destroy(this);
        object method, target, param;
        if (!mArgs.TryGetValue("oncomplete", out method) || method == null) return;
        GameObject receiver = mArgs.TryGetValue("oncompletetarget", out target) ? target as GameObject : gameObject;
        if (receiver == null) return;
        if (mArgs.TryGetValue("oncompleteparams", out param))
            receiver.SendMessage(method.ToString(), param, SendMessageOptions.DontRequireReceiver);
        else receiver.SendMessage(method.ToString(), SendMessageOptions.DontRequireReceiver);
    }

    void Begin()
    {
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.isRunning && other.kind == kind) { other.mDone = true; other.isRunning = false; Destroy(other); }
        isRunning = true;
        Transform t = transform;
        mLocal = Arg("islocal") is bool b && b;
        if (kind == "move") { mFrom = mLocal ? t.localPosition : t.position; mTo = Target("position", mFrom); }
        else if (kind == "scale") { mFrom = t.localScale; mTo = Target("scale", mFrom); }
        else if (kind == "fade")
        {
            mRenderers = GetComponentsInChildren<Renderer>();
            mAlphaFrom = new float[mRenderers.Length];
            for (int i = 0; i < mRenderers.Length; i++) mAlphaFrom[i] = mRenderers[i].material.color.a;
            mTo.x = Number("alpha", 0f);
        }
        else if (kind == "audio")
        {
            mAudio = Arg("audiosource") as AudioSource ?? GetComponent<AudioSource>();
            if (mAudio != null) mFrom.x = mAudio.volume;
            mTo.x = Number("volume", mFrom.x);
        }
    }

    void Apply(float f)
    {
        Transform t = transform;
        Vector3 v = mFrom + (mTo - mFrom) * f;
        if (kind == "move")
        {
            if (mLocal) t.localPosition = v; else t.position = v;
        }
        else if (kind == "scale") t.localScale = v;
        else if (kind == "fade")
        {
            for (int i = 0; i < mRenderers.Length; i++)
            {
                if (mRenderers[i] == null) continue;
                Material m = mRenderers[i].material;
                Color c = m.color;
                c.a = mAlphaFrom[i] + (mTo.x - mAlphaFrom[i]) * f;
                m.color = c;
            }
        }
        else if (kind == "audio" && mAudio != null) mAudio.volume = mFrom.x + (mTo.x - mFrom.x) * f;
    }

    object Arg(string key) { object v; return mArgs.TryGetValue(key, out v) ? v : null; }
    float Number(string key, float fallback) { object v = Arg(key); return v == null ? fallback : Convert.ToSingle(v); }

    // The Vector3 argument `key`, else the start value with any x, y, z given replaced.
    Vector3 Target(string key, Vector3 start)
    {
        object v = Arg(key);
        if (v is Vector3) return (Vector3)v;
        return new Vector3(Number("x", start.x), Number("y", start.y), Number("z", start.z));
    }

    // Each family's ease-in curve; ease-out and ease-in-out are made from it. Curves not written here
    // (spring, bounce, elastic, punch) ease out as a quadratic.
    static float Ease(EaseType type, float t)
    {
        string name = type.ToString();
        if (name == "linear") return t;
        bool inOut = name.StartsWith("easeInOut"), isIn = !inOut && name.StartsWith("easeIn");
        string family = inOut ? name.Substring(9) : isIn ? name.Substring(6) : name.StartsWith("easeOut") ? name.Substring(7) : "";
        if (isIn) return In(family, t);
        if (inOut) return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
        return 1f - In(family, 1f - t);
    }

    static float In(string family, float t)
    {
        switch (family)
        {
            case "Cubic": return t * t * t;
            case "Quart": return t * t * t * t;
            case "Quint": return t * t * t * t * t;
            case "Sine": return 1f - (float)Math.Cos(t * Math.PI / 2);
            case "Expo": return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case "Circ": return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
            case "Back": return t * t * (2.70158f * t - 1.70158f);
            default: return t * t;
        }
    }
}
