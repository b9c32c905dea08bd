/*
 * Loads typed resources by appending a type suffix to a base path, and runs a startup preload
 * chain. LoadCacheConfig loads an XML list, and ParserCacheConfig splits its entries into mCacheAB
 * (type "set", asset bundles) and mCacheAssets (all others). PreLoadAB loads each bundle and
 * counts completions; once all have reported, CookShaders instantiates the ShaderCooker prefab and
 * hands it PreLoadAsset. PreLoadAsset loads and counts the remaining assets, then invokes the
 * callback stored from LoadCacheConfig. The counters and that callback are static, so a second run
 * overwrites the first one's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManagerEx : ResourceManager
{
    /// <summary>
    /// Routes the GameObjectUnit model hook to LoadModel only when Config.mbDynamicRes is set; the
    /// CharacterCombineCustom material hook is set in every case.
    /// </summary>
    public static void Init()
    {
        if (Config.mbDynamicRes)
        {
            GameObjectUnit.thridPardResourManager = GameObjectUnit.thridPardResourManager = LoadModel;
        }
        CharacterCombineCustom.LoadMat = LoadMat;    
    }

    /// <summary>
    /// Undoes Init by setting both hooks back to null.
    /// </summary>
    public static void Release() 
    {
        GameObjectUnit.thridPardResourManager = null;
        CharacterCombineCustom.LoadMat = null;
    }

    /// <summary>
    /// Completion signature for the preload chain; no result is passed back, so the caller learns
    /// only that the chain ended.
    /// </summary>
    public delegate void OnCallBack();

    /// <summary>
    /// 预读的配置
    /// </summary>
    public static Dictionary<string, PreLoadAssetInfo> mCacheAssets = new Dictionary<string, PreLoadAssetInfo>();
    public static Dictionary<string, PreLoadAssetInfo> mCacheAB = new Dictionary<string, PreLoadAssetInfo>();

	/// <summary>
	/// Set only once the config asset has arrived; it is invoked at the end of the chain by
	/// PreLoadAsset when nothing is listed, otherwise by OnFinishPreLoadAsset.
	/// </summary>
	private static OnCallBack loadCacheConfigCompleteCallback = null;
	// 读取预读配置
	public static void LoadCacheConfig(string strFileName, OnCallBack callback)
	{
		// When the guide UI exists, it shows the preload message and starts its slider before the
		// load is requested.
		GuideUI guide = Instance.Get<GuideUI>();
		if (guide != null)
		{
			guide.ShowInfo(Config.GetUdpateLangage("PreLoad"));
            guide.BStartUpdateSlider = true;
		}
		
		LoadRes(strFileName, delegate (object[] args)
		{
			// The callback is stored inside the load completion, so it is recorded only if the
			// load answers; an empty file name makes LoadRes return without calling back, and then
			// nothing is stored.
			loadCacheConfigCompleteCallback = callback;
			TextAsset cacheCfg = args[0] as TextAsset;
			// Parsing, and with it the whole preload chain, starts only when the loaded object is
			// a TextAsset; the asset is destroyed right after its text has been parsed.
			if (cacheCfg != null)
			{
				ParserCacheConfig(cacheCfg.text);
				DestroyUtils.AssetDestroyImmediately(args);
			}
		}, LoadedWeight.High, TYPERES.ETE_CONFIG_XML);
	}

    /// <summary>
    /// 缓存资源数据
    /// </summary>
    public struct PreLoadAssetInfo
    {
        /// <summary>
        /// Lowercased on parse; used both as the dictionary key and as the path handed to the
        /// loaders.
        /// </summary>
        public string assetName;
        /// <summary>
        /// Raw type string from the config: "set" marks an asset bundle, and any other value is
        /// mapped to a resource type by GetTypeSuffix(string).
        /// </summary>
        public string type;
        public bool cache;//是否常驻缓存
    }

    // 解析预读配置
    private static void ParserCacheConfig(string xmlString)
    {
		// Clearing first makes a reload of the config replace the previous lists instead of
		// merging with them.
		mCacheAssets.Clear();
        mCacheAB.Clear();

		// Drops any characters before the first '<' so the parser starts at the markup; text with
		// no '<' at all gives IndexOf -1, and Substring then throws.
		int startindex = xmlString.IndexOf('<');
		xmlString = xmlString.Substring(startindex);
		xmlString.Trim();

        XMLParser xmlParser = new XMLParser();
        XMLNode xmlnodeRoot = xmlParser.Parse(xmlString);

        // Every CacheAsset node under the root is scanned, and within each one every Asset child
        // becomes one PreLoadAssetInfo.
        XMLNodeList panelXmlNodelist = (XMLNodeList)xmlnodeRoot["CacheAsset"];
        if(panelXmlNodelist != null)
        {
            for (int i = 0; i < panelXmlNodelist.Count; ++i)
            {
                XMLNode panelXmlNode = panelXmlNodelist[i] as XMLNode;
                XMLNodeList assetDataArray = panelXmlNode.GetNodeList("Asset");
                if (assetDataArray != null)
                {
                    for (int j = 0; j < assetDataArray.Count; ++j)
                    {
                        XMLNode assetData = assetDataArray[j] as XMLNode;

                        PreLoadAssetInfo info = new PreLoadAssetInfo();
                        // The node's entries are walked as key/value pairs; only keys starting
                        // with '@' and carrying a non-null value are read, and unknown '@' keys
                        // are ignored.
                        IEnumerator enumerator = assetData.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            DictionaryEntry entry = (DictionaryEntry)enumerator.Current;

                            if (entry.Value == null)
                            {
                                continue;
                            }

                            string key = entry.Key as string;
                            if (key[0] != '@')
                            {
                                continue;
                            }

                            // Example: an @AssetName of "UI/Login" is stored as "ui/login".
                            if (key == "@AssetName")
                            {
                                info.assetName = (string)entry.Value;
                                info.assetName = info.assetName.ToLower();
                            }
                            else if (key == "@Type")
                            {
                                info.type = (string)entry.Value;
                            }
                            else if (key == "@Cache")
                            {
                                // Only the exact string "True" turns caching on; "true" or any
                                // other value leaves it off.
                                info.cache = (string)entry.Value == "True"? true : false;
                            }
                        }
                        
                        // Dictionary.Add throws on a second entry with the same lowercased name,
                        // which ends the parse before PreLoadAB runs.
                        if (info.type == "set")
                        {
                            mCacheAB.Add(info.assetName, info);
                        }
                        else
                        {
                            mCacheAssets.Add(info.assetName, info);
                        }
                    }
                }
            }
        }

        // Runs once, after every CacheAsset node is read, also when none lists an asset.
        PreLoadAB();
    }
    
    // 预读缓存AB
	static private int finishCacheABNum = 0;
	/// <summary>
	/// Starts one low-priority bundle load per mCacheAB entry, each resolved through
	/// BundleManager.GetAssetInfo to a bundle path and name; with dynamic resources off or no
	/// bundles listed, it goes straight on to the shader step.
	/// </summary>
	private static void PreLoadAB()
	{
        if (Config.mbDynamicRes && mCacheAB.Count > 0)
        {
            // Reset before any load starts, since each finished bundle adds one and completion is
            // judged against mCacheAB.Count.
            finishCacheABNum = 0;
            foreach (KeyValuePair<string, PreLoadAssetInfo> kvp in mCacheAB)
            {
                PreLoadAssetInfo info = kvp.Value;
                BundleManager.AssetInfo ai = BundleManager.GetAssetInfo(info.assetName);

                Instance.Get<BundleLoader>().LoadAsset(ai.mstrBundlePath, ai.mstrBundleName, delegate (object[] para)
                {
                    if (para != null)
                    {
                        LogSystem.Log("Finish Preload : " + ai.mstrBundlePath);
                        AssetBundle ab = para[0] as AssetBundle;
                        // The bundle is kept permanently only when the entry asks for caching and
                        // no bundle of that name is stored yet, since Add would throw on a
                        // duplicate key.
                        if (!BundleManager.mForeverAssetBundleCacheMaps.ContainsKey(ai.mstrBundleName) && info.cache)
                        {
                            BundleManager.mForeverAssetBundleCacheMaps.Add(ai.mstrBundleName, ab);
                        }
                    }

                    // Called whether or not the load returned data, so a failed bundle still
                    // counts toward completion and does not hold the chain back.
                    OnFinishPreLoadAB(kvp.Key);
                }, LoadedWeight.Low);
            }
        }
        else
        {
            // A null name takes OnFinishPreLoadAB's direct path to CookShaders.
            OnFinishPreLoadAB(null);
        }
    }
    
    /// <summary>
    /// 预加载ab包完成,之后预读Asset
    /// </summary>
    private static void OnFinishPreLoadAB(string abFileName)
    {
        // A null or empty name, or an empty bundle list, means there is nothing to wait for.
        if (string.IsNullOrEmpty(abFileName) || mCacheAB.Count == 0)
        {
            CookShaders();
        }
        else
        {
            if (mCacheAB.ContainsKey(abFileName))
            {
                finishCacheABNum++;
            }

            // Only names that are keys of mCacheAB are counted. Example with 3 bundles: the first
            // two calls raise the counter to 1 and 2, and the third reaches 3 >= 3, so CookShaders
            // runs.
            if (finishCacheABNum >= mCacheAB.Count)
            {
                CookShaders();
            }
        }
    }
    
    /// 烤shader
    private static void CookShaders()
    {
        // The prefab path is ResourceDefine.OtherPath followed by "ShaderCooker", and LoadRes
        // appends ".prefab".
        string shaderPath = UtilTools.StringBuilder(ResourceDefine.OtherPath, "ShaderCooker");
        LogSystem.LogFormat("ShaderCooker load Start\nShaderPath:{0}", shaderPath);

        LoadRes(
            shaderPath,
            (args) =>
            {
                LogSystem.Log("ShaderCooker load complete");
                GameObject prefab = args[0] as GameObject;
                // When the prefab does not arrive, nothing after this step runs and the stored
                // completion callback is not invoked.
                if (prefab != null)
                {
                    // The prefab is kept in the forever cache under its unsuffixed path before an
                    // instance is made.
                    CacheObjects.PushForeverCache(shaderPath, prefab);
                    GameObject gameObject = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                    CookShaders cookShader = gameObject.GetComponent<CookShaders>();

                    // The instance receives PreLoadAsset as its callback, so asset preloading
                    // starts only through this component.
                    cookShader.InitData(PreLoadAsset);
                }
            }
            , LoadedWeight.Low
            , TYPERES.ETE_PREFAB);
    }

    static private int finishCacheAssetNum = 0;
    /// <summary>
    /// Loads every mCacheAssets entry at low priority, using the resource type mapped from its
    /// config type. For example, type "prefab" maps to ETE_PREFAB, so "ui/login" is requested as
    /// "ui/login.prefab", while an unknown type yields the suffix ".none".
    /// </summary>
    private static void PreLoadAsset()
    {
        if (Config.mbDynamicRes && mCacheAssets.Count > 0)
        {
            // Reset before the loop for the same reason as finishCacheABNum: each finished asset
            // adds one.
            finishCacheAssetNum = 0;
            foreach (KeyValuePair<string, PreLoadAssetInfo> kvp in mCacheAssets)
            {
                string resName = kvp.Key;
                PreLoadAssetInfo info = kvp.Value;
                LogSystem.Log("PreLoadAsset:: Load Res:" + resName);

                LoadRes(
                resName
                , delegate (object[] args1)
                {
                    LogSystem.Log("PreLoadAsset:: Finish Load Res:" + resName);
                    Object prefab1 = args1[0] as Object;
                    // The object is kept permanently only if something was loaded and the entry
                    // asks for it; completion is reported either way.
                    if (prefab1 != null && info.cache)
                    {
                        CacheObjects.PushForeverCache(resName, prefab1);
                    }
                    OnFinishPreLoadAsset(resName);
                }
                , LoadedWeight.Low
                , GetTypeSuffix(info.type));
            }
        }
        else if (loadCacheConfigCompleteCallback != null)
        {
            // With nothing to preload, the completion callback runs directly, and the
            // LoadLoginScene message is not shown.
            loadCacheConfigCompleteCallback();
        }
    }
    
    /// <summary>
    /// Counts like OnFinishPreLoadAB does: names outside mCacheAssets are ignored, and the guide
    /// message and completion callback run once the counter reaches the entry count.
    /// </summary>
    private static void OnFinishPreLoadAsset(string assetName)
    {
        if (mCacheAssets.ContainsKey(assetName))
        {
            finishCacheAssetNum++;
        }

        if (finishCacheAssetNum >= mCacheAssets.Count)
        {
            GuideUI guide = Instance.Get<GuideUI>();
            if (guide != null)
            {
                guide.ShowInfo(Config.GetUdpateLangage("LoadLoginScene"));
            }

            if (loadCacheConfigCompleteCallback != null)
            {
                loadCacheConfigCompleteCallback();
            }
        }
    }

    /// <summary>
    /// 读取Animator
    /// </summary>
    public static void LoadAnim(string strModel, AssetCallBack callback, params object[] args)
	{
		// The path gets the ".controller" suffix. The callback runs in every answered case: with
		// null when the slot is empty or holds something other than a RuntimeAnimatorController,
		// followed by the caller's args.
		LoadRes(strModel, delegate (object[] data)
        {
            RuntimeAnimatorController runtimeController = null;
			if (data[0] != null)
			{
				runtimeController = data[0] as RuntimeAnimatorController;
			}
			else
			{
				LogSystem.LogError("Load Anim is Error , Anim is : " + strModel);
			}

            // 读取后回调
            if (callback != null)
			{
                callback(runtimeController, args);
			}
		}, LoadedWeight.Middle, TYPERES.ETE_ANIMCON);
	}

    /// <summary>
    /// 加载场景数据
    /// </summary>
    public static void LoadSceneData(string strScene, GameScene scene, AssetCallBack callback)
    {
        // Reads into the caller's scene. A read exception is logged and the callback still runs;
        // null bytes log an error and skip the callback; a missing asset calls back first and then
        // logs.
        LoadRes(strScene, delegate(object[] args)
        {
            TextAsset sceneText = args[0] as TextAsset;
            if (sceneText != null)
            {
                byte[] bytes = sceneText.bytes;
                if (bytes != null)
                {
                    try
                    {
                        scene.Read(bytes);
                    }
                    catch (System.Exception e)
                    {
                        LogSystem.LogError("场景文件读取失败,请检查场景文件是否损坏。文件:" + strScene + " " + e.ToString());
                    }

                    // The text asset is released once its bytes have been read, whether or not
                    // Read succeeded.
                    DestroyUtils.AssetDestroy(sceneText);

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    LogSystem.LogError("场景文件为空 : " + strScene);
                }
                bytes = null;
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
                LogSystem.LogError("场景文件丢失 : " + strScene);
            }
            sceneText = null;

       }, LoadedWeight.High, TYPERES.ETE_CONFIG_BYTES);
    }

    public static void LoadSceneData(string strScene, AssetCallBack callback)
    {
        LoadRes(strScene, delegate (object[] args)
        {
            TextAsset sceneText = args[0] as TextAsset;
            if (sceneText != null)
            {
                byte[] bytes = sceneText.bytes;
                if (bytes != null)
                {
                    // A fresh scene is built on each call. loadTerrainTextureComplate is set only
                    // when Read finishes without throwing, yet the scene is handed to the callback
                    // in both cases.
                    GameScene scene = new GameScene(false);
                    try
                    {
                        scene.Read(bytes);
                        scene.loadTerrainTextureComplate = true;
                    }
                    catch (System.Exception e)
                    {
                        LogSystem.LogError("场景文件读取失败,请检查场景文件是否损坏。文件:" + strScene + " " + e.ToString());
                    }
                    DestroyUtils.AssetDestroy(sceneText);
                    sceneText = null;
                    bytes = null;
                    if (callback != null)
                    {
                        callback(scene);
                    }
                }
                else
                {
                    LogSystem.LogError("场景文件为空 : " + strScene);
                }
            }
            else
            {
                // A missing asset yields a null callback argument, whereas null bytes yield no
                // callback at all.
                if (callback != null)
                {
                    callback(null);
                }
                LogSystem.LogError("场景文件丢失 : " + strScene);
            }

        }, LoadedWeight.High, TYPERES.ETE_CONFIG_BYTES);
    }

    /// <summary>
    /// 加载地域数据
    /// </summary>
    public static void LoadRegionData(string strRegion, AssetCallBack callback)
    {
        LoadRes(strRegion, delegate (object[] args)
        {
            TextAsset regionText = args[0] as TextAsset;
            if (regionText != null)
            {
                byte[] bytes = regionText.bytes;
                if (bytes != null)
                {
                    // Follows the same contract as LoadSceneData: a region whose read failed is
                    // still passed on, a missing asset gives null, and null bytes give no
                    // callback.
                    Region region = new Region();
                    try
                    {
                        region.Read(bytes);
                    }
                    catch (System.Exception e)
                    {
                        LogSystem.LogError("地域文件读取失败,请检查地域文件是否损坏。文件:" + strRegion + " " + e.ToString());
                    }
                    DestroyUtils.AssetDestroy(regionText);
                    regionText = null;
                    bytes = null;
                    if (callback != null)
                    {
                        callback(region);
                    }
                }
                else
                {
                    LogSystem.LogError("地域件为空 : " + strRegion);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(null);
                }
                LogSystem.LogError("地域文件丢失 : " + strRegion);
            }

        }, LoadedWeight.High, TYPERES.ETE_CONFIG_BYTES);
    }

    /// <summary>
    /// 加载地形数据
    /// </summary>
    public static void LoadTerrainData(string strTerrain, AssetCallBack callback)
    {
        LoadRes(strTerrain, delegate (object[] args)
        {
            TextAsset terrainata = args[0] as TextAsset;
            if (terrainata != null)
            {
                byte[] bytes = terrainata.bytes;
                if (bytes != null)
                {
                    LODTerrainData terrain = new LODTerrainData();
                    try
                    {
                        terrain.Read(bytes);
                    }
                    catch (System.Exception e)
                    {
                        // Only the exception message is logged here, not the full exception text
                        // as in the scene and region loaders.
                        LogSystem.LogError("地形文件读取失败,请检查地域文件是否损坏。文件:" + strTerrain + " " + e.Message);
                    }

                    // The terrain object is created from the data even after a read error, and the
                    // callback receives the created object rather than the data.
                    LODTerrain LODTerrain = LODTerrain.CreateTerrainGameObject(terrain);
                    DestroyUtils.AssetDestroy(terrainata);
                    terrain = null;
                    terrainata = null;
                    bytes = null;
                    if (callback != null)
                    {
                        callback(LODTerrain);
                    }
                }
                else
                {
                    LogSystem.LogError("地形文件为空 : " + strTerrain);             
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(null);
                }
                LogSystem.LogError("地形文件丢失 : " + strTerrain);
            }

        }, LoadedWeight.High, TYPERES.ETE_CONFIG_BYTES);

    }
    
    /// <summary>
    /// 读取地形贴图
    /// </summary>
    public static void LoadSplatTex(int index, float tilingOffsetX, float tilingOffsetY, float tilingOffsetZ, float tilingOffsetW, string splatsPath, AssetCallBack callback)
	{
		LoadRes(splatsPath, delegate(object[] args)
        {
            // A Splat is returned even on failure, with no texture but with its key and tiling
            // offset set from the arguments, and the caller's index is passed alongside.
            Splat splat = new Splat();
			if (args[0] != null)
			{
                splat.texture = args[0] as Texture2D;
			}
			else
			{
                LogSystem.LogError("Load SplatTex is Error , SplatTex is : " + splatsPath);
			}

            splat.key = splatsPath;
            splat.tilingOffset.x = tilingOffsetX;
            splat.tilingOffset.y = tilingOffsetY;
            splat.tilingOffset.z = tilingOffsetZ;
            splat.tilingOffset.w = tilingOffsetW;
            // 读取后回调
            if (callback != null)
			{
                callback(splat, index);
			}

		}, LoadedWeight.High, TYPERES.ETE_TEXTURE2D_TGA);
	}

    /// <summary>
    /// 读取光照贴图纹理接口
    /// </summary>
    public static void LoadLightMap(int index, string lightmapPath, AssetCallBack callback)
	{
        // The callback receives the index beside the texture, and the texture is null when nothing
        // was loaded.
        int indexT = index;
        LoadRes(lightmapPath, delegate(object[] args)
		{
			Texture2D texture = null;
			if (args[0] != null)
			{
				texture = args[0] as Texture2D;
			}
			else
			{
				LogSystem.LogError("Load LightMap is Error , LightMap is : " + lightmapPath);
			}
			
			// 读取后回调
			if (callback != null)
			{
				callback(texture, indexT);
			}
			
		}, LoadedWeight.High, TYPERES.ETE_TEXTURE2D_JPG);
	}

	/// <summary>
	/// 读取特效材质
	/// </summary>
	public static void LoadMat(string strFileName, AssetCallBack callback)
	{
		// Passes the caller's callback straight through with the ".mat" suffix; Init installs this
		// method as CharacterCombineCustom.LoadMat.
		LoadRes(strFileName, callback, LoadedWeight.High, TYPERES.ETE_MAT);
	}
   
    /// <summary>
    /// 读取时装数据
    /// </summary>
    public static void LoadFashionData(string setName, AssetCallBack callback)
    {
        // Example: set name "a" becomes FashionInfoPath followed by "a", and LoadRes then appends
        // ".asset" for ETE_ACTION.
        string path = UtilTools.StringBuilder(ResourceDefine.FashionInfoPath, setName);
        LoadRes(path, delegate (object[] args)
         {
             SkinMeshInfoSet animEvent = null;
             if (args[0] != null)
             {
                 // With the as-cast, a loaded object of another type becomes null without any
                 // error being logged.
                 animEvent = args[0] as SkinMeshInfoSet;
             }
             else
             {
                 LogSystem.LogError("Load FashionData is Error , FashionData is : " + path);
             }

             // 读取后回调
             if (callback != null)
             {
                 callback(animEvent);
             }
         }, LoadedWeight.High, TYPERES.ETE_ACTION);
    }

    /// <summary>
    /// 读取编辑器公共模板数据
    /// </summary>
    public static void LoadTemplateData(string strPath, AssetCallBack callback)
    {
        LoadRes(strPath, delegate (object[] args)
        {
            TemplateData animEvent = null;
            if (args[0] != null)
            {
                // A direct cast, unlike the as-casts elsewhere, so a loaded object that is not
                // TemplateData throws InvalidCastException instead of yielding null.
                animEvent = (TemplateData)args[0];
            }
            else
            {
                LogSystem.LogError("Load TemplateData is Error , TemplateData is : " + strPath);
            }

            // 读取后回调
            if (callback != null)
            {
                callback(animEvent, strPath);
            }
        }, LoadedWeight.High, TYPERES.ETE_ACTION);
    }
    /// <summary>
    /// 读取资源
    /// </summary>
    public static void LoadRes(string strFileName, AssetCallBack callback, LoadedWeight weight,TYPERES assetType)
    {
        // A null or empty name returns silently, so the caller's callback is never invoked.
        if (string.IsNullOrEmpty(strFileName))
        {
            return;
        }

        // Example: "scene/a" with ETE_CONFIG_BYTES becomes "scene/a.bytes" before it is passed to
        // LoadAsset.
        strFileName = UtilTools.StringBuilder(strFileName, GetTypeSuffix(assetType));
        LoadAsset(strFileName, callback, weight);
    }

    public static void ClearLoadRes()
    {
        // Empties the stored load callbacks and clears LocalResourceLoader's loading list.
        mLoadedCallBack.Clear();
        LocalResourceLoader.RemoveLoadingResourceList();
    }

    public static void LoadModel(string strModel, LoadedWeight weight, bool bCacheObject, string poolName, ModelCallBackArgs callback, params object[] args)
    {
        // Uses the same empty-name guard as LoadRes. The model path always gets ".prefab" and goes
        // to LoadMod with the weight, cache flag and pool name unchanged.
        if (string.IsNullOrEmpty(strModel))
        {
            return;
        }

        strModel = UtilTools.StringBuilder(strModel, GetTypeSuffix(TYPERES.ETE_PREFAB));
        LoadMod(strModel, weight, bCacheObject, poolName, callback, args);
    }

    public static TYPERES GetTypeSuffix(string strType)
    {
        // Maps config type names to resource types, with case-sensitive matching; a null or
        // unknown name falls through to ETE_UNDEFINE.
        TYPERES eTye = TYPERES.ETE_UNDEFINE;

        switch (strType)
        {
            case "prefab":
                {
                    eTye = TYPERES.ETE_PREFAB;
                }
                break;
            case "txt":
                {
                    eTye = TYPERES.ETE_CONFIG_TXT;
                }
                break;
            case "xml":
                {
                    eTye = TYPERES.ETE_CONFIG_XML;
                }
                break;
            case "ini":
                {
                    eTye = TYPERES.ETE_CONFIG_INI;
                }
                break;
            case "bytes":
                {
                    eTye = TYPERES.ETE_CONFIG_BYTES;
                }
                break;
            case "unity":
                {
                    eTye = TYPERES.ETE_SCENE;
                }
                break;
            case "asset":
                {
                    eTye = TYPERES.ETE_ACTION;
                }
                break;
            case "png":
                {
                    eTye = TYPERES.ETE_TEXTURE2D_PNG;
                }
                break;
            case "tga":
                {
                    eTye = TYPERES.ETE_TEXTURE2D_TGA;
                }
                break;
            case "jpg":
                {
                    eTye = TYPERES.ETE_TEXTURE2D_JPG;
                }
                break;
            case "bmp":
                {
                    eTye = TYPERES.ETE_TEXTURE2D_BMP;
                }
                break;
            case "ogg":
                {
                    eTye = TYPERES.ETE_MUSIC_OGG;
                }
                break;
            case "wav":
                {
                    eTye = TYPERES.ETE_MUSIC_WAV;
                }
                break;
            case "anim":
                {
                    eTye = TYPERES.ETE_ANIM;
                }
                break;
            case "controller":
                {
                    eTye = TYPERES.ETE_ANIMCON;
                }
                break;
            case "mat":
                {
                    eTye = TYPERES.ETE_MAT;
                }
                break;
            case "mp3":
                {
                    eTye = TYPERES.ETE_MUSIC_MP3;
                }
                break;
            case "flare":
                {
                    eTye = TYPERES.ETE_FLARE;
                }
                break;
            case "mesh":
                {
                    eTye = TYPERES.ETE_MESH;
                }
                break;
            case "lua":
                {
                    eTye = TYPERES.ETE_LUA;
                }
                break;
        }
        return eTye;
    }

    public static string GetTypeSuffix(TYPERES eType)
    {
        // Inverse of the string overload for its 20 types: each type maps to a dot plus that
        // type's name, such as ETE_ANIMCON to ".controller"; any other value, ETE_UNDEFINE
        // included, gives ".none".
        string strSuffix = ".none";

        switch (eType)
        {
            case TYPERES.ETE_PREFAB:
                {
                    strSuffix = ".prefab";
                }
                break;
            case TYPERES.ETE_CONFIG_TXT:
                {
                    strSuffix = ".txt";
                }
                break;
            case TYPERES.ETE_CONFIG_XML:
                {
                    strSuffix = ".xml";
                }
                break;
            case TYPERES.ETE_CONFIG_INI:
                {
                    strSuffix = ".ini";
                }
                break;
            case TYPERES.ETE_CONFIG_BYTES:
                {
                    strSuffix = ".bytes";
                }
                break;
            case TYPERES.ETE_SCENE:
                {
                    strSuffix = ".unity";
                }
                break;
            case TYPERES.ETE_ACTION:
                {
                    strSuffix = ".asset";
                }
                break;
            case TYPERES.ETE_TEXTURE2D_PNG:
                {
                    strSuffix = ".png";
                }
                break;
            case TYPERES.ETE_TEXTURE2D_TGA:
                {
                    strSuffix = ".tga";
                }
                break;
            case TYPERES.ETE_TEXTURE2D_JPG:
                {
                    strSuffix = ".jpg";
                }
                break;
            case TYPERES.ETE_TEXTURE2D_BMP:
                {
                    strSuffix = ".bmp";
                }
                break;
            case TYPERES.ETE_MUSIC_OGG:
                {
                    strSuffix = ".ogg";
                }
                break;
            case TYPERES.ETE_MUSIC_WAV:
                {
                    strSuffix = ".wav";
                }
                break;
            case TYPERES.ETE_ANIM:
                {
                    strSuffix = ".anim";
                }
                break;
            case TYPERES.ETE_ANIMCON:
                {
                    strSuffix = ".controller";
                }
                break;
            case TYPERES.ETE_MAT:
                {
                    strSuffix = ".mat";
                }
                break;
            case TYPERES.ETE_MUSIC_MP3:
                {
                    strSuffix = ".mp3";
                }
                break;
            case TYPERES.ETE_FLARE:
                {
                    strSuffix = ".flare";
                }
                break;
            case TYPERES.ETE_MESH:
                {
                    strSuffix = ".mesh";
                }
                break;
            case TYPERES.ETE_LUA:
                {
                    strSuffix = ".lua";
                }
                break;
        }
        return strSuffix;
    }

}
