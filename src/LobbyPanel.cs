/// <summary>Definitions of the lobby (login) screen.</summary>
public class LobbyPanel
{
    /// <summary>Frame movies of the lobby; the value is the FrameMovie event id.</summary>
    public enum MovieType
    {
        MOVIE_BG_LOGIN = 1,
    }
}
