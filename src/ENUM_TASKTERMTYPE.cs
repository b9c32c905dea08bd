/// <summary>
/// Task criteria (term) codes compared with Task.CriteriaType. None of the codes of
/// TaskType.SubType counts daily activity, so this one takes a free code above them.
/// </summary>
public enum ENUM_TASKTERMTYPE
{
    TTT_DAILY_ACTIVITY_COUNT = 56,
}
