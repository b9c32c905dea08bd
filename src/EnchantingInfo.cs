/*
 * Describes one enchanting configuration row. It extends ItemInfo with equipment type, soul type
 * and class, amounts, level and upgrade cost, an effect path and advance requirements. Each value
 * lives in a private field marked SerializeField for Unity. A public property over that field
 * names the XML attribute that XmlSerializer reads. Nothing is checked or derived here, so callers
 * get exactly what the XML holds.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

//煉魂配置
[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class EnchantingInfo : ItemInfo
{
    #region 属性
    [SerializeField]
    private string _strEquipType;
    [SerializeField]
    private int _strSoulType;
    [SerializeField]
    private int _iAmount;
    [SerializeField]
    private string _strBasePackage;
    [SerializeField]
    private int _iLevel;
    [SerializeField]
    private string _strUpItem;
    [SerializeField]
    private int _iSoulClass;
    [SerializeField]
    private int _iSoulPoint;
    [SerializeField]
    private int _iUpAmount;
    [SerializeField]
    private int _iUpLevel;
    [SerializeField]
    private string _strEffectPath;
    [SerializeField]
    private int _iUpLevelCost;
    [SerializeField]
    private string _iAdvanceItem;
    [SerializeField]
    private string _iAdvanceSoul;
    #endregion

    #region 接口
    [XmlAttribute("EquipType")]
    public string strEquipType
    {
        get { return _strEquipType; }
        set { _strEquipType = value; }
    }

    /// <summary>
    /// Despite its str prefix this is an int, so the SoulType attribute must hold an integer or
    /// XmlSerializer fails the whole load.
    /// </summary>
    [XmlAttribute("SoulType")]
    public int strSoulType
    {
        get { return _strSoulType; }
        set { _strSoulType = value; }
    }

    [XmlAttribute("Amount")]
    public int iAmount
    {
        get { return _iAmount; }
        set { _iAmount = value; }
    }

    [XmlAttribute("BasePackage")]
    public string strBasePackage
    {
        get { return _strBasePackage; }
        set { _strBasePackage = value; }
    }

    [XmlAttribute("Level")]
    public int iLevel
    {
        get { return _iLevel; }
        set { _iLevel = value; }
    }

    [XmlAttribute("UpItem")]
    public string strUpItem
    {
        get { return _strUpItem; }
        set { _strUpItem = value; }
    }

    [XmlAttribute("SoulClass")]
    public int iSoulClass
    {
        get { return _iSoulClass; }
        set { _iSoulClass = value; }
    }

    [XmlAttribute("SoulPoint")]
    public int iSoulPoint
    {
        get { return _iSoulPoint; }
        set { _iSoulPoint = value; }
    }

    /// <summary>
    /// The property name and the attribute name differ here: iUpAmount is filled from the
    /// UpSoulPoint attribute, so look for that name in the XML.
    /// </summary>
    [XmlAttribute("UpSoulPoint")]
    public int iUpAmount
    {
        get { return _iUpAmount; }
        set { _iUpAmount = value; }
    }

    [XmlAttribute("UpLevel")]
    public int iUpLevel
    {
        get { return _iUpLevel; }
        set { _iUpLevel = value; }
    }

    [XmlAttribute("Effect")]
    public string strEffectPath
    {
        get { return _strEffectPath; }
        set { _strEffectPath = value; }
    }

    [XmlAttribute("UpLevelCost")]
    public int iUpLevelCost
    {
        get { return _iUpLevelCost; }
        set { _iUpLevelCost = value; }
    }
    /// <summary>
    /// AdvanceItem and AdvanceSoul are strings despite their i prefix; they are kept as raw text
    /// and nothing in this class splits or parses them.
    /// </summary>
    [XmlAttribute("AdvanceItem")]
    public string iAdvanceItem
    {
        get { return _iAdvanceItem; }
        set { _iAdvanceItem = value; }
    }

    [XmlAttribute("AdvanceSoul")]
    public string iAdvanceSoul
    {
        get { return _iAdvanceSoul; }
        set { _iAdvanceSoul = value; }
    }

    #endregion
}
