/*
 * Holds soul facade rows read from XML Property elements, each row keyed by its string ID.
 * SoulFacadeData is the container for these rows. Each row carries profession, gender, soul level,
 * class, weapon and model values exactly as they appear in the XML.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

public class SoulFacadeData : TemplateDict<string, SoulFacadeTpl>
{
    #region ISerializable Members
    /// <summary>
    /// Only runs the base initialization; this table builds no extra indexes of its own.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
    #endregion
}

/// <summary>
/// XmlType("Property") makes each row an element named Property, and every XmlAttribute below maps
/// one attribute of that element. SerializeField on the private backing fields lets Unity serialize
/// them as well.
/// </summary>
[Serializable, XmlType("Property")]
public class SoulFacadeTpl : ITemplate<string>
{
    /// <summary>
    /// SoulFacadeTpl.ID
    /// </summary>
    [SerializeField]
    private string _ID;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.Professional
    /// </summary>
    [SerializeField]
    int _Professional;
    [XmlAttribute("Professional")]
    public int Professional
    {
        get { return _Professional; }
        set { _Professional = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.Gender
    /// </summary>
    [SerializeField]
    int _Gender;
    [XmlAttribute("Gender")]
    public int Gender
    {
        get { return _Gender; }
        set { _Gender = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.AllSoulLevel
    /// </summary>
    [SerializeField]
    int _AllSoulLevel;
    [XmlAttribute("AllSoulLevel")]
    public int AllSoulLevel
    {
        get { return _AllSoulLevel; }
        set { _AllSoulLevel = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.SoulClass
    /// </summary>
    [SerializeField]
    int _SoulClass;
    [XmlAttribute("SoulClass")]
    public int SoulClass
    {
        get { return _SoulClass; }
        set { _SoulClass = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.Weapoms
    /// </summary>
    [SerializeField]
    string _Weapoms;
    /// <summary>
    /// The value is kept as a raw string; nothing in this class splits or parses it.
    /// </summary>
    [XmlAttribute("Weapoms")]
    public string Weapoms
    {
        get { return _Weapoms; }
        set { _Weapoms = value; }
    }

    /// <summary>
    /// SoulFacadeTpl.Model
    /// </summary>
    [SerializeField]
    string _Model;
    [XmlAttribute("Model")]
    public string Model
    {
        get { return _Model; }
        set { _Model = value; }
    }

    /// <summary>
    /// The row's key is its ID attribute, so lookups in SoulFacadeData use the same string as the
    /// XML.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    /// <summary>
    /// The row has no derived fields, so there is nothing to prepare after loading.
    /// </summary>
    public void Init() { }
}
