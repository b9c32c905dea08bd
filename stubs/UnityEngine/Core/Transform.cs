// Stand-in for the Unity engine: Transform (the object tree, local/world maths) and RectTransform (UI rectangles).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_localPosition; set { m_localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_localRotation; set { m_localRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => m_localScale; set { m_localScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public bool hasChanged { get; set; }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? m : m_parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
        public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { rotation = r; position = p; }
        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index)
        {
            // On a placeholder tree (missing art) the children asked for by index are blank ones, as Find makes paths.
            while (m_GameObject.m_placeholder && index >= m_children.Count && index >= 0) FindPath("Child" + m_children.Count, true);
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: cannot parent an object to itself or its child"); return; }
            var go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            Detach();
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else if (!go.m_isAsset) Engine.AddRoot(this);
            if (p != null) go.m_isAsset = p.m_GameObject.m_isAsset;
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                if (p != null) { var ps = p.lossyScale; m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
                else m_localScale = ws;
            }
            hasChanged = true;
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(go, nowActive);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.RemoveRoot(this);
            m_parent = null;
        }
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        List<Transform> Siblings => m_parent != null ? m_parent.m_children : Engine.RootList(this);
        public int GetSiblingIndex() { var s = Siblings; return s == null ? 0 : s.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Child by name or path "a/b/c" (inactive children too); on a placeholder tree a missing path is created blank.</summary>
        public Transform Find(string name) => FindPath(name, m_GameObject.m_placeholder);
        [Obsolete] public Transform FindChild(string name) => Find(name);

        internal Transform FindPath(string path, bool create)
        {
            if (path == null) return null;
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..") next = t.m_parent;
                else foreach (var c in t.m_children) if (!c.m_destroyed && c.name == part) { next = c; break; }
                if (next == null)
                {
                    if (!create || !t.m_GameObject.m_placeholder) return null;
                    var go = new GameObject(part, t.m_GameObject.m_isAsset, true);
                    go.layer = t.m_GameObject.layer;
                    go.m_transform.SetParent(t, false);
                    next = go.m_transform;
                }
                t = next;
            }
            return t;
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (var c in m_children.ToArray())
                foreach (var d in c.Subtree()) yield return d;
        }

        /// <summary>Takes the place of another transform on the same GameObject (Transform to RectTransform).</summary>
        internal void TakeOver(Transform old)
        {
            m_localPosition = old.m_localPosition; m_localRotation = old.m_localRotation; m_localScale = old.m_localScale;
            m_parent = old.m_parent;
            var sib = m_parent != null ? m_parent.m_children : Engine.RootList(old);
            if (sib != null) { int i = sib.IndexOf(old); if (i >= 0) sib[i] = this; }
            m_children.AddRange(old.m_children);
            foreach (var c in m_children) c.m_parent = this;
            old.m_children.Clear();
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>No layout pass runs, so the anchored position is the local x/y.</summary>
        public Vector2 anchoredPosition
        {
            // Unity measures this from the anchors' reference point in the parent rectangle, so it
            // equals the local x/y only where that point sits at the parent's pivot; here anchors
            // and parent size never affect it.
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
        public Vector3 anchoredPosition3D { get => m_localPosition; set => localPosition = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        /// <summary>
        /// A parent that is not a RectTransform gives the screen size here, where Unity uses a zero
        /// size, so stretched anchors on such an object widen rect and change
        /// SetSizeWithCurrentAnchors in this stub but not in Unity.
        /// </summary>
        Vector2 ParentSize => m_parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (anchorMin != anchorMax) size += Vector2.Scale(ParentSize, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var s = sizeDelta;
            float parent = axis == Axis.Horizontal ? ParentSize.x * (anchorMax.x - anchorMin.x) : ParentSize.y * (anchorMax.y - anchorMin.y);
            s[(int)axis] = size - parent;
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var a = anchorMin; a[axis] = end ? 1 : 0; anchorMin = a;
            a = anchorMax; a[axis] = end ? 1 : 0; anchorMax = a;
            var s = sizeDelta; s[axis] = size; sizeDelta = s;
            var p = anchoredPosition; p[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis]; anchoredPosition = p;
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            // A null array or one shorter than four throws here; Unity logs an error and returns
            // without writing, and GetWorldCorners inherits the same difference.
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }
        /// <summary>
        /// Empty here, because nothing is cached and rect is recomputed on each read; in Unity this
        /// call forces the RectTransform's internal data to update.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
    public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
}
