/*
 * Strengthening cost row keyed by integer ID, carrying Money and Material amounts read from XML
 * attributes; its Init does nothing.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class EquipStrengthen : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [UnityEngine.SerializeField]
    private int _Money;
    [XmlAttributeAttribute("Money")]
    public int Money
    {
        get { return _Money; }
        set { _Money = value; }
    }

    [UnityEngine.SerializeField]
    private int _Material;
    [XmlAttributeAttribute("Material")]
    public int Material
    {
        get { return _Material; }
        set { _Material = value; }
    }

    #region ITemplateImpl

    /// <summary>
    /// The ID attribute is the dictionary key for EquipStrengthenData.
    /// </summary>
    public int GetKey()
    {
        return this.ID;
    }
    public void Init()
    { }

    #endregion
}
