/*
 * PowerTipData indexes PowerTipTpl records by integer ID, and each record keeps its string LinkID
 * and Desc as read from XML.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PowerTipData : TemplateDict<int, PowerTipTpl>
{
    /// <summary>
    /// Adds nothing beyond forwarding to the base Init.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}

[System.Serializable]
[XmlType("Property")]
public class PowerTipTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;

    [SerializeField]
    private string _LinkID;

    [SerializeField]
    private string _Desc;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("LinkID")]
    public string LinkID
    {
        get { return _LinkID; }
        set { _LinkID = value; }
    }

    [XmlAttribute("Desc")]
    public string Desc
    {
        get { return _Desc; }
        set { _Desc = value; }
    }


    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}
