//+++++++++++++++++++++++++++++++++++++
//此类由框架生成器自动生成
//生成时间:16/7/12 上午10:39:54

//+++++++++++++++++++++++++++++++++++++

using System;
using System.Xml.Serialization;
using System.Security;
using System.Text;

using System.Xml;
using System.Xml.Schema;
using UnityEngine;

/// <summary>
/// One effect level of a bond group. Its table key combines bond id and level, so one bond can have
/// one row per level.
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class PartnerBondLevelTpl : ITemplate<string>
{
    [SerializeField]
    private string bondid;
    [XmlAttribute("BondID")]
    public string bondID
    {
        get { return bondid; }
        set { bondid = value; }
    }

    [SerializeField]
    private int bondlevel;
    [XmlAttribute("Level")]
    public int bondLevel
    {
        get { return bondlevel; }
        set { bondlevel = value; }
    }

    [SerializeField]
    private string condition;
    [XmlAttribute("Condition")]
    public string Condition
    {
        get { return condition; }
        set { condition = value; }
    }

    [SerializeField]
    private string packageid;
    /// <summary>
    /// The property is named packageID but maps the BondModifyPckID attribute, and it stays a raw
    /// string.
    /// </summary>
    [XmlAttribute("BondModifyPckID")]
    public string packageID
    {
        get { return packageid; }
        set { packageid = value; }
    }

    /// <summary>
    /// Must match the key that PartnerBondLevelData builds from bondID, "_" and level, in that
    /// order.
    /// </summary>
    public string GetKey()
    {
        return TemplateUtilTools.StringBuilder(bondID, "_", bondLevel);
    }

    public void Init()
    {
    }
}
