using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“活动提示”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器ActivityTipData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.ActivityTip 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class ActivityTip : ITemplate<int>
{
	/// <summary>
	/// ID
	/// </summary>
	[SerializeField]
	private int _ID;

	/// <summary>
	/// 功能开启等级
	/// </summary>
	[SerializeField]
	private int _Level;

	/// <summary>
	/// 活动
	/// </summary>
	[SerializeField]
	private int _ActivityID;

	/// <summary>
	/// 获取奖励说明
	/// </summary>
	[SerializeField]
	private string _TipString;

	/// <summary>
	/// 显示序号
	/// </summary>
	[SerializeField]
	private int _CountType;

	/// <summary>
	/// 活动奖励计数器
	/// </summary>
	[SerializeField]
	private string _Args;

	/// <summary>
	/// 构造函数
	/// </summary>
	public ActivityTip() 
	{
	}

	public int GetKey() 
	{
		// The key is ID; duplicates collide in the table.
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
	/// 功能开启等级
	/// </summary>
	[XmlAttributeAttribute("Level")]
	public int Level
	{
		get
		{
			return _Level;
		}
		set
		{
			_Level = value;
		}
	}

	/// <summary>
	/// 活动
	/// </summary>
	[XmlAttributeAttribute("ActivityID")]
	public int ActivityID
	{
		get
		{
			return _ActivityID;
		}
		set
		{
			_ActivityID = value;
		}
	}

	/// <summary>
	/// 获取奖励说明
	/// </summary>
	[XmlAttributeAttribute("TipString")]
	public string TipString
	{
		get
		{
			return _TipString;
		}
		set
		{
			_TipString = value;
		}
	}

	/// <summary>
	/// 显示序号
	/// </summary>
	[XmlAttributeAttribute("CountType")]
	public int CountType
	{
		get
		{
			return _CountType;
		}
		set
		{
			_CountType = value;
		}
	}

	/// <summary>
	/// 活动奖励计数器
	/// </summary>
	[XmlAttributeAttribute("Args")]
	public string Args
	{
		get
		{
			return _Args;
		}
		set
		{
			_Args = value;
		}
	}
}
