using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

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

    /// <summary>The T (component, Transform or GameObject) of the child at path (see Child) under parent (or under go when parent is null), or null.</summary>
    public static T FindChild<T>(this GameObject go, string path, GameObject parent = null) where T : class
    {
        if (parent != null)
            go = parent;
        return go == null ? null : As<T>(Child(go.transform, path));
    }

    /// <summary>The child at path, else the descendant so named at any depth (the panels name deep art by its name alone: "FunctionBtns", "CollectBtn"), else what Find gives.</summary>
    static Transform Child(Transform t, string path)
    {
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).name == path)
                return t.GetChild(i);
        return FindRecursively(t, path) ?? t.Find(path);
    }

    public static T FindChild<T>(this Component c, string path, GameObject parent = null) where T : class
    {
        return FindChild<T>(c == null ? null : c.gameObject, path, parent);
    }

    /// <summary>The child GameObject at path under parent (or under go when parent is null), or null.</summary>
    public static GameObject FindChild(this GameObject go, string path, GameObject parent = null)
    {
        return FindChild<GameObject>(go, path, parent);
    }

    public static GameObject FindChild(this Component c, string path, GameObject parent = null)
    {
        return FindChild<GameObject>(c, path, parent);
    }

    /// <summary>Puts t under parent (keeping its local values, or its world place with worldPositionStays); toZero also resets position, rotation and scale.</summary>
    public static void AttachTo(this Transform t, Transform parent, bool toZero = false, bool worldPositionStays = false)
    {
        if (t == null)
            return;
        t.SetParent(parent, worldPositionStays);
        if (toZero)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }

    public static void AttachTo(this GameObject go, Transform parent, bool toZero = false)
    {
        if (go != null)
            AttachTo(go.transform, parent, toZero);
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

    public static GameObject FindRecursively(this GameObject go, string name, bool isPath = false)
    {
        Transform t = go == null ? null : FindRecursively(go.transform, name, isPath) ?? go.transform.Find(name); // Find: a missing prefab's blank tree makes the child
        return t != null ? t.gameObject : null;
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
        return FindRecursively(go, name);
    }

    /// <summary>The first descendant whose tag is tag, depth first, or null.</summary>
    public static Transform FindTag(this Transform t, string tag)
    {
        for (int i = 0; t != null && i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.CompareTag(tag))
                return child;
            Transform deep = FindTag(child, tag);
            if (deep != null)
                return deep;
        }
        return null;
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

    /// <summary>
    /// UIBase.BindButton for a button: replaces the click listeners with the action, then the
    /// click sound, the scale pulse and, with coolTime above 0, a lock of coolTime seconds.
    /// </summary>
    public static void BindButton(this Button btn, UnityAction action, UIBase.ButtonAniType type = UIBase.ButtonAniType.shake, float coolTime = 0f)
    {
        if (btn == null)
            return;
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(action);
        btn.onClick.AddListener(delegate { SoundControl.PlayUIAudio(118); });
        btn.onClick.AddListener(delegate { UIBase.ScaleButton(btn, type); });
        if (coolTime > 0)
        {
            string timerName = "CoolButtonExt_" + (++ms_CoolButtonIndex);
            btn.onClick.AddListener(delegate
            {
                btn.interactable = false;
                TimerManager.AddDelayTimer(timerName, coolTime, args => { if (btn != null) btn.interactable = true; });
            });
        }
    }

    private static int ms_CoolButtonIndex;

    public static void BindToggle(this Toggle toggle, UnityAction<bool> action, bool isClear = true)
    {
        if (isClear)
            toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(action);
    }

    public static bool BindProp(this CGameObject obj, string prop, BindCallBackDelelage callback, bool FirstCall = true)
    {
        return BindPropManager.BindProp(obj, prop, callback, FirstCall);
    }

    public static bool UnBindProp(this CGameObject obj, string prop, BindCallBackDelelage callback)
    {
        return BindPropManager.UnBindProp(obj, prop, callback);
    }

    public static int IntParse(this string text, int defValue = 0)
    {
        return UtilTools.IntParse(text, defValue);
    }

    public static string RedString(this string str)
    {
        return LabelTool.RedString(str);
    }

    public static string GreenString(this string str)
    {
        return LabelTool.GreenString(str);
    }

    public static string BlueString(this string str)
    {
        return LabelTool.BlueString(str);
    }

    public static string GetBigNum(this int num)
    {
        return UtilsProp.GetBigNum(num);
    }

    public static DateTime ConvertSecsToDateTime(this long seconds)
    {
        return UtilTools.ConvertSecsToDateTime(seconds);
    }

    public static string ConvertSecsToMinute(this int seconds)
    {
        return UtilTools.ConvertSecsToMinute(seconds);
    }

    public static bool FloatEqual(this float v1, float v2)
    {
        return Galletro.Client.Core.Util.Tools.FloatEqual(v1, v2);
    }

    public static bool DoubleEqual(this double v1, double v2)
    {
        return Galletro.Client.Core.Util.Tools.DoubleEqual(v1, v2);
    }
}
