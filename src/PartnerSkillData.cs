/*
 * Defines the partner skill upgrade table: rows are keyed by skill ID and skill level. Init parses
 * the required upgrade items and the "type:amount" upgrade cost into fields that can be used
 * directly. PartnerSkillData returns the row for a skill at a given level, or null when there is
 * none.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerSkillTpl : ITemplate<string>
{
    [XmlAttributeAttribute("SkillID")]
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

    [XmlAttributeAttribute("SkillType")]
    public int skillType
    {
        get
        {
            return skilltype;
        }
        set
        {
            skilltype = value;
        }
    }

    [XmlAttributeAttribute("skillLevel")]
    public int skillLevel
    {
        get
        {
            return skilllevel;
        }
        set
        {
            skilllevel = value;
        }
    }

    /// <summary>
    /// Stays null when UpgradeItems is empty. Otherwise it holds the comma-separated entries.
    /// </summary>
    [XmlIgnoreAttribute]
    public string[] upgradeItemArr;

    [XmlAttributeAttribute("UpgradeCapital")]
    public string UpgradeCapital
    {
        get
        {
            return upgradeCapital;
        }
        set
        {
            upgradeCapital = value;
        }
    }

    /// <summary>
    /// Filled by Init from the second part of UpgradeCapital, and left at 0 when that string is
    /// empty.
    /// </summary>
    [SerializeField]
    public int consumeMN;

    [SerializeField]
    public int consumeType;

    [XmlAttributeAttribute("consumePV")]
    public int consumePV
    {
        get
        {
            return consumepv;
        }
        set
        {
            consumepv = value;
        }
    }

    /// <summary>
    /// Bound to the NeedPetLevel attribute despite the property name.
    /// </summary>
    [XmlAttributeAttribute("NeedPetLevel")]
    public int needStepLevel
    {
        get
        {
            return needsteplevel;
        }
        set
        {
            needsteplevel = value;
        }
    }

    [XmlAttributeAttribute("SkillDes")]
    public string skillDes
    {
        get
        {
            return skilldes;
        }
        set
        {
            skilldes = value;
        }
    }

    [XmlAttributeAttribute("UpgradeItems")]
    public string UpgradeItems
    {
        get
        {
            return upgradeItems;
        }
        set
        {
            upgradeItems = value;
        }
    }

    public string GetKey()
    {
        return TemplateUtilTools.StringBuilder(skillID, "_", skillLevel);
    }

    /// <summary>
    /// Unlike PartnerMainTpl, this Init keeps the raw strings, so running it again gives the same
    /// result.
    /// </summary>
    public void Init()
    {
        if (!string.IsNullOrEmpty(upgradeItems))
        {
            upgradeItemArr = upgradeItems.Split(',');
        }

        if (!string.IsNullOrEmpty(upgradeCapital))
        {
            // An UpgradeCapital of "2:500" gives consumeType 2 and consumeMN 500. A value without
            // a colon has no upCapital[1] and fails.
            string[] upCapital = upgradeCapital.Split(':');
            consumeType = TemplateUtilTools.IntParse(upCapital[0], 0);
            consumeMN = TemplateUtilTools.IntParse(upCapital[1], 0);
        }
    }
    [SerializeField] private string skillid;
    [SerializeField] private int skilltype;
    [SerializeField] private int skilllevel;
    /// <summary>
    /// No SerializeField here, so these raw strings are set only through their XML-bound
    /// properties.
    /// </summary>
    private string upgradeCapital;
    [SerializeField] private int consumepv;
    [SerializeField] private int needsteplevel;
    [SerializeField] private string skilldes;
    private string upgradeItems;
}


public class PartnerSkillData : TemplateDict<string, PartnerSkillTpl>
{

    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// 通过ID和技能等级查找技能信息
    /// </summary>
    public PartnerSkillTpl GetSkillUpInfoByIDAndLevel(string skillID, int skillLevel)
    {
        // The key is built with the same skillID, "_" and level sequence as
        // PartnerSkillTpl.GetKey, so the two must stay in step.
        if (HasTemplate(TemplateUtilTools.StringBuilder(skillID, "_", skillLevel)))
        {
        	return GetTemplate(TemplateUtilTools.StringBuilder(skillID, "_", skillLevel));
        }
        else 
        {
            return null;
        }
    }
}
