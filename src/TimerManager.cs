using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named timers run from the frame loop. Each name holds one timer; adding a name that exists
/// replaces it. The component that ticks them is created on the first timer ("TimerManager",
/// kept across scenes).
/// Kinds: a delay timer fires once after its time; a repeat timer fires every interval (0 = every
/// frame) until destroyed; a count timer calls back once a second with the seconds left, the first
/// time when it is added and the last time with 0, then ends.
/// </summary>
public class TimerManager : MonoBehaviour
{
    public delegate void TimerManagerHandler(params object[] args);
    public delegate void TimerManagerCountHandler(int count, params object[] args);

    private class Timer
    {
        public string name;
        public float interval;
        public float elapsed;
        public bool repeat;
        public bool isCount;
        public int count;
        public TimerManagerHandler handler;
        public TimerManagerCountHandler countHandler;
        public object[] args;
    }

    private static readonly Dictionary<string, Timer> ms_Timers = new Dictionary<string, Timer>();
    private static readonly List<Timer> ms_Ticking = new List<Timer>();
    private static TimerManager ms_Runner;

    private static void Add(Timer timer)
    {
        if (string.IsNullOrEmpty(timer.name))
            return;
        ms_Timers[timer.name] = timer;
        if (ms_Runner == null)
        {
            GameObject go = new GameObject("TimerManager");
            DontDestroyOnLoad(go);
            ms_Runner = go.AddComponent<TimerManager>();
        }
    }

    /// <summary>Fires once, delay seconds from now.</summary>
    public static void AddDelayTimer(string name, float delay, TimerManagerHandler handler, params object[] args)
    {
        Add(new Timer { name = name, interval = delay, handler = handler, args = args });
    }

    /// <summary>Fires every interval seconds (every frame for 0) until destroyed.</summary>
    public static void AddTimerRepeat(string name, float interval, TimerManagerHandler handler, params object[] args)
    {
        Add(new Timer { name = name, interval = interval, repeat = true, handler = handler, args = args });
    }

    /// <summary>Same as AddTimerRepeat: the first call comes one interval from now.</summary>
    public static void AddTimer(string name, float interval, TimerManagerHandler handler, params object[] args)
    {
        AddTimerRepeat(name, interval, handler, args);
    }

    /// <summary>Counts count seconds down, calling back now and after each second down to 0.</summary>
    public static void AddTimerCount(string name, float count, TimerManagerCountHandler handler, params object[] args)
    {
        Timer timer = new Timer { name = name, interval = 1f, isCount = true, count = Mathf.Max(0, Mathf.CeilToInt(count)), countHandler = handler, args = args };
        Add(timer);
        Fire(timer);
        if (timer.count <= 0 && ms_Timers.TryGetValue(name, out Timer now) && now == timer)
            ms_Timers.Remove(name);
    }

    /// <summary>
    /// Replaces the callback of a running timer. A count timer then calls it with the seconds left
    /// as the first argument, followed by its own arguments.
    /// </summary>
    public static void RefreshTimer(string name, TimerManagerHandler handler)
    {
        Timer timer;
        if (name != null && ms_Timers.TryGetValue(name, out timer))
        {
            timer.handler = handler;
            timer.countHandler = null;
        }
    }

    public static bool IsHaveTimer(string name)
    {
        return name != null && ms_Timers.ContainsKey(name);
    }

    public static void Destroy(string name)
    {
        if (name != null)
            ms_Timers.Remove(name);
    }

    public static void ClearTimerWithPrefix(string prefix)
    {
        if (prefix == null)
            return;
        List<string> names = new List<string>();
        foreach (string key in ms_Timers.Keys)
            if (key.StartsWith(prefix))
                names.Add(key);
        foreach (string key in names)
            ms_Timers.Remove(key);
    }

    public static void ClearTimer()
    {
        ms_Timers.Clear();
    }

    private static void Fire(Timer timer)
    {
        try
        {
            if (timer.isCount)
            {
                if (timer.countHandler != null)
                    timer.countHandler(timer.count, timer.args ?? new object[0]);
                else if (timer.handler != null)
                {
                    object[] args = new object[(timer.args == null ? 0 : timer.args.Length) + 1];
                    args[0] = timer.count;
                    if (timer.args != null)
                        timer.args.CopyTo(args, 1);
                    timer.handler(args);
                }
            }
            else if (timer.handler != null)
            {
                timer.handler(timer.args ?? new object[0]);
            }
        }
        catch (System.Exception e)
        {
            LogSystem.LogError("TimerManager timer '", timer.name, "' failed: ", e.ToString());
        }
    }

    private void Update()
    {
        if (ms_Runner != this)
            return;
        float dt = Time.deltaTime;
        ms_Ticking.Clear();
        ms_Ticking.AddRange(ms_Timers.Values);
        for (int i = 0; i < ms_Ticking.Count; i++)
        {
            Timer timer = ms_Ticking[i];
            Timer current;
            if (!ms_Timers.TryGetValue(timer.name, out current) || current != timer)
                continue;
            timer.elapsed += dt;
            if (timer.elapsed < timer.interval)
                continue;
            if (timer.isCount)
            {
                timer.elapsed -= timer.interval;
                timer.count--;
                if (timer.count <= 0)
                {
                    timer.count = 0;
                    ms_Timers.Remove(timer.name);
                }
                Fire(timer);
            }
            else if (timer.repeat)
            {
                timer.elapsed = timer.interval > 0f ? timer.elapsed - timer.interval : 0f;
                Fire(timer);
            }
            else
            {
                ms_Timers.Remove(timer.name);
                Fire(timer);
            }
        }
        ms_Ticking.Clear();
    }

    private void OnDestroy()
    {
        if (ms_Runner == this)
            ms_Runner = null;
    }
}
