/// <summary>Which ranking RankRewardPanel shows.</summary>
public enum RankRewardType
{
    None = 0,
    Arena,
}
