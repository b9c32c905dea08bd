/// <summary>
/// Container for SubordinateSkill rows; its Init only runs the base initialization.
/// </summary>
public class SubordinateSkillData : TemplateDict<string, SubordinateSkill>
{
    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion
}
