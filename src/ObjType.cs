/// <summary>Scene object kinds (property 'Type').</summary>
public enum ObjType
{
    OBJ_CHARACTOR = 2,
    OBJ_NPC = 4,
}
