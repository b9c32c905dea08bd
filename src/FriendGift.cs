/*
 * Maps one XML Property element to a gift row with an integer ID plus cost and value strings, and
 * uses that ID as its key.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlType("Property")]
[Serializable]
public class FriendGift : ITemplate<int>
{
	[SerializeField]
	private int _ID;
	[SerializeField]
	private string _Cost;
	[SerializeField]
	private string _Value;
	/// <summary>
	/// The property is named lowercase id, but the XML attribute stays ID, and GetKey reads this
	/// property.
	/// </summary>
	[XmlAttribute("ID")]
	public int id
	{
		get
		{
			return this._ID;
		}
		set
		{
			this._ID = value;
		}
	}
	[XmlAttribute("Cost")]
	public string Cost
	{
		get
		{
			return this._Cost;
		}
		set
		{
			this._Cost = value;
		}
	}
	[XmlAttribute("Value")]
	public string Value
	{
		get
		{
			return this._Value;
		}
		set
		{
			this._Value = value;
		}
	}
	public int GetKey()
	{
		return this.id;
	}
	public void Init()
	{
	}
}
