/*
 * Resolves asset names to Unity asset bundles using two XML tables, loads each asset after all of
 * its dependency bundles, and reference-counts the bundles so they can be unloaded later.
 * LoadResourceVersion must run before ParserAssetLoadInfoConfig, which fills the name-to-AssetInfo
 * map that every later lookup uses. LoadAsset registers one in-flight LoadMainAssetInfo per asset
 * name, counts its dependencies, and starts bundle loads through BundleLoader. Whichever of the
 * main bundle or the last dependency arrives last triggers the object load and the waiting
 * callbacks. Released bundles are queued and unloaded in batches by MineUpdate, which has to be
 * called every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Text;
using System.Security.Cryptography;

public class BundleManager
{
    //强制同步加载
    public static bool loadSync = false;

    #region Var
    //<filename,AssetInfo>
    private static Dictionary<string, LoadMainAssetInfo> mainAssetInfoMap = new Dictionary<string, LoadMainAssetInfo>();

    private static Transform debuggerRoot = null;

    /// <summary>
    /// Pool of LoadMainAssetInfo objects reused between loads; PullAssetInfoCache takes from it and
    /// PushAssetInfoCache returns to it.
    /// </summary>
    private static Queue<LoadMainAssetInfo> assetInfoCacheQue = new Queue<LoadMainAssetInfo>();

    /// <summary>
    /// Returns a pooled entry when one is available, otherwise a fresh one. A fresh entry has no
    /// callback list, so LoadAsset always assigns a new list before the entry is used.
    /// </summary>
    private static LoadMainAssetInfo PullAssetInfoCache()
    {
        if (assetInfoCacheQue.Count == 0)
        {
            return new LoadMainAssetInfo();
        }
        return assetInfoCacheQue.Dequeue();
    }

    /// <summary>
    /// Clears the entry, then keeps it only while the pool holds at most 10. The check happens
    /// before enqueueing, so the pool can grow to 11 entries; any further entries are left for the
    /// garbage collector.
    /// </summary>
    private static void PushAssetInfoCache(LoadMainAssetInfo info)
    {
        if (info == null) return;
        info.Clear();
        if (assetInfoCacheQue.Count <= 10)
        {
            assetInfoCacheQue.Enqueue(info);
        }
        else
        {
            info = null;
        }
    }

    //asset name
    //AssetBundle内部资源名
    private static Dictionary<string, AssetInfo> mAssetMaps = new Dictionary<string, AssetInfo>();

    //缓存对象与资源的映射
    private static Dictionary<UnityEngine.Object, AssetInfo> mCacheToAssetMaps = new Dictionary<UnityEngine.Object, AssetInfo>();

    //bundle缓存，AssetBundle名：AssetBundle对象
    public static Dictionary<string, AssetBundleCacheInfo> mAssetBundleCacheMaps = new Dictionary<string, AssetBundleCacheInfo>();

    /// <summary>
    /// Bundles listed here are outside reference counting and deferred unload: AddAssetBundleCache
    /// and DelectAssetBundleCache return early for them, and loads use them directly when the
    /// stored bundle is non-null.
    /// </summary>
    public static Dictionary<string, AssetBundle> mForeverAssetBundleCacheMaps = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Bundle name mapped to the flag passed to AssetBundle.Unload. Filled when a bundle's use
    /// count reaches zero and drained every 60 frames by MineUpdate.
    /// </summary>
    private static Dictionary<string, bool> mWillUnLoadABs = new Dictionary<string, bool>();

    /// <summary>
    /// Must be set by LoadResourceVersion before the asset config is parsed; its id2assets table
    /// supplies each asset's bundle data.
    /// </summary>
    public static ResourceVersionListInfo mResourceVersionList = null;
    #endregion

    /// <summary>
    /// Only drops references held in these maps and unloads no bundle. In-flight loads and the pool
    /// are not touched.
    /// </summary>
    public static void Init()
    {
        mWillUnLoadABs.Clear();
        mAssetMaps.Clear();
        mCacheToAssetMaps.Clear();
        mAssetBundleCacheMaps.Clear();
        mForeverAssetBundleCacheMaps.Clear();
    }

    public static void MineUpdate()
    {
        // Runs only on frames whose count is a multiple of 60 (60, 120, …). A bundle released and
        // requested again inside that window is taken off the queue by AddAssetBundleCache and
        // survives.
        if ((Time.frameCount % 60) == 0 && mWillUnLoadABs.Count > 0)
        {
            foreach (var pair in mWillUnLoadABs)
            {
                AssetBundleCacheInfo cacheInfo = null;
                // Unload(true) also destroys objects already loaded from the bundle; Unload(false)
                // keeps them. The cache entry is removed even when its bundle reference is already
                // null.
                if (mAssetBundleCacheMaps.TryGetValue(pair.Key, out cacheInfo))
                {
                    if (cacheInfo.ab != null)
                    {
                        //Unload真正销毁资产
                        cacheInfo.ab.Unload(pair.Value);
                        cacheInfo.Release();
                    }
                    mAssetBundleCacheMaps.Remove(pair.Key);
                }
            }

            // Only the cache map is changed inside the loop, so the queue can be cleared safely
            // after iteration.
            mWillUnLoadABs.Clear();
        }
    }

    //检验资源配置的根节点是否为Assets
    public static bool IsValidAssetLoadConfig(string xml)
    {
        if (string.IsNullOrEmpty(xml))
        {
            return false;
        }

        try
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xml);
            // FirstChild must be an element. A document that starts with an XML declaration or a
            // comment fails the cast and is reported as invalid by the catch below.
            XmlElement e = (XmlElement)xd.FirstChild;
            return e.Name == "Assets";
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool LoadResourceVersion(string xmlString)
    {
        mResourceVersionList = ResourceVersionListInfo.LoadFromXmlText(xmlString);
        return mResourceVersionList != null;
    }

    /// <summary>
    /// Rebuilds the asset map from scratch, so if no version list is loaded the map is left empty.
    /// Malformed XML, a duplicate Name or Id, or an unknown dependency Id throws out of this
    /// method, because nothing here catches it.
    /// </summary>
    public static bool ParserAssetLoadInfoConfig(string xmlString)
    {
        mAssetMaps.Clear();

        if (mResourceVersionList == null)
        {
            LogSystem.LogError("Load RVL First Please!");
            return false;
        }
        
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(xmlString);

        XmlNode n1 = xd.FirstChild;

        Dictionary<string, AssetInfo> idmap = new Dictionary<string, AssetInfo>();
        // Each child of the root is cast to XmlElement, so the root may contain only element
        // children.
        foreach (XmlElement xe in n1.ChildNodes)
        {
            AssetInfo ai = new AssetInfo();

            string guid = xe.GetAttribute("Id");

            string assetName = xe.GetAttribute("Name");

            // Common and Combine are flags set by the attribute being present; their values are
            // never read.
            ai.mbCommon = xe.HasAttribute("Common");
            ai.mbCombine = xe.HasAttribute("Combine");

            ai.mstrAssetName = assetName;
            ai.mstrDependFiles = xe.HasAttribute("Depends") ? xe.GetAttribute("Depends").Split('|') : null;

            //ResPathScriptObject最终指向的文件是在assets开始的路径，而打出来的包并不包含assets
            if (!ai.mstrAssetName.StartsWith("res/"))
            {
                // Names that start with "res/" are prefixed with "assets/", and all other names
                // get the configured data prefix. Both are lowercased, so "res/UI/A.prefab"
                // becomes "assets/res/ui/a.prefab".
                ai.mstrAssetPath = UtilTools.StringBuilder(AssetDefine.AssetDataLoadPrefix, ai.mstrAssetName).ToLower();
            }
            else
            {
                ai.mstrAssetPath = UtilTools.StringBuilder("assets/", ai.mstrAssetName).ToLower();
            }

            // The Bundle attribute must be an integer id. A missing attribute yields an empty
            // string, which Convert.ToInt32 rejects.
            int bundle = Convert.ToInt32(xe.GetAttribute("Bundle"));

            ai.bundleInfo = mResourceVersionList.id2assets[bundle];

            idmap.Add(guid, ai);
            mAssetMaps.Add(assetName, ai);
        }

        // Second pass: Depends held '|'-separated Ids, which are replaced here by asset names so
        // GenerateDependAssets can resolve them through mAssetMaps. For example, "3|7" becomes the
        // Names of the entries with Id 3 and Id 7.
        foreach (var item in mAssetMaps)
        {
            if (item.Value.mstrDependFiles == null)
            {
                continue;
            }
            List<string> deps = new List<string>();
            foreach (string id in item.Value.mstrDependFiles)
            {
                deps.Add(idmap[id].mstrAssetName);
            }

            item.Value.mstrDependFiles = deps.ToArray();
        }

        return true;
    }

    /// <summary>
    /// Looks up configured entries only, without the scene-directory fallback of GetAssetInfo;
    /// returns null when the name is unknown.
    /// </summary>
    public static AssetInfo FindAssetInfo(string name)
    {
        AssetInfo ai;
        mAssetMaps.TryGetValue(name, out ai);

        return ai;
    }

    public static bool IsContainAsset(string strFileName)
    {
        if (mAssetMaps.ContainsKey(strFileName))
        {
            return true;
        }

        return false;
    }

    //资源不在配置表里的情况的处理,按势头特殊处理
    public static bool IsContainDirAsset(string strFileName)
    {
        if (IsContainAsset(strFileName))
        {
            //配置里存在的资源不处理
            return false;
        }

        if (string.IsNullOrEmpty(Config.sceneABPath))
        {
            return false;
        }
        if (!Config.mbDynamicRes)
        {
            return false;
        }

        return strFileName.Contains(Config.sceneABPath);
    }

    public static AssetInfo GetAssetInfo(string strFileName)
    {
        //可加载资源
        if (IsContainAsset(strFileName))
        {
            return mAssetMaps[strFileName];
        }

        if (IsContainDirAsset(strFileName))
        {
            AssetInfo assetInfo = null;
            // The config must hold an entry named exactly Config.sceneABPath. Every matching name
            // gets a new clone that shares that entry's bundle, so all such names load from the
            // same bundle.
            if (mAssetMaps.TryGetValue(Config.sceneABPath, out assetInfo))
            {
                AssetInfo assetInfoClone = assetInfo.Clone();
                assetInfoClone.mstrAssetName = strFileName;
                assetInfoClone.mstrAssetPath = UtilTools.StringBuilder(AssetDefine.AssetDataLoadPrefix, assetInfoClone.mstrAssetName);
                return assetInfoClone;
            }
        }

        return null;
    }

    static string GetMd5(byte[] bytes)
    {
        MD5 md5 = MD5.Create();
        byte[] MD5Bytes = md5.ComputeHash(bytes);

        string MD5Str = string.Empty;

        for (int i = 0; i < MD5Bytes.Length; i++)
        {
            MD5Str += MD5Bytes[i].ToString("X");
        }
        return MD5Str;
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="strFileName"></param>
    /// <param name="lCallback"></param>
    /// <returns></returns>
    public static bool LoadAsset(string strFileName, OnLoadCallBack lCallback, LoadedWeight weight)
    {
        // Flow: resolve the AssetInfo, reuse an in-flight request or register a new one, request
        // the dependency bundles, then take the main bundle from a cache or from BundleLoader. A
        // return of true means the request was accepted, not that the asset has loaded.
        try
        {
            AssetInfo aInfo = GetAssetInfo(strFileName);

            //资源不存在
            if (aInfo == null)
            {
                // An unknown asset is reported at once by invoking the callback with null.
                if (lCallback != null)
                {
                    lCallback.Invoke(null);
                }
                return false;
            }

            string bundlePath = string.Empty;
            //根据是否有md5值,装载资源
            if (Config.mbMd5)
            {
                bundlePath = aInfo.mstrMd5Bundle;
            }
            else
            {
                bundlePath = aInfo.mstrBundlePath;
            }

            //正在加载中的资源会进入此分支
            LoadMainAssetInfo loadInfo = null;
            // A second request for an asset that is still loading only adds its callback, which
            // runs when the first load finishes. The weight of the second request is not used.
            if (mainAssetInfoMap.TryGetValue(aInfo.mstrAssetName, out loadInfo))
            {
                loadInfo.lCallbacks.Add(lCallback);
                return true;
            }

            // The entry is registered before dependencies are requested, because
            // LoadDependAssetBundle finds it by name to count totalDependAssetNum.
            loadInfo = PullAssetInfoCache();
            loadInfo.mainABInfo = aInfo;
            loadInfo.totalDependAssetNum = 0;
            loadInfo.lCallbacks = new List<OnLoadCallBack>();
            loadInfo.lCallbacks.Add(lCallback);
            mainAssetInfoMap.Add(aInfo.mstrAssetName, loadInfo);

            List<AssetInfo> dependList = new List<AssetInfo>();

            //递归得到所有依赖资源
            GenerateDependAssets(aInfo, ref dependList);
            // Cached dependencies are counted as done right away, but mainAB is still null at this
            // point, so loadMainAsset cannot fire before the main bundle is set below.
            LoadDependAssetBundle(dependList, aInfo.mstrAssetName, weight);

            AssetBundleCacheInfo bundleCacheInfo = null;

            AssetBundle assetBundleF = null;
            // A forever entry whose bundle is null does not fall back to the counted cache; it
            // goes on to BundleLoader. AddAssetBundleCache does nothing for forever bundles.
            if (mForeverAssetBundleCacheMaps.TryGetValue(aInfo.mstrBundleName, out assetBundleF))
            {
                LoadMainAssetInfo info = null;

                if (mainAssetInfoMap.TryGetValue(aInfo.mstrAssetName, out info) && assetBundleF != null)
                {
                    info.mainAB = assetBundleF;

                    AddAssetBundleCache(info.mainABInfo.mstrBundleName, info.mainAB, info.mainABInfo.mstrAssetName.Contains(".bytes"));

                    info.loadMainAsset();
                    return true;
                }
            }
            else if (mAssetBundleCacheMaps.TryGetValue(aInfo.mstrBundleName, out bundleCacheInfo))
            {
                //缓存中有AB,直接加加载完成后的回调
                LoadMainAssetInfo info = null;
                // For a cached bundle, the use count rises unless the asset name contains
                // ".bytes". loadMainAsset waits if dependencies are still pending, and the last
                // one to arrive triggers it.
                if (mainAssetInfoMap.TryGetValue(aInfo.mstrAssetName, out info) && bundleCacheInfo.ab != null)
                {
                    info.mainAB = bundleCacheInfo.ab;

                    //TextAsset不增加使用计数
                    AddAssetBundleCache(info.mainABInfo.mstrBundleName, info.mainAB, info.mainABInfo.mstrAssetName.Contains(".bytes"));

                    info.loadMainAsset();
                    return true;
                }
            }

            //用BundleLoader加载bundle
            Instance.Get<BundleLoader>().LoadAsset(bundlePath,
                                              aInfo.mstrBundleName,
                                               (object[] para) =>
                                               {
                                                   // The callback finds the entry by asset name, so it
                                                   // acts on whatever entry is registered under that
                                                   // name when the bundle arrives.
                                                   AssetBundle ab = para[0] as AssetBundle;

                                                   LoadMainAssetInfo mainInfo = null;

                                                   if (mainAssetInfoMap.TryGetValue(aInfo.mstrAssetName, out mainInfo))
                                                   {
                                                       if (ab == null)
                                                       {
                                                           // A missing main bundle fails the whole request;
                                                           // every waiting callback receives null.
                                                           OnLoadFailed(mainInfo);
                                                           return;
                                                       }

                                                       mainInfo.mainAB = ab;

                                                       // The bundle is counted before loadMainAsset, so the
                                                       // release that OnMainABLoaded does for non-Combine
                                                       // assets cannot drop the count below this load's
                                                       // share.
                                                       AddAssetBundleCache(mainInfo.mainABInfo.mstrBundleName, mainInfo.mainAB, mainInfo.mainABInfo.mstrAssetName.Contains(".bytes"));

                                                       mainInfo.loadMainAsset();
                                                   }
                                               },
                                              weight);

            return true;
        }
        catch (Exception e)
        {
            // Any exception is logged and reported to this request's callback as null.
            if (lCallback != null)
            {
                lCallback.Invoke(null);
            }
            LogSystem.LogError(e.ToString());
            return false;
        }
    }

    /// <summary>
    /// 依赖
    /// </summary>
    /// <param name="parentAsset"></param>
    /// <param name="depends"></param>
    private static void GenerateDependAssets(AssetInfo parentAsset, ref List<AssetInfo> depends)
    {
        // Collects the transitive dependencies depth-first into one flat list without duplicates,
        // which also ends cycles. If A depends on B and C, and B depends on C, the result is [B,
        // C], because C is skipped the second time. Empty or unresolvable names are skipped.
        if (parentAsset == null || parentAsset.mstrDependFiles == null || parentAsset.mstrDependFiles.Length < 1) return;

        for (int i = 0; i < parentAsset.mstrDependFiles.Length; i++)
        {
            string strDependFileName = parentAsset.mstrDependFiles[i];

            if (string.IsNullOrEmpty(strDependFileName))
            {
                continue;
            }
            AssetInfo aInfo = GetAssetInfo(strDependFileName);
            if (aInfo == null)
            {
                continue;
            }

            if (depends.Contains(aInfo))
            {
                continue;
            }

            depends.Add(aInfo);

            GenerateDependAssets(aInfo, ref depends);
        }
    }

    /// <summary>
    /// 装载依赖资源
    /// </summary>
    public static void LoadDependAssetBundle(List<AssetInfo> deAssetInfos, string mainAssetName, LoadedWeight weight)
    {
        // Each dependency raises the main entry's total before it is resolved. A cached or forever
        // bundle counts as done at once; any other dependency finishes later in OnDependABLoader.
        if (deAssetInfos != null && deAssetInfos.Count > 0)
        {
            for (int i = 0; i < deAssetInfos.Count; ++i)
            {
                AssetInfo aInfo = deAssetInfos[i];
                if (aInfo == null)
                {
                    continue;
                }

                LoadMainAssetInfo loadInfo = null;
                if (mainAssetInfoMap.TryGetValue(mainAssetName, out loadInfo))
                {
                    loadInfo.totalDependAssetNum++;
                }

                AssetBundle assetBundleF = null;
                AssetBundleCacheInfo cacheInfo = null;

                if (mForeverAssetBundleCacheMaps.TryGetValue(aInfo.mstrBundleName, out assetBundleF))
                {
                    if (assetBundleF != null)
                    {
                        AddAssetBundleCache(aInfo.mstrBundleName);
                        loadInfo.AddDependAsset();
                        continue;
                    }
                }
                else if (mAssetBundleCacheMaps.TryGetValue(aInfo.mstrBundleName, out cacheInfo))
                {
                    // A cached entry gets another use, so each main asset that needs the bundle
                    // holds its own count.
                    if (cacheInfo.ab != null)
                    {
                        AddAssetBundleCache(aInfo.mstrBundleName);
                        loadInfo.AddDependAsset();
                        continue;
                    }
                }
                 
                // Also reached when the forever or cached entry exists but holds a null bundle.
                Instance.Get<BundleLoader>().LoadAsset(Config.mbMd5 ? aInfo.mstrMd5Bundle : aInfo.mstrBundlePath,
                                                  aInfo.mstrBundleName,
                                                   (object[] para) =>
                                                   {
                                                       AssetBundle ab = para[0] as AssetBundle;
                                                       // aInfo is declared inside the loop body, so each
                                                       // callback sees its own dependency.
                                                       OnDependABLoader(ab, aInfo.mstrAssetName, mainAssetName);
                                                   },
                                                  weight);
            }
        }
    }

    /// <summary>
    /// 主要的AB的加载回调
    /// </summary>
    /// <param name="info"></param>
    static void OnMainABLoaded(LoadMainAssetInfo info)
    {
        // Reached only from loadMainAsset, once every dependency is counted and the main bundle is
        // set.
        if (info == null)
        {
            return;
        }

        UnityEngine.Object asset = null;

        AssetBundle ab = info.mainAB;

        Instance.Get<BundleLoader>().LoadObject(ab,
                                                info.mainABInfo.mstrAssetPath,
                                                (object[] args) =>
                                                {
                                                    // When args is null, no callback runs, but the entry
                                                    // is still removed and pooled. For non-Combine
                                                    // assets, the main bundle's use is released with a
                                                    // false flag right after loading, so the queued
                                                    // Unload keeps the objects already loaded.
                                                    if (args != null)
                                                    {
                                                        //资源存在,处理资源使用信息
                                                        if (!info.mainABInfo.mbCombine)
                                                        {
                                                            //非组合资源释放AB包引用
                                                            DelectAssetBundleCache(info.mainABInfo, false);
                                                        }

                                                        //回调
                                                        asset = args[0] as UnityEngine.Object;

                                                        if (info.lCallbacks != null)
                                                        {
                                                            for (int i = 0; i < info.lCallbacks.Count; i++)
                                                            {
                                                                // Runs once per waiting callback, so
                                                                // CacheObjects.PushCache receives the same object
                                                                // once for each requester. The reverse mapping is
                                                                // stored only the first time.
                                                                OnCacheCreate(info.mainABInfo, asset);

                                                                if (info.lCallbacks[i] != null)
                                                                {
                                                                    info.lCallbacks[i](asset);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Removed only after all callbacks run, so a request
                                                    // made inside a callback for the same asset still
                                                    // joins this entry's list, which is then cleared
                                                    // without being called.
                                                    mainAssetInfoMap.Remove(info.mainABInfo.mstrAssetName);

                                                    PushAssetInfoCache(info);
                                                });
    }

    /// <summary>
    /// A bundle of the load failed: the in-flight entry is dropped and every waiting callback gets
    /// null.
    /// </summary>
    static void OnLoadFailed(LoadMainAssetInfo info)
    {
        mainAssetInfoMap.Remove(info.mainABInfo.mstrAssetName);
        for (int i = 0; i < info.lCallbacks.Count; i++)
        {
            if (info.lCallbacks[i] != null)
            {
                info.lCallbacks[i](null);
            }
        }
        // After pooling, later failure or dependency callbacks for the same asset name find no
        // entry and do nothing.
        PushAssetInfoCache(info);
    }

    /// <summary>
    /// 依赖资源的AB的加载回调
    /// </summary>
    /// <param name="ab"></param>
    /// <param name="assetName"></param>
    /// <param name="mainAssetName"></param>
    static void OnDependABLoader(AssetBundle ab, string assetName, string mainAssetName)
    {
        // Resolved by name again, so a scene-directory dependency gets a fresh clone that points
        // at the same bundle.
        AssetInfo aInfo = GetAssetInfo(assetName);

        //资源不存在
        if (ab == null)
        {
            LoadMainAssetInfo failedInfo = null;
            if (mainAssetInfoMap.TryGetValue(mainAssetName, out failedInfo))
            {
                OnLoadFailed(failedInfo);
            }
            return;
        }

        // The bundle is cached and counted even if the main entry has already been removed.
        AddAssetBundleCache(aInfo.mstrBundleName, ab);

        LoadMainAssetInfo info = null;
        if (mainAssetInfoMap.TryGetValue(mainAssetName, out info))
        {
            info.AddDependAsset();
        }
    }

    /// <summary>
    /// 添加AB缓存
    /// </summary>
    /// <param name="bundleName"></param>
    /// <param name="ab"></param>
    private static void AddAssetBundleCache(string bundleName, AssetBundle ab = null, bool isTextAsset = false)
    {
        // When no entry exists and no bundle is given, nothing is recorded. When an entry exists,
        // its bundle is replaced if one is given, its count rises unless isTextAsset, and any
        // pending unload is cancelled. For example, a bundle at count 0 that is queued goes back
        // to count 1 and leaves the queue.
        if (string.IsNullOrEmpty(bundleName))
        {
            return;
        }
        if (mForeverAssetBundleCacheMaps.ContainsKey(bundleName))
        {
            return;
        }

        AssetBundleCacheInfo info;
        if (mAssetBundleCacheMaps.TryGetValue(bundleName, out info))
        {
            if (ab != null)
            {
                info.ab = ab;
            }

            info.AddUseTime(isTextAsset);

            if (mWillUnLoadABs.ContainsKey(bundleName))
            {
                mWillUnLoadABs.Remove(bundleName);
            }
        }
        else if (ab != null)
        {
            info = new AssetBundleCacheInfo(bundleName);
            info.ab = ab;
            info.AddUseTime(isTextAsset);

            mAssetBundleCacheMaps.Add(bundleName, info);
        }
    }

    /// <summary>
    /// 删除AB缓存
    /// </summary>
    /// <param name="bundleName"></param>
    public static bool DelectAssetBundleCache(AssetInfo aInfo, bool unloadABAndAsset = true)
    {
        // The count drops but is clamped at 0. The bundle is queued the first time the count
        // reaches zero, and later calls do not change the flag of an already-queued bundle.
        // Returns true whenever a cached entry exists.
        if (mForeverAssetBundleCacheMaps.ContainsKey(aInfo.mstrBundleName))
        {
            return false;
        }

        AssetBundleCacheInfo info = null;
        if (mAssetBundleCacheMaps.TryGetValue(aInfo.mstrBundleName, out info))
        {
            info.DelUseTime();

            if (info.UseTimes <= 0 && !mWillUnLoadABs.ContainsKey(aInfo.mstrBundleName))
            {
                //调用Ab.Unload可以完整的释放资源，所以加入到可卸载组(每60帧统一卸载)
                mWillUnLoadABs.Add(aInfo.mstrBundleName, unloadABAndAsset);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 缓存创建
    /// </summary>
    /// <param name="aInfo"></param>
    /// <param name="o"></param>
    static void OnCacheCreate(AssetInfo aInfo, UnityEngine.Object o)
    {
        // The reverse map from object to AssetInfo lets OnCacheDestroy find which bundles to
        // release.
        if (o != null && aInfo != null)
        {
            //保存一份资源，避免反复加载
            CacheObjects.PushCache(aInfo.mstrAssetName, o);

            if (!mCacheToAssetMaps.ContainsKey(o))
            {
                mCacheToAssetMaps.Add(o, aInfo);
            }
        }
    }

    /// <summary>
    /// 缓存销毁
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    public static bool OnCacheDestroy(UnityEngine.Object o)
    {
        // Reverses a load for one object: it forgets the mapping, releases every transitive
        // dependency bundle with unload-all, then the main bundle. Returns false for an unknown
        // object, or when the main bundle is no longer cached; the dependencies are still released
        // in that case.
        if (o == null)
        {
            return false;
        }

        if (!mCacheToAssetMaps.ContainsKey(o))
        {
            return false;
        }

        AssetInfo aInfo = mCacheToAssetMaps[o];

        mCacheToAssetMaps.Remove(o);

        //依赖处理
        List<AssetInfo> depends = new List<AssetInfo>();
        GenerateDependAssets(aInfo, ref depends);
        if (depends.Count > 0)
        {
            for (int i = 0; i < depends.Count; i++)
            {
                DelectAssetBundleCache(depends[i]);
            }
        }

        //卸载AB(如果bundle中不是一个资源,所有的资源将同时被卸载,不允许这种情况)
        if (!mAssetBundleCacheMaps.ContainsKey(aInfo.mstrBundleName))
        {
            return false;
        }

        DelectAssetBundleCache(aInfo);

        return true;
    }

    /// <summary>
    /// Returns 0 when the bundle exists as a local file, 1 when it is in the streamed location, and
    /// -1 otherwise. The local file is checked first.
    /// </summary>
    public static int IsBundleStreamedOrCached(string bundleName)
    {
        if (System.IO.File.Exists(Config.GetLocalABPath(bundleName)))
        {
            return 0;
        }

        if (PlatformUtils.IsFileStreamed(FileUtils.StringBuilder(Config.assetbundleDirName, "/", bundleName)))
        {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// 回调
    /// </summary>
    /// <param name="o"></param>
    public delegate void OnLoadCallBack(UnityEngine.Object o);

    #region 资源包信息
    /// <summary>
    /// 装载主资产包的所有信息
    /// </summary>
    public class LoadMainAssetInfo
    {
        //主资产包信息
        public AssetInfo mainABInfo;

        //主资产包
        public AssetBundle mainAB;

        //主资产包依赖资产装载总数
        public int totalDependAssetNum;

        //回调
        public List<OnLoadCallBack> lCallbacks;

        //所有依赖资产是否装载完成
        private bool loadDependABComplete;

        //已装载的依赖资产数
        private int dependAssetNum;

        /// <summary>
        /// Called once per finished dependency; the main asset fires when this makes the counts
        /// match and the main bundle is present.
        /// </summary>
        public void AddDependAsset()
        {
            dependAssetNum++;

            loadMainAsset();
        }

        /// <summary>
        /// Fires only when dependencies are complete and mainAB is set, so the last of the two to
        /// arrive triggers it. For example, with two dependencies and the main bundle first: 0≠2,
        /// then 1≠2, then 2=2 → OnMainABLoaded.
        /// </summary>
        public void loadMainAsset()
        {
            loadDependABComplete = (dependAssetNum == totalDependAssetNum);

            if (loadDependABComplete && mainAB != null)
            {
                OnMainABLoaded(this);
            }
        }

        /// <summary>
        /// Expects lCallbacks to be non-null, which holds for entries that went through LoadAsset.
        /// </summary>
        public void Clear()
        {
            mainABInfo = null;
            mainAB = null;
            totalDependAssetNum = 0;
            lCallbacks.Clear();
            loadDependABComplete = false;
            dependAssetNum = 0;
        }
    }

    /// <summary>
    /// Unity资产包缓存信息
    /// </summary>
    public class AssetBundleCacheInfo
    {
        //Unity资产包 
        //这两个数据会被设置成公共的而不是在容器中
        public AssetBundle ab;

        public LoadABDebugger debugger;

        private int useTimes;

        public AssetBundleCacheInfo(string abName)
        {
            useTimes = 0;
        }

        public int UseTimes
        {
            get { return useTimes; }
        }
        /// <summary>
        /// Text assets identified by ".bytes" do not add a use, so they never hold a bundle in
        /// memory.
        /// </summary>
        public void AddUseTime(bool isTextAsset)
        {
            // 加载缓存中TextAsset时,不会调用
            if (isTextAsset)
            {
                return;
            }

            useTimes++;
        }

        public void DelUseTime()
        {
            useTimes--;

            if (useTimes < 0)
            {
                useTimes = 0;
            }
        }

        /// <summary>
        /// Drops references only; MineUpdate calls AssetBundle.Unload before this.
        /// </summary>
        public void Release()
        {
            ab = null;
            debugger = null;
        }
    }
    #endregion
    #region 资产的信息

    public class AssetInfo
    {
        //资产名
        public string mstrAssetName;

        public TYPERES meAType;

        public bool mbCommon;

        //该资源不会被释放
        public bool mbCombine;

        //资产路径
        public string mstrAssetPath;

        //资产所在的资产包的信息
        public VersionAssetData bundleInfo;

        //依赖资产名列表
        public string[] mstrDependFiles;

        /// <summary>
        /// All four bundle properties read through bundleInfo, which the parser sets from
        /// id2assets, so clones share it.
        /// </summary>
        public int mnBundleId
        {
            get
            {
                return bundleInfo.Id;
            }
        }

        public string mstrBundleName
        {
            get
            {
                return bundleInfo.Name;
            }
        }

        public string mstrBundlePath
        {
            get
            {
                return bundleInfo.Path;
            }
        }

        public string mstrMd5Bundle
        {
            get
            {
                return bundleInfo.Md5;
            }
        }

        /// <summary>
        /// Copies the dependency array into a new array but keeps the same bundleInfo reference, so
        /// a clone loads from the original's bundle.
        /// </summary>
        public AssetInfo Clone()
        {
            AssetInfo assetInfo = new AssetInfo();
            assetInfo.mstrAssetName = mstrAssetName;
            assetInfo.mbCommon = mbCommon;
            assetInfo.mbCombine = mbCombine;
            assetInfo.mstrAssetPath = mstrAssetPath;
            assetInfo.bundleInfo = bundleInfo;
            if (mstrDependFiles != null)
            {
                assetInfo.mstrDependFiles = new string[mstrDependFiles.Length];
                Array.Copy(mstrDependFiles, assetInfo.mstrDependFiles, mstrDependFiles.Length);
            }
            return assetInfo;
        }
    }

    public class CommonInfo
    {
        //公共资产包名
        public string mstrCommonBundle;

        //公共资产包MD5
        public string mstrMd5ComBundle;
    }
    #endregion
}
