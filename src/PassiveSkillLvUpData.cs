/*
 * Defines the passive skill level-up table: each row is keyed by a string ID and gives the player
 * level required, the prerequisite skill, and the skill point, money and item costs. It also lists
 * the attribute bonuses. Init parses the raw prerequisite, item and property strings into typed
 * fields, then clears those strings. PassiveSkillLvUpData looks a row up either by its string ID
 * or by a skill id and a level padded to three digits.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PassiveSkillLvUpTemplate : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    [XmlAttributeAttribute("PlayerLevel")]
    public int roleLimitLv
    {
        get
        {
            return _roleLimitLv;
        }
        set
        {
            _roleLimitLv = value;
        }
    }

    [SerializeField]
    public int preSkillId;

    [SerializeField]
    public int preSkillLv;

    [XmlAttributeAttribute("SkillNeedTerm")]
    public string skillNeedTerm
    {
        get
        {
            return _skillNeedTerm;
        }
        set
        {
            _skillNeedTerm = value;
        }
    }

    [XmlAttributeAttribute("CostSkillPoint")]
    public int costSkillPoint
    {
        get
        {
            return _costSkillPoint;
        }
        set
        {
            _costSkillPoint = value;
        }
    }

    [XmlAttributeAttribute("MoneyType")]
    public int capitalType
    {
        get
        {
            return _capitalType;
        }
        set
        {
            _capitalType = value;
        }
    }

    [XmlAttributeAttribute("CostMoney")]
    public int capitalAmount
    {
        get
        {
            return _capitalAmount;
        }
        set
        {
            _capitalAmount = value;
        }
    }

    [SerializeField]
    public string costItemId;

    [SerializeField]
    public int costItemCount;

    [XmlAttributeAttribute("CostItem")]
    public string costItem
    {
        get
        {
            return _costItem;
        }
        set
        {
            _costItem = value;
        }
    }

    /// <summary>
    /// Not created in this class, so attrNames and attrValues must already exist before Init parses
    /// a non-empty PropList.
    /// </summary>
    [SerializeField]
    public List<string> attrNames;

    [SerializeField]
    public List<int> attrValues;

    [XmlAttributeAttribute("PropList")]
    public string propList
    {
        get
        {
            return _propList;
        }
        set
        {
            _propList = value;
        }
    }

    public string GetKey()
    {
        return id;
    }

    /// <summary>
    /// The parse steps must come before the three clears, because each clear empties the string
    /// that a step reads.
    /// </summary>
    public void Init()
    {
        SetSkillNeedTerm(skillNeedTerm);
        if (!string.IsNullOrEmpty(costItem))
        {
            costItemId = costItem.Split(',')[0];
            // int.Parse throws on a count that is not a number, and an entry with no comma has no
            // second part.
            costItemCount = int.Parse(costItem.Split(',')[1]);
        }
        SetAcupointAttr(propList);
        skillNeedTerm = string.Empty;
        costItem = string.Empty;
        propList = string.Empty;
    }

    [SerializeField] private string _id;
    [SerializeField] private int _roleLimitLv;
    private string _skillNeedTerm;
    [SerializeField] private int _costSkillPoint;
    [SerializeField] private int _capitalType;
    [SerializeField] private int _capitalAmount;
    private string _costItem;
    private string _propList;

    /// <summary>
    /// Keeps only groups that have at least three comma fields, whose first field is
    /// "PlayerPropAdd" and whose second does not start with "PS_Buff_". For
    /// "PlayerPropAdd,Atk,10;PlayerPropAdd,PS_Buff_X,5;Other,Def,3", only "Atk" and 10 are added.
    /// </summary>
    public void SetAcupointAttr(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] attrGroup = str.Split(';');
        foreach (var attr in attrGroup)
        {
            string[] tmp = attr.Split(',');
            if (tmp.Length < 3)
            {
                continue;
            }

            if (tmp[0] != "PlayerPropAdd")
            {
                continue;
            }
            if (tmp[1].StartsWith("PS_Buff_"))
            {
                continue;
            }
            attrNames.Add(tmp[1]);
            attrValues.Add(int.Parse(tmp[2]));
        }
    }

    /// <summary>
    /// Expects exactly "id,level". Any other number of parts leaves preSkillId and preSkillLv
    /// unchanged.
    /// </summary>
    public void SetSkillNeedTerm(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] groups = str.Split(',');
        if (groups == null || groups.Length != 2)
        {
            return;
        }
        preSkillId = TemplateUtilTools.IntParse(groups[0], 1);
        preSkillLv = TemplateUtilTools.IntParse(groups[1], 1);
    }

    public void SetSkillCostItem(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] groups = str.Split(',');
        if (groups == null || groups.Length != 2)
        {
            return;
        }
        this.costItemId = groups[0];
        this.costItemCount = TemplateUtilTools.IntParse(groups[1], 1);
    }
}

public class PassiveSkillLvUpData : TemplateDict<string, PassiveSkillLvUpTemplate>
{
    public override void Init()
    {
        base.Init();
    }

    public PassiveSkillLvUpTemplate GetPassivitySkillGradeInfo(string id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id);
        }
        return null;
    }

    /// <summary>
    /// The level is padded to three digits, so 5 becomes "005" and 12 becomes "012", before it is
    /// joined to id. A level of 1000 or more keeps all its digits.
    /// </summary>
    public PassiveSkillLvUpTemplate GetPassivitySkillGradeInfo(int id, int lv)
    {
        var key = TemplateUtilTools.StringBuilder(id, lv.ToString("000"));
        return GetPassivitySkillGradeInfo(key);
    }
}
