/// <summary>Scene object kinds (property 'Type').</summary>
public enum ObjectTypes
{
    OBJECT_TYPE_PLAYER = 2,
    OBJECT_TYPE_NPC = 4,
}
