/*
 * Weekly camp task badge. It is on when any weekly camp task in the role's task list has progress
 * equal to its total, or when the last weekly task update received does. Task record updates and
 * new rows of the weekly camp type replace the stored update and force a refresh.
 */
using UnityEngine;
using Assets.Script.Common;
using System.Collections.Generic;

namespace RedPoint
{
    public class WeekTaskRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Starts as an empty record, and the IsValid check in OnEvaluate decides whether it takes
        /// part.
        /// </summary>
        private TaskRecordItem taskItem = new TaskRecordItem();
        protected override void OnInit()
        {
            base.OnInit();
        }
        protected override void OnEvaluate()
        {
            base.OnEvaluate();
            bool anyFull = false;
            List<TaskRecordItem> taskitems = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_WEEK_CAMP);
            for (int i = 0; i < taskitems.Count; i++)
            {
                // Any weekly task with full progress turns the badge on.
                if (taskitems[i].curProgress == taskitems[i].totalProgress)
                {
                    anyFull = true;
                }
            }
            // A task update that has arrived counts alongside every weekly task in the list.
            if (taskItem.Values.IsValid())
            {
                Update(anyFull || taskItem.curProgress == taskItem.totalProgress);
            }
            else
            {
                Update(anyFull);
            }
        }

        protected override void SetListeners()
        {
            base.SetListeners();
            ObjectManager.mRole.taskRecordData.RegistCallback(OnUpdateTask);
            // Evaluates right after registering so the badge reflects the current list without
            // waiting for an update.
            OnEvaluate();
        }
        void OnUpdateTask(RecordMode mode, int key, TaskRecordItem data)
        {
            if (mode == RecordMode.UPDATE || mode == RecordMode.NEW)
            {
                Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
                // Updates of any other task type are dropped and leave the stored record as it
                // was.
                if (task.Type != (int)TaskType.Type.QUEST_TYPE_WEEK_CAMP)
                {
                    return;
                }
                // Only the most recent weekly update is kept.
                taskItem = data;
                ForceRefresh();
            }
        }

        protected override void UnsetListeners()
        {
            base.UnsetListeners();
            ObjectManager.mRole.taskRecordData.UnRegistCallback(OnUpdateTask);
        }
    }
}
