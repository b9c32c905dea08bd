using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's helpers on engine objects: finding children by path or name, attaching to a
/// parent, layers and tags of a whole tree, and small component helpers.
/// </summary>
public static class Extensions
{
    private static T As<T>(Transform t) where T : class
    {
        if (t == null)
            return null;
        if (typeof(T) == typeof(GameObject))
            return t.gameObject as T;
        if (typeof(T) == typeof(Transform))
            return t as T;
        return t.GetComponent(typeof(T)) as T;
    }

    /// <summary>The T (component, Transform or GameObject) of the child at path, or null.</summary>
    public static T FindChild<T>(this GameObject go, string path) where T : class
    {
        return go == null ? null : As<T>(go.transform.Find(path));
    }

    public static T FindChild<T>(this Component c, string path) where T : class
    {
        return c == null ? null : As<T>(c.transform.Find(path));
    }

    /// <summary>The child GameObject at path, or null.</summary>
    public static GameObject FindChild(this GameObject go, string path)
    {
        return FindChild<GameObject>(go, path);
    }

    public static GameObject FindChild(this Component c, string path)
    {
        return FindChild<GameObject>(c, path);
    }

    /// <summary>The child at path under parent (or under go when parent is null).</summary>
    public static GameObject FindChild(this GameObject go, string path, GameObject parent)
    {
        return FindChild<GameObject>(parent != null ? parent : go, path);
    }

    /// <summary>Puts t under parent (keeping its local values); toZero also resets position, rotation and scale.</summary>
    public static void AttachTo(this Transform t, Transform parent, bool toZero = false)
    {
        if (t == null)
            return;
        t.SetParent(parent, false);
        if (toZero)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }

    /// <summary>Sets the layer of go and its children (with includeInactive false, inactive children are left out).</summary>
    public static void SetLayerRecursively(this GameObject go, int layer, bool includeInactive = true)
    {
        if (go == null)
            return;
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject child = t.GetChild(i).gameObject;
            if (includeInactive || child.activeSelf)
                SetLayerRecursively(child, layer, includeInactive);
        }
    }

    /// <summary>Sets the tag of go and its children, except objects that carry exceptTag.</summary>
    public static void SetTagRecusively(this GameObject go, string tag, string exceptTag = null)
    {
        if (go == null)
            return;
        if (exceptTag == null || go.tag != exceptTag)
            go.tag = tag;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
            SetTagRecusively(t.GetChild(i).gameObject, tag, exceptTag);
    }

    /// <summary>The first descendant named name (or at the path name when isPath), depth first.</summary>
    public static Transform FindRecursively(this Transform t, string name, bool isPath = false)
    {
        if (t == null || string.IsNullOrEmpty(name))
            return null;
        if (isPath)
        {
            Transform found = t.Find(name);
            if (found != null)
                return found;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
                return child;
            Transform deep = FindRecursively(child, name, isPath);
            if (deep != null)
                return deep;
        }
        return null;
    }

    public static Transform FindRecursively(this GameObject go, string name, bool isPath = false)
    {
        return go == null ? null : FindRecursively(go.transform, name, isPath);
    }

    /// <summary>The first descendant whose name contains part.</summary>
    public static Transform FindRecursivelyLike(this Transform t, string part)
    {
        if (t == null)
            return null;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name.Contains(part))
                return child;
            Transform deep = FindRecursivelyLike(child, part);
            if (deep != null)
                return deep;
        }
        return null;
    }

    public static Transform FindRecursivelyLike(this GameObject go, string part)
    {
        return go == null ? null : FindRecursivelyLike(go.transform, part);
    }

    /// <summary>All descendants whose name contains part.</summary>
    public static List<Transform> FindChildsLike(this Transform t, string part)
    {
        List<Transform> result = new List<Transform>();
        if (t == null)
            return result;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name.Contains(part))
                result.Add(child);
            result.AddRange(FindChildsLike(child, part));
        }
        return result;
    }

    /// <summary>The first descendant GameObject named name, or null.</summary>
    public static GameObject FindFirstChildWithName(this GameObject go, string name)
    {
        Transform t = FindRecursively(go, name);
        return t != null ? t.gameObject : null;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        return comp != null ? comp : go.AddComponent<T>();
    }

    public static T GetOrAddComponent<T>(this Component c) where T : Component
    {
        return GetOrAddComponent<T>(c.gameObject);
    }

    /// <summary>Shows the image greyed out (or normal again).</summary>
    public static void Grey(this Image image, bool grey)
    {
        if (image != null)
            image.color = grey ? Color.gray : Color.white;
    }

    /// <summary>Destroys the object through DestroyUtils (into the pool when bCacheObject).</summary>
    public static void GameDestory(this Object obj, bool bCacheObject = false, string poolName = null)
    {
        DestroyUtils.GameDestory(obj, bCacheObject, poolName);
    }
}
