/// <summary>Prompt markers on the guild cross fight map.</summary>
public enum GCFPromptObjType
{
    ATTACK = 0,
    DEFENSE,
}
