/*
 * Loads asset bundles through a fixed pool of worker slots, and loads single assets out of bundles
 * that are already loaded. LoadAsset queues a request by priority. Each frame, Update moves
 * requests from the high queue first, then middle, then low, onto free slots. Requests for the
 * same bundle name are merged into one callback list in mLoadedCallBackMap, so only the first one
 * takes a slot. A started slot runs LoadOneAsync, which reuses a bundle held by BundleManager's
 * caches or loads it from file, gives the bundle or null to each queued callback, clears the map
 * entry and returns the slot to the free queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BundleLoader : MonoBehaviour
{
    #region TEMPType
    /// <summary>
    /// One queued request: the file path to load from, the name that keys the callback map and the
    /// cache lookups, and the callback to run.
    /// </summary>
    public class TaskInfo
    {
        public string mstrBundlePath;
        public string mstrBundleName;
        public AssetCallBack mCall;
        
    }

    /// <summary>
    /// A reusable worker slot. mState is 0 while the slot waits for Update to start it and 1 once
    /// its coroutine runs, and Dispose puts it back to 0 before the slot returns to the free queue.
    /// </summary>
    public class WorkInfo
    {
        public int mState;
        public TaskInfo mTaskinfo;
        public AssetBundleCreateRequest mRequest;
        public WWW mWWW;

        public void Dispose()
        {
            mState = 0;
            mTaskinfo = null;
            mRequest = null;
            mWWW = null;
        }
    }
    #endregion

    // 当前加载回调
    private Dictionary<string, List<AssetCallBack>> mLoadedCallBackMap = new Dictionary<string, List<AssetCallBack>>();

    // 待加载任务队列
    private Queue<TaskInfo> mHighLoadingList = new Queue<TaskInfo>();
    private Queue<TaskInfo> mMiddleLoadingList = new Queue<TaskInfo>();
    private Queue<TaskInfo> mLowLoadingList = new Queue<TaskInfo>();

    // 空闲通道队列
    private Queue<WorkInfo> mwwwFreeQueue = new Queue<WorkInfo>();
    /// <summary>
    /// Static, so every BundleLoader shares it; only Start reads it, to decide how many slots to
    /// create.
    /// </summary>
    private static int miMaxLoader = 10;
    // 工作通道队列
    private List<WorkInfo> mwwwWorkList = new List<WorkInfo>();

    void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(this);
        Instance.Set<BundleLoader>(this);
    }

    void Start()
    {
        // This runs before the pool is built, so HIGH sets miMaxLoader to 15 and 15 slots are
        // created; calling UpdateLoadABNumPerFrame after Start does not resize the pool.
        UpdateLoadABNumPerFrame(GameQuality.HIGH);
        for (int i = 0; i < miMaxLoader; ++i)
        {
            WorkInfo wInfo = new WorkInfo();
            mwwwFreeQueue.Enqueue(wInfo);
        }
    }

    void OnDestroy()
    {
        mwwwFreeQueue.Clear();
        mwwwFreeQueue = null;
        mwwwWorkList.Clear();
        mwwwWorkList = null;
    }

    /// <summary>
    /// Restart hooks handed to DLCManager.RepairBundle retry the same slot with repairable false,
    /// so a second failure reports null instead of asking for another repair; the gameObject check
    /// skips the restart once Unity reports the object destroyed.
    /// </summary>
    void OnRepairLoadOneSync(WorkInfo wInfo)
    {
        if (gameObject != null)
        {
            StartCoroutine(LoadOneSync(wInfo, false));
        }
    }

    void OnRepairLoadOneAsync(WorkInfo wInfo)
    {
        if (gameObject != null)
        {
            StartCoroutine(LoadOneAsync(wInfo, false));
        }
    }

    /// <summary>
    /// Follows the same flow as the asynchronous bundle load, but blocks on LoadFromFile, logs the
    /// time taken in milliseconds, and waits one frame before running the callbacks.
    /// </summary>
    IEnumerator LoadOneSync(WorkInfo wInfo, bool repairable = true)
    {
        AssetBundle ab = CheckInCache(wInfo.mTaskinfo.mstrBundleName);
        if (ab == null)
        {
            System.DateTime dt = System.DateTime.Now;
            ab = AssetBundle.LoadFromFile(Config.GetABLoadFromFilePath(wInfo.mTaskinfo.mstrBundlePath));
            LogSystem.Log("Load Sync: " + wInfo.mTaskinfo.mstrBundleName + " consume:" + (System.DateTime.Now - dt).TotalMilliseconds);

            yield return null;

            if (ab != null)
            {
                //调用成功回掉
                List<AssetCallBack> callbacks;
                if (ab != null && mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
                {
                    for (int i = 0; i < callbacks.Count;++i)
                    {
                        if (callbacks[i] != null)
                        {
                            callbacks[i](ab, wInfo.mTaskinfo.mstrBundleName);
                        }
                    }
                }
            }
            else
            {
                // When the repair is accepted the coroutine ends here and leaves the slot in the
                // work list with mState 1 and the callbacks in the map; the restart hook finishes
                // them later.
                if (repairable &&
                    DLCManager.RepairBundle(wInfo.mTaskinfo.mstrBundleName,
                        () =>
                        {
                            OnRepairLoadOneSync(wInfo);
                        })
                    )
                    yield break;

                //调用失败回掉
                List<AssetCallBack> callbacks;
                if (mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
                {
                    for (int i = 0; i < callbacks.Count; ++i)
                    {
                        if (callbacks[i] != null)
                        {
                            callbacks[i](null, wInfo.mTaskinfo.mstrBundleName);
                        }
                    }
                }
            }
        }
        else
        {
            List<AssetCallBack> callbacks;
            if (ab != null && mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
            {
                for (int i = 0; i < callbacks.Count;++i)
                {
                    if (callbacks[i] != null)
                    {
                        callbacks[i](ab, wInfo.mTaskinfo.mstrBundleName);
                    }
                }
            }
        }
        //完成任务
        if (mLoadedCallBackMap.ContainsKey(wInfo.mTaskinfo.mstrBundleName))
        {
            // Removing the entry lets a later request for this name start a new load, and that
            // load finds the bundle through CheckInCache if BundleManager holds it.
            mLoadedCallBackMap.Remove(wInfo.mTaskinfo.mstrBundleName);
        }
        // Dispose runs before the slot re-enters the free queue, so Update never finds an old task
        // or state 1 on a free slot.
        wInfo.Dispose();
        mwwwWorkList.Remove(wInfo);
        mwwwFreeQueue.Enqueue(wInfo);
    }

    IEnumerator LoadOneAsync(WorkInfo wInfo, bool repairable = true)
    {
        AssetBundle ab = CheckInCache(wInfo.mTaskinfo.mstrBundleName);
        if (ab == null)
        {
            AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(Config.GetABLoadFromFilePath(wInfo.mTaskinfo.mstrBundlePath));
            wInfo.mRequest = abcr;
            // The slot keeps the pending request, and the coroutine resumes once the request has
            // completed.
            yield return wInfo.mRequest;
            ab = wInfo.mRequest.assetBundle;

            if (ab != null)
            {
                //调用成功回掉
                List<AssetCallBack> callbacks;
                if (ab != null && mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
                {
                    for (int i = 0; i < callbacks.Count; ++i)
                    {
                        if (callbacks[i] != null)
                        {
                            callbacks[i](ab, wInfo.mTaskinfo.mstrBundleName);
                        }
                    }
                }
            }
            else
            {
                // Example: the first failure, with repairable true, asks DLCManager to repair the
                // bundle. If it agrees, the coroutine stops and OnRepairLoadOneAsync reruns it
                // later with repairable false. A failure on that rerun logs the error and gives
                // null to every callback.
                if (repairable &&
                    DLCManager.RepairBundle(wInfo.mTaskinfo.mstrBundleName,
                        () =>
                        {
                            OnRepairLoadOneAsync(wInfo);
                        })
                    )
                    yield break;

                LogSystem.LogError("Can not load bundle:" + wInfo.mTaskinfo.mstrBundleName);

                //调用失败回掉
                List<AssetCallBack> callbacks;
                if (mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
                {
                    for (int i = 0; i < callbacks.Count; ++i)
                    {
                        if (callbacks[i] != null)
                        {
                            callbacks[i](null, wInfo.mTaskinfo.mstrBundleName);
                        }
                    }
                }
            }
        }
        else
        {
            // A cached bundle skips both the load and the yield, so the callbacks run inside the
            // StartCoroutine call made by Update.
            List<AssetCallBack> callbacks;
            if (ab != null && mLoadedCallBackMap.TryGetValue(wInfo.mTaskinfo.mstrBundleName, out callbacks))
            {
                for (int i = 0; i < callbacks.Count; ++i)
                {
                    if (callbacks[i] != null)
                    {
                        callbacks[i](ab, wInfo.mTaskinfo.mstrBundleName);
                    }
                }
            }
        }

        //完成任务
        if (mLoadedCallBackMap.ContainsKey(wInfo.mTaskinfo.mstrBundleName))
        {
            mLoadedCallBackMap.Remove(wInfo.mTaskinfo.mstrBundleName);
        }
        wInfo.Dispose();
        mwwwWorkList.Remove(wInfo);
        mwwwFreeQueue.Enqueue(wInfo);
    }

    /// <summary>
    /// Looks in BundleManager.mAssetBundleCacheMaps first, whose entries wrap the bundle, then in
    /// mForeverAssetBundleCacheMaps, which holds bundles directly; null means neither map has the
    /// name.
    /// </summary>
    AssetBundle CheckInCache(string bundleName)
    {
        BundleManager.AssetBundleCacheInfo abInfo = null;
        AssetBundle abForever = null;
        if (BundleManager.mAssetBundleCacheMaps.TryGetValue(bundleName, out abInfo))
        {
            return abInfo.ab;
        }
        else if (BundleManager.mForeverAssetBundleCacheMaps.TryGetValue(bundleName, out abForever))
        {
            return abForever;
        }
        return null;
    }

    void Update()
    {
        BundleManager.MineUpdate();
        if (mHighLoadingList.Count > 0 || mMiddleLoadingList.Count > 0 || mLowLoadingList.Count > 0)
        {
            // Tasks are dequeued only while at least one slot is free.
            if (mwwwFreeQueue.Count > 0)
            {
                // Each pass dequeues one task from the highest non-empty queue. Example with two
                // free slots and A, A, B queued: the first A takes a slot, the second A only adds
                // its callback to A's list, B takes the last slot, and the loop stops because no
                // slot is left.
                while (true)
                {
                    TaskInfo task = null;
                    if (mHighLoadingList.Count > 0)
                        task = mHighLoadingList.Dequeue();
                    else if (mMiddleLoadingList.Count > 0)
                        task = mMiddleLoadingList.Dequeue();
                    else
                        task = mLowLoadingList.Dequeue();

                    List<AssetCallBack> list = null;
                    // A bundle name already in the map is still loading, so the callback joins
                    // that list without using a slot.
                    if (mLoadedCallBackMap.TryGetValue(task.mstrBundleName, out list))
                    {
                        list.Add(task.mCall);
                    }
                    else
                    {
                        list = new List<AssetCallBack>();
                        list.Add(task.mCall);
                        mLoadedCallBackMap[task.mstrBundleName] = list;

                        WorkInfo wInfo = mwwwFreeQueue.Dequeue();
                        wInfo.mTaskinfo = task;
                        mwwwWorkList.Add(wInfo);
                    }                    

                    if (mHighLoadingList.Count <= 0 && mMiddleLoadingList.Count <= 0 && mLowLoadingList.Count <= 0)
                        break;

                    if (mwwwFreeQueue.Count <= 0)
                        break;
                }
            }
        }
        // Newly assigned slots start their coroutine here; setting mState to 1 first keeps later
        // frames from starting the same slot again.
        for (int i = 0; i < mwwwWorkList.Count; ++i)
        {
            WorkInfo wInfo = mwwwWorkList[i];
            if (wInfo.mState == 0)
            {
                wInfo.mState = 1;
                StartCoroutine(LoadOneAsync(wInfo));
            }
        } 
    }

    /// <summary>
    /// Only queues the request; nothing loads until Update gives it a slot. A weight other than
    /// High, Middle or Low matches no case, so the request is dropped and its callback never runs.
    /// </summary>
    public void LoadAsset(string strBundlePath, string strBundleName, AssetCallBack callback,
                          LoadedWeight weight)
    {
        TaskInfo info = new TaskInfo();
        info = new TaskInfo();
        info.mstrBundlePath = strBundlePath;
        info.mstrBundleName = strBundleName;
        info.mCall = callback;
        switch (weight)
        {
            case LoadedWeight.High:
                mHighLoadingList.Enqueue(info);
                break;
            case LoadedWeight.Middle:
                mMiddleLoadingList.Enqueue(info);
                break;
            case LoadedWeight.Low:
                mLowLoadingList.Enqueue(info);
                break;
        }
    }

    public void UpdateLoadABNumPerFrame(params object[] args)
    {
        // Casts args[0] through int to GameQuality; HIGH gives 15 slots and every other value
        // gives 10.
        GameQuality lq = (GameQuality) ((int) args[0]);
        switch (lq)
        {
            case GameQuality.HIGH:
                miMaxLoader = 15;
                break;
            case GameQuality.MIDDLE:
                miMaxLoader = 10;
                break;
            case GameQuality.LOW:
                miMaxLoader = 10;
                break;
            default:
                miMaxLoader = 10;
                break;
        }
    }

    /// <summary>
    /// Loads one asset from a bundle that is already loaded: it blocks when BundleManager.loadSync
    /// is set and uses a coroutine otherwise. An exception caught here is logged and the callback
    /// receives null.
    /// </summary>
    public void LoadObject(AssetBundle ab, string assetPath, AssetCallBack callback)
    {
        try
        {
            if (BundleManager.loadSync)
            {
                LoadOneSync(ab, assetPath, callback);
            }
            else
            {
                StartCoroutine(LoadOneAsync(ab, assetPath, callback));
            }
        }
        catch (System.Exception e)
        {
            if (callback != null)
            {
                callback(null);
            }
            LogSystem.LogError(e.ToString());
        }
    }

    void LoadOneSync(AssetBundle ab, string assetPath, AssetCallBack callback)
    {
        Object obj = ab.LoadAsset(assetPath);
        if (callback != null)
        {
            callback(obj);
        }
    }

    IEnumerator LoadOneAsync(AssetBundle ab, string assetPath, AssetCallBack callback)
    {
        AssetBundleRequest abr = ab.LoadAssetAsync(assetPath);
        yield return abr;
        if (abr.isDone)
        {
            Object o = abr.asset;
            // A missing asset is logged, but the callback still runs and receives null.
            if (o == null)
            {
                LogSystem.LogError("Can not load asset :" + assetPath + " from bundle:" + ab.name);
            }
            if (callback != null)
            {
                callback(o);
            }
        }
    }
}
