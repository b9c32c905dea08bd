// Stand-in for DOTween (DG.Tweening): tween, tweener and sequence objects, advanced each frame by DOTween's driver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    /// <summary>
    /// Base of every tween. Time runs from 0 to duration per loop, after an optional delay; loops
    /// of -1 never end. Completed tweens are killed (and leave the driver) unless inside a Sequence.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float position;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal bool started;
        internal bool completed;
        internal bool killed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);

        /// <summary>Called by the driver with the frame's delta time.</summary>
        internal void Update(float dt)
        {
            if (killed) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(position + dt);
        }

        /// <summary>Moves to a time (delay excluded), applies the value and fires the callbacks.</summary>
        internal void Goto(float time)
        {
            if (killed) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float full = FullDuration;
            bool done = time >= full;
            position = done ? full : time;

            int loop;
            float t;
            if (duration <= 0f)
            {
                loop = Math.Max(loops, 1) - 1;
                t = 1f;
            }
            else
            {
                loop = (int)(position / duration);
                t = (position - loop * duration) / duration;
                if (loop > 0 && t == 0f && done)
                {
                    loop--;
                    t = 1f;
                }
            }
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(backwards ? 1f - t : t);

            onUpdate?.Invoke();
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
                if (owner == null) killed = true;
            }
        }

        internal float Eased(float t)
        {
            if (easeCurve != null) return easeCurve.Evaluate(t);
            return EaseFunctions.Evaluate(ease, t);
        }

        /// <summary>Reads start values the first time the tween runs.</summary>
        internal virtual void Startup() { }

        /// <summary>t is the un-eased position in the current loop, 0..1.</summary>
        internal abstract void Apply(float t);

        /// <summary>With complete, jumps to the end first (firing OnComplete); infinite loops just stop.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0) Goto(FullDuration);
            killed = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        internal abstract void SetFrom();
    }

    /// <summary>A tweener over one value of type T, read and written through getter/setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        T startValue;
        T endValue;

        public TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (!isFrom) startValue = getter();
        }

        internal override void SetFrom()
        {
            isFrom = true;
            startValue = endValue;
            endValue = getter();
            setter(startValue);
        }

        internal override void Apply(float t)
        {
            setter(lerp(startValue, endValue, Eased(t)));
        }
    }

    /// <summary>Tweens placed on a timeline; they play under the sequence's own clock.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        float lastAppendedAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            lastAppendedAt = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastAppendedAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.owner != null) return this;
            DOTween.Remove(t);
            t.owner = this;
            float at = atPosition + t.delay;
            children.Add(new KeyValuePair<float, Tween>(at, t));
            if (t.loops >= 0) duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastAppendedAt = duration;
            duration += interval;
            return this;
        }

        internal override void Apply(float t)
        {
            float time = Eased(t) * duration;
            foreach (var child in children)
            {
                if (time >= child.Key || child.Value.started)
                    child.Value.Goto(Math.Max(0f, time - child.Key));
            }
        }
    }
}
