/*
 * Holds NPC speech settings read from XML, one row per NpcID. Two semicolon-separated text lists
 * are split by Init into NpcTalkArr and SpeNpcTalkArr.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class NpcTalkTpl : ITemplate<string>
{
	#region 属性

	[SerializeField]
	private string npcid;
	[XmlAttribute("NpcID")]
	public string NpcID
	{
		get { return npcid; }
		set { npcid = value; }
	}

	[SerializeField]
	private short talktype;

	[XmlAttribute("TalkType")]
	public short TalkType
	{
		get { return talktype; }
		set { talktype = value; }
	}

	[SerializeField]
	private int talkcd;

	[XmlAttribute("TalkCD")]
	public int TalkCD
	{
		get { return talkcd; }
		set { talkcd = value; }
	}

	[SerializeField]
	private int talkhp;

	[XmlAttribute("TalkHP")]
	public int TalkHP
	{
		get { return talkhp; }
		set { talkhp = value; }
	}

	[SerializeField]
	public string[] NpcTalkArr;

	[SerializeField]
	public string[] SpeNpcTalkArr;

	/// <summary>
	/// This field has no SerializeField, so Unity does not keep the raw text; only the split arrays
	/// persist.
	/// </summary>
	private string talkdate;
	[XmlAttribute("TalkDate")]
	public string Talkdate
	{
		get { return talkdate; }
		set { talkdate = value; }
	}

	private string speTalkData;
	[XmlAttribute("SpeTalkData")]
	public string SpeTalkData
	{
		get { return speTalkData; }
		set { speTalkData = value; }
	}

	[SerializeField]
	private int npcType;
	[XmlAttribute("NpcType")]
	public int NpcType
	{
		get { return npcType; }
		set { npcType = value; }
	}
	#endregion


	public string GetKey()
	{
		return NpcID;
	}

	//<summary>
	//初始化语言数组
	//</summary>
    public void Init()
    {
		//数据初始化方法解析
		if (!string.IsNullOrEmpty(Talkdate))
		{
		    NpcTalkArr = Talkdate.Split(';');
		}
		// Init clears the raw strings after splitting them. A later Init therefore skips both
		// splits and leaves the arrays as they were. For example, "hi;bye" gives NpcTalkArr
		// ["hi","bye"], and Talkdate then reads empty.
		Talkdate = string.Empty;

		if (!string.IsNullOrEmpty(SpeTalkData))
		{
			SpeNpcTalkArr = SpeTalkData.Split(';');
		}
		SpeTalkData = string.Empty;
    }
}
