/// <summary>Skill panel tabs named in function links.</summary>
public enum SkillViewType
{
    Skill = 0,
    Passive,
    Life,
}
