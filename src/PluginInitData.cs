/*
 * Holds plugin initialisation rows keyed by the string ID attribute, each with an int Name value.
 * PluginInitData stores them without any lookups of its own.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PluginInitData : TemplateDict<string, PluginInit>
{
    public override void Init()
    {
        base.Init();
    }
}

[XmlTypeAttribute("Property")]
[Serializable]
public class PluginInit : ITemplate<string>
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

    /// <summary>
    /// Read from XML as an int, so a non-numeric Name attribute cannot be loaded.
    /// </summary>
    [XmlAttributeAttribute("Name")]
    public int Name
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

    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
    [SerializeField] private string _ID;
    [SerializeField] private int _Name;
}
