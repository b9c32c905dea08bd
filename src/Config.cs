using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using GameDataEditor.MiniJSON;

public class Config
{
    public static string sceneABPath = string.Empty;
    public static string LaunchName = "Launch";

    public static bool bGameInitFailed = false;

    public static bool isNorLogin = false;
    public static bool isChangeRole = false;
    public const int minRunMemory = 200;
    public const int minUpdateMemory = 100;
    public const int minGLRunMemory = 360;
    public const int minGLUpdateMemory = 160;

    public class HttpInfoList
    {
        public List<HttpInfo> httpInfoList;
    }

    public class HttpInfo
    {
        public string Key;
        public string Value;
    }

    public struct PackageInfo
    {
        public int rvl;
        public int all;
        public int dlc;
        public int versionCode;
        public string versionName;

        public bool isDLCPackage
        {
            get
            {
                return dlc < 80;
            }
        }
    }

    public const string KeyUserName = "UserName";
    public const string KeyPassword = "Password";
    public const string KeyServerIP = "ServerIP";
    public const string KeyServerName = "ServerName";
    public const string KeyRoleName = "KeyRoleIndex";
    public const string KeyForgeQuality = "KeyForgeQuality";
    public const string KeyChatChannelState = "KeyChatChannelState";
    public const string KeyBorderBattleState = "KeyBorderBattleState";
    public const string KeyPlunderBattleState = "KeyPlunderBattleState";
    public const string KeyAreaBattleState = "KeyAreaBattleState";
    public const string KeyAsuraBattleState = "KeyAsuraBattleState";
    public const string KeyGuildShopLevel = "KeyGuildShopLevel";
    public const string KeyAuctionTime = "KeyAuctionTime";
    public const string KeyPowerNotice = "KeyPowerNotice";
    public const string KeyPowerNoticeTime = "KeyPowerNoticeTime";
    public const string KeyWelfRedPointTime = "KeyWelfRedPointTime";
    public const string KeyDeathGift = "KeyDeathGift";
    public const string KeyFirstInTianYiCity = "KeyFirstInTianYiCity";

    public static PackageInfo packageInfo;
    public static string channel;
    public static long envId;
    public static long gameId;
    public static ServerInfo mCurServerInfo;

    public static ConfigLoadFrom configLoadFrom { get; private set; }
    public static AssetLoadFrom assetLoadFrom { get; private set; }
    public static ResourceUpdateMethod resourceUpdateMethod { get; private set; }

    public static string strNoticeName = "Notice.xml";

    // 初始配置
    public static string loginConfig = "Config/Login.xml";
    public static string customInfoConfig = "Config/CustomInfo.json";
    public static string serverConfig = "Config/Server.json";
    public static string noticeConfig = "Config/Notice.xml";

    public static bool mbEditorRes = true;
    public static bool mbDynamicRes = true;
    public static bool mbMd5 = false;

    public static bool bEditor
    {
        get
        {
#if UNITY_EDITOR
            return true;
#else
            return false;
#endif
        }
    }

    public static bool bAndroid
    {
        get
        {
#if UNITY_ANDROID
            return true;
#else
            return false;
#endif
        }
    }

    public static bool bIPhone
    {
        get
        {
#if UNITY_IPHONE && !UNITY_ANDROID
            return true;
#else
            return false;
#endif
        }
    }

    public static bool bWin
    {
        get
        {
#if UNITY_STANDALONE_WIN
            return true;
#else
            return false;
#endif
        }
    }

    public static bool bMac
    {
        get
        {
#if UNITY_STANDALONE_OSX
            return true;
#else
            return false;
#endif
        }
    }

    //资源地址
    public static bool mbUpdateRes = false;
    // appurl
    public static string appUrl = String.Empty;
    
    public static Dictionary<string, string> mDictUpdaterHttp = new Dictionary<string, string>();
    public static Dictionary<int, string> mServerGroupDic = new Dictionary<int, string>();
    public static List<ServerInfo> mDictServerList = new List<ServerInfo>();
    public static Dictionary<string, string> mWordsDict = new Dictionary<string, string>();

    public static string mstrServerNotice = String.Empty;
    public static string mstrProtocol = String.Empty;

    public static string assetbundleDirName = "ABVersions";
    public static string mstrLocalRootPath = String.Empty;
	public static string mstrStreamedRootPath = String.Empty;

	public static string bdmConfig = string.Empty;
	public static int bdmAppId = 0;
	public static int bdmChannelId = 0;

