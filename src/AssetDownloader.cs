using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads the bundles of a <see cref="DownloadTask"/> from the resource server
/// (Config.GetRemotedABUrl) into the local bundle folder (Config.GetLocalABPath), up to
/// maxDLingSize at a time. While a bundle is on its way a "&lt;path&gt;.ing" file marks it as
/// unfinished. A bundle whose size or MD5 does not match its version entry counts as failed.
/// </summary>
public class AssetDownloader : MonoBehaviour
{
    public enum DownloadPriority
    {
        Silence,
        Necessory,
        Required,
    }

    public enum DownloadController
    {
        None,
        Pause,
        Cancel,
    }

    public enum UserNetworkAuthorization
    {
        None,
        Wifi,
        Cellular,
    }

    public enum DLError
    {
        None,
        Network,
        Verify,
        IO,
        Canceled,
    }

    public class DownloadTask
    {
        /// <summary>Same values as <see cref="DLError"/>, under the task.</summary>
        public static class Error
        {
            public const DLError None = DLError.None;
            public const DLError Network = DLError.Network;
            public const DLError Verify = DLError.Verify;
            public const DLError IO = DLError.IO;
            public const DLError Canceled = DLError.Canceled;
        }

        public Queue<VersionAssetData> todoQueue = new Queue<VersionAssetData>();
        public List<VersionAssetData> failedList = new List<VersionAssetData>();
        public object tag;
        public DownloadPriority priority = DownloadPriority.Silence;
        public DownloadController controller = DownloadController.None;
        public UserNetworkAuthorization netAuthorization = UserNetworkAuthorization.None;
        public int maxDLingSize = 1;
        public bool downloading;
        /// <summary>Bytes to download (queued bundles), bytes done of them, bytes already on disk.</summary>
        public long totalSize;
        public long finishedSize;
        public long basedSize;
        public DLError error = DLError.None;
        public string errorMsg = string.Empty;

        public Action onStart;
        /// <summary>Megabytes done and in all (including those already on disk).</summary>
        public Action<float, float> onProcess;
        public Action<bool, VersionAssetData> onFinishOne;
        public Action onFinish;

        public void AddTask(VersionAssetData data)
        {
            todoQueue.Enqueue(data);
            totalSize += data.Size;
        }

        /// <summary>Counts a bundle that is already on disk.</summary>
        public void AddBesedSize(VersionAssetData data)
        {
            basedSize += data.Size;
        }

        public void CleanError()
        {
            error = DLError.None;
            errorMsg = string.Empty;
        }

        /// <summary>Queues the failed bundles again.</summary>
        public void TransforFailedsTodo()
        {
            foreach (VersionAssetData data in failedList)
            {
                finishedSize -= data.Size;
                todoQueue.Enqueue(data);
            }
            failedList.Clear();
        }

        internal void Fail(VersionAssetData data, DLError err, string msg)
        {
            failedList.Add(data);
            error = err;
            errorMsg = msg;
        }
    }

    /// <summary>Starts downloading the task's queue; its callbacks report progress and the end.</summary>
    public void StartTask(DownloadTask task)
    {
        if (task == null || task.downloading) return;
        task.downloading = true;
        StartCoroutine(Run(task));
    }

    IEnumerator Run(DownloadTask task)
    {
        if (task.onStart != null) task.onStart();
        List<KeyValuePair<VersionAssetData, WWW>> loading = new List<KeyValuePair<VersionAssetData, WWW>>();
        while (task.todoQueue.Count > 0 || loading.Count > 0)
        {
            while (task.controller == DownloadController.None && task.todoQueue.Count > 0 && loading.Count < Mathf.Max(task.maxDLingSize, 1))
            {
                VersionAssetData data = task.todoQueue.Dequeue();
                string local = Config.GetLocalABPath(data.Path);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    File.WriteAllBytes(local + ".ing", new byte[0]);
                }
                catch (Exception e)
                {
                    Finish(task, data, DLError.IO, e.Message);
                    continue;
                }
                loading.Add(new KeyValuePair<VersionAssetData, WWW>(data, new WWW(Config.GetRemotedABUrl(data.Path))));
            }
            if (loading.Count == 0) break;

            yield return null;

            long inFlight = 0;
            for (int i = loading.Count - 1; i >= 0; i--)
            {
                VersionAssetData data = loading[i].Key;
                WWW www = loading[i].Value;
                if (!www.isDone)
                {
                    inFlight += (long)(www.progress * data.Size);
                    continue;
                }
                loading.RemoveAt(i);
                if (!string.IsNullOrEmpty(www.error))
                    Finish(task, data, DLError.Network, www.url + " " + www.error);
                else
                    Save(task, data, www.bytes);
                www.Dispose();
            }
            if (task.onProcess != null)
            {
                const float mb = 1024f * 1024f;
                task.onProcess((task.basedSize + task.finishedSize + inFlight) / mb, (task.basedSize + task.totalSize) / mb);
            }
        }
        if (task.controller != DownloadController.None && task.error == DLError.None)
        {
            task.error = DLError.Canceled;
            task.errorMsg = task.controller.ToString();
        }
        task.downloading = false;
        if (task.onFinish != null) task.onFinish();
    }

    void Save(DownloadTask task, VersionAssetData data, byte[] bytes)
    {
        if (bytes == null || (data.Size > 0 && bytes.Length != data.Size) || !Md5Matches(data.Md5, bytes))
        {
            data.bLoadError = true;
            Finish(task, data, DLError.Verify, data.Name + " failed its check");
            return;
        }
        string local = Config.GetLocalABPath(data.Path);
        try
        {
            File.WriteAllBytes(local, bytes);
            File.Delete(local + ".ing");
        }
        catch (Exception e)
        {
            Finish(task, data, DLError.IO, e.Message);
            return;
        }
        data.bLoadError = false;
        Finish(task, data, DLError.None, null);
    }

    static void Finish(DownloadTask task, VersionAssetData data, DLError err, string msg)
    {
        task.finishedSize += data.Size;
        if (err != DLError.None)
        {
            task.Fail(data, err, msg);
            LogSystem.LogWarning("AssetDownloader", msg);
        }
        if (task.onFinishOne != null) task.onFinishOne(err == DLError.None, data);
    }

    /// <summary>The version list writes the MD5 as upper-case hex, with or without leading zeros per byte.</summary>
    static bool Md5Matches(string md5, byte[] bytes)
    {
        if (string.IsNullOrEmpty(md5)) return true;
        byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(bytes);
        StringBuilder padded = new StringBuilder(), plain = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            padded.Append(hash[i].ToString("X2"));
            plain.Append(hash[i].ToString("X"));
        }
        return string.Equals(md5, padded.ToString(), StringComparison.OrdinalIgnoreCase)
            || string.Equals(md5, plain.ToString(), StringComparison.OrdinalIgnoreCase);
    }
}
