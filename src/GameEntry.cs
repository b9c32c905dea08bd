/*
 * Loads the resource configuration the client needs and then hands control to the running game.
 * Init picks a bundle or local loader from Config.assetLoadFrom. In bundle mode it chains the RVL
 * config, the ALL config, a persistent DLC object and the cache config, each started from the
 * previous step's callback; in local mode it loads only the cache config. Both paths end in
 * OnResourceReady, which queues six manager inits on utilsLoader and passes it the complete
 * callback. Run is a separate entry: unless init failed, it prepares quality and pools, creates a
 * persistent GameUnity object and destroys this entry object.
 */
using LitJson;
using Galletro.Client.Core.Util;
using Galletro.Client.Common.Template;
using Galletro.Client.Module.Player;
using Galletro.Client.Module.Resource;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEntry : MonoBehaviour
{
    #region Private Variables
    /// <summary>
    /// Held as a field so one loader serves each resource-ready pass; OnResourceReady clears it
    /// before queuing new calls.
    /// </summary>
    UtilsLoader utilsLoader = new UtilsLoader();
    #endregion

    #region  Main Methods

    /// <summary>
    /// StartCoroutine runs on this MonoBehaviour, so the entry object must stay active until the
    /// callback has fired.
    /// </summary>
    private void LoadAssetLoadInfoConfig(System.Action callback)
    {
        StartCoroutine(LoadAssetLoadInfo(callback));
    }

    /// <summary>
    /// Prefers the copy cached on disk for remotedALLVersion, converted to a URL because WWW loads
    /// by URL, and otherwise falls back to the streamed path.
    /// </summary>
    IEnumerator LoadAssetLoadInfo(System.Action callback)
    {
        LogSystem.Log("Start Load ALL Config ...");
        string strFileName = Config.GetCachedALLPath(Config.remotedALLVersion);

        if (!System.IO.File.Exists(strFileName))
        {
            strFileName = Config.GetStreamedALLPath(Config.remotedALLVersion);
        }
        else
        {
            strFileName = FileUtils.DirectorToUrl(strFileName);
        }

        Debug.Log("LoadAssetLoadInfo:" + strFileName);
        WWW www = new WWW(strFileName);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            BundleManager.ParserAssetLoadInfoConfig(www.text);
            www.Dispose();
        }
        else
            LogSystem.LogError("Load ALL Filed!", strFileName, www.error);

        // The callback runs whether the load succeeded or only logged an error, so the init chain
        // continues past a failed ALL load.
        if (callback != null)
        {
            LogSystem.Log("Finish Load ALL Config ...");
            callback();
        }
    }

    /// <summary>
    /// The GuideUI message is optional; if no GuideUI is registered the version load still starts.
    /// </summary>
    private void LoadResourceVersionInfo(System.Action callback)
    {
        GuideUI ui = Instance.Get<GuideUI>();
        if (ui != null)
            ui.ShowInfo(Config.GetUdpateLangage("LoadConfig"));
        StartCoroutine(LoadResourceVersion(callback));
    }

    /// <summary>
    /// Uses the same cache-then-streamed lookup as LoadAssetLoadInfo, but for remotedRVLVersion,
    /// and feeds the text to BundleManager.LoadResourceVersion.
    /// </summary>
    IEnumerator LoadResourceVersion(System.Action callback)
    {
        LogSystem.Log("Start Load RVL Config ...");
        string strFileName = Config.GetCachedRVLPath(Config.remotedRVLVersion);

        if (!System.IO.File.Exists(strFileName))
            strFileName = Config.GetStreamedRVLUrl(Config.remotedRVLVersion);
        else
            strFileName = FileUtils.DirectorToUrl(strFileName);

        WWW www = new WWW(strFileName);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            BundleManager.LoadResourceVersion(www.text);
            www.Dispose();
        }
        else
            LogSystem.LogError("Load RVL Filed!", strFileName, www.error);

        // As with the ALL config, the callback runs even after a failed load.
        if (callback != null)
        {
            LogSystem.Log("Finish Load RVL Config ...");
            callback();
        }
    }

    /// <summary>
    /// 初始化游戏实体。
    /// </summary>
    public void Init(System.Action complete = null)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        LogSystem.Log("=============== GameEntry Init ===============");
        // Any load source other than Resource counts as dynamic; this flag selects both the loader
        // component below and which branch of the loading chain runs.
        Config.mbDynamicRes = (Config.assetLoadFrom != AssetLoadFrom.Resource);
        PoolManagerUtils.InitDynamicUnitPool();
        //模型资源管理器
        ResourceManagerEx.Init();
        //设置默认语言
        ResourceDefine.SetLanguage(ResourceDefine.LanguageType.LT_ChineseS);
		
        //读取资源配置
        GameObject GameLoader = new GameObject("GameLoader");
        if (GameLoader != null)
        {
            if (Config.mbDynamicRes)
                GameLoader.AddComponent<BundleLoader>();
            else
                GameLoader.AddComponent<LocalResourceLoader>();
        }


        ResourceManager.Clear();

        LogSystem.Log("GameEntry DynamicRes : ", Config.mbDynamicRes);
        // The same cache config path is used by both branches.
        string strCacheBundle = UtilTools.StringBuilder(ResourceDefine.XMLPath, "CacheAsset");
        if (Config.mbDynamicRes)
        {
            BundleManager.Init();

            // The order is fixed by nesting: RVL first, then ALL, then the DLC object and cache
            // config; each step starts only inside the previous step's callback.
            LoadResourceVersionInfo(() =>
            {
                LoadAssetLoadInfoConfig(() =>
                {
                    var dlcObject = new GameObject("__DLC");
                    // The DLC object survives scene loads, so it outlives this entry object, which
                    // Run destroys.
                    GameObject.DontDestroyOnLoad(dlcObject);
                    dlcObject.AddComponent<DLCManager>();
                    LogSystem.Log(this.ToString(), " Start Load Cache Config " + strCacheBundle);
                    ResourceManagerEx.LoadCacheConfig(strCacheBundle, () =>
                    {
                        LogSystem.Log(this.ToString(), " Finish Load Cache Config ...");
                        OnResourceReady(complete);
                    });
                });
            });
        }
        else
        {
            // Local-resource mode skips the version and ALL configs entirely and goes straight to
            // the cache config.
            ResourceManagerEx.LoadCacheConfig(strCacheBundle, () =>
            {
                OnResourceReady(complete);
            });
        }
    }

    /// <summary>
    /// Six managers are registered by name in this order, and Call receives complete so the caller
    /// of Init is notified through the loader.
    /// </summary>
    void OnResourceReady(System.Action complete)
    {
        utilsLoader.Clear();
        utilsLoader.AddCall("TaskManager", TaskManager.Init);        
        utilsLoader.AddCall("TextManager", TextManager.Init);
        utilsLoader.AddCall("NoticeDataManager", NoticeDataManager.Init);
        utilsLoader.AddCall("AnswerManager", AnswerManager.Init);
        utilsLoader.AddCall("FilterManager", FilterManager.Init);
        utilsLoader.AddCall("TemplateManager", TemplateManager.Init);
        utilsLoader.Call(complete);
    }

    /// <summary>
    /// 跳转到登陆场景
    /// </summary>
    public void Run()
    {
        // If an earlier step set bGameInitFailed, Run does nothing and no GameUnity is created.
        if (Config.bGameInitFailed)
            return;
        SystemSetting.UpdateQuality();
        PoolManagerUtils.Init();
        TextManager.SetQueryString();
        LoginSceneLoaded();
    }

    /// <summary>
    /// 登陆场景加载完毕
    /// </summary>
    void LoginSceneLoaded()
    {
        GameObject GameUnity = new GameObject("GameUnity");
        if (GameUnity != null)
        {
            GameUnity.AddComponent<DontDestroy>();
            GameUnity gameUnity = GameUnity.AddComponent<GameUnity>();
            if (gameUnity != null)               
            {
                gameUnity.StartGame();
                // The entry object is destroyed only after StartGame has been called on the new
                // persistent GameUnity.
                GameObject.Destroy(gameObject);
            }
        }
    }

    #endregion
}
