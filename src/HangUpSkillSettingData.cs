/*
 * Collects HangUpSkillSetting records under int keys; Init only calls the base initialisation.
 */
using Assets.Scripts.Launch.Template;

/// <summary>
/// 挂机技能配置模板
/// </summary>
public class HangUpSkillSettingData : TemplateDict<int, HangUpSkillSetting>
{
    public override void Init()
    {
        base.Init();
    }
}
