/*
 * Describes one bounded region on a nation map as read from XML: its type, sprite names for the
 * normal, gray and pressed looks, a position, an offset, a size and a list of corner points. The
 * template is keyed by the integer Id attribute, and Init does nothing. Corner points come from a
 * NationCornerPoints child element whose items carry PosX and PosY attributes; each item is parsed
 * into a NationCornerPoint.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;
using System.Collections.Generic;


[Serializable]
[XmlType("Property")]
public class NationBoundTemplate : ITemplate<int>
{
	[SerializeField]
	private int _id;

    [SerializeField]
    private string _Name;

    [SerializeField]
    private int _type;

    [SerializeField]
    private string _spriteNormal;

    [SerializeField]
    private string _spriteGray;

    [SerializeField]
    private string _spritePress;

    [SerializeField]
    private float _posX;

    [SerializeField]
    private float _posY;

    [SerializeField]
    private float _offsetX;

    [SerializeField]
    private float _offsetY;

    [SerializeField]
    private float _dimSizeX;

    [SerializeField]
    private float _dimSizeY;

    [SerializeField]
    private List<NationCornerPoint> _cornerPoints;

    /// <summary>
    /// The XML attribute here is "Id", not "ID" as in the other tables, and XML attribute names are
    /// case-sensitive.
    /// </summary>
    [XmlAttribute("Id")]
	public int ID
	{
		get { return _id; }
		set { _id = value; }
	}

    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    /// <summary>
    /// type is read from the NationType attribute.
    /// </summary>
    [XmlAttribute("NationType")]
    public int type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// Only sprite names are stored here; no sprite is loaded.
    /// </summary>
    [XmlAttribute("SpriteNormal")]
    public string spriteNormal
    {
        get { return _spriteNormal; }
        set { _spriteNormal = value; }
    }

    [XmlAttribute("SpriteGray")]
    public string spriteGray
    {
        get { return _spriteGray; }
        set { _spriteGray = value; }
    }

    [XmlAttribute("SpritePress")]
    public string spritePress
    {
        get { return _spritePress; }
        set { _spritePress = value; }
    }

    /// <summary>
    /// The position, offset and size pairs are stored as read, and nothing here adds the offset to
    /// the position.
    /// </summary>
    [XmlAttribute("PosX")]
    public float posX
    {
        get { return _posX; }
        set { _posX = value; }
    }

    [XmlAttribute("PosY")]
    public float posY
    {
        get { return _posY; }
        set { _posY = value; }
    }

    [XmlAttribute("OffsetX")]
    public float offsetX
    {
        get { return _offsetX; }
        set { _offsetX = value; }
    }

    [XmlAttribute("OffsetY")]
    public float offsetY
    {
        get { return _offsetY; }
        set { _offsetY = value; }
    }

    [XmlAttribute("DimSizeX")]
    public float dimSizeX
    {
        get { return _dimSizeX; }
        set { _dimSizeX = value; }
    }

    [XmlAttribute("DimSizeY")]
    public float dimSizeY
    {
        get { return _dimSizeY; }
        set { _dimSizeY = value; }
    }

    /// <summary>
    /// If the NationCornerPoints element is absent, XmlSerializer leaves cornerPoints null, so
    /// check it before iterating.
    /// </summary>
    [XmlArray("NationCornerPoints")]
    public List<NationCornerPoint> cornerPoints
    {
        get { return _cornerPoints; }
        set { _cornerPoints = value; }
    }

    public int GetKey()
	{
        return ID;
	}

    public void Init()
    {
       
    }
}



/// <summary>
/// One corner of the region outline, read from its PosX and PosY attributes as floats.
/// </summary>
[Serializable]
[XmlRoot("NationCornerPoint")]
public class NationCornerPoint
{
    [SerializeField]
    private float _posX;

    [SerializeField]
    private float _posY;

    [XmlAttribute("PosX")]
    public float posX
    {
        get { return _posX; }
        set { _posX = value; }
    }

    [XmlAttribute("PosY")]
    public float posY
    {
        get { return _posY; }
        set { _posY = value; }
    }
}
