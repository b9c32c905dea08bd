/// <summary>Phase of an activity count-down.</summary>
public enum ATDState
{
    None = 0,
    Prepare,
    Opening,
    RestTime,
}