    public static bool useLoginLog = false;

	public static LogSystem.EnumLogLevel logLevel = default(LogSystem.EnumLogLevel);

    public static bool bLimitMemory = false;

    public static string mstrSourceResRootPath = String.Empty; //外部资源加载根目录
    public static string mstrStreamedABRootPath = String.Empty;
    public static string mstrRemotedABRootUrl = String.Empty;

    public static string reviewVersion = String.Empty;

    // This is a place for urls that we cannot get from manifest.
    public static string mstrNoticeUrl = String.Empty;
    public static string mstrServersUrl = String.Empty;
    public static string mstrCustomInfoUrl = String.Empty;
    public static string mstrProtocolUrl = String.Empty;
    public static string mstrProfileUrl = String.Empty;

    public static bool disableAssetRepair = false;

    public static string mstrHeadUploadPicUrl = String.Empty;
    public static string mstrHeadDownloadPicUrl = String.Empty;
    public static string mstrHeadReportPicUrl = String.Empty;

    public static string ucServerIP = String.Empty;
    public static string groupId = String.Empty;

    public static bool usePlatformObject = false;

    public static bool useWriteListLogin = false;

    public static string simPackageName = string.Empty;
    public static int simVersionCode = -1;

    private static string ucServerIPStr = "{ucServerIP}";
    private static string channelIdStr = "{channelId}";
    private static string nspIdStr = "{nspId}";
    private static string envIdStr = "{envId}";

    public static bool mbVerifyVersion
    {
        get
        {
            if (String.IsNullOrEmpty(packageInfo.versionName))
            {
                return false;
            }
            if (String.IsNullOrEmpty(reviewVersion))
            {
                return false;
            }
            return packageInfo.versionName == reviewVersion;
        }
    }

    public static T OfEnum<T>(string name)
    {
        Type type = typeof(T);
        if (type.IsEnum)
        {
            string[] names = Enum.GetNames(type);
            for (int i = 0; i < names.Length; ++i)
            {
                if (names[i] == name)
                {
                    return (T)(Enum.GetValues(type)).GetValue(i);
                }
            }
        }
        return default(T);
    }

    public static bool Init(string platformConfig)
    {
        mstrLocalRootPath = Application.persistentDataPath;

        mstrStreamedRootPath = Application.streamingAssetsPath;
        mstrStreamedABRootPath = Path.Combine(mstrStreamedRootPath, assetbundleDirName);
            
        JsonData platformJson = PlatformUtils.GetPlatformConfig(platformConfig);
        IDictionary platformDict = platformJson;
        if (platformDict.Contains("assetLoadFrom"))
        {
            assetLoadFrom = OfEnum<AssetLoadFrom>((string)platformJson["assetLoadFrom"]);
        }
        if (platformDict.Contains("configLoadFrom"))
        {
            configLoadFrom = OfEnum<ConfigLoadFrom>((string)platformJson["configLoadFrom"]);
        }
        if (platformDict.Contains("resourceUpdateMethod"))
        {
            resourceUpdateMethod = OfEnum<ResourceUpdateMethod>((string)platformJson["resourceUpdateMethod"]);
        }
        if (platformDict.Contains("useLoginLog"))
        {
            useLoginLog = (string)platformJson["useLoginLog"] == "true";
        }

        if (assetLoadFrom != AssetLoadFrom.Resource)
        {
            lastALLVersion = Mathf.Max(PlatformUtils.LastCachedABVersion("all"), PlatformUtils.LastStreamedABVersion("all"));
            lastRVLVersion = Mathf.Max(PlatformUtils.LastCachedABVersion("rvl"), PlatformUtils.LastStreamedABVersion("rvl"));
        }

        if (platformDict.Contains("logLevel"))
        {
			logLevel = (LogSystem.EnumLogLevel)int.Parse((string)platformJson["logLevel"]);
            LogSystem.mDebugLevel = logLevel;
        }
        if (platformDict.Contains("enableLimitMemory"))
        {
            bLimitMemory = (string)platformJson["enableLimitMemory"] == "true";
        }

        if (configLoadFrom == ConfigLoadFrom.Local)
        {
            bdmConfig = GetStreamedUrl("version.json");
        }
        else
        {
            bdmConfig = (string)platformJson["bdm"];
        }

        packageInfo = PlatformUtils.GetStreamedJsonConfig<PackageInfo>("package.json");

        return true;
    }

