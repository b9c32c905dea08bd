using System;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Activity degree data.
/// </summary>
public class ActivityDegreeData : TemplateDict<int, ActivityDegree>
{
	public ActivityDegreeData()
	{
	}
    public override void Init()
    {
        base.Init();
    }
}

[System.Serializable]
[XmlType("Property")]
public class ActivityDegree : ITemplate<int>
{
	[SerializeField]
	private int _id; //_id	int  N	N	N	-	活跃度id  	1
	[SerializeField]
	private int _ActivityValue; //_ActivityValue	int	NULL	N	N	N	奖励关联活跃值	
	private string _Icon; //_Icon	string	NULL	N	N   N   奖励图标	
	[SerializeField]
	private string _Award; //_Award	string	NULL	N	N	N	奖励包	
	[SerializeField]
	public string icon0;
	[SerializeField]
	public string icon1;
	[SerializeField]
	public string icon2;

	public int GetKey()
	{
		return ActivityValue;
	}
	public ActivityDegree()
	{

	}

	/// <summary>
	/// Icon needs exactly three comma-separated names, otherwise icon0 to icon2 stay unset. Icon is
	/// cleared either way, so a second Init leaves the icons unchanged.
	/// </summary>
	public void Init()
	{
		if (!string.IsNullOrEmpty(Icon))
		{
			var splier = Icon.Split(',');
			if (splier.Length == 3)
			{
				icon0 = splier[0];
				icon1 = splier[1];
				icon2 = splier[2];
			}
		}
		Icon = string.Empty;
	}

    [XmlAttribute("ID")]

	public int id
	{
		set { _id = value; }
		get { return _id; }
	}

    [XmlAttribute("ActivityValue")]
	public int ActivityValue
	{
		set { _ActivityValue = value; }
		get { return _ActivityValue; }
	}

    [XmlAttribute("Icon")]
	public string Icon
	{
		set { _Icon = value; }
		get { return _Icon; }
	}

    [XmlAttribute("Award")]
	public string Award
	{
		set { _Award = value; }
		get { return _Award; }
	}
}
