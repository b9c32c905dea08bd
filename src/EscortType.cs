/// <summary>Whether the player escorts his own cart or helps.</summary>
public enum EscortType
{
    self = 0,
    help = 1,
}
