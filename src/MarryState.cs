/// <summary>Marriage state of the player.</summary>
public enum MarryState
{
    MarryFalse = 0,
    MarryTrue = 1,
}
