/*
 * Keeps loaded assets alive by counting their uses, and records which scene instances were copied
 * from which cached asset, so destroying those instances can release the asset once nothing uses
 * it. PushCache registers an asset under its name, or moves bundle assets flagged common into a
 * forever cache that PopCache never releases. GetObjectCacheInfo looks an entry up by name, and
 * PopCache lowers the count and unloads the asset at zero. Instantiate links each copy of a cached
 * asset to its entry, and DestoryObject or DestoryPoolObject later pop that entry for the copy and
 * its children. All state is static and shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class CacheObjects
{
    /// <summary>
    /// Number of cache-linked destroys after which DestroyCache runs Resources.UnloadUnusedAssets
    /// and restarts the count.
    /// </summary>
    private const int DestroyMax = 450;
    /// <summary>
    /// One cached asset: its name, the loaded object, and a use count that PopCache drives down to
    /// zero before releasing the asset.
    /// </summary>
    public class CacheInfo
    {
        private int iUseTimes;
        public Object o;

        public string strFileName = string.Empty;

        /// <summary>
        /// isForeverCache is accepted but not stored; forever entries are told apart only by being
        /// in the forever map.
        /// </summary>
        public CacheInfo(string fileName, bool isForeverCache = false)
        {
            strFileName = fileName;
            iUseTimes = 0;
        }
        public int UseTimes
        {
            get
            {
                return iUseTimes;
            }
        }

        public void AddUseTime()
        {
            iUseTimes++;
        }

        public void DelUseTime()
        {
            iUseTimes--;
        }

        public void ZeroClear()
        {
            iUseTimes = 0;
        }
        
        /// <summary>
        /// Drops the asset and debugger references; PopCache calls this after unloading, so the
        /// entry no longer holds the object.
        /// </summary>
        public void Release()
        {
            o = null;
            debugger = null;
        }

        public LoadAssetDebugger debugger;
    }

    public static Transform debuggerRoot = null;

    /// <summary>
    /// Counts linked destroys since the last Resources.UnloadUnusedAssets; DestroyCache resets it
    /// when it reaches DestroyMax.
    /// </summary>
    public static int miDestroyCount = 0;

    //永久缓存区
    private static Dictionary<string, CacheInfo> mForeverCacheMaps = new Dictionary<string, CacheInfo>();

    /// <summary>
    /// Name to entry for counted, releasable assets; PopCache removes the name here when the count
    /// reaches zero.
    /// </summary>
    private static DictionaryEx<string, CacheInfo> mDynamicCacheMaps = new DictionaryEx<string, CacheInfo>();

    /// <summary>
    /// Maps a loaded asset to its entry, so PopCache can find the entry from the object alone;
    /// PushForeverCache removes objects from it.
    /// </summary>
    private static Dictionary<Object, CacheInfo> mCacheMaps = new Dictionary<Object, CacheInfo>();

    /// <summary>
    /// Maps an instance made by Instantiate to the entry of the asset it was copied from;
    /// RemoveCache and DestroyCache use it to pop that asset when the instance goes.
    /// </summary>
    private static Dictionary<Object, CacheInfo> mObjToCacheMaps = new Dictionary<Object, CacheInfo>();

    /// <summary>
    /// Spawns from the shared dynamic pool and sets the instance to the prefab's local scale;
    /// returns null if o is not a GameObject or the spawn fails. Pooled instances are not linked to
    /// any cache entry.
    /// </summary>
    public static Object InstantiateWithPool(Object o, Vector3 postion = new Vector3(), Quaternion rotation = new Quaternion())
    {
        if (o != null)
        {
            GameObject prefab = o as GameObject;
            if (prefab != null)
            {
                Vector3 oldScale = prefab.transform.localScale;
                var tran = PoolManagerUtils.dynamicUnitPool.Spawn(prefab.transform, postion, rotation, 5, 60, 10);

                if (tran != null)
                {
                    if (!tran.gameObject.activeInHierarchy)
                    {
                        tran.gameObject.SetActive(true);
                    }

                    tran.localScale = oldScale;

                    return tran.gameObject;
                }
            }
        }
        return null;
    }

    public static Object InstantiateWithPool(string poolName, Object o, Vector3 postion = new Vector3(), Quaternion rotation = new Quaternion())
    {
        if (o != null)
        {
            GameObject prefab = o as GameObject;
            if (prefab != null)
            {
                // The named pool is created from the first prefab passed with that name; later
                // calls with the same name pop from that existing pool whatever prefab is given.
                if (!PoolManagerUtils.HasPool(poolName))
                {
                    PoolManagerUtils.CreatePrefabPool(poolName, prefab, false);
                }

                Vector3 oldScale = prefab.transform.localScale;

                GameObject instance = PoolManagerUtils.PopPrefab(poolName);
                if (instance != null)
                {
                    instance.transform.localScale = oldScale;
                    return instance;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// When the source asset is cached, the copy is linked to its entry so that destroying it
    /// through DestoryObject pops the asset. Linking does not raise the use count; the count comes
    /// from PushCache and from cache hits in ResourceManager.LoadAsset. For a non-GameObject source
    /// this returns null.
    /// </summary>
    public static Object Instantiate(Object o, Vector3 postion = new Vector3(), Quaternion rotation = new Quaternion())
    {
        if (o != null)
        {
            GameObject instance = GameObject.Instantiate(o, postion, rotation) as GameObject;
            if (mCacheMaps.ContainsKey(o))
            {
                //只有GameObject的才有可能会变成nul.
                if (instance != null)
                {
                    CacheInfo cache = mCacheMaps[o];
                    mObjToCacheMaps.Add(instance, cache);
                    if (!instance.activeInHierarchy)
                    {
                        instance.SetActive(true);
                    }
                }
            }
            else //非缓存的话，不存储.
            if (instance != null && !instance.activeInHierarchy)
            {
                instance.SetActive(true);
            }
            return instance;
        }
        return null;
    }

    /// <summary>
    /// Restores the UI layer on UI effects, detaches the object from its parent and pops any linked
    /// cache entry before despawning it into the shared pool.
    /// </summary>
    public static void DestoryPoolObject(GameObject o)
    {
        if (o != null)
        {
            if (o.layer == GameLayer.Layer_UIEffect)
            {
                UtilTools.SetLayer(o, GameLayer.Layer_UI);
            }
            ModelReset(o);
            RemoveCache(o);
            PoolManagerUtils.dynamicUnitPool.Despawn(o.transform, PoolManagerUtils.dynamicUnitPool.transform);
        }
    }

    public static void DestoryPoolObject(string poolName, GameObject o)
    {
        if (o != null)
        {
            if (o.layer == GameLayer.Layer_UIEffect)
            {
                UtilTools.SetLayer(o, GameLayer.Layer_UI);
            }
            ModelReset(o);
            RemoveCache(o);
            if (PoolManagerUtils.HasPool(poolName))
            {
                PoolManagerUtils.PushPrefab(poolName, o);
            }
            else
            {
                // RemoveCache has already unlinked the object, so DestoryObject falls through to
                // Object.Destroy.
                DestoryObject(o);
            }
        }
    }
    
    /// <summary>
    /// Every descendant's cache link is popped first, because Unity destroys children along with
    /// their parent and they would otherwise stay linked. A linked object is destroyed by
    /// DestroyCache; an unlinked one is destroyed here.
    /// </summary>
    public static void DestoryObject(Object go)
    {
        if (go == null)
            return;
        GameObject o = go as GameObject;
        if (o != null)
        {
            if (o.layer == GameLayer.Layer_UIEffect)
            {
                UtilTools.SetLayer(o, GameLayer.Layer_UI);
            }
            DestroyObjectTree(o);
            if (!DestroyCache(go))
            {
                Object.Destroy(go);
            }
        }
        else
        {
            if (!DestroyCache(go))
            {
                Object.Destroy(go);
            }
        }
    }

    private static void ModelReset(GameObject o)
    {
        if (o.transform.parent != null)
        {
            o.transform.SetParent(null);
        }
    }
    
    private static void DestroyObjectTree(GameObject go)
    {
        int iChildCount = go.transform.childCount;
        // Walks children from last to first, recursing into any child that has its own children,
        // so the whole subtree is unlinked depth first.
        for (int i = iChildCount - 1; i >= 0; --i)
        {
            Transform childTr = go.transform.GetChild(i);
            if (childTr.childCount != 0)
            {
                DestroyObjectTree(childTr.gameObject);
            }
            RemoveCache(childTr.gameObject);
        }
    }

    private static void RemoveCache(Object go)
    {
        CacheInfo cache = null;
        if (mObjToCacheMaps.ContainsKey(go))
        {
            cache = mObjToCacheMaps[go];
            PopCache(cache.o);
            mObjToCacheMaps.Remove(go);
        }
    }
    
    /// <summary>
    /// Does what RemoveCache does, but also destroys the object and counts the destroy. It returns
    /// false for unlinked objects so the caller destroys them itself. Example: the 450th linked
    /// destroy resets the counter to 0 and calls Resources.UnloadUnusedAssets.
    /// </summary>
    private static bool DestroyCache(Object go)
    {
        CacheInfo cache = null;
        if (mObjToCacheMaps.ContainsKey(go))
        {
            cache = mObjToCacheMaps[go];
            PopCache(cache.o);
            mObjToCacheMaps.Remove(go);
            Object.Destroy(go);

            miDestroyCount++;

            if (miDestroyCount >= DestroyMax)
            {
                miDestroyCount = 0;

                Resources.UnloadUnusedAssets();
            }
            return true;
        }
        return false;
    }

    //预加载永久资源缓存，切图资源与模型资源
    public static void PushForeverCache(string strName, Object o)
    {
        // The name is lowercased to match the names ResourceManager.LoadAsset looks up; a name
        // already in the forever cache keeps its first object.
        if (o == null)
            return;
        strName = strName.ToLower();
        if (!mForeverCacheMaps.ContainsKey(strName))
        {
            // Any counted entry for the same name or object is dropped, so PopCache can no longer
            // release an asset that is now permanent.
            if (mDynamicCacheMaps.ContainsKey(strName))
            {
                mDynamicCacheMaps.Remove(strName);
            }
            if (mCacheMaps.ContainsKey(o))
            {
                mCacheMaps.Remove(o);
            }

            CacheInfo cache = new CacheInfo(strName, true);
            cache.o = o;

            mForeverCacheMaps.Add(strName, cache);
        }
    }

    /// <summary>
    /// Counted entries are checked before forever ones; the name must match exactly, so callers
    /// pass it already lowercased.
    /// </summary>
    public static CacheInfo GetObjectCacheInfo(string strName)
    {
        CacheInfo cache;
        if (mDynamicCacheMaps.TryGetValue(strName, out cache))
            return cache;
        if (mForeverCacheMaps.TryGetValue(strName, out cache))
            return cache;

        return null;
    }

    //自动缓存函数
    public static bool PushCache(string strName, Object o)
    {
        // TextAssets are never cached; ResourceManager.UnloadAsset unloads them directly instead.
        if (o == null || o is TextAsset)
            return false;
        // Bundle assets flagged as common go to the forever cache and are never counted.
        BundleManager.AssetInfo info = BundleManager.GetAssetInfo(strName);
        if (info != null && info.mbCommon)
        {
            PushForeverCache(strName, o);
            return true;
        }

        CacheInfo cache = null;
        // An existing entry is reused, so each push of the same name adds one use. If the object
        // is already mapped under another name, the new entry gets only a name mapping, and
        // PopCache on that object finds the older entry.
        if (!mDynamicCacheMaps.TryGetValue(strName, out cache))
        {
            cache = new CacheInfo(strName, false);
            cache.o = o;
            mDynamicCacheMaps[strName] = cache;
            if (!mCacheMaps.ContainsKey(o))
            {
                mCacheMaps.Add(o, cache);
            }
            else
            {
                LogSystem.Log(new object[] { "has the Same cache", strName });
            }
        }

        if (cache != null)
        {
            cache.AddUseTime();
        }
        return true;
    }

    /// <summary>
    /// isDestroy zeroes the count instead of lowering it, which releases the entry at once.
    /// Example: an entry at 2 uses drops to 1 on a plain pop and stays; a second pop reaches 0 and
    /// releases it. Untracked objects and forever entries are ignored.
    /// </summary>
    public static void PopCache(Object o, bool isDestroy = false)
    {
        if (o == null)
            return;
        if (mCacheMaps.ContainsKey(o))
        {
            CacheInfo cache = mCacheMaps[o];
            if (cache == null)
            {
                return;
            }

            if (mForeverCacheMaps.ContainsValue(cache))
                return;

            if (isDestroy)
            {
                cache.ZeroClear();
            }
            else
                cache.DelUseTime();

            if (cache.UseTimes <= 0)
            {
                if (cache.o != null)
                {
                    mCacheMaps.Remove(cache.o);
                    // When BundleManager.OnCacheDestroy returns false, non-GameObject assets are
                    // unloaded with Resources.UnloadAsset; GameObject assets are only dropped from
                    // the maps.
                    if (!BundleManager.OnCacheDestroy(cache.o) && !(cache.o is GameObject))
                    {
                        Resources.UnloadAsset(cache.o);
                    }

                    cache.o = null;
                    cache.Release();
                }
                mDynamicCacheMaps.Remove(cache.strFileName);
            }
        }
    }

    public static void ClearAllCache()
    {
        // Keys are copied first because PopCache removes entries from mCacheMaps while the loop
        // runs.
        List<Object> awaitDel = new List<Object>();
        awaitDel.AddRange(mCacheMaps.Keys);
        int iCount = awaitDel.Count;
        for (int i = 0; i < iCount; i++)
        {
            PopCache(awaitDel[i], true);
        }

        // The forever cache is left untouched; instance links are dropped without destroying the
        // instances.
        mDynamicCacheMaps.Clear();
        mCacheMaps.Clear();
        mObjToCacheMaps.Clear();
    }

    /// <summary>
    /// Logs each counted entry's name and its use count.
    /// </summary>
    public static void Print()
    {
        foreach (KeyValuePair<string, CacheInfo> v in mDynamicCacheMaps)
        {
            LogSystem.Log(new object[] { v.Key, v.Value.UseTimes });
        }
    }
}
