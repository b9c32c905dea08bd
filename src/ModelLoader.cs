/*
 * Builds character models from separately loaded pieces: a base model, fashion parts (Head, Body,
 * Weapon), a mount and a marker, each fetched asynchronously through ResourceManagerEx with its
 * state carried in the callback's object array. UI previews go through LoadModelForUI, where an
 * AssembleRoleForUI collects the pieces in its property setters and invokes callFunc once the
 * pieces it needs have been assigned. Scene objects go through LoadModel, then AssembleBaseFBX and
 * its completion handler, then AssembleElements. That step runs LoadFashion, which tracks the
 * three parts with a FashionAssembler and combines them before LoadOtherModel schedules mount and
 * marker on later frame triggers. The ids recorded on the CGameObject (mstrAssembleModel,
 * mstrAssembleMountSkin, mstrAssembleMark) are compared with its loaded objects by CanAssemeble,
 * and the static fashionAssemblers dictionary holds the one live assembler per object ident.
 */
using Main;
using MobileStat;
using System;
using System.Collections.Generic;
using Galletro.CookRope;
using UnityEngine;
using Galletro.Sound;
using Galletro.StatisticsUtility;

/// <summary>
/// Apart from the nested types, every member is static, and the shared mutable state is the
/// fashionAssemblers dictionary and the three name strings below.
/// </summary>
public class ModelLoader
{
    /// <summary>
    /// These strings are assigned as GameObject names: MOUNT to a loaded scene mount in
    /// OnAssembleMountModelComplete, MARKER to the marker in OnAssembleMarkModelComplete and FBX to
    /// the base model in OnAssembleBaseFBXModelComplete.
    /// </summary>
    public static string MOUNT = "MOUNT";
    public static string MARKER = "MARKER";
    public static string FBX = "FBX";

    /// <summary>
    /// 组装Model的数据结构
    /// UI处显示的模型（玩家除人物外，镖局，军营旗帜，军营祭品等）
    /// </summary>
    public class AssembleRoleForUI
    {
        /// <summary>
        /// The caller fills these fields before LoadModelForUI. path followed by strModel is the
        /// base model's resource path, and strModel alone is the prefix used for fashion and head
        /// pieces when no id resolves them.
        /// </summary>
        public string uid;
        public string path;
        public string strModel = null;
        /// <summary>
        /// weaponId selects the Weapon piece, and clothId selects both the Body and the Head piece
        /// in AssembleFashionModelForUI. An id that starts with "equip" or "Equip" is resolved
        /// through the equipment template; any other id is used directly as the resource prefix.
        /// </summary>
        public string weaponId = null;
        public string clothId = null;
        public string headId = null;
        /// <summary>
        /// markerId only picks the runScale entry for the marker, while markerSkinId picks the
        /// model to load. An empty markerSkinId makes the marker count as finished with no object.
        /// </summary>
        public string markerId = null;
        public string markerSkinId = null;
        /// <summary>
        /// mountId is used twice: as a mount-skin key to find the model, and as an equipment id
        /// whose item type chooses the attachment slot in the mountObject setter.
        /// </summary>
        public string mountId = null;
        public string weapenEff = null;
        public string clothEff = null;

        /// <summary>
        /// The sex is passed to GetEquipModelPath, so an equipment id can resolve to a different
        /// model for each sex.
        /// </summary>
        public EnumSex sex = EnumSex.Male;
        public string shaderName = string.Empty;
        public bool isChangeShader = false;

        /// <summary>
        /// When true, each loaded part is swapped into the model's CharacterCombineCustom and
        /// merged once all three parts have arrived. When false, each part's meshes are written
        /// straight into the model's existing head, body or weapon renderers.
        /// </summary>
        public bool needCombine = false; // 是否上限制的时装合并

        private bool mNeedAssemble = true;

        /// <summary>
        /// Reads true only when assembly was requested and DLCManager reports the client DLC
        /// complete. Until then, only the base model is needed for completion, no fashion, mount or
        /// marker loads are started, and CanCombineSkinMesh always answers false.
        /// </summary>
        public bool needAssemble
        {
            set
            {
                mNeedAssemble = value;
            }
            get
            {
                return mNeedAssemble && DLCManager.IsClientDLCCompleted();
            }
        }

        /// <summary>
        /// Each flag is set once its object has been assigned, even when the value is null;
        /// isFinished reads all three.
        /// </summary>
        bool fbxBool = false;
        bool markerBool = false;
        bool mountBool = false;

        /// <summary>
        /// CanCombineSkinMesh sets these as fashion parts arrive. Nothing clears them, so once all
        /// three are set every later call also answers true while needAssemble holds.
        /// </summary>
        bool headBool = false;
        bool bodyBool = false;
        bool weaponBool = false;

        public Transform parent;

        GameObject m_fbxObj;
        /// <summary>
        /// Assigning a value, null included, marks the base model as arrived and re-runs the
        /// completion check. OnLoadModelComplete assigns it before the mount and marker loads are
        /// scheduled, and the marker and mount setters read it to attach their objects.
        /// </summary>
        public GameObject fbxObj
        {
            get { return m_fbxObj; }
            set
            {
                m_fbxObj = value;
                fbxBool = true;
                CheckFinished();
            }
        }

        GameObject m_markerObj;
        public GameObject markerObj
        {
            // The setter attaches the marker under the base model's child named MarkNode only when
            // a skin id is set and an object arrived. A null assignment still counts as the marker
            // being finished.
            get { return m_markerObj; }
            set
            {
                m_markerObj = value;
                markerBool = true;

                if (!string.IsNullOrEmpty(this.markerSkinId) && m_markerObj != null)
                {
                    Transform markerNode = fbxObj.FindChild("MarkNode").transform;
                    m_markerObj.transform.AttachTo(markerNode);
                }
               
                CheckFinished();
            }
        }

        GameObject m_mountObj;
        public GameObject mountObject
        {
            // The mount is attached at the slot GetWeaponSlot returns for the equipment entry of
            // mountId. If that entry, the base model or the mount is missing, the mount stays
            // unattached but is still counted as finished.
            get { return m_mountObj; }
            set
            {
                m_mountObj = value;
                mountBool = true;
                if (!string.IsNullOrEmpty(this.mountId))
                {
                    EquipItemInfo eIInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(this.mountId);
                    if (eIInfo != null && m_fbxObj != null && m_mountObj != null)
                    {
                        AttachmentPoint.Slot eSlot = GetWeaponSlot(eIInfo);
                        AttachmentPointObj(eSlot, m_fbxObj, m_mountObj);
                    }
                }
                CheckFinished();
            }
        }

        /// <summary>
        /// Records the part as arrived and answers whether Head, Body and Weapon are now all in, so
        /// the caller combines when the last of them lands, in any order. For example, Body then
        /// Weapon return false, and Head then returns true. Any other part value records nothing.
        /// </summary>
        public bool CanCombineSkinMesh(RehandlePart part)
        {
            switch (part)
            {
                case RehandlePart.Head:
                    headBool = true;
                    break;
                case RehandlePart.Body:
                    bodyBool = true;
                    break;
                case RehandlePart.Weapon:
                    weaponBool = true;
                    break;
            }
            if (needAssemble)
            {
                return headBool && bodyBool && weaponBool;
            }
            return false;
        }

        Action m_combineFinieshed;
        /// <summary>
        /// OnLoadFashionModelComplete passes this as the completion callback of
        /// CharacterCombineCustom.Combine when needCombine is set.
        /// </summary>
        public Action combineFinished
        {
            get { return m_combineFinieshed; }
            set
            {
                m_combineFinieshed = value;
            }
        }

        Action<AssembleRoleForUI> m_callFunc;

        /// <summary>
        /// This property is write-only. CheckFinished invokes it with this object once isFinished
        /// holds. It can run more than once, because every later assignment to fbxObj, markerObj or
        /// mountObject repeats the check.
        /// </summary>
        public Action<AssembleRoleForUI> callFunc
        {
            set
            {
                m_callFunc = value;
            }
        }

        /// <summary>
        /// With assembly on, the base model, the marker and the mount must all have been assigned;
        /// with it off, the base model alone is enough.
        /// </summary>
        bool isFinished
        {
            get
            {
                if (needAssemble)
                {
                    return fbxBool && markerBool && mountBool;
                }
                return fbxBool;
            }
        }

        void CheckFinished()
        {
            if (isFinished)
            {
                if (m_callFunc != null)
                {
                    m_callFunc(this);
                }
            }
        }
    }

    /// <summary>
    /// AssembleElements uses this value to pick the follow-up work after a scene object's piece has
    /// loaded.
    /// </summary>
    public enum AssembleElement
    {
        BaseFBX = 0,
        Mount = 1,
        Marker = 2,
    }

    /// <summary>
    /// Tracks one scene object's fashion load as two bit masks indexed by part value. LoadFashion
    /// sets a bit in the "need" mask for each requested part, OnAssembleFashionComplete sets a bit
    /// in the "finish" mask for each arrived part, and CheckAssemble reports completion and removes
    /// the entry from fashionAssemblers.
    /// </summary>
    public class FashionAssembler
    {
        // 队列ID
        public string ident;
        // 需组装的时装件需求
        private int needAssembleFlag = 0;
        // 已组装的时装件
        private int finishAssembleFlag = 0;

