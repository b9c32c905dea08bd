/*
 * Holds one buff placement row read from the XML attributes of a Property element: an ID, a type,
 * an interval, a position string and a buffer id string. Each public property wraps a
 * Unity-serialized private field, so Unity and XmlSerializer both see the same value. x and z are
 * not set from the XML; they are filled only when SetPosition is called.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class GVGBuffTpl : ITemplate<int>
{
    [SerializeField]
    private int id;

    [SerializeField]
    private int type;

    [SerializeField]
    private int interval;

    [SerializeField]
    private string pos;
    [SerializeField]
    private string bufferid;

    /// <summary>
    /// x and z are not updated when Pos is assigned; they change only through SetPosition.
    /// </summary>
    [XmlIgnore]
    public float x = 0;
    [XmlIgnore]
    public float z = 0;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttribute("Type")]
    public int Type
    {
        get { return type; }
        set { type = value; }
    }

    [XmlAttribute("Interval")]
    public int Interval
    {
        get { return interval; }
        set { interval = value; }
    }

    [XmlAttribute("Pos")]
    public string Pos
    {
        get { return pos; }
        set { pos = value; }
    }

    /// <summary>
    /// The string is parsed as a full Vector3, and only the x and z components are kept, so any
    /// height in the string is dropped.
    /// </summary>
    public void SetPosition(string str)
    {   
        Vector3 pos = new Vector3();
        TemplateUtilTools.TryParseVector3(str, out pos);
        x = pos.x;
        z = pos.z;
    }

    [XmlAttribute("BufferId")]
    public string BufferId
    {
        get { return bufferid; }
        set { bufferid = value; }
    }

    /// <summary>
    /// This is a text key built from the BUFF- prefix and id, separate from the integer key that
    /// GetKey returns.
    /// </summary>
    public string Key
    {
        get
        {
            return TemplateUtilTools.StringBuilder("BUFF-", id);
        }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}
