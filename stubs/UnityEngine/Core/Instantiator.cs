// Stand-in for the Unity engine: Instantiate as a deep copy of an object tree, its components and their field values.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree: every component is cloned field by field; references to objects inside the
    /// copied tree are re-pointed to their copies; arrays, generic collections, UnityEvents and [Serializable]
    /// classes are copied; other class instances are shared; delegates bound to copied objects are re-bound.
    /// </summary>
    internal static class Instantiator
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                var copy = original.CloneInternal();
                copy.NewId();
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                FixFields(copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }
            var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo.m_transform, m);
            foreach (var v in new List<object>(m.Values)) if (v is Component c && !(c is Transform)) FixFields(c, m);
            var go = root.m_GameObject;
            go.name = srcGo.name + "(Clone)";
            if (pos.HasValue) { root.m_localPosition = pos.Value; root.m_localRotation = rot.Value; }
            else if (parent == null || worldSpace)
            {
                var s = srcGo.m_transform;
                root.m_localPosition = s.position; root.m_localRotation = s.rotation; root.m_localScale = s.lossyScale;
            }
            foreach (var t in root.Subtree()) t.m_GameObject.m_isAsset = false;
            if (parent != null)
            {
                go.m_isAsset = true;
                root.SetParent(parent, pos.HasValue || worldSpace);
            }
            else
            {
                Engine.AddRoot(root);
                if (go.activeInHierarchy) Engine.ActiveChanged(go, true);
            }
            return original is GameObject ? (Object)go : (Object)m[original];
        }

        static Transform CopyTree(Transform src, Dictionary<object, object> map)
        {
            var sg = src.m_GameObject;
            var go = new GameObject(sg.name, true, sg.m_placeholder);
            go.m_activeSelf = sg.m_activeSelf; go.tag = sg.tag; go.layer = sg.layer; go.isStatic = sg.isStatic;
            go.m_absent = sg.m_absent;
            map[sg] = go;
            Transform t = go.m_transform;
            if (src is RectTransform srt)
            {
                var rt = go.MakeRectTransform();
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
                t = rt;
            }
            t.m_localPosition = src.m_localPosition; t.m_localRotation = src.m_localRotation; t.m_localScale = src.m_localScale;
            map[src] = t;
            foreach (var c in sg.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)c.CloneInternal();
                nc.NewId();
                nc.m_GameObject = go;
                if (nc is MonoBehaviour mb)
                {
                    mb.m_awoken = mb.m_onEnabled = mb.m_started = mb.m_registered = false;
                    mb.m_coroutines = new List<Coroutine>();
                    mb.m_invokes = new List<Engine.InvokeEntry>();
                    Engine.Register(mb);
                }
                go.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.m_children)
            {
                if (ch.m_destroyed) continue;
                var nt = CopyTree(ch, map);
                nt.m_parent = t;
                t.m_children.Add(nt);
            }
            return t;
        }

        // ---- field copying ----
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_plain = new Dictionary<Type, bool>();
        static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            // Each instance field is copied here, whether public, private, [SerializeField] or
            // [NonSerialized]; Unity's Instantiate copies a component through serialization, so
            // fields it does not serialize are not carried into the clone there.
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!Plain(f.FieldType)) l.Add(f);
            return s_fields[type] = l.ToArray();
        }
        /// <summary>True for types whose values hold no references (copied as they are).</summary>
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsPointer) return true;
            if (!t.IsValueType) return false;
            if (s_plain.TryGetValue(t, out var p)) return p;
            s_plain[t] = true;
            p = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!Plain(f.FieldType)) { p = false; break; }
            return s_plain[t] = p;
        }
        static bool DeepCopied(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsArray) return false;
            string ns = t.Namespace ?? "";
            // Generic collections such as Dictionary and HashSet are deep-copied into the clone
            // here, though Unity does not serialize them and so does not copy them on Instantiate.
            if (ns == "System.Collections.Generic" || ns.StartsWith("UnityEngine.Events")) return true;
            if (ns.StartsWith("System") || ns.StartsWith("Microsoft")) return false;
            return t.IsSerializable;
        }

        internal static void FixFields(object obj, Dictionary<object, object> map)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                var nv = Copy(v, map);
                if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType) f.SetValue(obj, nv);
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (Plain(t)) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : v;
            if (map.TryGetValue(v, out var done)) return done;
            // Plain C# delegates are carried over and re-bound to the copies here, whereas Unity
            // does not serialize them and a clone does not receive them.
            if (v is Delegate d) return Rebind(d, map);
            if (t.IsValueType) { FixFields(v, map); return v; }
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                if (a.Rank == 1 && !Plain(t.GetElementType()))
                    for (int i = 0; i < na.Length; i++)
                    {
                        var e = na.GetValue(i);
                        var ne = Copy(e, map);
                        if (!ReferenceEquals(e, ne) || (e != null && e.GetType().IsValueType)) na.SetValue(ne, i);
                    }
                return na;
            }
            // A non-serializable class instance is shared between original and clone here; Unity
            // would not copy such a field at all.
            if (!DeepCopied(t)) return v;
            var copy = s_memberwise.Invoke(v, null);
            map[v] = copy;
            FixFields(copy, map);
            return copy;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            bool changed = false;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (part.Target is Object o && map.TryGetValue(o, out var nt))
                {
                    try { p = Delegate.CreateDelegate(part.GetType(), nt, part.Method); changed = true; } catch (ArgumentException) { }
                }
                result = Delegate.Combine(result, p);
            }
            return changed ? result : d;
        }
    }
}
