/*
 * Numbers the client's network connections: main is 0, fight is 1 and the first extra is 2.
 */
namespace Galletro.Client.Core
{
    public enum EmNetId
    {
        EM_NET_MAIN = 0,
        EM_NET_FIGHT = 1,
        EM_NET_EXTRA_1 = 2,
    }
}
