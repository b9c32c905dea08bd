/*
 * Declares a single entry point for a decoded message, given its connection id and message id.
 */
using Galletro.Client.Core.Protocol;

namespace Galletro.Client.Core.Net
{
    public interface INetMessageDispatcher
    {
        void OnMessage(int nNetId, int nMsgId, IMessage msg);
    }
}
