/*
 * Holds one building's configuration row read from the XML attributes of a Property element. The
 * row has a camp, an NPC id kept as a string, an X/Z ground position, an orientation, a priority
 * value, a line number and a description. Each public property wraps a Unity-serialized private
 * field, so Unity and XmlSerializer read and write the same value.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class GVGBuildingTpl : ITemplate<int>
{
    [SerializeField]
    private int id;

    [SerializeField]
    private int camp;

    [SerializeField]
    private string npcid;

    /// <summary>
    /// The position has only X and Z, so no height is stored for a building.
    /// </summary>
    [SerializeField]
    private float posx;

    [SerializeField]
    private float posz;

    [SerializeField]
    private float orient;

    [SerializeField]
    private int beattactedpri;

    [SerializeField]
    private int linenum;

    [SerializeField]
    private string desc;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttribute("Camp")]
    public int Camp
    {
        get { return camp; }
        set { camp = value; }
    }

    [XmlAttribute("NpcID")]
    public string NpcID
    {
        get { return npcid; }
        set { npcid = value; }
    }

    [XmlAttribute("PosX")]
    public float PosX
    {
        get { return posx; }
        set { posx = value; }
    }

    [XmlAttribute("PosZ")]
    public float PosZ
    {
        get { return posz; }
        set { posz = value; }
    }

    [XmlAttribute("Orient")]
    public float Orient
    {
        get { return orient; }
        set { orient = value; }
    }
    
    [XmlAttribute("BeAttactedPRI")]
    public int BeAttactedPRI
    {
        get { return beattactedpri; }
        set { beattactedpri = value; }
    }

    [XmlAttribute("LineNum")]
    public int LineNum
    {
        get { return linenum; }
        set { linenum = value; }
    }

    [XmlAttribute("Desc")]
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }

    /// <summary>
    /// This is a text key built from the BUILDING- prefix and id, separate from the integer key
    /// returned by GetKey.
    /// </summary>
    public string Key
    {
        get 
        {
            return TemplateUtilTools.StringBuilder("BUILDING-", id);
        }
    }

    /// <summary>
    /// Returns ID as the template's integer key.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Nothing is derived after loading, so Init does no work.
    /// </summary>
    public void Init()
    {

    }
}
