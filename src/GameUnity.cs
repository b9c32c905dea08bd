/*
 * Drives the client from one Unity component. StartGame wires services into Game, builds the
 * persistent control object, camera, UI and managers, and opens the login stage. Listeners
 * registered in InitGame handle terminate, login success and reconnect, clearing state through
 * ClearGamingState and calling Restart to pick the login, choose-role or create-role stage. Each
 * frame, Update steps the visual controller and Game; once a scene and a main role exist, it also
 * updates the role, the scene view and an fps sample. A repeating timer from CheckFps uses those
 * samples to toggle a low-frame notice, and an idle timer dims the screen until input returns.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using Engine;
using Galletro.Client.Logic;
using Galletro.Client.Core;
using Engine.Utility;

public class GameUnity : MonoBehaviour {

    #region 变量
    /// <summary>
    /// Timer name shared by CheckIdleState, which starts the dimming timer, and ResetBright, which
    /// cancels it.
    /// </summary>
    const string IDLESTATECHECK = "IdleStateCheck";
    /// <summary>
    /// These three instances are handed to Game in InitGame. Update also steps m_GameViewController
    /// directly each frame.
    /// </summary>
    private IGameTipWindow m_GameTipManger = new GameTipWindow();
    private GameVisualObjectController m_GameViewController = new GameVisualObjectController();
    private IGameLogger m_GameLogger = new UnityLogger();

    [HideInInspector]
    public EffectControl mEffectControl;
    [HideInInspector]
    public SkillControl mSkillControl;
    [HideInInspector]
    public SoundControl mSoundControl;
    [HideInInspector]
    public CrossMapControl mCrossMapControl;
    [HideInInspector]
    public PlayEffectContorl mPlayEffect;
    
	private int apiLevel;		//设备api等级

	public bool isContinueGame;			//断线重连
    [HideInInspector]
	public bool isNewCreateRole;        //新建角色
	/// <summary>
	/// Frame time in milliseconds, truncated from Time.deltaTime.
	/// </summary>
	private int nTick;

	[HideInInspector]
	public Transform mMineCamera;
	/// <summary>
	/// Set by EntryCG; while true with a camera, Update follows cgCamera instead of the main role.
	/// </summary>
	private bool inCG;
	private Transform cgCamera;

	/// <summary>
	/// Fps sampling state: bUpdateFps opens a sample, lastInterval marks its start and frames
	/// counts frames inside it.
	/// </summary>
	private bool bUpdateFps = false;
	private float lastInterval;
	private int frames = 0;
	private float fps;
	//每半个小时更新一次fps,
	public bool forceUpdateFps = false;

	
    /// <summary>
    /// Screen dimming state: bSetBright is true while the screen is dimmed, bInputOrTouch records
    /// input since the last idle check, and bShield suppresses dimming.
    /// </summary>
    private bool bSetBright = false;
	private float lastIIdleInterval = 0f;
	private int idleCheckInterval = 0;
	private bool bInputOrTouch = false;
	private bool bShield = false;


    /// <summary>
    /// Target stage for Restart.
    /// </summary>
    public enum EmRestState
    {
        STATE_LOGIN = 0,
        STATE_CREATE_ROLE,
        STATE_CHOOSE_ROLE,
    }


    #endregion

	private void Awake()
	{
		// Registers this component in Instance so other code can reach it through Instance.Get.
		Instance.Set<GameUnity> (this);
        //检查环境
        HttpTools httptools = gameObject.AddComponent<HttpTools>();
        if (httptools != null)
            Instance.Set<HttpTools>(httptools);

		string operatingSystem = UnityEngine.SystemInfo.operatingSystem;
		// Reads the three characters after the first '-' in the OS string, e.g. "X-123 Y" gives
		// 123. With no '-', levelStart is 0 and apiLevel stays 0. A failed parse also sets it to
		// 0.
		int levelStart = operatingSystem.IndexOf ("-") + 1;
		if (levelStart > 0 && operatingSystem.Length >= levelStart + 3) {
			int.TryParse (operatingSystem.Substring (levelStart, 3), out apiLevel);
		}
		Debug.Log ("api level:" + apiLevel);
	}

	void Start () 
	{

	}

	void Destory()
	{
       
		if (GameSceneManager.scene != null) 
		{
			// Moves the view to a far point before dropping the scene reference.
			GameSceneManager.scene.UpdateView (Vector3.one * 1000f);
			GameSceneManager.scene = null;
		}

		UIManager.ClearAllPanel ();
		TimerManager.ClearTimer();
		DontDestroy[] dons = GameObject.FindObjectsOfType<DontDestroy>();
		if(dons != null)
		{
			for(int i = 0; i < dons.Length; i++)
			{
					// Destroy on a component removes only the DontDestroy component, not its
					// GameObject.
					GameObject.Destroy(dons[i]);	
			}
		}
		Instance.Get<SoundControl>().StopMusicBack();
    }
    /// <summary>
    /// Listeners and Game services are set in InitGame first. The GUI opens the login stage before
    /// InitManager initializes the scene, object and view managers.
    /// </summary>
    public void StartGame()
    {
        InitGame();
        InitCamera();
        InitGameControl();
        InitGUI();
        InitManager();
        InitCheckHotFix();
        InitPlatform();
    }

    private void InitPlatform()
    {
        PlatformHandler pHandler = new PlatformHandler();            
        // Installs the platform handler that PlatformUtils uses, including for SetScreenBrightness
        // in the idle check.
        PlatformUtils.handler = pHandler;
    }
    
    /// <summary>
    /// 初始化Game
    /// </summary>
    public void InitGame()
    {
        Instance.Get<Game>().GameTip = m_GameTipManger;
        Instance.Get<Game>().Logger = m_GameLogger;
        Instance.Get<Game>().VisualController = m_GameViewController;

        //注册所有的回调函数
        Events<GameEventTerminate>.AddListener(OnGameTerminate);
		Events<SysEventServerErrorCode>.AddListener(OnEventServerErrorCode);

        Events<GameEventLoginSucceed>.AddListener(OnLoginSuccessed);
		Events<GameEventLoginContinuing>.AddListener(OnLoginContinuing);

        // Event handlers below run only after these registrations.
        DestroyUtils.Init();
    }
    
    /// <summary>
    /// 初始化全局游戏控件
    /// </summary>
    private void InitGameControl()
    {
        // All global controls sit on one object marked DontDestroy; the fields keep the component
        // references. SequenceControl is added disabled, and mPlayEffect comes from Instance
        // rather than being added here.
        GameObject GameControl = new GameObject("GameControl");
        GameControl.AddComponent<DontDestroy>();
        mEffectControl = GameControl.AddComponent<EffectControl>();
        mSoundControl = GameControl.AddComponent<SoundControl>();
        mCrossMapControl = GameControl.AddComponent<CrossMapControl>();
        
		SequenceControl seqControl = GameControl.AddComponent<SequenceControl>();
		seqControl.enabled = false;
		GameControl.AddComponent<DialogControl> ();
		CharacterCombineControl ccControl = GameControl.AddComponent<CharacterCombineControl>();
        if (ccControl != null)
        {
			ccControl.Init (SystemSetting.combineNumPerFrame);//根据帧率,每帧可合并人物数量
        }
		GameControl.AddComponent<CNpcTalkControl> ();
		mSkillControl = GameControl.AddComponent<SkillControl> ();
		mPlayEffect = Instance.Get<PlayEffectContorl> ();
		mPlayEffect.initData ();
    }

    /// <summary>
    /// 初始化主摄像机
    /// </summary>
    private void InitCamera()
    {
        //-----------主相机-----------
        GameObject cam = GameObject.Find("FirstPersonCamera");
        if (cam != null)
        {

			// Camera controls are attached only if an object named FirstPersonCamera exists in the
			// scene.
			cam.AddComponent<FirstPersonCameraControl>();
			cam.AddComponent<DontDestroy>();

        }
    }

    /// <summary>
    /// 初始化GUI界面
    /// </summary>
    private void InitGUI()
    {
		// DOTween and UIManager are initialized before CreateLoginStage creates any panel.
		DG.Tweening.DOTween.Init();
        UIManager.Init();
        SpecialScreen.Init();
        //初始化登录流程
        CreateLoginStage(LoginStageLoader.LoginStage.Login);
        
    }

    /// <summary>
    /// Paired with ReleaseManager: ClearGamingState releases these managers and Restart initializes
    /// them again.
    /// </summary>
    private void InitManager()
    {
        GameSceneManager.Initialize();
        ObjectManager.Initialize();
		Instance.Get<ViewSystem> ().Initialize ();
    }

    private void InitCheckHotFix()
    {
        return;
    }

    private void ReleaseManager()
    {
        GameSceneManager.Release();
        ObjectManager.Release();
		Instance.Get<ViewSystem> ().Release();
    }

    //重新启动GUI部分
    private void RestartGUI()
    {
        // Hides all three login-flow panels before the Login stage is recreated.
        if (UIManager.HasPanel<LoginPanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<LoginPanel>(),true);
        }
        if (UIManager.HasPanel<ChooseRolePanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<ChooseRolePanel>(), true);
        }
        if (UIManager.HasPanel<CreateRolePanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<CreateRolePanel>(), true);
        }

        //创建登陆阶段
        CreateLoginStage(LoginStageLoader.LoginStage.Login);
    }

    private void OnGameTerminate(GameEventTerminate term)
    {
        // Clears first, so Restart rebuilds managers and UI from an empty state.
        ClearGamingState();        
        Restart(EmRestState.STATE_LOGIN);        
    }

	private void OnEventServerErrorCode(SysEventServerErrorCode err)
	{
		// A server error code clears every button cooldown timer.
		Instance.Get<ButtonCoolTimerManager>().ClearAllCoolTimer ();
	}


    private void OnLoginSuccessed(GameEventLoginSucceed args)
    {


        // Auto-chosen logins keep the current state and UI untouched.
        if (args.IsAutoChooseRole == true)
        {//从中间玩家切换进来
            return;
        }


        //1.清理各种状态;
        ClearGamingState();

        //2.重新启动基本GUI, 进入角色选择;
        //does not create or choose role before
        if (LogicLogin.ForceBackLogin)
        {
            Restart(EmRestState.STATE_LOGIN);
        }
        else
        {
            Restart(args.RoleCount > 0 ? EmRestState.STATE_CHOOSE_ROLE : EmRestState.STATE_CREATE_ROLE);
        }
        LogicLogin.ForceBackLogin = false;


        //没有角色的登陆才是新建角色
        isNewCreateRole = (args.RoleCount <= 0);

        if (Config.useLoginLog)
        {
            LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_user, 1, null);
        }
    }
    private void OnLoginContinuing(GameEventLoginContinuing args)
    {
        //断线或者中间代理,显示加载画面
        isContinueGame = true;
		Config.isNorLogin = false;
    }

    private void ClearGamingState()
    {
        // All steps share one try, so an exception stops the remaining steps and is only logged.
        try
        {
            Debug.Log("Clear Gaming State");
            UIManager.ClearAllPanel();
            TimerManager.ClearTimer();
            ChatModule.ClearShowList();
            WorldBossManager.ClearCallBack();

            // Fired with a null payload, so listeners must accept null.
            Events<SysEventServerExitScene>.Fire(null);//除了登陆,其他都有可能会触发这个事件

            FindRoadTool.Clear();
            FastFunctionManager.Init();            
            
            // Managers are released before the scene is destroyed and its reference cleared.
            ReleaseManager();
            if (GameSceneManager.scene != null)
            {
                GameSceneManager.scene.Destroy();
                GameSceneManager.scene = null;
            }

            Config.bSetBuglyInfo = false;
        }
        catch (System.Exception exp)
        {
            Debug.Log(exp.Message);
        }
    }

	public void Restart(EmRestState state=EmRestState.STATE_LOGIN)
    {
        // Re-initializes the managers released by ClearGamingState before any stage UI is built.
        InitManager();
        
        if (state == EmRestState.STATE_LOGIN)
        {            
            RestartGUI();
            return;
        }

        //清理GUI.
        if (UIManager.HasPanel<LoginPanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<LoginPanel>(), true);
        }
        if (UIManager.HasPanel<ChooseRolePanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<ChooseRolePanel>(), true);
        }
        if (UIManager.HasPanel<CreateRolePanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<CreateRolePanel>(), true);
        }
        // Any other state value only hides the panels.
        if (state == EmRestState.STATE_CHOOSE_ROLE)
        {
            CreateLoginStage(LoginStageLoader.LoginStage.ChooseRole);
        }
        else if (state == EmRestState.STATE_CREATE_ROLE)
        {
            CreateLoginStage(LoginStageLoader.LoginStage.CreateRole);
        }
        
    }

    #region Unity标准函数
    private void Update()
    {
        // For example, 0.0167 s becomes 16. Every behavior and Game step receives this integer.
        nTick = (int)(Time.deltaTime * 1000);
        m_GameViewController.Step(nTick);
        Instance.Get<Game>().Step(nTick);
		
		// Runs before the scene and role checks, so idle dimming works even outside a scene.
		CheckScreenBright ();

        // Without a scene, a main role or its dynamic unit, the role update, view update and fps
        // sampling are skipped.
        if (GameSceneManager.scene == null)
            return;

        CRoleObject m_Role = ObjectManager.mRole;
        if (m_Role == null)
            return;

        if (m_Role.mDynamicUnit == null)
            return;
		
		// Each block has its own try, so a failure in the role update still lets the view and fps
		// updates run.
		try
        {
            m_Role.MainRoleUpdate();
        }
        catch (System.Exception e)
        {
            if (e != null)
            {
                Engine.Utility.LogSystem.LogError("GameScene->UpdateView catch error", e.ToString());
            }
        }
		try
        {
			if (inCG && cgCamera != null) {
				mMineCamera = cgCamera;
				GameSceneManager.scene.UpdateView(cgCamera.position);
			} else {
				// If there is no main camera, the exception is caught and logged like other view
				// errors.
				mMineCamera = Camera.main.transform;
            	GameSceneManager.scene.UpdateView(m_Role.mDynamicUnit.position);
			}
        }
        catch (System.Exception e)
        {
            if (e != null)
            {
                Engine.Utility.LogSystem.LogError("GameScene->UpdateView catch error", e.ToString());
            }
        }
        try
        {
            this.UpdateFps();
        }
        catch (System.Exception e)
        {
            Engine.Utility.LogSystem.LogError("UpdateFps catch error", e.ToString());
        }

		// Outside any try, so an exception here propagates out of Update.
		SelectPlayerBehavior.MineUpdate();

    }

    private void FixedUpdate()
    {
        try
        {
            if (GameSceneManager.scene != null)
            {
                GameSceneManager.scene.UpdateDynamicUnitsPos();
            }
        }
        catch (System.Exception e)
        {
            Engine.Utility.LogSystem.LogError("GameScene->UpdateDynamicUnitsPos catch error", e.ToString());
        }
    }

    void LateUpdate()
    {
        try
        {
            AsyncTrigger.UpdateFrameTrigger();
        }
        catch (System.Exception exp)
        {
            LogSystem.LogError("GameUinty LateUpdate catch error", exp.ToString());
        }
    }
    #endregion

    /// <summary>
    /// 创建登陆阶段gameObject
    /// </summary>
    /// <param name="stage"></param>
    public void CreateLoginStage(LoginStageLoader.LoginStage stage)
    {
        // Whether Instance already holds a loader decides between building a new LoginStageLoader
        // with the requested stage and switching stage directly.
        if (!Instance.Contains<LoginStageLoader>())
        {
            GameObject obj = new GameObject("LoginStageLoader");
            LoginStageLoader loader = obj.AddComponent<LoginStageLoader>();
            loader.curStage = stage;
        }
        else
        {//直接设置stage
            switch (stage)
            {
                case LoginStageLoader.LoginStage.Login:
                    {
                        // The server list is loaded by a coroutine. The login panel is created and
                        // the updater removed only when it completes.
                        ConfigUpdater updater = gameObject.AddComponent<ConfigUpdater>();
                        if (updater != null)
                        {
                            this.StartCoroutine(updater.LoadServerList(() => 
                                {
                                    UIManager.CreatePanel<LoginPanel>(true);
                                    Object.Destroy(updater);                                    
                                }));
                        }
                    }                    
                    break;
                case LoginStageLoader.LoginStage.ChooseRole:
                    {
                        UIManager.CreatePanel<ChooseRolePanel>(true);
                    }
                    break;
                case LoginStageLoader.LoginStage.CreateRole:
                    {
                        UIManager.CreatePanel<CreateRolePanel>(true);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 销毁登录缓存数据
    /// </summary>
    public void DestroyLoginStage()
    {
        // Caches, loader data and the dynamic unit pool are cleared before the loader object is
        // destroyed. Cleaning Instance then makes the next CreateLoginStage build a new loader.
        if (Instance.Contains<LoginStageLoader>())
        {
			// 销毁资源
            CacheObjects.ClearAllCache ();

			// 销毁数据
            Instance.Get<LoginStageLoader>().ClearData();

			// 清理动态对象池
            PoolManagerUtils.ClearDynamicUnitPool();

            GameObject.DestroyImmediate(Instance.Get<LoginStageLoader>().gameObject);
            Instance.Clean<LoginStageLoader>();
        }
    }

	public void EntryCG(Transform cgCamera) {
		// A null camera leaves the current camera mode unchanged.
		if (cgCamera == null) {
			return;
		}
		this.inCG = true;
		this.cgCamera = cgCamera;
	}

	public void ExitCG() {
		if (this.inCG) {
			this.inCG = false;
			this.cgCamera = null;
		}
	}

	public void CheckFps(PlayerMainPanel panel)
	{
        // Config values replace the field defaults each time CheckFps is called.
        checkTime = GameConfigManager.GetFloatVal("CheckTime");
        checkTimeCount = GameConfigManager.GetFloatVal("CheckTimeCount");
        minFps = GameConfigManager.GetIntVal("MinFps");

		// Every checkTime, bReduceFps is set and a counted timer opens an fps sample on each of
		// its calls. The notice is shown on the call whose count is zero or less only if no sample
		// reached above minFps, quality is not SUPER_LOW, and CheckFps is enabled.
		TimerManager.AddTimerRepeat ("CheckFps", checkTime, (object[] args) => {
			bReduceFps = true;
			TimerManager.AddTimerCount("CheckFpsCount",checkTimeCount, (int count, object[] objects) =>
			        {
				lastInterval = UnityEngine.Time.realtimeSinceStartup;
            	frames = 0;
                bUpdateFps = true;
                if (count <= 0 && panel != null)
                {
                    if (bReduceFps && SystemSetting.ImageQuality != GameQuality.SUPER_LOW && SystemSetting.CheckFps)
                    {
                        panel.downFrameObj.SetActive(true);                        
                    }
                    else
                    {
                        panel.downFrameObj.SetActive(false);
                    }                        
                }
			});
		});
	}

	private void UpdateFps ()
	{
		if(bUpdateFps)
		{
			frames++;
			// One sample spans updateInterval seconds, e.g. 12 frames over 0.5 s gives 24 fps.
			// That is above the default minFps of 20, so bReduceFps clears. Having no main role
			// also clears it.
			if (UnityEngine.Time.realtimeSinceStartup > lastInterval + updateInterval)
			{
				fps = frames / (UnityEngine.Time.realtimeSinceStartup - lastInterval);
				frames = 0;
				lastInterval = UnityEngine.Time.realtimeSinceStartup;
				bUpdateFps = false;
                if (fps > minFps || ObjectManager.mRole == null)
                {
                    bReduceFps = false;
                }
			}
		}
	}

	/// <summary>
	/// Write-only; true keeps the screen from dimming, as on the battlefield.
	/// </summary>
	public bool BShield {
		set
		{
			this.bShield = value;
		}
	}


	private void CheckScreenBright()
	{
		if (ObjectManager.mRole == null || this.bShield)
		{//战场禁止熄屏
			if (this.bSetBright)
			{
				this.ResetBright();
			}
			return;
		}

		try
		{
			// Touches, key presses and a visible on-screen keyboard all count as activity until
			// the next idle check.
			if(UnityEngine.Input.touchCount > 0 || UnityEngine.Input.anyKeyDown
			   || UnityEngine.TouchScreenKeyboard.visible == true)
			{
				this.bInputOrTouch = true;
			}
			this.CheckIdleState();
		}
		catch (System.Exception exp)
		{
			LogSystem.LogError("CheckIdleState catch error", exp.ToString());
		}
	}


	private void CheckIdleState()
	{
		// With updateInterval 0.5 this check runs at most once per second.
		if (UnityEngine.Time.realtimeSinceStartup <= this.lastIIdleInterval + this.updateInterval * 2)
		{
			return;
		}

		this.lastIIdleInterval = UnityEngine.Time.realtimeSinceStartup;
		//touch or input, focus
		if(this.bInputOrTouch)
		{
			this.ResetBright();
			return;
		}

		//none touch or input,check idle
		if (!TimerManager.IsHaveTimer(IDLESTATECHECK) && !this.bSetBright)
		{
			// Zero means not yet read, so the config is read once unless it returns 0.
			if (this.idleCheckInterval == 0)
			{
				this.idleCheckInterval = GameConfigManager.GetIntVal("IdleStateCheckDelay");
			}

			//start idle timer
			Debug.Log("idle check interval:" + this.idleCheckInterval);
			// A single pending timer dims the screen and sets bSetBright. The next input restores
			// brightness through ResetBright.
			TimerManager.AddDelayTimer(IDLESTATECHECK, 60, (object[] args) => {
				PlatformUtils.SetScreenBrightness (false);
				this.bSetBright= true;
			});
		}
		
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		this.ResetBright();
		// A pending fps check then ends with the notice hidden unless the next repeat sets
		// bReduceFps again.
		bReduceFps = false;
	}

	private void OnApplicationQuit()
	{
		this.ResetBright();
	}
	private void ResetBright()
	{
		// Cancels a pending dim and clears the input flag. Brightness is restored only if it was
		// actually dimmed.
		if (TimerManager.IsHaveTimer (IDLESTATECHECK)) {
			TimerManager.Destroy(IDLESTATECHECK);
		}
		this.bInputOrTouch = false;
		if (this.bSetBright) {
			PlatformUtils.SetScreenBrightness(true);
			this.bSetBright= false;
		}
		
	}

	#region 性能参数配置修改
    private float checkTime = 30;    //30秒检查一下帧率
    private float checkTimeCount = 5;//5s
    private int minFps = 20;         //最低帧率
    /// <summary>
    /// Starts true; UpdateFps clears it when a sample exceeds minFps.
    /// </summary>
    private bool bReduceFps = true; //是否降过帧数
    #endregion
    #region 降低游戏资源质量适应低渲染率机器
    /// <summary>
    /// Length of one fps sample, and half the period of the idle check.
    /// </summary>
    public float updateInterval = 0.5F;
    #endregion
	#region 屏幕常亮
	private float forceUpdateFpsInterval = 1800;
	#endregion

    private void OnDestroy()
    {
        // Restores brightness and removes the idle timer when this component goes away.
        ResetBright();
    }
}
