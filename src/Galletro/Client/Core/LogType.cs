namespace Galletro.Client.Core
{
    /// <summary>Log types handed to SysLogHelper.OnLog (bits 1 and 2 are errors, 4 a warning, 0 plain).</summary>
    public static class LogType
    {
        public const int Log = 0;
        public const int Error = LogKind.ERROR;
        public const int Exception = LogKind.EXCEPTION;
        public const int Warning = LogKind.WARNING;
    }
}
