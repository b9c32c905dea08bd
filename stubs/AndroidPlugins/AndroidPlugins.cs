// Stand-in for the game's Java plug-ins (com.norterix.u3dplugins AppUtils, SDKMiddleware, PluginMiddleware), which
// Unity would reach through AndroidJavaClass. AppUtils reads StreamingAssets and device facts for real; SDKMiddleware
// is a plain platform-SDK stand-in (a sign-in and billing service, not rebuilt): no SDK login, its logout signs out at once,
// pay never succeeds; PluginMiddleware's analytics go nowhere. The start calls Register() as the Android player would load the plug-ins.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class AndroidPlugins
{
    const string Package = "com.norterix.u3dplugins.";

    public static void Register()
    {
        AndroidJavaClass.Register(Package + "AppUtils", AppUtils);
        AndroidJavaClass.Register(Package + "SDKMiddleware", SDKMiddleware);
        AndroidJavaClass.Register(Package + "PluginMiddleware", (member, args) => null);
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
            default:
                return 0;
        }
    }
}
