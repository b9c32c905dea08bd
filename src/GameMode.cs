/// <summary>Game modes as scene modes.</summary>
public static class GameMode
{
    /// <summary>The player-versus-player scene mode.</summary>
    public const SceneMode PK = SceneMode.Arena;
}
