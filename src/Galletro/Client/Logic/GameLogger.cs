/*
 * Writes console log lines prefixed with the EmLogType name of nLogType and the current date
 * without time, then the formatted message.
 */
using System;

using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    public class GameLogger : IGameLogger
    {
        public void TraceLog(int nLogType, string format, params object[] args)
        {
            string szLogLevel = Enum.GetName(typeof(EmLogType), nLogType);
            Console.Write("[{0}][{1}]", szLogLevel, DateTime.Now.ToLongDateString());
            Console.WriteLine(format, args);
        }
    }
}
