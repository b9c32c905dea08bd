/// <summary>Kinds of scene doors (door template Type).</summary>
public enum DoorType
{
    Normal = 0,
    ByFunctionNpc = 1,
}
