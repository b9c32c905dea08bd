/*
 * Keeps repeatable quest rows keyed by the task id in column 0. Each row also carries a type, a
 * count of times, a maximum count and a tick value.
 */
using Data;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Properties read columns 0 to 4 by position, and GetFieldCount returns 5 to match; LoadRowData
/// rejects shorter rows.
/// </summary>
public struct TplQuestRecordItem
{
	public RecordItem Values;

	public int taskID
	{
		get
		{
			return Values.m_pValues.GetInt32(0);
		}
	}

	public int type
	{
		get
		{
			return Values.m_pValues.GetInt32(1);
		}
	}

	public int times
	{
		get
		{
			return Values.m_pValues.GetInt32(2);
		}
	}

	public int maxTimes
	{
		get
		{
			return Values.m_pValues.GetInt32(3);
		}
	}

	public long tick
	{
		get
		{
			return Values.m_pValues.GetInt64(4);
		}
	}

	public static int GetFieldCount()
	{
		return 5;
	}
}

public class QuestRepeatRecordData : RecordData<int, TplQuestRecordItem>
{
	public override int GetCols()
	{
		return TplQuestRecordItem.GetFieldCount();
	}

	public override int GetKey(GameTable table, int nRow)
	{
		int val = 0;
		table.GetInt(nRow, 0, ref val);
		return val;
	}

	/// <summary>
	/// A task counts as complete only when a stored row has that key and a non-zero tick; an
	/// unknown task returns false. It scans every entry instead of doing a key lookup, with the
	/// same result.
	/// </summary>
	public bool TaskIsComplete(int taskID)
	{
		Dictionary<int, TplQuestRecordItem>.Enumerator enumerator = GetAllData().GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, TplQuestRecordItem> current = enumerator.Current;
			if (current.Key == taskID)
			{
				KeyValuePair<int, TplQuestRecordItem> current2 = enumerator.Current;
				if (current2.Value.tick != 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
	{
		base.OnRecordNewRow(obj, table, nRow);
	}

	public override bool LoadRowData(ref TplQuestRecordItem item, GameTable table, int nRow)
	{
		item = new TplQuestRecordItem();
		VarList row = table.GetRow(nRow);
		item.Values.Attach(row);
		if (row == null || row.GetCount() < GetCols())
		{
			return false;
		}
		return true;
	}
}
