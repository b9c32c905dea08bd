/*
 * Drives the PlayerMainPanel HUD for secret scenes and builds the task-tracker rows shown beside
 * it. A quantity message with flag 1 starts a count timer under SECRETSCREENKEY. Each tick of that
 * timer rewrites the time label and recomputes the three star flags in conditionFlags. A score
 * message hides the HUD, swings the camera rig to face the role, plays a win or defeat animation
 * and hands a copy of the message to the ShowSecretOverPanel coroutine. Both wave countdowns share
 * the SECRETMONSTERTIMEDOWN key, so starting one cancels the other. FastTaskInfo wraps one tracker
 * row: either an activity tip, which subscribes to a role callback chosen by CountType and
 * unsubscribes in DestoryActivityTip, or a task record, whose text OnRefresh rebuilds from the
 * task's localized description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using DG.Tweening;
using System.Linq;
using Galletro;
using Galletro.SceneHost;
using UnityStandardAssets.ImageEffects;
using UnityEngine.EventSystems;

public partial class PlayerMainPanel
{
    /// <summary>
    /// The HUD groups and the joystick are hidden unconditionally. The camera moves only when a
    /// role exists, CheckCloseCamera returns true and the main camera has a parent, because the
    /// parent transform is what gets moved, not the camera itself.
    /// </summary>
    public void SetMainCameraPosition()
    {
        secretPanel.SetActive(false);
        RightBottomElem.gameObject.SetActive(false);
        BottomElem.gameObject.SetActive(false);
        RightTopElem.gameObject.SetActive(false);
        UIManager.SetJoyStickState(false);
        if (ObjectManager.mRole != null)
        {
            if (ObjectManager.mRole.CheckCloseCamera())
            {
                // First-camera control is turned off before the rig is moved by script below.
                ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(false);

                // The aim point sits 2 units above the role's visual origin, along the role's own
                // up axis.
                Vector3 targetPosition = ObjectManager.mRole.mVisualTrans.transform.position + ObjectManager.mRole.mVisualTrans.up * 2f;

                Transform parentTrans = GameSceneManager.scene.mainCamera.transform.parent;
                if (parentTrans != null)
                {
                    // The rig starts 10 units in front of the role and is turned toward the aim
                    // point. DOTween then glides it to 5 units in front over 2 seconds. Both
                    // points lie on the same line through the target, so the single LookAt still
                    // faces the role for the whole tween.
                    parentTrans.position = targetPosition + ObjectManager.mRole.mVisualTrans.forward * 10f;
                    parentTrans.LookAt(targetPosition);
                    parentTrans.DOMove(targetPosition + ObjectManager.mRole.mVisualTrans.forward * 5f, 2f, false);

                    Camera.main.cullingMask = GameLayer.GetOverPanelMask(Camera.main.cullingMask); //设置显示特效层  
                }
            }
        }
    }

    /// <summary>
    /// Reads one int at index and starts a counting timer for that many ticks under
    /// SECRETSCREENKEY, with OnScreenTimerEvent as the tick handler.
    /// </summary>
    private void OnReciveScreenInfo(VarList args, int index)
    {
        int data = args.GetInt32(index++);
        TimerManager.AddTimerCount(SECRETSCREENKEY, data, OnScreenTimerEvent);
    }

    /// <summary>
    /// Each tick refreshes labReturnTime. The star conditions are checked again only when scene
    /// data is loaded, using that data's limit time, star time and star HP.
    /// </summary>
    private void OnScreenTimerEvent(int count, params object[] args)
    {
        SetFrameCountTime(count, labReturnTime);
        if (data != null)
        {
            CheckCondition(count, data.LimitTime, data.StarTime, data.StarHp);
        }
    }

    /// <summary>
    /// countTime is maxTime minus count, clamped at 0. For example, maxTime 300 and count 120 give
    /// 180, which sets flag 1 only if starTime is at least 180. Flag 0 is always true. Flag 2
    /// depends on HP or on damage taken, as chosen by bShowHP.
    /// </summary>
    private void CheckCondition(int count, int maxTime, int starTime, float starHp)
    {
        int countTime = maxTime - count;
        countTime = Mathf.Max(0, countTime);
        conditionFlags[0] = true;	// 全部击杀
        conditionFlags[1] = countTime <= starTime;
        if (bShowHP)
        {
            // starHp is used as a fraction of maxHp. With starHp 0.5 and maxHp 1000, curHp must be
            // at least 500.
            conditionFlags[2] = curHp >= starHp * maxHp;
        }
        else
        {
            // With no role, flag 2 is forced false and the method returns; flags 0 and 1 are
            // already set by this point.
            if (ObjectManager.mRole == null)
            {
                conditionFlags[2] = false;
                return;
            }
            else
            {
                int val = 0;
                // val starts at 0, so if the query leaves it unchanged the flag counts as met. Any
                // nonzero BeDemage value clears flag 2.
                ObjectManager.mRole.mDataObject.QueryPropInt("BeDemage", ref val);
                conditionFlags[2] = val == 0;
            }
        }
    }

    /// <summary>
    /// Turns a count of seconds into minutes and seconds by adding it to a zero DateTime. For
    /// example, 125 becomes minute 2 and second 5, shown as "02" and "05" in the sys-string format.
    /// A null label or a negative count leaves the text unchanged.
    /// </summary>
    private void SetFrameCountTime(int count, Text label)
    {
        if (label != null && count >= 0)
        {
            DateTime countTime = new DateTime().AddSeconds(count);
            label.text = string.Format(TextManager.GetSysString("secret_panel_time"), countTime.Minute.ToString("00"), countTime.Second.ToString("00"));
        }
    }

    /// <summary>
    /// Does nothing outside a secret scene. Panels above normal are hidden and the camera is staged
    /// before the result animation plays. Win is chosen when the int at index 1 is 1 or the scene
    /// is a daily zone; otherwise defeat plays.
    /// </summary>
    public void OnSecretSceneScoreInfo(VarList args)
    {
        if (GameSceneManager.IsSecretScene())
        {
            UIManager.HideAllPanelAboveNormal();
            SetMainCameraPosition();

            if (args.GetInt32(1) == 1 || GameSceneManager.bInDailyZone())
            {
                ObjectManager.mRole.ap.PlayAnim(ActionName.AC_WIN, AnimatorControllerParameterType.Trigger);
            }
            else
            {
                ObjectManager.mRole.ap.PlayAnim(ActionName.AC_Defeat, AnimatorControllerParameterType.Trigger);
            }

            // The message is copied before the coroutine starts, because the coroutine runs over
            // later frames and should read its own VarList rather than the caller's args.
            VarList copyTemp = new VarList();
            copyTemp.Copy(args);
            StartCoroutine(ShowSecretOverPanel(copyTemp));
        }
    }

    /// <summary>
    /// The running time countdown is stopped first. SecretCountDownPanel is created with the
    /// message only if none is open, so repeated messages never stack panels.
    /// </summary>
    public void OnSecretSceneCountDown(VarList args)
    {
        OnStopTimeCountDown();
        if (!UIManager.HasPanel<SecretCountDownPanel>())
        {
            UIManager.CreatePanel<SecretCountDownPanel>(true, args);
        }
    }
    /// <summary>
    /// Index 0 is skipped. The int at index 1 selects the action: 1 starts the screen timer from
    /// the value at index 2, while 0 and any other value do nothing.
    /// </summary>
    public void OnSecretSceneNpcQuantity(VarList args)
    {
        int index = 1;
        int var = args.GetInt32(index++);
        if (var == 0)
        {
        }
        else if (var == 1)
        {
            OnReciveScreenInfo(args, index);
        }
    }

    #region  计时器相关

    private void SetSecretTimePartActive(bool active)
    {
        timePart.SetActive(active);
    }
    #endregion

    #region 显示本次副本中下一波怪的时间
    /// <summary>
    /// In any scene mode other than the four listed, this restarts the wave countdown for time
    /// ticks and registers it with true, so ticks show the next-wave text. In those four modes the
    /// countdown object is only hidden.
    /// </summary>
    public void OnShowNextMonsterTimeDown(int time)
    {
        SceneMode mode = GameSceneManager.GetSceneMode();
        if(mode!= SceneMode.MoneySecret&& mode != SceneMode.AwardSecret&&mode != SceneMode.Swordsman && mode != SceneMode.Meridian)
        {
            // This key is shared with OnShowCurMonsterTimeDown, so an older countdown of either
            // kind is cancelled before the new one is added.
            if (TimerManager.IsHaveTimer(SECRETMONSTERTIMEDOWN))
            {
                TimerManager.Destroy(SECRETMONSTERTIMEDOWN);
            }

            timeDownObj.SetActive(true);

            TimerManager.AddTimerCount(SECRETMONSTERTIMEDOWN, time, UpdateMonsterTimeDownText, true);
        }
        else{
            timeDownObj.SetActive(false);
        }
    }

    /// <summary>
    /// args[0] is the bool given at registration: true picks the next-wave string and false the
    /// current-wave string, each formatted with count. A count of 0 or less hides the object, which
    /// is how the display ends.
    /// </summary>
    private void UpdateMonsterTimeDownText(int count, params object[] args)
    {
        bool isNext = (bool)args[0];
        if (count > 0)
        {
            if (isNext)
            {
                BindText(textSecretTimeDown, string.Format(TextManager.GetUIString("SecretPanel_NextMonsterTimeDown"), count));
            }
            else
            {
                BindText(textSecretTimeDown, string.Format(TextManager.GetUIString("SecretPanel_CurMonsterTimeDown"), count));
            }
            timeDownObj.SetActive(true);

        }
        else
        {
            timeDownObj.SetActive(false);
        }
    }
    #endregion

    #region 当前这波怪存在的倒计时
    /// <summary>
    /// Works the same as OnShowNextMonsterTimeDown, but registers with false, so ticks show the
    /// current-wave text under the same shared key.
    /// </summary>
    public void OnShowCurMonsterTimeDown(int time)
    {
        SceneMode mode = GameSceneManager.GetSceneMode();
        if(mode!= SceneMode.MoneySecret&& mode != SceneMode.AwardSecret&&mode != SceneMode.Swordsman && mode != SceneMode.Meridian)
        {
            if (TimerManager.IsHaveTimer(SECRETMONSTERTIMEDOWN))
            {
                TimerManager.Destroy(SECRETMONSTERTIMEDOWN);
            }

            timeDownObj.SetActive(true);

            TimerManager.AddTimerCount(SECRETMONSTERTIMEDOWN, time, UpdateMonsterTimeDownText, false);
        }
        else{
            timeDownObj.SetActive(false);
        }
    }
    #endregion

    #region 显示当前副本剩余怪的倒计时
    /// <summary>
    /// The remaining count is shown when above zero and hidden otherwise. The scene-mode check runs
    /// afterwards and forces the object hidden in the four excluded modes, so it must stay after
    /// the first branch.
    /// </summary>
    public void OnShowCurMonsterTime(int surplusTimes)
    {
        if (surplusTimes > 0)
        {
            surplusTimeObj.gameObject.SetActive(true);

            string timeStr = string.Format(TextManager.GetUIString("SecretPanel_SurplusTimes"), surplusTimes);

            BindText(textSurplusTimes, timeStr);
        }
        else
        {
            surplusTimeObj.gameObject.SetActive(false);
        }

        SceneMode mode = GameSceneManager.GetSceneMode();
        if(mode== SceneMode.MoneySecret|| mode == SceneMode.AwardSecret||mode == SceneMode.Swordsman || mode == SceneMode.Meridian)
        {
            surplusTimeObj.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 秘境副本 掉落物品显示
    /// <summary>
    /// Only inserts and updates change totals; other record modes are ignored. COPPER is mapped to
    /// the CapitalCopper key. A count is added only when the id is listed in dailySecretDropItems
    /// and already has a DropItem in dropItemDic; all other ids are skipped.
    /// </summary>
    void OnDropItems(RecordMode mode, string itemKey, SecretDailyDropRecordItem itemData)
    {
        if (mode == RecordMode.INSERT || mode == RecordMode.UPDATE)
        {
            string itemid = string.Empty;
            if (itemData.itemID.Equals("COPPER"))
            {
                itemid = "CapitalCopper";
            }
            else
            {
                itemid = itemData.itemID;
            }

            if (dailySecretDropItems.Contains(itemid) && dropItemDic.ContainsKey(itemid))
            {
                dropItemDic[itemid].AddDropNum(itemData.count);
            }
        }
    }

    /// <summary>
    /// Each existing DropItem's game object is destroyed before the dictionary is replaced by an
    /// empty one. A null dictionary is simply created.
    /// </summary>
    void ClearDropItems()
    {
        if (dropItemDic != null)
        {
            foreach (KeyValuePair<string, DropItem> kv in dropItemDic)
            {
                UnityEngine.Object.Destroy(kv.Value.dropItemObj);
            }
        }
        dropItemDic = new Dictionary<string, DropItem>();
    }
    #endregion

    /// <summary>
    /// Describes one right-side activity countdown: its row object, state, seconds left, end
    /// callback, and a timer key derived from its type.
    /// </summary>
    private class ActivityTimeDownUnit
    {
        public ATDSDefine type = ATDSDefine.None;
        public GameObject timeDonwItem;
        public ATDState state = ATDState.None;
        public float leftTime;
        public UnityEngine.Events.UnityAction onRightTimerEndDelegate;
        public String timerStr = string.Empty;

        /// <summary>
        /// leftTime arrives as an int and is stored as a float. A click handler is attached only
        /// when one is given, and then item must carry a Button. timerStr is the enum name plus a
        /// fixed suffix, so two units of the same type share one timer key.
        /// </summary>
        public ActivityTimeDownUnit(ATDSDefine type, GameObject item, int leftTime, ATDState state, UnityEngine.Events.UnityAction timerEnd, UnityEngine.Events.UnityAction onClickEvent)
        {
            this.type = type;
            this.state = state;
            this.leftTime = leftTime;
            onRightTimerEndDelegate = timerEnd;
            timeDonwItem = item;
            if (onClickEvent != null)
            {
                timeDonwItem.GetComponent<Button>().onClick.AddListener(onClickEvent);
            }
            timerStr = type + "RightActivityTimeDown";
        }

        /// <summary>
        /// Destroys the row immediately rather than at frame end, then cancels its timer if one is
        /// registered under timerStr.
        /// </summary>
        public void Close()
        {
            GameObject.DestroyImmediate(timeDonwItem);
            if (TimerManager.IsHaveTimer(timerStr))
            {
                TimerManager.Destroy(timerStr);
            }
        }
    }
}

public partial class PlayerMainPanel    {
    /// <summary>
    /// Sends the exit-group-boss custom message with no extra arguments.
    /// </summary>
    private static void SendExitGroupBoss()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EXIT_GROUP_BOSS);
    }

    /// <summary>
    /// Plain holder for an NPC id, state and camp value, exactly as passed to the constructor.
    /// </summary>
    public class RobotInfo
    {
    	public string npcID;
    	public int state;
    	public int camp;
 
    	public RobotInfo(string id, int state, int camp)
    	{
    		this.npcID = id;
    		this.state = state;
    		this.camp = camp;
    	}
    }

    public class WorldBossRankInfo
    {
        public int rank;
        public int nation;
        public string name;
        public long hitNum;
    }

    /// <summary>
    /// Pairs a chat row object with the ChatInfo it displays.
    /// </summary>
    private class SpeakToTextItem
    {
        public GameObject item;
        public ChatInfo info;
    }

    public partial class FastTaskInfo
    {
        TaskRecordItem _taskRecordNo;
        Text text;
        int totalnum;
        int curnum;
        TaskStages lastStage;
        public Task task;
        bool isMainTask;
        Text countDownText;
        GameObject mainTaskEffect;
        RectTransform mainRectTransform;
        GameObject effectNode;      
        /// <summary>
        /// These count strings fill argument {1} of the description for daily, guild, offer and
        /// camp tasks respectively. borderdailyCount is written by OnCampTaskInfoCallBack.
        /// </summary>
        string dailyCount;
        string guildDailyCount;
        string offerCount;
        string borderdailyCount;       

        public Transform taskObj;
        public bool isActivityGuide=false;
        private ActivityTip tipData;
        /// <summary>
        /// Holds the last description key that was rendered; a different key triggers the
        /// completion effect in OnRefresh.
        /// </summary>
        private string lastString;
        GameObject EUI_Mission_Complete01;
        /// <summary>
        /// Any nonzero value lifts the row's weight to 6 in GetWeight, ahead of its task type.
        /// </summary>
        public int countDownTime;

        /// <summary>
        /// Builds an activity-tip row by cloning the prefab under parent. Its button opens the
        /// activity for tipData.ActivityID. The row then subscribes to the progress source chosen
        /// by CountType, and most cases also send a request so the first update arrives promptly.
        /// Each callback sets the row active when it writes the text.
        /// </summary>
        public FastTaskInfo(ActivityTip _tipData, GameObject taskPrefab, Transform parent)
        {
            this.tipData = _tipData;
            this.isActivityGuide = true;
            GameObject taskGameObject = UnityEngine.Object.Instantiate(taskPrefab.gameObject) as GameObject;
            this.taskObj = taskGameObject.transform;
            this.taskObj.AttachTo(parent);
            this.text = taskGameObject.GetComponentInChildren<Text>();
            taskGameObject.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                Activity template = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(tipData.ActivityID);
                ObjectManager.mRole.OnClickActivity(template);
            });
            // Each subscription made here must be removed in DestoryActivityTip's switch on the
            // same CountType, so a new case needs a matching removal there.
            switch (this.tipData.CountType) {
            case 0://////////////////////////通用处理
                //任务类型
                ObjectManager.mRole.taskInfoCallBack.AppendCalls(this.UpdateActivityTipText);
                // Args is parsed as the task type to request. UpdateActivityTipText filters
                // replies by the same parsed value, because taskInfoCallBack is shared.
                MessageHandler.OnLogicRequestDetialInfo((TaskType.Type)(UtilTools.IntParse(tipData.Args, 0)));
                break;
            case 1:
                // Args holds two comma-separated property names, current then total.
                RegistProp();
                break;
            case 2:
                ObjectManager.mRole.escortCountCallBack.AppendCalls(this.UpdateEscortCount);
                // The escort query is sent with 1 and an empty string; the reply comes back
                // through escortCountCallBack.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, new object[] { 1, string.Empty });
                break;
            case 3:
                ObjectManager.mRole.getArenaInfoCallback.AppendCalls(this.ArenaInfoCallbac);
                MessageHandler.GetArenaInfo();
                break;
            case 4:
                BindPropManager.BindProp(ObjectManager.mRole, "WorshipTimes", this.WorshipPropCallBack);
                break;
            case 5:
                ObjectManager.mRole.guildDonateCallBack.AppendCalls(OnGuildDonateState);
                MessageHandler.OnLogicQueryGuildDonateState();
                break;
            case 6:
                ObjectManager.mRole.cloneSceneRecordData.OnRecordNewRowCallBackDelegate += UpdateCloneSceneTimes;
                // Called once with null so the text is filled at once from the current record
                // data.
                UpdateCloneSceneTimes(null);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Builds a task row. The main task reuses the panel's fixed mainTask object and its effect
        /// parts; any other task clones taskPrefab under parent. The constructor then loads the
        /// template, wires the button to OnClick and renders once. Daily, guild, offer and camp
        /// tasks also request detail info so their count text can be filled in later.
        /// </summary>
        public FastTaskInfo(TaskRecordItem data, GameObject mainTask, GameObject taskPrefab, Transform parent)
        {
            this.isActivityGuide = false;
            this._taskRecordNo = data;
            // TaskManager type 1 marks the main task. Only that row gets mainTaskEffect and
            // mainRectTransform, which OnFitParticle depends on.
            this.isMainTask = TaskManager.GetTaskTypeById(data.taskNo) == 1;
            if (isMainTask)
            {
                this.text = mainTask.GetComponentInChildren<Text>();
                this.countDownText = mainTask.FindChild<Text>("CountDown");
                this.mainTaskEffect = mainTask.FindChild("EUI_Mission");
                this.mainRectTransform = mainTask.GetComponent<RectTransform>();
                this.effectNode = mainTask.FindChild("EffectNode");
                this.taskObj = mainTask.transform;
            }else{
                GameObject secondTask = UnityEngine.Object.Instantiate(taskPrefab.gameObject) as GameObject;
                secondTask.SetActive(true);
                secondTask.transform.AttachTo(parent);
                this.text = secondTask.GetComponentInChildren<Text>();
                this.countDownText = secondTask.FindChild<Text>("CountDown");
                this.effectNode = secondTask.FindChild("EffectNode");
                this.taskObj = secondTask.transform;
            }
            this.task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(this._taskRecordNo.taskNo);
            // The button is taken from the Text's parent, a layout that ChangeBtnAction and
            // OnClickMainTask also assume.
            this.text.transform.parent.GetComponent<Button>().onClick.AddListener(OnClick);
            this.OnRefresh(this._taskRecordNo);
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_DAILY|| task.Type == (int)TaskType.Type.QUEST_TYPE_GUILD || task.Type == (int)TaskType.Type.QUEST_TYPE_OFFER)
            {
                ObjectManager.mRole.taskInfoCallBack.AppendCalls(this.OnDailyTaskInfoCallBack);
                MessageHandler.OnLogicRequestDetialInfo((TaskType.Type)task.Type);
            }
            //如果该任务是阵营战 需要获取巡逻兵的数值
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_CAMP)
            {
                // Camp-war entries need the patrol count, which OnCampTaskInfoCallBack writes into
                // borderdailyCount.
                ObjectManager._mRole.taskInfoCallBack.AppendCalls(this.OnCampTaskInfoCallBack);
                MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_CAMP);
            }
        }
        /// <summary>
        /// 获得排序权重
        /// </summary>
        /// <returns></returns>
        public int GetWeight()
        {
            // Activity tips weigh 4, and any row with a countdown weighs 6, even a main task.
            // Otherwise the task type decides: type 1 gives 7; types 4, 6 to 12 and 14 give 5;
            // types 2 and 5 give 3; type 3 gives 2; type 13 gives 1; anything else gives 0.
            if (isActivityGuide)
            {
                return 4;
            }
            else if(countDownTime!=0){
                return 6;
            }
            else
            {
                switch (task.Type)
                {
                    case 1://主线
                        return 7;
                    case 4://阵营战
                        return 5;
                    case 6://剧情副本
                        return 5;
                    case 7:
                        return 5;
                    case 8:
                        return 5;
                    case 9:
                        return 5;
                    case 10:
                        return 5;
                    case 11:
                        return 5;
                    case 12:
                        return 5;
                    case 2://日常
                        return 3;
                    case 5:
                        return 3;
                    case 3://支线
                        return 2;
                    case 13://竞技场
                        return 1;
                    case 14:
                        return 5;        
			        default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Shows completed clone-scene runs against the CloneSceneTimes config and retires the tip
        /// once the count reaches the limit. The item argument is not read, which is why the
        /// constructor can pass null.
        /// </summary>
        private void UpdateCloneSceneTimes(CloneSceneRecordItem item)
        {
            int curTimes = ObjectManager.mRole.cloneSceneRecordData.GetTotalCompleteTimes();
            int totalTimes = GameConfigManager.GetIntVal("CloneSceneTimes");
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), curTimes, totalTimes);
            this.taskObj.gameObject.SetActive(true);
            if (curTimes >= totalTimes)
            {
                this.DestoryActivityTip();
            }    
        }

        /// <summary>
        /// Expects args as a VarList and a start index; any other shape is ignored. The int at that
        /// index is the donate state, shown against 1, and a state of 1 retires the tip.
        /// </summary>
        void OnGuildDonateState(params object[] args)
        {
            if (args == null || args.Length != 2)
            {
                return;
            }

            VarList data = args[0] as VarList;
            if (data == null)
            {
                return;
            }

            int index = (int)args[1];
            int state = data.GetInt32(index++);

            this.text.text = string.Format(TextManager.GetString(tipData.TipString), state, 1);
            this.taskObj.gameObject.SetActive(true);
            if (state == 1)
            {
                this.DestoryActivityTip();
            }    
        }

        /// <summary>
        /// Binds PropCallBack to both named properties so a change to either one refreshes the
        /// text. Args must contain at least two names.
        /// </summary>
        void RegistProp()
        {
            string[] pinfos = tipData.Args.Split(',');
            BindPropManager.BindProp(ObjectManager.mRole, pinfos[0], PropCallBack);
            BindPropManager.BindProp(ObjectManager.mRole, pinfos[1], PropCallBack);
        }

        /// <summary>
        /// Mirrors RegistProp and unbinds the same two names.
        /// </summary>
        void UnRegistProp()
        {
            string[] pinfos = tipData.Args.Split(',');
            BindPropManager.UnBindProp(ObjectManager.mRole, pinfos[0], PropCallBack);
            BindPropManager.UnBindProp(ObjectManager.mRole, pinfos[1], PropCallBack);
        }

        /// <summary>
        /// Shows the role's WorshipTimes against the config total, and retires the tip when the two
        /// are equal.
        /// </summary>
        void WorshipPropCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            int nValue = 0;
            int totalNum = GameConfigManager.GetIntVal("WorshipTimes");
            sceneObj.QueryPropInt("WorshipTimes", ref nValue);
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), nValue, totalNum);
            this.taskObj.gameObject.SetActive(true);
            if (nValue == totalNum)
            {
                this.DestoryActivityTip();
            }    
            return;    
        }

        /// <summary>
        /// Reads both properties by the names in Args. For example, Args "A,B" with A at 3 and B at
        /// 5 shows 3 and 5; the tip retires when the two values are equal.
        /// </summary>
        void PropCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            string[] pinfos = tipData.Args.Split(',');
            int nValue = 0;
            int totalNum = 0;
            sceneObj.QueryPropInt(pinfos[0], ref nValue);
            sceneObj.QueryPropInt(pinfos[1], ref totalNum);
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), nValue, totalNum);
            this.taskObj.gameObject.SetActive(true);
            if (nValue == totalNum)
            {
                this.DestoryActivityTip();
            }    
            return;    
        }

        /// <summary>
        /// Replies for other task types are skipped. After the type comes the current count, then
        /// the total, except for offer tasks, which take their total from the TeamWantedRecommend
        /// config. The tip retires once the current count reaches or passes the total.
        /// </summary>
        void UpdateActivityTipText(object[] args)
        {
            VarList data = args[0] as VarList;
            int index = (int)args[1];
            int type = data.GetInt32(index++);
            if(type != UtilTools.IntParse(tipData.Args,0)){
                return;
            }
            int nValue = data.GetInt32(index++);
            int totalNum = 0;
            if (type == (int)TaskType.Type.QUEST_TYPE_OFFER)
            {
                totalNum = GameConfigManager.GetIntVal("TeamWantedRecommend"); 
            }
            else
            {
                totalNum = data.GetInt32(index++);
            }
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), nValue, totalNum);
            this.taskObj.gameObject.SetActive(true);
            if (nValue >= totalNum)
            {
                this.DestoryActivityTip();
            }    
        }

        /// <summary>
        /// The reply holds the used count, then the total. The text shows the remaining count
        /// first, so 1 used of 3 shows 2 and 3.
        /// </summary>
        void UpdateEscortCount(object[] args)
        {

            VarList data = args[0] as VarList;
            int index = (int)args[1];
            int usedNum = data.GetInt32(index++);
            int totalNum = data.GetInt32(index++);
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), totalNum - usedNum, totalNum);
            this.taskObj.gameObject.SetActive(true);
            if (totalNum - usedNum == totalNum)
            {
                this.DestoryActivityTip();
            } 
        }

        /// <summary>
        /// args[0] is an ArenaInfo. The row shows used against total challenges and retires when
        /// the two match.
        /// </summary>
        void ArenaInfoCallbac(object[] args)
        {
            CRoleObject.ArenaInfo arenaInfoRecord = (CRoleObject.ArenaInfo)args[0];
            this.text.text = string.Format(TextManager.GetString(tipData.TipString), arenaInfoRecord.challengeNumUsed, arenaInfoRecord.challengeNumTotel);
            this.taskObj.gameObject.SetActive(true);
            if (arenaInfoRecord.challengeNumUsed == arenaInfoRecord.challengeNumTotel)
            {
                this.DestoryActivityTip();
            }               
        }


        /// <summary>
        /// Destroys the row object. For activity tips, it also removes the subscription the
        /// constructor made for its CountType. With next true, the activity is reported complete to
        /// the role. tipData is cleared last, so a second call returns early and cannot unsubscribe
        /// or complete the activity twice.
        /// </summary>
        public void DestoryActivityTip(bool next = true)
        {
            if (this.taskObj != null && this.taskObj.gameObject != null)
            {
                UnityEngine.Object.Destroy(this.taskObj.gameObject);
            }
            if(tipData == null){
                return;
            }
            switch (this.tipData.CountType) {
            case 0://////////////////////////通用处理
                //任务类型
                ObjectManager.mRole.taskInfoCallBack.RemoveCalls(this.UpdateActivityTipText);
                break;
            case 1:
                UnRegistProp();
                break;
            case 2:
                ObjectManager.mRole.escortCountCallBack.RemoveCalls(this.UpdateEscortCount);
                break;
            case 3:
                ObjectManager.mRole.getArenaInfoCallback.RemoveCalls(this.ArenaInfoCallbac);
                break;
            case 4:
                BindPropManager.UnBindProp(ObjectManager.mRole,"WorshipTimes",this.WorshipPropCallBack);
                break;
            case 5:
                ObjectManager.mRole.guildDonateCallBack.RemoveCalls(OnGuildDonateState);
                break;
            case 6:
                ObjectManager.mRole.cloneSceneRecordData.OnRecordNewRowCallBackDelegate -= UpdateCloneSceneTimes;
                break;
            default:
                break;
            }
            if (next)
            {
                ObjectManager.mRole.CompleteActivity(this.tipData);
            }
            tipData = null;
        }

        /// <summary>
        /// Accepts only camp-type replies. Used and total are stored as, for example, "2/5" in
        /// borderdailyCount, and the row is then re-rendered from the current record.
        /// </summary>
        void OnCampTaskInfoCallBack(params object[] args)
        {
            VarList data = args[0] as VarList;
            int index = (int)args[1];
            int type = data.GetInt32(index++);
            if (type != (int)TaskType.Type.QUEST_TYPE_CAMP)
            {
                return;
            }
            int usedNum = data.GetInt32(index++);
            int totalNum = data.GetInt32(index++);
            this.borderdailyCount = UtilTools.StringBuilder(usedNum, "/", totalNum);
            this.OnRefresh(this._taskRecordNo);
        }

        /// <summary>
        /// A comma-separated string yields its second field; otherwise the whole string is parsed.
        /// For example, "10,3" gives 3 and "7" gives 7.
        /// </summary>
        int GetProgressNum(string progressString)
        {
            string[] numStrArr = progressString.Split(',');
            int progressNum = 0;
            if (numStrArr.Length >= 2)
            {
                progressNum = UtilTools.IntParse(numStrArr[1]);
            }
            else
            {
                progressNum = UtilTools.IntParse(numStrArr[0]);
            }
            return progressNum;
        }

        /// <summary>
        /// Activity rows and rows without a template ignore clicks. For any task that is not a
        /// guild task, a click inside the guild station asks for confirmation. On OK it runs the
        /// transfer slider that leaves the station, and the task is not started.
        /// </summary>
        public void OnClick()
        {
            if(task == null || isActivityGuide)
            {
                return;
            }

            
            
            if (task.Type != (int)TaskType.Type.QUEST_TYPE_GUILD && GameSceneManager.bStationScene)
            {
                SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("GUildInfoPanel_LeaveStation"), PromptType.Style.CANCEL_OK, (data) =>
                {
                    if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerMainPanel != null)
                    {
                        ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(()=>{ MessageHandler.OnLogicLeaveGuildStation();}, true, 2f);
                    }
                });
                return;
            }
            // The description key is SimpleDesc at stage 0 and SimpleDesc, an underscore and the
            // stage number otherwise, for example "_2" at stage 2. StartTask follows the link
            // value read from that string.
            string url = UtilTools.GetUrlValue(TaskManager.GetString(this._taskRecordNo.taskStage == 0 ? this.task.SimpleDesc : UtilTools.StringBuilder(this.task.SimpleDesc, "_", this._taskRecordNo.taskStage)));
            ObjectManager.mRole.StartTask(url, this._taskRecordNo.taskNo, (TaskStages)this._taskRecordNo.taskStage);
        }

        /// <summary>
        /// Replaces every listener on the row's button, including the OnClick wired in the
        /// constructor.
        /// </summary>
        public void ChangeBtnAction(UnityEngine.Events.UnityAction action)
        {
            text.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
            text.transform.parent.GetComponent<Button>().onClick.AddListener(action);
        }

        /// <summary>
        /// Stores the record and rebuilds the row text; activity rows are left untouched. The
        /// description key follows the same stage rule as OnClick.
        /// </summary>
        public void OnRefresh(TaskRecordItem data)
        {
            if (this.isActivityGuide)
            {
                return;
            }
            this._taskRecordNo = data;
            if (this.task != null)
            {
                string url = TaskManager.GetString(this._taskRecordNo.taskStage == 0 ? this.task.SimpleDesc : UtilTools.StringBuilder(this.task.SimpleDesc,"_", this._taskRecordNo.taskStage));
                // On completion or cancel, the row's countdown timer, keyed by FastTaskInfo plus
                // the task ID, is stopped and its label hidden. The panel's guide action for this
                // task is redirected to DoTask.
                if (this._taskRecordNo.taskStage == (int)TaskStages.TASK_COMPLETE || this._taskRecordNo.taskStage == (int)TaskStages.TASK_CANCEL)
                {
                    TimerManager.Destroy(UtilTools.StringBuilder("FastTaskInfo", this.task.ID));
                    this.countDownText.gameObject.SetActive(false);
                    PlayerMainPanel playerMain = UIManager.GetPanelScript<PlayerMainPanel>();
                    if(playerMain != null)
                    {
                        playerMain.ChangeTaskGuideAction(data.taskNo.ToString(), () =>
                        {
                            ObjectManager.mRole.DoTask(data.taskNo);
                        });
                    }
                }
                string title = TaskManager.GetString(this.task.Title);
                // The completion effect plays only when the key changes, the effect node is
                // visible in the hierarchy and the task's isShow is 0.
                if (string.IsNullOrEmpty(this.lastString) || !this.lastString.Equals(url))
                {
                    if (this.effectNode.gameObject.activeInHierarchy && this.task.isShow == 0)
                    {
                        if (this.EUI_Mission_Complete01 == null)
                        {
                            // The effect asset is loaded once, asynchronously. Later changes reuse
                            // the cached object through PlayerEffect.
                            Instance.Get<EffectControl>().LoadEffectAsset("EUI_Mission_Complete01", this.PlayerEffect);
                        }
                        else
                        {
                            this.PlayerEffect(this.EUI_Mission_Complete01);
                        }
                    }
                }
                // For counted task types, {0} is the title and {1} is that type's count string.
                // When the text has a {2} slot, current and total progress are added. Literal
                // backslash-n sequences become real line breaks.
                if (this.task.Type == (int)TaskType.Type.QUEST_TYPE_GUILD)
                {
                    //帮会日常任务
                    if (url.Contains("{2}"))
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.guildDailyCount, GetProgressNum(this._taskRecordNo.curProgress), GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                    }
                    else
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.guildDailyCount).Replace("\\n", "\n");
                    }
                }
                else if(this.task.Type == (int)TaskType.Type.QUEST_TYPE_DAILY)
                {
                    //日常任务
                    if (url.Contains("{2}"))
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.dailyCount, GetProgressNum(this._taskRecordNo.curProgress), GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                    }
                    else
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.dailyCount).Replace("\\n", "\n");      
                    }
                }
                else if(this.task.Type == (int)TaskType.Type.QUEST_TYPE_OFFER)
                {
                    //商会任务
                    if (url.Contains("{2}"))
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.offerCount, GetProgressNum(this._taskRecordNo.curProgress), GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                    }
                    else
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.offerCount).Replace("\\n", "\n");
                    }
                }else if (this.task.Type == (int)TaskType.Type.QUEST_TYPE_CAMP)
                {
                    //阵营战
                    if (url.Contains("{2}"))
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.borderdailyCount, GetProgressNum(this._taskRecordNo.curProgress), GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.borderdailyCount, GetProgressNum(this._taskRecordNo.curProgress), GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                    }
                    else
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, this.borderdailyCount).Replace("\\n", "\n");
                    }
                }
                else
                {
                    //其他任务类型
                    if (url.Contains("{1}"))
                    {
                        // For other types, {1} and {2} carry progress. Level criteria show Count
                        // times UIShowLevelTimes instead of the record's current progress.
                        int progressValue = this.task.CriteriaType == (int)CriteriaType.CRITERIA_LEVEL ? this.task.Count * UIHelp.UIShowLevelTimes : GetProgressNum(this._taskRecordNo.curProgress);
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title, progressValue, GetProgressNum(this._taskRecordNo.totalProgress)).Replace("\\n", "\n");
                    }
                    else
                    {
                        this.text.text = string.Format(UtilTools.RemoveUrl(url), title).Replace("\\n", "\n"); 
                    }
                }
                // Saved after formatting, so the next refresh plays the effect only if the key
                // differs.
                this.lastString = url;
                if (isMainTask)
                {
                    // After 0.05 seconds, the effect is rescaled to fit the row's new height.
                    TimerManager.AddDelayTimer("FitPar" + task.ID, 0.05f, OnFitParticle);
                    // Auto-runs the main task after MainTaskAutoTime when all of these hold: it is
                    // incomplete, it is flagged IsAuto, the role is ready, and the role's level is
                    // at or below MainTaskAutoLevel. The timer uses the fixed key AutoMainTask.
                    if (this._taskRecordNo.taskStage == (int)TaskStages.TASK_INCOMPLETE && task.IsAuto == 1 
                        && ObjectManager.mRole.IsRoleReady && ObjectManager.mRole.mLevel<= GameConfigManager.GetIntVal("MainTaskAutoLevel"))
                    {
                        TimerManager.AddDelayTimer("AutoMainTask", GameConfigManager.GetIntVal("MainTaskAutoTime"), args => { OnClickMainTask(args); }, text);
                    }
                }
            }
        }

        /// <summary>
        /// 主线任务自动执行
        /// </summary>
        private void OnClickMainTask(params object[] args)
        {
            // Clicks the row's button through the Text passed by the timer, so auto-run takes the
            // same path as a manual tap, including any action set by ChangeBtnAction.
            if (args.Length <= 0)
                return;
            Text text = args[0] as Text;
            if (text != null && text.transform.parent != null)
            {
                Button mainTaskBtn = text.transform.parent.GetComponent<Button>();
                if (mainTaskBtn != null && mainTaskBtn.onClick != null)
                    text.transform.parent.GetComponent<Button>().onClick.Invoke();
            }
        }

        /// <summary>
        /// Callback for the asynchronous load: it caches the effect, parents it under effectNode,
        /// shows it and plays a UI sound. It returns early if either object is missing.
        /// </summary>
        private void PlayerEffect(params object[] args)
        {
            this.EUI_Mission_Complete01 = args[0] as GameObject;
            if (this.EUI_Mission_Complete01 == null || this.effectNode == null)
            {
                return;
            }
            this.EUI_Mission_Complete01.transform.AttachTo(effectNode.transform);
            this.EUI_Mission_Complete01.SetActive(true);
            SoundControl.PlayUIAudio(116);
        }

        /// <summary>
        /// Scales the effect vertically by row height divided by 40, so a 60-unit row gives 1.5.
        /// Rows without mainTaskEffect return at once.
        /// </summary>
        public void OnFitParticle(object[] args)
        {
            if (mainTaskEffect == null)
                return;
            float heightScale = this.mainRectTransform.rect.height;
            heightScale /= 40f;
            mainTaskEffect.transform.localScale = new Vector3(1, heightScale, 1);
        }
    }
}
