using System;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Activity data.
/// </summary>
public class ActivityData : TemplateDict<int, Activity>
{
	public ActivityData()
	{
	}
    public override void Init()
    {
        base.Init();
    }
}

[System.Serializable]
[XmlType("Property")]
public class Activity : ITemplate<int>
{
	[SerializeField]
	private int _ID; //_ID	int	NULL	N	N	N	活动ID	
	[SerializeField]
	private int _NeedCamp; //_NeedCamp	int	NULL	N	N	N	是否需要开启阵营功能	
	[SerializeField]
	private int _ActivityType; //_ActivityType	int	NULL	N	N	N	活动类型	
	[SerializeField]
	private string _CalendarTime; //_CalendarTime	string	NULL	N	N	N	活动开启日期	
	[SerializeField]
	private string _ActivityTitle; //_ActivityTitle	string	NULL	N	N	N	活动名称	
	[SerializeField]
	private string _TypePic; //_TypePic	string	NULL	N	N	N	活动类型图片	
	[SerializeField]
	private string _Icon; //_Icon	string	NULL	N	N	N	活动icon	
	[SerializeField]
	private string _Time; //_Time	string	NULL	N	N	N	活动时间文字描述	
	[SerializeField]
	private string _ActivityDesc; //_ActivityDesc	string	NULL	N	N	N	活动内容描述	
	[SerializeField]
	private string _AwardDesc; //_AwardDesc	string	NULL	N	N	N	活动奖励文字描述	
	[SerializeField]
	private string _Award; //_Award	string	NULL	N	N	N	活动奖励	
	[SerializeField]
	private int _RequireNum; //_RequireNum	int	NULL	N	N	N	活动可领取奖励人数	
	[SerializeField]
	private int _ActivityValue; //_ActivityValue	int	NULL	N	N	N	活动活跃值	
	[SerializeField]
	private string _Param; //_Param	string	NULL	N	N	N	活动参数	
	[SerializeField]
	private int _LimitLevel; //_LimitLevel	int	NULL	N	N	N	活动开放等级	
	[SerializeField]
	private int _Index; //_Index	int	NULL	N	N	N	活动日历顺序	
	[SerializeField]
	private string _OpenTime; //_OpenTime	string	NULL	N	N	N	活动定时开启时刻	
	[SerializeField]
	private int _SubType; //_SubType	int	NULL	N	Y	N	活动子类型	
	[SerializeField]
	private int _FuncType; //_FuncType	int	NULL	N	Y	N	功能类型	
	[SerializeField]
	private string _Tag; //_Tag	string	NULL	N	Y	N	标签	

	[SerializeField]
	public int type;
	[SerializeField]
	public string sceneId;
	[SerializeField]
	public Vector3 pos;

	public Activity()
	{

	}

	public int GetKey()
	{
		return ID;
	}
	/// <summary>
	/// Param reads "type:scene|position". When type is 1, parsing stops after the type. Any other
	/// type must be followed by ':', otherwise spliter[1] throws. If the part after ':' does not
	/// split into exactly two pieces on '|', sceneId and pos keep their defaults. Param is not
	/// cleared, so Init can run again with the same result.
	/// </summary>
	public void Init()
	{
		if (string.IsNullOrEmpty(Param))
			return;
		var spliter = Param.Split(':');
		// A non-numeric type makes int.Parse throw.
		type = int.Parse(spliter[0]);
		if (type == 1)
			return;
		var spliter2 = spliter[1].Split('|');
		if (spliter2.Length != 2)
			return;
		sceneId = spliter2[0];
		pos = TemplateUtilTools.ParseVector3(spliter2[1]);
	}

    [XmlAttribute("ID")]
	public int ID
	{
		set { _ID = value; }
		get { return _ID; }
	}

    [XmlAttribute("NeedCamp")]
	public int NeedCamp
	{
		set { _NeedCamp = value; }
		get { return _NeedCamp; }
	}

    [XmlAttribute("ActivityType")]
	public int ActivityType
	{
		set { _ActivityType = value; }
		get { return _ActivityType; }
	}

    [XmlAttribute("CalendarTime")]
	public string CalendarTime
	{
		set { _CalendarTime = value; }
		get { return _CalendarTime; }
	}

    [XmlAttribute("ActivityTitle")]
	public string ActivityTitle
	{
		set { _ActivityTitle = value; }
		get { return _ActivityTitle; }
	}

    [XmlAttribute("TypePic")]
	public string TypePic
	{
		set { _TypePic = value; }
		get { return _TypePic; }
	}

    [XmlAttribute("Icon")]
	public string Icon
	{
		set { _Icon = value; }
		get { return _Icon; }
	}

    [XmlAttribute("Time")]
	public string Time
	{
		set { _Time = value; }
		get { return _Time; }
	}

    [XmlAttribute("ActivityDesc")]
	public string ActivityDesc
	{
		set { _ActivityDesc = value; }
		get { return _ActivityDesc; }
	}

    [XmlAttribute("AwardDesc")]
	public string AwardDesc
	{
		set { _AwardDesc = value; }
		get { return _AwardDesc; }
	}

    [XmlAttribute("Award")]
	public string Award
	{
		set { _Award = value; }
		get { return _Award; }
	}

    [XmlAttribute("RequireNum")]
	public int RequireNum
	{
		set { _RequireNum = value; }
		get { return _RequireNum; }
	}

    [XmlAttribute("ActivityValue")]
	public int ActivityValue
	{
		set { _ActivityValue = value; }
		get { return _ActivityValue; }
	}

    [XmlAttribute("Param")]
	public string Param
	{
		set { _Param = value; }
		get { return _Param; }
	}

    [XmlAttribute("LimitLevel")]
	public int LimitLevel
	{
		set { _LimitLevel = value; }
		get { return _LimitLevel; }
	}

    [XmlAttribute("Index")]
	public int Index
	{
		set { _Index = value; }
		get { return _Index; }
	}

    [XmlAttribute("OpenTime")]
	public string OpenTime
	{
		set { _OpenTime = value; }
		get { return _OpenTime; }
	}

    [XmlAttribute("SubType")]
	public int SubType
	{
		set { _SubType = value; }
		get { return _SubType; }
	}

    [XmlAttribute("FuncType")]
	public int FuncType
	{
		set { _FuncType = value; }
		get { return _FuncType; }
	}

    [XmlAttribute("Tag")]
	public string Tag
	{
		set { _Tag = value; }
		get { return _Tag; }
	}
}
