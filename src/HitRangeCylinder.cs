/// <summary>Sector (cylinder) hit range of a skill: a ring between the two radii, iAngle degrees wide, fDistance ahead of the caster.</summary>
[System.Serializable]
public class HitRangeCylinder
{
    public float fDistance;
    public int iAngle;
    public int iMinRadius;
    public int iMaxRadius;
}
