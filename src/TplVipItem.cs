/*
 * VIP item record read by XmlSerializer from Property attributes and keyed by ID. ItemConfigID and
 * Award stay as raw text and both prices stay as ints, since Init changes nothing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// VIpItem的数据基类
/// </summary>
[Serializable]
[XmlType("Property")]
public class TplVipItem : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private string _ItemConfigID;
    [SerializeField]
    private string _Award;
    /// <summary>
    /// OriginalPrice and Price come from separate attributes, so the two may differ in the data.
    /// </summary>
    [SerializeField]
    private int _OriginalPrice;
    [SerializeField]
    private int _Price;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    [XmlAttribute("ItemConfigID")]
    public string ItemConfigID
    {
        get { return _ItemConfigID; }
        set { _ItemConfigID = value; }
    }
    [XmlAttribute("Award")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }
    [XmlAttribute("OriginalPrice")]
    public int OriginalPrice
    {
        get { return _OriginalPrice; }
        set { _OriginalPrice = value; }
    }
    [XmlAttribute("Price")]
    public int Price
    {
        get { return _Price; }
        set { _Price = value; }
    }

    /// <summary>
    /// GetKey returns ID, matching the int key of VIPItemData.
    /// </summary>
    public int GetKey() { return ID; }

    public void Init()
    {

    }
}
