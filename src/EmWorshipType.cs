/// <summary>Kinds of worship statue NPCs.</summary>
public enum EmWorshipType
{
    EM_WORSHIP_TYPE_ARENA = 0,
    EM_WORSHIP_TYPE_KING,
}
