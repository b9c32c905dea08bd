/*
 * Entry point for loading assets and model instances. LoadAsset normalizes the name, answers from
 * CacheObjects when it can, and otherwise loads from asset bundles or Resources depending on
 * Config.assetLoadFrom. LoadMod builds on it to instantiate a model, and DestroyModel releases
 * one. A model must be destroyed with the same bCacheObject and poolName it was loaded with, so it
 * goes back to the right pool or cache link.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager
{
    protected static Dictionary<string, List<AssetCallBack>> mLoadedCallBack = new Dictionary<string, List<AssetCallBack>>();

    /// <summary>
    /// Forgets stored callbacks and releases every counted cache entry; forever entries stay.
    /// </summary>
    public static void Clear()
    {
        mLoadedCallBack.Clear();
        CacheObjects.ClearAllCache();
    }

    /// <summary>
    /// The asset arrives as the first callback argument. The instance comes from the shared pool, a
    /// named pool or a plain cache-linked copy, and the callback receives null when the asset is
    /// missing or no GameObject could be made from it.
    /// </summary>
    public static void LoadMod(string strModel, LoadedWeight weight, bool bCacheObject, string poolName, ModelCallBackArgs callback, params object[] args)
    {
        LoadAsset( strModel,   delegate( object[] data )
        {
            Object o1 = data[0] as Object;
            if (o1 != null)
            {
                GameObject model = null;
                if (bCacheObject)
                {
                    if (string.IsNullOrEmpty(poolName))
                    {
                        model = CacheObjects.InstantiateWithPool(o1) as GameObject;
                    }
                    else
                    {
                        model = CacheObjects.InstantiateWithPool(poolName, o1) as GameObject;
                    }
                }
                else
                {
                    model = CacheObjects.Instantiate(o1) as GameObject;
                }

                if (callback != null)
                {
                    callback(model, args);
                }
            }
            else if (callback != null)
            {
                callback.Invoke(null, args);
            }
        }, weight);
    }

    public static void DestroyModel(Object o, bool bCacheObject, string poolName)
    {
        if (bCacheObject)
        {
            if (string.IsNullOrEmpty(poolName))
            {
                CacheObjects.DestoryPoolObject(o as GameObject);
            }
            else
            {
                CacheObjects.DestoryPoolObject(poolName, o as GameObject);
            }
        }
        else
        {
            CacheObjects.DestoryObject(o);
        }
    }

    //默认根据 TableData 中的设置，读取本地Resources 或者 AssetBundle
    public static void LoadAsset(string strFileName, AssetCallBack callback, LoadedWeight weight)
    {
        // An empty name returns without calling back.
        if (string.IsNullOrEmpty(strFileName)) return;
        // Names are lowercased and use forward slashes to match the cache keys; for example
        // "UI\Icon" becomes "ui/icon".
        strFileName = strFileName.ToLower();
        strFileName = strFileName.Replace("\\", "/");
        CacheObjects.CacheInfo info = CacheObjects.GetObjectCacheInfo(strFileName);
        // A cache hit calls back at once. A use is counted only while the entry still holds an
        // object.
        if (info != null)
        {
            if (info.o != null)
            {
                info.AddUseTime();
            }
            if (callback != null)
                callback(info.o, strFileName);
        }
        else
        {
            if (Config.assetLoadFrom == AssetLoadFrom.Bundle)
            {
                //读取本地AssetBundle;
                if (BundleManager.IsContainAsset(strFileName) || BundleManager.IsContainDirAsset(strFileName))
                {
                    BundleManager.LoadAsset(strFileName, delegate (Object o)
                    {
                        // Exceptions thrown by the callback are caught and logged, so they do not
                        // propagate into BundleManager's load.
                        try
                        {
                            if (callback != null)
                                callback(o, strFileName);
                        }
                        catch (System.Exception e)
                        {
                            LogSystem.LogError("Asset[", strFileName, "]callback Error!", e.ToString());
                        }
                        o = null;
                    }, weight);
                }
                else
                {
                    LogSystem.LogError("Can not find:" + strFileName + " from BundleManager (Missing Contain Assets/Dir Assets)");
                    if(callback != null)
                    {
                        callback(null, strFileName);
                    }
                }
            }
            else
            {
                // The Resources load is queued; the loader pushes the found asset into the cache,
                // which counts its first use.
                LocalResourceLoader.Load(strFileName, callback);
            }
        }
    }
    
    /// <summary>
    /// args[0] is unloaded as an Object without touching the cache.
    /// </summary>
    public static void UnloadAssetImmediately(object[] args)
    {
        Object o = args[0] as Object;
        Resources.UnloadAsset(o);
    }

    /// <summary>
    /// TextAssets are unloaded directly because PushCache never caches them. The object is then
    /// handed to PopCache, which ignores anything it does not track.
    /// </summary>
    public static void UnloadAsset(Object o)
    {
        if (o != null)
        {
            System.Type type = o.GetType();
            if (type == typeof(TextAsset))
            {
                Resources.UnloadAsset(o);
            }
        }
        CacheObjects.PopCache(o);
    }
}
