// Stand-in for the Unity engine: Animator, legacy Animation, audio and particles as plain state holders (states advance with Time, nothing moves or sounds).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class Motion : Object { }
    public class AnimationClip : Motion
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) { var l = new List<AnimationEvent>(events) { evt }; events = l.ToArray(); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        /// <summary>The controller's parameters (none unless an asset file provides them).</summary>
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name]
        {
            // A name with no override gives null here, while Unity's indexer returns the original
            // clip when nothing overrides it.
            get => m_overrides.TryGetValue(name, out var c) ? c : null;
            set => m_overrides[name] = value;
        }
        public AnimationClip this[AnimationClip clip] { get => clip == null ? null : this[clip.name]; set { if (clip != null) this[clip.name] = value; } }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;
        public int fullPathHash => m_Path;
        public int nameHash => m_Path;
        public int shortNameHash => m_Name;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        /// <summary>
        /// Fixed at 1 here; Unity reports the multiplier taken from the state's speed parameter.
        /// </summary>
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Path; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    /// <summary>Keeps parameters and the state last played per layer; a state lasts one second of game time
    /// (times speed), so normalizedTime reaches 1 after that. No state machine runs and no behaviours exist;
    /// a layer nothing played is in the controller's default state (m_DefaultState, named by a placeholder prefab's layout) from its first query.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        readonly Dictionary<int, (int hash, float start)> m_states = new Dictionary<int, (int, float)>();
        RuntimeAnimatorController m_controller;
        [SerializeField] string m_DefaultState;

        /// <summary>
        /// The hash is computed differently from Unity's, so ids taken from real Unity won't match
        /// parameters or states set by name here; null gives 0, which GetCurrentAnimatorStateInfo
        /// reads as no state.
        /// </summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set => m_controller = value; }
        public bool isInitialized => m_controller != null && gameObject.activeInHierarchy;
        public bool hasBoundPlayables => false;
        public float speed { get; set; } = 1f;
        public bool fireEvents { get; set; } = true;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        /// <summary>
        /// One layer is reported whatever the controller holds, yet Play and
        /// GetCurrentAnimatorStateInfo keep a state for any layer index given.
        /// </summary>
        public int layerCount => 1;
        public bool isHuman => false;
        public Avatar avatar { get; set; }
        public AnimatorControllerParameter[] parameters => m_controller != null ? m_controller.parameters : new AnimatorControllerParameter[0];
        public int parameterCount => parameters.Length;

        T Get<T>(int id) => m_params.TryGetValue(id, out var v) && v is T t ? t : default;
        /// <summary>
        /// Any name is accepted here, even one the controller lacks, which Unity warns about; a
        /// trigger is never consumed by a transition and stays true until ResetTrigger or Rebind.
        /// </summary>
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_params[id] = false;
        public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_params[id] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, where Unity moves
        /// toward it over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_params[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
        /// <summary>
        /// The state takes effect at once rather than on the next Animator update as in Unity;
        /// layer -1 maps to 0 and any hash is accepted. The start is backdated: speed 2 and
        /// normalizedTime 0.5 at time 10 give start 9.75, and a query at 10 reads (10 - 9.75) * 2 =
        /// 0.5.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = 0f;
            m_states[Math.Max(0, layer)] = (stateNameHash, Time.time - normalizedTime / Math.Max(0.0001f, Math.Abs(speed)));
        }
        /// <summary>
        /// No transition is made: the switch is immediate and the duration is ignored, so
        /// IsInTransition stays false.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) => Play(stateNameHash, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) => Play(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_states.ContainsKey(layerIndex) && !string.IsNullOrEmpty(m_DefaultState)) Play(m_DefaultState, layerIndex);
            m_states.TryGetValue(layerIndex, out var s);
            // Length is always 1 and tag and loop stay unset; the current speed scales all elapsed
            // time, so changing speed rescales time already played.
            return new AnimatorStateInfo { m_Name = s.hash, m_Path = s.hash, m_Length = 1f, m_Speed = speed, m_NormalizedTime = s.hash == 0 ? 0f : (Time.time - s.start) * speed };
        }
        /// <summary>
        /// The next state, clip infos, layer weights and behaviours are fixed empty or neutral
        /// values, and SetLayerWeight is ignored.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public bool IsInTransition(int layerIndex) => false;
        public float GetLayerWeight(int layerIndex) => 1f;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];
        public void Rebind() { m_params.Clear(); m_states.Clear(); }
        /// <summary>
        /// Does nothing here; state time comes only from Time.time, so stepping by hand does not
        /// advance it as in Unity.
        /// </summary>
        public void Update(float deltaTime) { }
        /// <summary>
        /// True for any layer and id, where Unity checks the controller.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => true;
    }
    public class Avatar : Object { }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimationState animationState { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Hermite curve through the keys, clamped at both ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Curve = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => (Keyframe[])m_Curve.Clone(); set { m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); } }
        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];
        /// <summary>
        /// Stored but ignored by Evaluate, which clamps past both ends; Unity loops or ping-pongs
        /// there when these say so.
        /// </summary>
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        /// <summary>
        /// A key at a time already used is added again here; Unity's AddKey refuses it and returns
        /// -1.
        /// </summary>
        public int AddKey(Keyframe key) { var l = new List<Keyframe>(m_Curve) { key }; keys = l.ToArray(); return Array.IndexOf(m_Curve, key); }
        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1; while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    public sealed class AnimationState
    {
        internal float m_start;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        /// <summary>
        /// time is not advanced while playing and stays 0 after Play, as does normalizedTime;
        /// Animation.isPlaying measures elapsed time from m_start instead.
        /// </summary>
        public float time { get; set; }
        public float length => clip != null ? clip.length : 1f;
        public float normalizedTime { get => time / length; set => time = value * length; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
    }

    /// <summary>Legacy Animation: clips by name; Play marks the state playing until its length has passed (unless it loops).</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        AnimationState m_current;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public int GetClipCount() => m_states.Count;

        public AnimationState this[string name] => m_states.Find(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
        }
        public void RemoveClip(string clipName) => m_states.RemoveAll(s => s.name == clipName);
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool Play() => clip != null ? Play(clip.name) || PlayClip(clip) : m_states.Count > 0 && Play(m_states[0].name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            Start(s);
            return true;
        }
        bool PlayClip(AnimationClip c) { AddClip(c, c.name); return Play(c.name); }
        /// <summary>
        /// PlayMode is ignored: starting a state does not disable the one before, though only the
        /// latest counts for isPlaying.
        /// </summary>
        void Start(AnimationState s) { m_current = s; s.enabled = true; s.time = 0f; s.m_start = Time.time; }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
        /// <summary>
        /// Plays at once instead of after the current state ends, and returns the state itself
        /// rather than a queued copy as Unity does.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
        public void Stop() { foreach (var s in m_states) s.enabled = false; m_current = null; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; if (m_current == s) m_current = null; }
        public void Sample() { }
        public bool IsPlaying(string name) => isPlaying && m_current.name == name;
        public bool isPlaying
        {
            get
            {
                if (m_current == null || !m_current.enabled) return false;
                var wm = m_current.wrapMode == WrapMode.Default ? wrapMode : m_current.wrapMode;
                if (wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever) return true;
                return (Time.time - m_current.m_start) * m_current.speed < m_current.length;
            }
        }
        public IEnumerator GetEnumerator() => m_states.ToArray().GetEnumerator();
    }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
    }
    /// <summary>Plays silently: isPlaying stays true until Stop, or until the clip's length has passed when it does not loop.</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_start = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerPause { get; set; }
        public float time { get => m_start < 0 ? 0f : Time.time - m_start; set => m_start = Time.time - value; }
        /// <summary>
        /// With no clip or a zero-length clip this stays true until Stop, whereas Unity plays
        /// nothing without a clip; pitch does not shorten it. A 3-second clip played at time 5
        /// reads true until 8.
        /// </summary>
        public bool isPlaying => m_start >= 0f && (loop || clip == null || clip.length <= 0f || Time.time - m_start < clip.length);
        public void Play() => m_start = Time.time;
        /// <summary>
        /// The delay is ignored and play starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => m_start = Time.time + delay;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() => m_start = -1f;
        /// <summary>
        /// Pause equals Stop here, so UnPause restarts from 0 instead of resuming where it paused.
        /// </summary>
        public void Pause() => m_start = -1f;
        public void UnPause() => Play();
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Emits nothing: Play/Stop/Clear change the state that callers read; a non-looping system stops after its duration.</summary>
    public sealed class ParticleSystem : Component
    {
        float m_start = -1f;
        bool m_paused;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startDelay { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float simulationSpeed { get => playbackSpeed; set => playbackSpeed = value; }
        public int maxParticles { get; set; } = 1000;
        public int particleCount => 0;
        public float time { get => m_start < 0 ? 0f : Time.time - m_start; set { if (m_start >= 0) m_start = Time.time - value; } }
        /// <summary>
        /// A non-looping system counts as playing for duration plus startLifetime, e.g. 5 + 5 = 10
        /// seconds; startDelay and playbackSpeed do not change this.
        /// </summary>
        public bool isPlaying => m_start >= 0f && !m_paused && (loop || Time.time - m_start < duration + startLifetime);
        public bool isPaused => m_paused;
        public bool isStopped => !isPlaying && !m_paused;
        public bool isEmitting => isPlaying;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            // Resuming keeps the old start, so time spent paused still counts toward the duration,
            // unlike Unity, whose paused system stops advancing.
            if (!m_paused || m_start < 0) m_start = Time.time;
            m_paused = false;
            if (withChildren) foreach (var p in Children()) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_start = -1f; m_paused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { m_paused = true; if (withChildren) foreach (var p in Children()) p.Pause(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Simulate changes neither time nor state here, unlike Unity, which fast-forwards the
        /// system.
        /// </summary>
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }
        /// <summary>
        /// withChildren is ignored and only this system's isPlaying is read; Unity also counts live
        /// particles and children.
        /// </summary>
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
}