    public static bool Init(Platform platformObj)
    {
        mstrLocalRootPath = Application.persistentDataPath;

		mstrStreamedRootPath = Application.streamingAssetsPath;
        mstrStreamedABRootPath = Path.Combine(mstrStreamedRootPath, assetbundleDirName);

        assetLoadFrom = platformObj.assetLoadFrom;
        configLoadFrom = platformObj.configLoadFrom;
        resourceUpdateMethod = platformObj.resourceUpdateMethod;

        useLoginLog = platformObj.useLoginLog;

        if (assetLoadFrom != AssetLoadFrom.Resource)
        {
            lastALLVersion = Mathf.Max(PlatformUtils.LastCachedABVersion("all"), PlatformUtils.LastStreamedABVersion("all"));
            lastRVLVersion = Mathf.Max(PlatformUtils.LastCachedABVersion("rvl"), PlatformUtils.LastStreamedABVersion("rvl"));
        }

        logLevel = platformObj.logLevel;
        LogSystem.mDebugLevel = logLevel;
        
        bLimitMemory = platformObj.enableLimitMemory;

        if (configLoadFrom == ConfigLoadFrom.Local)
        {
            bdmConfig = GetStreamedUrl("version.json");
        }
        else
        {
            bdmConfig = platformObj.bdm;
        }

        packageInfo = PlatformUtils.GetStreamedJsonConfig<PackageInfo>("package.json");

        return true;
    }

    public static void SetHttpInfo(string content)
    {
        HttpInfoList list = PlatformUtils.GetJsonConfig<HttpInfoList>(content);
        foreach (HttpInfo info in list.httpInfoList)
        {
            if (info.Value.Contains(ucServerIPStr))
            {
                info.Value = info.Value.Replace(ucServerIPStr, ucServerIP);
            }
            if (mDictUpdaterHttp.ContainsKey(info.Key))
            {
                mDictUpdaterHttp[info.Key] = info.Value;
            }
            else
            {
                mDictUpdaterHttp.Add(info.Key, info.Value);
            }
        }
    }

    public static void SetProfileInfo(string content)
    {
        if (String.IsNullOrEmpty(content))
        { 
            return;
        }

        Dictionary<string, object> jsonObject = Json.Deserialize(content) as Dictionary<string, object>;
        if (jsonObject != null)
        {
            // 数据来自平台，是lua的number，所以要特殊处理
            ucServerIP = jsonObject["chargeUrl"] as string;
            groupId = jsonObject["group"] as string;

            channel = jsonObject["channel"] as string;
            gameId = (long)jsonObject["gameId"];
            envId = long.Parse((mbVerifyVersion ? jsonObject["env"] : jsonObject["testEnv"]).ToString());

            mstrNoticeUrl = mstrNoticeUrl.Replace(nspIdStr, groupId);
            mstrServersUrl = mstrServersUrl.Replace(channelIdStr, channel).Replace(envIdStr, envId.ToString());
        }
    }

    public static void SetServerList(string content)
    {
        if (String.IsNullOrEmpty(content))
            return;

        List<object> jsonObject = Json.Deserialize(content) as List<object>;
        if (jsonObject == null)
            return;

        mDictServerList.Clear();
        mServerGroupDic.Clear();

        for (int idx = 0; idx < jsonObject.Count; idx++)
        {
            Dictionary<string, object> group = jsonObject[idx] as Dictionary<string, object>;
            if (group != null)
            {
                int groupId = int.Parse(group["group"].ToString());
                string groupName = group["name"].ToString();
                List<object> servers = group["servers"] as List<object>;

                mServerGroupDic.Add(groupId, groupName);

                if (servers != null)
                {
                    for (int serverIdx = 0; serverIdx < servers.Count; serverIdx++)
                    {
                        Dictionary<string, object> jsonServerInfo = servers[serverIdx] as Dictionary<string, object>;
                        if (jsonServerInfo != null)
                        {
                            ServerInfo info = new ServerInfo();
                            info.ID = jsonServerInfo["id"].ToString();
                            info.Name = jsonServerInfo["name"].ToString();
                            info.IP = jsonServerInfo["ip"].ToString();
                            info.Port = int.Parse(jsonServerInfo["port"].ToString());
                            info.State = int.Parse(jsonServerInfo["state"].ToString());
                            info.Recommend = (bool)jsonServerInfo["recommend"] ? 1 : 0;
                            info.NewService = (bool)jsonServerInfo["new"] ? 1 : 0;
                            info.IsHttp = (bool)jsonServerInfo["charged"] ? 1 : 0;
                            info.AreaGroupId = groupId;
                            info.Sremark = jsonServerInfo.ContainsKey("description") ? jsonServerInfo["description"].ToString() : string.Empty;
                            info.serverId = jsonServerInfo.ContainsKey("serverId") ? jsonServerInfo["serverId"].ToString() : info.ID;

                            mDictServerList.Add(info);
                        }
                    }
                }
            }
        }
    }

