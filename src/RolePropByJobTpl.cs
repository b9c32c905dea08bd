/*
 * Holds per-ID text for role properties: a main property name and the description strings SNHDesc,
 * AgileDesc, PNYDesc and TotalDesc, with RolePropByJobData as their table. Every value is a string
 * kept as read from XML; nothing is parsed, and Init is empty.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class RolePropByJobTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    /// <summary>
    ///Id
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private string _MainProp;
    /// <summary>
    /// 主属性
    /// </summary>
    [XmlAttribute("MainProp")]
    public string MainProp
    {
        get { return _MainProp; }
        set { _MainProp = value; }
    }

    [SerializeField]
    private string _SNHDesc;
    /// <summary>
    /// 力量描述
    /// </summary>
    [XmlAttribute("SNHDesc")]
    public string SNHDesc
    {
        get { return _SNHDesc; }
        set { _SNHDesc = value; }
    }

    [SerializeField]
    private string _AgileDesc;
    /// <summary>
    /// 敏捷描述
    /// </summary>
    [XmlAttribute("AgileDesc")]
    public string AgileDesc
    {
        get { return _AgileDesc; }
        set { _AgileDesc = value; }
    }

    [SerializeField]
    private string _PNYDesc;
    [XmlAttribute("PNYDesc")]
    public string PNYDesc
    {
        get { return _PNYDesc; }
        set { _PNYDesc = value; }
    }

    [SerializeField]
    private string _TotalDesc;
    /// <summary>
    /// 总属性
    /// </summary>
    [XmlAttribute("TotalDesc")]
    public string TotalDesc
    {
        get { return _TotalDesc; }
        set { _TotalDesc = value; }
    }

    /// <summary>
    /// The int ID is the table key; no other lookup is provided here.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}

/// <summary>
/// No Init override, so loading relies entirely on the base table initialisation.
/// </summary>
public class RolePropByJobData : TemplateDict<int, RolePropByJobTpl>
{
    // Functions
    public RolePropByJobData()
        : base()
    {
    }
}
