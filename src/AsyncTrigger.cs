using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deferred calls run by UpdateFrameTrigger, which GameUnity calls once a frame (LateUpdate).
/// A frame trigger fires after the given number of further updates (0 = the next update); a time
/// trigger fires once its seconds have passed. A named time trigger replaces one of the same name.
/// </summary>
public static class AsyncTrigger
{
    public delegate void TriggerHandler(params object[] args);

    private class Trigger
    {
        public string name;
        public int frames;
        public float time;
        public bool byTime;
        public TriggerHandler handler;
        public object[] args;
    }

    private static readonly List<Trigger> ms_Triggers = new List<Trigger>();

    public static void CreateFrameTrigger(int frames, TriggerHandler handler, params object[] args)
    {
        if (handler != null)
            ms_Triggers.Add(new Trigger { frames = frames, handler = handler, args = args });
    }

    public static void CreateTimeTrigger(string name, float seconds, TriggerHandler handler, params object[] args)
    {
        if (handler == null)
            return;
        if (!string.IsNullOrEmpty(name))
            ms_Triggers.RemoveAll(t => t.name == name);
        ms_Triggers.Add(new Trigger { name = name, time = seconds, byTime = true, handler = handler, args = args });
    }

    public static void UpdateFrameTrigger()
    {
        if (ms_Triggers.Count == 0)
            return;
        float dt = Time.deltaTime;
        Trigger[] triggers = ms_Triggers.ToArray();
        for (int i = 0; i < triggers.Length; i++)
        {
            Trigger t = triggers[i];
            bool due;
            if (t.byTime)
            {
                t.time -= dt;
                due = t.time <= 0f;
            }
            else
            {
                due = t.frames <= 0;
                t.frames--;
            }
            if (!due || !ms_Triggers.Remove(t))
                continue;
            try
            {
                t.handler(t.args ?? new object[0]);
            }
            catch (System.Exception e)
            {
                LogSystem.LogError("AsyncTrigger callback failed: ", e.ToString());
            }
        }
    }
}
