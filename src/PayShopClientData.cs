/*
 * Holds the pay shop client rows, each with a name, description, icon and IsItem value, keyed by
 * the string ID attribute. PayShopClientData stores them and adds no lookups beyond TemplateDict.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PayShopClientData : TemplateDict<string, PayShopClientTpl>
{
    public override void Init()
    {
        base.Init();
    }
}

[XmlTypeAttribute("Property")]
[Serializable]
public class PayShopClientTpl : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get
        {
            return _ID;
        }
        set
        {
            _ID = value;
        }
    }

    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
        }
    }

    [XmlAttributeAttribute("Desc")]
    public string Desc
    {
        get
        {
            return _Desc;
        }
        set
        {
            _Desc = value;
        }
    }

    [XmlAttributeAttribute("Icon")]
    public string Icon
    {
        get
        {
            return _Icon;
        }
        set
        {
            _Icon = value;
        }
    }

    /// <summary>
    /// Stored as an int straight from the XML, with no conversion to a boolean here.
    /// </summary>
    [XmlAttributeAttribute("IsItem")]
    public int IsItem
    {
        get
        {
            return _IsItem;
        }
        set
        {
            _IsItem = value;
        }
    }

    /// <summary>
    /// The ID attribute is the key, so each ID can have only one row.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Has nothing to derive, since every field maps directly to an attribute.
    /// </summary>
    public void Init()
    {
    }
    [SerializeField] private string _ID;
    [SerializeField] private string _Name;
    [SerializeField] private string _Desc;
    [SerializeField] private string _Icon;
    [SerializeField] private int _IsItem;
}
