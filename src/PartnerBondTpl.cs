//+++++++++++++++++++++++++++++++++++++
//此类由框架生成器自动生成
//生成时间:16/7/11 下午3:59:48

//+++++++++++++++++++++++++++++++++++++

using System;
using System.Xml.Serialization;
using System.Security;

using System.Xml;
using System.Xml.Schema;
using UnityEngine;

/// <summary>
/// A bond group whose member partners are listed in the comma-separated BondPetList attribute.
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class PartnerBondTpl : ITemplate<string>
{
    [SerializeField]
    private string bondid;
    [XmlAttribute("ID")]
    public string bondID
    {
        get { return bondid; }
        set { bondid = value; }
    }

    /// <summary>
    /// This field has no SerializeField, so Unity keeps only bondPetArray and not this raw text.
    /// </summary>
    private string bondpets;
    [XmlAttribute("BondPetList")]
    public string bondPets
    {
        get { return bondpets; }
        set { bondpets = value; }
    }

    [SerializeField]
    public string[] bondPetArray;

    public string GetKey()
    {
        return bondID;
    }

    /// <summary>
    /// Splits the list into bondPetArray and then clears bondPets, so after Init the array must be
    /// read instead of the string.
    /// </summary>
    public void Init()
    {
        bondPetArray = bondPets.Split(',');
		bondPets = string.Empty;
    }
}
