/*
 * Maps a partner count, read from the ID attribute, to a MasterPackage number. PartnerRecruitData
 * keys each row by that count.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerRecruitTpl : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int PartnerCount
    {
        get
        {
            return partnerCount;
        }
        set
        {
            partnerCount = value;
        }
    }

    [XmlAttributeAttribute("MasterPackage")]
    public int MasterPackage
    {
        get
        {
            return masterPackage;
        }
        set
        {
            masterPackage = value;
        }
    }

    /// <summary>
    /// The int ID attribute is the key, so each count can have only one row.
    /// </summary>
    public int GetKey()
    {
        return partnerCount;
    }

    public void Init()
    {
    }
    [SerializeField] private int partnerCount;
    [SerializeField] private int masterPackage;
}


public class PartnerRecruitData : TemplateDict<int, PartnerRecruitTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
