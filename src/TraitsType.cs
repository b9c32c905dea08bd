/// <summary>Role traits.</summary>
public static class TraitsType
{
    /// <summary>Duty of a role in its team (team member teamDuty).</summary>
    public enum ROLE_TEAM_DUTY
    {
        MEMBER = 0,
        CAPTAIN = 1,
    }
}
