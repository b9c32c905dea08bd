/*
 * Maps one XML "Property" element to a guild skill record through attribute-bound properties over
 * Unity-serialized fields, and declares GuildSkillInfoData as the collection type for these
 * records. GetKey supplies SkillID rather than ID, and Init does nothing.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable, XmlType("Property")]
public class GuildSkillInfoTpl : ITemplate<int>
{
    [SerializeField]
	private int id;
	[XmlAttribute("ID")]
	public int ID
	{
		get { return id; }
		set { id = value; }
	}
	[SerializeField]
	private int skillID;
	[XmlAttribute("SkillID")]
	public int SkillID
	{
		get { return skillID; }
		set { skillID = value; }
	}
	[SerializeField]
	private int unLockGuildLevel;
 	[XmlAttribute("UnLockGuildLevel")]
	public int UnLockGuildLevel
	{
		get { return unLockGuildLevel; }
		set { unLockGuildLevel = value; }
	}
	[SerializeField]
	private int spend;
	[XmlAttribute("Spend")]
	public int Spend
	{
		get { return spend; }
		set { spend = value; }
	}
	[SerializeField]
	private string desc;
	[XmlAttribute("Desc")]
	public string Desc
	{
		get { return desc; }
		set { desc = value; }
	}
	[SerializeField]
	private string icon;
	[XmlAttribute("Icon")]
	public string Icon
	{
		get { return icon; }
		set { icon = value; }
	}

    [SerializeField]
    private string skillDesc;
    [XmlAttribute("SkillDesc")]
    public string SkillDesc
    {
        get { return skillDesc; }
        set { skillDesc = value; }
    }

    [SerializeField]
    private int maxLevel;
    [XmlAttribute("MaxLevel")]
    public int MaxLevel
    {
        get { return maxLevel; }
        set { maxLevel = value; }
    }

	/// <summary>
	/// The key is SkillID, not ID, so two rows sharing a SkillID produce the same key even when
	/// their IDs differ.
	/// </summary>
	public int GetKey ()
	{
		return SkillID ;
	}

	public void Init ()
	{

	}

}

/// <summary>
/// Adds no behaviour; Init only defers to the base TemplateDict initialisation.
/// </summary>
public class GuildSkillInfoData : TemplateDict<int, GuildSkillInfoTpl>
{
	public override void Init ()
	{
		base.Init ();
	}
}
