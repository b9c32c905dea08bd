/*
 * Holds the XML table rows that give each mark's level-up cost, keyed by mark ID and target level,
 * plus a lookup over them. The key is built from markID, "_" and level by
 * TemplateUtilTools.StringBuilder. GetMarkLevelUp builds the same three parts, so its keys match
 * the stored ones. Init turns the two colon-separated cost strings into separate id and count
 * fields, then clears the strings. So the parsed fields, not the raw attributes, are what the rest
 * of the row offers after loading.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MarkLevelUp : ITemplate<string> 
{
	[UnityEngine.SerializeField]
	private string _markID;		//宝物id
	[XmlAttribute("MarkerID")]
	public string markID
	{
		get
		{
			return _markID;
		}
		set
		{
			_markID = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _level;		//目标等级
	[XmlAttribute("Level")]
	public int level
	{
		get
		{
			return _level;
		}
		set
		{
			_level = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _lvUpCoin;		//升级消耗的金币
	[XmlAttribute("Gold")]
	public int lvUpCoin
	{
		get
		{
			return _lvUpCoin;
		}
		set
		{
			_lvUpCoin = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _onceCost;		//淬炼消耗
	[XmlAttribute("BaptiseUnitGold")]
	public int onceCost
	{
		get
		{
			return _onceCost;
		}
		set
		{
			_onceCost = value;
		}
	}
	
	/// <summary>
	/// This field has no SerializeField, unlike most here, so Unity does not keep the raw string;
	/// only the batiseItemID and batisNum that Init derives from it are kept.
	/// </summary>
	private string _onceCostList;		//道具淬炼消耗道具id
	[XmlAttribute("BaptiseUnitItem")]
	public string onceCostList
	{
		get
		{
			return _onceCostList;
		}
		set
		{
			_onceCostList = value;
		}
	}
	
	private string _lvCostList;		//升级消耗列表
	[XmlAttribute("Item")]
	public string lvCostList
	{
		get
		{
			return _lvCostList;
		}
		set
		{
			_lvCostList = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _extraDes;		//右下角描述
	[XmlAttribute("Des")]
	public string extraDes
	{
		get
		{
			return _extraDes;
		}
		set
		{
			_extraDes = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _extraPackage;		//等级提升增幅属性包id
	[XmlAttribute("PropPackage1")]
	public int extraPackage
	{
		get
		{
			return _extraPackage;
		}
		set
		{
			_extraPackage = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _activatePropPackage;	//0级激活属性包
	[XmlAttribute("ActivatePropPackage")]
	public int activatePropPackage
	{
		get
		{
			return _activatePropPackage;
		}
		set
		{
			_activatePropPackage = value;
		}
	}
	/// <summary>
	/// These four fields have no XmlAttribute and are filled only by Init from lvCostList and
	/// onceCostList.
	/// </summary>
	[UnityEngine.SerializeField]
	public string lvUpId;
	[UnityEngine.SerializeField]
	public int lvUpNum;
	[UnityEngine.SerializeField]
	public string batiseItemID;
	[UnityEngine.SerializeField]
	public int batisNum;

    public string GetKey()
    {
        // It must stay in step with the key built in MarkLevelUpData.GetMarkLevelUp, or lookups by
        // id and level will miss.
        return TemplateUtilTools.StringBuilder(markID, "_", level);
    }

    public void Init()
    {
		// Each cost string must hold an id, a colon and an integer; for example "X:5" gives lvUpId
		// "X" and lvUpNum 5, while a string with no colon has no values[1] and throws.
		string[] values = lvCostList.Split(':');
		lvUpId = values[0];
		lvUpNum = int.Parse(values[1]);
		values = onceCostList.Split(':');
		batiseItemID = values[0];
		batisNum = int.Parse(values[1]);
		// Both raw strings are blanked once parsed, so a second Init call would find no colon to
		// split on.
		lvCostList = string.Empty;
		onceCostList = string.Empty;
	}

	public class ItemCostInfo{
		public string iteId;
		public int num;
	}
}

public class MarkLevelUpData : TemplateDict<string, MarkLevelUp>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Builds the same composite key as MarkLevelUp.GetKey, so id and level together pick one row.
    /// </summary>
    public MarkLevelUp GetMarkLevelUp(string id, int level)
    {
        string key = TemplateUtilTools.StringBuilder(id, "_", level);

        return this.GetTemplate(key);
    }
}
