/// <summary>Monster refresh stages (last digit of a stage id).</summary>
public enum MonsterRefreshState
{
    normal = 0,
    boss = 1,
}
