/*
 * Declares what a client connection reports back: connected, connect failed with a code and
 * message, closed with a reason and code, and log text, each call naming the connection it
 * concerns.
 */
namespace Galletro.Client.Core.Net
{
    public interface IClientNetCallee
    {

        void OnNetConnected(IClientNetwork net);
        /// <summary>
        /// 连接失败
        /// </summary>
        /// <param name="net"></param>
        /// <param name="nErrCode"></param>
        /// <param name="strErrMsg"></param>
        void OnNetConnectFailed(IClientNetwork net, int nErrCode, string strErrMsg);
        void OnNetClosed(IClientNetwork net, EmSocketReason reason, int nErrCode);
        void OnNetLog(IClientNetwork net, string msg);
    }
}
