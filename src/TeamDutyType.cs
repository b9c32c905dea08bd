/// <summary>Team duties (team member teamDuty).</summary>
public enum TeamDutyType
{
    TEAMDUTY_MEMBER = 0,
    TEAMDUTY_LEADER = 1,
}
