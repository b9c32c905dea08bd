/*
 * Defines two item configuration types read from XML attributes, and both extend ItemInfo.
 * EquipItemInfo rows carry gendered model and photo paths, a class limit and package references.
 * BianstoneInfo rows add a single StonePos. Each private field carries SerializeField for Unity,
 * while its public property carries the XML attribute name. Each type also has a copy method that
 * builds a new instance with an object initializer, assigning the shared ItemInfo properties first
 * and its own after. The copy can then be edited without altering the loaded configuration object.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;


[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class EquipItemInfo : ItemInfo
{
    #region 属性
    [SerializeField]
    private string _strEquipType;
    //女1模型
    [SerializeField]
    private string _strOriFemaleModel1;
    //女2模型
    [SerializeField]
    private string _strOriFemaleModel2;

    [SerializeField]
    private string _strOriMaleModel1;
    [SerializeField]
    private string _strOriMaleModel2;
    [SerializeField]
    private int _iClasslimit;
    [SerializeField]
    private string _strBasePackage;
    [SerializeField]
    private int _strAddPackage;
    [SerializeField]
    private string _strStrPackage;
    [SerializeField]
    private string _strModifyPackage;
    [SerializeField]
    private string _strMalePhoto;
    [SerializeField]
    private string _strFemalePhoto;

    #endregion

#region 接口
    [XmlAttribute("EquipType")]
    public string strEquipType
    {
        get { return _strEquipType; }
        set { _strEquipType = value; }
    }
    [XmlAttribute("OriFemaleModel1")]
    public string strOriFemaleModel1
    {
        get { return _strOriFemaleModel1; }
        set { _strOriFemaleModel1 = value; }
    }
    [XmlAttribute("OriFemaleModel2")]
    public string strOriFemaleModel2
    {
        get { return _strOriFemaleModel2; }
        set { _strOriFemaleModel2 = value; }
    }
    [XmlAttribute("OriMaleModel1")]
    public string strOriMaleModel1
    {
        get { return _strOriMaleModel1; }
        set { _strOriMaleModel1 = value; }
    }
    [XmlAttribute("OriMaleModel2")]
    public string strOriMaleModel2
    {
        get { return _strOriMaleModel2; }
        set { _strOriMaleModel2 = value; }
    }
    [XmlAttribute("ClassLimit")]
    public int iClasslimit
    {
        get { return _iClasslimit; }
        set { _iClasslimit = value; }
    }
    
    [XmlAttribute("BasePackage")]
    public string strBasePackage
    {
        get { return _strBasePackage;}
        set { _strBasePackage = value; }
    }
    /// <summary>
    /// AddPackage is read as an int, unlike the string BasePackage and StrPackage, so a non-integer
    /// attribute makes XmlSerializer fail on the load.
    /// </summary>
    [XmlAttribute("AddPackage")]
    public int strAddPackage
    {
        get { return _strAddPackage; }
        set { _strAddPackage = value; }
    }
    [XmlAttribute("StrPackage")]
    public string strStrPackage
    {
        get { return _strStrPackage; }
        set { _strStrPackage = value; }
    }
    /// <summary>
    /// Bound to the ModifyLevel attribute rather than ModifyPackage, so XML rows must use that name
    /// for this value to arrive.
    /// </summary>
    [XmlAttribute("ModifyLevel")]
    public string strModifyPackage
    {
        get { return _strModifyPackage; }
        set { _strModifyPackage = value; }
    }
    [XmlAttribute("MalePhoto")]
    public string strMalePhoto
    {
        get { return _strMalePhoto; }
        set { _strMalePhoto = value; }
    }
    [XmlAttribute("FemalePhoto")]
    public string strFemalePhoto
    {
        get { return _strFemalePhoto; }
        set { _strFemalePhoto = value; }
    }
#endregion

    /// <summary>
    /// Builds a new EquipItemInfo through the property setters. It assigns eleven ItemInfo
    /// properties and all twelve equipment properties, covering every field this class declares.
    /// Changing a string or int property on the result leaves the source object as it was.
    /// </summary>
    public EquipItemInfo CopyEquipInfo()
    {
        EquipItemInfo equip = new EquipItemInfo()
        {
            strID = strID,
            strPhoto = strPhoto,
            strScript = strScript,
            resource = resource,
            iItemType = iItemType,
            iColorLevel = iColorLevel,
            iMaxAmount = iMaxAmount,
            iLimitLevel = iLimitLevel,
            iSellPrice = iSellPrice,
            iValidType = iValidType,
            iValidTime = iValidTime,
            strEquipType = strEquipType,
            strOriFemaleModel1 = strOriFemaleModel1,
            strOriFemaleModel2 = strOriFemaleModel2,
            strOriMaleModel1 = strOriMaleModel1,
            strOriMaleModel2 = strOriMaleModel2,
            iClasslimit = iClasslimit,
            strBasePackage = strBasePackage,
            strAddPackage = strAddPackage,
            strStrPackage = strStrPackage,
            strModifyPackage = strModifyPackage,
            strMalePhoto = strMalePhoto,
            strFemalePhoto = strFemalePhoto
        };
        return equip;
    }
}

/// <summary>
/// A stone item that adds only a StonePos value to ItemInfo; it uses the same Property XML type
/// name as EquipItemInfo.
/// </summary>
[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class BianstoneInfo : ItemInfo
{
    [SerializeField]
    private int _StonePos;


    /// <summary>
    /// Plain int position read from the StonePos attribute; no range is enforced here.
    /// </summary>
    [XmlAttribute("StonePos")]
    public int StonePos
    {
        get { return _StonePos; }
        set { _StonePos = value; }
    }

    /// <summary>
    /// StonePos is copied along with the base fields; uniqueId is copied here, unlike in
    /// CopyEquipInfo.
    /// </summary>
    public BianstoneInfo Copy()
    {
        BianstoneInfo eq = new BianstoneInfo()
        {
            strID = strID,
            strPhoto = strPhoto,
            strScript = strScript,
            resource = resource,
            iItemType = iItemType,
            iColorLevel = iColorLevel,
            iMaxAmount = iMaxAmount,
            iLimitLevel = iLimitLevel,
            iSellPrice = iSellPrice,
            iValidType = iValidType,
            iValidTime = iValidTime,
            uniqueId = uniqueId,
            StonePos = StonePos
        };

        return eq;

    }

}
