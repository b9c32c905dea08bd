/*
 * Event with no data; GameUnity answers it by clearing game state and returning to login.
 */
using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    public class GameEventTerminate : BaseEvent
    {
    }
}
