/*
 * Declares a message that loads from and stores to archives and reports its id.
 */
using Galletro.Client.Core.Util;
namespace Galletro.Client.Core.Protocol
{
    public interface IMessage
    {
        bool Load(LoadArchive ar);
        bool Store(StoreArchive ar);

        int MsgId();
    }
}
