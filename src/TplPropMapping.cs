/*
 * A string-to-string table in which each TplPropMapping record is keyed by its ID attribute and
 * carries one Val string, and PropMappingData adds no methods to TemplateDict.
 */
using System.Xml.Serialization;
using UnityEngine;

public class PropMappingData : TemplateDict<string, TplPropMapping>
{
}

[System.Serializable]
[XmlType("Property")]
public class TplPropMapping : ITemplate<string>
{
    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _Val;

    public string GetKey()
    {
        return (ID);
    }

    public void Init()
    {
    }

    #region interface

    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("Val")]
    public string Val
    {
        get { return _Val; }
        set { _Val = value; }
    }

    #endregion
}
