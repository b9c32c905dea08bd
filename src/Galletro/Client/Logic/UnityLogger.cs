/*
 * Routes IGameLogger messages to LogSystem by flag bits. An error or debug-file bit selects the
 * error log and wins over a warning bit. Otherwise a warning bit selects warnings, and anything
 * else goes to the normal log.
 */
namespace Galletro.Client.Logic
{
	public class UnityLogger : IGameLogger
	{
		public UnityLogger ()
		{
		}

		public void TraceLog (int nLogType, string format, params object[] args)
		{
            if ((nLogType & LOG_TYPE.ErrorLog) == LOG_TYPE.ErrorLog || (nLogType & LOG_TYPE.DebugFileLog) == LOG_TYPE.DebugFileLog) {
                LogSystem.LogErrorFormat(format, args);
            } else if ((nLogType & LOG_TYPE.WarnningLog) == LOG_TYPE.WarnningLog) {
                LogSystem.LogWarningFormat(format, args);
            } else {
                LogSystem.LogFormat(format, args);
            }
        }
    }
}
