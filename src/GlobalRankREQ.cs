/// <summary>Head of a request to the cross-server ranking service; its replies carry the same code back in slot 1.</summary>
public enum GlobalRankREQ
{
    GRR_FUNC = 0,
}
