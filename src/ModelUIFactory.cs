/*
 * Builds 3D character previews for UI panels: a stage prefab with its own camera is loaded and
 * instanced, a render texture sized from the target RawImage is bound to that camera, and one or
 * more role models are loaded, placed on the stage and shown through the RawImage. Calls flow from
 * the public Create methods to a stage loader (CreateUIModelWithRT or CreateUIModelWithoutRT),
 * then to the private Load methods, whose completion callbacks run AssembleRoleModel or
 * AssembleRoleModels and OnLoadEnd before the caller's callback. Passing a previous info reuses
 * its stage and replaces only the model. The static loadingRoleName and loadingRoleInfo let a
 * finished main-role load detect that a newer request has replaced it, and renderTextureOffSet
 * hands out a cycling vertical offset so successive stages sit at different heights. The Destroy
 * methods release the render texture and stage held in a UIModelInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI Model factory
/// </summary>
public class ModelUIFactory
{
    /// <summary>
    /// UIModelLoader
    /// </summary>
    public class UIModelLoader
    {
        /// <summary>
        /// Name of the panel that made the request; CheckObsoleteModel treats the request as
        /// obsolete once UIManager no longer has this panel.
        /// </summary>
        public string panelName;
        /// <summary>
        /// Compared with the static loadingRoleName or loadingSceneName to tell whether this
        /// request is still the latest one.
        /// </summary>
        public string roleName;
        public string sceneName;

        /// <summary>
        /// Clears the three names to empty strings; the object itself stays usable.
        /// </summary>
        public void Dispose()
        {
            panelName = string.Empty;
            roleName = string.Empty;
            sceneName = string.Empty;
        }

        /// <summary>
        /// Returns true when the request should be dropped: first if the panel is gone, otherwise
        /// when the selected name no longer equals the factory's latest one. Example: roleName "A"
        /// with loadingRoleName "B" and the panel still open gives true; isRole false compares
        /// sceneName with loadingSceneName instead.
        /// </summary>
        public bool CheckObsoleteModel(bool isRole = true)
        {
            bool result = false;
            result = !UIManager.HasPanel(this.panelName);
            if (!result)
            {
                if (isRole)
                {
                    result = this.roleName != ModelUIFactory.loadingRoleName;
                }
                else
                {
                    result = this.sceneName != ModelUIFactory.loadingSceneName;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// UIModelInfo
    /// </summary>
    public class UIModelInfo
    {
        /// <summary>
        /// root model
        /// </summary>
        public GameObject oRoot;
        /// <summary>
        /// UIModel camera
        /// </summary>
        public Camera camera;
        /// <summary>
        /// the render texture for UIModel
        /// </summary>
        public RenderTexture rtexture;
        /// <summary>
        /// load model
        /// </summary>
        public GameObject oModel;
        /// <summary>
        /// model light
        /// </summary>
        public Light oLight;
        /// <summary>
        /// material
        /// </summary>
        public Material material;
        /// <summary>
        /// eff used for model
        /// </summary>
        public Dictionary<GameObject, AttachmentPoint.Slot> effList;


        /// <summary>
        /// Runs from OnLoadEnd once the single model is placed. Only a model with an Animator on
        /// its root gets its ModelFrameEvent pointed at itself; a null model is ignored.
        /// </summary>
        public virtual void OnLoadComplete()
        {
            if (oModel == null)
            {
                return;
            }
            if (oModel.GetComponent<Animator>() != null)
            {
                var action = oModel.GetComponent<ModelFrameEvent>();
                if (action != null)
                {
                    action.SetListenTarget(this.oModel);
                }
            }
        }
    }

    /// <summary>
    /// UIModelsInfo
    /// </summary>
    public class UIModelsInfo : UIModelInfo
    {
        /// <summary>
        /// load models
        /// </summary>
        public GameObject[] oModels;

        /// <summary>
        /// OnLoadComplete
        /// </summary>
        public override void OnLoadComplete()
        {
            // Unlike the base version there is no Animator check, and each slot is read directly,
            // so this expects every slot to be filled, which LoadRoleModelsComplete ensures before
            // it calls OnLoadEnd.
            if (oModels == null)
            {
                return;
            }
            for (int i = 0, count = oModels.Length; i < count; i++)
            {
                var action = oModels[i].GetComponent<ModelFrameEvent>();
                if (action != null)
                {
                    action.SetListenTarget(this.oModels[i]);
                }
            }
        }

        /// <summary>
        /// init models
        /// </summary>
        public void InitModel(int maxNum)
        {
            // Previous models are destroyed at once with DestroyImmediate, and the new array
            // starts with every slot null, which is how LoadRoleModelsComplete counts arrivals.
            // This is also how a reused multi-model info drops its old models, since
            // DestroyCraeterRoleModel only clears oModel.
            if (oModels != null)
            {
                for (int i = 0, count = oModels.Length; i < count; i++)
                {
                    UnityEngine.Object.DestroyImmediate(oModels[i]);
                }
            }
            oModels = new GameObject[maxNum];
        }

        /// <summary>
        /// add every model
        /// </summary>
        public void AddModel(GameObject model, int index)
        {
            if (model == null)
            {
                return;
            }
            // Turns the model 180 degrees about Y; AssembleRoleModels later sets localRotation
            // again for both render types it handles.
            Vector3 localRotation = Vector3.zero;
            localRotation.x = 0;
            localRotation.y = 180;
            localRotation.z = 0;
            model.transform.localRotation = Quaternion.Euler(localRotation);
            // Filling by index means loads that finish out of order still land in request order;
            // index must be below the length given to InitModel.
            oModels[index] = model;
        }
    }

    /// <summary>
    /// last loading role
    /// </summary>
    public static string loadingRoleName = string.Empty;

    /// <summary>
    /// stage of the last loading role
    /// </summary>
    private static UIModelInfo loadingRoleInfo = null;

    /// <summary>
    /// last loading scene
    /// </summary>
    public static string loadingSceneName = string.Empty;

    /// <summary>
    /// Next vertical offset handed out by GetCurRTYOffSet; it starts at 1000 and cycles in steps of
    /// 100 up to 3000.
    /// </summary>
    private static float renderTextureOffSet   = 1000;
    /// <summary>
    /// create main role model
    /// </summary>
	public static void CreateMainRoleUIModel(int RoleSex, int RoleCareer, GameObject mouseSpinParent, UIModelInfo lastInfo = null, RoleModel modelInfo = null, Action<UIModelInfo> callback = null, ModelRenderType type = ModelRenderType.RenderTexture)
    {
        // Without a previous info, a stage prefab is loaded that renders through Camera.main
        // rather than a render texture; with one, its stage is kept and only its model is
        // destroyed before the new role loads.
        if (lastInfo == null)
        {
            CreateUIModelWithoutRT(ResourceDefine.LoginStageModel + "LoginStageModel", (uInfo) =>
            {
                // The spin parent doubles as a liveness check: if it was destroyed while the stage
                // loaded, the stage is torn down and the callback never runs.
                if (mouseSpinParent == null)
                {
                    DestroryUIModel(uInfo);
					return;
                }
                LoadMainRoleModel(uInfo, RoleSex, RoleCareer, mouseSpinParent, callback, type, modelInfo);
            });
        }
        else
        {
            DestroyCraeterRoleModel(lastInfo);
            // The same stage and its camera are reused for the new role; only the previous model
            // has been destroyed.
            LoadMainRoleModel(lastInfo, RoleSex, RoleCareer, mouseSpinParent, callback, type, modelInfo);
        }
    }
    /// <summary>
    /// load MainRoleModel
    /// </summary>
    private static void LoadMainRoleModel(UIModelInfo info, int RoleSex, int RoleCareer, GameObject mouseSpinParent, Action<UIModelInfo> callback, ModelRenderType type, RoleModel roleInfo)
    {
        // Model names come from the role template for this career and sex; when no entry exists
        // nothing is loaded and callback is never called.
        var mInfo = TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(RoleCareer, RoleSex);
        if (mInfo != null)
        {
            ModelLoader.AssembleRoleForUI assem = new ModelLoader.AssembleRoleForUI();            
            if (roleInfo == null)
            {
                // Recording the name and stage before the asynchronous load starts lets the
                // completion callback compare against whichever request was made last.
                loadingRoleName = mInfo.HighModel;
                loadingRoleInfo = info;
                assem.strModel = mInfo.HighModel;
                assem.path = ResourceDefine.ObjectPath;
                // Without a RoleModel the plain high-detail model is loaded with no assembly of
                // weapon or cloth parts.
                assem.needAssemble = false;
                assem.callFunc = (assemble =>
                {
                    if (mouseSpinParent == null)
                    {
                        // A destroyed spin parent means the UI is gone: the freshly loaded model
                        // and the stage are both destroyed and callback is skipped.
                        DestroyUtils.GameDestory(assemble.fbxObj, false);
                        DestroryUIModel(info);
                        return;
                    }
                    // loadingRoleName is static and holds the most recently requested model. A
                    // finished load whose name no longer matches has been superseded, so it
                    // destroys its model, and the stage unless the newer request reuses it,
                    // rather than showing the stale character.
                    if (mInfo.HighModel != loadingRoleName)
                    {
                        DestroyUtils.GameDestory(assemble.fbxObj, false);
                        if (info != loadingRoleInfo)
                        {
                            DestroryUIModel(info);
                        }
                        return;
                    }
                    // RoleCareer goes in as the offset: for CreateRole it selects
                    // InfoParams[RoleCareer - 1] and becomes the frame event's career; for other
                    // types a nonzero career is used directly as the stage's downward offset.
                    AssembleRoleModel(assemble.fbxObj, info, mouseSpinParent, type,RoleCareer);
                    if (callback != null)
                    {
                        callback(info);
                    }
                });
            }
            else
            {
                // With a RoleModel the model is assembled and combined with its weapon and cloth
                // parts, and the model id becomes the name checked for supersession.
                loadingRoleName = roleInfo.modelId;
                loadingRoleInfo = info;
                assem.needAssemble = true;
                assem.needCombine = true;
                assem.strModel = roleInfo.modelId;
                assem.weaponId = roleInfo.weapenModel;
                assem.clothId = roleInfo.clothModel;
                assem.path = roleInfo.path;
                assem.sex = (EnumSex)roleInfo.gender;
                assem.weapenEff = roleInfo.weapenEff;
                assem.clothEff = roleInfo.clothEff;
                assem.callFunc = (assemble =>
                {
                    if (mouseSpinParent == null)
                    {
                        DestroyUtils.GameDestory(assemble.fbxObj, false);
                        DestroryUIModel(info);
                        return;
                    }
                    // Same supersession check as the first branch, keyed on the model id instead
                    // of the template's model name.
                    if (roleInfo.modelId != loadingRoleName)
                    {
                        DestroyUtils.GameDestory(assemble.fbxObj, false);
                        if (info != loadingRoleInfo)
                        {
                            DestroryUIModel(info);
                        }
						return;
                    }

                    // Effects are attached to the model before AssembleRoleModel moves it onto the
                    // stage; part effects for weapon and body follow through ModelLoader with the
                    // same part ids.
                    AssembleEffect(assem);
                    AssembleRoleModel(assemble.fbxObj, info, mouseSpinParent, type, RoleCareer);
					Dictionary<RehandlePart, string> partIds = new Dictionary<RehandlePart, string>();
					partIds.Add(RehandlePart.Weapon, assem.weaponId);
					partIds.Add(RehandlePart.Body, assem.clothId);
					ModelLoader.LoadModelEffForUI(partIds, info);

                    if (callback != null)
                    {
                        callback(info);
                    }
                });
            }
            // Starts the asynchronous load; everything in callFunc above runs only when it
            // finishes.
            ModelLoader.LoadModelForUI(assem, false, true);
        }
    }

    /// <summary>
    /// create role model with render texture
    /// </summary>
    /// <param name="mInitTrans">The model's local transform is always reset when it is attached
    /// (AssembleRoleModel), which is what true asks for; false is not honoured.</param>
	public static void CreateUIModel(string sceneModelName, GameObject modelParent, GameObject mouseSpinParent, RoleModel modelInfo, bool isChangeCamera, UIModelInfo lastInfo, Action<UIModelInfo> callback = null, ModelRenderType type = ModelRenderType.RenderTexture, float offset = 0,Vector3 camPos = default(Vector3), Vector3 camRotate = default(Vector3), bool Presenets = true, bool mInitTrans = true)
    {
        // A missing parent returns at once with no callback; the parent's RectTransform size also
        // sets the render texture size.
        if (modelParent == null)
        {
            return;
        }
        if (lastInfo == null)
        {
            CreateUIModelWithRT<UIModelInfo>(ResourceDefine.LoginStageModel + sceneModelName, (info) =>
            {
                if (modelParent == null)
                {
                    DestroryUIModel(info);
                    return;
                }
                // Both the stage callback and the model callback recheck modelParent, since each
                // step completes asynchronously and the panel may have closed in between.
                LoadRoleModel(info, modelParent, mouseSpinParent, modelInfo, (uiInfo) =>
                {
                    if (modelParent == null)
                    {
                        DestroryUIModel(uiInfo);
                        return;
                    }
                    // Restores the RawImage to full white once the model is visible.
                    modelParent.GetComponent<RawImage>().color = Color.white;
                    if (callback != null)
                    {
                        callback(uiInfo);
                    }
                }, type, offset);
            }, modelParent.GetComponent<RectTransform>().rect.width, modelParent.GetComponent<RectTransform>().rect.height, isChangeCamera, camPos, camRotate);
        }
        else
        {
            // Reuse keeps the stage, camera and render texture and destroys only the old model.
            // Presenets reaches LoadModelForUI only on this path; a new stage always passes true.
            DestroyUtils.GameDestory(lastInfo.oModel);
            LoadRoleModel(lastInfo, modelParent, mouseSpinParent, modelInfo, (uiInfo) =>
            {
                if (modelParent == null)
                {
                    DestroryUIModel(uiInfo);
                    return;
                }
                modelParent.GetComponent<RawImage>().color = Color.white;
                if (callback != null)
                {
                    callback(uiInfo);
                }
            }, type, offset, Presenets);
        }
    }

    /// <summary>
    /// create role model with render texture
    /// </summary>
    private static void LoadRoleModel(UIModelInfo info, GameObject modelParent, GameObject mouseSpinParent, RoleModel modelInfo, Action<UIModelInfo> callback, ModelRenderType type,float offset,bool PresentMultiple = true)
    {
        ModelLoader.AssembleRoleForUI assem = new ModelLoader.AssembleRoleForUI();
        assem.strModel = modelInfo.modelId;
        assem.weaponId = modelInfo.weapenModel;
        assem.clothId = modelInfo.clothModel;
        assem.path = modelInfo.path;
        assem.sex = (EnumSex)modelInfo.gender;
        assem.weapenEff = modelInfo.weapenEff;
        assem.clothEff = modelInfo.clothEff;
        // needAssemble comes from the RoleModel here, so the caller decides whether parts are
        // assembled.
        assem.needAssemble = modelInfo.needAssemble;
        assem.callFunc = (assemble =>
        {
            // Animation events are turned off on the model's Animators before anything else, so
            // the preview animates without firing them.
            CloseFrameEvent(assemble.fbxObj);
            AssembleEffect(assem);
            AssembleRoleModel(assemble.fbxObj, info, mouseSpinParent, type, offset);
            // OnLoadEnd runs after placement so the frame event binding and the RawImage texture
            // see the final model.
            OnLoadEnd(info, modelParent, type);
            if (callback != null)
            {
                callback(info);
            }
        });
        ModelLoader.LoadModelForUI(assem, false, PresentMultiple);
    }

    /// <summary>
    /// LoadRoleModel
    /// </summary>
	public static void LoadRoleModel(GameObject modelParent, GameObject mouseSpinParent, RoleModel modelInfo, Action<GameObject> callback, Camera camera)
	{
		// Loads a role without any stage or render texture: the model keeps whatever parent the
		// loader gives it, its local transform is reset and the given camera's culling mask is
		// replaced. Unlike the stage variant it also passes marker ids and leaves needAssemble at
		// its default.
		ModelLoader.AssembleRoleForUI assem = new ModelLoader.AssembleRoleForUI();
		assem.strModel = modelInfo.modelId;
		assem.weaponId = modelInfo.weapenModel;
		assem.clothId = modelInfo.clothModel;
		assem.path = modelInfo.path;
		assem.sex = (EnumSex)modelInfo.gender;
		assem.weapenEff = modelInfo.weapenEff;
		assem.clothEff = modelInfo.clothEff;
        assem.markerId = modelInfo.markId;
        assem.markerSkinId = modelInfo.markerSkinId;
		assem.callFunc = (assemble =>
		{
			CloseFrameEvent(assemble.fbxObj);
			AssembleEffect(assem);
            AssembleRoleModel(assemble.fbxObj, mouseSpinParent, camera);
			if (callback != null)
			{
				// The caller receives the model object itself, not a UIModelInfo.
				callback(assemble.fbxObj);
			}
		});
		ModelLoader.LoadModelForUI(assem, false, true);
	}

	/// <summary>
	/// create role model with render texture
	/// </summary>
	public static void CreateUIModels(string sceneModelName, GameObject modelParent, GameObject mouseSpinParent, RoleModel[] modelInfos, bool isChangeCamera, UIModelsInfo lastInfo, Action<UIModelsInfo> callback = null, ModelRenderType type = ModelRenderType.RenderTexture, Vector3 camPos = new Vector3(), Vector3 camRotate = new Vector3(), bool needBlack = true)
    {
		// While loading, the RawImage is tinted a fixed grey-blue; the completion callback sets it
		// back to white.
		if (modelParent != null && needBlack)
		{
			modelParent.GetComponent<RawImage>().color = new Color(193f/255, 201f/255, 217f/255);
		}
        if (lastInfo == null)
        {
            CreateUIModelWithRT<UIModelsInfo>(ResourceDefine.LoginStageModel + sceneModelName, (info) =>
            {
                if (modelParent == null)
                {
                    DestroryUIModel(info);
                    return;
                }
                LoadRoleModels(info, modelParent, mouseSpinParent, modelInfos, (uiInfo) =>
                {
                    if (modelParent == null)
                    {
                        DestroryUIModel(uiInfo);
                        return;
                    }
                    modelParent.GetComponent<RawImage>().color = Color.white;
                    if (callback != null)
                    {
                        callback(uiInfo);
                    }
                }, type);
            }, modelParent.GetComponent<RectTransform>().rect.width, modelParent.GetComponent<RectTransform>().rect.height, isChangeCamera, camPos, camRotate);
        }
        else
        {
            // DestroyCraeterRoleModel only clears oModel; the old models in oModels are destroyed
            // by InitModel inside LoadRoleModels.
            DestroyCraeterRoleModel(lastInfo);
            LoadRoleModels(lastInfo, modelParent, mouseSpinParent, modelInfos, (uiInfo) =>
			{
				// Here a destroyed parent only skips the color reset; the callback still runs,
				// unlike on the new-stage path.
				if (modelParent != null)
				{
					modelParent.GetComponent<RawImage>().color = Color.white;
				}
                if (callback != null)
                {
                    callback(uiInfo);
                }
            }, type);
        }
    }

    /// <summary>
    /// create role model with render texture
    /// </summary>
	private static void LoadRoleModels(UIModelsInfo info, GameObject modelParent, GameObject mouseSpinParent, RoleModel[] modelInfos, Action<UIModelsInfo> callback, ModelRenderType type)
    {
        // A null array loads nothing and the callback never runs. An empty array also never
        // completes, because no load ever calls LoadRoleModelsComplete.
        if (modelInfos == null)
        {
            return;
        }
        // InitModel sizes the slot array to the request count and clears old models before any
        // load starts.
        info.InitModel(modelInfos.Length);
        for (int i = 0; i < modelInfos.Length; i++)
        {
            // Copying i gives each closure its own index; capturing the shared loop variable would
            // read modelInfos.Length in every callback.
            int index = i;
            RoleModel modelInfo = modelInfos[i];
            ModelLoader.AssembleRoleForUI assem = new ModelLoader.AssembleRoleForUI();
            assem.strModel = modelInfo.modelId;
            assem.needAssemble = modelInfo.needAssemble;
            assem.weaponId = modelInfo.weapenModel;
            assem.clothId = modelInfo.clothModel;
            assem.path = modelInfo.path;
            assem.sex = (EnumSex)modelInfo.gender;
            assem.markerId = modelInfo.markId;
            assem.callFunc = (assemble) =>
            {
                LoadRoleModelsComplete(assem.fbxObj, index, modelInfos.Length, info, modelParent, mouseSpinParent, callback, type);
            };
            ModelLoader.LoadModelForUI(assem, false, true);
        }
    }

    /// <summary>
    /// load every model complete
    /// </summary>
    private static void LoadRoleModelsComplete(GameObject modelIns, int index, int maxNum, UIModelsInfo info, GameObject modelParent, GameObject mouseSpinParent, Action<UIModelsInfo> callback, ModelRenderType type)
    {
        // A null model returns before its slot is filled, so if any one load yields null the
        // count never reaches maxNum and neither the callback nor the assembly runs.
        if (modelIns == null)
        {
            return;
        }
        info.AddModel(modelIns, index);
        // Completion is judged by this info's own filled slots, so two multi-model loads running
        // at once do not count each other's completions.
        int filledNum = 0;
        for (int i = 0, count = info.oModels.Length; i < count; i++)
        {
            if (info.oModels[i] != null)
            {
                filledNum++;
            }
        }
        // Example with three models: the first two arrivals count 1 and 2 and return; the third
        // makes 3, so placement, OnLoadEnd and the callback run once, in that order.
        if (filledNum >= maxNum)
        {
            AssembleRoleModels(info, mouseSpinParent, type);
            OnLoadEnd(info, modelParent, type);
            if (callback != null)
            {
                callback(info);
            }
        }
    }

    /// <summary>
    /// add some effs for model
    /// </summary>
    private static void AssembleEffect(ModelLoader.AssembleRoleForUI assem)
    {
        // Both effects attach to the loaded model's transform, so assem.fbxObj must already be
        // set. The weapon effect goes to Slot.None and the cloth effect is played twice, once on
        // each shoulder slot.
        if (!string.IsNullOrEmpty(assem.weapenEff))
        {
            Instance.Get<EffectControl>().PlayAttachPointEffect(assem.weapenEff, assem.fbxObj.transform, AttachmentPoint.Slot.None, null, null);
        }
        if (!string.IsNullOrEmpty(assem.clothEff))
        {
            Instance.Get<EffectControl>().PlayAttachPointEffect(assem.clothEff, assem.fbxObj.transform, AttachmentPoint.Slot.LeftShoulders, null, null);
            Instance.Get<EffectControl>().PlayAttachPointEffect(assem.clothEff, assem.fbxObj.transform, AttachmentPoint.Slot.RightShoulders, null, null);
        }
    }

    /// <summary>
    /// close model frame event
    /// </summary>
    private static void CloseFrameEvent(GameObject parent)
    {
        // Setting fireEvents false stops animation events being sent from clips;
        // GetComponentsInChildren also covers the root and by default finds only active objects.
        Animator[] animators = parent.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].fireEvents = false;
        }
    }

    /// <summary>
    /// Assemble single ui model
    /// </summary>
    private static void AssembleRoleModel(GameObject mModel, UIModelInfo mInfo, GameObject mouseSpinParent, ModelRenderType mType, float offset = 0)
    {
        // A null model or info returns without touching the stage.
        if (mModel == null || mInfo == null)
        {
            return;
        }

        int mLayer = GameLayer.Layer_UIModel;
        UtilTools.SetLayer(mModel, mLayer);
        // The model is moved under the stage root and renamed "FBX" before its placement is set.
        mModel.transform.AttachTo(mInfo.oRoot.transform, true);
        mModel.name = "FBX";

        switch (mType)
        {
            case ModelRenderType.RenderTexture:
                // RenderTexture placement is the stage origin with unit scale and no rotation, and
                // the model becomes info.oModel.
                mModel.transform.localPosition = Vector3.zero;
                mModel.transform.localScale = Vector3.one;
                mModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
                mInfo.oModel = mModel;
                break;
			case ModelRenderType.CreateRole:
				LoginStageParams stageParams = mInfo.oRoot.GetComponent<LoginStageParams>();
				// offset carries a career index here: 1 selects InfoParams[0], so offset must be
				// at least 1 and within InfoParams.
				LoginStageParam info =  stageParams.InfoParams[(int)offset - 1];
				Vector3 localPosition = Vector3.zero;
				localPosition.x = info.ModelPosition.x;
				localPosition.y = info.ModelPosition.y;
				localPosition.z = info.ModelPosition.z;
				mModel.transform.localPosition = localPosition;
				localPosition.x = info.ModelRotation.x;
				localPosition.y = info.ModelRotation.y;
				localPosition.z = info.ModelRotation.z;
				mModel.transform.localRotation = Quaternion.Euler(localPosition);
				// Created-role previews are drawn at 1.5 times scale.
				mModel.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				mInfo.oModel = mModel;
				break;
        }
        // A render type not handled above leaves oModel unchanged. The three layers are ORed into
        // the existing culling mask, keeping its other bits.
        if (mInfo.camera != null)
        {
            mInfo.camera.cullingMask |= 1 << GameLayer.Layer_AmbienceSphere;
            mInfo.camera.cullingMask |= 1 << GameLayer.Layer_UIModel;
            mInfo.camera.cullingMask |= 1 << GameLayer.Layer_Effect;
        }
        if (mType == ModelRenderType.CreateRole)
		{
			// CreateRole models get both frame event components, with the ModelFrameEvent
			// listening on the model itself and the CreateRoleFrameEvent given the stage
			// parameters and the career.
			var action = mInfo.oModel.AddComponent<CreateRoleFrameEvent>();
			ModelFrameEvent modelFrameEvent = mInfo.oModel.AddComponent<ModelFrameEvent>();
			modelFrameEvent.SetListenTarget(mInfo.oModel);
            action.loginStageParams = mInfo.oRoot.GetComponent<LoginStageParams>();
            action.career = (int)offset;
        }
        else
        {
            // An offset of 0 draws a fresh one from GetCurRTYOffSet, which advances the shared
            // counter. Example: with the counter at 1200 the root moves to local y -1200 and the
            // next draw gets 1300.
            if(offset == 0 )
            {
                offset = GetCurRTYOffSet();
            }
            // Setting the root's local y here replaces the y it was given when the stage was
            // created.
            mInfo.oRoot.transform.localPosition = new Vector3(0, -offset, 0);
            AddSpinWithMouse(mouseSpinParent, mInfo, mType);
        }
    }

    /// <summary>
    /// Assemble single ui model
    /// </summary>
	public static void AssembleRoleModel(GameObject mModel, GameObject mouseSpinParent, Camera camera)
	{
		if (mModel == null)
		{
			return;
		}
		// This overload does not reparent the model; the zeroed transform is relative to whatever
		// parent it already has, and the camera's culling mask is overwritten rather than
		// extended.
		int mLayer = GameLayer.Layer_UIModel;
		UtilTools.SetLayer(mModel, mLayer);
		mModel.name = "FBX";
		mModel.transform.localPosition = Vector3.zero;
		mModel.transform.localScale = Vector3.one;
		mModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
        mModel.SetActive(true);
		if (camera != null)
		{
			camera.cullingMask = GameLayer.Mask_UIModel | GameLayer.Mask_AmbienceSphere | GameLayer.Mask_Effect;
		}
	}

	/// <summary>
	/// Assemble ui models
	/// </summary>
	private static void AssembleRoleModels(UIModelsInfo mInfo, GameObject mouseSpinParent, ModelRenderType mType)
    {
        // Needs the stage root and the model array; individual slots are not null-checked, so
        // every slot must be filled, as LoadRoleModelsComplete ensures.
        if (mInfo == null || mInfo.oModels == null || mInfo.oRoot == null)
        {
            return;
        }

        for (int i = 0, count = mInfo.oModels.Length; i < count; i++)
        {
            GameObject model = mInfo.oModels[i];
            int mLayer = GameLayer.Layer_UIModel;
            UtilTools.SetLayer(model, mLayer);
            model.transform.AttachTo(mInfo.oRoot.transform, true);
            model.name = "FBX_" + (i + 1);
            // Stage prefabs for RenderTexture mode need children flagPoint_1, flagPoint_2 and so
            // on, one per model; model i is placed at the local position of flagPoint_(i+1).
            GameObject tmpPoint = mInfo.oRoot.FindChild("flagPoint_" + (i + 1));
            switch (mType)
            {
                case ModelRenderType.RenderTexture:
                    model.transform.localPosition = tmpPoint.transform.localPosition;
                    model.transform.localScale = Vector3.one;
                    model.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    // Models are activated here as each one is placed.
                    model.SetActive(true);
                    break;
                case ModelRenderType.CreateRole:
				LoginStageParams loginStageParams = mInfo.oRoot.GetComponent<LoginStageParams>();
				// CreateRole mode uses InfoParams[i], so the stage parameters need at least as
				// many entries as models; scale stays 1, unlike the single-model path.
				LoginStageParam infot =  loginStageParams.InfoParams[i];
				Vector3 localPositiont = Vector3.zero;
				localPositiont.x = infot.ModelPosition.x;
				localPositiont.y = infot.ModelPosition.y;
				localPositiont.z = infot.ModelPosition.z;
				model.transform.localPosition = localPositiont;
				localPositiont.x = infot.ModelRotation.x;
				localPositiont.y = infot.ModelRotation.y;
				localPositiont.z = infot.ModelRotation.z;
				model.transform.localRotation = Quaternion.Euler(localPositiont);
				model.transform.localScale = Vector3.one;
                    model.SetActive(true);
                    break;
            }
            
        }
        if (mInfo.camera != null)
        {
            // The mask is replaced, and unlike the single-model path it leaves out the effect
            // layer.
            mInfo.camera.cullingMask = (GameLayer.Mask_UIModel | GameLayer.Mask_AmbienceSphere);
        }

        switch (mType)
        {
            case ModelRenderType.RenderTexture:
                AddSpinWithMouse(mouseSpinParent, mInfo, mType);
                break;
			case ModelRenderType.CreateRole:
				// oModel is never set for a multi-model info, so the first model is used instead.
				GameObject model = mInfo.oModel != null ? mInfo.oModel : mInfo.oModels[0];
				var action = model.AddComponent<CreateRoleFrameEvent>();
				ModelFrameEvent modelFrameEvent = model.AddComponent<ModelFrameEvent>();
				modelFrameEvent.SetListenTarget(model);
				action.loginStageParams = mInfo.oRoot.GetComponent<LoginStageParams>();
				break;
        }
    }

    /// <summary>
    /// add spin script
    /// </summary>
    private static void AddSpinWithMouse(GameObject mouseSpinParent, UIModelInfo info, ModelRenderType mType)
    {
        // Does nothing without an info, its oModel or a spin parent.
        if (info == null || info.oModel == null || mouseSpinParent == null)
        {
            return;
        }

        // An existing SpinWithMouse is reused, so one spin parent drives only the most recently
        // assigned model.
        SpinWithMouse mouseCom = mouseSpinParent.GetComponent<SpinWithMouse>();
        if (mouseCom == null)
        {
            mouseCom = mouseSpinParent.AddComponent<SpinWithMouse>();
        }
        mouseCom.Target = info.oModel.transform;
    }

    /// <summary>
    /// OnLoadEnd
    /// </summary>
    private static void OnLoadEnd(UIModelInfo info, GameObject modelParent, ModelRenderType type)
    {
        if (info == null)
        {
            return;
        }

        // OnLoadComplete is virtual, so for a UIModelsInfo it binds every model's frame event
        // here.
        info.OnLoadComplete();

        // Only RenderTexture mode feeds the RawImage; its material is replaced only when the info
        // carries one.
        if (modelParent != null && type == ModelRenderType.RenderTexture)
        {
            RawImage img = modelParent.GetComponent<RawImage>();
            img.texture = info.rtexture;
            if (info.material != null)
            {
                img.material = info.material;
            }
        }
    }

    /// <summary>
    /// create ui model render texture
    /// </summary>
    public static void CreateUIModelWithRT<T>(string strFileName, Action<T> callback, float rtWidth, float rtheight, bool isChangeCamera = false, Vector3 vCameraPos = default(Vector3), Vector3 vCameraRot = default(Vector3)) where T : UIModelInfo
    {
        GameObject goRoot = null;
        // The load is asynchronous; everything below runs in its callback, and a null instance
        // returns without calling callback.
        ResourceManagerEx.LoadRes(strFileName, (args) =>
        {
            // CacheObjects.Instantiate creates the stage instance from the loaded prefab in
            // args[0].
            goRoot = CacheObjects.Instantiate(args[0] as GameObject) as GameObject;
            if (goRoot != null)
            {
                // Activator lets one method build either UIModelInfo or UIModelsInfo for the
                // caller.
                T info = Activator.CreateInstance<T>();
                // GetComponentInChildren skips inactive objects, so when no camera is active, the
                // stage's child named "Camera" plus the main role's job is activated and used
                // instead.
                info.camera = goRoot.transform.GetComponentInChildren<Camera>();
                if (info.camera == null)
                {
                    GameObject cameraGo = goRoot.FindChild("Camera" + ObjectManager.mRole.job);
                    if (cameraGo != null)
                    {
                        cameraGo.SetActive(true);
                        info.camera = goRoot.FindChild("Camera" + ObjectManager.mRole.job).GetComponent<Camera>();
                    }
                }
                // The position is set locally, but the rotation is applied as world Euler angles.
                if (isChangeCamera)
                {
                    info.camera.transform.localPosition = vCameraPos;
                    info.camera.transform.eulerAngles = vCameraRot;
                }
                // A zero width or height falls back to the full screen size from
                // ResolutionConstrain. Otherwise the rect is doubled, and a doubled side that
                // exceeds the screen is clamped, with the other side scaled by the same ratio.
                if (rtWidth == 0 || rtheight == 0)
                {
                    rtWidth = ResolutionConstrain.Instance.width;
                    rtheight = ResolutionConstrain.Instance.height;
                }
                else
                {
                    // Example on a 1280 by 720 screen: a 400 by 300 rect fits when doubled and
                    // becomes 800 by 600.
                    if (rtWidth * 2 <= ResolutionConstrain.Instance.width && rtheight * 2 <= ResolutionConstrain.Instance.height)
                    {
                        rtWidth *= 2;
                        rtheight *= 2;
                    }
                    else if (rtWidth * 2 > ResolutionConstrain.Instance.width && rtheight * 2 > ResolutionConstrain.Instance.height)
                    {
                        // When both doubled sides exceed the screen, the shorter side is the one
                        // clamped to its screen dimension and the longer is divided by the same
                        // factor.
                        if (rtheight < rtWidth)
                        {
                            var spe = rtheight * 2 / ResolutionConstrain.Instance.height;
                            rtheight = ResolutionConstrain.Instance.height;
                            rtWidth = rtWidth * 2 / spe;
                        }
                        else
                        {
                            var spe = rtWidth * 2 / ResolutionConstrain.Instance.width;
                            rtWidth = ResolutionConstrain.Instance.width;
                            rtheight = rtheight * 2 / spe;
                        }
                    }
                    else if (rtWidth * 2 <= ResolutionConstrain.Instance.width && rtheight * 2 > ResolutionConstrain.Instance.height)
                    {
                        var spe = rtheight * 2 / ResolutionConstrain.Instance.height;
                        rtheight = ResolutionConstrain.Instance.height;
                        rtWidth = rtWidth * 2 / spe;
                    }
                    else if (rtWidth * 2 > ResolutionConstrain.Instance.width && rtheight * 2 <= ResolutionConstrain.Instance.height)
                    {
                        // Example on 1280 by 720: an 800 by 300 rect doubles to 1600 by 600; spe
                        // is 1600 / 1280 = 1.25, so the result is 1280 by 480.
                        var spe = rtWidth * 2 / ResolutionConstrain.Instance.width;
                        rtWidth = ResolutionConstrain.Instance.width;
                        rtheight = rtheight * 2 / spe;
                    }
                }

                // The float sizes are truncated by the int casts.
                info.rtexture = new RenderTexture((int)rtWidth, (int)rtheight, 16);
                info.rtexture.isPowerOfTwo = true;

                info.oRoot = goRoot;
                info.rtexture.antiAliasing = 1;
                info.rtexture.depth = 24;
                info.rtexture.filterMode = FilterMode.Trilinear;
                info.rtexture.wrapMode = TextureWrapMode.Clamp;
                info.rtexture.anisoLevel = 1;
				if (info.oRoot != null)
				{
					// The stage moves to world y minus the next offset from the shared cycle, for
					// example -1000 for one stage and -1100 for the next.
					info.oRoot.transform.position = new Vector3(0, -GetCurRTYOffSet(), 0);
                }
                // The camera object is switched off and on after the texture is bound, so it is
                // re-enabled with the new target.
                info.camera.targetTexture = info.rtexture;
                info.camera.gameObject.SetActive(false);
                info.camera.gameObject.SetActive(true);
                if (callback != null)
                {
                    callback(info);
                }
            }
        }, LoadedWeight.High, TYPERES.ETE_PREFAB);
    }

	/// <summary>
	/// Loads a stage prefab that renders with Camera.main, with no render texture and no offset;
	/// the stage becomes oRoot, oModel starts null, and the info is handed over only through
	/// callback.
	/// </summary>
	public static void CreateUIModelWithoutRT(string strFileName, Action<UIModelInfo> callback = null)
	{
		GameObject goRoot = null;
		UIModelInfo uInfo = null;
		ResourceManagerEx.LoadRes(strFileName, (args) =>
        {
            goRoot = CacheObjects.Instantiate(args[0] as GameObject) as GameObject;
            if (goRoot != null && goRoot != null)
            {
                uInfo = new UIModelInfo();
                uInfo.camera = Camera.main;
                uInfo.oModel = null;
                uInfo.oRoot = goRoot;
				if (callback != null)
				{
					callback(uInfo);
				}
            }
        }, LoadedWeight.High, TYPERES.ETE_PREFAB);
	}

    /// <summary>
    /// create ui model render texture
    /// </summary>
    public static UIModelInfo CreateUIModelWithRT(GameObject oModel, string strFileName, Vector3 scale, float rtWidth = 0, float rtheight = 0, 
        float iRotate = 180f, float fPosX = 0f, float fPosY = 0f, float fPosZ = 0f, string strShaderPath = "", bool bRepeatShader = true,
        Vector3 vCameraPos = default(Vector3), Vector3 vCameraRot = default(Vector3), Action<UIModelInfo> callback = null)
    {
        // Unlike the other Create methods, this overload gets a model that is already loaded, sets
        // its layer immediately, and attaches it when the stage arrives.
        if (oModel == null)
        {
            return null;
        }
        int mLayer = GameLayer.Layer_UIModel;
        UtilTools.SetLayer(oModel, mLayer);
        UIModelInfo uInfo = null;
        GameObject goRoot = null;
        ResourceManagerEx.LoadRes(strFileName, (args) =>
        {
            goRoot = CacheObjects.Instantiate(args[0] as GameObject) as GameObject;
            if (goRoot != null)
            {
                oModel.transform.AttachTo(goRoot.transform, true);
                Vector3 localPosition = Vector3.zero;
                localPosition.x = fPosX;
                localPosition.y = fPosY;
                localPosition.z = fPosZ;
                oModel.transform.localPosition = localPosition;
                Vector3 localRotation = Vector3.zero;
                localRotation.x = 0;
                // iRotate turns the model about Y only; the default of 180 turns it half around
                // relative to the stage.
                localRotation.y = iRotate;
                localRotation.z = 0;
                oModel.transform.localRotation = Quaternion.Euler(localRotation);
                oModel.transform.localScale = scale;

                uInfo = new UIModelInfo();
                // The stage must have a child named "Camera" whose Camera object has a parent
                // transform, since the position and rotation are applied to that parent.
                uInfo.camera = goRoot.transform.gameObject.FindChild("Camera").GetComponent<Camera>();
                uInfo.camera.transform.parent.localPosition = vCameraPos;
                uInfo.camera.transform.parent.eulerAngles = vCameraRot;
                uInfo.oModel = oModel;
                if (rtWidth != 0 && rtheight != 0)
                {
                    // The cast applies before doubling: a width of 200.7 gives 400. No clamping to
                    // the screen is done here.
                    uInfo.rtexture = new RenderTexture((int)rtWidth * 2, (int)rtheight * 2, 16);
                }
                else
                {
                    uInfo.rtexture = new RenderTexture(ResolutionConstrain.Instance.width, ResolutionConstrain.Instance.height, 16);
                }

                uInfo.rtexture.isPowerOfTwo = true;

                uInfo.oRoot = goRoot;
                uInfo.rtexture.antiAliasing = 1;
                uInfo.rtexture.depth = 24;
                uInfo.rtexture.filterMode = FilterMode.Trilinear;
                uInfo.rtexture.wrapMode = TextureWrapMode.Clamp;
                uInfo.rtexture.anisoLevel = 1;
                uInfo.camera.targetTexture = uInfo.rtexture;
                uInfo.camera.gameObject.SetActive(false);
                uInfo.camera.gameObject.SetActive(true);
                if (callback != null)
                {
                    callback(uInfo);
                }
            }
        }, LoadedWeight.High, TYPERES.ETE_PREFAB);

        // The load is asynchronous, so this usually returns null. The info is filled in only
        // inside the load's callback, which hands it to callback.
        return uInfo;
    }

    /// <summary>
    /// add directional light
    /// </summary>
    public static void AddDirectionalLight(UIModelInfo info, Vector3 pos, Vector3 rot, Color color, float intensity = 0.5f)
    {
        if (info == null)
        {
            return;
        }
        // The light is parented to the stage root, but its position and rotation are then set in
        // world space. It is not stored in info.oLight, so SetLight does not act on it.
        GameObject light = new GameObject("Directional");
        light.transform.parent = info.oRoot.transform;
        Light mLight = light.AddComponent<Light>();
        mLight.type = LightType.Directional;
        mLight.transform.position = pos;
        mLight.transform.rotation = Quaternion.Euler(rot);
        mLight.color = color;
        mLight.intensity = intensity;
        mLight.cookieSize = 10;
        mLight.renderMode = LightRenderMode.Auto;
    }

    /// <summary>
    /// change model shader
    /// </summary>
    public static void ChangeShader(UIModelInfo info, string strShaderPath, string strPrefix = "")
    {
        if (info == null || info.oModel == null)
        {
            return;
        }
        GameObject oModel = info.oModel;

        // The requested shader is looked up through CookShaders; an empty path or a failed lookup
        // falls back to Custom/CharacterWithRimLight, and a second failure is only logged.
        Shader shader = null;
        if (!string.IsNullOrEmpty(strShaderPath))
        {
            shader = CookShaders.Find(strShaderPath);
        }
        if (shader == null)
        {
            strShaderPath = "Custom/CharacterWithRimLight";
            shader = CookShaders.Find(strShaderPath);
            if (shader == null)
            {
                LogSystem.Log("shader not find:", strShaderPath);
            }
        }
        // Inactive renderers are included. Reading Renderer.material gives each renderer its own
        // material instance, so the shader change does not reach shared materials.
        Renderer[] renders = oModel.GetComponentsInChildren<Renderer>(true);
        if (renders == null)
        {
            TimerManager.ClearTimerWithPrefix("ChooseFadeRoleOut");
            return;
        }
        for (int i = 0; i < renders.Length; i++)
        {
            if (renders[i] != null && renders[i].material != null)
            {
                renders[i].material.shader = shader;
            }
        }
    }

    /// <summary>
    /// set scene light
    /// </summary>
    public static void SetLight(UIModelInfo uInfo, bool bLight = true, float fIntensity = 1.75f,
        float fPosX = 0, float fPosY = 8.8f, float fPosZ = -3.5f)
    {
        // Only an existing oLight is adjusted; its active state changes only when it differs from
        // bLight, and the position is local to its parent.
        if (uInfo.oLight == null)
        {
            return;
        }
        if (bLight != uInfo.oLight.gameObject.activeSelf)
        {
            uInfo.oLight.gameObject.SetActive(bLight);
        }
        Vector3 localPosition = Vector3.zero;
        localPosition.x = fPosX;
        localPosition.y = fPosY;
        localPosition.z = fPosZ;
        uInfo.oLight.gameObject.transform.localPosition = localPosition;
        uInfo.oLight.intensity = fIntensity;
    }

    /// <summary>
	/// DestroyCraeterRole
	/// </summary>
	public static void DestroyCraeterRoleModel(UIModelInfo uInfo, bool entire = false)
    {
        if (uInfo == null)
        {
            return;
        }
        // entire true tears down the whole stage through DestroryUIModel; otherwise only the model
        // is destroyed and the stage, camera and render texture stay ready for reuse, as the
        // Create methods do with lastInfo.
        if (entire)
        {
            DestroryUIModel(uInfo);
        }
        else
        {
            if (uInfo.oModel != null)
            {
                DestroyUtils.GameDestory(uInfo.oModel);
            }
            uInfo.oModel = null;
        }
    }

    /// <summary>
    /// destroy UIModel
    /// </summary>
    public static void DestroryUIModel(UIModelInfo uInfo)
    {
        if (uInfo == null)
        {
            return;
        }

        // The texture is detached from the camera before it is destroyed; then every reference is
        // cleared and the stage root, which holds the camera and any models attached to it, is
        // destroyed.
        if (uInfo.camera != null)
        {
            uInfo.camera.targetTexture = null;
        }
        UnityEngine.Object.DestroyImmediate(uInfo.rtexture);
        uInfo.rtexture = null;
        uInfo.material = null;
        uInfo.camera = null;
        uInfo.oModel = null;
        DestroyUtils.GameDestory(uInfo.oRoot);
    }

    /// <summary>
    /// get animator component
    /// </summary>
    public static Animator GetModelAnimator(UIModelInfo info)
    {
        if (info == null)
        {
            return null;
        }
        // Only the Animator on the model's root object is returned, and oModel must be set.
        return info.oModel.GetComponent<Animator>();
    }

    /// <summary>
    /// GetCurRTYOffSet
    /// </summary>
    private static float GetCurRTYOffSet()
    {
        // Returns the current offset and advances the counter by 100, wrapping from 3000 back to
        // 1000: successive calls give 1000, 1100 and so on up to 3000, then 1000 again, so 21
        // values come round before any repeats.
        float curOffSetY = 0;
        curOffSetY = renderTextureOffSet;
        renderTextureOffSet = renderTextureOffSet == 3000 ? 1000 : renderTextureOffSet + 100;
        return curOffSetY;
    }
}
