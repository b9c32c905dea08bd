/*
 * Drives the skill buttons and the task tracker of the main scene panel. InitKeyCode binds skill
 * buttons and skill IDs to virtual key codes and sets each skill's lock display from the role's
 * level; the press and release handlers scale buttons with DOTween, and a matched release stops
 * auto-movement and convoy following. Task records and activity tips are kept as FastTaskInfo
 * entries in fastTaskInfos, and task records are also kept in fastTaskInfosList, whose sort by
 * weight sets their sibling order. Task item use arms the collect button, which can wait for the
 * role to leave its mount and then runs a repeating timer that fills collectSlider. InitTaskUI
 * must run before the task methods, because it creates both collections and finds the UI objects
 * they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MarchingBytes;
using DG.Tweening;

using Galletro.Protocol.Common;
using Galletro.Client.Protocol;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Net;

using static GameConfig;

/// <summary>
/// 场景界面上的主ui
/// </summary>
public partial class PlayerMainPanel : PanelLogic
{
    void OnChangedSceneClearSkill()
    {
        Instance.Get<SkillDataView>().OnChangedScene();
    }

    /// <summary>
    /// Only mbtnSkillAttacks[5] and [6] react. For [5], the skill in slot 5 of the role's skill
    /// list is resolved to its key code, and a locked code shows "SkillIsLocked" and drops the
    /// press, so no tween runs. An accepted press stores the button in mCurPressBtn so that
    /// OnSkillPointerUp can match the release.
    /// </summary>
    public void OnSkillPointDown(PointerEventData evtData)
    {
        // pointerEnter is the object under the pointer when the press happens, so this compares
        // against the two button objects themselves.
        if (evtData.pointerEnter != mbtnSkillAttacks[6] && evtData.pointerEnter != mbtnSkillAttacks[5]) return;

        if (evtData.pointerEnter == mbtnSkillAttacks[5])
        {
            Skill skill = ObjectManager.mRole.currentData.skills[5];
            CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(skill.oldSkillID);
            VirtualKeyLock state = Instance.Get<VirtualKeyControl>().GetSkillLockStateByKeyCode(code);
            if (state == VirtualKeyLock.Lock)
            {
                SystemText.ShowNoneSystemText("SkillIsLocked", true);
                return;
            }
        }

        isPress = true;
        mCurPressBtn = evtData.pointerEnter;

        OnClickAttackBtnTween(evtData.pointerEnter, isPress);
    }

    /// <summary>
    /// isPress is cleared on every release, but the rest only runs when the pointer is released
    /// over the same object that was pressed.
    /// </summary>
    public void OnSkillPointerUp(PointerEventData evtData)
    {
        isPress = false;

        if (mCurPressBtn == evtData.pointerEnter)
        {
            // 清除轻功按钮锁定状态
            CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeByGo(mCurPressBtn);
            // The key code comes from the GameObject binding made in InitKeyCode, so this check
            // depends on InitKeyCode having run.
            if (code == CustomKeyCode.Skill6)
            {
                Instance.Get<VirtualKeyControl>().OnKeyQinggong(BtnEventType.Up);
            }

            // A matched release on either button cancels automatic path movement and convoy
            // following.
            FindRoadTool.BreakAutoMove();

            ObjectManager.mRole.BreakFollowConvoy();

            mCurPressBtn = null;

            OnClickAttackBtnTween(evtData.pointerEnter, isPress);
        }
    }

    /// <summary>
    /// Pressed buttons tween to scale 1.1 and released ones back to 1, each over 0.1 seconds.
    /// Unity's Vector3 equality is approximate, so a button already at its target gets no new
    /// tween, while a button in the middle of a tween is at neither value and gets a new one.
    /// </summary>
    private void OnClickAttackBtnTween(GameObject obj, bool ispress)
    {
        if (obj == null) return;
        if (ispress)
        {
            if (obj.transform.localScale == Vector3.one * 1.1f)
            {
                return;
            }
            ShortcutExtensions.DOScale(obj.transform.GetComponent<RectTransform>(), Vector3.one * 1.1f, 0.1f);
        }
        else
        {
            if (obj.transform.localScale == Vector3.one)
            {
                return;
            }
            ShortcutExtensions.DOScale(obj.transform.GetComponent<RectTransform>(), Vector3.one, 0.1f);
        }
    }

    /// <summary>
    /// hasInit makes this run once. Buttons and skills are paired by index: the skill at index 2 of
    /// the role's list is bound to keyCodes[2], the same code that mbtnSkillAttacks[2] received in
    /// the first loop. keyCodes needs at least as many entries as the larger of the two
    /// collections.
    /// </summary>
    public void InitKeyCode()
    {
        if (hasInit) return;

        List<Skill> skillList = ObjectManager.mRole.currentData.skills;
        VirtualKeyControl control = Instance.Get<VirtualKeyControl>();
        for (int i = 0; i < mbtnSkillAttacks.Length; i++)
        {
            control.OnKeyBinding(keyCodes[i], mbtnSkillAttacks[i].gameObject);
        }

        for (int i = 0; i < skillList.Count; i++)
        {
            control.OnKeyCodeBinding(keyCodes[i], new VirtualKeyInfo(skillList[i].oldSkillID));
        }

        // These fixed codes are bound after the index-based loops, using the skill IDs given here.
        control.OnKeyCodeBinding(CustomKeyCode.Skill6, new VirtualKeyInfo("10201")); // 默认轻功
        control.OnKeyCodeBinding(CustomKeyCode.Skill7, new VirtualKeyInfo("10000")); // 踩踏
        // normalSkillList must hold at least one entry, or this index throws.
        control.OnKeyCodeBinding(CustomKeyCode.Attack1, new VirtualKeyInfo(ObjectManager.mRole.currentData.normalSkillList[0])); // 默认普攻1
        control.OnKeyCodeBinding(CustomKeyCode.Skill8, new VirtualKeyInfo(CRoleObject.MarkSkillID)); // 默认标记
        control.OnKeyCodeBinding(CustomKeyCode.Skill10, new VirtualKeyInfo(CRoleObject.CampSkill)); // 默认阅读

        // The three calls below resolve key codes from skill IDs, so they need the bindings made
        // above.
        BindSkillBtn();

        BindSkillUnLockLevel();

        CheckUnLockQinggong();

        hasInit = true;
    }

    /// <summary>
    /// For each skill whose key code is locked, shows the "UnLock" text next to its button with the
    /// unlock level. Skill6 is skipped once the role's level reaches its unlock level, because
    /// CheckUnLockQinggong unlocks it right after this.
    /// </summary>
    private void BindSkillUnLockLevel()
    {
        List<Skill> skillList = ObjectManager.mRole.currentData.skills;
        foreach (Skill skill in skillList)
        {
            CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(skill.oldSkillID);
            VirtualKeyLock state = Instance.Get<VirtualKeyControl>().GetLockState(code);
            if (state == VirtualKeyLock.Lock)
            {
                if (code == CustomKeyCode.Skill6 && ObjectManager.mRole.mLevel >= skill.unLockLv) continue;

                UGUISprite btnSkill = null;
                if (skills.TryGetValue(code, out btnSkill))
                {
                    // A null sprite entry returns from the whole method, so the skills after it
                    // are not processed.
                    if (btnSkill == null)
                        return;
                    Text text = btnSkill.transform.parent.gameObject.FindChild<Text>("UnLock");
                    if (text != null)
                    {
                        text.gameObject.SetActive(true);
                        UIHelp.ShowLimitLevel(text, skill.unLockLv, false, "UnLockSkill", true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs at least six skills. Example with unLockLv 20: at level 25 with the code locked the
    /// skill is unlocked; at level 10 it is locked whatever its state; at level 25 with the code
    /// already unlocked nothing happens.
    /// </summary>
    private void CheckUnLockQinggong()
    {
        Skill skill = ObjectManager.mRole.currentData.skills[5]; // 轻功

        CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(skill.oldSkillID);
        VirtualKeyLock state = Instance.Get<VirtualKeyControl>().GetSkillLockStateByKeyCode(code);

        // The skill ID is wrapped in an object[] because UnLockSkill and LockSkill take that form,
        // the same one they have as SkillDataView callbacks.
        SkillDataViewObjectItem skillInfo = new SkillDataViewObjectItem() { skillID = skill.oldSkillID };
        if (state == VirtualKeyLock.Lock && ObjectManager.mRole.mLevel >= skill.unLockLv)
        {
            UnLockSkill(new object[] { skillInfo });
        }
        else if (ObjectManager.mRole.mLevel < skill.unLockLv)
        {
            LockSkill(new object[] { skillInfo });
        }
    }

    /// <summary>
    /// args[0] must be a SkillDataViewObjectItem. Unlocks the key code, then, if the role owns the
    /// skill and its button sprite is mapped, shows the skill's own sprite, hides the level text
    /// and plays "UnLockEff".
    /// </summary>
    private void UnLockSkill(object[] args)
    {
        SkillDataViewObjectItem data = (SkillDataViewObjectItem)args[0];
        CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(data.skillID);

        Instance.Get<VirtualKeyControl>().UnLockSkillCode(code);

        // 初始显示
        Skill sd = null;
        foreach (Skill skill in ObjectManager.mRole.currentData.skills)
        {
            if (skill.oldSkillID.Equals(data.skillID))
            {
                sd = skill;
                break;
            }
        }
        if (sd != null)
        {
            UGUISprite btnSkill = null;
            if (skills.TryGetValue(code, out btnSkill))
            {
                if (btnSkill == null)
                    return;
                btnSkill.spriteName = sd.spriteName;

                Text text = btnSkill.transform.parent.gameObject.FindChild<Text>("UnLock");
                if (text != null)
                {
                    text.gameObject.SetActive(false);
                }

                FrameMovie anim = btnSkill.transform.parent.gameObject.FindChild<FrameMovie>("UnLockEff");
                if (anim != null)
                {
                    anim.gameObject.SetActive(true);
                    // The frame is reset before enabling, so the effect starts from its first
                    // frame on every unlock.
                    anim.curFrame = 0;
                    anim.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors UnLockSkill: it locks the code, shows the "Skill_Lock" sprite and the unlock-level
    /// text, and plays no effect.
    /// </summary>
    private void LockSkill(object[] args)
    {
        SkillDataViewObjectItem data = (SkillDataViewObjectItem)args[0];
        CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(data.skillID);

        Instance.Get<VirtualKeyControl>().LockSkillCode(code);

        // 初始显示
        Skill sd = null;
        foreach (Skill skill in ObjectManager.mRole.currentData.skills)
        {
            if (skill.oldSkillID.Equals(data.skillID))
            {
                sd = skill;
                break;
            }
        }
        if (sd != null)
        {
            UGUISprite btnSkill = null;
            if (skills.TryGetValue(code, out btnSkill))
            {
                if (btnSkill == null)
                    return;
                btnSkill.spriteName = "Skill_Lock";

                Text text = btnSkill.transform.parent.gameObject.FindChild<Text>("UnLock");
                if (text != null)
                {
                    text.gameObject.SetActive(true);
                    UIHelp.ShowLimitLevel(text, sd.unLockLv, false, "UnLockSkill", true);
                }
            }
        }
    }

    /// <summary>
    /// While the key code of mbtnSkillAttacks[5] is locked, every state request is ignored. Lock
    /// and Unlock only change the mask and raycastTarget while the button is active in the
    /// hierarchy, so after NoCanUse has hidden its parent they do nothing until CanUse shows it
    /// again.
    /// </summary>
    public void SetQinggongBtnState(QinggongBtnState btnState)
    {
        if (mbtnSkillAttacks[5] == null) return;

        CustomKeyCode code = Instance.Get<VirtualKeyControl>().GetKeyCodeByGo(mbtnSkillAttacks[5]);
        VirtualKeyLock state = Instance.Get<VirtualKeyControl>().GetSkillLockStateByKeyCode(code);

        if (state == VirtualKeyLock.Lock) return;

        switch (btnState)
        {
            case QinggongBtnState.CanUse:
                mbtnSkillAttacks[5].transform.parent.gameObject.SetActive(true);
                qinggongMask.SetActive(false);
                qinggongImg.raycastTarget = true;
                break;
            case QinggongBtnState.NoCanUse:
                mbtnSkillAttacks[5].transform.parent.gameObject.SetActive(false);
                break;
            case QinggongBtnState.Lock:
                if (mbtnSkillAttacks[5].activeInHierarchy)
                {
                    qinggongMask.SetActive(true);
                    qinggongImg.raycastTarget = false;
                }
                break;
            case QinggongBtnState.Unlock:
                if (mbtnSkillAttacks[5].activeInHierarchy)
                {
                    qinggongMask.SetActive(false);
                    qinggongImg.raycastTarget = true;
                }
                break;
        }
    }

    /// <summary>
    /// Removes the same method groups that serve as SkillDataView's skill add and remove callbacks.
    /// </summary>
    void UnRegistCallBack()
    {
        Instance.Get<SkillDataView>().UnRegistSkillAddCallBack(UnLockSkill);
        Instance.Get<SkillDataView>().UnRegistSkillRemoveCallBack(LockSkill);
    }

    /// <summary>
    /// Must run before the task methods below, which use fastTaskInfos, fastTaskInfosList and the
    /// objects found here. Both collections are created anew on each call.
    /// </summary>
    public void InitTaskUI()
    {
        // activityTipID prefixes the keys of activity tips, and RefreshAllInfo relies on it to
        // tell them apart from task-number keys.
        activityTipID = "ActivityTipID";
        collectTimerKey = "CollectTimerKey";
        needShowEffMComplete02 = false;

        if (EUI_Mission_Complete02 == null)
        {
            // The effect asset is only requested while the field is still null.
            Instance.Get<EffectControl>().LoadEffectAsset("EUI_Mission_Complete02", OnMissionCompleteEffectLoaded);
        }

        mainTask = gameObject.FindChild("MainTask");
        taskPrefab = gameObject.FindChild("TaskPrefab");
        otherTasks = gameObject.FindChild<Transform>("OtherTaskGroup");
        borderTaskTip = gameObject.FindChild<Button>("BorderTaskTip");
        borderTaskText = gameObject.FindChild<Text>("BorderTaskTip/MainText");
        dailyTaskTip = gameObject.FindChild<Button>("DailyTaskTip");
        dailyTaskText = gameObject.FindChild<Text>("DailyTaskTip/MainText");
        mbtnCollect = gameObject.FindChild<Button>("CollectBtn");

        BindButton(dailyTaskTip, delegate ()
        {
            MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_DAILY);
        }, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(borderTaskTip, delegate ()
        {
            UIManager.CreatePanel<CampPanel>(true, CampPanel.CampTab.Border);
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        fastTaskInfos = new DictionaryEx<string, FastTaskInfo>();
        fastTaskInfosList = new List<FastTaskInfo>();
    }

    public void SetTaskUseItemVisible(bool visible)
    {
        collectImage.transform.parent.parent.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Registers the border-tip handlers, asks for camp task details, then passes an empty record
    /// as ADD to UpdateBorderTaskTip.
    /// </summary>
    public void RegistBorderTaskInfo()
    {
        ObjectManager._mRole.taskInfoCallBack.AppendCalls(OnBorderTaskTipInfoReceive);
        ObjectManager._mRole.taskRecordData.RegistCallback(UpdateBorderTaskTip);

        MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_CAMP);
        TaskRecordItem trItem = new TaskRecordItem();
        UpdateBorderTaskTip(RecordMode.ADD, 0, trItem);
    }

    public void RegistDailyTaskInfo()
    {
        ObjectManager._mRole.taskInfoCallBack.AppendCalls(OnDailyTaskTipInfoReceive);
        ObjectManager._mRole.taskRecordData.RegistCallback(UpdateDailyTaskTip);
    }

    /// <summary>
    /// Hides the daily tip when a record of a daily task is added. Other modes and task types are
    /// ignored.
    /// </summary>
    void UpdateDailyTaskTip(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode == RecordMode.ADD && data.Values.IsValid())
        {
            Task taskVo = null;
            taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
            if (taskVo == null || taskVo.Type != (int)TaskType.Type.QUEST_TYPE_DAILY) return;

            dailyTaskText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// UPDATE is ignored and only camp-type templates go on. On REMOVE: if campAcc is non-zero and
    /// below campTol (say 2 of 5), the Border tab of CampPanel reopens; otherwise, if exactly three
    /// camp tasks are still recorded and campAcc is non-zero, a message box offers ActivityPanel.
    /// Camp details are requested again either way. On ADD, the tip hides if any camp task is held;
    /// otherwise details are requested, and their reply decides whether the tip shows.
    /// </summary>
    void UpdateBorderTaskTip(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode == RecordMode.UPDATE) return;

        Task taskVo = null;
        if (data.Values.IsValid())
        {
            taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
        }
        if (taskVo == null || taskVo.Type != (int)TaskType.Type.QUEST_TYPE_CAMP) return;

        if (mode == RecordMode.REMOVE)
        {
            if (taskVo.Type == (int)TaskType.Type.QUEST_TYPE_CAMP)
            {
                if (campAcc < campTol && campAcc != 0)
                {
                    UIManager.CreatePanel<CampPanel>(true, CampPanel.CampTab.Border);
                }
                else if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP).Count == 3 && campAcc != 0) 
                {
                    SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("BorderTaskCompleteText"),  PromptType.Style.CANCEL_OK, delegate (PromptType args)
                    {
                        UIManager.CreatePanel<ActivityPanel>(true);
                    }, null, null, null, TextManager.GetUIString("BorderTaskCompleteText_Sure"));
                }
            }
            MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_CAMP);
        }
        else
        {
            List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
            if (taskList.Count > 0)
            {
                borderTaskTip.gameObject.SetActive(false);
            }
            else
            {
                MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_CAMP);
            }
        }
    }

    /// <summary>
    /// args[0] holds the task type at index 1 and a task number at index 2. The "not accepted" text
    /// shows only when that number is 0 and no daily task is recorded.
    /// </summary>
    void OnDailyTaskTipInfoReceive(object[] args)
    {
        VarList varList = args[0] as VarList;
        if (varList.GetInt32(1, 0) == (int)TaskType.Type.QUEST_TYPE_DAILY)
        {
            int taskNo = 0;
            taskNo = varList.GetInt32(2, 0);
            if (taskNo == 0 && ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_DAILY).Count == 0)
            {
                dailyTaskText.text = string.Format(TaskManager.GetString("TaskSimpleDesc_DailyUnAccept"));
                dailyTaskText.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// args[1] is a base index, and the accepted and total counts follow right after it. Example:
    /// args[1] = 3 gives i = 4, so campAcc is read from 4 and campTol from 5. When the counts
    /// differ, the tip shows only if no camp task is held and the role has reached the configured
    /// level, and the text reads "2/5" for 2 of 5. Equal counts hide the tip.
    /// </summary>
    void OnBorderTaskTipInfoReceive(object[] args)
    {
        VarList varList = args[0] as VarList;
        int i = (int)args[1];
        i += 1;
        campAcc = varList.GetInt32(i++, 0);
        campTol = varList.GetInt32(i++, 0);
        if (campAcc != campTol)
        {
            List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
            if (taskList.Count > 0)
            {
                borderTaskTip.gameObject.SetActive(false);
            }
            else
            {
                int levelLimit = UtilTools.IntParse(GameConfigManager.GetConfigDataById("BorderTaskMinLevel"), 0);
                borderTaskTip.gameObject.SetActive(ObjectManager.mRole.mLevel >= levelLimit);
            }


            borderTaskText.text = string.Format(TaskManager.GetString("TaskSimpleDesc_BorderUnAccept"), UtilTools.StringBuilder(campAcc, "/", campTol));
        }
        else
        {
            borderTaskTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each tip is keyed by activityTipID plus its ActivityID, and an existing tip with the same
    /// key is destroyed before it is replaced. Tips go into fastTaskInfos only, not into
    /// fastTaskInfosList, so SortTaskList does not order them.
    /// </summary>
    public void CreatActivityTip(List<ActivityTip> datas)
    {
        foreach (var item in datas)
        {
            var key = UtilTools.StringBuilder(activityTipID, item.ActivityID);
            if (fastTaskInfos.ContainsKey(key))
            {
                fastTaskInfos[key].DestoryActivityTip();
                fastTaskInfos.Remove(key);
            }
            fastTaskInfos.Add(key, new FastTaskInfo(item, taskPrefab, otherTasks));
        }

        SortTaskList();
    }

    public void RemoveActivityTip(ActivityTip data)
    {
        var key = UtilTools.StringBuilder(activityTipID, data.ActivityID);
        if (fastTaskInfos.ContainsKey(key))
        {
            fastTaskInfos[key].DestoryActivityTip();
            fastTaskInfos.Remove(key);
        }
    }

    /// <summary>
    /// First refreshes or adds every task record, then walks the dictionary's keys backwards,
    /// because RemoveTaskInfo deletes keys during the loop. Keys that contain activityTipID are
    /// skipped. All other keys are parsed as task numbers, and their entries are removed once the
    /// record is no longer valid.
    /// </summary>
    public void RefreshAllInfo()
    {
        List<TaskRecordItem> trData = ObjectManager.mRole.taskRecordData.GetAllData().Values.ToList();
        for (int i = 0; i < trData.Count; i++)
        {
            RefreshTaskInfo(trData[i]);
        }

        for (int i = fastTaskInfos.mList.Count - 1; i >= 0; i--)
        {
            if (fastTaskInfos.mList[i].Contains(activityTipID))
                continue;
            var trdata = ObjectManager.mRole.taskRecordData.GetTaskById(int.Parse(fastTaskInfos.mList[i]));
            if (!trdata.Values.IsValid())
            {
                RemoveTaskInfo(fastTaskInfos.mList[i]);
            }
        }
    }

    /// <summary>
    /// An existing entry only refreshes. A new one is dropped when there is no template, or for
    /// cycle, event, pet activation and pet transfer tasks, camp tasks at stage 1, and
    /// profession-change tasks below a non-zero ShowLevel. For example, with ShowLevel 30 such a
    /// task is skipped at level 25. Loop tasks are also dropped while the first main task has
    /// CriteriaType 27. New entries go into both collections and are sorted.
    /// </summary>
    public void RefreshTaskInfo(TaskRecordItem data)
    {
        string taskId = data.taskNo.ToString();
        if (fastTaskInfos.ContainsKey(taskId))
        {
            fastTaskInfos[taskId].OnRefresh(data);
        }
        else
        {
            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
            if (task == null)
                return;
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_CYCLE) // 城市跑环任务屏蔽
                return;
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_EVENT
                || (task.Type == (int)TaskType.Type.QUEST_TYPE_PROFESSIONCHANGE 
                && task.ShowLevel != 0 && ObjectManager.mRole.mLevel < task.ShowLevel) 
                || (task.Type == (int)TaskType.Type.QUEST_TYPE_CAMP && data.taskStage == 1)
                || task.Type == (int)TaskType.Type.QUEST_TYPE_PETACTIVATE || task.Type == (int)TaskType.Type.QUEST_TYPE_PETTRANSFER  // 宠物激活转生任务屏蔽
                )
                return;

            if (task.Type == (int)TaskType.Type.QUEST_TYPE_LOOP)
            {
                List<TaskRecordItem> mainTasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
                if (mainTasks.Count > 0)
                {
                    Task taskMain = TemplateManager.GetTemplateData<TaskData>().GetTemplate(mainTasks[0].taskNo);
                    if (taskMain.CriteriaType == 27)
                    {
                        return; //主线任务是历练任务, 剧情任务不添加到右边UI
                    }
                       
                }
            }
            fastTaskInfos.Add(taskId, new FastTaskInfo(data, mainTask, taskPrefab, otherTasks));
            fastTaskInfosList.Add(fastTaskInfos[taskId]);

            SortTaskList();
        }

        // Only reached when the entry was refreshed or added, since filtered tasks return above.
        if (TaskManager.GetTaskTypeById(data.taskNo) == (int)TaskType.Type.QUEST_TYPE_MAIN)
        {
            OnHangUpBtnShow();
        }
    }

    /// <summary>
    /// Runs RefreshTaskInfo again for every guide-type record after a level change.
    /// </summary>
    public void OnLevelChangedTask()
    {
        List<TaskRecordItem> guideTasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_GUIDE);;
        for (int i = 0; i < guideTasks.Count; i++)
        {
            RefreshTaskInfo(guideTasks[i]);
        }

    }

    /// <summary>
    /// The entry is removed from the list first, because that removal looks it up through the
    /// dictionary.
    /// </summary>
    public void RemoveTaskInfo(string taskId)
    {
        if (fastTaskInfos.ContainsKey(taskId))
        {
            fastTaskInfosList.Remove(fastTaskInfos[taskId]);
            fastTaskInfos[taskId].OnDestory();
            fastTaskInfos.Remove(taskId);
        }
    }

    /// <summary>
    /// Starts the countdown on the given entry and sorts again. The same time is also given to the
    /// first main task's entry when that task has CriteriaType 27.
    /// </summary>
    public void AddCountDownInfo(string taskId, int time)
    {
        if (fastTaskInfos.ContainsKey(taskId))
        {
            fastTaskInfos[taskId].AddCountDown(time);
        }
        SortTaskList();

        #region 历练倒计时显示
        List<TaskRecordItem> mainTasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        if (mainTasks.Count > 0)
        {
            var task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(mainTasks[0].taskNo);
            if (task.CriteriaType == 27)
            {
                if (fastTaskInfos.ContainsKey(task.ID.ToString()))
                {
                    fastTaskInfos[task.ID.ToString()].AddCountDown(time);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Replaces the click action of the given entry. When the first main task has CriteriaType 27,
    /// its entry gets the same action, or, with isrevert set, an action that calls DoTask for that
    /// task again. isrevert has no effect on the taskId entry.
    /// </summary>
    public void ChangeTaskGuideAction(string taskId,UnityAction action ,bool isrevert = false)
    {
        if (fastTaskInfos.ContainsKey(taskId))
        {
            fastTaskInfos[taskId].ChangeBtnAction(action);
        }
        List<TaskRecordItem> tasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        if (tasks.Count != 0)
        {
            Task taskvo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(tasks[0].taskNo);
            if (taskvo.CriteriaType == 27)
            {
                if (fastTaskInfos.ContainsKey(tasks[0].taskNo.ToString()))
                {
                    if (!isrevert)
                    {
                        fastTaskInfos[tasks[0].taskNo.ToString()].ChangeBtnAction(action);
                    }
                    else
                    {
                        fastTaskInfos[tasks[0].taskNo.ToString()].ChangeBtnAction(delegate ()
                        {
                            ObjectManager.mRole.DoTask(tasks[0].taskNo);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts by descending weight and sets each entry's sibling index to its list position, so the
    /// heaviest entry becomes the first child. List.Sort is not stable, so entries of equal weight
    /// can swap places.
    /// </summary>
    private void SortTaskList()
    {
        fastTaskInfosList.Sort(TaskComparison);
        for (int i = 0; i < fastTaskInfosList.Count; i++)
        {
            fastTaskInfosList[i].taskObj.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Higher weight sorts first: weights 5 and 3 return -1, which puts task1 ahead of task2.
    /// </summary>
    private int TaskComparison(FastTaskInfo task1, FastTaskInfo task2)
    {
        if (task1.GetWeight() > task2.GetWeight())
        {
            return -1;
        }
        else if (task1.GetWeight() < task2.GetWeight())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Searches the whole dictionary, activity tips included, and returns the first entry with the
    /// main-task weight, or null if there is none.
    /// </summary>
    public FastTaskInfo GetMainTaskInfo()
    {
        foreach (var item in fastTaskInfos)
        {
            if (item.Value.GetWeight() == (int)MainPanelTaskWeight.MainTask)
            {
                return item.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Hides the collect container once the 2D distance between the role and collectTargetpos
    /// exceeds collectdistance. For example, with a distance of 3, the container hides when the
    /// role is 4 units away.
    /// </summary>
    void TaskUpdate()
    {
        if (collectImage.transform.parent.parent.gameObject.activeInHierarchy && MathUtils.Distance2D(collectTargetpos, ObjectManager.mRole.Position) > collectdistance)
        {
            collectImage.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 接取任务使用道具
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="callFunc"></param>
    public void TaskUseItem(string itemId, CheckPosManager.TaskUseItemFunc callFunc, int taskId, string name, float distance, Vector3 targetPoint, bool barvisible = false, bool labvisible = false, bool namevisible = false, bool visibleTaskuseBtn = true, bool isDestroy = true)
    {
        // Returns without changes when the record or the template is missing, so the previous
        // collect setup stays as it was.
        var taskdata = ObjectManager.mRole.taskRecordData.GetTaskById(taskId);
        if (!taskdata.Values.IsValid())
        {
            return;
        }
        Task taskvo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
        if (taskvo == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(taskvo.CollectImage))
        {
            collectImage.spriteName = "b_002";
        }
        else
        {
            collectImage.spriteName = taskvo.CollectImage;
        }
        // visibleTaskuseBtn false hides the button; autoCollection below can still start
        // the collection. isDestroy is accepted for the callers that pass it and changes nothing.
        collectImage.transform.parent.parent.gameObject.SetActive(visibleTaskuseBtn);

        collectdistance = distance;
        collectTargetpos = targetPoint;
        collectTargetpos.y = ObjectManager.mRole.Position.y;

        // If the role is mounted, OnRideBtnClick is called and the "WaitRideDown" timer polls
        // every 0.5 seconds. Its arguments are passed in the order in which DelayCollection casts
        // them: task, callback, record, item ID.
        autoCollection = () =>
        {
            if (ObjectManager.mRole.isOnMount)
            {
                OnRideBtnClick();
                TimerManager.AddTimerRepeat("WaitRideDown", 0.5f, DelayCollection, taskvo, callFunc, taskdata, itemId);
            }
            else
            {
                OnClickCollection(taskvo, callFunc, taskdata, itemId);
            }
        };
        BindButton(mbtnCollect, autoCollection, UIBase.ButtonAniType.none, true, 0, 118);
    }

    /// <summary>
    /// Goes on only when the role is neither mounted nor in mReadyRide. Otherwise the repeating
    /// timer simply tries again on its next tick.
    /// </summary>
    private void DelayCollection(object[] args)
    {
        if (!ObjectManager.mRole.isOnMount && !ObjectManager.mRole.mReadyRide)
        {
            OnClickCollection((Task)args[0], (CheckPosManager.TaskUseItemFunc)args[1], (TaskRecordItem)args[2], (string)args[3]);
            TimerManager.Destroy("WaitRideDown");
        }
    }

    /// <summary>
    /// Does nothing while the role plays a skill. With the "jz_02" image, the container hides and
    /// DoFire takes over. In every other case a progress bar runs, and callFunc is invoked with the
    /// record and item ID once it completes.
    /// </summary>
    private void OnClickCollection(Task taskvo, CheckPosManager.TaskUseItemFunc callFunc, TaskRecordItem taskdata, string itemId)
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.IsPlaySkill)
        {
            return;
        }
        ObjectManager.mRole.SetTempMountState(false);
        if ("jz_02".Equals(taskvo.CollectImage))
        {
            mbtnCollect.transform.parent.parent.gameObject.SetActive(false);
            ObjectManager.mRole.DoFire(taskvo, callFunc, taskdata, itemId);
        }
        else
        {
            if (useSliderEff != null)
            {
                Destroy(useSliderEff);
                useSliderEff = null;
            }

            ObjectManager.mRole.DoAction(ActionName.COLLECTION);

            collectSlider.gameObject.SetActive(true);
            MainpanelFitSliderScale scale = collectSlider.gameObject.GetOrAddComponent<MainpanelFitSliderScale>();
            // The slider is fitted to the first active child of functionBtns. If none is active,
            // scale.target keeps its earlier value.
            for (int i = 0; i < functionBtns.transform.childCount; i++)
            {
                if (functionBtns.transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    scale.target = functionBtns.transform.GetChild(i).gameObject;
                    break;
                }
            }

            Action action = () =>
            {
                callFunc.Invoke(taskdata, itemId);
            };
            
            // Stops any running collect timer first, so only one progress run is ever active under
            // collectTimerKey.
            TimerManager.Destroy(collectTimerKey);
            collectSlider.value = 0;
            // With a CDTime of zero the completion runs at once and no repeat timer is started.
            if (taskvo.CDTime == 0)
            {
                OnCollectComplete(action);
                return;
            }
            collectPro = 0f;
            collectProEndValue = taskvo.CDTime;
            // Only the action is passed, so the visibility check at the end of OnUpdateTaskTween
            // is skipped for task collection.
            TimerManager.AddTimerRepeat(collectTimerKey, 0.0f, OnUpdateTaskTween, action);
        }
    }

    /// <summary>
    /// Runs the same progress bar for a given duration and end action without any task. Passing
    /// scale.target as a second argument makes the bar stop and hide if that button becomes
    /// inactive.
    /// </summary>
    public void ShowWaitSlider(float time, Action endaction)
    {
        TimerManager.Destroy(collectTimerKey);
        collectSlider.gameObject.SetActive(true);
        MainpanelFitSliderScale scale = collectSlider.gameObject.GetOrAddComponent<MainpanelFitSliderScale>();
        collectSlider.value = 0;
        for (int i = 0; i < functionBtns.transform.childCount; i++)
        {
            if (functionBtns.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                scale.target = functionBtns.transform.GetChild(i).gameObject;
                break;
            }
        }
        collectPro = 0f;
        collectProEndValue = time;

        ObjectManager.mRole.DoAction(ActionName.COLLECTION);
        TimerManager.AddTimerRepeat(collectTimerKey, 0, OnUpdateTaskTween, endaction, scale.target);
    }

    #region 采集

    /// <summary>
    /// Each tick adds Time.deltaTime to collectPro and sets the slider to the fraction done. For
    /// example, a CDTime of 2 after 0.5 seconds gives 0.25. Dragging the "stick" joystick calls
    /// BreakCaiTime(true). The joystick is looked up once and then cached.
    /// </summary>
    private void OnUpdateTaskTween(object[] args)
    {
        if (args == null || args.Length == 0) return;

        collectPro += Time.deltaTime;
        if (joy == null)
        {
            joy = VCAnalogJoystickBase.GetInstance("stick");
        }
        if (joy.Dragging)
        {
            BreakCaiTime(true);
        }
        if (collectSlider != null)
        {
            collectSlider.value = collectPro / collectProEndValue;
        }
        // Completion destroys the timer before the end action runs, so the action is not repeated
        // on later ticks.
        if (collectPro >= collectProEndValue)
        {
            TimerManager.Destroy(collectTimerKey);
            OnCollectComplete((Action)args[0]);
        }
        // args[1] is the target from ShowWaitSlider, and activeSelf checks that object itself, not
        // its parents.
        if (args.Length > 1 && !((GameObject)args[1]).activeSelf)
        {
            TimerManager.Destroy(collectTimerKey);
            npcBtns["SceneBox"].SetActive(false);
            collectSlider.gameObject.SetActive(false);
        }
    }
    #endregion
}
