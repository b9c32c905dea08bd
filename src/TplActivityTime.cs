using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“活动时刻表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器ActivityTimeData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.TplActivityTime 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class TplActivityTime : ITemplate<int>
{
	/// <summary>
	/// ID
	/// </summary>
	[SerializeField]
	private int _ID;

	/// <summary>
	/// 日期
	/// </summary>
	[SerializeField]
	private string _Date;

	/// <summary>
	/// 开始时间
	/// </summary>
	[SerializeField]
	private string _StartTime;

	/// <summary>
	/// 结束时间
	/// </summary>
	[SerializeField]
	private string _EndTime;

	/// <summary>
	/// 构造函数
	/// </summary>
	public TplActivityTime() 
	{
	}

	public int GetKey() 
	{
		// The key is ID, so duplicate IDs in the table collide.
		return ID;
	}

	/// <summary>
	/// 将数据进行初始化，便于游戏使用。
	/// 本部分内容在模板对象创建完成后被系统自动调用，如果需要在载入模板完成后进行数据计算等功能。
	/// 请在本函数内填写相关代码。
	/// 本函数默认为空函数，需要的时候请重写，不需要时请移除本函数。
	/// </summary>
	public void Init() 
	{
	}

	/// <summary>
	/// ID
	/// </summary>
	[XmlAttributeAttribute("ID")]
	public int ID
	{
		get
		{
			return _ID;
		}
		set
		{
			_ID = value;
		}
	}

	/// <summary>
	/// 日期
	/// </summary>
	[XmlAttributeAttribute("Date")]
	public string Date
	{
		// Kept as raw text; nothing in this class parses it.
		get
		{
			return _Date;
		}
		set
		{
			_Date = value;
		}
	}

	/// <summary>
	/// 开始时间
	/// </summary>
	[XmlAttributeAttribute("StartTime")]
	public string StartTime
	{
		// Kept as a string; unlike ActivityUnit, it is never converted to seconds.
		get
		{
			return _StartTime;
		}
		set
		{
			_StartTime = value;
		}
	}

	/// <summary>
	/// 结束时间
	/// </summary>
	[XmlAttributeAttribute("EndTime")]
	public string EndTime
	{
		get
		{
			return _EndTime;
		}
		set
		{
			_EndTime = value;
		}
	}
}
