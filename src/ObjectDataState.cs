/// <summary>Partner work states.</summary>
public enum ObjectDataState
{
    STATE_IDLE = 0,
    STATE_WORK = 1,
}
