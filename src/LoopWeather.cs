using UnityEngine;

/// <summary>Keeps the looping weather effects around the object they follow (the local player).</summary>
public static class LoopWeather
{
    /// <summary>The transform the weather follows; null when there is none (the player left).</summary>
    public static Transform target;

    public static void SetTarget(Transform trans)
    {
        target = trans;
    }
}
