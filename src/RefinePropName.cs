/*
 * Holds per-ID refine property names: the four XML attributes One to Four are read as strings, and
 * after loading Init copies them into the Pos array so callers can pick a name by position.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class RefinePropName : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private string _One;
    /// <summary>
    ///One 
    /// </summary>
    [XmlAttribute("One")]
    public string One
    {
        get { return _One; }
        set { _One = value; }
    }

    [SerializeField]
    private string _Two;
    /// <summary>
    ///Two
    /// </summary>
    [XmlAttribute("Two")]
    public string Two
    {
        get { return _Two; }
        set { _Two = value; }
    }

    [SerializeField]
    private string _Three;
    /// <summary>
    ///Three
    /// </summary>
    [XmlAttribute("Three")]
    public string Three
    {
        get { return _Three; }
        set { _Three = value; }
    }
    [SerializeField]
    private string _Four;
    /// <summary>
    ///四属性名称索引
    /// </summary>
    [XmlAttribute("Four")]
    public string Four
    {
        get { return _Four; }
        set { _Four = value; }
    }

    /// <summary>
    /// Pos is filled only by Init, so reading it before Init misses the XML values.
    /// </summary>
    [SerializeField]
    public string[] Pos;
    public string GetKey()
    {
        return Id;
    }

    public void Init()
    {
        // Fixed order: Pos[0] is One and Pos[3] is Four, so position n maps to index n-1; a
        // missing attribute leaves null in its slot.
        Pos = new string[] { One, Two, Three, Four };
    }
}
