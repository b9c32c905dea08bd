/*
 * Describes meridian upgrade rows keyed by id: the role level limit, skill point and money costs,
 * and the property list. During Init, two comma-separated strings are parsed into typed fields.
 * meridianNeedTerm becomes preSkillId and preSkillLv, and costItem becomes costItemId and
 * costItemCount. Both strings are then blanked. An empty string, or one that does not split into
 * exactly two parts, leaves the target fields at their defaults.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MeridianLvUpTemplate : ITemplate<string>
{
	[UnityEngine.SerializeField]
	private string _id;		//经脉ID
	[XmlAttribute("ID")]
	public string id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _roleLimitLv;		//角色等级限制
	[XmlAttribute("PlayerLevel")]
	public int roleLimitLv
	{
		get
		{
			return _roleLimitLv;
		}
		set
		{
			_roleLimitLv = value;
		}
	}
	
	/// <summary>
	/// preSkillId, preSkillLv, costItemId and costItemCount have no XmlAttribute; they get values
	/// only through SetSkillNeedTerm and SetSkillCostItem.
	/// </summary>
	[UnityEngine.SerializeField]
	public int preSkillId;		//前置技能id
	
	[UnityEngine.SerializeField]
	public int preSkillLv;		//前置技能等级
	
	[UnityEngine.SerializeField]
	private int _costSkillPoint;		//消耗技能元
	[XmlAttribute("CostSkillPoint")]
	public int costSkillPoint
	{
		get
		{
			return _costSkillPoint;
		}
		set
		{
			_costSkillPoint = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _capitalType;		//消耗金钱类型
	[XmlAttribute("MoneyType")]
	public int capitalType
	{
		get
		{
			return _capitalType;
		}
		set
		{
			_capitalType = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _capitalAmount;		//金钱消耗数量
	[XmlAttribute("CostMoney")]
	public int capitalAmount
	{
		get
		{
			return _capitalAmount;
		}
		set
		{
			_capitalAmount = value;
		}
	}
	
	[UnityEngine.SerializeField]
	public string costItemId;		//消耗物品ID
	
	[UnityEngine.SerializeField]
	public int costItemCount;		//消耗物品数量

	[UnityEngine.SerializeField]
	private string _propList;		//激活经脉属性包

	/// <summary>
	/// With no SerializeField, these two raw strings are not kept by Unity and exist only until
	/// Init parses them.
	/// </summary>
	private string _meridianNeedTerm;		//前置经脉条件

	private string _costItem;		//技能点消耗物品（特殊）
	[XmlAttribute("PropList")]
	public string propList
	{
		get
		{
			return _propList;
		}
		set
		{
			_propList = value;
		}
	}
	
	[XmlAttribute("MeridianNeedTerm")]
	public string meridianNeedTerm
	{
		get
		{
			return _meridianNeedTerm;
		}
		set
		{
			_meridianNeedTerm = value;
		}
	}
	
	[XmlAttribute("CostItem")]
	public string costItem
	{
		get
		{
			return _costItem;
		}
		set
		{
			_costItem = value;
		}
	}

	public string GetKey()
	{
		return id;
	}

	public void Init()
	{
		SetSkillNeedTerm(meridianNeedTerm);
		SetSkillCostItem(costItem);
		// Cleared after parsing, so only the typed fields carry the data afterwards.
		meridianNeedTerm = string.Empty;
		costItem = string.Empty;
	}

	public void SetSkillNeedTerm(string str)
	{
		if(string.IsNullOrEmpty( str ))
		{
			return;
		}
		
		string [] temp = str.Split(',');
		// Exactly two parts are required; for example "3,a,b" splits into three, so the method
		// returns and leaves preSkillId and preSkillLv as they were.
		if(temp == null || temp.Length != 2)
		{
			return;
		}
		
		preSkillId = TemplateUtilTools.IntParse( temp[0], 1 );
		preSkillLv = TemplateUtilTools.IntParse( temp[1], 1 );
	}
	
	public void SetSkillCostItem(string str)
	{
		if(string.IsNullOrEmpty( str ))
		{
			return;
		}
		
		string [] temp = str.Split(',');
		if(temp == null || temp.Length != 2)
		{
			return;
		}
		
		// The item id stays a string; only the count goes through TemplateUtilTools.IntParse.
		costItemId = temp[0];
		costItemCount = TemplateUtilTools.IntParse( temp[1], 1 );
	}
}

public class MeridianLvUpData : TemplateDict<string, MeridianLvUpTemplate>
{
	public override void Init()
	{
		base.Init();
	}
}
