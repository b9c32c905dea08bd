/*
 * Holds per-partner talent settings read from XML and keyed by partnerID. TalentList and
 * LockCapitals are comma-separated strings that Init splits into giftArray and lockCapitalsArr.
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
public class PartnerGiftMainTpl : ITemplate<string>
{
	#region 属性
	[SerializeField]
	private string partnerid;
	[XmlAttribute("ID")]
	public string partnerID
	{
		get { return partnerid; }
		set { partnerid = value; }
	}

	/// <summary>
	/// XmlIgnore stops the serializer from treating this derived array as XML data. It stays null
	/// when TalentList is null or empty.
	/// </summary>
	[XmlIgnore]
	public string[] giftArray;
	
	private string gifts;

	[XmlAttribute("TalentList")]
	public string Gifts
	{
		get { return gifts; }
		set { gifts = value; }
	}

	[XmlIgnore]
	public string[] lockCapitalsArr;

	private string lockCapitals;
	[XmlAttribute("LockCapitals")]
	public string LockCapitals
	{
		get { return lockCapitals; }
		set { lockCapitals = value; }
	}

	[SerializeField]
	private string costItem;
	[XmlAttribute("CostItem")]
	public string CostItem
	{
		get { return costItem; }
		set { costItem = value; }
	}
	#endregion


    public string GetKey()
    {
        return partnerID;
    }

    /// <summary>
    /// Unlike the other templates here, the raw strings are kept after splitting, so calling Init
    /// again rebuilds the arrays from them.
    /// </summary>
    public void Init()
    {
		if (!string.IsNullOrEmpty(gifts))
		{
			giftArray = gifts.Split(',');
		}

		if (!string.IsNullOrEmpty(lockCapitals))
		{
			lockCapitalsArr = lockCapitals.Split(',');
		}
    }
}
