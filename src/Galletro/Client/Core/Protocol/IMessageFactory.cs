/*
 * Declares creating a message from its id and disposing of it.
 */
namespace Galletro.Client.Core.Protocol
{
    public interface IMessageFactory
    {
        IMessage CreateMessage(int nMsgId);
        void DestoryMessage(IMessage pMsg);
    }
}
