using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Espionage quest row keyed by the integer ID attribute.
/// </summary>
[Serializable, XmlType("Property")]
public class TplSpyTaskInfo : ITemplate<int>
{
	/// <summary>
	/// TplSpyTaskInfo.id
	/// </summary>
	[SerializeField]
	int _id;
	/// <summary>
	/// 任务ID
	/// </summary>
	[XmlAttribute("ID")]
	public int id
	{
		get { return _id; }
		set { _id = value; }
	}

	/// <summary>
	/// TplSpyTaskInfo.nation
	/// </summary>
	[SerializeField]
	int _nation;
	/// <summary>
    /// 国家ID 0魏 1蜀 2吴
	/// </summary>
    [XmlAttribute("Nation")]
	public int nation
	{
		get { return _nation; }
		set { _nation = value; }
	}

	/// <summary>
	/// TplSpyTaskInfo.criteriaTypeList
	/// </summary>
	[SerializeField]
	int _criteriaTypeList;
	/// <summary>
    /// 打开任务类型 0 无需打开 1 杀戮竞技 2 知足者 3 先锋印迹 4 逐鹿九霄 5 军歌嘹亮 20 勇攀塔 7 蒸汽列车 8 博古通今 10 九霄城池
	/// </summary>
	[XmlAttribute("CriteriaTypeList")]
	public int criteriaTypeList
	{
		get { return _criteriaTypeList; }
		set { _criteriaTypeList = value; }
	}

	/// <summary>
	/// TplSpyTaskInfo.day
	/// </summary>
	[SerializeField]
	string _day;
	/// <summary>
	/// 任务开放时间
	/// </summary>
	[XmlAttribute("Day")]
	public string day
	{
		get { return _day; }
		set { _day = value; }
	}

	/// <summary>
	/// TplSpyTaskInfo.taskBg
	/// </summary>
	[SerializeField]
	string _taskBg;
	/// <summary>
	/// 任务图标
	/// </summary>
	[XmlAttribute("TaskBg")]
	public string taskBg
	{
		get { return _taskBg; }
		set { _taskBg = value; }
	}

    /// <summary>
    /// TplSpyTaskInfo.taskID,任务ID
    /// </summary>
    [SerializeField]
    string _taskID;
    [XmlAttribute("TaskID")]
    public string TaskID
    {
        get { return _taskID; }
        set { _taskID = value; }
    }

	public int GetKey()
	{
		return id;
	}

	public void Init() {}
}

/// <summary>
/// Espionage quest table with a filter by faction.
/// </summary>
public class SpyTaskInfoData : TemplateDict<int, TplSpyTaskInfo>
{
	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Returns every row whose nation matches, possibly an empty array; the nation attribute maps
	/// to this field.
	/// </summary>
	public TplSpyTaskInfo[] GetSpyTaskInfoByNation(int nation)
	{
		// QueryAll runs over the whole table on each call, so the result is not cached.
		return QueryAll(spyTaskInfo => spyTaskInfo.nation == nation);
	}
}
