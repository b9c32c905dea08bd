using UnityEngine;

/// <summary>The terrain object of a scene, holding the terrain data it was made from.</summary>
public class LODTerrain : MonoBehaviour
{
    public LODTerrainData terrainData;

    public static LODTerrain CreateTerrainGameObject(LODTerrainData data)
    {
        GameObject go = new GameObject("LODTerrain");
        LODTerrain terrain = go.AddComponent<LODTerrain>();
        terrain.terrainData = data ?? new LODTerrainData();
        return terrain;
    }
}
