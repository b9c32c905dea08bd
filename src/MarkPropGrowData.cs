/*
 * Loads rows that give one property's growth for one mark at one level, then regroups them as they
 * arrive. OnRowFinished adds each row to markPropGrowDic, which maps mark ID to a MarkPropGrowInfo
 * whose attrDic maps level to a list of Attri. The query methods look up a mark's current or next
 * level and then match a property by propName. Each Attri also carries a runtime value measured
 * against its conciseMax. ResetMarkValue zeroes those values, and CanBreak reports whether every
 * property at a level has reached its cap.
 */
using System;
using CSProtocol;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MarkPropGrowTemplate : ITemplate<string> 
{

	[UnityEngine.SerializeField]
	private string _ID;		//编号
	[XmlAttribute("ID")]
	public string ID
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
	
	[UnityEngine.SerializeField]
	private string _markID;		//宝物ID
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
	private int _level;		//等级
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
	private string _propName;		//属性名称
	[XmlAttribute("PropName")]
	public string propName
	{
		get
		{
			return _propName;
		}
		set
		{
			_propName = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _value;		// 属性值
	[XmlAttribute("Value")]
	public int value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private float _rate;		// 属性系数
	[XmlAttribute("Extra")]
	public float rate
	{
		get
		{
			return _rate;
		}
		set
		{
			_rate = value;
        }
    }

	[UnityEngine.SerializeField]
	private int _conciseMax;		// 属性淬炼总量
	[XmlAttribute("BaptiseMax")]
	public int conciseMax
	{
		get
		{
			return _conciseMax;
		}
		set
		{
			_conciseMax = value;
		}
	}

	[UnityEngine.SerializeField]
	private int _min;		// 单次淬炼属性范围
	[XmlAttribute("BaptiseUnitMin")]
	public int min
	{
		get
		{
			return _min;
		}
		set
		{
			_min = value;
		}
	}

	[UnityEngine.SerializeField]
	private int _max;
	[XmlAttribute("BaptiseUnitMax")]
	public int max
	{
		get
		{
			return _max;
		}
		set
		{
			_max = value;
		}
	}



    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class MarkPropGrowData : TemplateDict<string, MarkPropGrowTemplate>
{
	/// <summary>
	/// Separate from the base template store; it is filled only by OnRowFinished while rows load.
	/// </summary>
	public Dictionary<string, MarkPropGrowInfo> markPropGrowDic = new Dictionary<string, MarkPropGrowInfo>();

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Exact, case-sensitive match on the table's property names; any name not listed maps to
	/// AttrType.NULL rather than failing.
	/// </summary>
	public	AttrType getAttType(string att)
    {
		if (att.Equals("HPAdd"))
			return AttrType.HP;
		else if (att.Equals("AttackAdd"))
            return AttrType.ATT;
		else if (att.Equals("DefendAdd"))
            return AttrType.DEF;
		else if (att.Equals("CritAdd"))
            return AttrType.CRITICAL;
		else if (att.Equals("DOD"))
            return AttrType.DOD;
		else if (att.Equals("HitAdd"))
            return AttrType.HIT;
		else if (att.Equals("TougAdd"))
            return AttrType.THOUGH;
		else if (att.Equals("MissAdd"))
            return AttrType.MISS;
		else if (att.Equals("Str"))
			return AttrType.Str;
		else if (att.Equals("Dex"))
			return AttrType.Dex;
		else if (att.Equals("Sta"))
			return AttrType.Sta;
		else
			return AttrType.NULL;
	}

	/// <summary>
	/// Runs once per loaded row; the new Attri's runtime value starts at the int default of 0.
	/// </summary>
	protected override void OnRowFinished(MarkPropGrowTemplate template)
	{
		MarkPropGrowInfo info = new MarkPropGrowInfo();
		Attri attr = new Attri();
		attr.type = getAttType(template.propName);
		attr.haveValue = template.value;
		attr.rate = template.rate;
		attr.propName = template.propName;
		attr.conciseMax = template.conciseMax;

		MarkPropGrowInfo existInfo;
		// The info created above is used only when this markID has not been seen; otherwise the
		// row joins the existing entry.
		if (markPropGrowDic.TryGetValue(template.markID, out existInfo))
        {
			List<Attri> attrList = new List<Attri>();
			// The empty list made on the line above is replaced by the out value; when the level
			// exists, the stored list is changed in place, so no re-add is needed.
			if (existInfo.attrDic.TryGetValue(template.level, out attrList))
				attrList.Add(attr);
			else
			{
				List<Attri> newAttrList = new List<Attri>();
				newAttrList.Add(attr);
				existInfo.attrDic.Add(template.level, newAttrList);
			}
        }
		else
        {
			// First row for this mark creates both the level list and the mark entry.
			List<Attri> attrList = new List<Attri>();
			attrList.Add(attr);
			info.attrDic.Add(template.level, attrList);
			markPropGrowDic.Add(template.markID, info);
		}
	}

	/// <summary>
    /// 通过ID获得数据
    /// </summary>
	public MarkPropGrowInfo GetMarkPropById(string id)
    {
		// An unknown id yields null, which callers below do not check, so they expect mark.id to
		// be loaded.
		if (markPropGrowDic.ContainsKey(id))
		{
			return markPropGrowDic[id];
		}
		return null;
	}

	/// <summary>
	/// Looks one level ahead: a mark at level 2 reads the level-3 row for the named property and
	/// returns its conciseMax. It returns 0 when that level or property is absent.
	/// </summary>
	public float GetNextLvPropByIDAndPropType(Mark mark, string type)
	{ 
		MarkPropGrowInfo info = GetMarkPropById(mark.id);
		List<Attri> attriList;
		if (info.attrDic.TryGetValue(mark.level + 1, out attriList))
        {
			for(int i = 0; i < attriList.Count; i++)
            {
				if (attriList[i].propName == type)
                {
					return attriList[i].conciseMax;
                }
            }
        }
		return 0;
    }

	/// <summary>
	/// Same look-ahead as GetNextLvPropByIDAndPropType but returns the table haveValue of the next
	/// level, or 0 when absent.
	/// </summary>
	public float GetNextLvHaveValueByIDAndPropType(Mark mark, string type)
	{
		MarkPropGrowInfo info = GetMarkPropById(mark.id);
		List<Attri> attriList;
		if (info.attrDic.TryGetValue(mark.level + 1, out attriList))
		{
			for (int i = 0; i < attriList.Count; i++)
			{
				if (attriList[i].propName == type)
				{
					return attriList[i].haveValue;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Reads the mark's current level instead of the next one; it returns haveValue, or 0 when the
	/// level or property is absent.
	/// </summary>
	public float GetHaveValueByIDAndPropType(Mark mark, string type)
    {
		MarkPropGrowInfo info = GetMarkPropById(mark.id);
		List<Attri> attriList;
		if (info.attrDic.TryGetValue(mark.level, out attriList))
		{
			for (int i = 0; i < attriList.Count; i++)
			{
				if (attriList[i].propName == type)
				{
					return attriList[i].haveValue;
				}
			}
		}
		return 0;
	}


	/// <summary>
	/// Returns the largest level key among a mark's rows; for levels 0, 1 and 5 the result is 5. It
	/// returns 0 for an unknown id, which cannot be told apart from a mark whose top level is 0.
	/// </summary>
	public int getMaxLevel(string id)
	{
		int maxLevel = 0;
		if (markPropGrowDic.ContainsKey(id))
        {
			foreach (KeyValuePair<int, List<Attri>> kvp in markPropGrowDic[id].attrDic)
            {
				if (kvp.Key > maxLevel)
					maxLevel = kvp.Key;
            }
        }
		return maxLevel;
	}

	/// <summary>
	/// Zeroes only the runtime value of every Attri in every mark and level; haveValue, rate and
	/// conciseMax from the table are untouched.
	/// </summary>
	public void ResetMarkValue()
    {
		List<MarkPropGrowInfo> markPropGrowInfoList = markPropGrowDic.Values.ToList();
		for (int i = 0; i < markPropGrowInfoList.Count; i++)
        {
			List<List<Attri>> attriList = markPropGrowInfoList[i].attrDic.Values.ToList();
			for (int j = 0; j < attriList.Count; j++)
            {
				for (int k = 0; k < attriList[j].Count; k++)
                {
					attriList[j][k].Reset();
                }
            }
        }
    }

}

/// <summary>
/// All property rows of one mark, grouped by level.
/// </summary>
public class MarkPropGrowInfo
{
	public string markId;
	public Dictionary<int,List<Attri>> attrDic = new Dictionary<int, List<Attri>>();
	/// <summary>
	/// Returns false for a level with no rows; otherwise it returns true only if every Attri at
	/// that level satisfies canBreak, and it stops at the first one that does not.
	/// </summary>
	public bool CanBreak(int level)
	{
		bool allCanBreak = true;
		if (!attrDic.ContainsKey(level))
        {
			return false;
        }
		for (int i = 0; i < attrDic[level].Count; i++)
        {
			if (!attrDic[level][i].canBreak)
			{
				allCanBreak = false;
				break;
			}
		}
		return allCanBreak;
	}


}



/// <summary>
/// One property at one level: type, rate, conciseMax, propName and haveValue come from the table,
/// while value is runtime progress that Reset clears.
/// </summary>
public class Attri
{
	public AttrType type;
	public float rate;
	public int conciseMax;
	public string propName;
	public int value;
	public int haveValue;

	public void Reset()
	{
		value = 0;
	}

	/// <summary>
	/// For example, with conciseMax 100, a value of 99 gives false and 100 gives true; with
	/// conciseMax 0, a value of 0 already counts.
	/// </summary>
	public bool canBreak
	{
		get { return value >= conciseMax; }
	}
}
