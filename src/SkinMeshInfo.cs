/*
 * Serializable geometry and skinning arrays for one part renderer. Bones are stored by name and
 * resolved later against a character's bone map.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinMeshInfo
{
    public string meshRendererName;
    public string matName;
    public MineBoneWeightData[] weights;
    public string[] bones;
    public Matrix4x4[] bindPoses;
    public int[] tris;
    public Vector3[] verts;
    public Vector3[] norms;
    public Vector2[] uvs;
}
