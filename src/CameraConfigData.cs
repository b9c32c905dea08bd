/*
 * Camera settings as string ID/value pairs read from XML, held in a table keyed by ID. Value stays
 * raw text, since nothing here parses it.
 */
using UnityEngine;
using System.Xml.Serialization;


[System.Serializable]
[XmlTypeAttribute("Property")]
public class CameraConfigTpl : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("Value")]
    public string Value
    {
        get { return _Value; }
        set { _Value = value; }
    }

    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _Value;

    /// <summary>
    /// Key is the ID text unchanged.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class CameraConfigData : TemplateDict<string, CameraConfigTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
