/// <summary>How a far-skill projectile flies.</summary>
public enum ProjectileMoveMethod
{
    Speed = 0,
    DirectToTarget,
    AngledFromEach,
    UpDown,
    WaitOrderShoot,
}
