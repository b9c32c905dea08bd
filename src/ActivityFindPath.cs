using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“活动寻路表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器ActivityFindPathData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.ActivityFindPath 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class ActivityFindPath : ITemplate<int>
{
	/// <summary>
	/// 全局唯一ID
	/// </summary>
	[SerializeField]
	private int _Id;

	/// <summary>
	/// 活动方式
	/// 0=放弃
	/// 其他=活动类型
	/// </summary>
	[SerializeField]
	private int _ActivityType;

	/// <summary>
	/// 玩家国家ID
	/// </summary>
	[SerializeField]
	private int _Nation;

	/// <summary>
	/// NPC传送地址
	/// </summary>
	[SerializeField]
	private string _GuideNpcUrl;

	/// <summary>
	/// NPC对话
	/// 其中有$代表换行
	/// </summary>
	[SerializeField]
	private string _TalkID;

	/// <summary>
	/// 寻路对象名称
	/// 空字符串代表无额外寻路
	/// </summary>
	[SerializeField]
	private string _GuideNPC;

	/// <summary>
	/// 构造函数
	/// </summary>
	public ActivityFindPath() 
	{
	}

	public int GetKey() 
	{
		// The key is the ID attribute, so two rows with the same ID collide in the owning table.
		return Id;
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
	/// 全局唯一ID
	/// </summary>
	[XmlAttributeAttribute("ID")]
	public int Id
	{
		// Reads the XML ID attribute; GetKey returns this value.
		get
		{
			return _Id;
		}
		set
		{
			_Id = value;
		}
	}

	/// <summary>
	/// 活动方式
	/// 0=放弃
	/// 其他=活动类型
	/// </summary>
	[XmlAttributeAttribute("ActivityType")]
	public int ActivityType
	{
		// Zero marks the activity as dropped; any other value is the activity type.
		get
		{
			return _ActivityType;
		}
		set
		{
			_ActivityType = value;
		}
	}

	/// <summary>
	/// 玩家国家ID
	/// </summary>
	[XmlAttributeAttribute("Nation")]
	public int Nation
	{
		get
		{
			return _Nation;
		}
		set
		{
			_Nation = value;
		}
	}

	/// <summary>
	/// NPC传送地址
	/// </summary>
	[XmlAttributeAttribute("GuideNpcUrl")]
	public string GuideNpcUrl
	{
		get
		{
			return _GuideNpcUrl;
		}
		set
		{
			_GuideNpcUrl = value;
		}
	}

	/// <summary>
	/// NPC对话
	/// 其中有$代表换行
	/// </summary>
	[XmlAttributeAttribute("TalkID")]
	public string TalkID
	{
		// A "$" inside this text stands for a line break and has to be converted before display.
		get
		{
			return _TalkID;
		}
		set
		{
			_TalkID = value;
		}
	}

	/// <summary>
	/// 寻路对象名称
	/// 空字符串代表无额外寻路
	/// </summary>
	[XmlAttributeAttribute("GuideNPC")]
	public string GuideNPC
	{
		// An empty string means no extra pathfinding target.
		get
		{
			return _GuideNPC;
		}
		set
		{
			_GuideNPC = value;
		}
	}
}