        public FashionAssembler(string ident)
        {
            this.ident = ident;
        }

        public void Clear()
        {
            this.needAssembleFlag = 0;
            this.finishAssembleFlag = 0;
        }

        /// <summary>
        /// 记录需要组装的Part
        /// </summary>
        public void OnStartAssemble(RehandlePart part)
        {
            // Each part sets bit (part value mod 32). A part whose value is 2 sets bit 2, which
            // adds 4 to the mask. The modulo keeps the shift inside the 32 bits of an int.
            this.needAssembleFlag |= (1 << ((int)part % 32));
        }

        /// <summary>
        /// 记录已经加载的Part
        /// </summary>
        public void OnFinishAssemble(RehandlePart part)
        {
            this.finishAssembleFlag |= (1 << ((int)part % 32));
        }

        public bool CheckAssemble()
        {
            // Completion means every requested bit is also finished. With need 0b011 and finish
            // 0b001 the AND is 0b001, which is not equal, so the answer is false; once finish is
            // 0b011 they match. Finished bits that were never requested are masked away, and an
            // empty need mask counts as complete at once.
            int hadAssemble = (this.needAssembleFlag & this.finishAssembleFlag);
            if (hadAssemble == this.needAssembleFlag)
            {
                // On completion the entry for this ident is removed, so later callbacks for the
                // same load fail IsCurrentAssembler and do not reach OnAssembleFashionComplete.
                if (ModelLoader.fashionAssemblers.ContainsKey(ident))
                {
                    ModelLoader.fashionAssemblers.Remove(ident);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Keyed by CGameObject.mstrIdent, this holds at most one in-progress assembler per object.
    /// LoadFashion replaces the entry and CheckAssemble removes it.
    /// </summary>
    private static Dictionary<string, ModelLoader.FashionAssembler> fashionAssemblers = new Dictionary<string, ModelLoader.FashionAssembler>();

    /// <summary>
    /// 加载基本模型
    /// </summary>
    public static void LoadModelForUI(ModelLoader.AssembleRoleForUI assemb, bool bCacheObject = true, bool multiple = true)
    {
        // Nothing is loaded when strModel is empty, so neither fbxObj nor callFunc is ever
        // touched. Otherwise the AssembleRoleForUI reaches OnLoadModelComplete as the first
        // element of the callback arguments.
        string strModel = assemb.strModel;
        if (string.IsNullOrEmpty(strModel))
        {
            return;
        }
        string strPath = assemb.path + strModel;
        // When multiple is false, ResourceManagerEx.ClearLoadRes runs before this request is made.
        if (!multiple)
        {
            ResourceManagerEx.ClearLoadRes();
        }

        ResourceManagerEx.LoadModel(strPath, LoadedWeight.High, bCacheObject, null, OnLoadModelComplete, new object[] { assemb });
    }

    private static void OnLoadModelComplete(GameObject oModel, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            AssembleRoleForUI assemb = args[0] as AssembleRoleForUI;
            // A null model leaves fbxObj unassigned, so the UI object never reports completion for
            // this load.
            if (oModel != null)
            {
                oModel.transform.rotation = Quaternion.identity;
                oModel.transform.localPosition = Vector3.zero;

                // Assigning fbxObj can already invoke callFunc when assembly is off, and this
                // happens before the renderers are switched off and back on below.
                assemb.fbxObj = oModel;

                // Every skinned renderer, including those on inactive children, is switched off
                // here and switched on again by AssembleStart in both branches. The assembly
                // branch also requests the three fashion parts and schedules the mount and the
                // marker.
                SkinnedMeshRenderer[] meshList = oModel.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                for (int i = 0; i < meshList.Length; i++)
                {
                    meshList[i].enabled = false;
                }

                if (assemb.needAssemble)
                {
                    AssembleStart(oModel);
                    LoadFashionForUI(assemb);
                    LoadOtherForUI(assemb);

                }
                else
                {
                    AssembleStart(oModel);
                }
            }
        }
    }

    /// <summary>
    /// 装配时装
    /// </summary>
    private static void LoadFashionForUI(AssembleRoleForUI assemb)
    {
        if (assemb == null)
            return;

        // Each of the three parts is requested. The Body request also loads a head piece, so the
        // Head part can arrive twice.
        AssembleFashionModelForUI(assemb, RehandlePart.Head);
        AssembleFashionModelForUI(assemb, RehandlePart.Body);
        AssembleFashionModelForUI(assemb, RehandlePart.Weapon);
    }

    private static void LoadOtherForUI(AssembleRoleForUI assemb)
    {
        if (assemb == null)
            return;

        // The mount and marker loads are deferred through AsyncTrigger frame triggers with counts
        // 4 and 5. fbxObj has already been set by then, so the mount and marker setters can attach
        // to it.
        AsyncTrigger.CreateFrameTrigger(4, AssembleMountModelFrameForUI, assemb);
        AsyncTrigger.CreateFrameTrigger(5, AssembleMarkerModelFrameForUI, assemb);
    }

    private static void AssembleMarkerModelFrameForUI(params object[] args)
    {
        // args[0] must be the AssembleRoleForUI. For any other value nothing runs, and that piece
        // is never marked finished.
        if (args == null || args.Length < 1)
        {
            return;
        }
        AssembleRoleForUI assemb = args[0] as AssembleRoleForUI;
        if (assemb != null)
        {
            AssembleMarkerModelForUI(assemb);
        }
    }

    private static void AssembleMountModelFrameForUI(params object[] args)
    {
        if (args == null || args.Length < 1)
        {
            return;
        }
        AssembleRoleForUI assemb = args[0] as AssembleRoleForUI;
        if (assemb != null)
        {
            AssembleMountModelForUI(assemb);
        }
    }

    public static void AssembleMarkerModelForUI(AssembleRoleForUI assemb)
    {
        // With no skin id, the marker is marked done as null right away, which lets isFinished
        // hold without a marker.
        if (string.IsNullOrEmpty(assemb.markerSkinId))
        {
            assemb.markerObj = null;
            return;
        }

        string strPath = UtilTools.StringBuilder(ResourceDefine.MarkResPath, assemb.markerSkinId);
        // The runScale of markerId's entry is sent with the request as args[1] and applied as a
        // uniform scale on arrival.
        float runScale = CRoleObject.GetMarkByID(assemb.markerId).runScale;
        ResourceManagerEx.LoadModel(strPath, LoadedWeight.Middle, true, null, OnLoadMarkerModelComplete, new object[] { assemb, runScale });
    }

    private static void OnLoadMarkerModelComplete(GameObject markerModel, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            AssembleRoleForUI assemb = args[0] as AssembleRoleForUI;
            // The unboxing cast expects args[1] to be the boxed float packed by
            // AssembleMarkerModelForUI.
            float markScale = (float)args[1];
            if (assemb != null)
            {
                if (markerModel != null)
                {
                    // Assigning markerObj first attaches the marker under MarkNode through the
                    // setter. The effect is played next, and the scale is applied last.
                    assemb.markerObj = markerModel;

                    // GetChild(0) needs the marker prefab to have at least one child, which is
                    // where the skin's effect is played.
                    Transform effectTransform = markerModel.transform.GetChild(0);
                    Instance.Get<EffectControl>().PlayEffect(CRoleObject.GetMarkSkinById(assemb.markerSkinId).Effect, effectTransform, null);

                    // 考虑到位置偏差，某些旗子放到UI上显示还是比原来比例小还是不好看，所以让放到UI上之后放大一点点
                    assemb.markerObj.transform.localScale = Vector3.one * markScale;
                }
                else
                {
                    // A failed load still counts as a finished marker, just with no object.
                    assemb.markerObj = null;
                }
            }
        }
    }

    public static void AssembleMountModelForUI(AssembleRoleForUI assemb)
    {
        // An empty mountId marks the mount as done with no object. Otherwise the mount-skin
        // template's model name is appended to the mount prefab path.
        if (string.IsNullOrEmpty(assemb.mountId))
        {
            assemb.mountObject = null;
            return;
        }
        MountSkinClientTpl skinTpl = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(assemb.mountId);
        string strModel = skinTpl.model;
        string strPath = UtilTools.StringBuilder(ResourceDefine.MountPrefabPath, strModel);
        ResourceManagerEx.LoadModel(strPath, LoadedWeight.Middle, true, null, OnLoadModelModelComplete, new object[] { assemb });
    }

    private static void OnLoadModelModelComplete(GameObject mountModel, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            AssembleRoleForUI assemb = args[0] as AssembleRoleForUI;
            if (assemb != null)
            {
                // Both branches assign mountObject, so the mount counts as finished whether or not
                // the load produced a model.
                if (mountModel != null)
                {
                    assemb.mountObject = mountModel;
                }
                else
                {
                    assemb.mountObject = null;
                }
            }
        }
    }

