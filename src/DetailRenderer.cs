using UnityEngine;

/// <summary>Draws a scene's grass (detail) layer. Scenes without a detail layer have none.</summary>
public class DetailRenderer
{
    /// <summary>Grass density, from the image quality setting.</summary>
    public static float detailDensity = 1f;
    /// <summary>Whether grass bends around moving units.</summary>
    public static bool dynamicDetail;

    /// <summary>Rebuilds the grass around <paramref name="center"/> within <paramref name="range"/> at <paramref name="density"/>; a scene without grass has none to build.</summary>
    public void BuildMesh(Vector3 center, int range, float density)
    {
    }

    /// <summary>Bends the grass around <paramref name="pos"/>; there are no blades to bend in this layer.</summary>
    public void AddTurbulence(Vector3 pos, float radius, float strength)
    {
    }
}
