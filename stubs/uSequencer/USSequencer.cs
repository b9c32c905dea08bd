// Stand-in for uSequencer (cut-scene sequencer): the sequencer that plays timed events and the event base class and attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaVan
{
    [AttributeUsage(AttributeTargets.Class)]
    public class USequencerEventAttribute : Attribute
    {
        public string EventPath { get; }

        public USequencerEventAttribute(string eventPath)
        {
            EventPath = eventPath;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class USequencerFriendlyNameAttribute : Attribute
    {
        public string FriendlyName { get; }

        public USequencerFriendlyNameAttribute(string friendlyName)
        {
            FriendlyName = friendlyName;
        }
    }

    /// <summary>An event on a sequence: fired once at FireTime, then processed until FireTime + Duration.</summary>
    public abstract class USEventBase : MonoBehaviour
    {
        public float FireTime;
        public float Duration;
        [SerializeField] GameObject affectedObject;

        /// <summary>The object the event acts on; this event's own object when none is set.</summary>
        public GameObject AffectedObject
        {
            get { return affectedObject != null ? affectedObject : gameObject; }
            set { affectedObject = value; }
        }

        public abstract void FireEvent();

        /// <summary>deltaTime is the time since FireTime.</summary>
        public abstract void ProcessEvent(float deltaTime);
    }

    /// <summary>Plays the USEventBase components under it on its own clock, from 0 to Duration.</summary>
    public class USSequencer : MonoBehaviour
    {
        public float Duration = 10f;
        public Action<USSequencer> PlaybackFinished;
        public Action<USSequencer> PlaybackStopped;

        readonly HashSet<USEventBase> fired = new HashSet<USEventBase>();
        USEventBase[] events = new USEventBase[0];
        bool playing;

        public float RunningTime { get; private set; }

        public bool IsPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            if (playing) return;
            events = GetComponentsInChildren<USEventBase>(true);
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        /// <summary>Rewinds to 0 and reports PlaybackStopped.</summary>
        public void Stop()
        {
            playing = false;
            RunningTime = 0f;
            fired.Clear();
            PlaybackStopped?.Invoke(this);
        }

        void Update()
        {
            if (!playing) return;
            RunningTime = Mathf.Min(RunningTime + Time.deltaTime, Duration);
            foreach (USEventBase e in events)
            {
                if (e == null || RunningTime < e.FireTime) continue;
                if (fired.Add(e)) e.FireEvent();
                if (RunningTime <= e.FireTime + e.Duration) e.ProcessEvent(RunningTime - e.FireTime);
            }
            if (RunningTime < Duration) return;
            playing = false;
            PlaybackFinished?.Invoke(this);
        }
    }
}
