/// <summary>Which field of a guild member row GuildInfoPanel.UpdateMemberUnit changes.</summary>
public enum MemberUnitMode
{
    NAME,
    LV,
    JOB,
    SEX,
    POSITION,
    CONTRIB,
    MAXCONTRIB,
    FIGHT,
    ONLINE,
    OFFLINE,
}
