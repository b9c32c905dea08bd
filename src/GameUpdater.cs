/*
 * Checks for and applies game content updates as Unity coroutines. StartUpdate runs UpdateABs when
 * the cached bundle version list (RVL) is stale, then UpdateALLFile when the ALL file version
 * changed, and reports the outcome through its callback. The shared lastError field carries
 * failures between these steps, and StartUpdate checks it after each one. Every download goes
 * through LoadWWWData, which queues work on the GameLoader created in Awake. After a failed
 * download, a GuideUI box offers retry, which re-runs the failing coroutine, or exit, which quits
 * the application.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using UnityEngine.Networking;

public class GameUpdater : MonoBehaviour
{
    public string mstrSourceVersion = string.Empty;
    public Dictionary<string, VersionAssetData> mSourceVersions = new Dictionary<string, VersionAssetData>();

    public string mstrSrcInstallVersion = string.Empty;
    public string mstrDestInstallVersion = string.Empty;

    public string mstrDestVersion = string.Empty;
    public Dictionary<string, VersionAssetData> mDestVersions = new Dictionary<string, VersionAssetData>();

    private GameLoader mGameLoader = null;

    /// <summary>
    /// Shared error channel for the coroutines: written by UpdateALLFile, LoadRemotedRVL and the
    /// download finish callback, and read by StartUpdate through GetLastError.
    /// </summary>
    string lastError = null;

    /// <summary>
    /// Returns null when the cached RVL for the remote version does not exist. Otherwise, each
    /// child of the document's first node maps its Id to "Asset.Patch"; for example, Asset
    /// "ui/main" with Patch "3" gives "ui/main.3". A duplicate Id makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> loadNewestABIDMap()
    {
        string path = Config.GetCachedRVLPath(Config.remotedRVLVersion);
        if (!File.Exists(path))
        {
            return null;
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();
        XmlDocument xml = new XmlDocument();
        xml.Load(path);
        foreach (XmlElement e in (xml.FirstChild.ChildNodes))
        {
            string patch = e.GetAttribute("Patch");
            string id = e.GetAttribute("Id");
            string asset = e.GetAttribute("Asset");
            dict.Add(id, string.Format("{0}.{1}", asset, patch));
        }
        return dict;
    }

    /// <summary>
    /// True only when both the installed package version and the given version are non-empty and
    /// exactly equal, using ordinal, case-sensitive comparison.
    /// </summary>
    public bool IsVerifyVersion(string strRemoteVersion)
    {
        if (string.IsNullOrEmpty(Config.packageInfo.versionName))
        {
            return false;
        }

        if (string.IsNullOrEmpty(strRemoteVersion))
        {
            return false;
        }

        if (strRemoteVersion.Equals(Config.packageInfo.versionName))
        {
            return true;
        }

        return false;
    }

    public delegate void GameUpdaterCallBack();

    void Awake()
    {
        // LoadWWWData relies on this GameLoader, so Awake must run before any update coroutine
        // starts.
        mGameLoader = gameObject.AddComponent<GameLoader>();
    }

    public string GetLastError(){
        return lastError;
    }

    public IEnumerator StartUpdate( Action<bool> onFinish )
    {
        Debug.LogFormat("StartUpdate: last rvl version:{0} remoted rvl version:{1} last all version:{2} remoted all version:{3}", 
            Config.lastRVLVersion , Config.remotedRVLVersion ,
            Config.lastALLVersion , Config.remotedALLVersion) ;
        // A DLC package also refreshes bundles when the cached RVL for the remote version is
        // missing, even if both versions match.
        if (Config.lastRVLVersion != Config.remotedRVLVersion || (Config.packageInfo.isDLCPackage && !File.Exists(Config.GetCachedRVLPath(Config.remotedRVLVersion))))
        {
            yield return StartCoroutine(UpdateABs());
            if (!string.IsNullOrEmpty( GetLastError() )) {
                LogSystem.LogError(GetLastError());
                onFinish.Invoke(false);
                yield break;
            }
        }

        if (Config.lastALLVersion != Config.remotedALLVersion)
        {
            yield return StartCoroutine(UpdateALLFile());
            if (!string.IsNullOrEmpty( GetLastError() )) {
                LogSystem.LogError(GetLastError());
                onFinish.Invoke(false);
                yield break;
            }
        }

        // Reached only when neither step left a non-empty lastError.
        onFinish.Invoke(true);
    }

    IEnumerator UpdateALLFile()
    {
        string remotedUrl = Config.GetRemotedALLUrl(Config.remotedALLVersion);
        byte[] data = null;
        yield return StartCoroutine(LoadWWWData(remotedUrl, (bytes, err) => {
            // This overwrites any earlier value, so after a successful retry lastError is null
            // again and StartUpdate sees success.
            lastError = err;
            data = bytes;
        }, float.MaxValue));

        // Retry runs a fresh attempt and this one ends after it. Exit quits the application.
        if (!string.IsNullOrEmpty( lastError )) {
            // -1 means the user has not answered yet; the Retry button sets 1 and the Exit button
            // sets 0.
            int choose = -1;
            GuideUI guideUI = Instance.Get<GuideUI>();
            if( guideUI != null ){
                guideUI.ShowMsgBox(GuideUI.BoxType.DoubleBtn, Config.GetUdpateLangage("DownloadError"),Config.GetUdpateLangage("ReTryBtn"),Config.GetUdpateLangage("ExitBtn"), ()=>{ choose = 1;}, ()=>{ choose = 0;} );
            }

            while (choose < 0)
            {
                yield return null;
            }

            if (choose == 0)
            {
                OnErrorQuit();
            }
            else
            {
                yield return StartCoroutine(UpdateALLFile());
            }
            yield break;
        }

        try
        {
            // The new file is written before the old one is deleted, so an exception while writing
            // leaves the previous cached ALL file in place.
            string all = (data == null) ? string.Empty : Encoding.UTF8.GetString(data);
            if (BundleManager.IsValidAssetLoadConfig(all))
            {
                string path = Config.GetCachedALLPath(Config.remotedALLVersion);
                FileUtils.WriteBytes(path, data);
                // StartUpdate calls this only when the last and remote versions differ, so this
                // never deletes the file just written.
                if (File.Exists(Config.GetCachedALLPath(Config.lastALLVersion)))
                {
                    FileUtils.DeleteFile(Config.GetCachedALLPath(Config.lastALLVersion));
                }
            }
        }
        catch (Exception errException)
        {
            // Turning the exception into lastError makes StartUpdate report failure instead of
            // letting the coroutine throw.
            lastError = errException.ToString();
        }
    }

    IEnumerator UpdateABs()
    {
        ResourceVersionListInfo currRVL = null, newestRVL = null;
        //本地RVL
        yield return StartCoroutine(LoadLastestRVLFromLocalOrStream((rvl) => { currRVL = rvl; }));
        //服务器RVL
        yield return StartCoroutine(LoadRemotedRVL((rvl) => { newestRVL = rvl; }));

        // LoadRemotedRVL calls back only on success; on exit it has already set lastError, which
        // StartUpdate then reports.
        if (newestRVL == null)
        {
            LogSystem.LogError("Can not read remote rvl file, before update abs .");
            yield break;
        }

        LogSystem.Log("==> ab update start ... ");

        // Missing bundles whose DLC level is above the local level are skipped, but bundles
        // already on disk are counted whatever their level.
        int localDLCLevel = DLCManager.localDLCLevel;
        AssetDownloader.DownloadTask task = new AssetDownloader.DownloadTask();
        task.netAuthorization = AssetDownloader.UserNetworkAuthorization.Wifi;
        task.priority = AssetDownloader.DownloadPriority.Required;
        task.maxDLingSize = Mathf.Max( SystemSetting.multiThreadNum , 1);
        foreach (var kv in newestRVL.Differ(currRVL))
        {
            string abPath = Config.GetLocalABPath(kv.Key.Path);
            FileInfo ab = new FileInfo(abPath);
            // A bundle counts as present only if its file exists with no companion ".ing" file
            // next to it; present bundles go to AddBesedSize instead of the download queue.
            if (ab.Exists && !File.Exists(abPath + ".ing")){
                task.AddBesedSize(kv.Key);
            }
            else
            {
                if (localDLCLevel < kv.Key.DLC)
                    continue;

                task.AddTask(kv.Key);
                FileUtils.CreateDir(Path.GetDirectoryName(abPath));
                // Yields one frame each time the queue length reaches a multiple of 200 (200, 400,
                // ...), so long lists do not stall a frame.
                if( task.todoQueue.Count % 200 == 0 ){
                    yield return null;
                }
            }
        }
        
        if(task.todoQueue.Count > 0)
        {
            // The summed sizes are divided as bytes; for example, 52,428,800 gives 50.00 MB in the
            // prompt.
            float requireSize = ( task.totalSize + task.basedSize ) / ( 1024.0f * 1024 );
            LogSystem.LogFormat("==> ab update check completed, will download {0}(size:{1}MB) assets ... " , task.todoQueue.Count , requireSize);
            bool startDownload = false;
            GuideUI guideUI = Instance.Get<GuideUI>();
            if( guideUI != null ){
                Debug.Log("prompt download assets:"+requireSize );
                string content = string.Format(Config.GetUdpateLangage("promptisdownloadassets"),requireSize.ToString("F2"));
                guideUI.ShowInfo(Config.GetUdpateLangage("CheckUpdateFinish"));
                // On local-area connections the download starts at once. On other connections the
                // user must confirm, and Exit quits.
                if( PlatformUtils.networkReachability != NetworkReachability.ReachableViaLocalAreaNetwork )
                {
                guideUI.ShowMsgBox( GuideUI.BoxType.DoubleBtn , 
                    content ,
                    Config.GetUdpateLangage("DownLoadBtn"),Config.GetUdpateLangage("ExitBtn"),
                    ()=>{ startDownload = true;},OnErrorQuit );
                }
                else{
                    startDownload  = true;
                }
            }

            while(!startDownload)
                yield return null;

            AssetDownloader downloader = gameObject.GetOrAddComponent<AssetDownloader>();
            bool wait = true;
            task.onProcess = (float finish, float total) => {
                if(guideUI != null) {
                    guideUI.ShowProgressRate(finish, total);
                    guideUI.ShowInfo( string.Format("{0}{1} MB / {2} MB", Config.GetUdpateLangage("Downloading"), finish.ToString("F2"), total.ToString("F2")));
                }
            };
            // On error, the message is recorded and the retry box is shown. Retry moves failed
            // items back into the queue through TransforFailedsTodo and releases the wait. Success
            // releases the wait directly.
            task.onFinish = () => {
                if( task.error != AssetDownloader.DownloadTask.Error.None ){
				    lastError = "Error At Download Assets:" + task.errorMsg;
                    LogSystem.LogError(lastError);
                    task.CleanError();

                    if(guideUI != null)
                    {
                        guideUI.ShowMsgBox(GuideUI.BoxType.DoubleBtn, Config.GetUdpateLangage("DownloadError") , Config.GetUdpateLangage("ReTryBtn"),Config.GetUdpateLangage("ExitBtn"), ()=>{ task.TransforFailedsTodo();  wait = false; }, OnErrorQuit );
                    }
                }
                else{
                    wait = false;
                }
            };
            
            // Each pass clears lastError, so an error from a failed attempt that was then retried
            // successfully does not reach StartUpdate. The loop repeats while queued items remain.
            do{
                wait = true;
                lastError = string.Empty;
                downloader.StartTask(task);
                while(wait)
                    yield return null;
            }while( task.todoQueue.Count > 0 );
        }

        // The new RVL is saved only after all downloads finish, so the next run's local list
        // matches the bundles on disk.
        LogSystem.Log("==> ab update finish, updating rvl file... ");
        string rvlpath = Config.GetCachedRVLPath(Config.remotedRVLVersion);
        FileUtils.CreateDir( Path.GetDirectoryName(rvlpath) );
        newestRVL.Save(rvlpath);
        // The version check keeps this from deleting the file just saved when both versions are
        // equal, as on the DLC path.
        if( Config.lastRVLVersion != Config.remotedRVLVersion && File.Exists( Config.GetCachedRVLPath(Config.lastRVLVersion) ) )
        {
            FileUtils.DeleteFile(Config.GetCachedRVLPath(Config.lastRVLVersion));
        }
        LogSystem.Log("==> ab update finish.");
    }

    /// <summary>
    /// Prefers the cached RVL for the last version and otherwise reads the streamed copy. Download
    /// errors are ignored here, and the callback is invoked in both cases.
    /// </summary>
    IEnumerator LoadLastestRVLFromLocalOrStream( Action<ResourceVersionListInfo> onFinish )
    {
        string cachedRVL = Config.GetCachedRVLPath(Config.lastRVLVersion);
        ResourceVersionListInfo rvl = null;
        if( File.Exists( cachedRVL ) ){
            rvl = ResourceVersionListInfo.LoadFromXmlText( File.ReadAllText(cachedRVL) );
        }else{
            cachedRVL = Config.GetStreamedRVLUrl(Config.lastRVLVersion);
            byte[] data = null;
            yield return StartCoroutine(LoadWWWData(cachedRVL, (d, e) => { data = d; } , float.MaxValue ));
            rvl = ResourceVersionListInfo.LoadFromXmlText(data == null ? null : Encoding.UTF8.GetString(data));
        }
        onFinish(rvl);
    }


    IEnumerator LoadRemotedRVL( Action<ResourceVersionListInfo> onFinish )
    {
        string remotedRVL = Config.GetRemotedRVLUrl(Config.remotedRVLVersion);
        Debug.Log("remotedRVL:"+remotedRVL);
        ResourceVersionListInfo rvl = null;
        byte[] data = null;
        yield return StartCoroutine(LoadWWWData(remotedRVL, (d, e) => { data = d;} , float.MaxValue ));
        rvl = ResourceVersionListInfo.LoadFromXmlText( data == null ? null : Encoding.UTF8.GetString(data) );
        if( rvl == null )
        {
            int choose = -1;
            GuideUI guideUI = Instance.Get<GuideUI>();
            if( guideUI != null ){
                guideUI.ShowMsgBox(GuideUI.BoxType.DoubleBtn,  Config.GetUdpateLangage("CheckUpdateError"),Config.GetUdpateLangage("ReTryBtn"),Config.GetUdpateLangage("ExitBtn"), ()=>{ choose = 1;}, ()=>{ choose = 0;} );
            }

            while (choose < 0)
            {
                yield return null;
            }

            if (choose == 0)
            {
                OnErrorQuit();
            }
            else
            {
                // The nested call receives the same callback and invokes it on success, so this
                // call returns without calling it again.
                yield return StartCoroutine(LoadRemotedRVL(onFinish));
                yield break;
            }

            // On Exit the callback is not invoked, so the caller's remote RVL stays null.
            lastError = "Can not load Remote RVL file:" + remotedRVL;
            yield break;
        }
        onFinish(rvl);
    }

    IEnumerator LoadWWWData(string url,  Action<byte[], string> result, float timeout= float.MaxValue )
    {
        bool wait = true;
        string err = null;
        byte[] data = null;

        // Both callbacks clear wait. The error callback leaves data null, so result receives null
        // bytes together with the error text.
        mGameLoader.AddLoadTask(url, (WWW w3fin) => { wait = false; err = w3fin.error; data = w3fin.bytes;},
            (WWW w3err) => { wait = false; err = w3err.error; });

        while (wait || timeout < 0f)
        {
            timeout -= Time.fixedTime;
            yield return null;
        }

        result(data, err);
    }

    void OnErrorQuit()
    {
        Application.Quit();
     }

}
