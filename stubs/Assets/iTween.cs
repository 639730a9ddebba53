// Stands in for the iTween asset: Hash, ScaleFrom, MoveTo and Stop as DailyBonusPage and HelpManager call them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, spring }
    public enum LoopType { none, loop, pingPong }

    bool isScale, isLocal, ignoreTimeScale, forward = true;
    Vector3 from, to;
    float duration, elapsed;
    EaseType easeType;
    LoopType loopType;

    // Keys are matched ignoring case: callers write "easeType", "IgnoreTimeScale", "islocal".
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    // Sets the scale to the given one and tweens it back to the scale the object had.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 original = target.transform.localScale;
        target.transform.localScale = (Vector3)args["scale"];
        Launch(target, args, target.transform.localScale, original).isScale = true;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        Vector3 start = local ? target.transform.localPosition : target.transform.position;
        Launch(target, args, start, (Vector3)args["position"]).isLocal = local;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    /// <summary>
    /// Only time, easetype, looptype and ignoretimescale are read here. Keys that iTween acts on,
    /// such as delay or oncomplete, are ignored, and only linear and spring easing exist.
    /// </summary>
    static iTween Launch(GameObject target, Hashtable args, Vector3 from, Vector3 to)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = from;
        tween.to = to;
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && Convert.ToBoolean(args["ignoretimescale"]);
        return tween;
    }

    void Update()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed >= duration && loopType == LoopType.none)
        {
            Apply(1f);
            enabled = false;
            Destroy(this);
            return;
        }
        while (elapsed >= duration)
        {
            elapsed -= duration;
            if (loopType == LoopType.pingPong)
                forward = !forward;
        }
        float t = elapsed / duration;
        Apply(forward ? t : 1f - t);
    }

    void Apply(float t)
    {
        Vector3 value = from + (to - from) * Ease(t);
        if (isScale)
            transform.localScale = value;
        else if (isLocal)
            transform.localPosition = value;
        else
            transform.position = value;
    }

    // spring: overshoots the end, swings back and settles on it at t = 1.
    float Ease(float t)
    {
        if (easeType == EaseType.spring)
            return 1f - (float)(Math.Pow(1 - t, 3) * Math.Cos(2.5 * Math.PI * t));
        return t;
    }
}
