/*
 * Integer-keyed table of rows mapped to the XML type Property. Each row gives a Number, a currency
 * ID with a Price, a Score and a Rewards string, and the dictionary class adds nothing to its
 * base.
 */
using ProtoBuf;
using System;
using System.Xml.Serialization;

public class DivineWeaponData : TemplateDict<int, DivineWeaponStruct>
{

    public DivineWeaponData() { }
} 

[System.Serializable]
[XmlTypeAttribute("Property")]
public class DivineWeaponStruct : ITemplate<int>
{
    /// <summary>
    /// 序号
    /// </summary>
    [UnityEngine.SerializeField]
    private int _id;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _id; }
        set{ _id = value;}
    }

    [UnityEngine.SerializeField]
    private int _Number;

    [XmlAttributeAttribute("Number")]
    public int Number
    {
        get { return _Number; }
        set{ _Number = value;}
    }

    /// <summary>
    /// 代表货币库中的序号
    /// </summary>
    [UnityEngine.SerializeField]
    private int _CapitalID;

    [XmlAttributeAttribute("CapitalID")]
    public int CapitalID
    {
        get { return _CapitalID; }
        set { _CapitalID = value; }
    }

    /// <summary>
    /// 代表消耗价格
    /// </summary>
    [UnityEngine.SerializeField]
    private int _Price;

    [XmlAttributeAttribute("Price")]
    public int Price
    {
        get { return _Price; }
        set { _Price = value; }
    }

    /// <summary>
    /// 积分
    /// </summary>
    [UnityEngine.SerializeField]
    private int _Score;

    [XmlAttributeAttribute("Score")]
    public int Score
    {
        get { return _Score; }
        set { _Score = value; }
    }

    /// <summary>
    /// 奖励
    /// </summary>
    [UnityEngine.SerializeField]
    private string _Rewards;

    /// <summary>
    /// Rewards stays an unparsed string, and no format is checked here.
    /// </summary>
    [XmlAttributeAttribute("Rewards")]
    public string Rewards
    {
        get { return _Rewards; }
        set { _Rewards = value; }
    }

    /// <summary>
    /// Returns the backing field of ID, so the ID attribute is the key.
    /// </summary>
    public int GetKey()
    {
        return _id;
    }
    public void Init()
    { }
}
