/*
 * Mirrors a server record of per-type snatch counters and pushes each added or changed row to
 * listeners. RecordData loads each table row into a SnatchTreasureRecordItem, keyed by the integer
 * in column 0, whose properties read four columns of the attached VarList. After base has handled
 * a new row or a value change, the row is fetched again by key and passed to
 * OnRecordCallBackDelegate. Removals notify no one.
 */
using GameLogic;
using DataTable;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using UnityEngine;
using Galletro.Client.DataStructs;

/// <summary>
/// A class rather than a struct like the sibling record items, so each loaded row is a separate
/// object handed to listeners by reference.
/// </summary>
public class SnatchTreasureRecordItem
{
    public RecordItem Values;
    public int type { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } }//0  Xtype  1  常用js,2药剂
    public int snatchTimes { get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0); } }//今天使用次数
    public int freeSnatchTimes { get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0); } }//今天使用次数
    public long nextFreeTime { get { return VarListHelper.GetInt32(Values.m_pValues, 3, 0); } }//下一个免费购买次数时间
    public static int GetFieldCount()
    { return 4; } //数据列个数
}

public sealed class SnatchTreasureRecordData : RecordData<int, SnatchTreasureRecordItem>
{
    /// <summary>
    /// This field is public and assignable, which is why both handlers check it for null before
    /// calling ExecuteCalls.
    /// </summary>
    public UserDelegate OnRecordCallBackDelegate = new UserDelegate();

    public SnatchTreasureRecordData()
    {
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
        // Looked up only after base has handled the row, so listeners get the newly added data.
        SnatchTreasureRecordItem record = this.GetValue(this.GetKey(table, nRow));
        if (OnRecordCallBackDelegate != null)
        {
            OnRecordCallBackDelegate.ExecuteCalls(record);
        }
    }


    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordRemovRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        if (OnRecordCallBackDelegate != null)
        {
            // Uses the same lookup-after-base order as the add hook; the item passed on carries
            // the changed column.
            OnRecordCallBackDelegate.ExecuteCalls(this.GetValue(this.GetKey(table, nRow)));
        }
    }
    public override int GetCols()
    {
        return SnatchTreasureRecordItem.GetFieldCount();
    }
    public override int GetKey(GameTable table, int nRow)
    {
        int nKey = 0;
        table.GetInt(nRow, 0, ref nKey);
        return nKey;
    }
    /// <summary>
    /// Uses the same acceptance rule as the other records here: the row must be non-null and hold
    /// at least four values.
    /// </summary>
    public override bool LoadRowData(ref SnatchTreasureRecordItem item, GameTable table, int nRow)
    {
        item = new SnatchTreasureRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols()); //全部数据列加上key
    }
}
