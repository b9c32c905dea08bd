/// <summary>Object kinds as bit flags, combined for ObjectManager.FindObjectsByPos.</summary>
public static class CGameObjectType
{
    public const int Role = 1;
    public const int Monster = 2;
}
