/// <summary>States of the robots on the camp stage map.</summary>
public enum RobotState
{
    NONE = 0,
    ALIVE,
    DEAD,
}
