/*
 * Holds one per-level guild skill row read from XML and combines SkillID and Level into a
 * composite string key. GuildSkillLevelData looks rows up by rebuilding that key from numbers.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable, XmlType("Property")]
public class GuildSkillLevelTpl : ITemplate<string>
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
	private string skillID;
	[XmlAttribute("SkillID")]
	public string SkillID
	{
		get { return skillID; }
		set { skillID = value; }
	}
	[SerializeField]
	private int level;
	[XmlAttribute("Level")]
	public int Level
	{
		get { return level; }
		set { level = value; }
	}
	[SerializeField]
	private int consume;
	[XmlAttribute("Consume")]
	public int Consume
	{
		get { return consume; }
		set { consume = value; }
	}
	[SerializeField]
	private string desc;
	[XmlAttribute("Desc")]
	public string Desc
	{
		get { return desc; }
		set { desc = value; }
	}

	/// <summary>
	/// For SkillID "1001" and Level 3 the key is "1001_3".
	/// </summary>
	public string GetKey ()
	{
		return SkillID + "_" + Level ;
	}

	public void Init ()
	{

	}

}
public class GuildSkillLevelData : TemplateDict<string, GuildSkillLevelTpl>
{
	public override void Init ()
	{
		base.Init ();
	}

    /// <summary>
    /// Builds the key as id_level, so it matches only when the stored SkillID string equals the
    /// decimal text of id; returns null when no such key exists.
    /// </summary>
    public GuildSkillLevelTpl GetGuildSkillLevelTpl(int id, int level)
    {
        string key = id + "_" + level;
        if (HasTemplate(key))
        {
            return GetTemplate(key);
        }
        return null;
    }
}
