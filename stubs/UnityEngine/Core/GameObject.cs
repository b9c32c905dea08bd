// Stand-in for the Unity engine: GameObject (components, active state, tags, Find, placeholders for missing art).
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// GameObject keeps its components in a list that starts with its Transform. Objects that are
    /// not assets are registered with Engine as scene roots. SetActive and AddComponent report
    /// changes to Engine so that lifecycle messages follow. Lookups skip destroyed components, and
    /// searches above or below the object walk the Transform's parent and child links.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        /// <summary>Part of a loaded asset (prefab), not of the scene: no messages, not found by Find.</summary>
        internal bool m_isAsset;
        /// <summary>Stands in for missing art: Find of a path creates it, GetComponent adds the component.</summary>
        internal bool m_placeholder;
        /// <summary>Script classes (by name) that this placeholder's art does not carry, the code adding them itself: GetComponent does not add these.</summary>
        internal HashSet<string> m_absent;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset, bool placeholder)
        {
            this.name = name;
            m_isAsset = asset;
            m_placeholder = placeholder;
            m_transform = placeholder ? new RectTransform() : new Transform();
            m_transform.m_GameObject = this;
            m_components.Add(m_transform);
            if (!asset) Engine.AddRoot(m_transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// There is no range check here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any string is accepted here, and null or empty becomes Untagged. Unity throws for a tag
        /// not defined in the project, and its CompareTag and FindGameObjectWithTag also reject
        /// such tags; here they only compare strings.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string t) => m_tag == t;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_GameObject.m_activeSelf || t.m_GameObject.m_destroyed) return false;
                return !m_isAsset;
            }
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActiveChanged(this, now);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform)) return MakeRectTransform();
            for (var t = type; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI" || t == typeof(Canvas)) { MakeRectTransform(); break; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && GetComponentRaw(t) == null && !t.IsAbstract) AddComponent(t);
            // DisallowMultipleComponent is not checked, so a second copy of such a script is
            // added, where Unity refuses it.
            var c = (Component)Construct(type);
            c.m_GameObject = this;
            m_components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        /// <summary>Unity makes a script even when its class declares only constructors with parameters
        /// (the game's panels take a name): the one with fewest parameters is called with default values.</summary>
        static object Construct(Type type)
        {
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, true);
            var ctor = type.GetConstructors(flags).OrderBy(k => k.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
        }

        internal RectTransform MakeRectTransform()
        {
            if (m_transform is RectTransform rt) return rt;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.TakeOver(m_transform);
            m_components[m_components.IndexOf(m_transform)] = rt;
            m_transform.m_destroyed = true;
            m_transform = rt;
            return rt;
        }

        internal Component GetComponentRaw(Type type)
        {
            foreach (var c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        /// <summary>The component as the missing art would carry it: a scroll view has its Viewport/Content, as Unity's Scroll View.</summary>
        Component AddForArt(Type type)
        {
            var c = AddComponent(type);
            if (c is UI.ScrollRect scroll && scroll.content == null)
            {
                scroll.viewport = m_transform.Find("Viewport") as RectTransform;
                scroll.content = m_transform.Find("Viewport/Content") as RectTransform;
            }
            return c;
        }
        bool AutoAdds(Type t) => m_placeholder && !m_destroyed && Addable(t) && (m_absent == null || !m_absent.Contains(t.Name));
        static bool Addable(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var c = GetComponentRaw(type);
            // A missing component is added here only on a placeholder, while Unity's GetComponent
            // returns null and never adds one.
            if (c == null && AutoAdds(type)) c = AddForArt(type);
            return c;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var c = FindInChildren(m_transform, type, includeInactive);
            if (c == null && AutoAdds(type)) c = AddForArt(type);
            return c;
        }
        static Component FindInChildren(Transform t, Type type, bool includeInactive)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset) return null;
            if (!includeInactive && go.m_isAsset && !go.m_activeSelf) return null;
            var c = go.GetComponentRaw(type);
            if (c != null) return c;
            foreach (var ch in t.m_children.ToArray())
            {
                c = FindInChildren(ch, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in CollectInChildren(typeof(T), includeInactive)) results.Add((T)(object)c);
        }
        public Component[] GetComponentsInChildren(Type type) => CollectInChildren(type, false).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => CollectInChildren(type, includeInactive).ToArray();
        List<Component> CollectInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(m_transform, type, includeInactive, l);
            return l;
        }
        static void Collect(Transform t, Type type, bool includeInactive, List<Component> l)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.m_activeSelf) return;
            foreach (var c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            foreach (var ch in t.m_children) Collect(ch, type, includeInactive, l);
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy && !m_isAsset) continue;
                var c = t.m_GameObject.GetComponentRaw(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var l = new List<T>();
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy && !m_isAsset) continue;
                foreach (var c in t.m_GameObject.m_components) if (!c.m_destroyed && c is T x) l.Add(x);
            }
            return l.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= Engine.Send(t.m_GameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var t in m_transform.Subtree()) any |= Engine.Send(t.m_GameObject, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        /// <summary>By name among active scene objects, or by path ("a/b/c", "/root/child") from the roots.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (var r in Engine.Roots)
                {
                    if (r.name != first || !r.m_activeSelf) continue;
                    var t = i < 0 ? r.transform : r.transform.FindPath(path.Substring(i + 1), false);
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (var go in Engine.AllSceneObjects(false)) if (go.name == name) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.AllSceneObjects(false)) if (go.m_tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.AllSceneObjects(false)) if (go.m_tag == tag) l.Add(go);
            return l.ToArray();
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Unity's CreatePrimitive builds the real shape and adds a matching collider. Here the
            // mesh is a new one carrying only the type's name, and no collider is added.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }
}
