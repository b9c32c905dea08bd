/// <summary>Trace types of the account handler, cast to int for Game.TraceLog (LOG_TYPE bits).</summary>
public enum EmTraceType
{
    EM_LOG_TYPE_ERROR = LOG_TYPE.ErrorLog,
    EM_LOG_TYPE_DEBUG = 0x10,
    EM_LOG_TYPE_INFO = 0x20,
}
