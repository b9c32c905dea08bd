// Stand-in for the game's Java plug-ins (com.norterix.u3dplugins AppUtils, SDKMiddleware, PluginMiddleware), which
// Unity would reach through AndroidJavaClass. AppUtils reads StreamingAssets and device facts for real; SDKMiddleware
// is a plain platform-SDK stand-in (a sign-in and billing service, not rebuilt): no SDK login, its logout signs out at once,
// pay answers OnPayResult unpaid; PluginMiddleware's analytics go nowhere. Also Unity's com.unity3d.player.UnityPlayer, whose
// currentActivity's openPhones is the phone's picture picker. The start calls Register() as the Android player would load the plug-ins.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class AndroidPlugins
{
    const string Package = "com.norterix.u3dplugins.";
    const string Activity = "com.unity3d.player.UnityPlayerActivity";

    /// <summary>The picture the phone's picker picks: a file the user named (the Player's `picture FILE` line); with
    /// none, the picker is left without a choice and nothing answers.</summary>
    public static string PictureFile;

    public static void Register()
    {
        AndroidJavaClass.Register(Package + "AppUtils", AppUtils);
        AndroidJavaClass.Register(Package + "SDKMiddleware", SDKMiddleware);
        AndroidJavaClass.Register(Package + "PluginMiddleware", (member, args) => null);
        AndroidJavaClass.Register("com.unity3d.player.UnityPlayer", (member, args) => member == "currentActivity" ? new AndroidJavaObject(Activity) : null);
        AndroidJavaClass.Register(Activity, CurrentActivity);
    }

    static string Streamed(object subPath) => Path.Combine(Application.streamingAssetsPath, (string)subPath);

    static object AppUtils(string member, object[] args)
    {
        switch (member)
        {
            case "loadFromStreamingAssets":
                return File.Exists(Streamed(args[0])) ? File.ReadAllBytes(Streamed(args[0])) : null;
            case "existInStreamingAssets":
                return File.Exists(Streamed(args[0]));
            case "listInStreamingAssets":
                return Directory.Exists(Streamed(args[0])) ? Directory.GetFiles(Streamed(args[0])).Select(Path.GetFileName).ToArray() : new string[0];
            case "getStorageAvailaleSize":
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace;
            case "getBatteryLevel":
                return 1f;
            case "getAvailMemory":
                return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
            case "getTotalMemory":
                return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
            case "getAppMemory":
                return Environment.WorkingSet;
            default:
                return null;
        }
    }

    /// <summary>openPhones: the picker answers PlatformUtils.SetPickImgBytes with the picked picture in Base64.</summary>
    static object CurrentActivity(string member, object[] args)
    {
        if (member == "openPhones" && PictureFile != null && File.Exists(PictureFile))
            GameObject.Find("PlatformUtils").SendMessage("SetPickImgBytes", Convert.ToBase64String(File.ReadAllBytes(PictureFile)));
        return null;
    }

    static object SDKMiddleware(string member, object[] args)
    {
        switch (member)
        {
            case "getSDKLoginType":
                return (int)PlatformLoginMethod.PASSWORD;
            case "getSDKChannelInfo":
                return "{\"channelName\":\"\"}";
            case "initSDK":
                GameObject.Find("PlatformUtils").SendMessage("OnInitSDKResult", "{\"result\":\"0\"}");
                return 0;
            case "logout":
                GameObject.Find("PlatformUtils").SendMessage("OnLogoutResult", "{\"result\":\"0\"}");
                return 0;
            case "pay":
                // Billing answers unpaid: a result other than "0" (success).
                GameObject.Find("PlatformUtils").SendMessage("OnPayResult", "{\"result\":\"1\"}");
                return 0;
            default:
                return 0;
        }
    }
}
