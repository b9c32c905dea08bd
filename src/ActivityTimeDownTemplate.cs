using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“活动时刻表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器ActivityTimeDownData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.ActivityTimeDownTpl 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class ActivityTimeDownTpl : ITemplate<int>
{
	/// <summary>
	/// 周几
	/// </summary>
	[SerializeField]
	private int weekUnit;

	/// <summary>
	/// 活动单元
	/// </summary>
	[SerializeField]
	private List<ActivityUnit> units;

	/// <summary>
	/// 构造函数
	/// </summary>
	public ActivityTimeDownTpl() 
	{
	}

	public int GetKey() 
	{
		// Records are keyed by weekday, so each day has one row holding all of its units.
		return weekUnit;
	}

	/// <summary>
	/// 将数据进行初始化，便于游戏使用。
	/// 本部分内容在模板对象创建完成后被系统自动调用，如果需要在载入模板完成后进行数据计算等功能。
	/// 请在本函数内填写相关代码。
	/// 本函数默认为空函数，需要的时候请重写，不需要时请移除本函数。
	/// </summary>
	public void Init() 
	{
        // Units must be non-null here; a row with no Units element would throw.
        for (int i = 0; i < Units.Count;i++ )
        {
            if(!string.IsNullOrEmpty(Units[i].Start))
            {
                // Convert.ToDateTime uses the current culture, so an unparsable time string throws
                // at load. Only the time of day is kept.
                DateTime temp                                      = Convert.ToDateTime(Units[i].Start);
                // Seconds since midnight, e.g. "20:30:15" gives 20*3600 + 30*60 + 15 = 73815.
                Units[i].activityStart =temp.Hour*3600+temp.Minute*60+temp.Second;
            }
            // An empty End leaves activityEnd at 0 rather than marking it as missing.
            if (!string.IsNullOrEmpty(Units[i].End))
            {
                DateTime temp = Convert.ToDateTime(Units[i].End);
                Units[i].activityEnd   = temp.Hour * 3600 + temp.Minute * 60 + temp.Second;
            }
            // Converted the same way; 0 when the string is empty.
            if (!string.IsNullOrEmpty(Units[i].Prepare))
            {
                DateTime temp = Convert.ToDateTime(Units[i].Prepare);
                Units[i].activityPrepare   = temp.Hour * 3600 + temp.Minute * 60 + temp.Second;
            }
            if (!string.IsNullOrEmpty(Units[i].LocalUpdate))
            {
                // The string is expected to have the form "a:b". With no colon, arr[1] throws
                // IndexOutOfRange.
                string[] arr = Units[i].LocalUpdate.Split(':');
                // Only the exact text "1" counts as true; any other value gives false.
                Units[i].localPrepare = (arr[0] == "1") ? true : false;
                // The second part controls the start-time push, e.g. "0:1" sets localPrepare false
                // and localStart true.
                Units[i].localStart = (arr[1] == "1") ? true : false;
            }
        }
	}

	/// <summary>
	/// 周几
	/// </summary>
	[XmlAttributeAttribute("WeekUnit")]
	public int WeekUnit
	{
		get
		{
			return weekUnit;
		}
		set
		{
			weekUnit = value;
		}
	}

	/// <summary>
	/// 活动单元
	/// </summary>
	[XmlArrayAttribute("Units")]
	public List<ActivityUnit> Units
	{
		get
		{
			return units;
		}
		set
		{
			units = value;
		}
	}
}
/// <summary>
/// 
/// 模板数据类，对应系统“活动时刻表”中的活动单元，每个字段对应表格中的一个字段。
/// 本类用于描述数据，由对应管理器ActivityTimeDownData统一管理
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// </summary>
[Serializable,XmlRootAttribute("ActivityUnit")]
public class ActivityUnit
{
	/// <summary>
	/// 活动类型
	/// </summary>
	[SerializeField]
	private int type;

	/// <summary>
	/// 开始时间
	/// </summary>
	private string start;

	/// <summary>
	/// 结束时间
	/// </summary>
	private string end;

	/// <summary>
	/// 准备时间
	/// </summary>
	private string prepare;

	/// <summary>
	/// 图标名称
	/// </summary>
	[SerializeField]
	private string iconName;

	/// <summary>
	/// 活动名称
	/// </summary>
	[SerializeField]
	private string activityName;

	/// <summary>
	/// 本地推送营业情况
	/// 0:0:准备时间推送
	/// 0:1:开放推送
	/// 1:0:符合双方面需求推送
	/// 1:1:双方面都推送（开始时间时间推送）
	/// </summary>
	private string localUpdate;

	/// <summary>
	/// 活动ID
	/// </summary>
	[SerializeField]
	private int activityID;

    /// <summary>
    /// 客户端准备时间标识
    /// </summary>
    [SerializeField]
    public bool localPrepare;

    /// <summary>
    /// 客户端开始时间标识
    /// </summary>
    [SerializeField]
    public bool localStart;

    /// <summary>
    /// 活动开始时间是今日第几秒
    /// </summary>
    [SerializeField]
    public int activityStart;

    /// <summary>
    /// 活动结束时间是今日第几秒
    /// </summary>
    [SerializeField]
    public int activityEnd;

    /// <summary>
    /// 快捷预约快捷传送时间是今日第几秒
    /// </summary>
    [SerializeField]
    public int activityPrepare;

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor.
	/// </summary>
	public ActivityUnit () 
	{
	}

	/// <summary>
	/// 活动类型
	/// </summary>
	[XmlAttributeAttribute("Type")]
	public int Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
		}
	}

	/// <summary>
	/// 开始时间
	/// </summary>
	[XmlAttributeAttribute("Start")]
	public string Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}

	/// <summary>
	/// 结束时间
	/// </summary>
	[XmlAttributeAttribute("End")]
	public string End
	{
		get
		{
			return end;
		}
		set
		{
			end = value;
		}
	}

	/// <summary>
	/// 准备时间
	/// </summary>
	[XmlAttributeAttribute("Prepare")]
	public string Prepare
	{
		get
		{
			return prepare;
		}
		set
		{
			prepare = value;
		}
	}

	/// <summary>
	/// 图标名称
	/// </summary>
	[XmlAttributeAttribute("IconName")]
	public string IconName
	{
		get
		{
			return iconName;
		}
		set
		{
			iconName = value;
		}
	}

	/// <summary>
	/// 活动名称
	/// </summary>
	[XmlAttributeAttribute("ActivityName")]
	public string ActivityName
	{
		get
		{
			return activityName;
		}
		set
		{
			activityName = value;
		}
	}

	/// <summary>
	/// 本地推送营业情况
	/// 0:0:准备时间推送
	/// 0:1:开放推送
	/// 1:0:符合双方面需求推送
	/// 1:1:双方面都推送（开始时间时间推送）
	/// </summary>
	[XmlAttributeAttribute("LocalUpdate")]
	public string LocalUpdate
	{
		get
		{
			// Parsed once in the owning Init into localPrepare and localStart; changing it later
			// does not update those flags.
			return localUpdate;
		}
		set
		{
			localUpdate = value;
		}
	}

	/// <summary>
	/// 活动ID
	/// </summary>
	[XmlAttributeAttribute("ActivityID")]
	public int ActivityID
	{
		get
		{
			return activityID;
		}
		set
		{
			activityID = value;
		}
	}
}
