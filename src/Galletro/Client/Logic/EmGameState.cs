/*
 * Top-level client states, from none through listing, connecting and logging in to playing.
 */
namespace Galletro.Client.Logic
{
    public enum EmGameState
    {
        EM_GAME_STATE_NONE = 0,
        EM_GAME_STATE_LISTING = 1,
        EM_GAME_STATE_CONNECTING = 2,
        EM_GAME_STATE_LOGINING = 3,
        EM_GAME_STATE_GAMING = 4,
    }
}