    /// <summary>
    /// Resolves one part to a fashion-data path and requests it. An id with the "equip" or "Equip"
    /// prefix uses the equipment model path for the role's sex plus "_&lt;Part&gt;". Any other id
    /// becomes "&lt;id&gt;_&lt;Part&gt;", and an empty id falls back to
    /// "&lt;strModel&gt;_&lt;Part&gt;". For example, clothId "Cloth1" with Body gives
    /// "Cloth1_Body".
    /// </summary>
    public static void AssembleFashionModelForUI(AssembleRoleForUI assemb, RehandlePart part)
    {
        string path = string.Empty;
        string clothId = string.Empty;
        string headId = string.Empty;

        switch (part)
        {
            case RehandlePart.Body:
                {
                    clothId = assemb.clothId;
                    break;
                }
            case RehandlePart.Weapon:
                {
                    clothId = assemb.weaponId;
                    break;
                }
            case RehandlePart.Head:
                {
                    clothId = assemb.clothId;
                    break;
                }
            default:
                break;
        }

        if (!string.IsNullOrEmpty(clothId))
        {
            FashionMainData fashionData = TemplateManager.GetTemplateData<FashionMainData>();
            if (clothId.StartsWith("equip") || clothId.StartsWith("Equip"))
            {
                path = UtilTools.StringBuilder(TemplateManager.GetTemplateData<EquipClientData>().GetEquipModelPath(clothId, (int)(assemb.sex)), "_", part.ToString());
            }
            else
            {
                path = UtilTools.StringBuilder(clothId + "_" + part);
            }

            // The text before the first underscore is taken as the fashion model name;
            // "Cloth1_Body" gives "Cloth1". If FashionMainData has a head model for that name, the
            // head is "<name>_Head"; otherwise it is "<strModel>_Head". A name that itself
            // contains "_" is cut at its first underscore.
            string _path = path.Split('_')[0];

            if (fashionData.HaveHeadModel(_path))
            {
                headId = UtilTools.StringBuilder(_path, "_", RehandlePart.Head);
            }
            else
            {
                headId = UtilTools.StringBuilder(assemb.strModel, "_", RehandlePart.Head);
            }

        }
        else
        {
            path = UtilTools.StringBuilder(assemb.strModel, "_", part.ToString());
        }

        // Only a Body request loads the derived head piece, and its result is handed on as the
        // Head part. headId stays empty when no id was given, so no extra head load happens then.
        if (part == RehandlePart.Body && !string.IsNullOrEmpty(headId))
        {
            ResourceManagerEx.LoadFashionData(headId, (object[] args) =>
                {
                    // A null set passes through this cast and is dropped by
                    // OnLoadFashionModelComplete.
                    SkinMeshInfoSet set = (SkinMeshInfoSet)(args[0]);
                    OnLoadFashionModelComplete(assemb, set, RehandlePart.Head);
                });
        }
        ResourceManagerEx.LoadFashionData(path, (object[] args) =>
            {
                SkinMeshInfoSet set = (SkinMeshInfoSet)(args[0]);
                OnLoadFashionModelComplete(assemb, set, part);
            });
    }

    static void OnLoadFashionModelComplete(AssembleRoleForUI assemb, SkinMeshInfoSet set, RehandlePart part)
    {
        if (assemb == null)
            return;

        if (set == null)
            return;

        // The combiner is read from fbxObj, so fbxObj must already be set when any fashion part
        // arrives.
        CharacterCombineCustom combineCustom = assemb.fbxObj.GetComponent<CharacterCombineCustom>();

        if (assemb.needCombine)
        {
            // In combine mode each part's meshes replace the combiner's entry named after the
            // part. The full merge runs only when CanCombineSkinMesh reports all three parts, and
            // the previous combined result is deleted first.
            combineCustom.ChangeSkinMesh(set, part.ToString());

            if (assemb.CanCombineSkinMesh(part))
            {
                if (combineCustom != null)
                {
                    combineCustom.DeleteCombine(false);
                }

                combineCustom.Combine(CharacterCombineCustom.RoleTypeForCombine.Other, assemb.combineFinished);
            }
        }
        else
        {
            // In direct mode, the renderers found on the model for this part are paired with the
            // set's mesh infos by index, and the set is also handed to
            // CharacterCombineControl.UpdateCacheQue. The loop runs over the infos, so there must
            // be at least as many matching renderers as mesh infos.
            var renderers = GetPartRenderer(assemb.fbxObj, part);
            SkinMeshInfo[] infos = new SkinMeshInfo[set.infos.Count];
            set.infos.CopyTo(infos, 0);
            Instance.Get<CharacterCombineControl>().UpdateCacheQue(set);
            if (renderers != null)
            {
                for (int i = 0; i < infos.Length; i++)
                {
                    LoadUISkinMesh(combineCustom, renderers[i], infos[i]);
                }
            }
        }

    }

    /// <summary>
    /// Collects the children whose names match "head", "body" or "wuqi" for the part and returns
    /// their SkinnedMeshRenderer components in the order FindChildsLike gives them. A matching
    /// child without that component adds a null entry, and any other part value gives an empty
    /// list.
    /// </summary>
    public static System.Collections.Generic.List<SkinnedMeshRenderer> GetPartRenderer(GameObject mFBX, RehandlePart part)
    {
        System.Collections.Generic.List<Transform> TempArray = new List<Transform>();
        switch (part)
        {
            case RehandlePart.Head:
                {
                    TempArray = mFBX.transform.FindChildsLike("head");
                    break;
                }
            case RehandlePart.Body:
                {
                    TempArray = mFBX.transform.FindChildsLike("body");
                    break;
                }

            case RehandlePart.Weapon:
                {
                    TempArray = mFBX.transform.FindChildsLike("wuqi");
                    break;
                }
            default:
                break;
        }
        System.Collections.Generic.List<SkinnedMeshRenderer> Renderers = new List<SkinnedMeshRenderer>();
        for (int i = 0; i < TempArray.Count; i++)
        {
            Renderers.Add(TempArray[i].GetComponent<SkinnedMeshRenderer>());
        }
        return Renderers;
    }
    /// <summary>
    /// 加载模型特效
    /// </summary>
    public static void LoadModelEffForUI(Dictionary<RehandlePart, string> fashionNames, ModelUIFactory.UIModelInfo uiModel)
    {
        // Effects from a previous call are destroyed and the dictionary is reused; on the first
        // call the dictionary is created instead.
        if (uiModel.effList != null)
        {
            foreach (var eff in uiModel.effList)
            {
                DestroyUtils.GameDestory(eff.Key);
            }
            uiModel.effList.Clear();
        }
        else
        {
            uiModel.effList = new Dictionary<GameObject, AttachmentPoint.Slot>();
        }

        FashionMainData fashionMainData = TemplateManager.GetTemplateData<FashionMainData>();
        if (fashionMainData == null)
            return;

        foreach (var fn in fashionNames)
        {
            // Each part and model name pair may name an effect. Its EffectInfo.parentT is cast to
            // the AttachmentPoint.Slot to attach to. A missing EffectInfo ends the whole method,
            // so later entries get no effect.
            string effName = fashionMainData.GetEffByModel(fn.Value, fn.Key);
            if (!string.IsNullOrEmpty(effName))
            {
                EffectInfo effectInfo = Instance.Get<EffectControl>().GetEffectInfo(effName);
                if (effectInfo == null)
                {
                    return;
                }
                AttachmentPoint.Slot slot = (AttachmentPoint.Slot)effectInfo.parentT;
                // The effect is attached to the UI model and recorded in effList only once its
                // asset arrives; a null asset is skipped.
                Instance.Get<EffectControl>().LoadEffectAsset(effName, (object[] args) =>
                {
                    GameObject obj = args[0] as GameObject;
                    if (obj != null)
                    {
                        AttachmentPointObj(slot, uiModel.oModel, obj);
                        uiModel.effList.Add(obj, slot);
                    }
                }, true);
            }
        }
    }

