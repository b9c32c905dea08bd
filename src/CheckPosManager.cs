/*
 * Tracks a set of world positions and runs a callback when the player's role moves into or out of
 * a radius around each one. Task entries come from task templates: the task's description string
 * is passed through UtilTools.GetUrlValue and split on commas, and the first field usually names a
 * TargetPosition template. An entry is created only when that target lies in the current scene.
 * NPC-button and guide entries are added directly with a task id of -1. All entries share one
 * static list. Add starts a repeating 0.5-second timer, OnTimerHandler flips each entry's isEnter
 * on every crossing of the radius, and Clear stops the timer once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;




public class CheckPosManager
{
    /// <summary>
    /// Timer key shared by Add, Clear and OnTimerHandler. Add registers a timer only when none
    /// exists under this key, so a single repeating timer serves every entry.
    /// </summary>
    private const string CHECKPOSTIMEKEY = "CheckPosTimeKey";

    //押镖需要的，上下坡跳的接口在这里定义
    private const string ESCORTCLIMBON = "ESCORTCLIMBON";
    /// <summary>
    /// 目标点
    /// </summary>
    private static Dictionary<string, int> alp;


    /// <summary>
    /// Single shared store of watched positions. Add keeps it free of duplicates: one entry per
    /// task id other than -1, one per npcID or NPCstrID for NPC entries, and one per GuideId for
    /// guide entries.
    /// </summary>
    private static List<CheckPos> list = new List<CheckPos>();


    /// <summary>
    /// 检测开启检测位置
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="bChange"></param>
    public static void CheckIsAdd(int taskId, int taskstage, bool bChange = false)
    {
        // The template may be null. Stage 0 checks for that before reading CriteriaType. Stages
        // other than 0 and 3 add nothing.
        Task data = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
        if (taskstage == 0)
        {
            if (data != null)
            {
                // Each CriteriaType value selects one builder. Values 24 and 25 both go to
                // OnDestoryAddChecks.
                if (data.CriteriaType == 7)
                {
                    OnGatherAddChecks(data);
                }
                else if (data.CriteriaType == 3)
                {
                    OnDialogAddChecks(data);
                }
                else if (data.CriteriaType == 24 || data.CriteriaType == 25)
                {
                    OnDestoryAddChecks(data);
                }
                else if (data.CriteriaType == 25)
                {
                    OnRiseFlagTask(data);
                }
                else if (data.CriteriaType == 51)
                {
                    OnEscortEventAddChecks(data);
                }
                else if (data.CriteriaType == 21)
                {
                    OnSpyAddChecks(data);
                }
                else if (data.CriteriaType == 52)
                {
                    OnDRBuildingAddChecks(data);
                }
            }
        }
        else if (taskstage == 3)
        {
            // Stage 3 watches the submit target, so coming near it starts the submit flow in
            // OnTimerTaskSubmit.
            OnTaskSubmit(data);
        }
    }

    public static void CheckNpcIsAdd(string npcId, Vector3 npcPos, string btnName, string _sceneId, bool _isAltarNPC = false, string _NPCstrID = "", float distance = 5)
    {

        // A radius of 0 is replaced by 5. A caller passing 0 gets the default radius, while 3
        // stays 3.
        OnNpcAddChecks(npcId, npcPos, btnName, _isAltarNPC, _NPCstrID, _sceneId, distance == 0 ? 5 : distance);
    }

    /// <summary>
    /// Clear all checkpos.
    /// </summary>
    public static void Clear()
    {
        // Emptying the list and destroying the timer stops all ticks until the next Add. The
        // use-item button is hidden so it does not outlive the entry that showed it.
        list.Clear();
        TimerManager.Destroy(CHECKPOSTIMEKEY);
        PlayerMainPanel panel = ObjectManager.mRole.mPlayerMainPanel;
        if (panel != null)
        {
            panel.SetTaskUseItemVisible(false);
        }
    }

    /// <summary>
    /// taskID
    /// </summary>
    /// <param name="taskId"></param>
    /// <returns></returns>
    public static bool Contains(int taskId)
    {
        // Linear scan. NPC and guide entries store -1, so Contains(-1) is true whenever any such
        // entry exists.
        for (int i = 0; i < list.Count; i++)
        {
            if (taskId == list[i].taskId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// taskType
    /// </summary>
    /// <param name="taskType"></param>
    /// <returns></returns>
    public static bool Contains(TaskType.Type taskType)
    {
        // Matches on the TaskType.Type field, not on the SubType field that the task constructor
        // sets.
        for (int i = 0; i < list.Count; i++)
        {
            if (taskType == list[i].type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// NPC id
    /// </summary>
    /// <param name="npcID"></param>
    /// <returns></returns>
    public static bool ContainsNpc(string npcID)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Calls Equals on the argument, so the argument must not be null. Entries with a null
            // npcID, such as guide entries, compare false.
            if (npcID.Equals(list[i].npcID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// stringId 目前用来标识副本boss使用。
    /// </summary>
    /// <param name="npcID"></param>
    /// <param name="stringId"></param>
    public static void RemoveNpc(string npcID, string stringId)
    {
        // Removes at most one entry, the first match in list order. An entry with an NPCstrID
        // matches only on stringId. An entry without one matches on npcID. The break right after
        // RemoveAt keeps the loop from reading shifted indices.
        for (int i = 0; i < list.Count; i++)
        {
            if (!string.IsNullOrEmpty(list[i].NPCstrID) && list[i].NPCstrID.Equals(stringId))
            {
                // If the role is still inside the entry's radius, its button is hidden first.
                // Otherwise nothing would turn it off once the entry is gone.
                if (list[i].isEnter)
                {
                    PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();

                    if (mainPanel != null && mainPanel.npcBtns.ContainsKey(list[i].btnName))
                        mainPanel.npcBtns[list[i].btnName].SetActive(false);
                }
                list.RemoveAt(i);
                break;
            }

            if (string.IsNullOrEmpty(list[i].NPCstrID) && npcID.Equals(list[i].npcID))
            {
                if (list[i].isEnter)
                {
                    PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                    if (mainPanel != null && !string.IsNullOrEmpty(list[i].btnName) && mainPanel.npcBtns.ContainsKey(list[i].btnName))
                        mainPanel.npcBtns[list[i].btnName].SetActive(false);
                }
                list.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// getCheckPos
    /// </summary>
    /// <param name="taskId"></param>
    /// <returns></returns>
    public static CheckPos GetCheckPos(int taskId)
    {
        // Returns the first entry with that id, or null. Add rejects a second entry with the same
        // id other than -1, so at most one task entry can match. Passing -1 returns the first NPC
        // or guide entry.
        for (int i = 0; i < list.Count; i++)
        {
            if (taskId == list[i].taskId)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match scan, keyed on the TaskType.Type field.
    /// </summary>
    public static CheckPos GetCheckPos(TaskType.Type taskType)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (taskType == list[i].type)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The entry's constructor has already run its callback once if the role was in range. That
    /// happens even when Add then drops the entry as a duplicate.
    /// </summary>
    public static void Add(CheckPos pos)
    {
        // Task entries are rejected when any entry already holds that task id.
        if (pos.taskId != -1 && GetCheckPos(pos.taskId) != null)
        {
            return;
        }
        // Non-task entries without a GuideId are deduplicated by npcID when their NPCstrID is
        // empty, and by NPCstrID otherwise. Entries with a GuideId are deduplicated by GuideId.
        // For example, a second NPC entry with npcID "A" and an empty NPCstrID is dropped when an
        // entry with npcID "A" is already listed.
        if (pos.taskId == -1)
        {
            if (string.IsNullOrEmpty(pos.GuideId))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (string.IsNullOrEmpty(pos.NPCstrID) && pos.npcID == list[i].npcID)
                    {
                        return;
                    }
                    else if (!string.IsNullOrEmpty(pos.NPCstrID) && pos.NPCstrID.Equals(list[i].NPCstrID))
                    {
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (pos.GuideId == list[i].GuideId)
                        return;
                }
            }
        }

        list.Add(pos);
        // The timer starts lazily on the first Add after Clear and then repeats every 0.5 seconds.
        if (!TimerManager.IsHaveTimer(CHECKPOSTIMEKEY))
        {
            TimerManager.AddTimerRepeat(CHECKPOSTIMEKEY, 0.5f, OnTimerHandler);
        }
    }

    /// <summary>
    /// Removes the check pos dictory.
    /// </summary>
    /// <param name="taskId"></param>
    public static void Remove(int taskId)
    {
        // Removes only the first entry with that id. It neither hides buttons nor stops the timer.
        // The next tick calls Clear if the list has become empty.
        CheckPos pos = GetCheckPos(taskId);
        if (pos != null)
        {
            list.Remove(pos);
        }
    }

    public static void Remove(CheckPos pos)
    {
        // Removal is by reference. OnNearGuidePos calls this from inside the timer's loop.
        if (list.Contains(pos))
            list.Remove(pos);
    }

    /// <summary>
    /// onTimerHandler
    /// </summary>
    /// <param name="args"></param>
    static void OnTimerHandler(params object[] args)
    {
        // Without a role the tick is skipped, but the timer keeps repeating.
        if (ObjectManager.mRole == null)
        {
            return;
        }

        Vector3 rolePos = ObjectManager.mRole.Position;
        string scene = GameSceneManager.sceneID.ToString();
        List<CheckPos> removeList = new List<CheckPos>();
        for (int i = 0; i < list.Count; i++)
        {
            CheckPos item = list[i];
            // Entries for other scenes are left untouched and keep their last isEnter value.
            if (scene == item.sceneId)
            {
                // Callbacks are edge-triggered. They run only when the inside or outside state
                // changes, not on every tick the role stays put.
                if (MathUtils.Distance2DLessEqual(rolePos, item.targetPos, item.distance))
                {
                    if (!item.isEnter && item.callFunction != null)
                    {
                        // While the loading panel is visible, an arrival is reported with isEnter
                        // false and the flag stays false. Each 0.5-second tick retries the arrival
                        // until loading ends, and only then does the callback see isEnter true.
                        GameObject go = UIManager.GetPanelGameObject<LoadingPanel>();
                        if (go != null && go.gameObject.activeInHierarchy)
                        {
                            item.isEnter = false;
                        }
                        else
                        {
                            item.isEnter = true;
                        }
                        item.callFunction(item);
                    }
                }
                else
                {
                    // Leaving the radius is reported once. isEnter is reset before the callback so
                    // it can run its hide path.
                    if (item.isEnter && item.callFunction != null)
                    {
                        item.isEnter = false;
                        item.callFunction(item);
                    }
                }
            }
        }
        for (int i = 0; i < removeList.Count; i++)
        {
            Remove(removeList[i]);
        }
        // When the list is empty, Clear destroys the timer and hides the use-item button.
        if (list.Count == 0)
        {
            Clear();
        }
    }

    /// <summary>
    /// 根据位置出现使用道具的按钮
    /// </summary>
    /// <param name="check"></param>
    static void OnTimerUseCheck(CheckPos check)
    {
        // Expects objects[1] to hold the task id, the layout that gather and DR-building entries
        // store. When the entry is not entered, it only hides the use-item button.
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                int taskId = (int)check.objects[1];
                Task taskData = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
                if (taskData.CriteriaType == 6)
                {
                }
            }
        }
        else
        {
            mainPanel.SetTaskUseItemVisible(false);
        }
    }


    #region 采集
    private static void OnGatherAddChecks(Task task)
    {
        // A task that is already tracked is skipped, so repeated CheckIsAdd calls for the same
        // task add nothing.
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            // Gather needs at least two fields: field 0 is the TargetPosition id and field 1 is
            // the item id. With "T1,500", the target is T1 and the item is "500". Extra fields are
            // ignored.
            if (vs.Length >= 2)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                // The expression result is formatted with F0, which has no decimals, so a value of
                // 1001 becomes "1001". It is then compared as text with the current scene id.
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                string itemId = vs[1];
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    // Radius 5 and payload {itemId, taskId}. If the role is already within 5
                    // units, the constructor calls OnTimerGather before Add runs.
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerGather, 5f, null, new object[] { itemId, task.ID });
                    Add(pos);
                }
            }
        }

    }
    static void OnTimerGather(CheckPos check)
    {
        // Once the task counts as done, the callback does nothing at all, neither showing nor
        // hiding the button.
        if (MessageHandler.CheckTaskHadDone(check.taskId, false))
        {
            return;
        }
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                string itemId = check.objects[0] as string;
                int taskId = (int)check.objects[1];
                // Hands the item id, the completion handler, the radius and the target position to
                // the panel, which shows the use-item button.
                mainPanel.TaskUseItem(itemId, OnGatherFinished, taskId, string.Empty, check.distance, check.targetPos);
            }
        }
        else
        {
            if (mainPanel != null)
            {
                mainPanel.SetTaskUseItemVisible(false);
            }
        }
    }

    /// <summary>
    /// Matches the signature of the *Finished handlers in this class.
    /// </summary>
    public delegate void TaskUseItemFunc(TaskRecordItem taskdata, string itemId);

    /// <summary>
    /// 驱鳄行动
    /// </summary>
    /// <param name="check"></param>
    static void OnTimerDRBuilding(CheckPos check)
    {
        // Same flow as OnTimerGather, but completion goes to OnDRBuildingFinished.
        if (MessageHandler.CheckTaskHadDone(check.taskId, false))
        {
            return;
        }
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                string itemId = check.objects[0] as string;
                int taskId = (int)check.objects[1];
                mainPanel.TaskUseItem(itemId, OnDRBuildingFinished, taskId,string.Empty, check.distance, check.targetPos);
            }
        }
        else
        {
            if (mainPanel != null)
            {
                mainPanel.SetTaskUseItemVisible(false);
            }
        }
    }

    static void OnDRBuildingAddChecks(Task task)
    {
        // Parses the description exactly as OnGatherAddChecks does and builds the same payload,
        // {itemId, taskId}.
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 2)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                string itemId = vs[1];
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerDRBuilding, 5f, null, new object[] { itemId, task.ID });

                    Add(pos);
                }
            }
        }
    }

    static void OnGatherFinished(TaskRecordItem taskdata, string itemId)
    {
        // Reports the gather, then uses the progress values to decide whether more gathering is
        // left. Unparsable values read as 0.
        MessageHandler.OnLogicTaskGatherItem(taskdata.taskNo, itemId);
        int curProgress = UtilTools.IntParse(taskdata.curProgress, 0);
        int totalProgress = UtilTools.IntParse(taskdata.totalProgress, 0);

        // The step is final when cur ≥ total − 1. With cur 1 and total 3, 1 < 2, so the button
        // check is re-run. With cur 2 and total 3, it is final. With both parsed as 0, 0 < −1 is
        // false, which also counts as final.
        if (curProgress < totalProgress - 1)
        {
            CheckPos pos = GetCheckPos(taskdata.taskNo);

            OnTimerUseCheck(pos);

        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                // On the final step, a role that was temporarily dismounted is put back on its
                // mount.
                if (ObjectManager.mRole.isTempDownMountState)
                    ObjectManager.mRole.SetTempMountState(true);
            }
        }
    }

 

    static void OnDRBuildingFinished(TaskRecordItem taskdata, string itemId)
    {
        // No progress check here: every completion restores the temporary mount state.
        MessageHandler.OnLogicTaskGatherItem(itemId, taskdata.taskNo);

        if (ObjectManager.mRole != null)
        {
            if (ObjectManager.mRole.isTempDownMountState)
            {
                ObjectManager.mRole.SetTempMountState(true);
            }
        }
    }
    #endregion

    #region 破坏
    static void OnDestoryAddChecks(Task task)
    {
        // Destroy entries need only field 0. They use radius 8 and the payload {taskId}.
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 1)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerDestory, 8f, null, new object[] { task.ID });
                    Add(pos);
                }
            }
        }
    }

    static void OnRiseFlagTask(Task task)
    {
        // Built the same way as destroy entries: field 0 as target, radius 8, payload {taskId},
        // with OnTimerRiseFlag as the callback.
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 1)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerRiseFlag, 8f, null, new object[] { task.ID });
                    Add(pos);
                }
            }
        }
    }

    static void OnTimerRiseFlag(CheckPos check)
    {
        // There is no done-check, unlike gather and spy. An empty item id is passed, along with
        // visibleTaskuseBtn and isDestroy set to false.
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                int taskId = (int)check.objects[0];
                mainPanel.TaskUseItem(string.Empty, OnRiseFlagFinished, taskId, string.Empty, check.distance, check.targetPos, visibleTaskuseBtn: false, isDestroy: false);
            }
        }
        else
        {
            if (mainPanel != null)
            {
                mainPanel.SetTaskUseItemVisible(false);
            }
        }
    }

    static void OnRiseFlagFinished(TaskRecordItem taskdata, string itemId)
    {
        // Completion is reported through the same destroy-complete message, followed by the
        // gather-style progress test.
        MessageHandler.OnLogicDestoryTaskComplete(taskdata.taskNo);
        int curProgress = UtilTools.IntParse(taskdata.curProgress, 0);
        int totalProgress = UtilTools.IntParse(taskdata.totalProgress, 0);

        if (curProgress < totalProgress - 1)
        {
            CheckPos pos = GetCheckPos(taskdata.taskNo);

            OnTimerUseCheck(pos);
        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                if (ObjectManager.mRole.isTempDownMountState)
                    ObjectManager.mRole.SetTempMountState(true);
            }
        }
    }

    static void OnTimerDestory(CheckPos check)
    {
        // Same as OnTimerRiseFlag, except completion goes to OnDestoryFinished.
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                int taskId = (int)check.objects[0];
                mainPanel.TaskUseItem(string.Empty, OnDestoryFinished, taskId, string.Empty, check.distance, check.targetPos, visibleTaskuseBtn: false, isDestroy: false);
            }
        }
        else
        {
            if (mainPanel != null)
            {
                mainPanel.SetTaskUseItemVisible(false);
            }
        }
    }

    static void OnDestoryFinished(TaskRecordItem taskdata, string itemId)
    {
        // Reports completion. Only the final step, where cur ≥ total − 1, changes anything
        // locally, by restoring the mount.
        MessageHandler.OnLogicDestoryTaskComplete(taskdata.taskNo);
        int curProgress = UtilTools.IntParse(taskdata.curProgress, 0);
        int totalProgress = UtilTools.IntParse(taskdata.totalProgress, 0);

        if (curProgress < totalProgress - 1)
        {
        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                if (ObjectManager.mRole.isTempDownMountState)
                    ObjectManager.mRole.SetTempMountState(true);
            }
        }
    }
    #endregion


    #region 侦查
    static void OnSpyAddChecks(Task task)
    {
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            // The code only tests for at least one field, but the field actually used is picked by
            // the current progress below.
            if (vs.Length >= 1)
            {
                //获取当前进行侦查的进度，这个值要根据下一个要进行侦查的目的地获取，目前为全局唯一，只有一个目的地。如果服务端修改为不一样的目的地时。此处代码也要根据实际情况修改。
                TaskRecordItem taskdata = ObjectManager.mRole.taskRecordData.GetTaskById(task.ID);
                int curPro = UtilTools.IntParse(taskdata.curProgress, 0);
                // Progress selects which field is the target. With three ids and progress 1, the
                // second id is used. Progress 3 or −1 falls outside and adds nothing.
                if (curPro < 0 || curPro >= vs.Length)
                    return;
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[curPro]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    // Payload {taskId, targetId}, radius 8.
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerSpy, 8f, null, new object[] { task.ID, target.id });
                    Add(pos);
                }
            }
        }
    }
    static void OnTimerSpy(CheckPos check)
    {
        if (MessageHandler.CheckTaskHadDone(check.taskId, false))
        {
            return;
        }
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (check.isEnter)
        {
            if (mainPanel != null)
            {
                int taskId = (int)check.objects[0];
                // The target id from objects[1] is passed where the other handlers pass an item
                // id.
                mainPanel.TaskUseItem((string)check.objects[1], OnSpyFinished, taskId, string.Empty, check.distance, check.targetPos);
            }
        }
        else
        {
            if (mainPanel != null)
            {
                mainPanel.SetTaskUseItemVisible(false);
            }
        }
    }

    static void OnSpyFinished(TaskRecordItem taskdata, string itemId)
    {
        // Reports the spy action with the task number and the id received as itemId.
        MessageHandler.OnLogicStealInfo(taskdata.taskNo, itemId);

        int curProgress = UtilTools.IntParse(taskdata.curProgress, 0);
        int totalProgress = UtilTools.IntParse(taskdata.totalProgress, 0);

        // The mount is restored only when cur > total − 1. With cur 3 and total 3 it is restored.
        // With cur 2 and total 3 it is not.
        if (curProgress > totalProgress - 1)
        {
            if (ObjectManager.mRole != null)
            {
                if (ObjectManager.mRole.isTempDownMountState)
                    ObjectManager.mRole.SetTempMountState(true);
            }
        }
    }

    #endregion


    #region NPC对话
    private static void OnDialogAddChecks(Task task)
    {
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 1)
            {
                // Field 0 gives both the position and the NPC id, which is taken from the target
                // template's id.
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                string npcID = target.id;

                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    // With exactly two fields, the second is kept as an extra dialog argument,
                    // giving the payload {task, vs[1]}. With one field or three or more, the
                    // payload is just {task}.
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerDialog, 5f, npcID, vs.Length == 2 ? new object[] { task, vs[1] } : new object[] { task });
                    Add(pos);
                }
            }
        }

    }
    /// <summary>
    /// 押镖任务，发起事件的NPC对象开启检查
    /// </summary>
    /// <param name="task"></param>
    private static void OnEscortEventAddChecks(Task task)
    {
        if (Contains(task.ID))
            return;
        string desc = TaskManager.GetString(task.SimpleDesc);
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 1)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                // The escort NPC id comes from the target template, as in dialog entries.
                string npcID = target.id;

                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    // Radius 5 and payload {task}. Arrival runs the escort dialog instead of a
                    // task dialog.
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnEscortEventDialog, 5f, npcID, new object[] { task });
                    Add(pos);
                }
            }
        }

    }

    static void OnTimerDialog(CheckPos check)
    {
        // Because callbacks are edge-triggered, any early return here uses up the arrival. isEnter
        // is already true, so the dialog is not retried until the role leaves the radius and
        // re-enters.
        if (check.isEnter && !MessageHandler.CheckTaskHadDone(check.taskId, false) && GameSceneManager.mbSceneLoaded)//未完成任务，场景已加载完，
        {
            if (UIManager.HasPanel<TaskDialoguePanel>()) //已有对话过程，先不要接对话
                return;

            // When the role cannot continue, the DLC update check runs instead of the dialog.
            if (!DLCManager.CanRoleContinueGame())
            {
                DLCManager.CheckAndUpdate(-1);
                return;
            }

            Task data = check.objects[0] as Task;
            string npcId = check.npcID;

            // A two-element payload carries the extra argument from the description. Otherwise an
            // intro CG plays when IntroduceNPCCG is positive, and a plain task dialog starts when
            // it is not.
            if (check.objects.Length == 2)
            {
                Instance.Get<DialogControl>().StartTaskDialog(data, npcId, (string)check.objects[1]);
            }
            else
            {
                if (data.IntroduceNPCCG > 0)
                {
                    Instance.Get<DialogControl>().PlayIntroduceCG(data);
                }
                else
                {
                    Instance.Get<DialogControl>().StartTaskDialog(data, npcId);
                }
            }
        }
    }

    /// <summary>
    /// 押镖任务对话处理
    /// </summary>
    /// <param name="check"></param>
    static void OnEscortEventDialog(CheckPos check)
    {
        if (check.isEnter && !MessageHandler.CheckTaskHadDone(check.taskId, false) && GameSceneManager.mbSceneLoaded)//未完成任务，场景已加载完，
        {
            //押镖过程和NPC对话是不一样的流程
            if (UIManager.HasPanel<TaskDialoguePanel>()) //已有对话过程，先不要接对话
                return;

            Task data = check.objects[0] as Task;
            string npcId = check.npcID;

            // The escort event is sent only from the dialog's completion callback, with the task
            // id and NPC id.
            Instance.Get<DialogControl>().StartCommonDialog(data.TalkID, npcId, data.Sound, ()=> {
                MessageHandler.OnLogicTigerEscortEvent(data.ID, npcId);
            });
        }
    }
    #endregion
    #region 任务完成，提交任务（寻路导航方式）
    private static void OnTaskSubmit(Task task)
    {
        // If a stage-0 entry for the same task is still listed, this returns and no submit entry
        // is added.
        if (Contains(task.ID))
            return;
        // The submit target is read from a separate description key with "_3" appended. A
        // SimpleDesc of "abc" reads the key "abc_3".
        string desc = TaskManager.GetString(task.SimpleDesc + "_3");
        string str = UtilTools.GetUrlValue(desc);
        if (!string.IsNullOrEmpty(str))
        {
            string[] vs = str.Split(',');
            if (vs.Length >= 1)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(vs[0]);
                if (target == null)
                    return;
                string sceneId = Expression.Express(target.SceneID).ToString("F0");
                string npcID = target.id;
                if (sceneId == GameSceneManager.sceneID.ToString())
                {
                    CheckPos pos = new CheckPos((TaskType.SubType)task.CriteriaType, task.ID, target.position, sceneId, OnTimerTaskSubmit, 5f, npcID, new object[] { task });
                    Add(pos);
                }
            }
        }

    }

    static void OnTimerTaskSubmit(CheckPos check)
    {
        // Nothing happens while a TaskStagePanel is already open. The same rule as other edges
        // applies: an arrival skipped here is not retried until the role re-enters.
        if (check.isEnter && GameSceneManager.mbSceneLoaded && !UIManager.HasPanel<TaskStagePanel>())//未完成任务，场景已加载完，
        {
            Task data = check.objects[0] as Task;
            if (!string.IsNullOrEmpty(data.SubmitTaskDialog))
            {
                // With a submit dialog configured, the stage panel opens only after that dialog
                // completes.
                Instance.Get<DialogControl>().StartCommonDialog(data.SubmitTaskDialog, check.npcID, data.Sound, () =>
                {
                    object[] arg = new object[]{
                        false, data.ID,
                        3, check.npcID
                    };
                    UIManager.CreatePanel<TaskStagePanel>(true, arg);
                });
            }
            else
            {
                object[] arg = new object[]{
                    false, data.ID,
                    3, check.npcID
                };
                // Task type 18 is submitted directly with no panel. Other types open the stage
                // panel with the same four-element argument array.
                if (data.Type == 18)
                {
                    MessageHandler.OnLogicSubmitTask(data.ID);
                }
                else
                    UIManager.CreatePanel<TaskStagePanel>(true, arg);
            }
        }
    }
    #endregion

    #region 开启NPC视线检测（npc按钮旁边）
    public static void OnNpcAddChecks(string npcId, Vector3 npcPos, string btnName, bool _isAltarNPC, string _NPCstrID, string _sceneId, float distance = 5)
    {
        // NPC entries have task id -1 and no payload. Add deduplicates them by npcID, or by
        // NPCstrID when one is set.
        CheckPos pos = new CheckPos(npcPos, npcId, OnTimerNpcNear, btnName, _isAltarNPC, _NPCstrID, _sceneId, distance);
        Add(pos);
    }
    public static void OnGuideAddCheck(Vector3 pos, string GuideId, float dis = 5)  //自动引导用的
    {
        // Guide entries take the current scene at construction. Add deduplicates them by GuideId.
        CheckPos pos1 = new CheckPos(pos, OnNearGuidePos, GuideId, dis);
        Add(pos1);
    }
    /// <summary>
    /// 靠近自动引导的位置
    /// </summary>
    /// <param name="check"></param>
    static void OnNearGuidePos(CheckPos check)
    {
        // One-shot: on arrival it advances the guide if it is still in the role's doingGuides,
        // then removes the entry. If the role is already in range at construction, this runs
        // before Add, so Remove finds nothing and Add still lists the entry.
        if (check.isEnter)
        {
            GuideStepContainer container;
            if (ObjectManager.mRole.doingGuides.TryGetValue(check.GuideId, out container))
            {
                container.OnStepOver();
            }
            Remove(check);
        }
    }

    static void OnTimerNpcNear(CheckPos check)
    {
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            // Altar NPCs bypass the function checks. Arrival asks the panel to decide on the altar
            // button, and leaving hides the button.
            if (check.isAltarNPC)
            {
                if (check.isEnter)
                {
                    mainPanel.CheckAltarBtn(check.btnName, check.NPCstrID);
                }
                else
                {
                    if (mainPanel.npcBtns.ContainsKey(check.btnName))
                    {
                        mainPanel.npcBtns[check.btnName].SetActive(false);
                    }
                }
                return;
            }
            // Non-altar entries act only when the panel has a button registered under btnName.
            if (mainPanel.npcBtns.ContainsKey(check.btnName))
            {
                if (GetFuncType(check.btnName) == CRoleObject.FuncType.Worship) //膜拜npc等级限制
                {
                    // Below the configured WorshipLimitLevel, nothing changes, in either
                    // direction.
                    if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("WorshipLimitLevel"))
                    {
                        mainPanel.activeNpcID[check.btnName] = check;
                        mainPanel.npcBtns[check.btnName].SetActive(check.isEnter);
                    }
                }
                else if (ObjectManager.mRole.CheckFuncActivity(GetFuncType(check.btnName)))
                {
                    if (GetFuncType(check.btnName) == CRoleObject.FuncType.Escort)//押镖NPC,押镖过程要屏蔽发起押镖这个事件,这个判断方式在于配表时，保证负责发起押镖的NPC在场景的唯一性
                    {
                        int isInEscort = 0;
                        ObjectManager.mRole.mDataObject.QueryPropInt("EscortID", ref isInEscort);
                        // While the EscortID property is non-zero, arriving at the escort NPC
                        // hides its button instead of showing it.
                        if (isInEscort != 0 && check.isEnter)
                        {
                            mainPanel.npcBtns[check.btnName].SetActive(false);
                            return;
                        }
                    }
                    if (GetFuncType(check.btnName) == CRoleObject.FuncType.Wanted)//悬，活动NPC按钮显示等级限制
                    {
                        // Wanted buttons are gated by the TeamOffer level for this NPC. If no
                        // TeamOffer matches, nothing changes.
                        TplTeamOffer team = TemplateManager.GetTemplateData<TeamOfferData>().GetDataByNpcID(check.npcID);
                        if (team != null)
                        {
                            if (ObjectManager.mRole.mLevel >= team.LimitLevel)
                            {
                                mainPanel.activeNpcID[check.btnName] = check;
                                mainPanel.npcBtns[check.btnName].SetActive(check.isEnter);
                            }
                        }
                        return;
                    }
                    // A shared button is shown by the first entry to arrive, and activeNpcID
                    // records that entry as its owner.
                    if (!mainPanel.npcBtns[check.btnName].activeSelf && check.isEnter)
                    {
                        mainPanel.npcBtns[check.btnName].SetActive(true);
                        mainPanel.activeNpcID[check.btnName] = check;
                    }
                    else if (mainPanel.npcBtns[check.btnName].activeSelf && !check.isEnter)
                    {
                        // Leaving hides the button only when this entry is the recorded owner, so
                        // leaving one NPC does not hide a button another entry turned on.
                        if (mainPanel.activeNpcID[check.btnName] == check)
                        {
                            mainPanel.npcBtns[check.btnName].SetActive(false);
                            mainPanel.activeNpcID[check.btnName] = null;
                        }
                    }
                }
            }
        }
    }

    static CRoleObject.FuncType GetFuncType(string btnName)
    {
        // Known button names map to their function types. Any other name gives None.
        switch (btnName)
        {
            case "CallEscort": return CRoleObject.FuncType.Escort;
            case "GuildDrink": return CRoleObject.FuncType.Guild;
            case "Worship": return CRoleObject.FuncType.Worship;
            case "OfferNpc": return CRoleObject.FuncType.Wanted;
            default: return CRoleObject.FuncType.None;
        }
    }

    public static CheckPos NowEnterCheckPos()
    {
        // Returns the first entry currently marked as entered, in list order, or null when none
        // is.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].isEnter)
                return list[i];
        }

        return null;
    }
    #endregion
}


/// <summary>
/// One watched position: target, radius, scene, callback, inside/outside state, and a payload whose
/// layout depends on the builder. Each constructor computes the initial isEnter and, if the role is
/// already inside in the current scene, runs the callback at once. The timer therefore never
/// repeats that first arrival.
/// </summary>
public class CheckPos
{
    /// <summary>
    /// The callback receives the entry itself, so it can read isEnter and objects.
    /// </summary>
    public delegate void OnCheckPosFunction(CheckPos pos);
    public TaskType.Type type;
    public TaskType.SubType taskType;
    public int taskId = 0;
    public string sceneId;
    /// <summary>
    /// Radius passed to MathUtils.Distance2DLessEqual, both at construction and on every tick.
    /// </summary>
    public float distance = 5;
    public Vector3 targetPos = Vector3.zero;
    public OnCheckPosFunction callFunction;

    /// <summary>
    /// Payload layouts: gather and DR {itemId, taskId}, destroy and flag {taskId}, spy {taskId,
    /// targetId}, dialog {Task} or {Task, extra}, escort and submit {Task}. NPC entries leave it
    /// null by default.
    /// </summary>
    public object[] objects;
    public string npcID;
    /// <summary>
    /// When non-empty, this replaces npcID as the key used by Add's duplicate check and by
    /// RemoveNpc.
    /// </summary>
    public string NPCstrID = string.Empty;

    /// <summary>
    /// True while the role was inside the radius at the last check. The timer flips it and notifies
    /// only on change.
    /// </summary>
    public bool isEnter = false;

    public string btnName;
    public bool isAltarNPC = false;
    public CheckPos(TaskType.SubType type, int taskId, Vector3 pos, string sceneId, OnCheckPosFunction func, float dis = 5, string _npcId = null, object[] objects = null)
    {
        this.taskId = taskId;
        this.distance = dis;

        this.sceneId = sceneId;
        this.objects = objects;
        this.targetPos = pos;
        this.taskType = type;
        this.callFunction = func;
        this.npcID = _npcId;

        // With no role yet, isEnter stays false and the first tick decides it.
        if (ObjectManager.mRole != null)
        {
            Vector3 rolePos = ObjectManager.mRole.Position;
            if (sceneId == GameSceneManager.sceneID.ToString())
            {
                isEnter = MathUtils.Distance2DLessEqual(rolePos, pos, distance);
                if (callFunction != null && isEnter)
                {
                    callFunction(this);
                }
            }
            else
            {
                isEnter = false;
            }
        }
    }

    public CheckPos(Vector3 pos, string pNpcID, OnCheckPosFunction func, string _btnName, bool _isAltarNPC, string _NPCstrID, string _sceneId, float dis = 5, object[] objects = null)
    {
        this.distance = dis;
        sceneId = _sceneId;
        // The -1 task id sends these entries through Add's NPC duplicate check.
        this.taskId = -1;
        this.objects = objects;
        npcID = pNpcID;
        isAltarNPC = _isAltarNPC;
        NPCstrID = _NPCstrID;
        targetPos = pos;
        callFunction = func;
        btnName = _btnName;

        if (ObjectManager.mRole != null)
        {
            Vector3 rolePos = ObjectManager.mRole.Position;
            if (sceneId == GameSceneManager.sceneID.ToString())
            {
                isEnter = MathUtils.Distance2DLessEqual(rolePos, pos, distance);
                if (callFunction != null && isEnter)
                {
                    callFunction(this);
                }
            }
            else
            {
                isEnter = false;
            }
        }
    }

    /// <summary>
    /// A non-empty GuideId marks a guide entry. Add deduplicates guide entries by this value.
    /// </summary>
    public string GuideId;
    public CheckPos(Vector3 pos, OnCheckPosFunction func, string GuideId, float dis = 5)
    {
        this.distance = dis;
        // The scene is set to the current one, so the scene test below always passes at
        // construction.
        sceneId = GameSceneManager.sceneID.ToString();
        this.taskId = -1;
        this.GuideId = GuideId;
        targetPos = pos;
        callFunction = func;
        if (ObjectManager.mRole != null)
        {
            Vector3 rolePos = ObjectManager.mRole.Position;
            if (sceneId == GameSceneManager.sceneID.ToString())
            {
                isEnter = MathUtils.Distance2DLessEqual(rolePos, pos, distance);
                if (callFunction != null && isEnter)
                {
                    callFunction(this);
                }
            }
            else
            {
                isEnter = false;
            }
        }
    }
}
