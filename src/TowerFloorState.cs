/// <summary>State of a tower floor row.</summary>
public enum TowerFloorState
{
    NotPassed = 0,
    Passed = 1,
    CanAward = 2,
}
