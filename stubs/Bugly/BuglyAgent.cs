// Stand-in for the Bugly crash-report SDK (BuglyAgent): keeps its settings and reports nothing.
using UnityEngine;

public enum LogSeverity
{
    Log,
    LogDebug,
    LogInfo,
    LogWarning,
    LogAssert,
    LogError,
    LogException,
}

public static class BuglyAgent
{
    static bool debugMode;
    static LogSeverity autoReportLevel = LogSeverity.LogError;
    static string appId;
    static string userId;

    public static void ConfigDebugMode(bool enable)
    {
        debugMode = enable;
    }

    public static void ConfigAutoReportLogLevel(LogSeverity level)
    {
        autoReportLevel = level;
    }

    public static void InitWithAppId(string id)
    {
        appId = id;
        if (debugMode) Debug.Log("[Bugly] stand-in initialised, nothing is reported");
    }

    /// <summary>
    /// Empty here, unlike Bugly, which hooks Unity's log and exception callbacks.
    /// </summary>
    public static void EnableExceptionHandler()
    {
    }

    public static void SetUserId(string id)
    {
        userId = id;
    }
}
