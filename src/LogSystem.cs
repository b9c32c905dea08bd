using System;
using System.Diagnostics;

/// <summary>
/// The game's log front end. Every message goes to the engine console through UnityEngine.Debug;
/// mDebugLevel (set by Config from the platform settings) drops the levels below it.
/// </summary>
public class LogSystem
{
    /// <summary>Lowest level that is still written. Debug writes everything, None nothing.</summary>
    public enum EnumLogLevel
    {
        Debug = 0,
        Warning = 1,
        Error = 2,
        None = 3,
    }

    /// <summary>Trace levels as ConnectHandler names them through this class.</summary>
    public class EM_LOG_LEVEL : global::EM_LOG_LEVEL { }

    public static EnumLogLevel mDebugLevel = EnumLogLevel.Debug;

    protected LogSystem() { }

    private static string Join(object[] args)
    {
        if (args == null) return "null";
        return string.Concat(Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
    }

    private static string Format(string format, object[] args)
    {
        if (format == null) return "null";
        if (args == null || args.Length == 0) return format;
        try { return string.Format(format, args); }
        catch (FormatException) { return format + " " + Join(args); }
    }

    public static void Log(params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Debug) UnityEngine.Debug.Log(Join(args));
    }

    public static void Debug(params object[] args)
    {
        Log(args);
    }

    public static void LogWarning(params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Warning) UnityEngine.Debug.LogWarning(Join(args));
    }

    public static void LogError(params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Error) UnityEngine.Debug.LogError(Join(args));
    }

    public static void LogFormat(string format, params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Debug) UnityEngine.Debug.Log(Format(format, args));
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Warning) UnityEngine.Debug.LogWarning(Format(format, args));
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        if (mDebugLevel <= EnumLogLevel.Error) UnityEngine.Debug.LogError(Format(format, args));
    }

    /// <summary>Writes the current call stack, one frame a line.</summary>
    public static void TraceAllLine()
    {
        Log(new StackTrace(1, true).ToString());
    }
}
