using System.Xml.Serialization;
using UnityEngine;



/// <summary>
/// String-keyed TemplateDict of SkillDescPack rows; its Init override only calls the base Init.
/// </summary>
public class SkillDescPackData : TemplateDict<string, SkillDescPack>
{
    public override void Init()
    {
        base.Init();
    }
}
