/// <summary>Guild cross fight constants; the member name is the GameConfig key CRoleObject.GetGuildCrossConst reads.</summary>
public enum GuildCrossConsts
{
    GCFMaxGroupNum,
    GCFGroupPlayerNum,
    GCFLockAdjustPos,
    GCFPlayerLevelLim,
    GCFHelpNum,
    GCFPlayNum,
}
