/// <summary>
/// Answer template gameType. Questions use the shared answer panel; the other values are
/// TaskGamePanel's mini-games (1 umbrella, 2 eraser, 3 stars).
/// </summary>
public enum ANSWER_GAME_TYPE : byte
{
    QUESTION = 0,
}
