/*
 * Holds rows keyed by a string ID that pair a sprite, icon and UI panel name with a child
 * parameter and an Activity text value. XmlSerializer fills the attribute-mapped properties, and
 * Init then derives the FuncActivity flag from the loaded Activity string, so that flag means
 * something only after Init has run. FuncRecData keys these rows by string, matching GetKey.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class FuncRecTpl : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string _ID;
    [UnityEngine.SerializeField]
    private string _SpriteName;
    [UnityEngine.SerializeField]
    private string iconName;
    [UnityEngine.SerializeField]
    private string _UIPanel;
    [UnityEngine.SerializeField]
    private int _ChildParam;
    [UnityEngine.SerializeField]
    private string _Activity;
    /// <summary>
    /// Public and without an XmlAttribute, unlike the other members; its value is set by Init from
    /// Activity rather than read from an attribute.
    /// </summary>
    [UnityEngine.SerializeField]
    public bool FuncActivity;

    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("SpriteName")]
    public string SpriteName
    {
        get { return _SpriteName; }
        set { _SpriteName = value; }
    }

    [XmlAttributeAttribute("IconName")]
    public string IconName
    {
        get { return iconName; }
        set { iconName = value; }
    }

    [XmlAttributeAttribute("UIPanel")]
    public string UIPanel
    {
        get { return _UIPanel; }
        set { _UIPanel = value; }
    }

    [XmlAttributeAttribute("ChildParam")]
    public int ChildParam
    {
        get { return _ChildParam; }
        set { _ChildParam = value; }
    }

    [XmlAttributeAttribute("Activity")]
    public string Activity
    {
        get { return _Activity; }
        set { _Activity = value; }
    }

    public string GetKey()
    {
        return this.ID;
    }

    public void Init()
    {
        // This is an exact, case-sensitive match: Activity "True" gives true, while "true",
        // "TRUE", an empty string or a missing attribute (null) all give false.
        FuncActivity = (Activity == "True") ? true : false;
    }
}

/// <summary>
/// 模板数据
/// </summary>
public class FuncRecData : TemplateDict<string, FuncRecTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
