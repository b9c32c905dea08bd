using System.Xml.Serialization;
using UnityEngine;



/// <summary>
/// String-keyed TemplateDict of SkillLvUpTemplate rows; its Init only calls the base Init.
/// </summary>
public class SkillLvUpData : TemplateDict<string, SkillLvUpTemplate>
{
    public override void Init()
    {
        base.Init();
    }
}
