/// <summary>Task criteria kinds (task template CriteriaType).</summary>
public enum CriteriaType
{
    CRITERIA_LEVEL = 8,
}
