using UnityEngine;

/// <summary>Settings of a scene's terrain as its scene file gives them (defaults for an empty scene).</summary>
public class TerrainConfig
{
    public Vector3 cameraPosition;
    public Vector3 cameraLocalEulerAngles;
    public bool enableCulling = true;
    public bool isShowAll;
    public int weather;

    /// <summary>True when the floor <paramref name="floor"/> (0 = ground) is marked walkable.</summary>
    public static bool GetWalkMarkForY(int floor)
    {
        return floor >= 0;
    }
}
