/*
 * Holds one XML row of mount recruit settings. Each XmlAttribute property maps an attribute of a
 * Property element onto a private field that Unity also serializes through SerializeField. The
 * row's key is the integer ID, returned by GetKey. Init is empty, so every value stays exactly as
 * read.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountRecruitTpl : ITemplate<int>
{
	/// <summary>
	/// The backing fields are private and are written only through the public setters, which
	/// XmlSerializer uses when it fills the object from XML.
	/// </summary>
	[SerializeField]
	private int _ID;

	[SerializeField]
	private int _Type;

	[SerializeField]
	private int _CapitalType;

	[SerializeField]
	private int _OneSpendValue;

	[SerializeField]
	private int _TenSpendValue;

	[SerializeField]
	private string _BuyItem;

	[SerializeField]
	private int _StaticTimes;

	[XmlAttribute("ID")]
	public int ID
	{
		get { return _ID; }
		set { _ID = value; }
	}

	[XmlAttribute("Type")]
	public int Type
	{
		get { return _Type; }
		set { _Type = value; }
	}

	[XmlAttribute("CapitalType")]
	public int CapitalType
	{
		get { return _CapitalType; }
		set { _CapitalType = value; }
	}

	[XmlAttribute("OneSpendValue")]
	public int OneSpendValue
	{
		get { return _OneSpendValue; }
		set { _OneSpendValue = value; }
	}

	[XmlAttribute("TenSpendValue")]
	public int TenSpendValue
	{
		get { return _TenSpendValue; }
		set { _TenSpendValue = value; }
	}

	[XmlAttribute("BuyItem")]
	public string BuyItem
	{
		get { return _BuyItem; }
		set { _BuyItem = value; }
	}

	[XmlAttribute("StaticTimes")]
	public int StaticTimes
	{
		get { return _StaticTimes; }
		set { _StaticTimes = value; }
	}

	public int GetKey()
	{

		return ID;
	}
    public void Init()
    {
        
    }
}
