/*
 * Describes scene connections read from XML. Each Scene element carries an ID and a Doors list of
 * Door elements. Each door gives its own position, facing and island, plus the scene, island and
 * position it leads to. CrossSceneInfo is keyed by scene ID, and its Init does nothing. Door has
 * no key and lives only inside a scene's list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;


[System.Serializable]
[XmlTypeAttribute("Scene")]
public class CrossSceneInfo : ITemplate<string> 
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    /// <summary>
    /// XmlSerializer expects a Doors wrapper element holding one Door element per entry. If the
    /// wrapper is absent, the list stays null.
    /// </summary>
    [XmlArrayAttribute("Doors")]
    public List<Door> Doors
    {
        get { return _Doors; }
        set { _Doors = value; }
    }

    [SerializeField]
    private string _ID;
    [SerializeField]
    private List<Door> _Doors;

    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}


[System.Serializable]
[XmlRootAttribute("Door")]
public class Door
{
    /// <summary>
    /// The door's ID comes from the attribute "DID", not "ID".
    /// </summary>
    [XmlAttributeAttribute("DID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    [XmlAttributeAttribute("PosX")]
    public float PosX
    {
        get { return _PosX; }
        set { _PosX = value; }
    }
    [XmlAttributeAttribute("PosY")]
    public float PosY
    {
        get { return _PosY; }
        set { _PosY = value; }
    }
    [XmlAttributeAttribute("PosZ")]
    public float PosZ
    {
        get { return _PosZ; }
        set { _PosZ = value; }
    }
    [XmlAttributeAttribute("Type")]
    public int Type
    {
        get { return _type; }
        set { _type = value; }
    }
    [XmlAttributeAttribute("ay")]
    public float ay
    {
        get { return _ay; }
        set { _ay = value; }
    }
    /// <summary>
    /// Island is the door's own island, while TIsland and TScene below name the destination island
    /// and scene.
    /// </summary>
    [XmlAttributeAttribute("Island")]
    public string IslandID
    {
        get { return _islandID; }
        set { _islandID = value; }
    }
    [XmlAttributeAttribute("TIsland")]
    public string ToIslandID
    {
        get { return _ToislandID; }
        set { _ToislandID = value; }
    }
    [XmlAttributeAttribute("TScene")]
    public string ToSceneID
    {
        get { return _ToSceneID; }
        set { _ToSceneID = value; }
    }
    /// <summary>
    /// TPosX, TPosY and TPosZ are destination coordinates, kept apart from the door's own PosX,
    /// PosY and PosZ.
    /// </summary>
    [XmlAttributeAttribute("TPosX")]
    public float TPosX
    {
        get { return _TPosX; }
        set { _TPosX = value; }
    }
    [XmlAttributeAttribute("TPosY")]
    public float TPosY
    {
        get { return _TPosY; }
        set { _TPosY = value; }
    }
    [XmlAttributeAttribute("TPosZ")]
    public float TPosZ
    {
        get { return _TPosZ; }
        set { _TPosZ = value; }
    }

    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _Name;

    [SerializeField]
    private float _PosX;

    [SerializeField]
    private float _PosY;

    [SerializeField]
    private float _PosZ;

    [SerializeField]
    private int _type;

    [SerializeField]
    private float _ay;

    [SerializeField]
    private string _islandID;

    [SerializeField]
    private string _ToislandID;

    [SerializeField]
    private string _ToSceneID;

    [SerializeField]
    private float _TPosX;

    [SerializeField]
    private float _TPosY;

    [SerializeField]
    private float _TPosZ;

    /// <summary>
    /// These fields carry no XML attribute, and nothing in this file builds Position or ToPostion
    /// from the float coordinates. They keep their defaults until some other code sets them.
    /// </summary>
    public string SceneID;
    public Vector3 Position;
    public Vector3 ToPostion;
}
