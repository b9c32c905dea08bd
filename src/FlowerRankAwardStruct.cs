/*
 * Maps one XML Property element to an award row holding ID, type, award level, and text fields for
 * rank and awards. Init does nothing, so Rank and Awards stay as raw strings.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlType("Property")]
[Serializable]
public class FlowerRankAwardStruct : ITemplate<int>
{
	[SerializeField]
	private int _ID;
	[SerializeField]
	private int _Type;
	[SerializeField]
	private int _AwardLevel;
	[SerializeField]
	private string _Rank;
	[SerializeField]
	private string _Awards;

	[XmlAttribute("ID")]
	public int ID { get { return _ID; } set { _ID = value; } }
	[XmlAttribute("Type")]
	public int Type { get { return _Type; } set { _Type = value; } }
	[XmlAttribute("AwardLevel")]
	public int AwardLevel { get { return _AwardLevel; } set { _AwardLevel = value; } }
	[XmlAttribute("Rank")]
	public string Rank { get { return _Rank; } set { _Rank = value; } }
	[XmlAttribute("Awards")]
	public string Awards { get { return _Awards; } set { _Awards = value; } }

	/// <summary>
	/// Only ID forms the key, so Type and AwardLevel do not tell rows apart.
	/// </summary>
	public int GetKey()
	{
		return ID;
	}
	public void Init()
	{
	}
}
