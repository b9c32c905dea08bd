/*
 * Loads assets from Resources and spreads queued requests over frames. Load queues a path with its
 * callback and merges callbacks for a path that is already waiting. Update then handles up to
 * maxLoader queued paths per frame, pushes each asset it finds into CacheObjects and calls every
 * callback. Outside play mode, Load skips the queue and loads at once. The queue is static, so all
 * instances share it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalResourceLoader : MonoBehaviour
{
    private class LocalResourceInfo
    {
        public string resourcePath;
        public List<AssetCallBack> callBacks;

        public void Dispose()
        {
            resourcePath = string.Empty;
            callBacks.Clear();
        }
    }

    /// <summary>
    /// Example: with 15 requests queued, Update handles 10 this frame and 5 the next.
    /// </summary>
    private static int maxLoader = 10;

    private static List<LocalResourceInfo> localResourceList = new List<LocalResourceInfo>();

    private void Update()
    {
        if (localResourceList.Count > 0)
        {
            int index = 0;
            // Each handled item is removed at i and i is stepped back, so every pass takes the
            // current head of the list, in queue order.
            for (int i = 0; i < localResourceList.Count; ++i)
            {
                index++;

                if (index > maxLoader)
                    break;

                LocalResourceInfo tempInfo = localResourceList[i];
                localResourceList.RemoveAt(i);
                --i;
                LoadAsset(tempInfo);
                // Clearing the callbacks after they have run stops the merged list from firing
                // twice.
                tempInfo.Dispose();
                tempInfo = null;
            }
        }
    }

    /// <summary>
    /// Pending requests are dropped and their callbacks are never called.
    /// </summary>
    void OnDestroy()
    {
        localResourceList.Clear();
    }

    /// <summary>
    /// After the error is logged, the callbacks still run for a missing asset and receive null.
    /// </summary>
    private static void LoadAsset(LocalResourceInfo tempInfo)
    {
        string fullPath = UtilTools.StringBuilder(AssetDefine.AssetDataLoadPrefix, tempInfo.resourcePath);
        Object asset = Resources.Load(tempInfo.resourcePath);
        if (asset != null)
            CacheObjects.PushCache(tempInfo.resourcePath, asset);
        else
            LogSystem.LogError(string.Format("{0} not found, please check again !", tempInfo.resourcePath));
        if (tempInfo.callBacks != null)
        {
            for (int i = 0; i < tempInfo.callBacks.Count; i++)
            {
                if (tempInfo.callBacks[i] != null)
                {
                    tempInfo.callBacks[i]( asset, tempInfo.resourcePath );
                }
            }
        }
    }

    private static void LoadAsset(string resourcePath, AssetCallBack callback)
    {
        string fullPath = UtilTools.StringBuilder(AssetDefine.AssetDataLoadPrefix, resourcePath);
        Object asset = Resources.Load(resourcePath);
        if (asset != null)
            CacheObjects.PushCache(resourcePath, asset);
        else
            LogSystem.LogError(string.Format("{0} not found, please check again !", resourcePath));

        if (callback != null)
        {
            callback( asset, resourcePath );
        }
    }

    /// <summary>
    /// An empty path or a null callback is rejected with a log message, and nothing is called back.
    /// </summary>
    public static void Load(string resourcepath, AssetCallBack callback)
    {
        if (string.IsNullOrEmpty(resourcepath) || callback == null)
        {
            LogSystem.Log("Resource load info is not enough!");
            return;
        }

        if (!Application.isPlaying)
        {
            LoadAsset(resourcepath, callback);
            return;
        }

        LocalResourceInfo info = new LocalResourceInfo();
        int temp = Contains(resourcepath);
        if (temp == -1)
        {
            info.resourcePath = resourcepath;
            info.callBacks = new List<AssetCallBack>();
            info.callBacks.Add(callback);
            localResourceList.Add(info);
        }
        else
        {
            // A path that is already queued gains one more callback instead of a second entry, so
            // it is loaded only once.
            info = localResourceList[temp];
            info.callBacks.Add(callback);
            localResourceList[temp] = info;
        }
    }

    /// <summary>
    /// A linear search by exact, case-sensitive match that returns the queue index or -1.
    /// </summary>
    private static int Contains(string pResourcePath)
    {
        for (int i = 0; i < localResourceList.Count; ++i)
        {
            if (localResourceList[i].resourcePath.Equals(pResourcePath))
            {
                return i;
            }
        }
        return -1;
    }

    public static void RemoveLoadingResourceList()
    {
        localResourceList.Clear();
    }

    void OnApplicationQuit()
    {
    }
}
