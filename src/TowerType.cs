/// <summary>Kinds of attackable towers on the border map.</summary>
public enum TowerType
{
    None = 0,
    Tower = 1,
}
