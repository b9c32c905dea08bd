/*
 * Maps an item type to its comma-separated button names, which Init splits.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable, XmlType("Property")]
public class ItemBtn : ITemplate<int>
{
    [XmlAttribute("ItemType")]
    public int iItemType
    {
        get { return _iItemType; }
        set { _iItemType = value; }
    }
    [SerializeField]
    private int _iItemType;

    [XmlAttribute("BtnName")]
    public string iBtnName
    {
        get { return _iBtnName; }
        set { _iBtnName = value; }
    }
    private string _iBtnName;

    [SerializeField]
    public string[] btnTypeList;

    public int GetKey()
    {
        return iItemType;
    }

    /// <summary>
    /// Splits "a,b" into two names and then blanks iBtnName, so a second call yields one empty
    /// name.
    /// </summary>
    public void Init()
    {
        btnTypeList = iBtnName.Split(',');
        iBtnName = string.Empty;
    }
}
