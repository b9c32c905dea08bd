/*
 * Drives the master tab of the master-apprentice panel: one pooled master card and a task section
 * holding a master-side and an apprentice-side task entry. OnInit takes the card from the pool,
 * and OnOpen hides the panel when that pool is missing. On the first open OnOpen reads the
 * relationship flag and registers callbacks. RefreshUI decides whether the role has a master,
 * fills the card from the member record and rebuilds the task entries through RefreshTaskPart.
 * Member-record inserts, deletes and MasterName changes update the card directly, and a member
 * inserted before MasterName is set waits in tempMasterInfo until the name arrives. Task-record
 * changes for master or apprentice quests rebuild only the task section.
 */
using Common.Base;
using Common.FunctionSwitch;
using Common.Structs;
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.WhaleCache;

public class SubMasterPanel : SubPanelLogic
{
    #region 成员变量
    Transform masterItemParent;
    GameObject noMasterGo;
    GameObject maTaskPart;
    GameObject amTaskPart;
    GameObject titlePart;
    GameObject noTaskPart;
    Text textState1;
    Text textState2;
    Button btnFunc1;
    Button btnFunc2;

    /// <summary>
    /// Pooled master card; stays null when the pool does not exist, which OnOpen and RefreshUI both
    /// check for.
    /// </summary>
    MasterApprenticeItem masterItem;
    MAMemberInfoItem masterData;
    public SubMAPanel subMaPanel;

    /// <summary>
    /// Relationship state read once on the first open; RefreshUI uses it to pick the no-master or
    /// has-master layout.
    /// </summary>
    MasterApprenticeCondition mFlag;
    /// <summary>
    /// Member inserted while MasterName was still empty, applied to the card once
    /// OnMasterNameChange sees a name.
    /// </summary>
    MAMemberInfoItem tempMasterInfo;
    #endregion

