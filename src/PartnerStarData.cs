/*
 * Defines the partner star table: each PartnerStarTpl row holds the costs, models, ratios and
 * helper package for one partner at one star level. Rows are keyed by the partner ID and star
 * level joined with "_". PartnerStarData fetches a row from those two values and returns null when
 * the pair is missing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerStarTpl : ITemplate<string>
{
    [XmlAttributeAttribute("PetID")]
    public string partnerID
    {
        get
        {
            return partnerid;
        }
        set
        {
            partnerid = value;
        }
    }

    [XmlAttributeAttribute("starLevel")]
    public int starLevel
    {
        get
        {
            return starlevel;
        }
        set
        {
            starlevel = value;
        }
    }

    [XmlAttributeAttribute("Format")]
    public int Format
    {
        get
        {
            return format;
        }
        set
        {
            format = value;
        }
    }

    [XmlAttributeAttribute("consumeItem")]
    public string consumeItem
    {
        get
        {
            return consumeitem;
        }
        set
        {
            consumeitem = value;
        }
    }

    /// <summary>
    /// consumeItemN and consumeItemN2 are two separate amounts that go with the single consumeItem.
    /// </summary>
    [XmlAttributeAttribute("consumeItemN")]
    public int consumeItemN
    {
        get
        {
            return consumeitemn;
        }
        set
        {
            consumeitemn = value;
        }
    }

    [XmlAttributeAttribute("consumeItemN2")]
    public int consumeItemN2
    {
        get
        {
            return consumeitemn2;
        }
        set
        {
            consumeitemn2 = value;
        }
    }

    [XmlAttributeAttribute("model")]
    public string Model
    {
        get
        {
            return model;
        }
        set
        {
            model = value;
        }
    }

    [XmlAttributeAttribute("picModel")]
    public string picModel
    {
        get
        {
            return picmodel;
        }
        set
        {
            picmodel = value;
        }
    }

    /// <summary>
    /// Bound to StarFightRatio, while the next property, FightAPRadio, is bound to StarAddRatio. Go
    /// by the attribute names when mapping XML.
    /// </summary>
    [XmlAttributeAttribute("StarFightRatio")]
    public float ThisAPRadio
    {
        get
        {
            return thisAPRadio;
        }
        set
        {
            thisAPRadio = value;
        }
    }

    [XmlAttributeAttribute("StarAddRatio")]
    public float FightAPRadio
    {
        get
        {
            return fightAPRadio;
        }
        set
        {
            fightAPRadio = value;
        }
    }

    [XmlAttributeAttribute("StarHelpPkg")]
    public string HelpAP
    {
        get
        {
            return helpAP;
        }
        set
        {
            helpAP = value;
        }
    }


    /// <summary>
    /// GetStarInfoByIDAndStarLevel builds the same key from partnerID, "_" and starLevel, so the
    /// two must stay in step.
    /// </summary>
    public string GetKey()
    {
		return TemplateUtilTools.StringBuilder(partnerID, "_", starLevel);
    }

    public void Init()
    {
    }
    [SerializeField] private string partnerid;
    [SerializeField] private int starlevel;
    [SerializeField] private int format;
    [SerializeField] private string consumeitem;
    [SerializeField] private int consumeitemn;
    [SerializeField] private int consumeitemn2;
    [SerializeField] private string model;
    [SerializeField] private string picmodel;
    [SerializeField] private float thisAPRadio;
    [SerializeField] private float fightAPRadio;
    [SerializeField] private string helpAP;
}

public class PartnerStarData : TemplateDict<string, PartnerStarTpl>
{

    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// 通过ID和星级查找星级信息
    /// </summary>
    public PartnerStarTpl GetStarInfoByIDAndStarLevel(string petID, int starLevel)
    {
        if (HasTemplate(TemplateUtilTools.StringBuilder(petID, "_", starLevel)))
        {
        	return GetTemplate(TemplateUtilTools.StringBuilder(petID, "_", starLevel));
        }
        else 
        {
            return null;
        }
    }
}
