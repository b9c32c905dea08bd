/*
 * Holds combat stat packages keyed by integer ID, each a flat set of integer attributes read
 * straight from XML. Init does no work, so every value is used exactly as loaded.
 */
using System;
using System.Xml.Serialization;
using System.Security;

using System.Xml;
using System.Xml.Schema;
using ProtoBuf;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class PartnerFightPackageTpl : ITemplate<int> {
	
	#region 属性
	[SerializeField]
	private int id;
	[XmlAttribute("ID")]
	public int ID
	{
		get { return id; }
		set { id = value; }
	}
	[SerializeField]
	private int maxhp;
	[XmlAttribute("MaxHP")]
	public int MaxHP
	{
		get { return maxhp; }
		set { maxhp = value; }
	}
	/// <summary>
	/// Attack is a range held in two separate attributes, MinAttack and MaxAttack.
	/// </summary>
	[SerializeField]
	private int minattack;
	[XmlAttribute("MinAttack")]
	public int MinAttack
	{
		get { return minattack; }
		set { minattack = value; }
	}
	[SerializeField]
	private int maxattack;

	[XmlAttribute("MaxAttack")]
	public int MaxAttack
	{
		get { return maxattack; }
		set { maxattack = value; }
	}
	[SerializeField]
	private int defend;

	[XmlAttribute("Defend")]
	public int Defend
	{
		get { return defend; }
		set { defend = value; }
	}
	[SerializeField]
	private int hit;

	[XmlAttribute("Hit")]
	public int Hit
	{
		get { return hit; }
		set { hit = value; }
	}
	[SerializeField]
	private int miss;

	[XmlAttribute("Miss")]
	public int Miss
	{
		get { return miss; }
		set { miss = value; }
	}
	[SerializeField]
	private int crit;

	[XmlAttribute("Crit")]
	public int Crit
	{
		get { return crit; }
		set { crit = value; }
	}
	/// <summary>
	/// Maps the Toug attribute exactly as written, so the XML must use that spelling.
	/// </summary>
	[SerializeField]
	private int toug;

	[XmlAttribute("Toug")]
	public int Toug
	{
		get { return toug; }
		set { toug = value; }
	}
	/// <summary>
	/// Held as a plain integer, with no scaling applied here.
	/// </summary>
	[SerializeField]
	private int breakdefendrate;

	[XmlAttribute("BreakDefendRate")]
	public int BreakDefendRate
	{
		get { return breakdefendrate; }
		set { breakdefendrate = value; }
	}
	#endregion
	
    /// <summary>
    /// PartnerFightPackageData stores each row under this integer ID.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}
