/*
 * Downloads the remote version JSON, parses it into VersionData, copies its versions and URLs into
 * Config's static fields, and reports success or failure through onFinish. LoadConfigText does the
 * fetching: it tries each URL in turn with a timeout and hands the first non-empty body to its
 * callback. If every URL fails, it asks the user to quit or retry the whole list. A value of "0"
 * for the ALL, RVL or app version means the local value is kept.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
public class VersionUpdater : MonoBehaviour
{
    private float overTimer;
    private float allOverTimer;

    public class VersionData
    {
        public string libVersion;
        public string allVersion;
        public string rvlVersion;
        public string lvlVersion;
        public string appVersion;
        public string resUrl;
        public string appUrl;
        public string reviewVersion;
        public string serversUrl;
        public string noticeUrl;
        public string profileUrl;
        public string headUploadPicUrl;
        public string headDownloadPicUrl;
        public string headReportPicUrl;
        public string disableAssetRepair;

        /// <summary>
        /// LitJson maps keys onto the same-named string fields; any parse exception is swallowed
        /// and reported as false, with data left null.
        /// </summary>
        public static bool TryParseFromJson(String json, out VersionData data)
        {
            data = null;
            try
            {
                data = JsonMapper.ToObject<VersionData>(json);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

    public IEnumerator LoadVersionData(Action<bool> onFinish)
    {
        String json = null;
        string url = string.Empty;
		url = Config.bdmConfig;
        if (Config.configLoadFrom != global::ConfigLoadFrom.Local)
        {
            // For remote loads the package id and version code are appended: base "B", package "P"
            // and code 12 give "B/P?v=12". The sim values replace the real ones when
            // usePlatformObject is set.
            url = string.Format("{0}/{1}?v={2}", url, Config.usePlatformObject ? Config.simPackageName : Application.bundleIdentifier, Config.usePlatformObject ? Config.simVersionCode : Config.packageInfo.versionCode);
        }

        Exception err = null;
        GuideUI.ShowProgressInfo("LoadVersionData");
        // The callback runs only on a successful download, so if the user chooses to quit, both
        // err and json stay null.
        yield return StartCoroutine(LoadConfigText(new string[] { url}, (txt, e) =>
        {
            if (e != null)
            {
                LogSystem.LogErrorFormat("Load Version.json Error:{0}", e.ToString());
            }
            else
            {
                json = txt;
            }
            err = e;
        }));
        VersionData config;
        if (err!= null||!VersionData.TryParseFromJson(json, out config))
        {
            onFinish(false);
            yield break;
        }
        // An empty lvlVersion means 0. Any other non-empty value here, and any version below other
        // than "0", must be an integer or Int32.Parse throws. For example, allVersion "0" keeps
        // lastALLVersion, while "15" sets 15.
        Config.remotedLVLVersion = string.IsNullOrEmpty(config.lvlVersion) ? 0 : System.Int32.Parse(config.lvlVersion);
        Config.remotedALLVersion = (config.allVersion == "0") ? Config.lastALLVersion : Int32.Parse(config.allVersion);
        Config.remotedRVLVersion = (config.rvlVersion ==  "0") ? Config.lastRVLVersion : Int32.Parse(config.rvlVersion);
        Config.remotedAppVersionCode = (config.appVersion == "0") ? Config.packageInfo.versionCode : Int32.Parse(config.appVersion);
        Config.appUrl = config.appUrl;
        Config.reviewVersion = config.reviewVersion;
        Config.mstrCustomInfoUrl = Config.GetStreamedUrl("Config/CustomInfo.json");
        Config.mstrProtocolUrl = Config.GetStreamedUrl("Config/Protocol.xml");
        Config.mstrProfileUrl = config.profileUrl;
        Config.mstrRemotedABRootUrl = config.resUrl;
        // Only the exact lowercase string "true" disables asset repair.
        Config.disableAssetRepair = config.disableAssetRepair == "true";
        Config.mstrHeadUploadPicUrl = config.headUploadPicUrl;
        Config.mstrHeadDownloadPicUrl = config.headDownloadPicUrl;
        Config.mstrHeadReportPicUrl = config.headReportPicUrl;
        // In local config mode the notice and server lists point at the streamed copies instead of
        // the remote URLs.
        if (Config.configLoadFrom == global::ConfigLoadFrom.Local)
        {
            Config.mstrNoticeUrl = Config.GetStreamedUrl("Config/Notice.json");
            Config.mstrServersUrl = Config.GetStreamedUrl("Config/Server.json");
        }
        else
        {
            Config.mstrNoticeUrl = config.noticeUrl;
            Config.mstrServersUrl = config.serversUrl;
        }

        onFinish(true);
    }

    IEnumerator LoadConfigText(string[] urls, Action<string, Exception> cb, Encoding encoding = null)
    {
        if (encoding == null)
        {
            encoding = Encoding.UTF8;
        }
        Exception err = null;

        const float TIMEOUT = 30;

        while (true)
        {
            // URLs are tried in order. The first one with a non-empty body ends the loop;
            // otherwise err ends up holding only the last URL's failure.
            for (int i = 0; i < urls.Length; i++)
            {
                String url = urls[i];
                String txt = null;
                err = null;

                if (url.StartsWith("http://"))
                {
                    if (url.Contains("?"))
                        url = FileUtils.StringBuilder(url, "&", "x=", DateTime.Now.Ticks.ToString());
                    else
                        url = FileUtils.StringBuilder(url, "?", "x=", DateTime.Now.Ticks.ToString());
                }
                LogSystem.Log(">> Start Http Request:", url);
                WWW w3 = new WWW(url);
                float tmr = 0;
                // Waits frame by frame for up to 30 seconds of accumulated frame time; a timed-out
                // request is disposed and counted as an error.
                while (!w3.isDone && tmr < TIMEOUT)
                {
                    yield return null;
                    tmr += Time.deltaTime;
                }
                if (!string.IsNullOrEmpty(w3.error) || tmr >= TIMEOUT)
                {
                    err = new Exception("www error: " + url + " what :\n" + w3.error);
                    w3.Dispose();
                    continue;
                }
                if (w3.bytes == null || w3.bytes.Length == 0)
                {
                    err = new Exception("www got empty data: " + url + " what :\n" + w3.error);
                    w3.Dispose();
                    continue;
                }
                txt = encoding.GetString(w3.bytes);
                w3.Dispose();
                cb(txt, err);
                break;
            }

            // When every URL has failed, a two-button dialog lets the user quit (choice 0) or
            // restart the whole URL list.
            if (err != null)
            {
                /// 如果下载错误 
                int choose = 0;
                yield return SystemPrompt.WaitMessageBox(2, Config.GetUdpateLangage("GameDataAnomalies"), Config.GetUdpateLangage("ExitBtn"), Config.GetUdpateLangage("ReTryBtn"), c => choose = c);
                if (choose == 0)
                {
                    OnErrorQuit();
                    yield break;
                }
                else
                {
                    continue;
                }
            }

            yield break;
        }
    }

    void OnErrorQuit()
    {
        Application.Quit();
    }
}
