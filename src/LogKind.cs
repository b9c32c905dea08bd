/// <summary>
/// Log kinds handed to SysLogHelper.OnLog: bits 1 and 2 are errors, bit 4 a warning, others plain.
/// </summary>
public static class LogKind
{
    public const int ERROR = 1;
    public const int EXCEPTION = 2;
    public const int WARNING = 4;
    public const int VERB = 8;
}
