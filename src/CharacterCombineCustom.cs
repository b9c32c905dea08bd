/*
 * Merges a character's separate part meshes (head, body, one or two weapon pieces) into one
 * SkinnedMeshRenderer on this GameObject, and feeds the combined material the textures and values
 * from each part's own material. ChangeSkinMesh fills fixed part slots in datas. Combine checks
 * the body renderer's shader, builds the material array and queues this component with
 * CharacterCombineControl. OnStartCombine then receives a SkinMeshCombineData buffer, and
 * CombineSkinMesh appends each part's skinning data to it while part materials load through
 * LoadMat. Mesh building and material copying may finish in either order, and OnFinishCombine
 * completes only after both, setting doneState to 2. DeleteCombine undoes the merge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterCombineCustom : MonoBehaviour
{
    /// <summary>
    /// Chooses the material layout in SetMats: MainRole renders the overlay material plus the
    /// combined one, Other renders only the combined material.
    /// </summary>
    public enum RoleTypeForCombine
    {
        MainRole = 0,
        Other    = 1,
    }

    /// <summary>
    /// 皮肤特效类型
    /// </summary>
    public enum CombineShaderType
    {
        /// <summary>
        /// Fade is set only through ChangeToFadeMat. SetCombineShaderType picks one of the four
        /// rim-light values from the body material's shader name, and that value decides which
        /// properties SetMatData copies.
        /// </summary>
        Fade = 0,
        RimLight = 1,
        RimLightWithMetallic = 2,
        RimLightWithSpecular = 3,
        RimLightWithNormalMap = 4,
    }

    /// <summary>
    /// DeleteCombine invokes this with each part's cached material. While it is unassigned, nothing
    /// is released.
    /// </summary>
    public static Action<UnityEngine.Object> DestroyCache;
    /// <summary>
    /// Loads a material by path and reports the result through the callback. When unassigned,
    /// CombineSkinMesh marks the material side as finished at once, and combineMat keeps whatever
    /// properties it already has.
    /// </summary>
    public static Action<string, AssetCallBack> LoadMat;

    #region 材质属性
    /// <summary>
    /// Body材质拷贝
    /// </summary>
    public Material bodyMat = null;
    /// <summary>
    /// Hair材质拷贝
    /// </summary>
    public Material hairMat = null;
    /// <summary>
    /// Weapon材质拷贝
    /// </summary>
    public Material weaponMat = null;
    /// <summary>
    /// 覆盖材质颜色
    /// </summary>
    public Color overLayColor = new Color32(38, 109, 248, 255);
    /// <summary>
    /// 皮肤特效类型
    /// </summary>
    private CombineShaderType effectType = CombineShaderType.RimLight;
    /// <summary>
    /// 骨骼名字集合
    /// </summary>
    public List<string> boneNames = new List<string>();
    /// <summary>
    /// 骨骼集合
    /// </summary>
    public List<Transform> bones = new List<Transform>();
    /// <summary>
    /// 骨骼名字和骨骼Transform映射
    /// </summary>
    private Dictionary<string, Transform> boneTransMap = null;
    /// <summary>
    /// 处理中的数据
    /// </summary>
    private SkinnedMeshRendererData[] datas;
    /// <summary>
    /// 处理中的Set
    /// </summary>
    private List<SkinMeshInfoSet> sets = null;
    private string headSetName;
    private string bodySetName;
    private string weaponSetName;
    private bool headChange;
    private bool bodyChange;
    private bool weaponChange;
    /// <summary>
    /// 材质列表
    /// </summary>
    private Material[] materials;
    /// <summary>
    /// 覆盖材质
    /// </summary>
    private Material overlayMat;
    /// <summary>
    /// 合并材质
    /// </summary>
    private Material combineMat;
    /// <summary>
    /// 透明材质
    /// </summary>
    private Material fadeMat;
    #endregion

    #region 数据属性
    /// <summary>
    /// 组合后mesh
    /// </summary>
    private Mesh mesh = null;
    /// <summary>
    /// 合并状态
    /// </summary>
    [HideInInspector]
    public int doneState = -1;
    /// <summary>
    /// 角色类型,用于选择Material属性
    /// </summary>
    private RoleTypeForCombine roleType = RoleTypeForCombine.Other;
    /// <summary>
    /// 组合信息
    /// </summary>
    private SkinMeshCombineData smcdata = null;
    /// <summary>
    /// 组合回调
    /// </summary>
    private Action callbackFunc = null;
    #endregion

    #region 原来的数据
    /// <summary>
    /// Captured in Awake, inactive children included. They are disabled when Combine starts and
    /// enabled again only by DeleteCombine(true).
    /// </summary>
    private SkinnedMeshRenderer[] oriSkinnedMeshRenderers;
    /// <summary>
    /// The merged renderer is added to this GameObject itself, not to a child.
    /// </summary>
    private SkinnedMeshRenderer combineSkinnedMeshRenderer;
    #endregion

    /// <summary>
    /// The mesh path and the asynchronous material path each set one of these flags.
    /// OnFinishCombine does nothing until both are true.
    /// </summary>
    private bool finishCombineMesh = false;
    private bool finishResetMat = false;

    private static Dictionary<string, int> drx;
    
    /// <summary>
    /// datas gets one slot per child skinned renderer, but AddData writes fixed slots 0 to 3. With
    /// only two renderers, for example, weapon data is never stored and HasWeapon stays false. The
    /// colour assignment replaces any value serialized in the inspector.
    /// </summary>
    private void Awake()
    {
        overLayColor = new Color32(38, 109, 248, 255);
        oriSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        datas = new SkinnedMeshRendererData[oriSkinnedMeshRenderers.Length];

        InitBoneTransMap();
    }

    /// <summary>
    /// Releases the mesh and the overlay and combine materials this component created with new
    /// Material, and drops the pending callback so it cannot fire after destruction.
    /// </summary>
    private void OnDestroy()
    {
        finishCombineMesh = false;
        finishResetMat = false;
        smcdata = null;
        doneState = -1;
        DestroyImmediate(mesh);
        callbackFunc = null;
        if (overlayMat != null)
        {
            DestroyImmediate(overlayMat);
        }
        overlayMat = null;
        if (combineMat != null)
        {
            DestroyImmediate(combineMat);
        }
        combineMat = null;
    }
    
    /// <summary>
    /// 初始化骨骼和骨骼名映射
    /// </summary>
    private void InitBoneTransMap()
    {
        // boneNames and bones are parallel lists. If they differ in length, the map stays null and
        // GetBones returns null.
        if (boneNames == null || bones == null || boneNames.Count != bones.Count)
        {
            return;
        }
        if (boneTransMap == null)
        {
            boneTransMap = new Dictionary<string, Transform>(boneNames.Count);
        }
        for (int i = 0; i < boneNames.Count; i++)
        {
            // When two bones share a name, the first one wins, and later transforms with that name
            // cannot be reached by name.
            if (!boneTransMap.ContainsKey(boneNames[i]))
            {
                boneTransMap.Add(boneNames[i], bones[i]);
            }
        }
    }

    /// <summary>
    /// 通过骨骼名组获得骨骼
    /// </summary>
    /// <param name="boneNames"></param>
    /// <returns></returns>
    public Transform[] GetBones(string[] boneNames)
    {
        // The map is built lazily. SaveBoneNames nulls it so that it is rebuilt here from the new
        // lists.
        if (boneTransMap == null)
        {
            InitBoneTransMap();
        }
        if (boneTransMap != null)
        {
            Transform[] boneTrans = new Transform[boneNames.Length];
            Transform bone = null;
            for (int i = 0; i < boneNames.Length; i++)
            {
                // Names that are not found leave a null entry at that index. The result therefore
                // has the same length and order as the input, so position i still matches bone
                // index i in the part's weights.
                if (boneTransMap.TryGetValue(boneNames[i], out bone))
                {
                    boneTrans[i] = bone;
                }
            }
            return boneTrans;
        }

        return null;
    }

    /// <summary>
    /// 更改皮肤部件
    /// </summary>
    /// <param name="set"></param>
    /// <param name="part"></param>
    public void ChangeSkinMesh(SkinMeshInfoSet set, string part)
    {
        // The set is kept in sets so that OnFinishCombine can report it to
        // CharacterCombineControl.UpdateCacheQue. Each info becomes a SkinnedMeshRendererData
        // whose bone names are resolved against this character's map.
        if (set == null)
        {
            return;
        }
        if (sets == null)
        {
            sets = new List<SkinMeshInfoSet>();
        }
        sets.Add(set);
        SkinnedMeshRendererData[] partDatas = new SkinnedMeshRendererData[set.infos.Count];
        for (int i = 0; i < set.infos.Count; i++)
        {
            partDatas[i] = new SkinnedMeshRendererData(this, set.infos[i]);
        }
        AddData(partDatas, part);
    }

    /// <summary>
    /// 添加数据
    /// </summary>
    /// <param name="dataArray"></param>
    /// <param name="part"></param>
    private void AddData(SkinnedMeshRendererData[] dataArray, string part)
    {
        if (datas == null || dataArray == null)
        {
            return;
        }
        // Slot layout: 0 is head, 1 is body, 2 and 3 are weapon pieces. Head and body take only
        // the first element. Weapon takes up to two, if datas is long enough. Any other part name
        // is ignored.
        switch (part)
        {
            case "Head":
                datas[0] = dataArray[0];
                break;
            case "Body":
                datas[1] = dataArray[0];
                break;
            case "Weapon":
                if (datas.Length < 3)
                {
                    break;
                }
                datas[2] = dataArray[0];
                if (datas.Length > 3 && dataArray.Length > 1)
                {		
                    datas[3] = dataArray[1];
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 变更骨骼结构
    /// </summary>
    /// <param name="root"></param>
    public void SaveBoneNames(Transform root)
    {
        // The new lists replace the old ones, and the map is cleared so GetBones rebuilds it from
        // them.
        boneTransMap = null;
        boneNames = new List<string>();
        bones = new List<Transform>();
        // Walks the hierarchy depth-first, parent before children. For root with children A (which
        // has child A1) and B, the names come out as root, A, A1, B.
        FindRecursively(root);
    }

    /// <summary>
    /// With real true, switches to the fade material. With false, returns to rim light and
    /// re-derives the variant from bodyMat's shader. In both cases it rebuilds the material array,
    /// puts it on the merged renderer, and copies properties again. It returns fadeMat, which stays
    /// null if the fade branch of SetMats never ran.
    /// </summary>
    public Material ChangeToFadeMat(bool real)
    {
        if (real)
        {
            effectType = CombineShaderType.Fade;
        }
        else
        {
            effectType = CombineShaderType.RimLight;
            if (bodyMat != null)
            {
                SetCombineShaderType(bodyMat);
            }
        }
        SetMats();
        if (combineSkinnedMeshRenderer != null)
        {
            combineSkinnedMeshRenderer.sharedMaterials = materials;
        }
        SetMatData();
        return fadeMat;
    }

    #region 合并和删除Mesh

    /// <summary>
    /// 合并skin MeshRenderer
    /// </summary>
    public void Combine(RoleTypeForCombine type = RoleTypeForCombine.MainRole, Action callback = null)
    {
        // Runs only from the idle state -1. While the combine is queued (0), combining (1) or done
        // (2), calls are ignored until DeleteCombine resets the state to -1.
        if (doneState > -1)
        {
            return;
        }
        doneState = 0;
        // The load callbacks in CombineSkinMesh fill only empty slots, so old copies must be
        // cleared first for the new ones to be taken.
        bodyMat = null;
        hairMat = null;
        weaponMat = null;
        roleType = type;
        callbackFunc = callback;
        mesh = new Mesh();

        // Also disables every original renderer. The overlay and combine materials are created
        // once and then reused across combines.
        SetCombineShaderType();
        if (overlayMat == null)
        {
            overlayMat = new Material(CookShaders.Find("Custom/CharacterCombineOverlay"));
        }
        if (combineMat == null)
        {
            combineMat = new Material(CookShaders.Find("Custom/CharacterCombineWithRimLight"));
        }
        SetMats();

        // Only queues the work. Geometry merging starts when OnStartCombine is handed a buffer.
        Instance.Get<CharacterCombineControl>().AddTask(this, null);
    }

    public void OnStartCombine(SkinMeshCombineData smcd)
    {
        // The buffer has to be stored before CombineSkinMesh runs, because every append reads and
        // advances smcdata.count.
        smcdata = smcd;
        CombineSkinMesh();
    }

    /// <summary>
    /// 删除skin MeshRenderer
    /// </summary>
    public void DeleteCombine(bool real = false)
    {
        // Releases each part's cached material and clears it. With real set, the slots are emptied
        // too, so ChangeSkinMesh must run again before the next Combine. The original renderers
        // are enabled only when real is set; otherwise they stay hidden.
        if (datas != null)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                if (datas[i] != null)
                {
                    if (DestroyCache != null)
                        DestroyCache(datas[i].mat);
                    datas[i].mat = null;
                    if (real)
                    {
                        datas[i] = null;
                    }
                }
            }
        }
        finishCombineMesh = false;
        finishResetMat = false;
        smcdata = null;
        doneState = -1;
        Instance.Get<CharacterCombineControl>().DeleteTask(this);
        if (mesh != null)
        {
            DestroyImmediate(mesh);
        }
        if (oriSkinnedMeshRenderers != null && oriSkinnedMeshRenderers.Length > 0)
        {
            for (int i = 0; i < oriSkinnedMeshRenderers.Length; i++)
            {
                // Passing real here turns the original part renderers back on only for a full
                // teardown.
                oriSkinnedMeshRenderers[i].enabled = real;
            }
        }
        if (combineSkinnedMeshRenderer != null)
        {
            Destroy(combineSkinnedMeshRenderer);
        }
        callbackFunc = null;
    }

    /// <summary>
    /// 融合mesh
    /// </summary>
    private void CombineSkinMesh()
    {
        // smcdata.count holds the used length of each buffer: index 0 for bones, 1 for bind poses,
        // 2 for weights, 3 for triangle indices, 4 for vertices, 5 for normals and 7 for uvs. Each
        // part with data is appended after what is already there, and a material load is started
        // for it.
        doneState = 1;
        finishCombineMesh = false;
        finishResetMat = false;
        if (datas == null)
        {
            return;
        }
        for (int i = 0; i < datas.Length; i++)
        {
            SkinnedMeshRendererData smrd = datas[i];
            if (smrd == null)
            {
                continue;
            }
            // smrd is declared inside the loop, so each callback sees its own part. The callback
            // may run now or later. If it runs before the mesh is done, OnFinishCombine returns
            // early because finishCombineMesh is still false.
            if (LoadMat != null)
            {
                LoadMat(ResourceDefine.FashionMatPath + smrd.matName, (args) =>
                {
                    if (args != null)
                    {
                        Material material = Instantiate(args[0] as Material);
                        // The instantiated copy goes to the first empty slot whose name it
                        // matches: "body", then "head", then "wuqi". A copy that matches none of
                        // them is not stored.
                        if (bodyMat == null && smrd.meshRendererName.Contains("body"))
                        {
                            bodyMat = material;
                        }
                        else if (hairMat == null && smrd.meshRendererName.Contains("head"))
                        {
                            hairMat = material;
                        }
                        //默认没有武器，有武器的时候再继续
                        else if (weaponMat == null && smrd.meshRendererName.Contains("wuqi"))
                        {
                            weaponMat = material;
                        }
                        // The properties are copied only once per combine, when body and hair (and
                        // weapon, if slot 2 is filled) are all present. Later callbacks just
                        // record their material.
                        if (finishResetMat)
                        {
                            return;
                        }
                        if (HasWeapon())
                        {
                            if (bodyMat != null && hairMat != null && weaponMat != null)
                            {
                                SetMatData();
                                finishResetMat = true;
                                OnFinishCombine();
                            }
                        }
                        else
                        {
                            if (bodyMat != null && hairMat != null)
                            {
                                SetMatData();
                                finishResetMat = true;
                                OnFinishCombine();
                            }
                        }
                    }
                });
            }
            else
            {
                finishResetMat = true;
                OnFinishCombine();
            }
            // Weights are written at count[2] and then shifted by the number of bones already
            // appended. For example, if the head added 30 bones, a body weight that names bone 2
            // becomes 32, which is its place in smcdata.bones. count[0] must still hold the old
            // total here, so bones are appended afterwards.
            ReadBoneWeights(smrd.weights);
            int boneOffset = smcdata.count[0];
            for (int j = smcdata.count[2]; j < smcdata.count[2] + smrd.weights.Length; j++)
            {
                smcdata.weights[j].boneIndex0 += boneOffset;
                smcdata.weights[j].boneIndex1 += boneOffset;
                smcdata.weights[j].boneIndex2 += boneOffset;
                smcdata.weights[j].boneIndex3 += boneOffset;
            }
            smcdata.count[2] += smrd.weights.Length;

            Transform[] bonesx = smrd.bones;
            // Each buffer grows only when the data will not fit, and then to exactly the length
            // needed.
            if (smcdata.bones.Length < smcdata.count[0] + bonesx.Length)
            {
                Array.Resize(ref smcdata.bones, smcdata.count[0] + bonesx.Length);
            }
            Array.Copy(bonesx, 0, smcdata.bones, smcdata.count[0], bonesx.Length);
            smcdata.count[0] += bonesx.Length;
            
            Matrix4x4[] bindPoses = smrd.bindPoses;
            if (smcdata.bindPoses.Length < smcdata.count[1] + bindPoses.Length)
            {
                Array.Resize(ref smcdata.bindPoses, smcdata.count[1] + bindPoses.Length);
            }
            Array.Copy(bindPoses, 0, smcdata.bindPoses, smcdata.count[1], bindPoses.Length);
            smcdata.count[1] += bindPoses.Length;
            
            int[] tris = smrd.tris;
            if (smcdata.tris.Length < smcdata.count[3] + tris.Length)
            {
                Array.Resize(ref smcdata.tris, smcdata.count[3] + tris.Length);
            }
            Array.Copy(tris, 0, smcdata.tris, smcdata.count[3], tris.Length);
            // Triangle indices are shifted by the vertex count from before this part's vertices
            // are added. If the head had 500 vertices, a body index of 0 becomes 500. That is why
            // vertices are appended after this loop.
            for (int j = smcdata.count[3]; j < smcdata.count[3] + tris.Length; j++)
            {
                smcdata.tris[j] += smcdata.count[4];
            }
            smcdata.count[3] += tris.Length;

            Vector3[] verts = smrd.verts;
            if (smcdata.verts.Length < smcdata.count[4] + verts.Length)
            {
                Array.Resize(ref smcdata.verts, smcdata.count[4] + verts.Length);
            }
            Array.Copy(verts, 0, smcdata.verts, smcdata.count[4], verts.Length);
            smcdata.count[4] += verts.Length;

            
            // 把法线加进来
            Vector3[] normals = smrd.norms;
            // Normals get their own counter but must match the vertex count one to one.
            if (smcdata.norms.Length < smcdata.count[5] + normals.Length)
            {
                Array.Resize(ref smcdata.norms, smcdata.count[5] + normals.Length);
            }
            Array.Copy(normals, 0, smcdata.norms, smcdata.count[5], normals.Length);
            smcdata.count[5] += normals.Length;

            Vector2[] uvs = smrd.uvs;
            if (smcdata.uvs.Length < smcdata.count[7] +uvs.Length)
            {
                Array.Resize(ref smcdata.uvs, smcdata.count[7] +uvs.Length);
            }
            Array.Copy(uvs, 0, smcdata.uvs, smcdata.count[7], uvs.Length);
            smcdata.count[7] += uvs.Length;

        }

        // DeleteCombine and OnDestroy destroy the mesh, so a new one is made if it is gone.
        if (mesh == null)
        {
            mesh = new Mesh();
        }
        // Vertices are set before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = smcdata.verts;
        mesh.normals = smcdata.norms;
        mesh.boneWeights = smcdata.weights;
        mesh.uv = smcdata.uvs;
        mesh.triangles = smcdata.tris;
        mesh.bindposes = smcdata.bindPoses;

        // An existing renderer on this object is reused. It stays disabled until OnFinishCombine,
        // so a part-finished mesh is never shown.
        combineSkinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
        if (combineSkinnedMeshRenderer == null)
        {
            combineSkinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
        }
        combineSkinnedMeshRenderer.enabled = false;
        combineSkinnedMeshRenderer.sharedMesh = mesh;
        combineSkinnedMeshRenderer.bones = smcdata.bones;
        combineSkinnedMeshRenderer.updateWhenOffscreen = false;
        combineSkinnedMeshRenderer.sharedMaterials = materials;
        combineSkinnedMeshRenderer.sharedMesh.RecalculateBounds();
        // Passing true frees the CPU-side copy, so the mesh cannot be read or changed from script
        // afterwards.
        mesh.UploadMeshData(true);
        smcdata = null;
        finishCombineMesh = true;
        OnFinishCombine();
    }

    /// <summary>
    /// Both the mesh path and the material path call this method, and it completes only once both
    /// flags are set. It reports every recorded set to the control, then clears the list so the
    /// next ChangeSkinMesh starts a new one.
    /// </summary>
    private void OnFinishCombine()
    {
        if (!finishCombineMesh || !finishResetMat)
        {
            return;
        }
        if (combineSkinnedMeshRenderer != null)
        {
            combineSkinnedMeshRenderer.enabled = true;
        }
        if (sets != null)
        {
            for (int i = 0; i < sets.Count; i++)
            {
                Instance.Get<CharacterCombineControl>().UpdateCacheQue(sets[i]);
            }
            sets = null;
        }
        doneState = 2;
        if (callbackFunc != null)
        {
            callbackFunc();
        }
    }

    /// <summary>
    /// 读取权重信息
    /// </summary>
    /// <param name="mbwds"></param>
    private void ReadBoneWeights(MineBoneWeightData[] mbwds)
    {
        // Copies field by field into Unity BoneWeight entries starting at count[2]. It does not
        // advance count[2]; the caller does that after applying the bone offset.
        if (smcdata.weights.Length < smcdata.count[2] + mbwds.Length)
        {
            Array.Resize(ref smcdata.weights, smcdata.count[2] + mbwds.Length);
        }
        for (int i = 0; i < mbwds.Length; i++)
        {
            MineBoneWeightData data = mbwds[i];
            int idx = smcdata.count[2] + i;
            smcdata.weights[idx].boneIndex0 = data.boneIndex0;
            smcdata.weights[idx].boneIndex1 = data.boneIndex1;
            smcdata.weights[idx].boneIndex2 = data.boneIndex2;
            smcdata.weights[idx].boneIndex3 = data.boneIndex3;
            smcdata.weights[idx].weight0 = data.weight0;
            smcdata.weights[idx].weight1 = data.weight1;
            smcdata.weights[idx].weight2 = data.weight2;
            smcdata.weights[idx].weight3 = data.weight3;
        }
    }
    #endregion

    #region 逻辑

    /// <summary>
    /// 设置材质属性
    /// </summary>
    /// <param name="fromMat"></param>
    /// <param name="fromPropName"></param>
    /// <param name="toMat"></param>
    /// <param name="toPropName"></param>
    private void SetFloatProperty(Material fromMat, string fromPropName, Material toMat, string toPropName)
    {
        // If the source lacks the property, the target keeps its current value.
        if (fromMat.HasProperty(fromPropName))
        {
            toMat.SetFloat(toPropName, fromMat.GetFloat(fromPropName));
        }
    }

    /// <summary>
    /// 设置材质属性
    /// </summary>
    /// <param name="fromMat"></param>
    /// <param name="fromColorName"></param>
    /// <param name="toMat"></param>
    /// <param name="toColorName"></param>
    private void SetColorProperty(Material fromMat, string fromColorName, Material toMat, string toColorName)
    {
        // Same rule as for floats: if the source has no such colour, the target's colour is left
        // alone.
        if (fromMat.HasProperty(fromColorName))
        {
            toMat.SetColor(toColorName, fromMat.GetColor(fromColorName));
        }
    }

    /// <summary>
    /// 判定是否持有武器
    /// </summary>
    /// <returns></returns>
    private bool HasWeapon()
    {
        // Slot 2 decides whether the load callbacks wait for a weapon material before copying
        // properties.
        if (datas == null || datas.Length < 3)
        {
            return false;
        }
        return (datas[2] != null);
    }

    /// <summary>
    /// 递归读取骨骼情况
    /// </summary>
    /// <param name="root"></param>
    private void FindRecursively(Transform root)
    {
        bones.Add(root);
        boneNames.Add(root.name);
        foreach (Transform nectChild in root)
        {
            FindRecursively(nectChild);
        }
    }

    /// <summary>
    /// 设置材质
    /// </summary>
    private void SetMats()
    {
        // For the rim-light types, a MainRole gets two materials, overlay first. The mesh has one
        // submesh, so Unity draws that submesh once with each material.
        if (effectType == CombineShaderType.RimLight
        || effectType == CombineShaderType.RimLightWithMetallic
        || effectType == CombineShaderType.RimLightWithSpecular
        || effectType == CombineShaderType.RimLightWithNormalMap)
        {
            switch (roleType)
            {
                case RoleTypeForCombine.MainRole:
                    materials = new Material[2];
                    materials[0] = overlayMat;
                    materials[1] = combineMat;
                    break;
                case RoleTypeForCombine.Other:
                    materials = new Material[1];
                    materials[0] = combineMat;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // The fade material is created the first time fade is used and then reused.
            if (fadeMat == null)
            {
                fadeMat = new Material(CookShaders.Find("Custom/CharacterCombineFade"));
            }
            materials = new Material[1];
            materials[0] = fadeMat;
        }
    }

    /// <summary>
    /// 复制material
    /// </summary>
    private void SetMatData()
    {
        // Nothing is copied until the body and hair copies exist. Per-part values go to suffixed
        // targets: no suffix for body, 1 for hair, 2 for weapon. Rim colour and rim power come
        // from the body material only. The try/catch logs a failed copy instead of throwing.
        if (combineMat == null || bodyMat == null || hairMat == null)
        {
            return;
        }
        try
        {
            switch (effectType)
            {
                case CombineShaderType.RimLight:
                    if (overlayMat.HasProperty("_TransparentColor"))
                    {
                        overlayMat.SetColor("_TransparentColor", overLayColor);
                    }
                    combineMat.SetTexture("_MainTex", bodyMat.mainTexture);
                    combineMat.SetTexture("_MainTex1", hairMat.mainTexture);
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_MainTex2", weaponMat.mainTexture);
                    }
                    SetColorProperty(bodyMat, "_Color", combineMat, "_Color");
                    SetColorProperty(hairMat, "_Color", combineMat, "_Color1");
                    if (weaponMat != null)
                    {
                        SetColorProperty(weaponMat, "_Color", combineMat, "_Color2");
                    }
                    SetFloatProperty(bodyMat, "_Metallic", combineMat, "_Metallic");
                    SetFloatProperty(hairMat, "_Metallic", combineMat, "_Metallic1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Metallic", combineMat, "_Metallic2");
                    }
                    SetFloatProperty(bodyMat, "_Glossiness", combineMat, "_Glossiness");
                    SetFloatProperty(hairMat, "_Glossiness", combineMat, "_Glossiness1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Glossiness", combineMat, "_Glossiness2");
                    }
                    SetColorProperty(bodyMat, "_RimColor", combineMat, "_RimColor");
                    SetFloatProperty(bodyMat, "_RimPower", combineMat, "_RimPower");
                    break;
                case CombineShaderType.RimLightWithMetallic:
                    if (overlayMat.HasProperty("_TransparentColor"))
                    {
                        overlayMat.SetColor("_TransparentColor", overLayColor);
                    }
                    combineMat.SetTexture("_MainTex", bodyMat.mainTexture);
                    combineMat.SetTexture("_MainTex1", hairMat.mainTexture);
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_MainTex2", weaponMat.mainTexture);
                    }
                    combineMat.SetTexture("_MetallicMap", bodyMat.GetTexture("_MetallicMap"));
                    combineMat.SetTexture("_MetallicMap1", hairMat.GetTexture("_MetallicMap"));
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_MetallicMap2", weaponMat.GetTexture("_MetallicMap"));
                    }
                    SetColorProperty(bodyMat, "_Color", combineMat, "_Color");
                    SetColorProperty(hairMat, "_Color", combineMat, "_Color1");
                    if (weaponMat != null)
                    {
                        SetColorProperty(weaponMat, "_Color", combineMat, "_Color2");
                    }
                    SetColorProperty(bodyMat, "_RimColor", combineMat, "_RimColor");
                    SetFloatProperty(bodyMat, "_RimPower", combineMat, "_RimPower");
                    break;
                case CombineShaderType.RimLightWithSpecular:
                    if (overlayMat.HasProperty("_TransparentColor"))
                    {
                        overlayMat.SetColor("_TransparentColor", overLayColor);
                    }
                    combineMat.SetTexture("_MainTex", bodyMat.mainTexture);
                    combineMat.SetTexture("_MainTex1", hairMat.mainTexture);
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_MainTex2", weaponMat.mainTexture);
                    }
                    combineMat.SetTexture("_SpecGlossMap", bodyMat.GetTexture("_SpecGlossMap"));
                    combineMat.SetTexture("_SpecGlossMap1", hairMat.GetTexture("_SpecGlossMap"));
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_SpecGlossMap2", weaponMat.GetTexture("_SpecGlossMap"));
                    }
                    SetFloatProperty(bodyMat, "_Glossiness", combineMat, "_Glossiness");
                    SetFloatProperty(hairMat, "_Glossiness", combineMat, "_Glossiness1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Glossiness", combineMat, "_Glossiness2");
                    }
                    SetColorProperty(bodyMat, "_Color", combineMat, "_Color");
                    SetColorProperty(hairMat, "_Color", combineMat, "_Color1");
                    if (weaponMat != null)
                    {
                        SetColorProperty(weaponMat, "_Color", combineMat, "_Color2");
                    }
                    SetColorProperty(bodyMat, "_RimColor", combineMat, "_RimColor");
                    SetFloatProperty(bodyMat, "_RimPower", combineMat, "_RimPower");
                    break;
                case CombineShaderType.RimLightWithNormalMap:
                    if (overlayMat.HasProperty("_TransparentColor"))
                    {
                        overlayMat.SetColor("_TransparentColor", overLayColor);
                    }
                    combineMat.SetTexture("_MainTex", bodyMat.mainTexture);
                    combineMat.SetTexture("_MainTex1", hairMat.mainTexture);
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_MainTex2", weaponMat.mainTexture);
                    }
                    combineMat.SetTexture("_BumpMap", bodyMat.GetTexture("_BumpMap"));
                    combineMat.SetTexture("_BumpMap1", hairMat.GetTexture("_BumpMap"));
                    if (weaponMat != null)
                    {
                        combineMat.SetTexture("_BumpMap2", weaponMat.GetTexture("_BumpMap"));
                    }
                    SetColorProperty(bodyMat, "_Color", combineMat, "_Color");
                    SetColorProperty(hairMat, "_Color", combineMat, "_Color1");
                    if (weaponMat != null)
                    {
                        SetColorProperty(weaponMat, "_Color", combineMat, "_Color2");
                    }
                    SetFloatProperty(bodyMat, "_Metallic", combineMat, "_Metallic");
                    SetFloatProperty(hairMat, "_Metallic", combineMat, "_Metallic1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Metallic", combineMat, "_Metallic2");
                    }
                    SetFloatProperty(bodyMat, "_Glossiness", combineMat, "_Glossiness");
                    SetFloatProperty(hairMat, "_Glossiness", combineMat, "_Glossiness1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Glossiness", combineMat, "_Glossiness2");
                    }
                    SetColorProperty(bodyMat, "_RimColor", combineMat, "_RimColor");
                    SetFloatProperty(bodyMat, "_RimPower", combineMat, "_RimPower");
                    break;
                // Fade sets no overlay colour or tint colours, only textures, metallic and
                // glossiness.
                case CombineShaderType.Fade:
                    fadeMat.SetTexture("_MainTex", bodyMat.mainTexture);
                    fadeMat.SetTexture("_MainTex1", hairMat.mainTexture);
                    if (weaponMat != null)
                    {
                        fadeMat.SetTexture("_MainTex2", weaponMat.mainTexture);
                    }
                    SetFloatProperty(bodyMat, "_Metallic", fadeMat, "_Metallic");
                    SetFloatProperty(hairMat, "_Metallic", fadeMat, "_Metallic1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Metallic", fadeMat, "_Metallic2");
                    }
                    SetFloatProperty(bodyMat, "_Glossiness", fadeMat, "_Glossiness");
                    SetFloatProperty(hairMat, "_Glossiness", fadeMat, "_Glossiness1");
                    if (weaponMat != null)
                    {
                        SetFloatProperty(weaponMat, "_Glossiness", fadeMat, "_Glossiness2");
                    }
                    break;
            }
        }
        catch (Exception e)
        {
            LogSystem.LogError(string.Format("{0} material is error, please check again!!!, error is {1}", transform.parent.name, e));
        }
    }

    /// <summary>
    /// 设置皮肤效果类型
    /// </summary>
    private void SetCombineShaderType()
    {
        // Every original renderer is hidden here. Each renderer whose name contains "body"
        // overwrites effectType, so the last match decides.
        for (int i = 0; i < oriSkinnedMeshRenderers.Length; i++)
        {
            SkinnedMeshRenderer item = oriSkinnedMeshRenderers[i];
            item.enabled = false;
            if (item.name.Contains("body"))
            {
                SetCombineShaderType(item.material);
            }
        }
    }

    private void SetCombineShaderType(Material mat)
    {
        // Any other shader name, the fade shader included, maps to plain RimLight.
        if (mat.shader.name == "Custom/CharacterWithRimLight Metallic")
        {
            effectType = CombineShaderType.RimLightWithMetallic;
        }
        else if (mat.shader.name == "Custom/CharacterWithRimLight Specular")
        {
            effectType = CombineShaderType.RimLightWithSpecular;
        }
        else if (mat.shader.name == "Custom/CharacterWithRimLight NormalMap")
        {
            effectType = CombineShaderType.RimLightWithNormalMap;
        }
        else
        {
            effectType = CombineShaderType.RimLight;
        }
    }
    #endregion
}
