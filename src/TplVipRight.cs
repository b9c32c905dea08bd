/*
 * VIP right record keyed by its string ID. Its per-level values arrive as one comma-separated
 * ValueArray attribute, which Init splits into valueArray for VipRightData to index by VIP level.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// vip权益表的本地数据的类型
/// </summary>
[Serializable]
[XmlType("Property")]
public class TplVipRight : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    [SerializeField]
    private string _ValueArray;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private int _Level;
    [SerializeField]
    public string[] valueArray;

    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("ValueArray")]
    public string ValueArray
    {
        get { return _ValueArray; }
        set { _ValueArray = value; }
    }
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    [XmlAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }
   
    public string GetKey() { return ID; }

    public void Init()
    {
        // With no text, valueArray keeps its prior value. Because ValueArray is cleared after the
        // split, a second Init also returns here.
        if (string.IsNullOrEmpty(ValueArray))
        {
            return;
        }
        valueArray = ValueArray.Split(',');
        ValueArray = string.Empty;
    }
}
