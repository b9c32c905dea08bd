using UnityEngine;

/// <summary>
/// One terrain splat texture: the path it was loaded from, the texture, and its tiling (xy) and
/// offset (zw).
/// </summary>
public class Splat
{
    public string key;
    public Texture2D texture;
    public Vector4 tilingOffset;
}
