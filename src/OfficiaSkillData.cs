/*
 * Table of TplOfficialSkill rows, keyed by whatever each row's GetKey returns.
 */
using System.Xml.Serialization;
using ProtoBuf;

public class OfficiaSkillData : TemplateDict<int, TplOfficialSkill>
{

}
