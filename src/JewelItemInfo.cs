/*
 * Holds one jewel item row, extending ItemInfo with a color icon, a base package and upgrade,
 * mount and extirpate costs. It also carries two levels, a point value and an index, all read from
 * XML attributes. Each private SerializeField field backs a public property carrying the attribute
 * name. Nothing here is computed or validated, so the values stay as loaded.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

//强化石和精魄石
[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class JewelItemInfo : ItemInfo
{
    [SerializeField]
    private string _strColorIcon;
    [SerializeField]
    private string _strBasePackage;
    [SerializeField]
    private int _iUpMoney;
    [SerializeField]
    private int _iMountCost;
    [SerializeField]
    private int _iExtirpateCost;
    [SerializeField]
    private int _iUpLevel;
    [SerializeField]
    private int _iLevel;
    [SerializeField]
    private int _PointValue;
    [SerializeField]
    private int _Index;
    [XmlAttribute("ColorIcon")]
    public string strColorIcon
    {
        get { return _strColorIcon; }
        set { _strColorIcon = value; }
    }
    [XmlAttribute("BasePackage")]
    public string strBasePackage
    {
        get { return _strBasePackage; }
        set { _strBasePackage = value; }
    }
    [XmlAttribute("UpMoney")]
    public int iUpMoney
    {
        get { return _iUpMoney; }
        set { _iUpMoney = value; }
    }
    [XmlAttribute("MountCost")] 
    public int iMountCost
    {
        get { return _iMountCost; }
        set { _iMountCost = value; }
    }
    [XmlAttribute("ExtirpateCost")]
    public int iExtirpateCost
    {
        get { return _iExtirpateCost; }
        set { _iExtirpateCost = value; }
    }
    /// <summary>
    /// UpLevel and Level are separate attributes; both are plain ints and no ordering between them
    /// is enforced here.
    /// </summary>
    [XmlAttribute("UpLevel")]
    public int iUpLevel
    {
        get { return _iUpLevel; }
        set { _iUpLevel = value; }
    }
    [XmlAttribute("Level")]
    public int iLevel
    {
        get { return _iLevel; }
        set { _iLevel = value; }
    }

    [XmlAttribute("PointValue")]
    public int PointValue
    {
        get { return _PointValue; }
        set { _PointValue = value; }
    }
    [XmlAttribute("Index")]
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }
}
