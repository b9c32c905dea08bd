/*
 * Holds a server record of activity reward rows keyed by the integer in column 0; each row gives
 * an activity value and a reward state. LoadRowData attaches a table row to a
 * SpyActiveRewardRecordItem and accepts it when it has at least two values. The change hooks only
 * pass through to RecordData, so this record has no listeners of its own. Callers read the rows
 * through Data.
 */
using UnityEngine;
using Galletro.Message;
using System.Collections.Generic;
using System.Linq;
using SPacket;
using Galletro.Client.Core;
using Galletro.Client.DataStructs;
using Galletro.Client.Core.Util;
using DataTable;

public sealed class SpyActiveRewardRecordData : RecordData<int, SpyActiveRewardRecordItem>
{
    #region 属性
    /// <summary>
    /// Each read builds a new list from an array snapshot of datas.Values, in its enumeration
    /// order. Adding to or removing from the returned list leaves the record unchanged.
    /// </summary>
    public List<SpyActiveRewardRecordItem> Data
    {
        get
        {
            List<SpyActiveRewardRecordItem> ret = new List<SpyActiveRewardRecordItem>(datas.Values.ToArray()); ;
            return ret;
        }
    }
    #endregion

    public SpyActiveRewardRecordData()
    {
    }

    #region IRecordDelegate 重载
    public override int GetCols()
    {
        return SpyActiveRewardRecordItem.GetFieldCount();
    }
    public override int GetKey(GameTable table, int nRow)
    {
        int nKey = 0;
        table.GetInt(nRow, 0, ref nKey);
        return nKey;
    }
    /// <summary>
    /// Accepts the row only when it exists and holds both columns; a one-value row returns false.
    /// </summary>
    public override bool LoadRowData(ref SpyActiveRewardRecordItem item, GameTable table, int nRow)
    {
        item = new SpyActiveRewardRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= this.GetCols());
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }


    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordRemovRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }
    #endregion
}
/// <summary>
/// GetKey and activeValue both read column 0 of the same row, so the record's key equals
/// activeValue.
/// </summary>
public struct SpyActiveRewardRecordItem
{
    public RecordItem Values;
    public int activeValue { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } }//已发言次数
    public int rewardState { get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0); } }//奖励领取状态  -1 : 不可领取   0 : 可领取   1 : 已领取
    public static int GetFieldCount()
    { return 2; } //数据列个数
}
