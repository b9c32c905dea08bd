/*
 * One level of one partner, with the cost item and count for upgrading plus three package ids. It
 * is read from XML and keyed by partner id and level combined.
 */
using System;
using System.Xml.Serialization;
using System.Security;
using System.Text;

using System.Xml;
using System.Xml.Schema;
using BehaviorLibrary;
using ProtoBuf;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class PartnerLevelTpl : ITemplate<string> {
	
	#region 属性
	[SerializeField]
	private string partnerid;
	[XmlAttribute("PetID")]
	public string partnerID
	{
		get { return partnerid; }
		set { partnerid = value; }
	}
	[SerializeField]
	private int level;
	/// <summary>
	/// These attribute names start lower case ("level", "consumeItem", "consumeItemN"). XML name
	/// matching is case sensitive, so the data must use these exact spellings.
	/// </summary>
	[XmlAttribute("level")]
	public int Level
	{
		get { return level; }
		set { level = value; }
	}
	[SerializeField]
	private string consumeitem;
	[XmlAttribute("consumeItem")]
	public string consumeItem
	{
		get { return consumeitem; }
		set { consumeitem = value; }
	}
	[SerializeField]
	private int consumeitemn;

	[XmlAttribute("consumeItemN")]
	public int consumeItemN
	{
		get { return consumeitemn; }
		set { consumeitemn = value; }
	}
	/// <summary>
	/// ThisAP, FightAP and HelpAP map LevelFightPackage, LevelAddPackage and LevelHelpPkg
	/// respectively, and each is kept as a raw string.
	/// </summary>
	[SerializeField]
    private string thisAP;
	[XmlAttribute("LevelFightPackage")]
	public string ThisAP
	{
		get { return thisAP; }
		set { thisAP = value; }
	}
	[SerializeField]
    private string fightAP;
	[XmlAttribute("LevelAddPackage")]
	public string FightAP
	{
		get { return fightAP; }
		set { fightAP = value; }
	}
	[SerializeField]
    private string helpAP;
	[XmlAttribute("LevelHelpPkg")]
	public string HelpAP
	{
		get { return helpAP; }
		set { helpAP = value; }
	}
	#endregion
	
    /// <summary>
    /// Must match the key that PartnerLevelData builds from partnerID, "_" and level.
    /// </summary>
    public string GetKey()
    {
		return TemplateUtilTools.StringBuilder(partnerID, "_", Level);
    }

    public void Init()
    {

    }
}
