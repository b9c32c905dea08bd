using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Service locator: one object per type. Components register themselves with Set (usually in
/// Awake); Get returns the registered object or creates one on first use: a plain class with its
/// default constructor, a component on a new GameObject named after the type that survives scene
/// loads.
/// </summary>
public class Instance
{
    private static readonly Dictionary<Type, object> ms_Instances = new Dictionary<Type, object>();

    protected Instance() { }

    public static T Get<T>()
    {
        object obj;
        if (ms_Instances.TryGetValue(typeof(T), out obj) && !IsDead(obj))
            return (T)obj;
        T created = Create<T>();
        ms_Instances[typeof(T)] = created;
        return created;
    }

    public static void Set<T>(T obj)
    {
        ms_Instances[typeof(T)] = obj;
    }

    public static bool Contains<T>()
    {
        object obj;
        return ms_Instances.TryGetValue(typeof(T), out obj) && !IsDead(obj);
    }

    public static void Clean<T>()
    {
        ms_Instances.Remove(typeof(T));
    }

    /// <summary>Writes the registered types to the log.</summary>
    public static void Print()
    {
        foreach (KeyValuePair<Type, object> pair in ms_Instances)
            LogSystem.Log("[Instance] ", pair.Key.FullName, IsDead(pair.Value) ? " (destroyed)" : string.Empty);
    }

    private static bool IsDead(object obj)
    {
        UnityEngine.Object uobj = obj as UnityEngine.Object;
        return obj == null || (!ReferenceEquals(uobj, null) && uobj == null);
    }

    private static T Create<T>()
    {
        Type type = typeof(T);
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = new GameObject(type.Name);
            UnityEngine.Object.DontDestroyOnLoad(go);
            object comp = go.GetComponent(type);
            if (comp == null || (comp is UnityEngine.Object && (UnityEngine.Object)comp == null))
                comp = go.AddComponent(type);
            return (T)comp;
        }
        return (T)Activator.CreateInstance(type, true);
    }
}
