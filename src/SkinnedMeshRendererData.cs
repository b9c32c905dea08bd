/*
 * Wraps one SkinMeshInfo for a specific character. Bones are resolved to that character's
 * transforms when the object is constructed. The geometry getters return the shared info's own
 * arrays, and they return null when no info was given.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinnedMeshRendererData
{
    public Transform[] bones;
    public string matName;
    public Material mat;

    /// <summary>
    /// 缓存数据内容
    /// </summary>
    [NonSerialized]
    private SkinMeshInfo baseInfo = null;
    
    public SkinnedMeshRendererData()
    {
    }

    /// <summary>
    /// When the component is null, nothing is set, so bones, matName and every getter stay null.
    /// Otherwise oriInfo must not be null.
    /// </summary>
    public SkinnedMeshRendererData(CharacterCombineCustom ccc, SkinMeshInfo oriInfo)
    {
        if (ccc == null)
            return;
        baseInfo = oriInfo;
        matName = oriInfo.matName;
        // Entry i here matches bone index i in the info's weights. CombineSkinMesh relies on that
        // when it offsets indices by earlier parts' bone counts.
        bones = ccc.GetBones(oriInfo.bones);
    }

    public string meshRendererName
    {
        get
        {
            return baseInfo != null ? baseInfo.meshRendererName : null;
        }
    }

    public MineBoneWeightData[] weights
    {
        get
        {
            return baseInfo != null ? baseInfo.weights : null;
        }
    }

    public Matrix4x4[] bindPoses
    {
        get
        {
            return baseInfo != null ? baseInfo.bindPoses : null;
        }
    }

    public int[] tris
    {
        get
        {
            return baseInfo != null ? baseInfo.tris : null;
        }
    }

    public Vector3[] verts
    {
        get
        {
            return baseInfo != null ? baseInfo.verts : null;
        }
    }

    public Vector3[] norms
    {
        get
        {
            return baseInfo != null ? baseInfo.norms : null;
        }
    }

    public Vector2[] uvs
    {
        get
        {
            return baseInfo != null ? baseInfo.uvs : null;
        }
    }
}
