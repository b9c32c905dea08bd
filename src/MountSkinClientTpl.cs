/*
 * Carries the client-side presentation data for one mount skin read from XML. This covers the name
 * and description, the image and model references, the transform values for showing the model, the
 * sound, the effects and several integer settings. The row is keyed by its string id, and because
 * Init does nothing, every value is used as read. Most fields are private with SerializeField, but
 * _effects is public, so it can be set directly as well as through Effects.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountSkinClientTpl : ITemplate<string>
{
	[SerializeField]
	private string _id;

	[SerializeField]
	private string _mountID;

	[SerializeField]
	private string _name;

    [SerializeField]
    private string _skinDesc;

    /// <summary>
    /// Filled through addPackge from the AddPackage attribute; the ActAddPackage attribute fills
    /// the next field the same way.
    /// </summary>
    [SerializeField]
	private int _addPackge;

    [SerializeField]
    private int _actAddPackge;

    [SerializeField]
	private string _Photo;

	[SerializeField]
	private string _model;

	[SerializeField]
	private int _speedAdd;

	/// <summary>
	/// _posX, _posY, _posZ, _rotate, _scale and _infoScale are plain floats read from the posX,
	/// posY, posZ, Rotate, Scale and InfoScale attributes. Nothing here checks them or combines
	/// them.
	/// </summary>
	[SerializeField]
	private float _posX;

	[SerializeField]
	private float _posY;

	[SerializeField]
	private float _posZ;

	[SerializeField]
	private float _rotate;

	[SerializeField]
	private float _scale;

	[SerializeField]
	private float _infoScale;

	[SerializeField]
	private string _getLinkDes;

	[SerializeField]
	private string _uiSound;

	[SerializeField]
	private float _mountHeight;

	[SerializeField]
	private int _actionID;

	[SerializeField]
	private int _source;
    [SerializeField]
    private int _getPath;

    /// <summary>
    /// _effects is public, unlike the other fields, so code can write it without going through the
    /// Effects property.
    /// </summary>
    [SerializeField]
    public string _effects;

    [SerializeField]
    private int _colorLevel;

    [XmlAttribute("ID")]
    public string id
	{
		get { return _id; }
		set { _id = value; }
	}

	/// <summary>
	/// mountID is read from the RideID attribute, so the XML name differs from the C# one.
	/// </summary>
	[XmlAttribute("RideID")]
	public string mountID
	{
		get { return _mountID; }
		set { _mountID = value; }
	}

	[XmlAttribute("SkinName")]
	public string name
	{
		get { return _name; }
		set { _name = value; }
	}

	[XmlAttribute("SkinDesc")]
	public string skinDesc
	{
		get { return _skinDesc; }
		set { _skinDesc = value; }
	}

	[XmlAttribute("AddPackage")]
	public int addPackge
	{
		get { return _addPackge; }
		set { _addPackge = value; }
	}

    [XmlAttribute("ActAddPackage")]
    public int actAddPackge
    {
        get { return _actAddPackge; }
        set { _actAddPackge = value; }
    }

    [XmlAttribute("Photo")]
	public string Photo
	{
		get { return _Photo; }
		set { _Photo = value; }
	}

	[XmlAttribute("Model")]
	public string model
	{
		get { return _model; }
		set { _model = value; }
	}

	[XmlAttribute("SpeedAdd")]
	public int speedAdd
	{
		get { return _speedAdd; }
		set { _speedAdd = value; }
	}

	[XmlAttribute("posX")]
	public float posX
	{
		get { return _posX; }
		set { _posX = value; }
	}

	[XmlAttribute("posY")]
	public float posY
	{
		get { return _posY; }
		set { _posY = value; }
	}

	[XmlAttribute("posZ")]
	public float posZ
	{
		get { return _posZ; }
		set { _posZ = value; }
	}

	[XmlAttribute("Rotate")]
	public float rotate
	{
		get { return _rotate; }
		set { _rotate = value; }
	}

	[XmlAttribute("Scale")]
	public float scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	[XmlAttribute("InfoScale")]
	public float infoScale
	{
		get { return _infoScale; }
		set { _infoScale = value; }
	}

	/// <summary>
	/// getLinkDes reads the GetLinkDes attribute, the same attribute name that MountSkinUnlockTpl
	/// binds to getSkin.
	/// </summary>
	[XmlAttribute("GetLinkDes")]
	public string getLinkDes
	{
		get { return _getLinkDes; }
		set { _getLinkDes = value; }
	}

	[XmlAttribute("Uisound")]
	public string uiSound
	{
		get { return _uiSound; }
		set { _uiSound = value; }
	}

	/// <summary>
	/// mountHight is bound to the RideHeight attribute and backed by _mountHeight.
	/// </summary>
	[XmlAttribute("RideHeight")]
	public float mountHight
	{
		get { return _mountHeight; }
		set { _mountHeight = value; }
	}

	[XmlAttribute("ActionID")]
	public int actionID
	{
		get { return _actionID; }
		set { _actionID = value; }
	}

	[XmlAttribute("Source")]
	public int source
	{
		get { return _source; }
		set { _source = value; }
	}

    /// <summary>
    /// GetPath here is an int property, not a method; it reads the GetPath attribute.
    /// </summary>
    [XmlAttribute("GetPath")]
    public int GetPath
    {
        get { return _getPath; }
        set { _getPath = value; }
    }


    [XmlAttribute("Effects")]
    public string Effects
    {
        get { return _effects; }
        set { _effects = value; }
    }

    [XmlAttribute("ColorLevel")]
    public int ColorLevel
    {
        get { return _colorLevel; }
        set { _colorLevel = value; }
    }

    /// <summary>
    /// The key is the ID attribute, so the skin ID passed to MountSkinClientData.GetMountSkinClient
    /// must match it.
    /// </summary>
    public string GetKey()
	{
        
                return id;
        
	}

    public void Init()
    {
        
    }
}
