/*
 * Mirrors the role's passive-skill table and splits its rows by source. Rows with source 2 go into
 * mountSkillDic and rows with source 3 into guildSkillDic, each mapping an id string to a level.
 * Any other source is resolved through the role's passive skill list into passiveSkillInfoDic,
 * keyed by skill id. The base RecordData stores each row in datas first; the overrides then read
 * that stored item and fire the matching UserDelegate so callbacks added through the
 * Regist/UnRegist pairs hear of it. Queries such as meridian points, per-type lists and summed
 * props read passiveSkillInfoDic, and clearing the record empties all three dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Logic;

public sealed class PassiveSkillRecordData : RecordData<int, PassiveSkillRecordItem>
{
	/// <summary>
	/// Reused result buffer for GetProp: every call clears and refills this same instance, so a
	/// reference returned earlier changes on the next call.
	/// </summary>
	public Dictionary<string, int> passiveSkillPropDic = new Dictionary<string, int>();

	/// <summary>
	/// Skill id to info, only for rows whose source is neither 2 nor 3 and whose skill the role
	/// could resolve; GetMeridianPoint, GetProp and the list queries all read from here.
	/// </summary>
	public Dictionary<int, PassiveSkillInfo> passiveSkillInfoDic = new Dictionary<int, PassiveSkillInfo>();

	/// <summary>
	/// Id string to level for rows with source 2; rows update it on add and on change, and it is
	/// emptied by RemoveAllDic.
	/// </summary>
	private Dictionary<string, int> mountSkillDic = new Dictionary<string, int>();

	/// <summary>
	/// Id string to level for rows with source 3; GetGuildSkillLevel sums its values.
	/// </summary>
	public Dictionary<string, int> guildSkillDic = new Dictionary<string, int>();

	/// <summary>
	/// The unlock event passes the new PassiveSkillInfo, the modify event passes the skill id, and
	/// the mount and guild upgrade events pass the id string.
	/// </summary>
	private UserDelegate passivitySkillUnLock = new UserDelegate();

	private UserDelegate passivitySkillModify = new UserDelegate();

	private UserDelegate mountSkillUpgrade = new UserDelegate();

	private UserDelegate guildSkillUpgrade = new UserDelegate();

	public UserDelegate resetPassiveSkill = new UserDelegate();

	/// <summary>
	/// Each registration method skips a null callback rather than handing it to the UserDelegate.
	/// </summary>
	public void RegistPassiveSkillUnLockCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			passivitySkillUnLock.AppendCalls(callBack);
		}
	}

	public void UnRegistPassiveSkillUnLockCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			passivitySkillUnLock.RemoveCalls(callBack);
		}
	}

	public void RegistPassiveSkillModifyCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			passivitySkillModify.AppendCalls(callBack);
		}
	}

	public void UnRegistPassiveSkillModifyCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			passivitySkillModify.RemoveCalls(callBack);
		}
	}

	public void RegistPassiveSkillResetCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			resetPassiveSkill.AppendCalls(callBack);
		}
	}

	public void UnRegistPassiveSkillResetCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			resetPassiveSkill.RemoveCalls(callBack);
		}
	}

	public void RegistMountSkillUpgradeCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			mountSkillUpgrade.AppendCalls(callBack);
		}
	}

	/// <summary>
	/// Unlike the other removal methods, this one passes the callback to RemoveCalls without a null
	/// check.
	/// </summary>
	public void UnRegistMountSkillUpgradeCallBack(UserDelegate.OnCallBack callBack)
	{
		mountSkillUpgrade.RemoveCalls(callBack);
	}

	public void RegistGuildSkillUpgradeCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			guildSkillUpgrade.AppendCalls(callBack);
		}
	}

	public void UnRegistGuildSkillUpgradeCallBack(UserDelegate.OnCallBack callBack)
	{
		if (callBack != null)
		{
			guildSkillUpgrade.RemoveCalls(callBack);
		}
	}

	public override int GetCols()
	{
		return PassiveSkillRecordItem.GetFieldCount();
	}

	/// <summary>
	/// Rows are keyed by the int in column 0, which is also the id used to look the skill up on the
	/// role.
	/// </summary>
	public override int GetKey(GameTable table, int nRow)
	{
		int val = 0;
		table.GetInt(nRow, 0, ref val);
		return val;
	}

	/// <summary>
	/// The base empties datas; RemoveAllDic then empties the derived dictionaries so they hold
	/// nothing for rows that are gone.
	/// </summary>
	public override void OnRecordClear(CGameObject obj, GameTable table)
	{
		base.OnRecordClear(obj, table);
		RemoveAllDic();
	}

	public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
	{
		base.OnRecordNewRow(obj, table, nRow);
		// This relies on the base call having stored the row; if LoadRowData failed, the key is
		// absent and the indexer throws KeyNotFoundException.
		PassiveSkillRecordItem passiveSkillRecordItem = datas[GetKey(table, nRow)];
		if (passiveSkillRecordItem.source == 2)
		{
			// Dictionary.Add throws ArgumentException if a second new row arrives with an id
			// string already present.
			mountSkillDic.Add(passiveSkillRecordItem.passiveSkillID, passiveSkillRecordItem.level);
			mountSkillUpgrade.ExecuteCalls(passiveSkillRecordItem.passiveSkillID);
		}
		else if (passiveSkillRecordItem.source == 3)
		{
			guildSkillDic.Add(passiveSkillRecordItem.passiveSkillID, passiveSkillRecordItem.level);
			guildSkillUpgrade.ExecuteCalls(passiveSkillRecordItem.passiveSkillID);
		}
		else
		{
			// For other sources the int key from column 0 is resolved through the role; if the
			// role returns null, the row is kept in datas but no info is made and no unlock event
			// fires.
			PassiveSkill passivitySkill = ObjectManager.mRole.GetPassivitySkill(GetKey(table, nRow));
			if (passivitySkill != null)
			{
				PassiveSkillInfo passiveSkillInfo = new PassiveSkillInfo();
				passiveSkillInfo.passiveSkill = passivitySkill;
				passiveSkillInfo.level = passiveSkillRecordItem.level;
				passiveSkillInfo.source = passiveSkillRecordItem.source;
				passiveSkillInfoDic.Add(passivitySkill.id, passiveSkillInfo);
				passivitySkillUnLock.ExecuteCalls(passiveSkillInfo);
			}
		}
	}

	/// <summary>
	/// Returns the meridian type (0, 1 or 2) with the most spent points, with ties going to the
	/// lower type because the checks run in that order; for points 5, 8, 8 the first test fails and
	/// type 1 is returned.
	/// </summary>
	public int GetMaxMerdianPoint()
	{
		int meridianPoint = GetMeridianPoint(0);
		int meridianPoint2 = GetMeridianPoint(1);
		int meridianPoint3 = GetMeridianPoint(2);
		if (meridianPoint >= meridianPoint2 && meridianPoint >= meridianPoint3)
		{
			return 0;
		}
		if (meridianPoint2 >= meridianPoint && meridianPoint2 >= meridianPoint3)
		{
			return 1;
		}
		if (meridianPoint3 >= meridianPoint && meridianPoint3 >= meridianPoint2)
		{
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Adds up costSkillPoint for every level from 1 up to the current level of each skill of that
	/// type; a skill at level 3 whose levels cost 1, 2 and 2 adds 5.
	/// </summary>
	public int GetMeridianPoint(int type)
	{
		int points = 0;
		for (int i = 0; i < passiveSkillInfoDic.Values.ToList().Count; i++)
		{
			PassiveSkillInfo passiveSkillInfo = passiveSkillInfoDic.Values.ToList()[i];
			if (passiveSkillInfo.passiveSkill.type == type)
			{
				for (int j = 1; j <= passiveSkillInfo.level; j++)
				{
					// The grade key is the skill id, then the level in three digits; for skill 12 at
					// level 3 the keys read are "12001", "12002" and "12003", and level 10 reads "12010".
					PassiveSkillLvUpTemplate passivitySkillGradeInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkillInfo.passiveSkill.id, j);
					points += passivitySkillGradeInfo.costSkillPoint;
				}
			}
		}
		return points;
	}

	public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
	{
		base.OnRecordValueChanged(obj, table, nRow, nCol);
		// As in OnRecordNewRow, the row must already be in datas or the indexer throws.
		PassiveSkillRecordItem passiveSkillRecordItem = datas[GetKey(table, nRow)];
		if (passiveSkillRecordItem.source == 2)
		{
			// Indexer assignment adds the id if it was never seen, so a change can create a mount
			// or guild entry.
			mountSkillDic[passiveSkillRecordItem.passiveSkillID] = passiveSkillRecordItem.level;
			mountSkillUpgrade.ExecuteCalls(passiveSkillRecordItem.passiveSkillID);
		}
		else if (passiveSkillRecordItem.source == 3)
		{
			guildSkillDic[passiveSkillRecordItem.passiveSkillID] = passiveSkillRecordItem.level;
			guildSkillUpgrade.ExecuteCalls(passiveSkillRecordItem.passiveSkillID);
		}
		else
		{
			// Here the skill id is parsed from the passiveSkillID string instead of the column 0
			// key; int.Parse throws FormatException if that string is not numeric.
			PassiveSkill passivitySkill = ObjectManager.mRole.GetPassivitySkill(int.Parse(passiveSkillRecordItem.passiveSkillID));
			if (passivitySkill != null)
			{
				// A skill that never got an info entry in OnRecordNewRow is left alone, and no
				// modify event fires for it.
				if (!passiveSkillInfoDic.ContainsKey(passivitySkill.id))
				{
					return;
				}
				// The info object is changed in place, so every holder of it, including lists
				// returned earlier, sees the new level and source.
				PassiveSkillInfo passiveSkillInfo = passiveSkillInfoDic[passivitySkill.id];
				passiveSkillInfo.level = passiveSkillRecordItem.level;
				passiveSkillInfo.source = passiveSkillRecordItem.source;
				passivitySkillModify.ExecuteCalls(passiveSkillInfo.passiveSkill.id);
			}
		}
	}

	/// <summary>
	/// The row is attached before it is checked; a missing row or one with fewer than GetCols()
	/// values returns false, and the base then does not store it.
	/// </summary>
	public override bool LoadRowData(ref PassiveSkillRecordItem item, GameTable table, int nRow)
	{
		item = new PassiveSkillRecordItem();
		VarList row = table.GetRow(nRow);
		item.Values.Attach(row);
		if (row == null || row.GetCount() < GetCols())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns null when the id has no entry, because TryGetValue leaves value at its default.
	/// </summary>
	public PassiveSkillInfo GetPassiveSkillInfoByID(int id)
	{
		PassiveSkillInfo value;
		passiveSkillInfoDic.TryGetValue(id, out value);
		return value;
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, or null when no skill has that type
	/// and index.
	/// </summary>
	public PassiveSkillInfo GetPassiveSkillInfoByTypeAndIndex(int type, int index)
	{
		List<PassiveSkillInfo> passiveSkillInfoList = GetPassiveSkillInfoList();
		foreach (PassiveSkillInfo item in passiveSkillInfoList)
		{
			if (item.passiveSkill.type == type && item.passiveSkill.index == index)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 0 for ids with no mount entry.
	/// </summary>
	public int GetActiveMountSkillLevel(string id)
	{
		int value = 0;
		if (mountSkillDic.TryGetValue(id, out value))
		{
			return value;
		}
		return value;
	}

	public int GetActiveGuildSkillLevel(string id)
	{
		int value = 0;
		if (guildSkillDic.TryGetValue(id, out value))
		{
			return value;
		}
		return value;
	}

	/// <summary>
	/// Builds a new list on each call; adding or removing items in the list does not touch the
	/// dictionary, but the info objects are shared.
	/// </summary>
	public List<PassiveSkillInfo> GetPassiveSkillInfoList()
	{
		return passiveSkillInfoDic.Values.ToList();
	}

	public List<PassiveSkillInfo> GetPassiveSkillInfoListByType(int type)
	{
		List<PassiveSkillInfo> list = new List<PassiveSkillInfo>();
		List<PassiveSkillInfo> passiveSkillInfoList = GetPassiveSkillInfoList();
		foreach (PassiveSkillInfo item in passiveSkillInfoList)
		{
			if (item.passiveSkill.type == type)
			{
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// Sums every guild skill level; levels 2 and 5 give 7.
	/// </summary>
	public int GetGuildSkillLevel()
	{
		int total = 0;
		foreach (KeyValuePair<string, int> guildSkill in guildSkillDic)
		{
			total += guildSkill.Value;
		}
		return total;
	}

	public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
	{
		base.OnRecordRemovRow(obj, table, nRow);
	}

	/// <summary>
	/// For skills of the given type, only the first attribute name and value of each skill's
	/// current grade info are summed by name; skills whose grade info is null or whose first name
	/// is empty are skipped. Two skills with first attribute "atk" worth 10 and 15 give {"atk":
	/// 25}.
	/// </summary>
	public Dictionary<string, int> GetProp(int type)
	{
		passiveSkillPropDic.Clear();
		List<PassiveSkillInfo> list = passiveSkillInfoDic.Values.ToList();
		List<PassiveSkillInfo> typeSkills = new List<PassiveSkillInfo>();
		for (int i = 0; i < list.Count; i++)
		{
			if (type == list[i].passiveSkill.type)
			{
				typeSkills.Add(list[i]);
			}
		}
		for (int j = 0; j < typeSkills.Count; j++)
		{
			PassiveSkillLvUpTemplate passivitySkillGradeInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(typeSkills[j].GetPassiveSkillUpId());
			if (passivitySkillGradeInfo == null || passivitySkillGradeInfo.attrNames.Count == 0 || string.IsNullOrEmpty(passivitySkillGradeInfo.attrNames[0]))
			{
				continue;
			}
			if (passiveSkillPropDic.ContainsKey(passivitySkillGradeInfo.attrNames[0]))
			{
				passiveSkillPropDic[passivitySkillGradeInfo.attrNames[0]] += passivitySkillGradeInfo.attrValues[0];
			}
			else
			{
				passiveSkillPropDic[passivitySkillGradeInfo.attrNames[0]] = passivitySkillGradeInfo.attrValues[0];
			}
		}
		return passiveSkillPropDic;
	}

	public void RemoveAllDic()
	{
		passiveSkillInfoDic.Clear();
		mountSkillDic.Clear();
		guildSkillDic.Clear();
	}
}
