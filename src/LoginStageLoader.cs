/*
 * Runs the login scene. Awake frees memory, registers this loader through Instance.Set and starts
 * loading scene data. When that load finishes, OnGameRun is hooked to the scene's load-complete
 * event. While bShowLoading is set, Update feeds scene load progress into a loading panel.
 * OnGameRun then builds the stage model and opens the panel for curStage. The role-change methods
 * need that model (uiModel) to exist first: they swap the shown character through ModelUIFactory,
 * while the camera-animator loaders set readiness flags that ChangeModel reads. The remaining
 * methods tween a shader lerp on cached scene materials, toggle paired scene effects, and tear
 * everything down in ClearData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static LogSystem;
using DG.Tweening;
using UnityEngine;
using System;
using Cross;

public class LoginStageLoader : MonoBehaviour
{
    /// <summary>
    /// Read once, inside the OnGameRun model callback, to choose which panel to open; None opens no
    /// panel.
    /// </summary>
    public enum LoginStage : int
    {
        None = 0,
        Login,
        ChooseRole,
        CreateRole,
    }

    /// <summary>
    /// Null until the scene-data callback runs; Update returns early until then.
    /// </summary>
    public GameScene scene;
    public LoginStage curStage;
    
    /// <summary>
    /// Set in Start and cleared once the stage model exists; it gates the loading panel in Update,
    /// OnGameRun and ClearData.
    /// </summary>
    bool bShowLoading = false;
    /// <summary>
    /// Shared materials found by GetMats, filled on the first colour change; writing to them
    /// affects every renderer that uses them.
    /// </summary>
    List<Material> matList;
    LoadingPanel loadingPanel;
    private bool checkModelShow = false;
    /// <summary>
    /// Stage model info set in OnGameRun and replaced by each non-null ChangeModel result.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel;
    GameObject mouseSpinGo = null;
    GameObject leftEffectLeaf, rightEffectLeaf;
    GameObject leftEffectSnow, rightEffectSnow;

    SpinWithMouse sp;
    /// <summary>
    /// Toggled by each press on the SpinWithMouse component and mirrored into the camera Animator's
    /// "In" bool.
    /// </summary>
    bool bClose = false;
    /// <summary>
    /// Last sex and career shown; the change methods compare new values against these to pick
    /// transitions, and DestroyUIModel resets both to 0.
    /// </summary>
    int sex;
    int career;

    private RoleModel roleModel;
    /// <summary>
    /// Camera assets loaded on first use and reused on later calls.
    /// </summary>
    AnimationClip loginCameraAni;
    RuntimeAnimatorController chooseRoleController;
    RuntimeAnimatorController createRoleController;

    /// <summary>
    /// Parent of the stage model's camera; its Animator drives the role-screen camera moves.
    /// </summary>
    GameObject cameraParent;
    /// <summary>
    /// Found by name in Update and used as anchors for the scene effect instances.
    /// </summary>
    GameObject leftParent, rightParent;

    /// <summary>
    /// True from the start of ChangeModel until its callback gets a non-null result; a null result
    /// leaves it true.
    /// </summary>
    private bool isLoadingModel = false;
    public bool IsLoadingModel
    {
        get { return isLoadingModel; }
    }

    /// <summary>
    /// Unused assets are unloaded and a GC is forced before the new scene loads, to free memory
    /// held from the previous scene. Config.sceneABPath is set before LoadSceneData is called.
    /// </summary>
    void Awake()
    {
        var control = Instance.Get<FirstPersonCameraControl>();
        if (control != null)
        {
            control.CameraRender = true;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Instance.Set(this);
        string scenePath = "Scenes/3011" + "/Scene";
        Config.sceneABPath = "scenes/3011";
        ResourceManagerEx.LoadSceneData(scenePath, OnSceneDataLoadComplete);
    }

    /// <summary>
    /// args[0] is taken as the GameScene. OnGameRun is subscribed here and unsubscribed in
    /// ClearData before the scene is destroyed.
    /// </summary>
    void OnSceneDataLoadComplete(params object[] args)
    {
        scene = args[0] as GameScene;
        scene.sceneLoadCompleListener += OnGameRun;
        if (Camera.main != null)
        {
            Instance.Get<SoundControl>().PlayObjectAudio(Camera.main.gameObject, "login_music_01", false);
        }
    }

    /// <summary>
    /// Moves and rotates the camera's parent, not the camera itself, to the terrain config, so any
    /// animation on that parent starts from a known pose.
    /// </summary>
    public void ResetMainCamera()
    {
        Camera.main.fieldOfView = 60f;
        Camera.main.transform.parent.position = scene.terrainConfig.cameraPosition;
        Camera.main.transform.parent.localEulerAngles = scene.terrainConfig.cameraLocalEulerAngles;
    }

    /// <summary>
    /// Runs after Awake, so Update creates the loading panel on the first frame after the scene
    /// exists.
    /// </summary>
    void Start()
    {
        bShowLoading = true;
    }

    /// <summary>
    /// GameObject.Find runs every frame only while a parent is still missing. Inside the
    /// Camera.main branch, the view update reads the FirstPersonCameraControl position, so that
    /// control must be registered. The loading panel is created once; progress is clamped, so a
    /// value of 1.2 shows as 1.
    /// </summary>
    void Update()
    {
        if (scene == null)
        {
            return;
        }
        if(leftParent == null)
        {
            leftParent = GameObject.Find("EScene_01");
        }
        if(rightParent == null)
        {
            rightParent = GameObject.Find("EScene_02");
        }
        if (Camera.main != null)
        {
            scene.UpdateView(Instance.Get<FirstPersonCameraControl>().transform.position);
            if (loadingPanel == null && bShowLoading)
            {
                loadingPanel = UIManager.ShowLoadingPanel(true);
            }

            if (loadingPanel != null && bShowLoading)
            {
                loadingPanel.UpdateLoadingBar(Mathf.Clamp01(scene.loadProgress));
            }
        }
    }

    /// <summary>
    /// Runs when the scene reports that it has finished loading. The second unload/GC pass frees
    /// the memory used during loading before the stage model is built.
    /// </summary>
    void OnGameRun()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        ResetMainCamera();
        GuideUI guiUI = Instance.Get<GuideUI>();
        if (guiUI != null)
        {
            guiUI.OnEntryGame();
        }

        // The callback caches the model and its camera's parent. A panel opens only when GameUnity
        // is registered; otherwise a warning is logged.
        ModelUIFactory.CreateUIModelWithoutRT(ResourceDefine.LoginStageModel + "LoginStageModel", (uiInfo) =>
        {
            this.uiModel = uiInfo;
            cameraParent = this.uiModel.camera.transform.parent.gameObject;

            if (Instance.Contains<GameUnity>())
            {
                switch (curStage)
                {
                    case LoginStage.Login:
                        UIManager.CreatePanel<LoginPanel>();
                        break;
                    case LoginStage.ChooseRole:
                        UIManager.CreatePanel<ChooseRolePanel>();
                        break;
                    case LoginStage.CreateRole:
                        UIManager.CreatePanel<CreateRolePanel>();
                        break;
                }
            }
            else
            {
                LogSystem.LogWarning("OnGameRun error");
            }

            // The loading panel is hidden only after the stage model exists, so the bar covers
            // model creation as well as scene loading.
            if (bShowLoading)
            {
                UIManager.ShowLoadingPanel(false);
                bShowLoading = false;
            }
        });
        // OR-ing in the UI-model layer keeps the light's existing layers and lets it also light
        // the stage model.
        scene.sunLight.cullingMask = scene.sunLight.cullingMask | GameLayer.Mask_UIModel;
    }

    /// <summary>
    /// 创建角色界面渲染模特.
    /// </summary>
    public void ChangeCreateRoleModel(int sex, int career, GameObject mouseSpin, RoleModel roleModel = null)
    {
        // Setting the fields first means LeaveTime is read for the new (career, sex).
        // bChangeCareer is set only on a sex change within the same career: career 2 sex 1 to
        // career 2 sex 0 sets it, but career 1 to 2 does not. ChangeModel consumes it to fire
        // "ChangeCareer".
        mouseSpinGo = mouseSpin;

        if (this.career == career && this.sex != sex)
        {
            bChangeCareer = true;
        }
        this.sex = sex;
        this.career = career;
        this.roleModel = roleModel;

        // When a model is already shown, it plays "leave" and the panels are hidden. ChangeModel
        // then runs after the configured LeaveTime through a named delay timer. With no model, the
        // swap happens at once.
        if (uiModel.oModel != null)
        {
            // When zoomed in, the camera is pulled back before the swap; bClose itself keeps its
            // value.
            if (bClose)
            {
                cameraParent.GetComponent<Animator>().SetBool("In", false);
            }

            Animator roleModelAnimator = uiModel.oModel.GetComponent<Animator>();
            roleModelAnimator.Play("leave");
            SetActiveUI(false);
            float timeDelay = TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(career, sex).LeaveTime;
            TimerManager.AddDelayTimer("CreateRoleLeaveTimerDelay", timeDelay, (object[] args) =>
            {
                ChangeModel();
            });
        }
        else
        {
            SetActiveUI(false);
            ChangeModel();
        }
    }

    /// <summary>
    /// 进入游戏所用为角色选择界面。
    /// </summary>
    public void ChangeChooseRoleModel(int sex, int career, GameObject mouseSpin, RoleModel roleModel = null)
    {
        // Camera movement happens only when roleModel is non-null. If a model is shown and the
        // career changed, a trigger is picked from the old career (this.career) to the new one;
        // for example, 2 to 3 gives "x2q". An old career outside 1 to 3 leaves the trigger empty.
        mouseSpinGo = mouseSpin;
        this.sex = sex;
        this.roleModel = roleModel;
        if (roleModel != null)
        {
            string trigger = string.Empty;
            if (uiModel.oModel != null)
            {
                if (this.career != career)
                {
                    if (this.career == 1)
                    {
                        if (career == 2)
                        {
                            trigger = "p2x";
                        }
                        else
                        {
                            trigger = "p2q";
                        }
                    }
                    else if (this.career == 2)
                    {
                        if (career == 1)
                        {
                            trigger = "x2p";
                        }
                        else
                        {  
                            trigger = "x2q";
                        }
                    }
                    else if (this.career == 3)
                    {
                        if (career == 1)
                        {
                            trigger = "q2p";
                        }
                        else
                        {
                            trigger = "q2x";
                        }
                    }
                    var an = cameraParent.GetComponent<Animator>();
                    an.enabled = true;
                    an.SetTrigger(trigger);
                }
            }
            else
            {
                // With no model yet, the camera Animator is disabled and the parent snaps to
                // per-career params at index career-1, so career 1 uses InfoParams[0].
                LoginStageParams setting = uiModel.oRoot.GetComponent<LoginStageParams>();
                cameraParent.GetComponent<Animator>().enabled = false;
                cameraParent.transform.position = setting.InfoParams[career - 1].CameraPosition;
                cameraParent.transform.rotation = Quaternion.Euler(setting.InfoParams[career - 1].CameraRoation);
            }
        }

        // career is updated only after the comparison above, so that comparison used the previous
        // value.
        this.career = career;
        ChangeModel();
    }

    /// <summary>
    /// Passes the current uiModel to the factory and adopts the info it returns. Once either camera
    /// controller is ready, the model Animator runs. In the create flow (no roleModel), Career and
    /// Sex are fed to the camera Animator and "ChangeCareer" fires at most once per flag set.
    /// Panels reappear after EnterTime. If neither camera is ready, the model Animator stays
    /// disabled.
    /// </summary>
    public void ChangeModel()
    {
        isLoadingModel = true;
        ModelUIFactory.CreateMainRoleUIModel(sex, career, mouseSpinGo, uiModel, roleModel, (uinfo) =>
        {
            if (uinfo == null)
            {
                return;
            }
            else
            {
                uiModel = uinfo;
                if (null != uinfo.oModel)
                {
                    uinfo.oModel.SetActive(true);
                }
                Animator an = cameraParent.GetComponent<Animator>();
                Animator sa = this.uiModel.oModel.GetComponent<Animator>();
                if (chooseRoleCameraReady || createRoleCameraReady)            
                {                    
                    sa.enabled = true;                    
                    if (roleModel == null && createRoleCameraReady)                    
                    {
                        if (!an.enabled)
                        {
                            an.enabled = true;
                        }
                        an.SetInteger("Career", career);                 
                        an.SetInteger("Sex", sex);
                        if (bChangeCareer)
                        {
                            an.SetTrigger("ChangeCareer");                     
                            bChangeCareer = false;                      
                        }                        
                    }                    

                    float timeDelay = TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(career, sex).EnterTime;
                    TimerManager.AddDelayTimer("CreateRoleShowTimerDelay", timeDelay, (object[] args) =>
                    {
                        SetActiveUI(true);
                    });
                }
                else
                {
                    sa.enabled = false;
                }
                isLoadingModel = false;
            }
        }, ModelRenderType.CreateRole);
    }

    /// <summary>
    /// Set by ChangeCreateRoleModel and cleared after ChangeModel fires the trigger.
    /// </summary>
    bool bChangeCareer = false;
    /// <summary>
    /// Needs mouseSpinGo from a change method. An existing component is retargeted and re-enabled.
    /// A new component gets a press handler that toggles the camera zoom.
    /// </summary>
    public void AddSpinMouse()
    {
        sp = mouseSpinGo.gameObject.GetComponent<SpinWithMouse>();
        if (sp == null)
        {
            if (uiModel != null)
            {
                sp = mouseSpinGo.gameObject.AddComponent<SpinWithMouse>();
                sp.Target = uiModel.oModel.transform;
                sp.onPress = () =>
                {
                    bClose = !bClose;
                    cameraParent.GetComponent<Animator>().SetBool("In", bClose);
                };
            }
        }
        else
        {
            if (uiModel != null)
            {
                sp.Target = uiModel.oModel.transform;
                sp.enabled = true;
            }
        }
    }

    /// <summary>
    /// Shake settings come from LoginStageParams on the stage root; the method does nothing if
    /// there is no model or no such component.
    /// </summary>
    public void ShakeMainCamera()
    {
        if(uiModel==null)
        {
            return;
        }

        LoginStageParams setting = uiModel.oRoot.GetComponent<LoginStageParams>();
        if(setting == null)
        {
            return;
        }

        CameraShake.Shake(setting.numberOfShakes, setting.shakeAmount, setting.rotationAmount, setting.distance, setting.speed, setting.decay, setting.guiShakeModifier, setting.multiplyByTimeScale);
    }

    /// <summary>
    /// Shows or hides whichever of the create and choose panels currently exist.
    /// </summary>
    public void SetActiveUI(bool b)
    {
        CreateRolePanel createRolePanel = UIManager.GetPanelScript<CreateRolePanel>();
        if (createRolePanel != null)
        {
            createRolePanel.gameObject.SetActive(b);
        }
        ChooseRolePanel chooseRolePanel = UIManager.GetPanelScript<ChooseRolePanel>();
        if (chooseRolePanel != null)
        {
            chooseRolePanel.gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// Destroys the character model through the factory and resets the selection, so the next
    /// change compares against career 0 and sex 0. The uiModel reference itself is kept.
    /// </summary>
    public void DestroyUIModel()
    {
        if (uiModel != null)
        {
            ModelUIFactory.DestroyCraeterRoleModel(uiModel, false);
        }
        career = 0;
        sex = 0;
        mouseSpinGo = null;
        sp = null;
    }


    /// <summary>
    /// Full teardown of the login stage, ending with the scene and two UI item pools.
    /// </summary>
    public void ClearData()
    {
        if(uiModel!=null)
        {
            ModelUIFactory.DestroryUIModel(uiModel);
        }
        uiModel = null;
        loginCameraAni = null;
        chooseRoleController = null;
        createRoleController = null;
        cameraParent = null;
        roleModel = null;
        // Removes the Animation and Animator components from the main camera's parent.
        ClearCameraAnimation();
        ClearSceneEffects();
        EffectLoader.Clear();

        // When teardown happens while loading is still shown, the loading panel is kept up.
        if (bShowLoading)
        {
            UIManager.ShowLoadingPanel(true);
        }
        // Unsubscribing before Destroy stops OnGameRun from being raised on a scene that is being
        // torn down.
        scene.sceneLoadCompleListener -= OnGameRun;
        scene.Destroy();

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_AreaGrounpItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ServerItem);
    }

    /// <summary>
    /// The stage root is not a child of this object, so its active state is mirrored by hand here
    /// and in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Legacy-Animation path for the login camera. Any Animator on the camera parent is removed so
    /// it does not also drive the transform. The clip is loaded once, then added under the name
    /// "DG" and played on each call.
    /// </summary>
    public void CameraAnimation()
    {
        if(uiModel==null)
        {
            return;
        }
        ResetMainCamera();

        Animation ani = Camera.main.transform.parent.GetComponent<Animation>();

        Animator an = Camera.main.transform.parent.GetComponent<Animator>();
        if (an != null)
        {
            Destroy(an);
        }

        if (ani == null)
        {
            ani = Camera.main.transform.parent.gameObject.AddComponent<Animation>();
        }

        if (loginCameraAni == null)
        {
            ResourceManagerEx.LoadRes(ResourceDefine.AnimationPath + "CameraAnim/denglu_01", (args) =>
            {
                // ani is captured before the async load, so if the component was destroyed
                // meanwhile, Unity's null check skips playback.
                if (args != null && ani != null)
                {
                    loginCameraAni = args[0] as AnimationClip;
                    if (ani != null)
                    {
                        ani.AddClip(loginCameraAni, "DG");
                        ani.Play("DG");
                    }
                }
            }, LoadedWeight.High, TYPERES.ETE_ANIM);
        }
        else
        {
            if (ani != null)
            {
                ani.AddClip(loginCameraAni, "DG");
                ani.Play("DG");
            }
        }
    }

    /// <summary>
    /// Swaps the camera parent to an Animator with the choose-role controller. The ready flag is
    /// false until the controller is applied. If the choose panel has closed by the time loading
    /// ends, the flag stays false and callback is not called.
    /// </summary>
    public void CameraAnimatorChooseRole(UserDelegate.OnCallBack callback)
    {
        if(uiModel == null)
        {
            return;
        }
        ResetMainCamera();
        Animation ani = Camera.main.transform.parent.GetComponent<Animation>();
        if (ani != null)
        {
            Destroy(ani);
        }

        Animator an = Camera.main.transform.parent.GetComponent<Animator>();
        if (an == null)
        {
            an = Camera.main.transform.parent.gameObject.AddComponent<Animator>();
        }
        chooseRoleCameraReady = false;
        if (chooseRoleController == null)
        {
            ResourceManagerEx.LoadRes(ResourceDefine.AnimationPath + "CameraAnim/chooserole_cam", (args) =>
            {
                if (args != null)
                {
                    chooseRoleController = args[0] as RuntimeAnimatorController;
                    if (an == null)
                    {
                        return;
                    }
                    if (UIManager.GetPanelScript<ChooseRolePanel>() == null)
                    {
                        return;
                    }
                    an.runtimeAnimatorController = chooseRoleController;

                    // While a model is loading, the camera Animator is disabled; otherwise the
                    // model's Animator is enabled so it moves with the camera.
                    if (isLoadingModel)
                    {
                        an.enabled = false;
                    }
                    else
                    {         
                        if (uiModel.oModel != null)
                        {
                            Animator sa = this.uiModel.oModel.GetComponent<Animator>();
                            if (sa != null)
                            {
                                sa.enabled = true;
                            }
                        }
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                    chooseRoleCameraReady = true;
                }
            }, LoadedWeight.High, TYPERES.ETE_ANIMCON);
        }
        else
        {
            if (an == null)
            {
                return;
            }
            // With the controller already cached, it is applied and enabled at once and the
            // callback runs synchronously.
            an.runtimeAnimatorController = chooseRoleController;
            an.enabled = true;
            chooseRoleCameraReady = true;
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Read by ChangeModel to decide whether the model animates and the panels reappear after
    /// EnterTime.
    /// </summary>
    bool chooseRoleCameraReady = false;
    bool createRoleCameraReady = false;

    /// <summary>
    /// Same flow as the choose-role version. After the first load, the Animator is left disabled;
    /// ChangeModel enables it when no roleModel is given. With the controller cached, it is enabled
    /// immediately.
    /// </summary>
    public void CameraAnimatorCreateRole(UserDelegate.OnCallBack callback)
    {
        if (uiModel == null)
        {
            return;
        }
        ResetMainCamera();
        Animation ani = Camera.main.transform.parent.GetComponent<Animation>();
        if (ani != null)
        {
            DestroyObject(ani);
        }

        Animator an = Camera.main.transform.parent.GetComponent<Animator>();
        if (an == null)
        {
            an = Camera.main.transform.parent.gameObject.AddComponent<Animator>();
        }
        createRoleCameraReady = false;

        if (createRoleController == null)
        {
            ResourceManagerEx.LoadRes(ResourceDefine.AnimationPath + "CameraAnim/creatrole_cam", (args) =>
            {
                if (args != null)
                {
                    createRoleController = args[0] as RuntimeAnimatorController;
                    if (an == null)
                    {
                        return;
                    }

                    if (UIManager.GetPanelScript<CreateRolePanel>() == null)
                    {
                        return;
                    }

                    an.runtimeAnimatorController = createRoleController;
                    createRoleCameraReady = true;
                    an.enabled = false;

                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, LoadedWeight.High, TYPERES.ETE_ANIMCON);
        }
        else
        {
            an.runtimeAnimatorController = createRoleController;
            an.enabled = true;
            createRoleCameraReady = true;

            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Removes both animation components from the camera parent, then destroys whichever cached
    /// camera assets are still referenced.
    /// </summary>
    void ClearCameraAnimation()
    {
        Animation ani = Camera.main.transform.parent.GetComponent<Animation>();
        if (ani != null)
        {
            Destroy(ani);
        }

        Animator an = Camera.main.transform.parent.GetComponent<Animator>();
        if (an != null)
        {
            Destroy(an);
        }
        if (createRoleController != null)
        {
            DestroyUtils.GameDestory(createRoleController);
        }
        if (chooseRoleController != null)
        {
            DestroyUtils.GameDestory(chooseRoleController);
        }
        if (loginCameraAni != null)
        {
            DestroyUtils.GameDestory(loginCameraAni);
        }
    }

    /// <summary>
    /// Waits until the end of the frame before enabling the model Animator.
    /// </summary>
    private IEnumerator SetModelActiveTrue(ModelUIFactory.UIModelInfo uiModel)
    {
        yield return new WaitForEndOfFrame();
        uiModel.oModel.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Tweens "_Lerp" from 0 to 1 over 3 seconds on every cached material. isGreen turns true only
    /// on completion, so repeat calls during the tween are not blocked.
    /// </summary>
    public void ToGreen()
    {
        if (isGreen) return;
        if (matList == null || matList.Count == 0)
        {
            GetMats();
        }
        var tempValue = 0f;
        DOTween.To(() => tempValue, x => tempValue = x, 1, 3).OnUpdate(() =>
        {
            for (int i = 0; i < matList.Count; i++)
            {
                matList[i].SetFloat("_Lerp", tempValue);
            }
        }).OnComplete(() =>
        {
            isGreen = true;
        });
    }

    /// <summary>
    /// Sets "_Lerp" to 1 on every cached material without a tween and marks the state at once.
    /// </summary>
    public void ToGreenImmediately()
    {
        if (isGreen) return;
        if (matList == null || matList.Count == 0)
        {
            GetMats();
        }

        for (int i = 0; i < matList.Count; i++)
        {
            matList[i].SetFloat("_Lerp", 1);
        }
        isGreen = true;
    }

    /// <summary>
    /// Marks the end state of the last finished colour change, so ToGreen and ToWhite each run only
    /// from the opposite state.
    /// </summary>
    bool isGreen = false;
    /// <summary>
    /// Mirror of ToGreen, tweening "_Lerp" from 1 to 0 over 3 seconds.
    /// </summary>
    public void ToWhite()
    {
        if (!isGreen) return;
        if (matList == null || matList.Count == 0)
        {
            GetMats();
        }
        var tempValue = 1f;
        DOTween.To(() => tempValue, x => tempValue = x, 0, 3).OnUpdate(() =>
        {
            for (int i = 0; i < matList.Count; i++)
            {
                matList[i].SetFloat("_Lerp", tempValue);
            }
        }).OnComplete(() =>
        {
            isGreen = false;
        });
    }

    public void ToWhiteImmediately()
    {
        if (!isGreen) return;
        if (matList == null || matList.Count == 0)
        {
            GetMats();
        }

        for (int i = 0; i < matList.Count; i++)
        {
            matList[i].SetFloat("_Lerp", 0);
        }
        isGreen = false;
    }

    /// <summary>
    /// Only static scene units are scanned. Each unit's own renderer and all child renderers,
    /// including inactive ones, are checked. A shared material is kept once, even when several
    /// renderers use it, and only if its shader is one of the two named ones.
    /// </summary>
    void GetMats()
    {
        if (scene != null)
        {
            matList = new List<Material>();
            foreach (var item in scene.units)
            {
                if (!item.isStatic)
                {
                    continue;
                }
                List<Renderer> renders = new List<Renderer>();
                renders.Add(item.ins.transform.GetComponent<Renderer>());
                item.ins.transform.GetComponentsInChildren(true, renders);
                foreach (Renderer r in renders)
                {
                    if (r.sharedMaterial.shader.name == "Miteto/Transparent/Cutout/MulitLerpDiffuse"
                        || r.sharedMaterial.shader.name == "Miteto/MulitLerpDiffuse")
                    {
                        if (!matList.Contains(r.sharedMaterial))
                        {
                            matList.Add(r.sharedMaterial);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows one effect pair and hides the other: ice when snow is true, green otherwise. Each pair
    /// is loaded once, as two instances of one prefab parented under the left and right anchors. If
    /// either anchor is missing, the instances stay hidden and unparented; later calls just
    /// reactivate the existing pair.
    /// </summary>
    void LoadSceneEffects(bool snow = true)
    {
        //叶子
        if (snow)
        {
            if (leftEffectLeaf != null && rightEffectLeaf != null)
            {
                rightEffectLeaf.SetActive(false);
                leftEffectLeaf.SetActive(false);
            }
            if (rightEffectSnow == null && leftEffectSnow == null)
            {
                ResourceManagerEx.LoadRes("Prefabs/Effect/Scene/EScene_Ice", (args) =>
                {
                    if (args != null)
                    {
                        leftEffectSnow = CacheObjects.Instantiate(args[0] as GameObject, Vector3.zero, default(Quaternion)) as GameObject;
                        rightEffectSnow = CacheObjects.Instantiate(args[0] as GameObject, Vector3.zero, default(Quaternion)) as GameObject;
                        if (rightParent != null && leftParent != null)
                        {
                            rightEffectSnow.SetActive(true);
                            rightEffectSnow.transform.AttachTo(rightParent.transform);
                            leftEffectSnow.SetActive(true);
                            leftEffectSnow.transform.AttachTo(leftParent.transform);
                        }
                        else
                        {
                            rightEffectSnow.SetActive(false);
                            leftEffectSnow.SetActive(false);
                        }
                    }
                }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
            }
            else
            {
                //雪花
                rightEffectSnow.SetActive(true);
                leftEffectSnow.SetActive(true);
            }
        }
        else
        {
            if (leftEffectSnow != null && rightEffectSnow != null)
            {
                rightEffectSnow.SetActive(false);
                leftEffectSnow.SetActive(false);
            }
            if (leftEffectLeaf == null && rightEffectLeaf == null)
            {
                ResourceManagerEx.LoadRes("Prefabs/Effect/Scene/EScene_green", (args) =>
                {
                    if (args != null)
                    {
                        leftEffectLeaf = GameObject.Instantiate(args[0] as GameObject) as GameObject;
                        rightEffectLeaf = GameObject.Instantiate(args[0] as GameObject) as GameObject;
                        if (rightParent != null && leftParent != null)
                        {
                            rightEffectLeaf.SetActive(true);
                            rightEffectLeaf.transform.AttachTo(rightParent.transform);
                            leftEffectLeaf.SetActive(true);
                            leftEffectLeaf.transform.AttachTo(leftParent.transform);
                        }
                        else
                        {
                            rightEffectLeaf.SetActive(false);
                            leftEffectLeaf.SetActive(false);
                        }
                    }
                }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
            }
            else
            {
                rightEffectLeaf.SetActive(true);
                leftEffectLeaf.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each pair is checked through one member, since both are always created and cleared together.
    /// </summary>
    void ClearSceneEffects()
    {
        if (leftEffectLeaf != null)
        {
            DestroyUtils.GameDestory(leftEffectLeaf);
            DestroyUtils.GameDestory(rightEffectLeaf);
            leftEffectLeaf = null;
            rightEffectLeaf = null;
        }
        if (rightEffectSnow != null)
        {
            DestroyUtils.GameDestory(rightEffectSnow);
            DestroyUtils.GameDestory(leftEffectSnow);
            rightEffectSnow = null;
            leftEffectSnow = null;
        }
    }
}
