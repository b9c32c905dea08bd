/// <summary>Base game definitions.</summary>
public static class BaseDefine
{
    /// <summary>NPC kinds (NpcInfo.NpcType).</summary>
    public enum EnumNpcType
    {
        /// <summary>
        /// Values match the numbers in NpcInfo.NpcType, so they must not be renumbered; 1 and 3
        /// have no name here.
        /// </summary>
        NpcType_Normal = 0,
        NpcType_Elite = 2,
        NpcType_Boss = 4,
        NpcType_WorldBoss = 5,
        NpcType_HoldAreaBuilding = 6,
        NpcType_BattleJob = 7,
    }
}
