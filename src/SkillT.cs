/// <summary>Skill kinds.</summary>
public enum SkillT
{
    NormalAttack = 0,
    Skill,
}
