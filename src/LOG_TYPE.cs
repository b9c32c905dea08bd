/// <summary>
/// Bit flags of a trace type as UnityLogger reads them: ErrorLog and DebugFileLog are written as
/// errors, WarnningLog as a warning, anything else (OutputCmd) as a plain message.
/// </summary>
public static class LOG_TYPE
{
    public const int ErrorLog = 1;
    public const int WarnningLog = 2;
    public const int DebugFileLog = 8;
    public const int OutputCmd = 32;
}
