/// <summary>Shapes of a skill hit range.</summary>
public enum HitRangT
{
    ForCircular = 0,
    ForCircleRadius,
    ForRectRange,
}
