/// <summary>
/// Trace levels passed to Game.TraceLog as plain ints. They use the LOG_TYPE bits that UnityLogger
/// tests: ERROR and FATAL carry the error bit, WARNING the warning bit, the rest neither.
/// </summary>
public class EM_LOG_LEVEL
{
    public const int DEBUG = 0x10;
    public const int INFO = 0x20;
    public const int WARNING = LOG_TYPE.WarnningLog;
    public const int ERROR = LOG_TYPE.ErrorLog;
    public const int FATAL = LOG_TYPE.ErrorLog | 0x80;
}
