/*
 * Loads a GameScene by numeric ID through IMGUI controls and keeps a target transform moving
 * through it. Start sets the GameScene flags and the Config paths. In Resource mode it marks
 * itself ready at once. In Bundle mode it first chains three asynchronous loads (resource version
 * list, asset load info, cache config) and only then sets finishInit. OnGUI draws nothing until
 * finishInit is true, then offers buttons to load, destroy, show all slices and cycle render
 * quality. Update pushes targetPositon into the target each frame and feeds that position to the
 * loaded scene's UpdateView.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using Galletro.Bundle;
using Galletro.GameObjectRegister;
using System;

/// <summary>
/// 载入场景
/// </summary>
public class LoadScene : MonoBehaviour
{
    /// <summary>
    /// 场景加载类型
    /// </summary>
    public enum LoadType
    {
        Resource, //本地资源路径
        Bundle, //Bundle包路径
    }

    /// <summary>
    /// 加载的场景ID
    /// </summary>
    public int sceneID;

    /// <summary>
    /// 加载类型
    /// </summary>
    public LoadType loadType;

    /// <summary>
    /// 目标对象
    /// </summary>
    public Transform target;

    /// <summary>
    /// 派式解析文件
    /// </summary>
    public bool isZip=true;

    /// <summary>
    /// 目标角色的坐标
    /// </summary>
    public Vector3 targetPositon = Vector3.zero;

    /// <summary>
    /// Version numbers handed to Config to build the cached and streamed paths of the RVL and ALL
    /// files in Bundle mode.
    /// </summary>
    public int RVLVersion = 1;
    public int ALLVersion = 1;
    private GameScene scene;
    /// <summary>
    /// Gates OnGUI: nothing is drawn while this is false, which in Bundle mode lasts until the
    /// whole LoadABData chain has called back.
    /// </summary>
    private bool finishInit = false;
    /// <summary>
    /// Text shown in the scene ID field; OnGUI parses it into sceneID every GUI pass.
    /// </summary>
    private string _sceneID = "3011";

    void Start()
    {
        GameScene.isEditor = false;
        GameScene.isPlaying = true;
        if (target == null)
        {
            target = this.transform;
        }
        // Resource mode needs no preloaded data, so the GUI is enabled immediately. Bundle mode
        // runs InitConfig before LoadABData, so Config's root paths and mode are set before those
        // coroutines start.
        if (loadType == LoadType.Resource)
        {
            finishInit = true;
            InitConfig();
            gameObject.AddComponent<LocalResourceLoader>();
        }
        else
        {
            InitConfig();
            LoadABData();
            gameObject.AddComponent<BundleLoader>();
        }
    }

    /// <summary>
    /// Quality level sent to the scene; starting from 1, each press yields 2, 3, 1, 2… so values
    /// stay within 1–3.
    /// </summary>
    int quality = 1;
    void OnGUI()
    {
        if (!finishInit)
        {
            return;
        }
        _sceneID = GUI.TextField(new Rect(50 + Screen.width / 8, 30, Screen.width / 8, (Screen.height / 8)), _sceneID);
        // An empty or non-numeric entry returns before any button is drawn, so all buttons
        // disappear while the field holds invalid text.
        if (string.IsNullOrEmpty(_sceneID)) return;
        int parsedSceneID;
        if (!int.TryParse(_sceneID, out parsedSceneID)) return;
        sceneID = parsedSceneID;
        Config.sceneABPath = UtilTools.StringBuilder("scenes/" , sceneID);
        if (GUI.Button(new Rect(30, 30, Screen.width / 8, Screen.height / 8), "加载场景"))
        {
            // With sceneID 3011, isZip true gives "Scenes/3011/Scene" and false gives
            // "Scenes/3011/Scene_Unzip".
            string resName = string.Concat("Scenes/", sceneID, "/" , (isZip ? "Scene" : "Scene_Unzip"));
            ResourceManagerEx.LoadSceneData(resName,
                    (args) =>
                    {
                        // The loader's first callback argument is taken as the scene; anything
                        // that is not a GameScene leaves scene null, and Update then skips it.
                        scene = args[0] as GameScene;
                    });
        }
        if (GUI.Button(new Rect(30, 50 + Screen.height / 8, Screen.width / 8, Screen.height / 8), "销毁场景"))
        {
            if (scene != null)
            {
                scene.Destroy();
            }
            CacheObjects.ClearAllCache();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            Statistic.Clear();
        }
        if (GUI.Button(new Rect(50 + Screen.width / 8, 50 + Screen.height / 8,
                            Screen.width / 8, Screen.height / 8), "显示所有切片")) {
            // Applies to the current main scene: culling is turned off and every slice is flagged
            // to be shown.
            GameScene.mainScene.terrainConfig.enableCulling = false;
            GameScene.mainScene.terrainConfig.isShowAll = true;
        }

        if (GUI.Button(new Rect(30, 70 + Screen.height / 4, Screen.width / 8, Screen.height / 8), "渲染品质"))
        {
            quality++;
            // Wraps 4 back to 1: from 3 a press gives 4, which becomes 1.
            if (quality >= 4)
            {
                quality = 1;
            }
            if (GameScene.mainScene != null)
            {
                GameScene.mainScene.UpdateImageEffectQuality(new object[] { (GameQuality)quality });
            }
        }
    }

    void Update()
    {
        GameScene.isEditor = false;
        GameScene.isPlaying = true;
        // Runs only once a scene has been loaded; the target is moved first so UpdateView receives
        // the new position in the same frame.
        if (target != null && scene != null)
        {
            //模拟外部玩家角色的位置变动，更新星场景中的坐标
            target.transform.position = targetPositon;
            //玩家当前角色的移动位置
            scene.UpdateView(target.position);
        }
    }
    #region Data Init Load

    /// <summary>
    /// 读取AssetBundle经常用到的数据
    /// </summary>
    private void LoadABData()
    {
        // Hands model loading for GameObjectUnit to ResourceManagerEx, then hides the GUI until
        // the chain below finishes: RVL file, then ALL file, then the cache config, each started
        // only from the previous step's callback.
        GameObjectUnit.thridPardResourManager = ResourceManagerEx.LoadModel;
        finishInit = false;

        string strCacheBundle = ResourceDefine.XMLPath + "CacheAsset";
        LoadResourceVersionInfo(() =>
        {
            LoadAssetLoadInfoConfig(() =>
            {
                ResourceManagerEx.LoadCacheConfig(strCacheBundle, () =>
                {
                    finishInit = true;
                });
            });
        });
    }

    /// <summary>
    /// 加载资源获取信息
    /// </summary>
    private void LoadResourceVersionInfo(Action callback)
    {
        StartCoroutine(LoadResourceVersion(callback));
    }

    IEnumerator LoadResourceVersion(Action callback)
    {
        // Prefers a copy at the cached path when it exists on disk, converted to a URL for WWW;
        // otherwise reads the streamed copy.
        string strFileName = Config.GetCachedRVLPath(RVLVersion);
        if (!File.Exists(strFileName))
            strFileName = Config.GetStreamedRVLUrl(RVLVersion);
        else
            strFileName = FileUtils.DirectorToUrl(strFileName);
        WWW www = new WWW(strFileName);
        yield return www;

        //若文件加载成功
        if (string.IsNullOrEmpty(www.error))
        {
            BundleManager.LoadResourceVersion(www.text);
            www.Dispose();
        }
        else
        {
            LogSystem.LogError("Load RVL Filed!", strFileName, www.error);
        }
        // The callback runs on success and failure alike, so the LoadABData chain carries on after
        // a logged load error.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// 加载ALL文件
    /// </summary>
    private void LoadAssetLoadInfoConfig(Action callback)
    {
        StartCoroutine(LoadAssetLoadInfo(callback));
    }

    IEnumerator LoadAssetLoadInfo(Action callback)
    {
        // Same cached-then-streamed lookup as the RVL load, keyed by ALLVersion.
        string strFileName = Config.GetCachedALLPath(ALLVersion);
        if (!File.Exists(strFileName))
            strFileName = Config.GetStreamedALLPath(ALLVersion);
        else
            strFileName = FileUtils.DirectorToUrl(strFileName);
        WWW www = new WWW(strFileName);
        yield return www;

        //若文件加载成功
        if (string.IsNullOrEmpty(www.error))
        {
            BundleManager.ParserAssetLoadInfoConfig(www.text);
            www.Dispose();
        }
        else
        {
            LogSystem.LogError("Load ALL Filed!", strFileName, www.error);
        }
        if (callback != null)
        {
            callback();
        }
    }
    #endregion

    /// <summary>
    /// 初始化加载模式
    /// </summary>
    void InitConfig()
    {
        // Dynamic resources are on only in Bundle mode; the roots come from Unity's persistent and
        // streaming asset folders, with the bundle folder combined under the streaming root.
        Config.mbDynamicRes = loadType == LoadType.Bundle;

        Config.mstrLocalRootPath = Application.persistentDataPath;
        Config.mstrStreamedRootPath = Application.streamingAssetsPath;
        Config.mstrStreamedABRootPath = Path.Combine(Config.mstrStreamedRootPath, Config.assetbundleDirName);
    }
}
