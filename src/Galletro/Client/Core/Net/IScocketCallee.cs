/*
 * Declares the events a socket raises: connect, connect failure, receive and send with byte ranges
 * and a context object, close with a reason, and log text.
 */
using Galletro.Client.Core.Net;



namespace Galletro.Client.Core.Net
{
    public interface IScocketCallee
    {

        void OnSocketConnected(IGameSocket sock);
        void OnSocketConnectFail(IGameSocket sock, int nErrCode, string strError);
        void OnSocketReceive(IGameSocket sock, byte[] data, int offset, int size, object context);
        void OnSocketSend(IGameSocket sock, byte[] data, int offset, int nSendSize, object context);
        void OnSocketClose(IGameSocket sock, EmSocketReason reason, int nErrCode);
        void OnSocketLog(IGameSocket sock, string msg);
    }
}
