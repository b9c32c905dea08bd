/*
 * Holds a per-partner LevelLimit value read from XML and keyed by PartnerID; Init does no work.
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
public class PartnerJoustTpl : ITemplate<string>
{
	#region 属性
	[SerializeField]
	private string partnerID;
	[XmlAttribute("ID")]
	public string PartnerID
	{
		get { return partnerID; }
		set { partnerID = value; }
	}
	/// <summary>
	/// LevelLimit is a long, so XML values beyond the int range still load.
	/// </summary>
	[SerializeField]
	private long levelLimit;
	[XmlAttribute("LevelLimit")]
	public long LevelLimit
	{
		get { return levelLimit; }
		set { levelLimit = value; }
	}
	#endregion


    public string GetKey()
    {
		return partnerID;
    }

    public void Init()
    {
    }
}
