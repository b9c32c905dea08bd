/*
 * Holds display data for each partner skill: its name and icon, keyed by the skill ID.
 * PartnerSkillInfoData returns the row for an ID, or null when the ID is not present.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerSkillInfoTpl : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string skillID
    {
        get
        {
            return skillid;
        }
        set
        {
            skillid = value;
        }
    }

    [XmlAttributeAttribute("SkillName")]
    public string skillName
    {
        get
        {
            return skillname;
        }
        set
        {
            skillname = value;
        }
    }

    [XmlAttributeAttribute("SkillIcon")]
    public string Icon
    {
        get
        {
            return icon;
        }
        set
        {
            icon = value;
        }
    }


    /// <summary>
    /// Keyed by skill ID alone, with no level, unlike the skill upgrade table.
    /// </summary>
    public string GetKey()
    {
       return skillID;
    }

    public void Init()
    {

    }
    [SerializeField] private string skillid;
    [SerializeField] private string skillname;
    [SerializeField] private string icon;
}

public class PartnerSkillInfoData : TemplateDict<string, PartnerSkillInfoTpl>
{

    /// <summary>
    /// 通过ID查找技能信息
    /// </summary>
    public PartnerSkillInfoTpl GetSkillInfoByID(string skillID)
    {

        // HasTemplate is checked first so that a missing ID gives null.
        if (HasTemplate(skillID))
        {
            return GetTemplate(skillID);
        }
        else 
        {
            return null;
        }
    }
}
