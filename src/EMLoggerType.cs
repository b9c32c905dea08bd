/// <summary>Logger types of Game, cast to int for IGameLogger.TraceLog (LOG_TYPE bits).</summary>
public enum EMLoggerType
{
    EM_LOG_TYPE_ERROR = LOG_TYPE.ErrorLog,
    EM_LOG_TYPE_NET = 0x100,
    EM_LOG_TYPE_LOADDING = 0x200,
}