    /// <summary>
    /// Turns on every skinned mesh renderer under the model, including those on inactive children.
    /// It undoes the switch-off done in OnLoadModelComplete.
    /// </summary>
    public static void AssembleStart(GameObject oModel)
    {
        if (oModel != null)
        {
            SkinnedMeshRenderer[] meshList = oModel.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            for (int i = 0; i < meshList.Length; i++)
            {
                meshList[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns true only when a new mount load was started. It returns false for a null root, a
    /// missing dynamic unit or base model, an unchanged mount id, an empty id (after the old mount
    /// has been taken down) or a missing mount-skin template.
    /// </summary>
    public static bool AssembleMount(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj, bool immediately = false)
    {
        if (root == null)
        {
            return false;
        }
        if (DataObj.mDynamicUnit == null || DataObj.mFBX == null)
        {
            return false;
        }
        string mountId = string.Empty;
        // The id comes from the "ActivatedRide" property, and RandomAssembleMount may replace it
        // with a random VIP skin for NPCs flagged RandomAssemble.
        SceneObj.QueryPropString("ActivatedRide", ref mountId);
        RandomAssembleMount(DataObj, ref mountId);
        // Work is done only when the id has changed. The current mount comes down, and the new id
        // is recorded before the load, so CanAssemeble waits for a mount while the load is pending
        // and a failed load can clear the id again.
        if (mountId != DataObj.mstrAssembleMountSkin)
        {
            DataObj.DownMount(false);
            DataObj.mstrAssembleMountSkin = mountId;
            if (!string.IsNullOrEmpty(mountId))
            {
                MountSkinClientTpl skinTpl = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(mountId);
                if (skinTpl != null)
                {
                    string modelRes = skinTpl.model;
                    string path = UtilTools.StringBuilder(ResourceDefine.MountPrefabPath, modelRes);
                    DataObj.mstrAssembleMountSkin = mountId;
                    // Three values travel with the request (object, mount id, immediately), and
                    // the completion handler accepts only an array of exactly three.
                    ResourceManagerEx.LoadModel(path, LoadedWeight.Middle, true, null, OnAssembleMountModelComplete, new object[] { DataObj, mountId, immediately });
                    return true;
                }
                else
                {
                    LogSystem.LogError("坐骑皮肤配置 MountSkinClient 丢了，找王小明配置！ id: " + mountId);
                }
            }
        }
        return false;
    }

    private static void OnAssembleMountModelComplete(GameObject mountModel, params object[] args)
    {
        if (args != null && args.Length == 3)
        {
            CGameObject DataObj = args[0] as CGameObject;
            string mountId = args[1] as string;
            bool immediately = (bool)args[2];

            // If the object is gone or flagged as not assemblable, the new mount is destroyed, and
            // so are the model, mount and marker already on the object.
            if (DataObj == null || !DataObj.mbCanAssemble)
            {
                LogSystem.LogError("坐骑模型组装失败");
                DelUnuseRes(DataObj);
                DestroyUtils.GameDestory(mountModel, true);
                return;
            }
            // A missing asset clears the recorded id only if it still equals this request's id, so
            // a newer request made in the meantime is left alone.
            if (mountModel == null)
            {
                LogSystem.LogWarning("AssembleMount LoadAsset", mountId, "is null");
                if (DataObj.mstrAssembleMountSkin == mountId)
                {
                    DataObj.mstrAssembleMountSkin = string.Empty;
                }
                return;
            }
            // The mount takes the owner's layer and is attached to the dynamic unit's root
            // transform, not to the base model.
            mountModel.name = MOUNT;
            Extensions.SetLayerRecursively(mountModel, CGameObject.GetLayer(DataObj), false);
            mountModel.transform.AttachTo(DataObj.mDynamicUnit.ins.transform);
            MountBehaviour mountLayer = mountModel.GetComponent<MountBehaviour>();
            if (mountLayer == null)
            {
                mountLayer = mountModel.AddComponent<MountBehaviour>();
            }

            DataObj.mMountBehaviour = mountLayer;
            DataObj.mMount = mountModel;
            // When the mount-skin template exists, its scale value is applied uniformly on all
            // three axes; otherwise the mount keeps the scale it loaded with.
            MountSkinClientTpl tpl = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient( mountId);
            if(tpl!=null)
            {
                Vector3 scale = Vector3.one;
                scale *= tpl.scale;
                DataObj.mMount.transform.localScale = scale;
            }
            // With immediately set, the Mount branch of AssembleElements runs and calls
            // OnMount(true), after its check for a root and a base model. Otherwise OnMount(false)
            // is called directly.
            if (immediately)
            {
                AssembleElements(AssembleElement.Mount, DataObj.mDynamicUnit.ins, DataObj);
            }
            else
            {
                DataObj.OnMount(false);
            }
        }
    }

    public static void AssembleMarker(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj)
    {
        if (root == null || DataObj == null || SceneObj == null)
        {
            return;
        }
        // Low-detail (FBXType.LD) player objects get no marker.
        if (DataObj.mDynamicUnit != null && DataObj.mDynamicUnit.fbxType == FBXType.LD && DataObj is CPlayerObject)
        {
            return;
        }
        string markerSkinId = string.Empty;
        // Task-model objects keep an empty skin id, so any marker they carry is removed below.
        if (!bTaskModel(DataObj))
            SceneObj.QueryPropString("MarkerSkinID", ref markerSkinId);
        // Work is done only when the skin id has changed. The previous marker is detached and
        // destroyed before the new id is recorded.
        if (markerSkinId != DataObj.mstrAssembleMark)
        {
            if (!string.IsNullOrEmpty(DataObj.mstrAssembleMark) && DataObj.moMark != null)
            {
                DataObj.moMark.transform.parent = null;
                DestroyUtils.GameDestory(DataObj.moMark, true);
                DataObj.moMark = null;
            }

            DataObj.mstrAssembleMark = markerSkinId;
            if (!string.IsNullOrEmpty(markerSkinId))
            {
                DataObj.mstrAssembleMark = markerSkinId;
                string strPath = UtilTools.StringBuilder(ResourceDefine.MarkResPath, markerSkinId);
                // The request carries the object, the skin id and the root, and the completion
                // handler accepts only an array of exactly three.
                ResourceManagerEx.LoadModel(strPath, LoadedWeight.Middle, true, null, OnAssembleMarkModelComplete, new object[] { DataObj, markerSkinId, root });
            }
        }
    }

    private static void OnAssembleMarkModelComplete(GameObject markMode, params object[] args)
    {
        if (args != null && args.Length == 3)
        {
            CGameObject DataObj = args[0] as CGameObject;
            GameObject root = args[2] as GameObject;
            string id = args[1] as string;
            // The result is ignored when the id is empty or the root is gone. An object that is
            // missing or flagged as not assemblable loses all its pieces instead.
            if (!string.IsNullOrEmpty(id) && root != null)
            {
                if (DataObj == null || !DataObj.mbCanAssemble)
                {
                    DelUnuseRes(DataObj);
                    LogSystem.LogWarning("DataObj is null ", id);
                    return;
                }

                if (markMode != null)
                {
                    // A marker already present on the object is detached and destroyed before the
                    // new one takes its place.
                    if (DataObj.moMark != null)
                    {
                        DataObj.moMark.transform.parent = null;
                        DestroyUtils.GameDestory(DataObj.moMark, true);
                        DataObj.moMark = null;
                    }

                    DataObj.moMark = markMode;
                    Extensions.SetLayerRecursively(DataObj.moMark, CGameObject.GetLayer(DataObj), false);
                    // The marker stays inactive until the Marker branch of AssembleElements
                    // activates it and makes it follow the model's MarkNode. That happens only
                    // when CanAssemeble finds every recorded piece loaded.
                    DataObj.moMark.SetActive(false);
                    DataObj.moMark.name = MARKER;
                    Transform effectTransform = DataObj.moMark.transform.GetChild(0);
                    // The skin's effect plays on the marker's first child, and the created effect
                    // is registered against the object through AddEffectGo.
                    Instance.Get<EffectControl>().PlayEffect(CRoleObject.GetMarkSkinById(id).Effect, effectTransform, obj =>
                    {
                        Instance.Get<EffectControl>().AddEffectGo(DataObj, CRoleObject.GetMarkSkinById(id).Effect, obj);
                    });

                    // The scale is the runScale of the mark entry that the skin's MarkID refers
                    // to.
                    DataObj.moMark.transform.localScale = Vector3.one * CRoleObject.GetMarkByID(CRoleObject.GetMarkSkinById(id).MarkID).runScale;

                    if (CanAssemeble(DataObj))
                    {
                        AssembleElements(AssembleElement.Marker, root, DataObj);
                    }
                }
                else
                {
                    LogSystem.LogWarning("AssembleHorse LoadAsset", id, "is null");
                }
            }
        }
    }

    public static bool AssembleFashion(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj, RehandlePart part, ref string path)
    {

        // Returns the fashion-data path for one part through path, and true means the part should
        // be counted and loaded. It returns false with an empty path for a null object, sex 0 or a
        // low-detail model, and for a Weapon with no weapon look on an NPC that is neither a
        // battle NPC nor a custom NPC.
        if (DataObj == null || SceneObj == null || DataObj.sex == 0)
        {
            path = string.Empty;
            return false;
        }
        if (DataObj.mDynamicUnit != null && DataObj.mDynamicUnit.fbxType == FBXType.LD)
        {
            path = string.Empty;
            return false;
        }
        string resPath = string.Empty;
        string strLooks = string.Empty;
        string idLooks = string.Empty;
        // For task-model objects the whole selection is skipped, so resPath stays empty unless
        // RandomAssembleFashion fills it, and the method still returns true.
        if (!bTaskModel(DataObj))
        {
            switch (part)
            {
                case RehandlePart.Body:
                    {
                        // The Body and Weapon looks are also stored on the object as
                        // bodyIdForFashion and weaponIdForFashion. Head always falls through to
                        // the "Resource" path below.
                        SceneObj.QueryPropString("Cloth", ref strLooks);
                        DataObj.bodyIdForFashion = strLooks;
                        break;
                    }
                case RehandlePart.Weapon:
                    {
                        SceneObj.QueryPropString("Weapon", ref strLooks);
                        DataObj.weaponIdForFashion = strLooks;
                        break;
                    }
                case RehandlePart.Head:
                    {
                        strLooks = string.Empty;
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(strLooks))
            {
                // Equipment looks resolve to the equipment model path for the object's sex; if
                // that is empty, the "Resource" property is used. For example, a look of "Cloth1"
                // for Body, not starting with "equip", gives "Cloth1_Body".
                if (strLooks.StartsWith("equip") || strLooks.StartsWith("Equip"))
                {
                    string modelPath = TemplateManager.GetTemplateData<EquipClientData>().GetEquipModelPath(strLooks, DataObj.sex);
                    if (string.IsNullOrEmpty(modelPath))
                    {
                        SceneObj.QueryPropString("Resource", ref modelPath);
                    }
                    resPath = UtilTools.StringBuilder(modelPath, "_", part);
                }
                else
                {
                    resPath = UtilTools.StringBuilder(strLooks + "_" + part);
                }
                idLooks = strLooks;
            }
            else
            {
                /// 武器判断是否应该有武器
                if (part == RehandlePart.Weapon && !CNpcObject.bBattleNpc(DataObj) && !CNpcObject.bCustomNpc(DataObj))
                {
                    path = string.Empty;
                    return false;
                }
                SceneObj.QueryPropString("Resource", ref strLooks);
                resPath = UtilTools.StringBuilder(strLooks, "_", part);
            }
        }
        // When the character panel is open and this is the local role, the same part is also
        // applied to the panel's UI model through a fresh AssembleRoleForUI. Its needCombine is
        // false, so the meshes are written straight into the UI model's renderers.
        if (UIManager.HasPanel<CharacterMainPanel>() && DataObj == ObjectManager.mRole && UIManager.GetPanelScript<CharacterMainPanel>().uiModel != null)
        {
            AssembleRoleForUI assemble = new AssembleRoleForUI();
            SceneObj.QueryPropString("Resource", ref assemble.strModel);
            assemble.clothId = idLooks;
            assemble.weaponId = idLooks;
            assemble.headId = idLooks;
            assemble.sex = (EnumSex)(DataObj.sex);
            assemble.fbxObj = UIManager.GetPanelScript<CharacterMainPanel>().uiModel.oModel;
            AssembleFashionModelForUI(assemble, part);
        }
        // RandomAssembleFashion can overwrite resPath for objects flagged RandomAssemble.
        RandomAssembleFashion(DataObj, part, ref resPath);
        path = resPath;
        return true;
    }

    /// <summary>
    /// Marks the part finished on the object's registered assembler and swaps its meshes into the
    /// combiner. When every requested part is in, it rebuilds the combined mesh and runs the
    /// callback, which is the LoadOtherModel continuation from AssembleElements.
    /// </summary>
    private static void OnAssembleFashionComplete(SkinMeshInfoSet set, GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj, RehandlePart part, Action callback)
    {
        if (DataObj == null || DataObj.mFBX == null)
        {
            return;
        }
        FashionAssembler fA = null;
        if (fashionAssemblers.TryGetValue(DataObj.mstrIdent, out fA))
        {
            fA.OnFinishAssemble(part);
        }
        CharacterCombineCustom combineCustom = DataObj.mFBX.GetComponent<CharacterCombineCustom>();
        if (combineCustom != null)
        {
            combineCustom.ChangeSkinMesh(set, part.ToString());
        }

        // OnFinishAssemble runs before CheckAssemble, so the part that completes the set is
        // counted. CheckAssemble also removes the assembler, so a later duplicate part finds none
        // and does not combine again.
        if (fA != null && fA.CheckAssemble())
        {
            if (combineCustom != null)
            {
                combineCustom.DeleteCombine(false);
            }

            DataObj.CombineFBXMesh();

            if (callback != null)
            {
                callback();
            }

        }
    }

    /// <summary>
    /// Chooses the base model resource for a scene object from its "Type" property and starts
    /// loading it. Nothing happens if the path ends up empty or equals the one already recorded in
    /// mstrAssembleModel.
    /// </summary>
    public static void AssembleBaseFBX(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj)
    {
        if (root == null || DataObj == null || SceneObj == null)
        {
            return;
        }

        string modelPath = string.Empty;
        bool bFashion = false;
        string taskModel = string.Empty;
        FBXType fbxType = FBXType.None;

        int value = 0;

        if (SceneObj.QueryPropInt("Type", ref value))
        {
            // Objects that take fashion use their "Resource" property. NPCs use their template
            // Resource, which may be overwritten first. Every other type gets a monster model.
            bFashion = NeedAssmbleFashion(SceneObj, DataObj);
            if (bFashion)
            {
                SceneObj.QueryPropString("Resource", ref modelPath);
            }
            else if (value == ((int)ObjType.OBJ_NPC))
            {
                CNpcObject npcData = DataObj as CNpcObject;
                if (npcData != null && npcData.mNpcInfo != null)
                {
                    NpcClientTpl npctmpl = npcData.mNpcInfo;
                    if (npctmpl.Script.Equals("SpyNpc"))
                    {
                        int spyDamage = 0;
                        SceneObj.QueryPropInt("SpyDamageValue", ref spyDamage);
                        // The spy model is chosen by NPC id and the "SpyDamageValue" property and
                        // written into npctmpl.Resource, which is then read as the model path.
                        npctmpl.Resource = TemplateManager.GetTemplateData<SpyNpcModelData>().GetSpyModelPath(npctmpl.ID, spyDamage);
                    }
                    else if (npctmpl.Script.Equals("BuildingNpc"))
                    {
                        string buildingRes = string.Empty;
                        SceneObj.QueryPropString("BuildingRes", ref buildingRes);
                        if (!string.IsNullOrEmpty(buildingRes))
                        {
                            npctmpl.Resource = buildingRes;
                        }
                    }
                    modelPath = npctmpl.Resource;

                    if (CNpcObject.bObjIsPet(DataObj))
                    {
                        LogSystem.LogWarning(root, " | ", DataObj, " | ", DataObj.Name, " | ", modelPath);
                    }
                }
            }
            else
            {//目前其他是怪
                int changeSkin = 0;
                SceneObj.QueryPropInt("ChangeSkin", ref changeSkin);
                SceneObj.QueryPropString("TaskResource", ref taskModel);
                // A nonzero ChangeSkin picks the "GuildPigModel" config value, or a fixed model
                // under NPCPath when that value is empty. Otherwise the path is NPCPath followed
                // by the "TaskResource" property.
                if (changeSkin != 0)
                {
                    modelPath = GameConfigManager.GetConfigDataById("GuildPigModel");
                    if (string.IsNullOrEmpty(modelPath))
                    {
                        modelPath = ResourceDefine.NPCPath + "MN020105";
                    }
                }
                else
                {
                    modelPath = ResourceDefine.NPCPath + taskModel;
                }
            }
        }

        // For RandomAssemble objects, the path is replaced by the config value keyed by job and
        // sex.
        RandomAssembleFbx(DataObj, ref modelPath);

        // The path is recorded before the load, so a repeat call with the same path does nothing
        // and CanAssemeble waits for mFBX.
        if (!string.IsNullOrEmpty(modelPath) && modelPath != DataObj.mstrAssembleModel)
        {
            DataObj.mstrAssembleModel = modelPath;
            string strPath = string.Empty;
            // Fashion models are placed under ObjectPath, with "_low" appended for low-detail
            // units; "Role1" becomes "Role1_low". Other paths already carry their folder and are
            // used as they are, with fbxType left as None.
            if (bFashion)
            {
                fbxType = DataObj.mDynamicUnit.fbxType;
                if (fbxType == FBXType.LD)
                {
                    modelPath = UtilTools.StringBuilder(modelPath, "_", "low");
                }
                strPath = UtilTools.StringBuilder(ResourceDefine.ObjectPath, modelPath);
            }
            else
            {
                strPath = modelPath;
            }
            // The handler accepts only an array of exactly five elements in this order.
            object[] objs = new object[] { DataObj, strPath, root, SceneObj, fbxType };
            ResourceManagerEx.LoadModel(strPath, LoadedWeight.High, true, null, OnAssembleBaseFBXModelComplete, objs);
        }
    }
    private static void OnAssembleBaseFBXModelComplete(GameObject FBXMode, params object[] args)
    {
        if (args != null && args.Length == 5)
        {
            CGameObject DataObj = args[0] as CGameObject;
            string modelPath = args[1] as string;
            GameObject root = args[2] as GameObject;
            Galletro.Client.Core.IGameSceneObject sceneNode = args[3] as Galletro.Client.Core.IGameSceneObject;
            if (!string.IsNullOrEmpty(modelPath) && root != null)
            {
                // Without an object, the freshly loaded model is destroyed.
                if (DataObj == null)
                {
                    DestroyUtils.GameDestory(FBXMode, true);
                    LogSystem.LogWarning("DataObj is null ", modelPath);
                    return;
                }
                if (FBXMode != null)
                {
                    // Before the old base model is destroyed, its attached children are detached
                    // and hidden by RemoveAttackPointChild, so they are kept rather than destroyed
                    // with it.
                    if (DataObj.mFBX != null)
                    {
                        RemoveAttackPointChild(DataObj.mFBX);
                        DataObj.mFBX.transform.parent = null;
                        DestroyUtils.GameDestory(DataObj.mFBX, true);
                        DataObj.mFBX = null;
                    }
                    SkinnedMeshRenderer[] bodyRenders = FBXMode.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                    for (int i = 0; i < bodyRenders.Length; i++)
                    {
                        for (int j = 0; j < bodyRenders[i].sharedMaterials.Length; j++)
                        {

                            // For objects with a task resource, every shared material of every
                            // skinned renderer gets the rim-light shader. Because these are shared
                            // materials, the change reaches every renderer that uses them.
                            if (!string.IsNullOrEmpty(DataObj.mstrTaskResource))
                            {
                                bodyRenders[i].sharedMaterials[j].shader = CookShaders.Find("Custom/CharacterWithRimLight");
                            }
                        }


                    }
                    // Non-NPC models get a ModelBlur component if they have none.
                    if (!(DataObj is CNpcObject))
                    {
                        ModelBlur mBlur = FBXMode.GetComponent<ModelBlur>();
                        if (mBlur == null)
                        {
                            FBXMode.AddComponent<ModelBlur>();
                        }
                    }

                    DataObj.mFBX = FBXMode;
                    // The frame-event and AnimatorProxy components are added only for objects that
                    // bAddAnimationEventListener accepts. The frame event is bound to the object's
                    // ident and stored as frameEvt.
                    if (bAddAnimationEventListener(DataObj))
                    {
                        ModelFrameEvent mEvent = DataObj.mFBX.GetComponent<ModelFrameEvent>();
                        if (mEvent == null)
                        {
                            mEvent = DataObj.mFBX.AddComponent<ModelFrameEvent>();
                        }
                        if (mEvent != null)
                        {
                            mEvent.SetIdent(DataObj.mstrIdent);
                            mEvent.SetPlayObj(DataObj);
                            DataObj.frameEvt = mEvent;
                        }
                        AnimatorProxy mPlayer = DataObj.mFBX.GetComponent<AnimatorProxy>();
                        if (mPlayer == null)
                        {
                            DataObj.mFBX.AddComponent<AnimatorProxy>();
                        }
                    }

                    if (DataObj.mFBX != null)
                    {
                        DataObj.mFBX.name = FBX;
                        DataObj.SetRoleNameHeight(DataObj.mFBX);
                        // The model is parented under root with its local rotation and position
                        // reset. The object's layer is applied through root, and root then takes
                        // the model's layer.
                        DataObj.mFBX.transform.parent = root.transform;
                        DataObj.mFBX.transform.localRotation = Quaternion.identity;
                        DataObj.mFBX.transform.localPosition = Vector3.zero;
                        UtilTools.SetLayer(root, CGameObject.GetLayer(DataObj));
                        root.layer = DataObj.mFBX.layer;
                        // Assembly continues only when CanAssemeble finds every recorded piece
                        // loaded. Otherwise, a mount or marker handler that arrives later performs
                        // its own check.
                        if (CanAssemeble(DataObj))
                        {
                            AssembleElements(AssembleElement.BaseFBX, root, DataObj, sceneNode);
                        }
                    }
                    // Mesh filters and skinned renderers are gathered only after the model is in
                    // place, including those on inactive children.
                    DataObj.meshFilters = FBXMode.GetComponentsInChildren<MeshFilter>(true);
                    DataObj.GetFBXSkinnedMeshRenderer();

                    CNpcObject npcData = DataObj as CNpcObject;
                    if (npcData != null && npcData.mNpcInfo != null)
                    {
                        // "BuildingNpc" NPCs add their camp battle flag objects, and
                        // "FrontierAltarBoss" NPCs add their extra NPC objects, once their model
                        // exists.
                        if (npcData.mNpcInfo.Script.Equals("BuildingNpc"))
                        {
                            npcData.AddCampBattleFlagObjs();
                        }
                        else if (npcData.mNpcInfo.Script.Equals("FrontierAltarBoss"))
                        {
                            npcData.AddMultiNpcObjs();
                        }
                    }
                }
                else
                {
                    // When the asset is missing, the object is flagged as not assemblable and all
                    // its pieces are destroyed. Mount and marker handlers that arrive later then
                    // discard their results.
                    DataObj.mbCanAssemble = false;
                    DelUnuseRes(DataObj);
                    LogSystem.LogWarning("Res not found ", modelPath);
                }
            }
        }
    }


    /// <summary>
    /// Roles and players always get listeners. NPCs are excluded for six scripts and three NPC
    /// types, and everything else gets them.
    /// </summary>
    private static bool bAddAnimationEventListener(CGameObject cobj)
    {
        if (cobj is CRoleObject || cobj is CPlayerObject)
        {
            return true;
        }
        var npcData = CNpcObject.CObjAsCNpc(cobj);
        if (npcData != null)
        {
            switch (npcData.mNpcInfo.Script)
            {
                case "ActivatedRide":
                    return false;
                case "ConvoyNpc":
                    return false;
                case "TrapNpc":
                    return false;
                case "DrinkNpc":
                    return false;
                case "DoorNpc":
                    return false;
                case "FrontierAltar":
                    return false;
            }
            switch (npcData.mNpcInfo.NpcType)
            {
                case (int)CNpcObject.NpcType.Door1:
                    return false;
                case (int)CNpcObject.NpcType.Door2:
                    return false;
                case (int)CNpcObject.NpcType.FunctionNpc:
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when the object has a task resource, or when a role or player has a ChangeSkin value of
    /// exactly 1.
    /// </summary>
    private static bool bTaskModel(CGameObject cobj)
    {
        if (cobj == null)
        {
            return false;
        }
        bool isTask = false;
        if (!string.IsNullOrEmpty(cobj.mstrTaskResource))
        {
            isTask = true;
        }
        else if (cobj is CRoleObject || cobj is CPlayerObject)
        {
            int changeSkin = 0;
            cobj.mDataObject.QueryPropInt("ChangeSkin", ref changeSkin);
            if (changeSkin == 1)
            {
                isTask = true;
            }
        }
        return isTask;
    }
    /// <summary>
    /// Every piece whose id or path is recorded must have its object loaded; a piece with nothing
    /// recorded is not waited for. For example, with a model and a marker recorded and an empty
    /// mount id, the answer is true once mFBX and moMark exist.
    /// </summary>
    static bool CanAssemeble(CGameObject DataObj)
    {
        if (DataObj == null)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(DataObj.mstrAssembleModel))
        {
            if (DataObj.mFBX == null)
            {
                return false;
            }
        }
        if (!string.IsNullOrEmpty(DataObj.mstrAssembleMountSkin))
        {
            if (DataObj.mMount == null)
            {
                return false;
            }
        }
        if (!string.IsNullOrEmpty(DataObj.mstrAssembleMark))
        {
            if (DataObj.moMark == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Continues assembly after a piece loads. If the root or the base model is missing, every
    /// piece on the object is destroyed instead.
    /// </summary>
    static void AssembleElements(AssembleElement type, GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject sceneObj = null)
    {
        if (DataObj == null || root == null || DataObj.mFBX == null)
        {
            DelUnuseRes(DataObj);
            return;
        }
        switch (type)
        {
            case AssembleElement.BaseFBX:
                DataObj.OnAssembleReady();
                // LoadOtherModel runs from the fashion callback, which OnAssembleFashionComplete
                // invokes only when all requested parts are in. Until that happens, mount and
                // marker are not scheduled from this branch.
                if (NeedAssmbleFashion(sceneObj, DataObj))
                {
                    LoadFashion(root, DataObj, sceneObj, () =>
                    {
                        LoadOtherModel(root, DataObj, sceneObj);
                    });
                }
                else
                {
                    LoadOtherModel(root, DataObj, sceneObj);
                }
                break;
            case AssembleElement.Mount:
                DataObj.OnMount(true);
                break;
            case AssembleElement.Marker:
                // The marker is activated if needed, and a MarkFollow component, added if absent,
                // is pointed at the model's MarkNode found at any depth.
                if (!string.IsNullOrEmpty(DataObj.mstrAssembleMark) && DataObj.moMark != null)
                {
                    if (!DataObj.moMark.activeSelf)
                    {
                        DataObj.moMark.SetActive(true);
                    }
                    MarkFollow mF = DataObj.moMark.GetComponent<MarkFollow>();

                    if (mF == null) mF = DataObj.moMark.AddComponent<MarkFollow>();
                    mF.Reset(DataObj.mFBX.FindRecursively("MarkNode").transform);
                }
                break;
        }
    }

    /// <summary>
    /// Destroys the base model, the mount and the marker if present, and clears each reference.
    /// cobj must not be null.
    /// </summary>
    static void DelUnuseRes(CGameObject cobj)
    {
        if (cobj.mFBX != null)
        {
            DestroyUtils.GameDestory(cobj.mFBX, true);
            cobj.mFBX = null;
        }
        if (cobj.mMount != null)
        {
            DestroyUtils.GameDestory(cobj.mMount, true);
            cobj.mMount = null;
        }
        if (cobj.moMark != null)
        {
            DestroyUtils.GameDestory(cobj.moMark, true);
            cobj.moMark = null;
        }
    }
    /// <summary>
    /// Characters need fashion unless they have a task resource or a nonzero ChangeSkin. NPCs need
    /// it only for the scripts BattleNpc, PuppetNpc, WorshipNpc, Prisoner and CustomNpc. A missing
    /// "Type" or any other type gives false.
    /// </summary>
    public static bool NeedAssmbleFashion(Galletro.Client.Core.IGameSceneObject SceneObj, CGameObject DataObj)
    {
        if (SceneObj == null || DataObj == null)
        {
            return false;
        }
        int nType = 0;
        if (!SceneObj.QueryPropInt("Type", ref nType))
        {
            return false;
        }
        if (nType == (int)ObjType.OBJ_CHARACTOR)
        {
            string taskModel = string.Empty;
            SceneObj.QueryPropString("TaskResource", ref taskModel);
            int changeSkin = 0;
            SceneObj.QueryPropInt("ChangeSkin", ref changeSkin);

            return string.IsNullOrEmpty(taskModel) && changeSkin == 0;
        }
        else
        {
            string script = string.Empty;
            if (nType == (int)ObjType.OBJ_NPC && SceneObj.QueryPropString("Script", ref script))
            {
                if (script == "BattleNpc"
                    || script == "PuppetNpc"
                    || script == "WorshipNpc"
                    || script == "Prisoner"
                    || script == "CustomNpc")
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static bool RandomAssembleFbx(CGameObject DataObj, ref string res)
    {
        if (DataObj == null || !DataObj.RandomAssemble)
        {
            return false;
        }
        // The key is "fbx_<job>_<sex>" in lower case; a converted job "X" with EnumSex.Male gives
        // "fbx_x_male". res is overwritten with the config value even when that value is empty.
        string key = UtilTools.StringBuilder("fbx_", RoleInfo.Convert(DataObj.job), "_", (EnumSex)(DataObj.sex)).ToLower();
        res = GameConfigManager.GetStrVal(key);
        return true;
    }

    private static bool RandomAssembleMount(CGameObject DataObj, ref string res)
    {
        if (DataObj == null || !DataObj.RandomAssemble)
        {
            return false;
        }
        CNpcObject npc = DataObj as CNpcObject;
        // Only NPCs whose template Resource contains "Mount" get a random mount. The key is
        // "mount_vip<level>", so VIP level 3 reads "mount_vip3".
        if (npc.mNpcInfo != null && npc.mNpcInfo.Resource.Contains("Mount"))
        {
            string key = UtilTools.StringBuilder("mount_vip", DataObj.vipLevel).ToLower();
            string[] skinIds = UtilTools.FormatStringDot(GameConfigManager.GetStrVal(key));
            // Random.Range with int bounds excludes the upper bound, so every listed skin id is
            // equally likely, and the result is "Skin_<id>".
            int index = UnityEngine.Random.Range(0, skinIds.Length);
            res = UtilTools.StringBuilder("Skin_", skinIds[index]);
            return true;
        }
        return false;
    }

    private static bool RandomAssembleFashion(CGameObject DataObj, RehandlePart part, ref string res)
    {
        if (DataObj == null || !DataObj.RandomAssemble)
        {
            return false;
        }
        CNpcObject npc = DataObj as CNpcObject;
        if (npc.mNpcInfo != null)
        {
            // Non-weapon parts on NPCs whose template Resource contains "Fashion" pick one entry
            // from the list keyed "<part>_<job>_<sex>", such as "body_x_male". Every other case
            // uses "<fbx config value>_<Part>".
            if (npc.mNpcInfo.Resource.Contains("Fashion") && part != RehandlePart.Weapon)
            {
                string key = UtilTools.StringBuilder(part, "_", RoleInfo.Convert(DataObj.job), "_", (EnumSex)(DataObj.sex)).ToLower();
                string[] fashionIds = UtilTools.FormatStringDot(GameConfigManager.GetStrVal(key));
                int index = UnityEngine.Random.Range(0, fashionIds.Length);
                res = fashionIds[index];
            }
            else
            {
                string key = UtilTools.StringBuilder("fbx_", RoleInfo.Convert(DataObj.job), "_", (EnumSex)(DataObj.sex)).ToLower();
                res = UtilTools.StringBuilder(GameConfigManager.GetStrVal(key), "_", part);
            }
            // The method returns true whenever the NPC has a template, whichever branch filled
            // res.
            return true;
        }
        return false;
    }

    public static void LoadModel(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj)
    {
        if (root == null || DataObj == null || SceneObj == null)
        {
            return;
        }
        // This is the entry point for scene objects. The rest of the chain (fashion, mount,
        // marker) follows from the base model's completion handler.
        AssembleBaseFBX(root, DataObj, SceneObj);
    }

    public static void LoadFashion(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj, Action callback = null)
    {
        if (root == null || DataObj == null || SceneObj == null || DataObj.mFBX == null)
        {
            return;
        }

        // On a reload the old assembler is cleared and a new one takes its place, so parts finishing
        // from the earlier load are ignored.
        FashionAssembler fA = null;
        if (fashionAssemblers.TryGetValue(DataObj.mstrIdent, out fA))
        {
            fA.Clear();
            fA = new FashionAssembler(DataObj.mstrIdent);
            fashionAssemblers[DataObj.mstrIdent] = fA;
        }
        else
        {
            fA = new FashionAssembler(DataObj.mstrIdent);
            fashionAssemblers.Add(DataObj.mstrIdent, fA);
        }
        string path_Head = string.Empty;
        string path_Body = string.Empty;
        string path_Weapon = string.Empty;

        // Every part AssembleFashion accepts is marked as requested before any load starts, so
        // CheckAssemble cannot report completion while requests are still being made.
        if (AssembleFashion(root, DataObj, SceneObj, RehandlePart.Head, ref path_Head))
        {
            fA.OnStartAssemble(RehandlePart.Head);
        }
        if (AssembleFashion(root, DataObj, SceneObj, RehandlePart.Body, ref path_Body))
        {
            fA.OnStartAssemble(RehandlePart.Body);
        }
        if (AssembleFashion(root, DataObj, SceneObj, RehandlePart.Weapon, ref path_Weapon))
        {
            fA.OnStartAssemble(RehandlePart.Weapon);
        }

        FashionMainData fashionData = TemplateManager.GetTemplateData<FashionMainData>();
        // The head path is recomputed from the body's model name, the text before the first
        // underscore, and replaces whatever AssembleFashion returned for Head. If that name has a
        // head model, the head is "<name>_Head".
        string _path_Body = path_Body.Split('_')[0];
        if (fashionData.HaveHeadModel(_path_Body))
        {
            path_Head = UtilTools.StringBuilder(_path_Body, "_", RehandlePart.Head);
        }
        else
        {
            // The "Resource" value is read separately, so the head becomes
            // "<resource>_Head".
            string _resource = _path_Body;
            SceneObj.QueryPropString("Resource", ref _resource);
            path_Head = UtilTools.StringBuilder(_resource, "_", RehandlePart.Head);
        }

        if (!string.IsNullOrEmpty(path_Head))
        {
            CNpcObject npcObject = CNpcObject.CObjAsCNpc(DataObj);
            // PetNpc objects never load a head piece.
            if (npcObject == null || !"PetNpc".Equals(npcObject.mNpcInfo.Script))
            {
                ResourceManagerEx.LoadFashionData(path_Head, (object[] args) =>
                {
                    SkinMeshInfoSet set = (args[0]) as SkinMeshInfoSet;
                    // Each callback checks that fA is still the object's registered assembler,
                    // dropping results from a load that was replaced or has already finished.
                    if (IsCurrentAssembler(DataObj, fA))
                    {
                        OnAssembleFashionComplete(set, root, DataObj, SceneObj, RehandlePart.Head, callback);
                    }
                });
            }
        }

        if (!string.IsNullOrEmpty(path_Body))
        {
            ResourceManagerEx.LoadFashionData(path_Body, (object[] args) =>
            {
                SkinMeshInfoSet set = (args[0]) as SkinMeshInfoSet;
                if (IsCurrentAssembler(DataObj, fA))
                {
                    OnAssembleFashionComplete(set, root, DataObj, SceneObj, RehandlePart.Body, callback);
                }
            });
        }
        if (!string.IsNullOrEmpty(path_Weapon))
        {
            ResourceManagerEx.LoadFashionData(path_Weapon, (object[] args) =>
            {
                SkinMeshInfoSet set = (args[0]) as SkinMeshInfoSet;
                if (IsCurrentAssembler(DataObj, fA))
                {
                    OnAssembleFashionComplete(set, root, DataObj, SceneObj, RehandlePart.Weapon, callback);
                }
            });
        }

        // Effects are looked up by the body and weapon model names, each taken as the text before
        // the first underscore; no head entry is passed.
        string[] _path_Weapons = path_Weapon.Split('_');
        string _path_Weapon = _path_Weapons[0];

        Dictionary<RehandlePart, string> dic = new Dictionary<RehandlePart, string>();
        dic.Add(RehandlePart.Body, _path_Body);
        dic.Add(RehandlePart.Weapon, _path_Weapon);
        LoadModelEff(dic, root, DataObj);
    }

    private static bool IsCurrentAssembler(CGameObject DataObj, FashionAssembler fA)
    {
        FashionAssembler cur = null;
        // The comparison is by reference, so a new assembler under the same ident does not match.
        return fashionAssemblers.TryGetValue(DataObj.mstrIdent, out cur) && cur == fA;
    }

    /// <summary>
    /// 时装的额外特效
    /// </summary>
    public static void LoadModelEff(Dictionary<RehandlePart, string> fashionNames, GameObject root, CGameObject DataObj)
    {
        // Removes the object's previous fashion effects, then destroys every child held by an
        // AttachmentPoint under root through DestoryAllSlot, before loading the new effects.
        if (DataObj.fashionEff != null)
        {
            foreach (var eff in DataObj.fashionEff)
            {
                DestroyUtils.GameDestory(eff);
            }
            DataObj.fashionEff.Clear();
        }
        else
        {
            DataObj.fashionEff = new List<GameObject>();
        }
        if (root != null)
        {
            DestoryAllSlot(root);
        }

        FashionMainData fashionMainData = TemplateManager.GetTemplateData<FashionMainData>();
        if (fashionMainData == null)
            return;

        foreach (var fn in fashionNames)
        {
            string effName = fashionMainData.GetEffByModel(fn.Value, fn.Key);

            if (!string.IsNullOrEmpty(effName))
            {
                EffectInfo effectInfo = Instance.Get<EffectControl>().GetEffectInfo(effName);
                // As in the UI version, a missing EffectInfo ends the method, so later entries get
                // no effect.
                if (effectInfo == null)
                {
                    return;
                }
                AttachmentPoint.Slot slot = (AttachmentPoint.Slot)effectInfo.parentT;
                Instance.Get<EffectControl>().LoadEffectAsset(effName, (object[] args) =>
                {
                    GameObject obj = args[0] as GameObject;
                    if (obj != null)
                    {
                        AttachmentPointObj(slot, root, obj);
                        DataObj.fashionEff.Add(obj);
                    }
                }, true);
            }
        }
    }
    private static void LoadOtherModel(GameObject root, CGameObject DataObj, Galletro.Client.Core.IGameSceneObject SceneObj)
    {
        if (root == null || DataObj == null || SceneObj == null || DataObj.mFBX == null)
        {
            return;
        }
        // Mount loading and marker assembly are scheduled through frame triggers with counts 0 and
        // 1, in that order.
        AsyncTrigger.CreateFrameTrigger(0, AssembleMountFrame, DataObj);
        AsyncTrigger.CreateFrameTrigger(1, AssembleMarkFrame, root, DataObj, SceneObj);
    }

    public static void AssembleMountFrame(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        CGameObject DataObj = args[0] as CGameObject;
        // args[0] is taken as the CGameObject that loads its own mount.
        DataObj.LoadMount(true);
    }

    public static void AssembleMarkFrame(params object[] args)
    {
        if (args == null || args.Length < 3)
        {
            return;
        }
        GameObject root = args[0] as GameObject;
        CGameObject DataObj = args[1] as CGameObject;
        Galletro.Client.Core.IGameSceneObject SceneObj = args[2] as Galletro.Client.Core.IGameSceneObject;
        if (root == null || DataObj == null || SceneObj == null)
        {
            return;
        }
        AssembleMarker(root, DataObj, SceneObj);
    }

    public static bool AttachmentPointObj(AttachmentPoint.Slot eSlot, GameObject obj, GameObject attackObj)
    {

        if (obj == null || attackObj == null)
        {
            return false;
        }

        // Searches inactive children too and attaches to the first AttachmentPoint with the given
        // slot. The attached object's local scale is saved and restored around Attach. Returns
        // false when nothing matches or either object is null.
        AttachmentPoint[] points = obj.GetComponentsInChildren<AttachmentPoint>(true);
        if (points != null)
        {
            for (int i = 0, iMax = points.Length; i < iMax; ++i)
            {
                AttachmentPoint point = points[i];
                if (point != null && point.slot == eSlot)
                {
                    Vector3 scale = attackObj.transform.localScale;
                    point.Attach(attackObj);
                    attackObj.transform.localScale = scale;
                    return true;
                }
            }
        }

        return false;
    }

    public static AttachmentPoint.Slot GetWeaponSlot(EquipItemInfo eIInfo)
    {
        if (eIInfo != null)
        {
            // Item types 101 to 104 map to RightHand and 114 to Shoulders. Other types log a
            // warning and, like a null info, give Slot.None.
            switch (eIInfo.iItemType)
            {
                case 101:
                case 102:
                case 103:
                case 104:
                    {
                        return AttachmentPoint.Slot.RightHand;
                    }

                case 114:
                    {
                        return AttachmentPoint.Slot.Shoulders;
                    }
                default:
                    {
                        LogSystem.LogWarning(eIInfo.iItemType, "no define");
                        break;
                    }
            }
        }

        return AttachmentPoint.Slot.None;
    }

    public static void DestoryAssembleModel(GameObject go)
    {
        if (go != null)
        {
            // Destroys every object held by an AttachmentPoint under go, clearing each reference,
            // and then destroys go itself.
            AttachmentPoint[] points = go.GetComponentsInChildren<AttachmentPoint>(true);
            if (points != null)
            {
                for (int i = 0, iMax = points.Length; i < iMax; ++i)
                {
                    AttachmentPoint point = points[i];
                    if (point != null && point.mChild != null)
                    {
                        DestroyUtils.GameDestory(point.mChild, true);
                        point.mChild = null;
                    }
                }
            }
            DestroyUtils.GameDestory(go, true);
        }
    }

    /// <summary>
    /// 销毁所有的attach组件
    /// </summary>
    public static void DestoryAllSlot(GameObject go)
    {
        if (go != null)
        {
            // Destroys only the attached children and clears their references; go itself is kept.
            AttachmentPoint[] points = go.GetComponentsInChildren<AttachmentPoint>(true);
            if (points != null)
            {
                for (int i = 0, iMax = points.Length; i < iMax; ++i)
                {
                    AttachmentPoint point = points[i];
                    if (point != null && point.mChild != null)
                    {
                        DestroyUtils.GameDestory(point.mChild);
                        point.mChild = null;
                    }
                }
            }
        }
    }

    public static void RemoveAttackPointChild(GameObject root)
    {
        if (root == null)
        {
            return;
        }
        // Detaches each attached child from the hierarchy, keeping its local scale, deactivates it
        // and clears the point's reference, without destroying it.
        AttachmentPoint[] points = root.GetComponentsInChildren<AttachmentPoint>(true);
        if (points != null)
        {
            for (int i = 0, iMax = points.Length; i < iMax; ++i)
            {
                AttachmentPoint point = points[i];
                if (point != null && point.mChild != null)
                {
                    Vector3 scale = point.mChild.transform.localScale;
                    point.mChild.transform.parent = null;
                    point.mChild.transform.localScale = scale;
                    point.mChild.SetActive(false);
                    point.mChild = null;
                }
            }
        }
    }

    public static void DestoryAssembleModel(GameObject go, AttachmentPoint.Slot slot)
    {
        if (go != null)
        {
            // Only children attached at the given slot are destroyed explicitly before go itself
            // is destroyed.
            AttachmentPoint[] points = go.GetComponentsInChildren<AttachmentPoint>(true);
            if (points != null)
            {
                for (int i = 0, iMax = points.Length; i < iMax; ++i)
                {
                    AttachmentPoint point = points[i];
                    if (point != null && point.slot == slot && point.mChild != null)
                    {
                        DestroyUtils.GameDestory(point.mChild, true);
                        point.mChild = null;
                    }
                }
            }
            DestroyUtils.GameDestory(go, true);
        }
    }

    private static void LoadUISkinMesh(CharacterCombineCustom custom, SkinnedMeshRenderer renderer, SkinMeshInfo meshInfo)
    {
        // Builds a new Mesh from the stored data. Vertices are assigned before triangles because
        // Unity checks triangle indices against the vertex count. Bones are resolved through the
        // combiner, and the bounds are recalculated at once.
        renderer.name = meshInfo.meshRendererName;
        Mesh sharedMesh = new Mesh();
        sharedMesh.vertices = meshInfo.verts;
        sharedMesh.normals = meshInfo.norms;
        sharedMesh.boneWeights = ReadBoneWeights(meshInfo.weights);
        sharedMesh.uv = meshInfo.uvs;
        sharedMesh.triangles = meshInfo.tris;
        sharedMesh.bindposes = meshInfo.bindPoses;

        renderer.enabled = true;
        renderer.sharedMesh = sharedMesh;
        renderer.bones = custom.GetBones(meshInfo.bones);
        renderer.updateWhenOffscreen = false;
        // The material is loaded asynchronously, so the renderer first draws with its existing
        // material.
        ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.FashionMatPath, meshInfo.matName), (object[] args) =>
        {
            if (args != null)
            {
                // The renderer gets its own copy of the loaded material, so later changes to it do
                // not touch the shared asset.
                renderer.sharedMaterial = UnityEngine.Object.Instantiate(args[0] as Material) as Material;

            }
        }, LoadedWeight.High, TYPERES.ETE_MAT);
        renderer.sharedMesh.RecalculateBounds();
    }

    private static BoneWeight[] ReadBoneWeights(MineBoneWeightData[] mbwds)
    {
        // The output has one entry per input record. BoneWeight is a struct, so each field
        // assignment writes straight into the array element.
        BoneWeight[] _bWeights = new BoneWeight[mbwds.Length];

        for (int i = 0; i < mbwds.Length; i++)
        {
            MineBoneWeightData mbwd = mbwds[i];
            _bWeights[i].boneIndex0 = mbwd.boneIndex0;
            _bWeights[i].boneIndex1 = mbwd.boneIndex1;
            _bWeights[i].boneIndex2 = mbwd.boneIndex2;
            _bWeights[i].boneIndex3 = mbwd.boneIndex3;

            _bWeights[i].weight0 = mbwd.weight0;
            _bWeights[i].weight1 = mbwd.weight1;
            _bWeights[i].weight2 = mbwd.weight2;
            _bWeights[i].weight3 = mbwd.weight3;
        }
        return _bWeights;
    }
}
