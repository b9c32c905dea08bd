/*
 * Maps one XML Property element to an item id and its sale place, with Unity serializing the
 * private fields.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlType("Property")]
[Serializable]
public class FastShopTpl : ITemplate<string>
{
	[SerializeField]
	private string _ItemId;
	[SerializeField]
	private int _SalePlace;
	[XmlAttribute("ItemId")]
	public string ItemId
	{
		get
		{
			return this._ItemId;
		}
		set
		{
			this._ItemId = value;
		}
	}
	[XmlAttribute("SalePlace")]
	public int SalePlace
	{
		get
		{
			return this._SalePlace;
		}
		set
		{
			this._SalePlace = value;
		}
	}
	/// <summary>
	/// Only ItemId forms the key, so rows that differ just in SalePlace share one key.
	/// </summary>
	public string GetKey()
	{
		return this.ItemId;
	}
	public void Init()
	{
	}
}
