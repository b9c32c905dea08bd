// Stand-in for DOTween (DG.Tweening): the DOTween entry class and the hidden driver that advances every tween each frame.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenDriver driver;

        /// <summary>Creates the driver now instead of on the first tween.</summary>
        public static void Init()
        {
            EnsureDriver();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(() => getter(), v => setter(v), endValue, duration, Mathf.LerpUnclamped));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(() => getter(), v => setter(v), endValue, duration,
                (a, b, t) => (int)System.Math.Round(a + (b - a) * t)));
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Add(new TweenerCore<long>(() => getter(), v => setter(v), endValue, duration,
                (a, b, t) => (long)System.Math.Round(a + (b - a) * (double)t)));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Kills every running tween whose target or id is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            tweens.RemoveAll(t => t.killed);
            return count;
        }

        public static bool IsTweening(object targetOrId)
        {
            // Only the target is matched here, unlike DOTween, whose IsTweening also matches a
            // tween's id, so a tween tagged with SetId is not found by that id.
            foreach (Tween t in tweens)
                if (!t.killed && Equals(t.target, targetOrId)) return true;
            return false;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            EnsureDriver();
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        static void EnsureDriver()
        {
            if (driver != null) return;
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenDriver>();
        }

        internal static void UpdateAll(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                // A tween whose Unity target was destroyed stops silently, as in DOTween's safe mode.
                if (t.target is Object o && o == null)
                {
                    t.killed = true;
                    continue;
                }
                try
                {
                    t.Update(dt);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("DOTween: tween stopped after an exception: " + e);
                    t.killed = true;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    /// <summary>Hidden object that drives all tweens from Time.deltaTime.</summary>
    internal sealed class DOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            DOTween.UpdateAll(Time.deltaTime);
        }
    }
}
