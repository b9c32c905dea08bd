namespace Galletro.Client.Logic
{
	public class UnityLogger : IGameLogger
	{
		public UnityLogger ()
		{
		}

		public void TraceLog (int nLogType, string format, params object[] args)
		{
            // Flags are tested in order, so a type with both error and warning bits is logged as
            // an error.
            if ((nLogType & (int)LOG_TYPE.ErrorLog) == (int)LOG_TYPE.ErrorLog || (nLogType & (int)LOG_TYPE.DebugFileLog) == (int)LOG_TYPE.DebugFileLog) {
                LogSystem.LogErrorFormat(format, args);
            } else if ((nLogType & (int)LOG_TYPE.WarnningLog) == (int)LOG_TYPE.WarnningLog) {
                LogSystem.LogWarningFormat(format, args);
            } else {
                LogSystem.LogFormat(format, args);
            }
        }
    }
}
