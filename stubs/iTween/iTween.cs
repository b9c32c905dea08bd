// Stand-in for iTween: MoveTo/ScaleTo/ScaleFrom/ValueTo driven by a component on the target, with "onupdate"/"oncomplete" sent by name.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween, as a component on the GameObject it moves. Numbers in a Hash are read as
/// float (ints included), as iTween does.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    enum Kind { Move, Scale, Value }

    Kind kind;
    Hashtable args;
    float time = 1f;
    float elapsed;
    EaseType easeType = EaseType.easeOutExpo;
    LoopType loopType = LoopType.none;
    Vector3 from;
    Vector3 to;
    Vector3[] path;
    float fromValue;
    float toValue;
    bool reverse;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves to "position", or along "path" (a Vector3[] through its points).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, Kind.Move);
        t.from = target.transform.position;
        if (args["path"] is Vector3[] points && points.Length > 0)
        {
            t.path = new Vector3[points.Length + 1];
            t.path[0] = t.from;
            Array.Copy(points, 0, t.path, 1, points.Length);
            t.to = points[points.Length - 1];
        }
        else if (args["position"] is Vector3 p)
        {
            t.to = p;
        }
        else
        {
            t.to = t.from;
        }
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, Kind.Scale);
        t.from = target.transform.localScale;
        t.to = args["scale"] is Vector3 s ? s : t.from;
    }

    /// <summary>Jumps to "scale" and tweens back to the current scale.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, Kind.Scale);
        t.to = target.transform.localScale;
        t.from = args["scale"] is Vector3 s ? s : t.to;
        target.transform.localScale = t.from;
    }

    /// <summary>Sends the value from "from" to "to" each frame to "onupdate" (a method name).</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, Kind.Value);
        // Only float values are eased in this stub; iTween's ValueTo also takes vectors, colours
        // and rectangles.
        t.fromValue = ToFloat(args["from"]);
        t.toValue = ToFloat(args["to"]);
    }

    /// <summary>Stops every iTween on the target without firing its callbacks.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        // Only "time", "easetype" and "looptype" are read in this stub; iTween also honours keys
        // such as "delay", "speed" and "islocal".
        if (args.ContainsKey("time")) t.time = ToFloat(args["time"]);
        if (args["easetype"] is EaseType e) t.easeType = e;
        if (args["looptype"] is LoopType l) t.loopType = l;
        return t;
    }

    static float ToFloat(object o)
    {
        return o == null ? 0f : Convert.ToSingle(o);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float e = Ease(reverse ? 1f - p : p);
        switch (kind)
        {
            case Kind.Move:
                transform.position = path != null ? PathPoint(e) : Vector3.LerpUnclamped(from, to, e);
                break;
            case Kind.Scale:
                transform.localScale = Vector3.LerpUnclamped(from, to, e);
                break;
            case Kind.Value:
                Send("onupdate", fromValue + (toValue - fromValue) * e);
                break;
        }
        if (p < 1f) return;

        if (loopType == LoopType.none)
        {
            Destroy(this);
            // This stub calls the completion method with no argument and ignores
            // "oncompleteparams", which iTween passes along.
            Send("oncomplete", null);
            return;
        }
        elapsed = 0f;
        if (loopType == LoopType.pingPong) reverse = !reverse;
    }

    /// <summary>
    /// This stub joins path points with straight segments, while iTween runs the path through a
    /// smoothed curve.
    /// </summary>
    Vector3 PathPoint(float e)
    {
        float f = Mathf.Clamp01(e) * (path.Length - 1);
        int i = Mathf.Min((int)f, path.Length - 2);
        return Vector3.LerpUnclamped(path[i], path[i + 1], f - i);
    }

    /// <summary>Calls the method named by args[key] on args[key + "target"] (default: this object).</summary>
    void Send(string key, object value)
    {
        if (!(args[key] is string method) || method.Length == 0) return;
        GameObject receiver = args[key + "target"] as GameObject;
        if (receiver == null) receiver = gameObject;
        if (value != null) receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        else receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case EaseType.easeInQuart: return Mathf.Pow(t, 4f);
            case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
            case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case EaseType.easeInExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case EaseType.easeOutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            // This stub treats quint, circ, bounce, back, elastic, spring, punch and easeInOutExpo
            // as linear, while iTween gives each its own curve.
            default: return t;
        }
    }
}
