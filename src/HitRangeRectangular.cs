/// <summary>Rectangle hit range of a skill, centred fDistance ahead of the caster.</summary>
[System.Serializable]
public class HitRangeRectangular
{
    public float fDistance;
    public int iWidth;
    public int iHeight;
}
