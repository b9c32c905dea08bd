/*
 * Defines the partner step table: each PartnerOrderTpl row gives the pet level required, the item
 * and amount consumed, and the attribute package names for one partner at one step level. Rows are
 * keyed by the partner ID and step level joined with "_". PartnerOrderData looks a row up by
 * rebuilding that same key from its two parts.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerOrderTpl : ITemplate<string>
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

    [XmlAttributeAttribute("level")]
    public int StepLevel
    {
        get
        {
            return steplevel;
        }
        set
        {
            steplevel = value;
        }
    }

    [XmlAttributeAttribute("NeedPetLevel")]
    public int needPetLevel
    {
        get
        {
            return needpetlevel;
        }
        set
        {
            needpetlevel = value;
        }
    }

    [XmlAttributeAttribute("maxSL")]
    public int maxSL
    {
        get
        {
            return maxsl;
        }
        set
        {
            maxsl = value;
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

    [XmlAttributeAttribute("thisAP")]
    public string ThisAP
    {
        get
        {
            return thisAP;
        }
        set
        {
            thisAP = value;
        }
    }

    [XmlAttributeAttribute("FightPackage")]
    public string FightAP
    {
        get
        {
            return fightAP;
        }
        set
        {
            fightAP = value;
        }
    }

    [XmlAttributeAttribute("StepHelpPkg")]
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
    /// The key is built from partnerID, "_" and StepLevel. GetStepsInfoByIDAndStepsLevel builds it
    /// the same way, so the two must stay in step or lookups stop matching.
    /// </summary>
    public string GetKey()
    {
		return TemplateUtilTools.StringBuilder(partnerID, "_", StepLevel);
    }

    /// <summary>
    /// Has nothing to derive, since every field is bound directly to an XML attribute.
    /// </summary>
    public void Init()
    {

    }
    [SerializeField] private string partnerid;
    [SerializeField] private int steplevel;
    [SerializeField] private int needpetlevel;
    [SerializeField] private int maxsl;
    [SerializeField] private string consumeitem;
    [SerializeField] private int consumeitemn;
    [SerializeField] private string thisAP;
    [SerializeField] private string fightAP;
    [SerializeField] private string helpAP;
}


public class PartnerOrderData : TemplateDict<string, PartnerOrderTpl>
{
    public PartnerOrderData()
    {
    }

    /// <summary>
    /// Returns null for a missing partner or level instead of leaving the behaviour of GetTemplate
    /// to decide. The key is built twice, once for the check and once for the fetch.
    /// </summary>
    public PartnerOrderTpl GetStepsInfoByIDAndStepsLevel(string partnerID, int stepLevel)
    {
        if (HasTemplate(TemplateUtilTools.StringBuilder(partnerID, "_", stepLevel)))
        {
			return GetTemplate(TemplateUtilTools.StringBuilder(partnerID, "_", stepLevel));
        }
        else
        {
            return null;
        }
    }
}
