/*
 * Tracks seven-day event task rows keyed by a "day_type" string built from columns 0 and 1.
 * StateChangedCallBack fires when a row is added or its state column changes. The red-point and
 * icon checks combine these rows with the SevenDayData and SevenDayAwardData templates and with
 * the role's creation day, star total and claimed-award bit mask.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct SevenDayRecordItem
{
    public RecordItem Values;

    // Column indexes of a row, as the properties below read them
    public enum SevenDayRecordIndex { IndexDay = 0, ID = 1, CurValue = 2, State = 3 }

    /// <summary>
    /// 索引（比如第几天）
    /// </summary>
    public int IndexDay
    {
        get
        {
            return Values.m_pValues.GetInt32(0);
        }
    }

    /// <summary>
    /// 奖励类型
    /// </summary>
    public int type
    {
        get
        {
            return Values.m_pValues.GetInt32(1);
        }
    }

    /// <summary>
    /// 当前任务目标进度
    /// </summary>
    public int curValue
    {
        get
        {
            return Values.m_pValues.GetInt32(2);
        }
    }

    /// <summary>
    /// 流程状态 1 完成，待奖励；2完成，已领取
    /// </summary>
    public int state
    {
        get
        {
            return Values.m_pValues.GetInt32(3);
        }
    }


    public static int GetFieldCount()
    {
        return 4;
    }
}
/// <summary>
/// Keys are strings so that day and type together pick one row; GetRecordItem rebuilds the same key
/// to look a row up.
/// </summary>
public class SevenDayRecordData : RecordData<string, SevenDayRecordItem>
{
    public UserDelegate StateChangedCallBack = new UserDelegate();

    public override int GetCols()
    {
        return SevenDayRecordItem.GetFieldCount();
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        // Fires after every new-row event, even when the base stored nothing because the load
        // failed or the key already existed.
        base.OnRecordNewRow(obj, table, nRow);
        StateChangedCallBack.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // Only changes to column 3 (state) notify; progress changes in column 2 do not.
        if (nCol == 3)
        {
            StateChangedCallBack.ExecuteCalls();
        }
    }

    public override string GetKey(GameTable table, int nRow)
    {
        int day = 0;
        table.GetInt(nRow, 0, ref day);
        int type = 0;
        table.GetInt(nRow, 1, ref type);

        // Day 3, type 2 gives "3_2"; GetRecordItem must build keys in the same format.
        return UtilTools.StringBuilder(day, "_", type);
    }

    public override bool LoadRowData(ref SevenDayRecordItem item, GameTable table, int nRow)
    {
        item = new SevenDayRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        if (row == null || row.GetCount() < GetCols())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 当前天数奖励是否可领取奖励
    /// </summary>
    public bool IsHaveAawrd(int day)
    {
        List<TplSevenDay> list = TemplateManager.GetTemplateData<SevenDayData>().GetDayList(day);
        for (int i = 0; i < list.Count; i++)
        {
            SevenDayRecordItem sevenDay = GetRecordItem(day, list[i].Type);
            // IsValid guards against the empty item GetRecordItem returns for a missing key, whose
            // row is not attached.
            if (sevenDay.Values.IsValid() && sevenDay.state == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 七日活动红点是否显示
    /// </summary>
    public bool SevenDayRedPoint()
    {
        // A day counts only once the role's OnCreateDay has reached it, even when it has state-1
        // tasks.
        List<int> totalDayList = TemplateManager.GetTemplateData<SevenDayData>().GetTotalDayList();
        for (int i = 0; i < totalDayList.Count; i++)
        {
            if (IsHaveAawrd(totalDayList[i]) && ObjectManager.mRole.OnCreateDay >= totalDayList[i])
            {
                return true;
            }
        }
		int stars = ObjectManager.mRole.SevenDayObjStarNum;
		TplSevenDayAward[] all = TemplateManager.GetTemplateData<SevenDayAwardData>().GetAll();
		for (int j = 0; j < all.Length; j++)
		{
			if (stars >= all[j].Stars)
			{
				// Bit n of SevenDayObjStarAward marks award ID n as claimed; for ID 3 the bit is
				// 8, and with a mask of 5 (bits 0 and 2) the result is 0, so the award is reached
				// but unclaimed.
				int claimedBit = 1 << all[j].ID;
				claimedBit &= ObjectManager.mRole.SevenDayObjStarAward;
				if (claimedBit == 0)
				{
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// 积分活动领取完成 红点消失
    /// </summary>
    public bool ShowSevenDayIcon()
    {
        if (ObjectManager.mRole.SevenDayObjStarNum < TemplateManager.GetTemplateData<SevenDayAwardData>().GetMaxStars())
        {
            return true;
        }
        else if (ObjectManager.mRole.SevenDayObjStarNum >= TemplateManager.GetTemplateData<SevenDayAwardData>().GetMaxStars())
        {
            TplSevenDayAward[] list = TemplateManager.GetTemplateData<SevenDayAwardData>().GetAll();
            for (int i = 0; i < list.Length; i++)
            {
                if (ObjectManager.mRole.SevenDayObjStarNum >= list[i].Stars)
                {
                    int claimedBit = 1 << list[i].ID;
                    claimedBit &= ObjectManager.mRole.SevenDayObjStarAward;
                    if (claimedBit == 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// A missing key gives an empty item with no row attached; check Values.IsValid() before
    /// reading its properties.
    /// </summary>
    public SevenDayRecordItem GetRecordItem(int day, int type)
    {
        string key = UtilTools.StringBuilder(day, "_", type);
        SevenDayRecordItem value;
        if (datas.TryGetValue(key, out value))
        {
            return value;
        }
        return new SevenDayRecordItem();
    }

    /// <summary>
    /// Matches on column 0 (the day) only and returns the first such row in dictionary order, or an
    /// empty item when none matches.
    /// </summary>
    public SevenDayRecordItem GetRankRecordItem(int id)
    {
        foreach (KeyValuePair<string, SevenDayRecordItem> item in datas)
        {
            SevenDayRecordItem value = item.Value;
            if (value.IndexDay == id)
            {
                return item.Value;
            }
        }
        return new SevenDayRecordItem();
    }


}
