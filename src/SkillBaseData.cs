/*
 * Int-keyed TemplateDict of SkillBaseTemplate rows with no added members.
 */
using System.Xml.Serialization;
using UnityEngine;



public class SkillBaseData : TemplateDict<int, SkillBaseTemplate>
{
}
