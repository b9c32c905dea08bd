/// <summary>
/// Log types of the protocol layer for SysLogHelper.OnLog. A message-handling failure is an error.
/// </summary>
public static class SysLogType
{
    public const int LOG_MESSAGEHANDLE = LogKind.ERROR;
}
