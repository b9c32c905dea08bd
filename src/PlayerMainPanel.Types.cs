/*
 * Nested types for the main player panel: teardown, countdown and task-count handling for a quick
 * task entry, enums for left-side functions, function buttons and qinggong button states, and
 * small holders for boss, drop, Boss Invade and help-request data. OnDestory undoes the entry's
 * wiring: it removes button listeners and task-info callbacks, destroys the entry unless it is the
 * main task, and clears its references. The task-info callback reads the counts for daily, guild
 * or offer tasks from a VarList and redraws the entry with the stored record.
 */
using System;
using System.Text;
using Galletro.Client.Core.Util;
using DG.Tweening;
using static LogSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;
public partial class PlayerMainPanel : PanelLogic
{
    public partial class FastTaskInfo
    {
        public void OnDestory()
        {
            // Activity-guide entries skip all teardown here.
            if (isActivityGuide == true) return;
            text.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
            // The callback removed depends on the criteria type: CANCEL_RECORDING entries drop the
            // daily handler, and SAOTANGFUBEN entries drop the camp handler.
            if (task.CriteriaType == (int)eTaskActionType.CANCEL_RECORDING)
            {
                ObjectManager.mRole.taskInfoCallBack.RemoveCalls(OnDailyTaskInfoCallBack);
            }
            if (task.CriteriaType == (int)eTaskActionType.SAOTANGFUBEN)
            {
                ObjectManager._mRole.taskInfoCallBack.RemoveCalls(OnCampTaskInfoCallBack);
            }

            // The main-task entry keeps its object and is only blanked; other entries destroy
            // their completion effect and the button's parent object.
            if (isMainTask)
            {
                text.text = "";
                text.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            else
            {
                if (EUI_Mission_Complete01 != null)
                {
                    EffectControl.DestroyEffect(EUI_Mission_Complete01);
                    EUI_Mission_Complete01 = null;
                }

                UnityEngine.Object.Destroy(text.transform.parent.gameObject);
            }
            // An offer task also ends the wanted task on the panel.
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_OFFER)
            {
                ObjectManager.mRole.mPlayerMainPanel.EndWantedTask();
            }

            // Cleared so that a torn-down entry holds no UI or task references.
            _taskRecordNo = default(TaskRecordItem);
            text = null;
            task = null;
            countDownText = null;
            effectNode = null;
            mainTaskEffect = null;
            mainRectTransform = null;
            taskObj = null;
        }

        public void AddCountDown(int time)
        {
            if (countDownText != null)
            {
                countDownText.gameObject.SetActive(true);
            }
            countDownTime = time;
            // The timer key includes the task ID, so each task gets its own countdown, and
            // OnCountDownHandler receives the remaining count.
            TimerManager.AddTimerCount("FastTaskInfo" + task.ID, time, OnCountDownHandler);
        }

        void OnCountDownHandler(int count, params object[] args)
        {
            countDownTime = count;
            // At 0 the text keeps the last formatted value.
            if (countDownText != null && count > 0)
            {
                countDownText.text = UtilTools.TimeFormatWithoutHour(count);
            }
        }

        #region 任务信息
        void OnDailyTaskInfoCallBack(params object[] args)
        {
            if (args == null)
                return;
            VarList taskInfos = args[0] as VarList;
            if (taskInfos == null)
                return;

            // args[1] is the VarList index where this task's fields start: the type comes first,
            // then the counts.
            int index = (int)args[1];
            int taskType = taskInfos.GetInt32(index++, 0);
            if (taskType == (int)TaskType.Type.QUEST_TYPE_DAILY)
            {
                // 日常任务			
                int nCount = taskInfos.GetInt32(index++, 0);
                int nMaxCount = taskInfos.GetInt32(index++, 0);
                dailyCount = UtilTools.StringBuilder(nCount, "/", nMaxCount);
                OnRefresh(_taskRecordNo);
            }// 帮派精英
            else if (taskType == (int)TaskType.Type.QUEST_TYPE_GUILD)
            {
                // 日常任务			
                int nCount = taskInfos.GetInt32(index++, 0);
                int nMaxCount = taskInfos.GetInt32(index++, 0);
                guildDailyCount = UtilTools.StringBuilder(nCount, "/", nMaxCount);
                OnRefresh(_taskRecordNo);
            }// 悬赏任务			
            else if (taskType == (int)TaskType.Type.QUEST_TYPE_OFFER)
            {
                // The offer count wraps at the OfferTotle setting, which is also shown as the
                // maximum: 7 done with OfferTotle 5 shows "2/5".
                int nCount = taskInfos.GetInt32(index++, 0) % GameConfigManager.GetIntVal("OfferTotle");
                int nMaxCount = GameConfigManager.GetIntVal("OfferTotle");
                offerCount = UtilTools.StringBuilder(nCount, "/", nMaxCount);
                OnRefresh(_taskRecordNo);

            }


        }
        #endregion

    }
    public enum EnumLeftFunc : int
    {
        Task = 0,
        Team = 1,
        /// <summary>
        /// Unnumbered members follow on from Team, so Border is 2 and None is 16.
        /// </summary>
        Border,
        CampBattle,
        Guild,
        Boss,
        BossInvade,
        PracticeBoss,
        WorldBoss,
        SecretRepository, GeniusRanking, Broadcast, BoboHome, GuildFunction, Mailbox, GuestInvite,
        None,
    }

    public enum FunBtnDefine
    {
        CampBattle = 0,
        Selection,
        BossInvade,
    }
    // 轻功按钮状态
    public enum QinggongBtnState : int
    {
//副本内  可用
        CanUse = 0,
//副本内   不可用
        NoCanUse,
//不在副本 锁定
        Lock,
//不在副本 显示
        Unlock,
    }
    public struct PracticeBossInfo
    {
        public string bossId;
        public int state;
    }
    enum RobotCampType : int
    {
        NONE_CAMP = 0,
        PROTECT_CAMP,
        DEFEND_CAMP,
    }
    //桩点npc状态
    enum StageNpcState : int
    {
        NOT_ACTIVATE_STATE = 0,
        IN_ACTIVATE_STATE,
        DESTROY_STATE,
    }

    private delegate void UpdateCallback(params object[] args);
    private class DropItem
    {
        public GameObject dropItemObj;
        public Text lblDropItem;
        public string dropItemId;

        /// <summary>
        /// Fills the localized "SecretDailyGetItem" template with the item's name and the count,
        /// then shows the row.
        /// </summary>
        public void AddDropNum(int dropCount)
        {
            lblDropItem.text = string.Format(TextManager.GetUIString("SecretDailyGetItem"), TextManager.GetNameString(dropItemId), dropCount);
            dropItemObj.SetActive(true);
        }
    }
}

//插桩打开界面界面显示信息
public class BossInvadeInfo
{
    //人物名字
    public string name;
    //dps 输出
    public int dps;
}

//召唤队伍求助信息
public class WantedHelpData
{
    public long uid;
    public string name;
    public int sceneID;
    public CallTypeDefine type;
}
