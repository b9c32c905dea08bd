/*
 * Sends a message to LogSystem at a level chosen by bit flags.
 */
namespace Galletro.Client.Core
{
	using System.Runtime.CompilerServices;
	using System.Timers;
	using System.Xml.Serialization;
	using Client.Core.Util;

    public static class SysLogHelper
    {
	    /// <summary>
	    /// Bit 1 or 2 selects LogError and wins over bit 4, which selects LogWarning; anything else
	    /// goes to Log. So 5 logs an error, 4 a warning, 0 a plain message.
	    /// </summary>
	    public static void OnLog(int nLogType, string strLogMessage)
        {
            if ((nLogType & 1) == 1 ||
                (nLogType & 2) == 2)
            {
                 LogSystem.LogError(strLogMessage);
            }
            else if ((nLogType & 4) == 4)
            {
                LogSystem.LogWarning(strLogMessage);
            }
            else
            {
                LogSystem.Log(strLogMessage);
            }
        }
    }
}
