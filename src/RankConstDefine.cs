/// <summary>Rank related property names (the name is the property).</summary>
public enum RankConstDefine
{
    CurCampValue,
}
