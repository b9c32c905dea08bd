/*
 * Cumulative-login award table keyed by integer ID. Each row is mapped to the XML type Property
 * and carries an Award string and a NeedDay count, read from attributes of the same names.
 */
using ProtoBuf;
using System;
using System.Xml.Serialization;

/// <summary>
///  累积登录奖励
/// </summary>
public class CumulativeAwardsData : TemplateDict<int, TplCumulativeAwards>
{
    public CumulativeAwardsData() { }
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplCumulativeAwards : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [UnityEngine.SerializeField]
    private string _Award;
    [XmlAttributeAttribute("Award")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }

    [UnityEngine.SerializeField]
    private int _NeedDay;
    [XmlAttributeAttribute("NeedDay")]
    public int NeedDay
    {
        get { return _NeedDay; }
        set { _NeedDay = value; }
    }

    /// <summary>
    /// The ID attribute is also the dictionary key.
    /// </summary>
    public int GetKey()
    {
        return this.ID;
    }
    public void Init()
    { }

}
