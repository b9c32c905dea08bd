// Stand-in for LeanTween (tweening library): moves objects over time on the frame loop, with the calls src/ makes.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutQuad,
}

/// <summary>One running move: to a point, or along a path of cubic bezier groups (start, control, control, end).</summary>
public class LTDescr
{
    public LeanTweenType tweenType = LeanTweenType.linear;
    public Action onComplete;

    internal GameObject target;
    internal Vector3 from;
    internal Vector3[] path;
    internal float time;
    internal float passed;
    internal bool orientToPath;
    internal Action<Vector3> onUpdate;

    public LTDescr setEase(LeanTweenType ease)
    {
        tweenType = ease;
        return this;
    }

    public LTDescr setOrientToPath(bool orient)
    {
        orientToPath = orient;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> update)
    {
        onUpdate = update;
        return this;
    }

    public LTDescr setOnUpdateVector3(Action<Vector3> update)
    {
        onUpdate = update;
        return this;
    }

    internal Vector3 PositionAt(float t)
    {
        if (path.Length == 1)
            return Vector3.LerpUnclamped(from, path[0], t);
        int groups = path.Length / 4;
        if (groups == 0)
            return path[path.Length - 1];
        float g = Mathf.Clamp01(t) * groups;
        int i = Mathf.Min((int)g, groups - 1);
        float u = g - i, v = 1f - u;
        Vector3 a = path[i * 4], b = path[i * 4 + 1], c = path[i * 4 + 2], d = path[i * 4 + 3];
        return a * (v * v * v) + b * (3f * v * v * u) + c * (3f * v * u * u) + d * (u * u * u);
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween sRunner;
    static readonly List<LTDescr> sTweens = new List<LTDescr>();

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        return Add(go, new[] { to }, time);
    }

    public static LTDescr move(GameObject go, Vector3[] path, float time)
    {
        return Add(go, path ?? new Vector3[0], time);
    }

    static LTDescr Add(GameObject go, Vector3[] path, float time)
    {
        if (sRunner == null)
        {
            GameObject runner = new GameObject("~LeanTween");
            DontDestroyOnLoad(runner);
            sRunner = runner.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { target = go, path = path, time = time, from = go != null ? go.transform.position : Vector3.zero };
        sTweens.Add(d);
        return d;
    }

    void Update()
    {
        LTDescr[] tweens = sTweens.ToArray();
        for (int i = 0; i < tweens.Length; i++)
        {
            LTDescr d = tweens[i];
            if (d.target == null)
            {
                sTweens.Remove(d);
                continue;
            }
            d.passed += Time.deltaTime;
            float t = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
            float eased = d.tweenType == LeanTweenType.easeOutQuad ? t * (2f - t) : t;
            Vector3 pos = d.PositionAt(eased);
            Transform tr = d.target.transform;
            if (d.orientToPath && pos != tr.position)
                tr.forward = (pos - tr.position).normalized;
            tr.position = pos;
            if (d.onUpdate != null)
                d.onUpdate(pos);
            if (t >= 1f)
            {
                sTweens.Remove(d);
                if (d.onComplete != null)
                    d.onComplete();
            }
        }
    }
}
