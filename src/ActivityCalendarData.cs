/*
 * Describes activity-calendar rows read from XML attributes, keyed by ID through GetKey. Init
 * turns each row's comma-separated ActivityIDs text into the Ids array.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
/// <summary>
/// Activity calendarData.
/// </summary>
public class ActivityCalendarData : TemplateDict<int, TplActivityCalendar>
{
	public ActivityCalendarData()
	{
	}
}

[System.Serializable]
[XmlType("Property")]
public class TplActivityCalendar : ITemplate<int>
{
	[SerializeField]
	private int _id; //_id	int  N	N	N	-	时间id	1_
	private string _ActivityIDs; //_ActivityIDs	int[]  	 	 	-	活动ID数组，依次为：1号，2号，…31号	-	
	[SerializeField]
	public int[] Ids;

	public int GetKey()
	{
		return ID;
	}
	public TplActivityCalendar()
	{

	}

	public void Init()
	{
		if (!string.IsNullOrEmpty(ActivityIDs))
		{
			// For example, "101,0,102" gives Ids = {101, 0, 102}. Any entry that is not an integer
			// makes int.Parse throw.
			var spliter = ActivityIDs.Split(',');
			Ids = new int[spliter.Length];
			for (int i = 0; i < spliter.Length; ++i)
			{
				Ids[i] = int.Parse(spliter[i]);
			}
			// Clearing the text after parsing makes a repeated Init call skip the split and leave
			// Ids unchanged.
			ActivityIDs = string.Empty;
		}
	}

    [XmlAttribute("ID")]
	public int ID  //_id	int  N	N	N	-	物品id	1
	{
		set { _id = value; }
		get { return _id; }
	}

	[XmlAttribute("ActivityIDs")]
	public string ActivityIDs
	{
		set { _ActivityIDs = value; }
		get { return _ActivityIDs; }
	}
}
