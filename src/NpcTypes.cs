/// <summary>NPC kinds (NpcInfo.NpcType).</summary>
public enum NpcTypes
{
    Npc = 0,
    Monster = 1,
    EliteMonster = 2,
    Object = 3,
}
