/*
 * Drives game startup from a scene object. It waits for PlatformUtils to initialise, copies
 * inspector settings into Config, prepares the screen, language text and config, and builds the
 * launch UI. It then runs the splash and system setup as two parallel coroutines and waits for
 * both completion flags. Only after that does it check the network and create the Updater object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Launch : MonoBehaviour
{
    #region 编辑器参数
    public bool useWriteListLogin = false;
    public bool usePlatformObject = false;
    public Platform platformObj;
    public string platformConfig = "platform";
    public string simPackageName = string.Empty;
    public int simVersionCode = -1;
    #endregion

    #region U3D Message
    private void Awake()
    {
        name = Config.LaunchName;
    }

    private IEnumerator Start()
    {
        // These flags are set by the Splash and InitSystem callbacks, and both must be true before
        // CheckAndLaunch runs.
        var splashFinished = false;
        var initFinished = false;
        //Init Platform
        var wait = true;
        // Startup polls one frame at a time until this callback clears wait.
        PlatformUtils.Init((succ) =>
        {
            wait = false;
        });
        while (wait)
        {
            yield return null;
        };

        //检查参数
        CheckLaunchParam();

        //初始化环境
        InitEnv();

        //初始化Launch与更新的UI
        InitLaunchUI();

        //等待处理Splash与单机初始化
        StartCoroutine(Splash(() =>
        {
            splashFinished = true;
        }));

        //初始化系统
        StartCoroutine(InitSystem(() =>
        {
            initFinished = true;
        }));

        //等待所有的初始化完成
        while (!splashFinished || !initFinished)
        {
            yield return null;
        }

        //检查并启动游戏
        CheckAndLaunch();
    }
    #endregion

    #region 内部函数
    /// <summary>
    /// 检查和设置资源参数
    /// </summary>
    private void CheckLaunchParam()
    {
        // Copies the inspector values into Config before InitEnv calls Config.Init.
        Config.usePlatformObject = usePlatformObject;
        Config.useWriteListLogin = useWriteListLogin;
        Config.simPackageName = simPackageName;
        Config.simVersionCode = simVersionCode;
    }

    /// <summary>
    /// 初始化环境
    /// </summary>
    private void InitEnv()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;

        //载入语言
        var langTxt = Resources.Load("Local/Config/InitString") as TextAsset;
        // The language text is optional, and Config.SetWordsInfo is skipped when the resource is
        // missing. Once its text is read, the asset is unloaded.
        if (langTxt != null)
        {
            Config.SetWordsInfo(langTxt.text);
            Resources.UnloadAsset(langTxt);
        }

        // usePlatformObject picks the config source: either the assigned Platform asset or the
        // resource name in platformConfig. A failed init throws, which ends the Start coroutine,
        // so no UI or game follows.
        if (usePlatformObject)
        {
            if (!Config.Init(platformObj))
            {
                throw new Exception("init config failed!");
            }
        }
        else
        {
            if (!Config.Init(platformConfig))
            {
                throw new Exception("init config failed!");
            }
        }
    }

    /// <summary>
    /// 显示Splash
    /// </summary>
    /// <param name="onfinish"></param>
    /// <returns></returns>
    private IEnumerator Splash(Action onfinish)
    {
        // Waits for the logo to finish before hiding its background. With no GuideUI found,
        // ShowLogo ends at once and the splash completes one frame later.
        yield return StartCoroutine(ShowLogo());
        //隐藏Logo背景
        var guideUI = Instance.Get<GuideUI>();
        if (guideUI != null)
        {
            guideUI.HideLogo();
        }
        yield return null;

        onfinish();
    }

    /// <summary>
    /// 初始化系统
    /// </summary>
    /// <param name="onfinish"></param>
    /// <returns></returns>
    private IEnumerator InitSystem(Action onfinish)
    {
        // Every step here is synchronous and onfinish runs before the first yield, so initFinished
        // is already true when StartCoroutine returns.
        var helperGo = new GameObject("GameHelper");
        helperGo.AddComponent<GameHelper>();

        SystemSetting.Init();

        InitBugly();

        onfinish();
		yield return null;
    }

    /// <summary>
    /// 显示游戏的Logo
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowLogo()
    {
        var guideUI = Instance.Get<GuideUI>();
        if (guideUI != null)
        {
            yield return StartCoroutine(guideUI.ShowLogo(4.4f));
        }
    }

    /// <summary>
    /// 初始化游戏的Launch界面
    /// </summary>
    private void InitLaunchUI()
    {
        //初始化Launch界面
        var updateUIGo = new GameObject("UpdateUI");
        // GuideUI is added here, before Splash, ShowLogo and CheckAndLaunch look one up with
        // Instance.Get<GuideUI>().
        var guideUI = updateUIGo.AddComponent<GuideUI>();
        if (guideUI != null)
        {
            guideUI.CreateBackPanel();
        }
    }


    /// <summary>
    /// 初始化海豚SDK
    /// </summary>
    private void InitDolphin()
    {
        var callbackGo = new GameObject("CallBack");
        callbackGo.AddComponent<DontDestroy>();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void InitBugly()
    {
        // Sets up BuglyAgent with debug mode off and an auto-report level of LogError, then
        // enables its exception handler.
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogError);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
    }

    /// <summary>
    /// 启动更新器
    /// </summary>
    private void StartGame()
    {
        // Launch does nothing further after creating the Updater.
        var updaterGo = new GameObject("Updater");
        updaterGo.AddComponent<Updater>();
    }

    /// <summary>
    /// Check 网络和资源后进行启动
    /// </summary>
    private void CheckAndLaunch()
    {
        Debug.Log("Start Check Network");
        var guideUI = Instance.Get<GuideUI>();
        // With no network, the error is logged and shown in an Ok box whose retry button calls
        // CheckAndLaunch again, so the check repeats until the network is reachable. Without a
        // GuideUI, nothing further happens.
        if (PlatformUtils.networkReachability == NetworkReachability.NotReachable)
        {
            LogSystem.LogError(Config.GetUdpateLangage("netError"));
            if (guideUI != null)
            {
                guideUI.ShowMsgBox(MessageBoxType.Ok, Config.GetUdpateLangage("netError"), Config.GetUdpateLangage("ReTryBtn"), null, CheckAndLaunch);
            }
        }
        else
        {
            Debug.Log("Finish Check Network And Start Game");
			StartGame();
        }
    }
    #endregion
}
