/*
 * Reads an award row from XML, and Init then merges the capital and item reward strings and splits
 * them into parallel lists of ids and counts. After parsing, both raw strings are set to empty,
 * and only the lists keep the rewards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
[XmlType("Property")]
[Serializable]
public class TplFreeAward : ITemplate<int>
{
	public int GetKey()
	{
		return this.ID;
	}
	public void Init()
	{
		var fullContent = string.Empty;
		// If ItemReward is null, CapitalReward is used alone. If both are present, they are
		// combined through TemplateUtilTools.StringBuilder with a comma between them.
		if (ItemReward != null)
			if (string.IsNullOrEmpty(CapitalReward))
				fullContent = ItemReward;
			else
				fullContent = TemplateUtilTools.StringBuilder(CapitalReward, ",", ItemReward);
		else
			fullContent = CapitalReward;
		
		// Each comma-separated entry reads id:count. For example, "1:5,2:3" adds the ids "1" and
		// "2" and the counts 5 and 3 at matching indices.
		var rewards = fullContent.Split(new char[]{','});
		for(int i = 0; i < rewards.Length; ++i)
		{
			var itemId = rewards[i].Split(new char[]{':'})[0];
			var count = int.Parse(rewards[i].Split(new char[]{':'})[1]);
			itemIDs.Add(itemId);
			itemCnt.Add(count);
		}
		CapitalReward = string.Empty;
		ItemReward = string.Empty;
	}
	[SerializeField]
	private int _ID;
	[SerializeField]
	private int _AwardID;
	private string capitalreward;
	private string itemreward;
	[SerializeField]
	public List<string> itemIDs = new List<string>();
	[SerializeField]
	public List<int> itemCnt = new List<int>();
	[XmlAttribute("ID")]
	public int ID
	{
		get
		{
			return this._ID;
		}
		set
		{
			this._ID = value;
		}
	}
	[XmlAttribute("AwardID")]
	public int AwardID
	{
		get
		{
			return this._AwardID;
		}
		set
		{
			this._AwardID = value;
		}
	}
	[XmlAttribute("Capital")]
	public string CapitalReward
	{
		get
		{
			return this.capitalreward;
		}
		set
		{
			this.capitalreward = value;
		}
	}
	[XmlAttribute("Item")]
	public string ItemReward
	{
		get
		{
			return this.itemreward;
		}
		set
		{
			this.itemreward = value;
		}
	}
}
