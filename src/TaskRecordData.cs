/*
 * Holds the player's current tasks as a server record keyed by task number in column 0, and keeps
 * CheckPosManager in step with it. Each row is read through a TaskRecordItem over eight columns,
 * including number, status, progress strings, stage, partner name and param. The add, change and
 * remove hooks register, refresh or drop the task in CheckPosManager by number and stage. Query
 * helpers filter stored rows by criteria type from task templates or by task type from
 * TaskManager, skipping rows whose Values fail IsValid.
 */
using UnityEngine;
using System;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using System.Collections.Generic;
using Galletro.Client.DataStructs;

public struct TaskRecordItem
{
    public RecordItem Values;
    public int taskNo { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } }
    public int status { get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0); } }
    public int taskStage { get { return VarListHelper.GetInt32(Values.m_pValues, 4, 0); } }
    public string curProgress { get { return VarListHelper.GetString(Values.m_pValues, 2, string.Empty); } }
    public string totalProgress { get { return VarListHelper.GetString(Values.m_pValues, 3, string.Empty); } }
    /// <summary>
    /// Status 1, 3 and 5 count as running, and 2 and 4 as finished. Any other value, such as 0, is
    /// neither running nor finished.
    /// </summary>
    public bool isRuning { get { return status == 1 || status == 3 || status == 5; } }
    public bool isFinished { get { return status == 2 || status == 4; } }
    public string param { get { return VarListHelper.GetString(Values.m_pValues, 7, string.Empty); } }
    //追随小队人物
    public string partnerName { get { return VarListHelper.GetString(Values.m_pValues, 6, string.Empty); } }
    /// <summary>
    /// Index 5 has no accessor here, but LoadRowData still needs all eight columns present.
    /// </summary>
    public static int GetFieldCount()
    {
        return 8;
    }
}



/// <summary>
/// 未完成的任务数据管理器
/// </summary>
public sealed class TaskRecordData : RecordData<int, TaskRecordItem>
{
    public TaskRecordData()
    {

    }
    public override int GetCols()
    {
        return TaskRecordItem.GetFieldCount();
    }
    public override int GetKey(GameTable table, int nRow)
    {
        int key = 0;
        table.GetInt(nRow, 0, ref key);
        return key;
    }
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
        // Fetched after base, so the stage passed on is the new row's. The false here, against
        // true on a value change, is the only difference between the two CheckIsAdd calls.
        TaskRecordItem item = GetValue(GetKey(table, nRow));
        CheckPosManager.CheckIsAdd(item.taskNo, item.taskStage, false);
    }
    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // The lookup runs before base handles the removal, so the task number still comes from the
        // row being removed.
        CheckPosManager.Remove(GetValue(GetKey(table, nRow)).taskNo);
        base.OnRecordRemovRow(obj, table, nRow);
    }
    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        TaskRecordItem item = GetValue(GetKey(table, nRow));
        // For stage 2 or 3 the task is removed first, then passed to CheckIsAdd like every other
        // stage.
        if (item.taskStage == 3 || item.taskStage == 2)
        {
            CheckPosManager.Remove(item.taskNo);
        }
        CheckPosManager.CheckIsAdd(item.taskNo, item.taskStage, true);
    }
    public override bool LoadRowData(ref TaskRecordItem item, GameTable table, int nRow)
    {
        item = new TaskRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols());
    }

    /// <summary>
    /// 根据id 在当前任务列表中查找任务record，没有返回default(TaskRecordItem)
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public TaskRecordItem GetTaskById(int id)
    {
        return GetValue(id);
    }

    /// <summary>
    /// 返回 相同类型任务
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<TaskRecordItem> GetCriteriaTypeTasks(TaskType.SubType type)
    {
        List<TaskRecordItem> taskList = new List<TaskRecordItem>();
        // The list follows the enumeration order of datas, not task number order.
        foreach (KeyValuePair<int, TaskRecordItem> item in datas)
        {
            if (item.Value.Values.IsValid())
            {
                Task taskData = TemplateManager.GetTemplateData<TaskData>().GetTemplate(item.Value.taskNo);
                if (taskData == null)
                {
                    // A task with no template is logged and left out, so the rest of the query
                    // still completes.
                    LogSystem.Log("no taskDataRecord:", item.Value.taskNo.ToString());
                    continue;
                }

                // For example, a template with CriteriaType 3 matches only when type casts to 3.
                if ((int)type == taskData.CriteriaType)
                {
                    taskList.Add(item.Value);
                }
            }
        }
        return taskList;
    }

    /// <summary>
    /// 返回 主线任务 不区分状态
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<TaskRecordItem> GetTaskList(TaskType.Type type)
    {
        List<TaskRecordItem> taskList = new List<TaskRecordItem>();
        foreach (KeyValuePair<int, TaskRecordItem> item in datas)
        {
            TaskRecordItem task = item.Value;
            if (task.Values.IsValid())
            {
                // The type comes from TaskManager by task number, not from any column of the row.
                if ((int)type == TaskManager.GetTaskTypeById(item.Value.taskNo))
                {
                    taskList.Add(item.Value);
                }
            }
        }
        return taskList;
    }

    public TaskRecordItem GetMainTask()
    {
        // Returns the first main task in enumeration order. When none is stored it returns
        // default(TaskRecordItem), whose Values the caller must check.
        var taskList = GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        if (taskList.Count > 0)
        {
            return taskList[0];
        }
        return default(TaskRecordItem);
    }

    public bool CheckFinished(string taskId)
    {
        // The text id is converted with UtilTools.IntParse, with 0 as the second argument. An
        // invalid row gives false; otherwise isFinished decides, so status 4 gives true.
        TaskRecordItem item = GetTaskById(UtilTools.IntParse(taskId, 0));
        if (item.Values.IsValid())
        {
            return item.isFinished;
        }
        return false;
    }
}
