/*
 * Keeps the ids of completed tasks as a record keyed by the integer in column 0, with one column
 * per row. RecordData fills it through LoadRowData. CheckTaskComplete answers by key membership
 * without reading the row.
 */
using UnityEngine;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using Galletro.Client.DataStructs;

public struct TaskCompleteRecordItem
{
    public RecordItem Values;
    public int taskId { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } }

    public static int GetFieldCount()
    {
        return 1;
    }
}


/// <summary>
/// 已经完成的任务数据管理器
/// </summary>
public sealed class TaskCompleteRecordData : RecordData<int, TaskCompleteRecordItem>
{
    public TaskCompleteRecordData()
    {

    }
    public override int GetCols()
    {
        return TaskCompleteRecordItem.GetFieldCount();
    }
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }

    /// <summary>
    /// The key comes from the same column that taskId reads, so both hold the task id.
    /// </summary>
    public override int GetKey(GameTable table, int nRow)
    {
        int key = 0;
        table.GetInt(nRow, 0, ref key);
        return key;
    }
    /// <summary>
    /// Accepts a row only if it exists and has at least one value.
    /// </summary>
    public override bool LoadRowData(ref TaskCompleteRecordItem item, GameTable table, int nRow)
    {
        item = new TaskCompleteRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols());
    }

    /// <summary>
    /// Membership alone decides the result. A task id of 0 counts as complete only if a row keyed 0
    /// is stored.
    /// </summary>
    public bool CheckTaskComplete(int id)
    {
        if (this.datas.ContainsKey(id))
        {
            return true;
        }
        return false;
    }
}
