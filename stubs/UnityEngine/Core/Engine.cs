// Stand-in for the Unity engine: the player loop (messages, coroutines, Invoke, destroy queue) that Headless.Host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Step runs one frame of the scene loop in this order: pending Start calls, fixed steps,
    /// Update, resumed coroutines, Invoke calls, LateUpdate, end-of-frame coroutines, due destroys,
    /// then pruning of destroyed scripts and finished coroutines. Script messages are looked up by
    /// reflection once per type and cached. Every call goes through Call, which logs a thrown
    /// exception and returns null, so the loop carries on past a failing script. Activation,
    /// enabling and destruction all pass through Activate, Deactivate, EnabledChanged and
    /// DestroyNow, which keep each MonoBehaviour's awoken, enabled and started flags matched to its
    /// object's active state. Each coroutine is a stack of nested enumerators, resumed in the phase
    /// that matches what it last yielded.
    /// </summary>
    internal static class Engine
    {
        internal sealed class InvokeEntry { public string method; public float time, rate; public int minFrame; }

        /// <summary>The script messages a MonoBehaviour type answers (private or public, declared anywhere below MonoBehaviour).</summary>
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
            public static Messages For(Type t)
            {
                if (s_cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"),
                    Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"), FixedUpdate = Find(t, "FixedUpdate"),
                    OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                };
                s_cache[t] = m;
                return m;
            }
            static MethodInfo Find(Type t, string name)
            {
                foreach (var mi in Candidates(t, name)) if (mi.GetParameters().Length == 0) return mi;
                return null;
            }
        }

        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static MethodInfo[] Candidates(Type t, string name)
        {
            if (s_methods.TryGetValue((t, name), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
                foreach (var mi in x.GetMethods(AllInstance))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 && !l.Exists(o => o.GetBaseDefinition() == mi.GetBaseDefinition())) l.Add(mi);
            return s_methods[(t, name)] = l.ToArray();
        }

        internal static readonly List<Transform> s_roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> s_invokers = new HashSet<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static bool s_inEndOfFrame;
        static float s_fixedAccum;

        // ---- scene ----
        internal static void AddRoot(Transform t) { if (!s_roots.Contains(t)) s_roots.Add(t); }
        internal static void RemoveRoot(Transform t) { s_roots.Remove(t); }
        internal static List<Transform> RootList(Transform t) => s_roots.Contains(t) ? s_roots : null;
        internal static List<GameObject> Roots
        {
            get { var l = new List<GameObject>(); foreach (var t in s_roots) if (!t.m_GameObject.m_destroyed) l.Add(t.m_GameObject); return l; }
        }
        internal static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
        {
            foreach (var r in s_roots.ToArray())
                foreach (var go in Walk(r, includeInactive)) yield return go;
        }
        static IEnumerable<GameObject> Walk(Transform t, bool includeInactive)
        {
            var go = t.m_GameObject;
            if (go.m_destroyed || (!includeInactive && !go.m_activeSelf)) yield break;
            yield return go;
            foreach (var c in t.m_children.ToArray())
                foreach (var d in Walk(c, includeInactive)) yield return d;
        }

        // ---- calling scripts ----
        internal static object Call(Object target, MethodInfo mi, object[] args = null)
        {
            if (mi == null) return null;
            try { return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }
        static bool Accepts(MethodInfo mi, object value)
        {
            var ps = mi.GetParameters();
            if (ps.Length == 0) return true;
            var pt = ps[0].ParameterType;
            return value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value);
        }
        static MethodInfo Pick(Type t, string name, object value)
        {
            MethodInfo none = null;
            foreach (var mi in Candidates(t, name))
            {
                if (mi.GetParameters().Length == 1 && Accepts(mi, value)) return mi;
                if (mi.GetParameters().Length == 0) none = none ?? mi;
            }
            return none;
        }
        internal static object CallByName(MonoBehaviour mb, string name, object value)
        {
            var mi = Pick(mb.GetType(), name, value);
            if (mi == null) { Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " couldn't be found."); return null; }
            return Call(mb, mi, mi.GetParameters().Length == 1 ? new[] { value } : null);
        }
        /// <summary>SendMessage: every script on an active object with a method of that name (0 or 1 parameter).</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                var mi = Pick(mb.GetType(), name, value);
                if (mi == null) continue;
                any = true;
                Call(mb, mi, mi.GetParameters().Length == 1 ? new[] { value } : null);
            }
            return any;
        }

        // ---- life cycle ----
        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_registered) return;
            mb.m_registered = true;
            mb.m_messages = Messages.For(mb.GetType());
            s_behaviours.Add(mb);
        }
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            Register(mb);
            if (mb.m_GameObject.activeInHierarchy) Activate(mb);
        }
        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, mb.m_messages.Awake);
                if (mb.m_destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.m_enabled && !mb.m_onEnabled)
            {
                mb.m_onEnabled = true;
                Call(mb, mb.m_messages.OnEnable);
                if (!mb.m_started) s_startQueue.Add(mb);
            }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Call(mb, mb.m_messages.OnDisable);
            }
            StopCoroutines(mb, c => true);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_awoken || mb.m_destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_onEnabled)
            {
                mb.m_onEnabled = true;
                Call(mb, mb.m_messages.OnEnable);
                if (!mb.m_started) s_startQueue.Add(mb);
            }
            else if (!mb.m_enabled && mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Call(mb, mb.m_messages.OnDisable);
            }
        }
        /// <summary>The object's activeInHierarchy flipped: Awake/OnEnable or OnDisable down the active part of its tree.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var list = new List<MonoBehaviour>();
            Gather(go.m_transform, list, true);
            foreach (var mb in list)
            {
                if (nowActive) Activate(mb);
                else Deactivate(mb);
            }
        }
        static void Gather(Transform t, List<MonoBehaviour> list, bool top)
        {
            if ((!top && !t.m_GameObject.m_activeSelf) || t.m_GameObject.m_destroyed) return;
            foreach (var c in t.m_GameObject.m_components) if (c is MonoBehaviour mb && !mb.m_destroyed) list.Add(mb);
            foreach (var ch in t.m_children) Gather(ch, list, false);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }
        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                foreach (var t in go.m_transform.Subtree())
                    foreach (var c in t.m_GameObject.m_components.ToArray())
                        if (c is MonoBehaviour mb) { Retire(mb); if (mb.m_awoken) Call(mb, mb.m_messages.OnDestroy); }
                foreach (var t in go.m_transform.Subtree())
                {
                    foreach (var c in t.m_GameObject.m_components) c.m_destroyed = true;
                    t.m_GameObject.m_destroyed = true;
                }
                go.m_transform.Detach();
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    Retire(mb);
                    if (mb.m_awoken) Call(mb, mb.m_messages.OnDestroy);
                }
                c.m_destroyed = true;
                c.m_GameObject?.m_components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so) so.Destroyed();
                obj.m_destroyed = true;
            }
        }
        static void Retire(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            mb.m_invokes.Clear();
            mb.m_onEnabled = false;
        }

        // ---- coroutines ----
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Async }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            owner.m_coroutines.Add(c);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in owner.m_coroutines.ToArray())
                if (which(c)) Finish(c);
        }
        static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_owner.m_coroutines.Remove(c);
        }
        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                if (c.m_stack.Count == 0) { Finish(c); return; }
                var top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_owner); Finish(c); return; }
                if (c.m_done) return;
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                int frame = Time.frameCount;
                c.m_minFrame = frame + 1;
                switch (y)
                {
                    case IEnumerator nested: c.m_stack.Push(nested); continue;
                    case Coroutine other: if (other.m_done) continue; c.m_wait = Wait.Routine; c.m_waitObj = other; return;
                    case WaitForSeconds w: c.m_wait = Wait.Seconds; c.m_until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.m_wait = Wait.EndOfFrame; c.m_minFrame = s_inEndOfFrame ? frame + 1 : frame; return;
                    case WaitForFixedUpdate _: c.m_wait = Wait.Fixed; return;
                    case AsyncOperation op: c.m_wait = Wait.Async; c.m_waitObj = op; return;
                    default: c.m_wait = Wait.Frame; return;
                }
            }
        }
        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in s_coroutines.ToArray())
                if (!c.m_done && ready(c)) Advance(c);
        }
        static bool ReadyInUpdate(Coroutine c)
        {
            if (Time.frameCount < c.m_minFrame && c.m_wait != Wait.Routine) return false;
            switch (c.m_wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.time >= c.m_until;
                case Wait.Routine: return ((Coroutine)c.m_waitObj).m_done;
                case Wait.Async: return ((AsyncOperation)c.m_waitObj).isDone;
                default: return false;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (mb.m_destroyed) return;
            mb.m_invokes.Add(new InvokeEntry { method = method, time = Time.time + Math.Max(0f, time), rate = rate, minFrame = Time.frameCount + 1 });
            s_invokers.Add(mb);
        }
        static void RunInvokes()
        {
            foreach (var mb in new List<MonoBehaviour>(s_invokers))
            {
                if (mb.m_destroyed || mb.m_invokes.Count == 0) { s_invokers.Remove(mb); continue; }
                if (!mb.m_GameObject.activeInHierarchy) continue;
                foreach (var e in mb.m_invokes.ToArray())
                {
                    if (e.time > Time.time || Time.frameCount < e.minFrame || !mb.m_invokes.Contains(e)) continue;
                    if (e.rate > 0f) e.time += e.rate; else mb.m_invokes.Remove(e);
                    CallByName(mb, e.method, null);
                    if (mb.m_destroyed) break;
                }
            }
        }

        // ---- the frame ----
        internal static void Step(float dt)
        {
            Time.Advance(dt);
            RunStarts();
            if (Time.fixedDeltaTime > 0f)
            {
                s_fixedAccum += Time.deltaTime;
                // At most ten fixed steps run per frame, and any surplus stays in the accumulator
                // for later frames. Unity instead bounds catch-up by clamping the frame's delta
                // with Time.maximumDeltaTime.
                for (int n = 0; s_fixedAccum >= Time.fixedDeltaTime && n < 10; n++)
                {
                    s_fixedAccum -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    RunPhase(m => m.FixedUpdate);
                    ResumeCoroutines(c => c.m_wait == Wait.Fixed && Time.frameCount >= c.m_minFrame);
                }
            }
            RunPhase(m => m.Update);
            ResumeCoroutines(ReadyInUpdate);
            RunInvokes();
            RunPhase(m => m.LateUpdate);
            s_inEndOfFrame = true;
            try { ResumeCoroutines(c => c.m_wait == Wait.EndOfFrame && Time.frameCount >= c.m_minFrame); }
            finally { s_inEndOfFrame = false; }
            FlushDestroyQueue();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 16 && s_startQueue.Count > 0; pass++)
            {
                var list = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_started || !mb.m_onEnabled || mb.m_destroyed) continue;
                    mb.m_started = true;
                    if (Call(mb, mb.m_messages.Start) is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }
        static void RunPhase(Func<Messages, MethodInfo> pick)
        {
            foreach (var mb in s_behaviours.ToArray())
            {
                if (!mb.m_started || !mb.m_onEnabled || mb.m_destroyed) continue;
                var mi = pick(mb.m_messages);
                if (mi != null) Call(mb, mi);
            }
        }
        static void FlushDestroyQueue()
        {
            for (int pass = 0; pass < 8 && s_destroyQueue.Count > 0; pass++)
            {
                var due = s_destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) break;
                s_destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        /// <summary>Destroys the scene's objects except DontDestroyOnLoad ones (a scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (var t in s_roots.ToArray())
                if (!t.m_GameObject.m_dontDestroy) DestroyNow(t.m_GameObject);
            Time.ResetLevelTime();
        }
        /// <summary>The program's end, as Unity's quit: OnApplicationQuit to the scripts of active objects, Application.quitting,
        /// then every object destroyed (OnDisable, OnDestroy). Unity sets no order among the objects; this takes the roots
        /// down last made first, so an OnDestroy still finds what was made before its object (the UI root's closing panels
        /// reach the first-person camera, made before it).</summary>
        internal static void Quit()
        {
            foreach (var go in AllSceneObjects(false)) Send(go, "OnApplicationQuit", null);
            Application.RaiseQuitting();
            var roots = s_roots.ToArray();
            Array.Reverse(roots);
            foreach (var t in roots) DestroyNow(t.m_GameObject);
        }
        internal static void Reset()
        {
            foreach (var t in s_roots.ToArray()) DestroyNow(t.m_GameObject);
            s_roots.Clear(); s_behaviours.Clear(); s_startQueue.Clear(); s_coroutines.Clear();
            s_invokers.Clear(); s_destroyQueue.Clear(); s_fixedAccum = 0f;
            Time.Reset();
        }
    }
}
