namespace Galletro.Client.Core
{
    public static class CommonHelper
    {
        /// <summary>
        /// SysEventNetHeartbeat.HeartType values: Requester sends a heartbeat (msg 25) for 1 and a
        /// tracert (msg 26, answered by TraceRT 68) for 2.
        /// </summary>
        public enum EmPingType
        {
            EM_PING_TYPE_BEAT = 1,
            EM_PING_TYPE_REQ = 2,
        }
    }
}