    public static void SetWordsInfo(string strWords)
    {
        if (String.IsNullOrEmpty(strWords))
        {
            return;
        }

        string[] words = strWords.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; ++i)
        { 
            // 为了把配置表中的每行后面加等号的情况去掉
            string[] word = words[i].Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 2)
            {
                if (mWordsDict.ContainsKey(word[0]))
                {
                    LogSystem.Log("the key is echo in local file!!! please check the key = ", word[0]);
                }
                else
                {
                    word[1] = word[1].Replace("[n]", "\n");
                    mWordsDict[word[0]] = word[1];
                }
            }
        }
    }

    public static void SetServerNotice(string xmlString)
    {
        mstrServerNotice = xmlString;
    }

    public static void SetProtocol(string xmlString)
    {
        mstrProtocol = xmlString;
    }

    public static string GetStringHttpVal(string key)
    {
        if (mDictUpdaterHttp.ContainsKey(key))
        {
            return mDictUpdaterHttp[key];
        }

        return String.Empty;
    }
    public static string GetUdpateLangage(string strKey)
    {
        if (mWordsDict.ContainsKey(strKey))
        {
            return mWordsDict[strKey];
        }
        return strKey;
    }

    public static string GetMacAddress()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static void GetLocalLoginInfo(ref string mstrUserName, ref string mstrPassword, ref string mstrServerName, ref string mstrServerIp)
    {
        if (PlayerPrefs.HasKey(KeyUserName))
        {
            mstrUserName = PlayerPrefs.GetString(KeyUserName, String.Empty);
        }

        if (PlayerPrefs.HasKey(KeyPassword))
        {
            mstrPassword = PlayerPrefs.GetString(KeyPassword, String.Empty);
        }

        if (PlayerPrefs.HasKey(KeyServerName))
        {
            mstrServerName = PlayerPrefs.GetString(KeyServerName, String.Empty);
        }

        if (PlayerPrefs.HasKey(KeyServerIP))
        {
            mstrServerIp = PlayerPrefs.GetString(KeyServerIP, String.Empty);
        }
    }

    public static void SaveLocalLoginInfo(string mstrUserName, string mstrPassword, string mstrServerName, string mstrServerIp)
    {
        PlayerPrefs.SetString(KeyUserName, mstrUserName);
        // The password is not kept on the device; one saved earlier is removed.
        PlayerPrefs.DeleteKey(KeyPassword);
        PlayerPrefs.SetString(KeyServerName, mstrServerName);
        PlayerPrefs.SetString(KeyServerIP, mstrServerIp);
    }

    public static void SaveRoleName(string roleName)
    {
         PlayerPrefs.SetString(KeyRoleName, roleName);
         PlayerPrefs.SetInt(roleName + "ShowHeadInteractiveIcon", 1);
    }

    public static void GetRoleName(ref string roleName)
    {
        roleName = PlayerPrefs.GetString(KeyRoleName, String.Empty);
    }

    public static void SaveForgeQuality(int quality)
    {
        PlayerPrefs.SetInt(KeyForgeQuality, quality);
    }

    public static int GetForgeQuality()
    {
        return PlayerPrefs.GetInt(KeyForgeQuality, 0);
    }

    public static bool GetAutoForge()
    {
        bool fauto = false;
        if (PlayerPrefs.HasKey("AutoForge") && PlayerPrefs.GetInt("AutoForge") == 1)
        {
            fauto = true;
        }
        return fauto;
    }

    public static void SaveBorderBattle(bool bFirst)
    {
        PlayerPrefs.SetInt(KeyBorderBattleState, bFirst ? 1 : 0);
    }

    public static bool GetBorderBattle()
    {
        return PlayerPrefs.GetInt(KeyBorderBattleState, 0) == 0;
    }

    public static void SavePlunderBattle(bool bFirst)
    {
        PlayerPrefs.SetInt(KeyPlunderBattleState, bFirst ? 1 : 0);
    }

    public static bool GetPlunderBattle()
    {
        return PlayerPrefs.GetInt(KeyPlunderBattleState, 0) == 0;
    }

    public static void SaveAreaBattle(bool bFirst)
    {
        PlayerPrefs.SetInt(KeyAreaBattleState, bFirst ? 1 : 0);
    }

    public static bool GetAreaBattle()
    {
        return PlayerPrefs.GetInt(KeyAreaBattleState, 0) == 0;
    }

    public static bool GetAsuraBattle()
    {
        return PlayerPrefs.GetInt(KeyAsuraBattleState, 0) == 0;
    }

    public static void SaveAsuraBattle(bool bFirst)
    {
        PlayerPrefs.SetInt(KeyAsuraBattleState, bFirst ? 1 : 0);
    }

    public static int GetGuildShopLevel(string name)
    {
       return  PlayerPrefs.GetInt(name + KeyGuildShopLevel, 0);
    }

    public static void SaveGuildShopLevel(string name, int level)
    {
        if (GetGuildShopLevel(name) != level)
        {
            PlayerPrefs.SetInt(name + KeyGuildShopLevel, level);
        }
    }

    public static DateTime GetAuctionTime()
    {
        string time = PlayerPrefs.GetString(KeyAuctionTime);
        if (String.IsNullOrEmpty(time))
        {
            return new DateTime();
        }
        else
        {
            return new DateTime(long.Parse(time));
        }
    }

    public static void SaveAuctionTime(DateTime time)
    {
       PlayerPrefs.SetString(KeyAuctionTime, time.Ticks.ToString());
    }

    public static void SetChatChannelStates(string roleName, int state)
    {
        PlayerPrefs.SetInt(KeyChatChannelState + roleName, state);
    }

    public static void GetChatChannelStates(string roleName, ref int state)
    {
        state = PlayerPrefs.GetInt(KeyChatChannelState + roleName, 4032);
    }

    public static void SetPowerNoticeState(string roleName, bool bIsOn)
    {
        if (bIsOn)
        {
            PlayerPrefs.SetInt(KeyPowerNotice + roleName, 1);
            PlayerPrefs.SetInt(KeyPowerNoticeTime + roleName, System.DateTime.Now.DayOfYear);
        }
        else
        {
            PlayerPrefs.SetInt(KeyPowerNotice + roleName, 0);
            PlayerPrefs.SetInt(KeyPowerNoticeTime + roleName, 0);
        }
    }

    public static bool GetPowerNoticeState(string roleName)
    {
        bool bRet = PlayerPrefs.GetInt(KeyPowerNotice + roleName, 0) == 1;
        if (bRet)
        {
            bRet = PlayerPrefs.GetInt(KeyPowerNoticeTime + roleName, 0) == System.DateTime.Now.DayOfYear;
        }
        return bRet;
    }

    public static void SetWelfRedPointState(string roleName)
    {
        PlayerPrefs.SetInt(KeyWelfRedPointTime + roleName, System.DateTime.Now.DayOfYear);
    }

    public static bool GetWelfRedPointState(string roleName)
    {
        return  PlayerPrefs.GetInt(KeyWelfRedPointTime + roleName, 0) != System.DateTime.Now.DayOfYear;
    }

    public static void SetDeathGiftState(string roleName)
    {
        PlayerPrefs.SetInt(KeyDeathGift + roleName, 1);
    }

    public static bool GetDeathGiftState(string roleName)
    {
        return PlayerPrefs.GetInt(KeyDeathGift + roleName, 0) == 1;
    }

    public static void SetFirstInTianYiCity(string roleName)
    {
        PlayerPrefs.SetInt(KeyFirstInTianYiCity + roleName, 1);
    }

    public static bool GetFirstInTianYiCity(string roleName)
    {
        return PlayerPrefs.GetInt(KeyFirstInTianYiCity + roleName) == 0;
    }

    public static string localABRootPath
    {
        get
        {
            return Path.Combine(mstrLocalRootPath, assetbundleDirName);
        }
    }

    public static string GetCachedRVLPath(int version)
    {
        return Path.Combine(mstrLocalRootPath, string.Format("{0}/{1}.rvl", assetbundleDirName, version));
    }
    public static string GetRemotedRVLUrl(int version)
    {
        return Path.Combine(mstrRemotedABRootUrl, string.Format("{0}/{1}.rvl", assetbundleDirName, version));
    }
    public static string GetStreamedRVLUrl(int version)
    {
        return Path.Combine(mstrStreamedRootPath, string.Format("{0}/{1}.rvl", assetbundleDirName, version));
    }

    public static string GetCachedALLPath(int version)
    {
        return Path.Combine(mstrLocalRootPath, string.Format("{0}/{1}.all", assetbundleDirName, version));
    }
    public static string GetRemotedALLUrl(int version)
    {
        return Path.Combine(mstrRemotedABRootUrl, string.Format("{0}/{1}.all", assetbundleDirName, version));
    }
    public static string GetStreamedALLPath(int version)
    {
        return Path.Combine(mstrStreamedRootPath, string.Format("{0}/{1}.all", assetbundleDirName, version));
    }
    public static string ALLName(int vers)
    {
        return string.Format("{0}.all", vers);
    }
    public static string RVLName(int vers)
    {
        return string.Format("{0}.rvl", vers);
    }

    public static string GetLocalABPath(string subPath)
    {
        return Path.GetFullPath(Path.Combine(localABRootPath , subPath));
    }

    public static string GetStreamedUrl(string subPath)
    {
        return Path.Combine(Application.streamingAssetsPath, subPath);
    }
    public static string GetStreamedABUrl(string subPath)
    {
        return Path.Combine(mstrStreamedABRootPath, subPath);
    }
    public static string GetRemotedABUrl(string subPath)
    {
        return FileUtils.StringBuilder(mstrRemotedABRootUrl, "/", assetbundleDirName, "/", subPath);
    }

    public static string GetLocalPath(string subPath)
    {
        return Path.GetFullPath(Path.Combine(localABRootPath, subPath));
    }

    private static Dictionary<string, bool> pathExsitCache = new Dictionary<string, bool>();
    public static string GetABLoadFromFilePath(string subPath)
    {
        string path = GetLocalABPath(subPath);
        if (pathExsitCache.ContainsKey(path))
        {
            return path;
        }
        if (File.Exists(path))
        {
            pathExsitCache.Add(path, true);
            return path;
        }
        return FileUtils.StringBuilder(Application.dataPath, "!assets/", Path.Combine(assetbundleDirName, subPath));
    }
    public static string GetABLoadFromWWWPath(string subPath)
    {
        string path = GetLocalABPath(subPath);
        if (pathExsitCache.ContainsKey(path))
        {
            return FileUtils.StringBuilder("file://", path);
        }
        if (File.Exists(path))
        {
            pathExsitCache.Add(path, true);
            return FileUtils.StringBuilder("file://", path);
        }
        return Path.Combine(mstrStreamedABRootPath, subPath);
    }

    public static bool bSetBuglyInfo = false;
    public static void SetBuglyUserInfo(string info)
    {
        if (!bSetBuglyInfo)
        {
            BuglyAgent.SetUserId(info);
            bSetBuglyInfo = true;
        }
    }


    // 版本定义
	public static Vector3 Vector3NULL = new Vector3(-999, -999, -999);

    public static int lastALLVersion = 0;
    public static int lastRVLVersion = 0;
    public static int remotedALLVersion = 0;
    public static int remotedRVLVersion = 0;
    public static int remotedLVLVersion = 0;
    public static int remotedAppVersionCode = 0;
}

public class DestroyForTime : MonoBehaviour
{
    public float time = 0.1f;
    public bool isPool = true;
    public bool isDestory = true;
    float fStartTime;
    GameObject oEffect;
    static System.Action<GameObject> RecycleEffect=null;
    public static void SetRecycle(System.Action<GameObject> recycleEffectAction)
    {
        RecycleEffect = recycleEffectAction;
    }
    void OnEnable()
    {
        oEffect = this.gameObject;
        fStartTime = Time.time;
    }
    void Update()
    {
        if (Time.time - fStartTime > time)
            DestroyEffect();
    }
    public void DestroyEffect()
    {
        if (isPool)
        {
            if (RecycleEffect != null)
                RecycleEffect(oEffect);
        }
        else
        {
            if (isDestory)
                Destroy(oEffect);
            else
                gameObject.SetActive(false);
        }
    }
    void ResetNcCurveAnimations() {
        NcCurveAnimation[] effects = gameObject.GetComponentsInChildren<NcCurveAnimation>(true);
        for (int i = 0; i < effects.Length; i++) {
            if (effects[i] != null)
                effects[i].ResetAnimation();
        }
    }

}
