/*
 * Runs the startup update pipeline as components added in turn to this GameObject: VersionUpdater,
 * AppUpdater, ConfigUpdater, GameUpdater, then a new GameEntry. Each stage's callback destroys the
 * finished component, shows the next status text on GuideUI when one exists, and starts the next
 * stage, so stages never overlap. A failed version or asset-bundle stage stops the chain. When
 * GameEntry finishes Init, OnGameRun runs it, cleans up the WebStreamLoader added in Awake and
 * destroys this GameObject.
 */
using System.Collections;
using System;
using Galletro.Bundle;
using Galletro.CustomerLogger;
using Galletro.Protocol;
using Galletro.XLua;
using Galletro.GameObjectRegister;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
public class Updater : MonoBehaviour
{
    public delegate void OnStartCheckUpdaterCallBack();
    public VersionUpdater versionUpdater;
    public AppUpdater appUpdater;
    public GameUpdater gameUpdater;
    private ConfigUpdater configUpdater;
    void Awake()
    {
        // Added in Awake so the loader exists before Start begins the update stages; OnGameRun
        // removes it again.
        gameObject.AddComponent<WebStreamLoader>();
    }
    IEnumerator Start()
    {
        // Destroys the launch object if present and frees its assets before the update begins.
        GameObject obj = GameObject.Find(Config.LaunchName);
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
        LogSystem.Log(">>>>>>>>> Res Update Start >>>>>>>>");
        versionUpdater = gameObject.AddComponent<VersionUpdater>();
        if (versionUpdater != null)
        {
            Debug.Log("Start Config Update");
			//更新
            yield return StartCoroutine(versionUpdater.LoadVersionData(OnVersionUpdateCallback));
        }
    }
    private void OnVersionUpdateCallback(bool succ)
    {
        var guideUi = Instance.Get<GuideUI>();
        // On version failure a single-button dialog is shown, and its button quits the app;
        // nothing further in the chain runs.
        if (!succ)
        {
            if (guideUi != null)
                guideUi.ShowMsgBox(1, Config.GetUdpateLangage("VerionJsonError"), Config.GetUdpateLangage("ExitBtn"), null, () =>
                {
                    Application.Quit();
                });
            return;
        }
        Debug.Log("Version Update Success ! Then App Update");
        Destroy(versionUpdater);
        versionUpdater = null;
        if (guideUi != null)
            guideUi.ShowInfo(Config.GetUdpateLangage("CheckAppUpdater"));
        appUpdater = gameObject.AddComponent<AppUpdater>();
        if (appUpdater != null)
            appUpdater.CheckAppVersion(OnAppUpdateCallback);
    }
    private void OnAppUpdateCallback()
    {
        Debug.Log("App Update Success ! Then Start Config Update");
        Destroy(appUpdater);
        appUpdater = null;
        var guideUi = Instance.Get<GuideUI>();
        if (guideUi != null)
            guideUi.ShowInfo(Config.GetUdpateLangage("CheckConfigUpdater"));
        configUpdater = gameObject.AddComponent<ConfigUpdater>();
        if(configUpdater != null)
            StartCoroutine(configUpdater.LoadConfigFiles(OnConfigUpdateCallback));
    }

    private void OnConfigUpdateCallback()
    {
        Debug.Log("Config Update Success ! Then Start AB Update");
        Destroy(configUpdater);
        configUpdater = null;
        var guideUi = Instance.Get<GuideUI>();
        if (guideUi != null)
            guideUi.ShowInfo(Config.GetUdpateLangage("CheckABUpdate"));
        // The asset bundle update is skipped when assets load from Resources or the update method
        // is not Launch; in that case the success callback is called directly.
        if (Config.assetLoadFrom == AssetLoadFrom.Resource || Config.resourceUpdateMethod != global::ResourceUpdateMethod.Launch)
        {
            OnABUpdateCallback(true);
            return;
        }
        gameUpdater = gameObject.GetOrAddComponent<GameUpdater>();
        StartCoroutine(gameUpdater.StartUpdate(OnABUpdateCallback));
    }
    //继续update
    void OnABUpdateCallback(bool succ)
    {
        // An AB failure is only logged, and GameEntry is never created.
        if (!succ)
        {
            Debug.LogError("AB Update Error");
            return;
        }
        Debug.Log("AB Update Success !");
        Destroy(gameUpdater);
        gameUpdater = null;
        LogSystem.Log(">>>>>>>>> Res Update Complate >>>>>>>>");
        GameObject go = new GameObject("GameEntry");
        GameEntry instance = go.AddComponent<GameEntry>();
       instance.Init(OnGameRun);
    }
    void OnGameRun()
    {
        LogSystem.Log(">>>>>>>>> OnGameRun >>>>>>>>");
        // Finds the object by the name given to it in OnABUpdateCallback.
        GameObject target = GameObject.Find("GameEntry");
        GameEntry instance = target.GetComponent<GameEntry>();
        if(instance!=null)
            instance.Run();
        else
            LogSystem.LogWarning("OnGameRun error");
		Instance.Clean<WebStreamLoader>();
        // Destroying this GameObject removes the Updater along with any stage components still on
        // it.
        DestroyImmediate(gameObject);
    }
}
