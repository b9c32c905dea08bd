/*
 * Plays chains of Unity sequencer cutscenes and hands the game view back when they end. StarCG
 * turns a request into a list of CG templates, following NextCGID links, or defers it to
 * movieQueue while a run is active. LoadCGPrefab starts one async load per distinct resource. When
 * every queued resource has arrived, LoadCGAsset instantiates the first sequence, fills in role,
 * NPC and prop models, and stores a start callback that Update runs once the model loads are done
 * and bDoCallBack is set. Each finished or stopped sequence goes to SequenceMovieComplete, which
 * loads the next one or calls CGComplete to notify the server, restore camera, UI and control, and
 * start any deferred request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JaltaVan;
using LitJson;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Registers itself through Instance.Set in Awake. The component is enabled when a run starts and
/// disabled when the game view is restored, so Update only polls during a run.
/// </summary>
public class SequenceControl : MonoBehaviour
{
    /// <summary>
    /// A request that StarCG deferred because a run was active. Only the first StarCG argument is
    /// kept, so modes that need more than one argument cannot be deferred intact.
    /// </summary>
    public class SequenceParam
    {
        public CGMode mode;
        public object param;
    }
    /// <summary>
    /// The type of StarCG's first argument depends on the mode: LocalCG and SceneCG take an int CG
    /// ID, TaskCG an int task ID, Single one TplCG, and SpecialCG a List&lt;TplCG&gt;.
    /// </summary>
    public enum CGMode
    {
        LocalCG,
        TaskCG,
        Test,
        Single,
        SpecialCG,
        SceneCG,
    }
    /// <summary>
    /// Tag given to the cutscene's camera in PlaySequenceMovieBefore.
    /// </summary>
    private const string sequenceCameraTag = "SequenceCamera";
    /// <summary>
    /// Task ID for TaskCG runs, or -1 otherwise. It is forwarded through SequenceMovieComplete so
    /// CGComplete can report the task.
    /// </summary>
    private int mCurTaskId = -1;
    /// <summary>
    /// Main camera culling mask saved before a cutscene zeroes it. OnCGCompleteState restores it,
    /// and so does StopAllCG when asked to reset the camera.
    /// </summary>
    private int lastCullMark;
    /// <summary>
    /// Set when auto hang-up was on in a secret scene as the cutscene began, so OnCGCompleteState
    /// can turn it back on.
    /// </summary>
    private bool bNeedHangUp = false;
    /// <summary>
    /// Requests that arrived during a run. CGComplete drains them in arrival order.
    /// </summary>
    public Queue<SequenceParam> movieQueue = new Queue<SequenceParam>();
    /// <summary>
    /// Run once in OnCGCompleteState. ReInit replaces this object at the start of every
    /// non-deferred StarCG, so callbacks added before a run starts are discarded.
    /// </summary>
    public UserDelegate onCGCompleteCallbacks = null;
    /// <summary>
    /// Count of outstanding async model and animation loads started by the Assemble methods. Update
    /// will not start playback until it is back to zero.
    /// </summary>
    private int loadCount = 0;
    /// <summary>
    /// Copied from the first template's ShowFadeInOut. The timer path clears it after closing the
    /// fade, so PlaySequenceMovieBefore only closes the fade when it is still open.
    /// </summary>
    private bool bShowFadeOut = false;
    /// <summary>
    /// Copied from the first template's IsWaitForLoad. When set, the fade stays up until the
    /// sequence is ready instead of closing after a fixed delay.
    /// </summary>
    private bool bWaitForLoad = false;
    /// <summary>
    /// Registers the singleton and resets state. The field initializers already created the queue
    /// and map that ReInit clears; the queue is then replaced with a new instance.
    /// </summary>
    private void Awake()
    {
        Instance.Set<SequenceControl>(this);
        ReInit();
        mCGQue = new Queue<TplCG>();
    }
    /// <summary>
    /// This is where playback actually starts. Both conditions must hold, and bDoCallBack stays set
    /// until a callback exists. For example, if the fade delay ends before the prefabs finish
    /// loading, bDoCallBack waits here until LoadCGAsset assigns the callback.
    /// </summary>
    private void Update()
    {
        if (loadCount <= 0 && bDoCallBack)
        {
            if (mLoadModelCompleteCallBack != null)
            {
                mLoadModelCompleteCallBack();
                bDoCallBack = false;
            }
        }
    }
    /// <summary>
    /// Resets per-run state and rebinds the SequenceDelegate hooks. It also cancels a pending fade
    /// timer so a late timer cannot touch the next run. loadCount, movieQueue and the playing flag
    /// are left unchanged.
    /// </summary>
    private void ReInit()
    {
        bHasSound = false;
        onCGCompleteCallbacks = new UserDelegate();
        SetSequenceDelegate();
        mCurTaskId = -1;
        mLastCGModel = null;
        mCGQue.Clear();
        mCGObjMap.Clear();
        TimerManager.Destroy("SequenceTimer");
    }
    /// <summary>
    /// Appends the template, then follows NextCGID recursively. A next ID of 0 or a missing
    /// template ends the chain. Example: 101 links to 102, and 102 links to 0, which gives [101,
    /// 102].
    /// </summary>
    private void GetCGList(int cgID, ref List<TplCG> list)
    {
        TplCG tplCG = TemplateManager.GetTemplateData<CGData>().GetTemplate(cgID);
        if (tplCG != null)
        {
            list.Add(tplCG);
            if (tplCG.NextCGID != 0)
            {
                GetCGList(tplCG.NextCGID, ref list);
            }
        }
    }
    /// <summary>
    /// Entry point for every cutscene. While a run is active, only args[0] is saved to movieQueue.
    /// Otherwise it builds the template list for the mode, starts the loads, and arranges for
    /// bDoCallBack to be set right away, after a fade, or after a fade plus a two-second delay.
    /// </summary>
    public void StarCG(CGMode mode, params object[] args)
    {
        if (isTotlePlaying)
        {
            movieQueue.Enqueue(new SequenceParam() {
                mode = mode,
                param = args[0],
            });
            return;
        }

        // Set before ReInit so other requests arriving during loading are deferred. Enabling the
        // component lets Update poll for load completion.
        isTotlePlaying = true;
        enabled = true;

        mMode = mode;
        ReInit();

        List<TplCG> list = new List<TplCG>();
        switch (mMode)
        {
            case CGMode.LocalCG:
            case CGMode.SceneCG:
                GetCGList((int)args[0], ref list);
                // Nothing to play. Clearing the flag stores false here because no sequencer is
                // playing.
                if (list.Count == 0)
                {
                    isTotlePlaying = false;
                    return;
                }
                break;
            case CGMode.TaskCG:
                // A task names only its first CG; the rest of the chain comes from the NextCGID
                // links.
                mCurTaskId = (int)args[0];
                Task t = TemplateManager.GetTemplateData<TaskData>().GetTemplate(mCurTaskId);
                TplCG firstCG = t == null ? null : TemplateManager.GetTemplateData<CGData>().GetTemplate(t.CG);
                if (firstCG == null)
                {
                    isTotlePlaying = false;
                    return;
                }
                GetCGList(firstCG.ID, ref list);
                break;
            case CGMode.Single:
                // Single plays exactly the given template, without following NextCGID.
                TplCG single = args[0] as TplCG;
                list.Add(single);
                break;
            case CGMode.SpecialCG:
                // SpecialCG uses the caller's list as given, again without following links.
                list = args[0] as List<TplCG>;
                break;
        }

        // Lets Unity's async loading use more of each frame so the cutscene prefabs arrive sooner.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        LoadCGPrefab(list);

        // Fade and wait behaviour is decided by the first template alone and applies to the whole
        // run.
        if (list != null && list.Count > 0)
        {
            bWaitForLoad = (list[0].IsWaitForLoad == 1);
            bShowFadeOut = (list[0].ShowFadeInOut == 1);
        }
        if (bShowFadeOut)
        {
            // The callback runs once the fade-in has covered the screen. Without waiting for the
            // load, the fade is lifted after 2 seconds and playback may start once loads are done.
            // With waiting, PlaySequenceMovieBefore lifts the fade when the first sequence begins.
            FadeInOutPanel.OnCGStart(delegate() {
            
                if (bWaitForLoad == false)
                {
                    TimerManager.AddDelayTimer("SequenceTimer", 2.0f, delegate(object[] objects) {
                        FadeInOutPanel.OnCGOver();
                        bShowFadeOut = false;
                        bDoCallBack = true;
                    });
                }
                else
                {
                    bDoCallBack = true;
                }
            });
        }
        else
        {
            // With no fade, the sequence starts as soon as the loads and the callback are ready.
            bDoCallBack = true;
        }
    }
    public Camera mCGCamera;
    /// <summary>
    /// Culling mask saved by PlayVideo, kept apart from lastCullMark so a video in the middle of a
    /// cutscene does not overwrite the mask saved for the whole run.
    /// </summary>
    private int orgCameraMask;
    /// <summary>
    /// Maps each resource name to its loaded prefab. Each resource loads once per run, and ReInit
    /// clears the map.
    /// </summary>
    private Dictionary<string, GameObject> mCGObjMap = new Dictionary<string, GameObject>();
    /// <summary>
    /// The sequence instance currently in the scene. It is destroyed before the next one is created
    /// and again at the end of the run.
    /// </summary>
    private GameObject mLastCGModel = null;
    private CGMode mMode = CGMode.TaskCG;
    /// <summary>
    /// Templates still to play, in order. Several templates may share one resource.
    /// </summary>
    Queue<TplCG> mCGQue = new Queue<TplCG>();
    /// <summary>
    /// Template of the sequence now playing. CGComplete reads it to pick the scene report.
    /// </summary>
    TplCG curCGInfo = null;
    /// <summary>
    /// Set by LoadCGAsset and run by Update. OnMoviePlayFinished clears it so a finished sequence
    /// is never started again.
    /// </summary>
    Action mLoadModelCompleteCallBack = null;
    bool bDoCallBack = false;
    /// <summary>
    /// Set by the voice hook so CGComplete knows to restore the background volume.
    /// </summary>
    bool bHasSound = false;
    /// <summary>
    /// Queues each sequence whose resource is not yet in the map and starts one async load per resource. Copying
    /// i into j gives each callback its own index.
    /// </summary>
    private void LoadCGPrefab(List<TplCG> curCGList)
    {
        for (int i = 0; i < curCGList.Count; i++)
        {
            int j = i;
            if (mCGObjMap.ContainsKey(curCGList[j].Resource) == false)
            {
                // Checked before enqueuing so a second template sharing a resource is queued but
                // does not start a second load. Example: [A(X), B(Y), C(X)] queues all three but
                // loads only X and Y.
                bool bQueued = mCGQue.Any(c => c.Resource == curCGList[j].Resource);
                mCGQue.Enqueue(curCGList[j]);
                if (bQueued)
                {
                    continue;
                }
                // The prefab path is the movie folder, then the resource name, then "/Sequence".
                ResourceManagerEx.LoadRes(ResourceDefine.MoviesPath + curCGList[j].Resource + "/Sequence", delegate(object[] param) {
                    GameObject model = null;
                    if (param != null)
                    {
                        model = param[0] as GameObject;
                        if (model != null)
                        {
                            model.transform.position = curCGList[j].position;
                            model.transform.eulerAngles = curCGList[j].rotation;
                        }
                    }
                    // A null model is passed on failure; OnLoadCGModelsComplete treats that as a
                    // failed load.
                    OnLoadCGModelsComplete(curCGList[j].Resource, model, curCGList[j].ID);
                }, LoadedWeight.High, TYPERES.ETE_PREFAB);
            }
        }
    }
    private JaltaVan.USSequencer mMovie = null;
    /// <summary>
    /// True only while a USSequencer is assigned and playing, not during loading.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return mMovie == null ? false : mMovie.IsPlaying;
        }
    }
    private bool _isTotlePlaying = false;
    /// <summary>
    /// Covers the whole run, including loading and the gaps between chained sequences. Setting
    /// false stores false only if no sequencer is playing, so clearing it mid-playback has no
    /// effect.
    /// </summary>
    public bool isTotlePlaying
    {
        get
        {
            return _isTotlePlaying;
        }
        set
        {
            if (value)
            {
                _isTotlePlaying = value;
            }
            else
            {
                _isTotlePlaying = isPlaying;
            }
        }
    }

    /// <summary>
    /// Requires mMovie to be set. Stopping raises PlaybackStopped, which leads to
    /// OnMoviePlayFinished just like a normal end.
    /// </summary>
    public void Stop()
    {
        if (mMovie.IsPlaying)
        {
            mMovie.Stop();
        }
    }

    /// <summary>
    /// Resumes a paused sequence. PlayVideo uses it after its clip ends.
    /// </summary>
    public void Play()
    {
        if (mMovie != null && mMovie.IsPlaying == false)
        {
            mMovie.Play();
        }
    }

    public void Pause()
    {
        if (mMovie != null && mMovie.IsPlaying)
        {
            mMovie.Pause();
        }
    }

    /// <summary>
    /// Stops any sequence still running, then routes both finish and stop events to the same
    /// handler, so a skip advances the chain exactly as a natural end does.
    /// </summary>
    private void PlayMovie(JaltaVan.USSequencer movie)
    {
        if (mMovie != null)
        {
            mMovie.Stop();
        }
        mMovie = movie;
        mMovie.PlaybackFinished = OnMoviePlayFinished;
        mMovie.PlaybackStopped = OnMoviePlayFinished;
        mMovie.Play();
    }

    void OnMoviePlayFinished(USSequencer sequencer)
    {
        // Cleared first so PlaySequenceMovie, which only starts when no movie is set, can start
        // the next sequence.
        mMovie = null;
        mLoadModelCompleteCallBack = null;
        SequenceMovieComplete(mCurTaskId);
    }

    /// <summary>
    /// Ends the run at once. The queue is cleared before stopping so the stop event calls
    /// CGComplete instead of loading the next sequence. The camera is reset only when a cutscene
    /// left the main camera's mask at 0.
    /// </summary>
    public void StopAllCG(bool resetCam = false)
    {
        if (resetCam && Camera.main.cullingMask == 0)
        {
            FadeInOutPanel.OnCGOverNow();
            Camera.main.cullingMask = lastCullMark;
        }
        mCGQue.Clear();
        if (mMovie != null)
        {
            Stop();
        }
        StopCGInSecret();
    }

    /// <summary>
    /// Drops deferred requests. The playing flag stays true while a sequence is still playing.
    /// </summary>
    public void ClearCGQuery()
    {
        movieQueue.Clear();
        isTotlePlaying = false;
    }

    /// <summary>
    /// Expects the resource name, the loaded GameObject or null, and the CG ID. On a failed load,
    /// the sequences using that resource are dropped: the cutscene ends if none remain, otherwise
    /// playback waits for the other loads.
    /// </summary>
    private void OnLoadCGModelsComplete(params object[] args)
    {
        if (args == null || args.Length < 3 || args[1] == null)
        {
            LogSystem.LogErrorFormat("CG:{0} load resource failed! Resource:{1} not found", args[2], args[0]);
            // Removes every template that uses the failed resource, keeping the rest in order.
            mCGQue = new Queue<TplCG>(mCGQue.Where(c => c.Resource != (string)args[0]));
            if (mCGQue.Count == 0)
            {
                SequenceMovieComplete(mCurTaskId);
            }
            else if (AllQueuedLoaded())
            {
                LoadCGAsset(true);
            }
            return;
        }
        string s = (string)args[0];
        GameObject model = (GameObject)args[1];
        // Overwrites by key, so a repeated result for the same resource does not add a second
        // entry.
        mCGObjMap[s] = model;
        if (AllQueuedLoaded())
        {
            LoadCGAsset(true);
        }
    }

    /// <summary>
    /// Compares the number of loaded prefabs with the number of distinct resources in the queue.
    /// Example: queue [X, Y, X] has 2 distinct resources, so this is true once X and Y are both in
    /// the map.
    /// </summary>
    private bool AllQueuedLoaded()
    {
        return mCGObjMap.Count == mCGQue.Select(c => c.Resource).Distinct().Count();
    }

    /// <summary>
    /// bFirst is true when called from a completed load and false when chaining from a finished
    /// sequence. The first instance stays inactive and leaves bDoCallBack to StarCG's fade logic.
    /// Later instances set bDoCallBack here so Update starts them once their model loads finish.
    /// </summary>
    private void LoadCGAsset(bool bFirst)
    {
        if (mLastCGModel != null)
        {
            DestroyUtils.GameDestory(mLastCGModel);
        }
        if (mCGQue.Count <= 0)
        {
            return;
        }
        curCGInfo = mCGQue.Dequeue();
        GameObject objCst = null;
        if (mCGObjMap.TryGetValue(curCGInfo.Resource, out objCst))
        {
            GameObject sequencer = CacheObjects.Instantiate(objCst) as GameObject;
            sequencer.transform.position = curCGInfo.position;
            sequencer.transform.eulerAngles = curCGInfo.rotation;
            sequencer.name = "Sequence";
            mLastCGModel = sequencer;
            Camera cgCamera = sequencer.GetComponentInChildren<Camera>();
            if (cgCamera != null)
            {
                // The screen capturer moves from the main camera to the cutscene camera.
                // CGComplete turns the main camera's capturer back on.
                ScreenCapturer.Clear();
                if (GameScene.mainScene.mainCamera != null &&
                    GameScene.mainScene.mainCamera.GetComponent<ScreenCapturer>() != null)
                {
                    GameScene.mainScene.mainCamera.GetComponent<ScreenCapturer>().enabled = false;
                    cgCamera.gameObject.AddComponent<ScreenCapturer>();
                }
            }
            AssembleModels(sequencer);
            if (!bFirst)
            {
                bDoCallBack = true;
            }
            else
            {
                sequencer.SetActive(false);
            }
            // Runs from Update once loadCount is zero. It activates the instance, prepares camera
            // and UI, then starts the sequencer.
            mLoadModelCompleteCallBack = delegate() {
                sequencer.SetActive(true);
                PlaySequenceMovieBefore(sequencer, curCGInfo, bFirst);
                PlaySequenceMovie(sequencer);
            };
        }
    }
    /// <summary>
    /// Fills each dynamic slot in the sequence with a live model. For a Master slot, a MasterAprtc
    /// value of 2 puts the player's own model there and 1 puts the model named by maDialogName; any
    /// other value leaves it empty. Apprentice slots use the opposite values.
    /// </summary>
    private void AssembleModels(GameObject sequencer)
    {
        USeqDynamicUnits units = sequencer.GetComponent<USeqDynamicUnits>();
        if (units != null)
        {
            for (int i = 0; i < units.mDynamicUnitList.Count; i++)
            {
                switch (units.mDynamicUnitList[i].unitType)
                {
                    case USeqDynamicUnits.CGUnitType.MainRole:
                        AssembleMainRole(units.mDynamicUnitList[i], sequencer);
                        break;
                    case USeqDynamicUnits.CGUnitType.Npc:
                        AssembleNpc(units.mDynamicUnitList[i], sequencer);
                        break;
                    case USeqDynamicUnits.CGUnitType.Escort:
                        AssembleEscort(units.mDynamicUnitList[i], sequencer);
                        break;
                    case USeqDynamicUnits.CGUnitType.StaticNpc:
                        AssembleStaticNpc(units.mDynamicUnitList[i], sequencer);
                        break;
                    case USeqDynamicUnits.CGUnitType.Master:
                        int maRoleForMaster = 0;
                        ObjectManager.mRole.mDataObject.QueryPropInt("MasterAprtc", ref maRoleForMaster);
                        if(maRoleForMaster==2)
                        {
                            AssembleMainRole(units.mDynamicUnitList[i], sequencer);
                            break;
                        }
                        else if(maRoleForMaster==1)
                            AssembleMasterApprentice(units.mDynamicUnitList[i], sequencer,ObjectManager.mRole.maDialogName);
                        break;
                    case USeqDynamicUnits.CGUnitType.Apprentice:
                        int maRoleForApprentice = 0;
                        ObjectManager.mRole.mDataObject.QueryPropInt("MasterAprtc", ref maRoleForApprentice);
                        if (maRoleForApprentice == 1)
                        {
                            AssembleMainRole(units.mDynamicUnitList[i], sequencer);
                            break;
                        }
                        else if (maRoleForApprentice == 2)
                            AssembleMasterApprentice(units.mDynamicUnitList[i], sequencer,ObjectManager.mRole.maDialogName);
                        break;
                    case USeqDynamicUnits.CGUnitType.Monster:
                        AssembleMonster(units.mDynamicUnitList[i], sequencer);
                        break;
                }
            }
            // 道具静态模型
            for (int i = 0; i < units.childMObjs.Count; i++)
            {
                AssembleObjByJob(units.childMObjs[i], sequencer);
            }
        }
    }

    /// <summary>
    /// Clones the player's current model into the slot with a rim-light shader. It does not change
    /// loadCount, so playback does not wait for this animator controller to load.
    /// </summary>
    private void AssembleMainRole(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        GameObject mainRole = UnityEngine.Object.Instantiate(ObjectManager.mRole.mFBX) as GameObject;
        // Kept inactive until SetModelInfo activates it under the sequence.
        mainRole.SetActive(false);
        FbxEventListner eListner = mainRole.AddComponent<FbxEventListner>();
        UnityEngine.Object.Destroy(mainRole.GetComponent<ModelFrameEvent>());
        if (mainRole.GetComponent<SkinnedMeshRenderer>() != null)
        {
            Material[] mats = mainRole.GetComponent<SkinnedMeshRenderer>().materials;
            // With two or more materials, the second gets the rim-light shader and the first is
            // destroyed.
            if (mats.Length >= 2)
            {
                mats[1].shader = CookShaders.Find("Custom/CharacterCombineWithRimLight");
                UnityEngine.Object.Destroy(mats[0]);
            }
            else
            {
                mats[0].shader = CookShaders.Find("Custom/CharacterCombineWithRimLight");
            }
        }
        if (ObjectManager.mRole.sex == 1)
        {
            // job is 1-based and indexes the controller array at job-1. For example, job 3 reads
            // entry 2 and needs at least 3 entries.
            if (unit.animationControlMale.Length >= ObjectManager.mRole.job)
            {
                ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlMale[ObjectManager.mRole.job - 1], delegate(object[] args) {
                    mainRole.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
                });
            }
        }
        else if (ObjectManager.mRole.sex == 2)
        {
            ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlFemale[ObjectManager.mRole.job - 1], delegate(object[] args) {
                mainRole.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
            });
        }

        SetModelInfo(mainRole, unit, sequencer);
        SetHeadName(mainRole, unit, sequencer, ObjectManager.mRole.Name);

		// 称号附着点位置
		GameObject markNode = mainRole.FindChild("MarkNode");
		if (markNode != null) {
			markNode.transform.localPosition = ObjectManager.mRole.mvMarkNodePos;
		}
    }

    /// <summary>
    /// Builds the model described by the role's beHeadModel and does nothing if there is none.
    /// loadCount is raised before the async build and lowered after the animator controller loads,
    /// or right away when no role template exists for the model.
    /// </summary>
    private void AssembleNpc(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        if (ObjectManager.mRole.beHeadModel == null)
        {
            return;
        }
        loadCount++;

        ModelLoader.LoadModelForUI(new ModelLoader.AssembleRoleForUI()
        {
            strModel = ObjectManager.mRole.beHeadModel.modelId,
            weaponId = ObjectManager.mRole.beHeadModel.weapenModel,
            clothId = ObjectManager.mRole.beHeadModel.clothModel,
            sex = (EnumSex)ObjectManager.mRole.beHeadModel.gender,
            path = ResourceDefine.ObjectPath,
            callFunc = (ModelLoader.AssembleRoleForUI assemble) =>
            {
                assemble.fbxObj.AddComponent<FbxEventListner>();
                SetModelInfo(assemble.fbxObj, unit, sequencer);
                SetHeadName(assemble.fbxObj, unit, sequencer, ObjectManager.mRole.beHeadModel.name);
                RoleInfoTpl npcTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(ObjectManager.mRole.beHeadModel.modelId);
                if (npcTpl != null)
                {
                    if (npcTpl.Sex == 1)
                    {
                        ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlMale[npcTpl.Job - 1], delegate(object[] args) {
                            assemble.fbxObj.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
                            loadCount--;
                        });
                    }
                    else if (npcTpl.Sex == 2)
                    {
                        ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlFemale[npcTpl.Job - 1], delegate(object[] args) {
                            assemble.fbxObj.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
                            loadCount--;
                        });
                    }
                }
                else
                    loadCount--;
            }
        }, true, true);
        
    }

    /// <summary>
    /// Loads the model named by GetEscortVan and places it in the slot. Its load is counted in
    /// loadCount.
    /// </summary>
    private void AssembleEscort(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        loadCount++;
        string model = ObjectManager.mRole.GetEscortVan();
        ResourceManagerEx.LoadModel(model, LoadedWeight.Middle, false, null, delegate(GameObject m, object[] args) {
            m.transform.AttachTo(sequencer.transform);
            m.transform.localPosition = unit.unitPos;
            m.transform.localEulerAngles = unit.unitEulerAngles;
            m.name = unit.unitName;
            loadCount--;
        }, model);
    }

    /// <summary>
    /// Counts one load, then either clones a matching scene unit or loads the model from the movie
    /// models folder. Both paths finish in LoadModelComplete, which lowers the count.
    /// </summary>
    private void AssembleStaticNpc(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        loadCount++;
        // 若有相同模型的人则使用已经存在的模型
        foreach (KeyValuePair<int, CGameObject> obj in ObjectManager.mUnitObjects)
        {
            if(obj.Value.mstrModel.Equals(unit.modelPath))
            {
                GameObject go = UnityEngine.Object.Instantiate(obj.Value.mFBX) as GameObject;
                LoadModelComplete(go, unit, sequencer);
                // The first match is enough; returning here keeps the count balanced with a single
                // decrement.
                return;
            }
        }
        ResourceManagerEx.LoadModel(ResourceDefine.MovieModelsPath + unit.modelPath, LoadedWeight.Middle, false, null, delegate(GameObject model, object[] args) {
            LoadModelComplete(model, unit, sequencer);
        }, unit.modelPath);
    }

    /// <summary>
    /// Shared finish for static NPCs. Unlike the other slots it also applies unitScale, then
    /// releases the load count.
    /// </summary>
    private void LoadModelComplete(GameObject model, USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        model.transform.AttachTo(sequencer.transform);
        model.transform.localPosition = unit.unitPos;
        model.transform.localEulerAngles = unit.unitEulerAngles;
        model.transform.localScale = unit.unitScale;
        model.name = unit.unitName;
        loadCount--;
    }

    /// <summary>
    /// Loads a prop picked by the player's job at job-1 from childMale. unit.path gives the prop's
    /// node name and parent. Example: "Root/Hand/Sword" attaches to "Root/Hand" with the name
    /// "Sword", while "Sword" alone attaches to the sequence root.
    /// </summary>
    private void AssembleObjByJob(USeqDynamicUnits.USeqChildUnit unit, GameObject sequencer)
    {
        loadCount++;
        string modelPath = string.Empty;
        modelPath = unit.childMale[ObjectManager.mRole.job-1];
        ResourceManagerEx.LoadModel(ResourceDefine.MovieModelsPath + modelPath, LoadedWeight.Middle, true, null, delegate(GameObject model, object[] args) {
            string[] path = unit.path.Split('/');
            string nodeName = path.Last();
            if(path.Length == 1)
            {
                model.transform.AttachTo(sequencer.transform);
            }
            else
            {
                Transform node = sequencer.FindChild<Transform>(unit.path.Replace(string.Format("/{0}", nodeName), string.Empty));
                model.transform.AttachTo(node.transform);
            }
            model.transform.localPosition = unit.childPos;
            model.transform.name = nodeName;
            loadCount--;
        }, modelPath);
    }
    /// <summary>
    /// Uses the player when the name matches, otherwise the first object in mObjects with that
    /// Name, and leaves the slot empty if none is found. Unlike AssembleMainRole, it does not
    /// change the shader, and its animation load is not counted in loadCount.
    /// </summary>
    private void AssembleMasterApprentice(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer,string modelName)
    {
        CGameObject obj = null;
        if (modelName == ObjectManager.mRole.Name)
        {
            obj = ObjectManager.mRole;
        }
        else
        {
            foreach (KeyValuePair<string, CGameObject> entry in ObjectManager.mObjects)
            {
                if (entry.Value.Name.Equals(modelName))
                {
                    obj = entry.Value;
                    break;
                }
            }
        }
        if (obj == null)
            return;
        GameObject mainRole = UnityEngine.Object.Instantiate(obj.mFBX) as GameObject;
        mainRole.SetActive(false);
        FbxEventListner eListner = mainRole.AddComponent<FbxEventListner>();
        UnityEngine.Object.Destroy(mainRole.GetComponent<ModelFrameEvent>());
        if (mainRole.GetComponent<SkinnedMeshRenderer>() != null)
        {
            Material[] mats = mainRole.GetComponent<SkinnedMeshRenderer>().materials;
            if (mats.Length >= 2)
            {
                UnityEngine.Object.Destroy(mats[0]);
            }
        }
        if (obj.sex == 1)
        {
            if (unit.animationControlMale.Length >= obj.job)
            {
                ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlMale[obj.job - 1], delegate(object[] args)
                {
                    mainRole.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
                });
            }
        }
        else if (obj.sex == 2)
        {
            ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + unit.animationControlFemale[obj.job - 1], delegate(object[] args)
            {
                mainRole.GetComponent<Animator>().runtimeAnimatorController = args[0] as RuntimeAnimatorController;
            });
        }

        SetModelInfo(mainRole, unit, sequencer);
        SetHeadName(mainRole, unit, sequencer, obj.Name);

        // 称号附着点位置
        GameObject markNode = mainRole.FindChild("MarkNode");
        if (markNode != null)
        {
            markNode.transform.localPosition = obj.mvMarkNodePos;
        }
    }
    /// <summary>
    /// The monster shown depends on the player's current tower floor. loadCount is lowered only
    /// once the animation controller has loaded. If the tower or NPC template is missing, the count
    /// is lowered at once.
    /// </summary>
    private void AssembleMonster(USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        loadCount++;
        TplPolishTower tower = TemplateManager.GetTemplateData<PolishTowerData>().GetTemplate(ObjectManager.mRole.towerRecordData.GetCurFloor());
        if (tower != null)
        {
            NpcClientTpl npcTpl = TemplateManager.GetTemplateData<NpcClientData>().GetTemplate(tower.MonsterID);
            if (npcTpl != null)
            {
                ResourceManagerEx.LoadModel(npcTpl.Resource, LoadedWeight.Middle, true, null, delegate(GameObject model, object[] args) {
                    // The controller name is the last segment of the model's resource path; for
                    // example, "a/b" loads MovieAnimPath + "b".
                    string[] path = npcTpl.Resource.Split('/');
                    string animName = path.Last();
                    ResourceManagerEx.LoadAnim(ResourceDefine.MovieAnimPath + animName, delegate(object[] args2) {
                        model.GetComponent<Animator>().runtimeAnimatorController = args2[0] as RuntimeAnimatorController;
                        loadCount--;
                    });
                
                    model.transform.AttachTo(sequencer.transform);
                    model.transform.localPosition = unit.unitPos;
                    model.transform.localEulerAngles = unit.unitEulerAngles;
                    model.name = unit.unitName;
                    // Moved to the default layer so the cutscene camera renders it.
                    model.SetLayerRecursively(GameLayer.Layer_Default);
                }, npcTpl.Resource);
            }
            else
            {
                loadCount--;
            }
        }
        else
        {
            loadCount--;
        }
    }

    /// <summary>
    /// Reparents each listed object under the node given by its path minus the last segment,
    /// looking the object up by that last name. An entry is skipped when either the object or the
    /// parent is missing.
    /// </summary>
    private void MoveChildObj(USeqDynamicUnits units)
    {
        if (units == null)
        {
            return;
        }
        for (int i = 0; i < units.childObjs.Count; i++)
        {
            string[] path = units.childObjs[i].Split('/');
            string nodeName = path.Last();
            GameObject obj = units.gameObject.FindChild(nodeName);
            Transform node = units.gameObject.FindChild<Transform>(units.childObjs[i].Replace(string.Format("/{0}", nodeName), string.Empty));
            if (obj != null && node != null)
            {
                obj.transform.AttachTo(node.transform);
            }
        }
    }

    /// <summary>
    /// Turns off animation events on every animator in the sequence, including the assembled
    /// models, so their frame events do not fire during the cutscene.
    /// </summary>
    private void CloseFrameEvent(GameObject parent)
    {
        Animator[] anims = parent.GetComponentsInChildren<Animator>();
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].fireEvents = false;
        }
    }

    /// <summary>
    /// Sets the layer, parent and local placement, then activates the model; the local values
    /// replace whatever SetParent preserved.
    /// </summary>
    private void SetModelInfo(GameObject model, USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer)
    {
        model.name = unit.unitName;
        model.SetLayerRecursively(LayerMask.NameToLayer("Default"));
        model.transform.SetParent(sequencer.transform);
        model.transform.localPosition = unit.unitPos;
        model.transform.localEulerAngles = unit.unitEulerAngles;
        model.SetActive(true);
    }

    /// <summary>
    /// Only for slots marked needHeadName. It creates the CGPanel if missing, hidden while no movie
    /// is playing yet, then adds a name label at the model's HeadPoint moved to headNamePoint.
    /// </summary>
    private void SetHeadName(GameObject model, USeqDynamicUnits.USeqDynamicUnit unit, GameObject sequencer, string name)
    {
        USeqDynamicUnits units = sequencer.GetComponent<USeqDynamicUnits>();
        if (units != null && unit.needHeadName)
        {
            if (!UIManager.HasPanel<CGPanel>())
            {
                UIManager.CreatePanel<CGPanel>(true, true);
                UIManager.CallPanelFunc<CGPanel>(delegate(PanelLogic panel, object[] args) {
                    if (mMovie == null)
                    {
                        panel.HideSelf();
                    }
                });
            }
            UIManager.CallPanelFunc<CGPanel>(delegate(PanelLogic panel, object[] args) {
                CGPanel cgPanel = (CGPanel)panel;
                cgPanel.SetMainCamera(units.mCamera);
                Transform headPoint = model.FindChild<Transform>("HeadPoint");
                if (headPoint != null)
                {
                    headPoint.localPosition = unit.headNamePoint;
                    cgPanel.AddHeroInfo(name, headPoint);
                }
            });
        }
    }

    /// <summary>
    /// Prepares a sequence just before it plays. Every sequence gets its camera tagged, an
    /// AudioListener, and the game camera handed over. Only the first sequence of a run hides the
    /// world and dialogue, lifts the fade and loading screen, shows the CG UI and skip button, and
    /// suspends hang-up and player control.
    /// </summary>
    private void PlaySequenceMovieBefore(GameObject sequencer, TplCG cgTpl, bool bFirst)
    {
        Camera cam = sequencer.GetComponentInChildren<Camera>();
        PlayerMainPanel.CloseTakePhotoPanel(false);
        if (cam != null)
        {
            if(cgTpl.IsSceneCG==1)
            {
                // A scene CG starts from the player's current view instead of the camera pose
                // authored in the sequence.
                cam.transform.position = Camera.main.transform.position;
                cam.transform.rotation = Camera.main.transform.rotation;
            }
            cam.tag = sequenceCameraTag;
            AudioListener al = cam.GetComponent<AudioListener>();
            if (al == null)
            {
                al = cam.gameObject.AddComponent<AudioListener>();
            }
            FirstPersonCameraControl camCtr = Instance.Get<FirstPersonCameraControl>();
            camCtr.CameraRender = false;
            camCtr.ChangeAL(al);
            
            Instance.Get<GameUnity>().EntryCG(cam.transform);
        }
        MoveChildObj(sequencer.GetComponent<USeqDynamicUnits>());
        CloseFrameEvent(sequencer);
        if (bFirst)
        {
            if (UIManager.HasPanel<TaskDialoguePanel>())
            {
                UIManager.GetPanelScript<TaskDialoguePanel>().HideSelf();
            }
            if (bShowFadeOut)
            {
                FadeInOutPanel.OnCGOver();
            }
            UIManager.ShowLoadingPanel(false);
            // The culling mask is saved before it is zeroed, unless a previous cutscene left it at 0.
            // Saving it at any other point would overwrite the saved mask with 0.
            if (Camera.main.cullingMask != 0)
            {
                lastCullMark = Camera.main.cullingMask;
            }
            Camera.main.cullingMask = 0;
            UIManager.VisibleCG(true, false, false);
            UIManager.CreatePanel<CGPanel>(true, false);

            UIManager.CallPanelFunc<CGPanel>(delegate(PanelLogic view, object[] args) {
                CGPanel cgPanel = (CGPanel)view;
                cgPanel.btnSkip.gameObject.SetActive(cgTpl.IsSkipCG == 1);
            });
            
            if (ObjectManager.mRole != null)
            {
                // Hang-up is closed for every cutscene but is only restored afterwards when it was
                // on inside a secret scene.
                if (HangUpManager.Hangup && GameSceneManager.IsSecretScene())
                {
                    bNeedHangUp = true;
                }
                HangUpManager.CloseHangup();
                ObjectManager.mRole.StopAudio();
                ObjectManager.mRole.JoyControl = false;
                UIManager.AddGuideNotHidePanel(typeof(TaskDialoguePanel).ToString());
                UIManager.AddGuideNotHidePanel(typeof(CGShowPanel).ToString());
            }
        }
    }

    /// <summary>
    /// Starts the sequencer only when nothing is playing and the instance has a USSequencer.
    /// </summary>
    private void PlaySequenceMovie(GameObject sequencer)
    {
        if (mMovie == null && sequencer != null)
        {
            JaltaVan.USSequencer movie = sequencer.GetComponent<JaltaVan.USSequencer>();
            if (movie != null)
            {
                PlayMovie(movie);
            }
        }
    }

    

    

    /// <summary>
    /// Called after each sequence ends, and directly when every load failed. It chains to the next
    /// queued template or finishes the run.
    /// </summary>
    void SequenceMovieComplete(int taskId)
    {
        if (mCGQue.Count > 0)
        {
            LoadCGAsset(false);
        }
        else
        {
            CGComplete(taskId);
        }
    }

    /// <summary>
    /// Reports completion by mode, tears down the last instance and its capture and sound state,
    /// and then either starts a deferred request or restores the game view.
    /// </summary>
    void CGComplete(int taskId)
    {
        // Stores false here because OnMoviePlayFinished has already cleared mMovie.
        isTotlePlaying = false;
        if(mMode == CGMode.TaskCG)
        { 
            SendServerPlayComplete(taskId);
        }
        else if(mMode == CGMode.SceneCG)
        {
            // One specific scene CG ID also sends a task completion for a fixed task ID before the
            // scene report.
            if(curCGInfo.ID ==100108)
            {
                SendServerPlayComplete(309020);
            }
            SendServerScenePlayComplete();
            
        }
        StopCGInSecret();
        ScreenCapturer.Clear();
        if (mLastCGModel != null)
        {
            DestroyUtils.GameDestory(mLastCGModel);
        }
        if (GameScene.mainScene.mainCamera != null &&
            GameScene.mainScene.mainCamera.GetComponent<ScreenCapturer>() != null)
        {
            GameScene.mainScene.mainCamera.GetComponent<ScreenCapturer>().enabled = true;
        }
        if (bHasSound)
        {
            Instance.Get<SoundControl>().RecoverBGVolume();
        }
        GameSceneManager.PlayBgSound(true);
        UIManager.VisibleCG(false, false, false);
        
        UIManager.DelGuideNotHidePanel(typeof(TaskDialoguePanel).ToString());
        UIManager.DelGuideNotHidePanel(typeof(CGShowPanel).ToString());
        // A deferred request that StarCG drops (no template) leaves the flag clear: the next one
        // starts, or the game view is restored.
        while (movieQueue.Count > 0 && !isTotlePlaying)
        {
            SequenceParam sp = movieQueue.Dequeue();
            StarCG(sp.mode, sp.param);
        }
        // Restores the view only when no deferred request took over, so back-to-back cutscenes
        // never briefly show the world.
        if (!isTotlePlaying)
        {
            OnCGCompleteState();
        }
    }
    /// <summary>
    /// Undoes what PlaySequenceMovieBefore changed on the first sequence. The completion callbacks
    /// run before ReInit replaces them. Unused assets are then unloaded and the component disabled
    /// so Update stops polling.
    /// </summary>
    void OnCGCompleteState()
    { 
        Camera.main.cullingMask = lastCullMark;
        GameScene.mainScene.terrainConfig.enableCulling = true;
        GameScene.mainScene.UpdateRegions();
        FirstPersonCameraControl camCtr = Instance.Get<FirstPersonCameraControl>();
        camCtr.CameraRender = true;
        camCtr.ResetAL();
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.JoyControl = true;
        }
        Instance.Get<GameUnity>().ExitCG();
        if (bNeedHangUp)
        {
            bNeedHangUp = false;
            HangUpManager.SetHangUp();
        }

        onCGCompleteCallbacks.ExecuteCalls();
        
        ReInit();
        Resources.UnloadUnusedAssets();
        GC.Collect();
        this.enabled = false;
    }
    /// <summary>
    /// Binds the UI, sound, effect and video hooks that sequence events call. It runs on every
    /// ReInit, and the keyed tables are cleared first so repeated calls leave a single handler per
    /// key.
    /// </summary>
    private void SetSequenceDelegate()
    {
        Instance.Get<SequenceDelegate>().ShowDailogPanel = this.ShowDailogPanel;
        Instance.Get<SequenceDelegate>().HideDailogPanel = this.HideDailogPanel;
        Instance.Get<SequenceDelegate>().ShowWordPanel = this.ShowWordPanel;

        Instance.Get<SequenceDelegate>().mShowPanelDelegate.Clear();
        // Shows CGShowPanel and hides the bottom border of CGPanel while it is open. If no movie
        // is playing, the panel is hidden at once.
        Instance.Get<SequenceDelegate>().mShowPanelDelegate.Add("CGShowPanel", delegate(object[] param) {
            UIManager.CreatePanel<CGShowPanel>(true, param);
            UIManager.CallPanelFunc<CGShowPanel>(delegate(PanelLogic panel, object[] args) {
                if (mMovie == null)
                {
                    panel.HideSelf();
                }
                else if (UIManager.HasPanel<CGPanel>())
                {
                    UIManager.GetPanelScript<CGPanel>().downBorder.gameObject.SetActive(false);
                }
            });
        });
        Instance.Get<SequenceDelegate>().mShowPanelDelegate.Add("CreatPanel", delegate(object[] param) { UIManager.CreatePanel((string)param[0], true);});

        Instance.Get<SequenceDelegate>().mHidePanelDelegate.Clear();
        // Hides CGShowPanel and puts CGPanel's bottom border back.
        Instance.Get<SequenceDelegate>().mHidePanelDelegate.Add("CGShowPanel", delegate(string s) {
            CGShowPanel showPanel = UIManager.GetPanelScript<CGShowPanel>();
            if (showPanel != null)
            {
                showPanel.HideSelf();
                if (UIManager.HasPanel<CGPanel>())
                {
                    UIManager.GetPanelScript<CGPanel>().downBorder.gameObject.SetActive(true);
                }
            }
        });
        Instance.Get<SequenceDelegate>().mHidePanelDelegate.Add("HidePanel", delegate(string s) {
            PanelLogic panel = UIManager.GetPanelScript(s);
            if (panel != null)
            {
                panel.HideSelf();
            }
        });

        // With bSex false, soundIds[0] always plays; otherwise index 0 is used for sex 1 and index
        // 1 for any other value. The sound is attached to the playing sequencer's object.
        Instance.Get<SequenceDelegate>().mPlaySoundDelegate = delegate(bool bSex, string[] soundIds) {
            bHasSound = true;
            if(!bSex)
                Instance.Get<SoundControl>().PlayObjectAudio(mMovie.gameObject, soundIds[0], true);
            else if (ObjectManager.mRole.sex == 1)
            {
                Instance.Get<SoundControl>().PlayObjectAudio(mMovie.gameObject, soundIds[0], true);
            }
            else
            {
                Instance.Get<SoundControl>().PlayObjectAudio(mMovie.gameObject, soundIds[1], true);
            }
        };
        Instance.Get<SequenceDelegate>().mStopSoundDelegate = delegate(bool bSex, string[] soundIds)
        {
            if (!bSex)
            {
                Instance.Get<SoundControl>().StopObjectAudio(mMovie.gameObject, soundIds[0]);
                Instance.Get<SoundControl>().RecoverBGVolume();
            }
            else if (ObjectManager.mRole.sex == 1)
            {
                Instance.Get<SoundControl>().StopObjectAudio(mMovie.gameObject, soundIds[0]);
                Instance.Get<SoundControl>().RecoverBGVolume();
            }
            else
            {
                Instance.Get<SoundControl>().StopObjectAudio(mMovie.gameObject, soundIds[1]);
                Instance.Get<SoundControl>().RecoverBGVolume();
            }
        };
        Instance.Get<SequenceDelegate>().mPlayBGSoundDelegate = delegate(string soundID) { Instance.Get<SoundControl>().PlayMusicBg(soundID); };
        // Ending a cutscene music cue returns to the scene's background music.
        Instance.Get<SequenceDelegate>().mStopBGSoundDelegate = delegate(string soundID) { GameSceneManager.PlayBgSound(true); };
        // Plays each effect in the event's PlayEffectInfo attached to this component's transform.
        Instance.Get<SequenceDelegate>().mPlayEffectDelegate = delegate(AnimationEvent evt) {
            PlayEffectInfo info = (PlayEffectInfo)evt.objectReferenceParameter;
            for (int i = 0; i < info.Effects.Length; ++i)
            {
                Instance.Get<EffectControl>().PlayAttachPointEffect(info.Effects[i].id, transform, AttachmentPoint.Slot.None, null, null);
            }
        };
        Instance.Get<SequenceDelegate>().mPlayMovieDelegate = PlayVideo;
    }
    /// <summary>
    /// Opens an auto-advancing dialogue flagged as cutscene dialogue. The panel is hidden if no
    /// sequence is playing when it opens.
    /// </summary>
    void ShowDailogPanel(string talkId)
    {
        if (!string.IsNullOrEmpty(talkId))
        {
            Dialogue dialogue = Dialogue.getInstance();
            dialogue.talkId = talkId;
            dialogue.callFunction = null;
            dialogue.b_Auto = true;
            dialogue.isShowCg = true;
            UIManager.CreatePanel<TaskDialoguePanel>(true, dialogue);
            UIManager.CallPanelFunc<TaskDialoguePanel>(delegate(PanelLogic panel, object[] args) {
                if (mMovie == null)
                {
                    panel.HideSelf();
                }
            });
        }
    }

    /// <summary>
    /// Runs the dialogue inside CGPanel itself instead of a separate dialogue panel.
    /// </summary>
    void ShowWordPanel(string talkId)
    {
        if (!string.IsNullOrEmpty(talkId))
        {
            Dialogue dialogue = Dialogue.getInstance();
            dialogue.talkId = talkId;
            dialogue.callFunction = null;
            dialogue.b_Auto = true;
            dialogue.isShowCg = true;
            UIManager.CallPanelFunc<CGPanel>(delegate(PanelLogic panel, object[] args) {
                if (mMovie == null)
                {
                    panel.HideSelf();
                }
                CGPanel cgPanel = (CGPanel)panel;
                cgPanel.StartDialogue(dialogue);
            });
        }
    }

    /// <summary>
    /// Closes the dialogue opened by ShowDailogPanel if it is present.
    /// </summary>
    void HideDailogPanel()
    {
        if (UIManager.HasPanel<TaskDialoguePanel>())
        {
            UIManager.GetPanelScript<TaskDialoguePanel>().HideSelf();
        }
    }

    /// <summary>
    /// Pauses the sequence and hides both the world and the UI camera while a video plays. When the
    /// video ends, the saved mask and UI camera are restored and the sequence resumes.
    /// </summary>
    public void PlayVideo(string name,bool bClickSkip = true)
    {
        Pause();
        orgCameraMask = Camera.main.cullingMask;
        Camera.main.cullingMask = GameLayer.Mask_Nothing;
        UIManager.GetCurrentCamera().enabled = false;
        Instance.Get<MediaCtrl>().StartPlayMdeia("cg2.mp4", null, () =>
        {
            UIManager.GetCurrentCamera().enabled = true;
            Camera.main.cullingMask = orgCameraMask;
            Play();
        }, true);
    }

    

    #region 服务器通讯
    /// <summary>
    /// Tells the server the task's cutscene is done.
    /// </summary>
    void SendServerPlayComplete(int taskId)
    {
        MessageHandler.OnLogicCGDone(taskId);
    }

    /// <summary>
    /// Records that a scene cutscene was watched.
    /// </summary>
    void SendServerScenePlayComplete()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RECORD_PLAY_CG_SCENE);
    }
    #endregion

    /// <summary>
    /// In a secret scene, tells its SecretPassControl that the cutscene has stopped.
    /// </summary>
    void StopCGInSecret()
    {
        if(GameSceneManager.IsSecretScene())
        {
            var asScript = Instance.Get<GameUnity>().gameObject.GetComponent<SecretPassControl>();
            if(asScript != null) 
            {
                asScript.StopCG();
            }
        }
    }
}
