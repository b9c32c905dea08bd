/*
 * Maps one XML "Property" element to an item compose rule: the item consumed, how many, the
 * currency cost and a fast-compose value.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlType("Property")]
public class ItemCompose : ITemplate<string>
{
    [SerializeField]
    private string _id;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _id; }
        set { _id = value; }
    }
    [SerializeField]
    private int _ConsumeNum;
    [XmlAttribute("ConsumeNum")]
    public int ConsumeNum
    {
        get { return _ConsumeNum; }
        set { _ConsumeNum = value; }
    }
    [SerializeField]
    private string _ConsumeItem;
    [XmlAttribute("ConsumeItem")]
    public string ConsumeItem
    {
        get { return _ConsumeItem; }
        set { _ConsumeItem = value; }
    }
    [SerializeField]
    private int _ConsumeCapital;
    [XmlAttribute("ConsumeCapital")]
    public int ConsumeCapital
    {
        get { return _ConsumeCapital; }
        set { _ConsumeCapital = value; }
    }
    [SerializeField]
    private int _FastCompose;
    [XmlAttribute("FastCompose")]
    public int FastCompose
    {
        get { return _FastCompose; }
        set { _FastCompose = value; }
    }

    /// <summary>
    /// The key is ConsumeItem rather than ID, so two rules consuming the same item share a key.
    /// </summary>
    public string GetKey()
    {
        return ConsumeItem;
    }

    public void Init()
    {

    }
}
