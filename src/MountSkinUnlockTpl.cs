/*
 * Holds the unlock conditions for one mount skin, read from XML as raw strings plus an integer
 * type. The row is keyed by skin ID, not by its own row ID. Init is empty, so the fee, item and
 * other unlock strings stay unparsed for callers.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountSkinUnlockTpl : ITemplate<string>
{
	[SerializeField]
	private string _id;

    [SerializeField]
    private string _skinId;

	[SerializeField]
	private string _unlockFee;

	[SerializeField]
	private string _unlockItems;

    /// <summary>
    /// 条件一：前置机甲外观
    /// </summary>
	[SerializeField]
	private string _preSkinId;

    [SerializeField]
    private string _getSkin;

    [SerializeField]
    private int _unlockT;

    /// <summary>
    /// ConfigID has neither XmlAttribute nor SerializeField. As a public field, XmlSerializer maps
    /// it to a child element rather than to an attribute.
    /// </summary>
    public string ConfigID;

    [SerializeField] private string _OtherUnLock;


    public void Init()
    {
        
    }

    /// <summary>
    /// The key is _skinId, so lookups go by SkinID and the ID attribute plays no part in the key.
    /// </summary>
    public string GetKey()
    {
        return _skinId;
    }

    [XmlAttribute("ID")]
	public string id
	{
		get { return _id; }
		set { _id = value; }
	}

    [XmlAttribute("SkinID")]
    public string skinId
	{
		get { return _skinId; }
		set { _skinId = value; }
	}

	[XmlAttribute("UnlockFee")]
	public string unlockFee
	{
		get { return _unlockFee; }
		set { _unlockFee = value; }
	}

	[XmlAttribute("UnlockItems")]
	public string unlockItems
	{
		get { return _unlockItems; }
		set { _unlockItems = value; }
	}

	[XmlAttribute("PreSkinID")]
	public string preSkinId
	{
		get { return _preSkinId; }
		set { _preSkinId = value; }
	}

    /// <summary>
    /// getSkin is bound to the GetLinkDes attribute, not to an attribute named after the property.
    /// </summary>
    [XmlAttribute("GetLinkDes")]
    public string getSkin
    {
        get { return _getSkin; }
        set { _getSkin = value; }
    }

    /// <summary>
    /// unlockT takes its value from the UnlockType attribute.
    /// </summary>
    [XmlAttribute("UnlockType")]
    public int unlockT
    {
        get { return _unlockT; }
        set { _unlockT = value; }
    }

    [XmlAttribute("OtherUnLock")]
    public string OtherUnLock
    {
        get { return _OtherUnLock; }
        set { _OtherUnLock = value; }
    }
}
