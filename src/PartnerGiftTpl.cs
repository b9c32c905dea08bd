/*
 * One talent row read from XML and keyed by GiftID; Init does no work.
 */
using System;
using System.Xml.Serialization;
using System.Security;

using System.Xml;
using System.Xml.Schema;
using ProtoBuf;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class PartnerGiftTpl : ITemplate<string>
{
	#region 属性
	[SerializeField]
	private string giftID;
	[XmlAttribute("ID")]
	public string GiftID
	{
		get { return giftID; }
		set { giftID = value; }
	}
	[SerializeField]
	private string icon;
	[XmlAttribute("Icon")]
	public string Icon
	{
		get { return icon; }
		set { icon = value; }
	}
	/// <summary>
	/// With Grade 0, PartnerGiftData.GetGiftsByBookID pairs this talent with the next row in the
	/// table; any other grade pairs it with the previous row.
	/// </summary>
	[SerializeField]
	private int grade;
	[XmlAttribute("Grade")]
	public int Grade
	{
		get { return grade; }
		set { grade = value; }
	}
	[SerializeField]
	private string book;
	/// <summary>
	/// Maps the TalentBook attribute and is the value that GetTplByBookID and GetGiftsByBookID
	/// compare against.
	/// </summary>
	[XmlAttribute("TalentBook")]
	public string Book
	{
		get { return book; }
		set { book = value; }
	}
	[SerializeField]
	private int type;
	[XmlAttribute("Type")]
	public int Type
	{
		get { return type; }
		set { type = value; }
	}
	[SerializeField]
	private int partnerScore;
	[XmlAttribute("Score")]
	public int PartnerScore
	{
		get { return partnerScore; }
		set { partnerScore = value; }
	}
	#endregion


    public string GetKey()
    {
		return giftID;
    }

    public void Init()
    {
    }
}
