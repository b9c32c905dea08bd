/// <summary>Escort cart colours (escort template EscortColor).</summary>
public enum EscortTeamType
{
    White = 1,
    Green,
    Blue,
    Purple,
    Orange,
}
