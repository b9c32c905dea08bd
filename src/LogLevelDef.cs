/// <summary>Levels of the table code, cast to int for SysLogHelper.OnLog's bit test.</summary>
public enum LogLevelDef
{
    emLogLevel_Debug = 0,
    emLogLevel_Error = 1,
    emLogLevel_Warning = 4,
}