    #region 系统函数
    protected override void OnInit()
    {
        base.OnInit();
        masterItemParent = gameObject.FindChild<Transform>("MasterPart");
        noMasterGo = gameObject.FindChild("NoMaster");
        maTaskPart = gameObject.FindChild("TaskPart/MATask");
        amTaskPart = gameObject.FindChild("TaskPart/AMTask");
        titlePart = gameObject.FindChild("TaskPart/Title");
        noTaskPart = gameObject.FindChild("TaskPart/NoTask");
        textState1 = maTaskPart.FindChild<Text>("State1");
        textState2 = amTaskPart.FindChild<Text>("State2");
        btnFunc1 = maTaskPart.FindChild<Button>("FuncBtn1");
        btnFunc2 = amTaskPart.FindChild<Button>("FuncBtn2");

        // The card is popped only if the pool exists and is opened with no data as an empty master
        // card until RefreshUI fills it.
        if (PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SocialMAItem))
        {
            masterItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAItem).GetComponent<MasterApprenticeItem>();
            masterItem.Open(MasterApprenticeItem.MAItemType.Master, null);
            masterItem.gameObject.SetActive(true);
            masterItem.transform.AttachTo(this.masterItemParent);
        }
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SocialMAItem))
        {
            Hide();
            return;
        }

        if (!isOpened)
        {
            mFlag = ObjectManager.mRole.GetMasterPupilRela();
            RegistServerCallBack();
        }
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        masterItem.Close();
        UnRegistSeverCallBack();
    }
    #endregion

    #region 通用函数

    void RefreshUI()
    {
        if (masterItem == null || ObjectManager.mRole == null)
        {
            Hide();
            return;
        }

        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropWideStr("MasterName", ref masterName);
        MAMemberInfoItem myItem = ObjectManager.mRole.masterApprenticeReccord.GetMAItem(masterName);

        // NO_TEACHER and CANNOTDESCRIBE both show the no-master placeholder and skip the task
        // section refresh.
        if (mFlag == MasterApprenticeCondition.NO_TEACHER || mFlag == MasterApprenticeCondition.CANNOTDESCRIBE)
        {
            //没有师父
            masterItemParent.gameObject.SetActive(false);
            noMasterGo.SetActive(true);
        }
        else
        {
            //有师父
            masterItemParent.gameObject.SetActive(true);
            // The whole task section, the title's parent, shows only when a master name exists and
            // that member's record has relationShip RELATION_ROAD_APPRENTCE.
            titlePart.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(masterName) && myItem != null
                && myItem.relationShip == (int)MasterApprenticeProtoRelationType.RELATION_ROAD_APPRENTCE);
            noMasterGo.SetActive(false);
            List<MAMemberInfoItem> list = ObjectManager.mRole.masterApprenticeReccord.GetValueList();
            // Linear search by name; the first match becomes masterData.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].name == masterName)
                {
                    masterData = list[i];
                    break;
                }
            }
            if (masterData != null)
            {
                masterItem.Open(MasterApprenticeItem.MAItemType.Master, masterData);
            }
            else
            {
                masterItem.Open(MasterApprenticeItem.MAItemType.Master, null);
            }
            RefreshTaskPart();
        }
    }

    /// <summary>
    /// Both entries are evaluated first, since each call also sets its texts and button handlers;
    /// the title shows if either has content, otherwise the no-task placeholder.
    /// </summary>
    void RefreshTaskPart()
    {
        bool refleshMA = RefreshMAPart();
        bool refleshAM = RefreshAMPart();
        maTaskPart.SetActive(refleshMA);
        amTaskPart.SetActive(refleshAM);
        titlePart.SetActive(refleshMA | refleshAM);
        noTaskPart.SetActive(!(refleshMA | refleshAM));
    }

    /// <summary>
    /// Returns whether the master-side entry has content. If the master's record has release equal
    /// to the protocol false value, the button opens a private chat with the master. Otherwise the
    /// first apprentice quest, unless already submitted, gets a navigate button.
    /// </summary>
    bool RefreshMAPart()
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
        MAMemberInfoItem masterData = ObjectManager.mRole.masterApprenticeReccord.GetMAItem(masterName);
        if (masterData != null && masterData.release == (int)MasterApprenticeProtoBProtoType.B_PROTO_TYPE_FALSE)
        {
            textState1.text = TextManager.GetUIString("MATaskState1");
            btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("MACallMaster");
            BindButton(btnFunc1, () =>
            {
                ChatModule.OpenChatForPrivate(masterName);
            });
            return true;
        }
        else
        {
            if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_APPRENTICE).Count > 0)
            {
                TaskRecordItem taskItem = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_APPRENTICE)[0];
                if (taskItem.status == (int)ETaskState.TASKSTATE_SUBMIT)
                {
                    return false;
                }
                textState1.text = TextManager.GetUIString("MATaskState3");
                btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("MAFindRoad");
                BindButton(btnFunc1, () =>
                {
                    Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskItem.taskNo);
                    // Text key is SimpleDesc alone for stage 0 and SimpleDesc_stage otherwise, so
                    // stage 2 reads "<SimpleDesc>_2"; the URL value of that text becomes the
                    // navigation path.
                    string navigationPath = UtilTools.GetUrlValue(TaskManager.GetString(taskItem.taskStage == 0 ? UtilTools.StringBuilder(task.SimpleDesc) : UtilTools.StringBuilder(task.SimpleDesc, "_", taskItem.taskStage)));
                    ObjectManager.mRole.StartTask(navigationPath, taskItem.taskNo, (TaskStages)taskItem.taskStage);
                    FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
                    // Navigating from this entry also hides the friend panel so the role can move.
                    if (friendPanel != null)
                        friendPanel.HideSelf();
                });
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns whether the apprentice-side entry has content; it stays empty with no master name,
    /// when the role's record says RELATION_ROAD_MASTER, or once MasterAprtcFinishTaskTimes is
    /// above zero.
    /// </summary>
    bool RefreshAMPart()
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
        if (string.IsNullOrEmpty(masterName))
            return false;
        MAMemberInfoItem myItem = ObjectManager.mRole.masterApprenticeReccord.GetMAItem(masterName);
        if (myItem != null && myItem.relationShip == (int)MasterApprenticeProtoRelationType.RELATION_ROAD_MASTER)
            return false;

        int times = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("MasterAprtcFinishTaskTimes", ref times);
        if (times > 0)
            return false;

        // With a master quest in progress the button navigates to its first entry; with none it
        // offers to open the apprentice task sub-panel.
        if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER).Count > 0)
        {
            TaskRecordItem taskItem = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER)[0];
            if (taskItem.status == (int)ETaskState.TASKSTATE_SUBMIT)
            {
                return false;
            }
            textState2.text = TextManager.GetUIString("MATaskState3");
            btnFunc2.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("MAFindRoad");
            BindButton(btnFunc2, () =>
            {
                Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskItem.taskNo);
                string navigationPath = UtilTools.GetUrlValue(TaskManager.GetString(taskItem.taskStage == 0 ? UtilTools.StringBuilder(task.SimpleDesc) : UtilTools.StringBuilder(task.SimpleDesc, "_", taskItem.taskStage)));
                ObjectManager.mRole.StartTask(navigationPath, taskItem.taskNo, (TaskStages)taskItem.taskStage);
            });
            return true;
        }
        else
        {
            textState2.text = TextManager.GetUIString("MATaskState1");
            btnFunc2.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("MAGo");
            BindButton(btnFunc2, () =>
            {
                // myItem is captured when the button is bound, so the sub-panel opens only if that
                // record showed an apprentice relation and subMaPanel is set.
                if (myItem != null && myItem.relationShip == (int)MasterApprenticeProtoRelationType.RELATION_ROAD_APPRENTCE && subMaPanel != null)
                {
                    subMaPanel.OpenSubPanel(SubMAPanel.SubPanelType.SubAMTask);

                }
            });
            return true;
        }
    }

    #endregion

    #region 响应服务器回调

    void RegistServerCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordModify);
        BindPropManager.BindProp(ObjectManager.mRole, "MasterName", OnMasterNameChange, true);
        // Task callbacks keep the task section current while the panel is open.
        ObjectManager._mRole.taskRecordData.RegistCallback(OnUpdateTask);
    }

    void UnRegistSeverCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordModify);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MasterName", OnMasterNameChange);
        ObjectManager._mRole.taskRecordData.UnRegistCallback(OnUpdateTask);
    }

    void OnMARecordAdd(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.INSERT)
        {
            string masterName = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
            // Insert events can precede the MasterName property, so the member is stored in
            // tempMasterInfo and matched later by OnMasterNameChange.
            if (!string.IsNullOrEmpty(masterName))
            {
                if (item.name == masterName)
                {
                    masterData = item;
                    masterItem.Open(MasterApprenticeItem.MAItemType.Master, masterData);
                }
            }
            else
            {
                tempMasterInfo = item;
            }
        }
    }

    void OnMARecordDel(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.REMOVE)
        {
            // Only removing the member currently shown resets the card to its empty state.
            if (masterData != null && item.name == masterData.name)
            {
                masterData = null;
                masterItem.Open(MasterApprenticeItem.MAItemType.Master, masterData);
            }
        }
    }

    void OnMARecordModify(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.UPDATE)
        {
        }
    }

    /// <summary>
    /// Empty name clears the card and hides the task section; a new name applies any stashed
    /// tempMasterInfo once and then clears it.
    /// </summary>
    void OnMasterNameChange(IGameSceneObject obj)
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
        titlePart.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(masterName));
        if (string.IsNullOrEmpty(masterName))
        {
            masterData = null;
            masterItem.Open(MasterApprenticeItem.MAItemType.Master, masterData);
        }
        else if (tempMasterInfo != null)
        {
            masterData = tempMasterInfo;
            masterItem.Open(MasterApprenticeItem.MAItemType.Master, masterData);
            tempMasterInfo = null;
        }
    }

    /// <summary>
    /// Removals are ignored; inserts and updates redraw the task section only for master or
    /// apprentice quest types.
    /// </summary>
    void OnUpdateTask(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode == RecordMode.REMOVE)
            return;
        int taskType = TaskManager.GetTaskTypeById(data.taskNo);
        if (taskType == (int)TaskType.Type.QUEST_TYPE_MASTER || taskType == (int)TaskType.Type.QUEST_TYPE_APPRENTICE)
        {
            RefreshTaskPart();
        }
    }

    #endregion
}
