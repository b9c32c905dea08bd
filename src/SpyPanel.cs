/*
 * Shows the player's spy quest for today: its art, star level, description, rewards, remaining
 * count, refresh prices and the quest offered tomorrow. Opening or refreshing hides the panel and
 * requests spy quest details. The panel becomes visible only when the role's task-info callback
 * delivers a VarList whose first value read is the spy quest type. InitOpenTaskInfo then reads the
 * remaining values in a fixed order and fills the controls, and the refresh buttons lead through
 * confirmation boxes to a money check and a refresh request. OnClose removes the task-info and
 * reward callbacks registered in OnInit and returns the pooled reward items.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using Common;

public class SpyPanel : PanelLogic {
    public enum SpyRewardStates
    {
        SPY_REWARD_STATE_NONE = 0,
        SPY_REWARD_STATE_CAN_RECEIVE = 1,
        SPY_REWARD_STATE_RECEIVED = 2,
    }
    #region 控件绑定变量
    private Button mbtnClosed = null;
    private Image imgTask = null;
    private Text mlblDec = null;
    private Text mlblOpenDate = null;
    private Text mlblTaskName = null;
    private Text mlblTaskNum = null;
    /// <summary>
    /// One star object per level, found at StarPanel/BG0 to BG4; spyStar decides how many are
    /// active.
    /// </summary>
    private GameObject[] mTaskStar = new GameObject[5];
    private Button mbtnAcceptTask = null;
    private Text mlblAcceptTask = null;
    private Button mbtnFastRefresh = null;
    private Button mbtnRefresh = null;
    private ScrollRect mScrollRectAward = null;
    /// <summary>
    /// Pooled reward item objects created by InitAwards; ClearRewards returns them to the pool and
    /// empties the list.
    /// </summary>
    private List<GameObject> rewardItemList = new List<GameObject>();
    /// <summary>
    /// Set only when the role already holds a spy-type task record with a template; otherwise the
    /// previous value stays and is still sent with refresh requests.
    /// </summary>
    private int mTaskId = 0;
    /// <summary>
    /// The last SpyType read from the role data, compared before and after each update in
    /// OnTaskInfoCallBack.
    /// </summary>
    private int spyType = 0;
    private Text lblNextSpy;
    private GameObject noTask;
    #endregion

    /// <summary>
    /// Refresh prices from the server message: the currency type and the costs of normal and fast
    /// refresh, read in InitOpenTaskInfo and used by RefreshSingleLv.
    /// </summary>
    private MoneyRecordData.CapitalType curCapitalType;
    private int capitalNum;
    private int fastCapitalNum;
    
    public SpyPanel() : base("SpyPanel") { }

    protected override void OnInit() {
        base.OnInit();
        lblNextSpy = Extensions.FindChild<Text>(gameObject, "BG/Right/ActivityTomorrowContent");
        mlblTaskName = Extensions.FindChild<Text>(gameObject, "BG/TaskItem/TaskName");
        mlblDec = Extensions.FindChild<Text>(gameObject, "BG/TaskItem/IntroduceDetail");
        imgTask = Extensions.FindChild<Image>(gameObject, "BG/TaskItem/BG");
        mlblOpenDate = Extensions.FindChild<Text>(gameObject, "BG/Right/ActivityTime");
        for(int i = 0; i < mTaskStar.Length; ++i) {
            mTaskStar[i] = Extensions.FindChild(gameObject, string.Format("BG/TaskItem/StarPanel/BG{0}/Star", i));
        }
        mlblTaskNum = Extensions.FindChild<Text>(gameObject, "BG/Bottom/TaskNum");
        mbtnAcceptTask = Extensions.FindChild<Button>(gameObject, "BG/Bottom/AcceptBtn");
        mlblAcceptTask = Extensions.FindChild<Text>(gameObject, "BG/Bottom/AcceptBtn/Text");
        mbtnClosed = Extensions.FindChild<Button>(gameObject, "CloseBtn");

        mbtnFastRefresh = Extensions.FindChild<Button>(gameObject, "BG/TaskItem/FastRefreshBtn");
        mbtnRefresh = Extensions.FindChild<Button>(gameObject, "BG/TaskItem/RefreshBtn");

        mScrollRectAward = Extensions.FindChild<ScrollRect>(gameObject, "BG/TaskItem/AwardScrollView");
        noTask = Extensions.FindChild(gameObject, "BG/Bottom/None");
        BindButtons();
        // Subscribed here and removed in OnClose. The reward callback is registered through a
        // zero-delay time trigger named Spy rather than at once.
        ObjectManager.mRole.taskInfoCallBack.AppendCalls(OnTaskInfoCallBack);
        AsyncTrigger.CreateTimeTrigger("Spy", 0, (args)=>{
            ObjectManager.mRole.spyActiveRewardRecordData.RegistCallback(OnUpdateReward);
        });
    }

    protected override void OnOpen(params object[] showParams) {
        base.OnOpen(showParams);

        UIManager.SetJoyStickState(true);

        // The panel stays hidden until the details arrive; OnTaskInfoCallBack shows it and sets
        // the joystick state back to false.
        gameObject.SetActive(false);
        MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_SPY);
    }

    protected override void OnRefresh(params object[] showParams) {
        base.OnRefresh(showParams);
        UIManager.SetJoyStickState(true);

        gameObject.SetActive(false);
        MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_SPY);
    }
   

    protected override void OnClose(bool pushSelf = true) {
        base.OnClose(pushSelf);
        if (null != ObjectManager.mRole) {
            ObjectManager.mRole.taskInfoCallBack.RemoveCalls( OnTaskInfoCallBack );
            ObjectManager.mRole.spyActiveRewardRecordData.UnRegistCallback(OnUpdateReward);
        }
        ClearRewards();
    }

    #region 绑定按钮
    private void BindButtons() {
        BindButton(mbtnClosed, () => { HideSelf(); });

        BindButton(mbtnAcceptTask, () => {
            // Sends the accept request, then closes this panel and also the activity panel if one
            // is open.
            MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_SPY);
            HideSelf();
            if(UIManager.HasPanel<ActivityPanel>()) {
                UIManager.GetPanelScript<ActivityPanel>().HideSelf();
            }
        });
    }
    #endregion

    private void OnUpdateReward(RecordMode mode,int key, SpyActiveRewardRecordItem item)
    {
        InitActiveInfo();
    }

    #region 消息
    private void OnTaskInfoCallBack(params object[] args) {
        if(args == null)
            return;
        // Expects args[0] to be the message VarList and args[1] the int index where reading
        // starts; the index is moved past the quest type before it is handed on.
        VarList varValue = args[0] as VarList;
        if(null == varValue)
            return;
        int queryIndex = (int)args[1];
        int questType = varValue.GetInt32(queryIndex++);
        if(questType != (int)TaskType.Type.QUEST_TYPE_SPY)
            return;
        // spyType is overwritten from the role property; if it changed, the panel is shown again
        // through OnInitTaskInfo, otherwise it is shown and redrawn through OnUpdateTaskInfo.
        int tempType = spyType;
        ObjectManager.mRole.mDataObject.QueryPropInt("SpyType", ref spyType);
        if(tempType == spyType) {
            OnUpdateTaskInfo(varValue, queryIndex);
        }
        else {
            OnInitTaskInfo(varValue, queryIndex);
        }
    }

    private void OnInitTaskInfo(VarList list, int index) {
        UIManager.SetJoyStickState(false);
        gameObject.SetActive(true);
        // Each template of the role's nation whose criteriaTypeList equals spyType is drawn, and
        // each one overwrites the same controls, so when several match, the last one wins.
        TplSpyTaskInfo[] spyTaskInfos = TemplateManager.GetTemplateData<SpyTaskInfoData>().GetSpyTaskInfoByNation(ObjectManager.mRole.Nation);
        
        for(int i = 0; i < spyTaskInfos.Length; ++i) {
            if(spyTaskInfos[i].criteriaTypeList == spyType) {
                InitOpenTaskInfo(spyTaskInfos[i], list, index);
            }
        }
    }

    private void OnUpdateTaskInfo(VarList list,int index)
    {
        UIManager.SetJoyStickState(false);
        gameObject.SetActive(true);
        // Same steps as OnInitTaskInfo.
        TplSpyTaskInfo[] spyTaskInfos = TemplateManager.GetTemplateData<SpyTaskInfoData>().GetSpyTaskInfoByNation(ObjectManager.mRole.Nation);

        for (int i = 0; i < spyTaskInfos.Length; ++i)
        {
            if (spyTaskInfos[i].criteriaTypeList == spyType)
            {
                InitOpenTaskInfo(spyTaskInfos[i], list, index);
            }
        }
    }
    #endregion

    #region 正常任务初始化
    private void InitOpenTaskInfo(TplSpyTaskInfo taskInfo,VarList list,int index) {

        BindImage(imgTask, string.Format("{0}{1}", ResourceDefine.UITexPath, taskInfo.taskBg));
        imgTask.gameObject.SetActive(true);

        // A recorded task of this criteria type with a known template means a spy task is in
        // progress: accept and both refresh buttons are disabled and the label reads as doing.
        List<TaskRecordItem> recordItems = ObjectManager.mRole.taskRecordData.GetCriteriaTypeTasks((TaskType.SubType)taskInfo.criteriaTypeList);
        if(recordItems.Count > 0 && TemplateManager.GetTemplateData<TaskData>().HasTemplate(recordItems[0].taskNo)) {
            mTaskId = recordItems[0].taskNo;
            mbtnAcceptTask.interactable = false;
            mlblAcceptTask.text = TextManager.GetString("SpyPanel_Doing");

            mbtnRefresh.interactable = false;
            mbtnFastRefresh.interactable = false;
        }
        else {
            mlblAcceptTask.text = TextManager.GetString("SpyPanel_Accept");
            mbtnAcceptTask.interactable = true;

            mbtnRefresh.interactable = true;
            mbtnFastRefresh.interactable = true;
        }

        //可以消耗的任务数量
        int canSpyNum = list.GetInt32(index++);
        //已完成任务数量
        int spyTaskNum = list.GetInt32(index++);
        // Shows the remaining and done counts in the localized format; when the two are equal, the
        // max tip below replaces this text.
        mlblTaskNum.text = string.Format(TextManager.GetUIString("SpyPanel_TodaySurplus"), canSpyNum, spyTaskNum);

        //显示刷新任务等级需要的钱
        InitActiveInfo();
        // Continues the fixed read order after the two counts: currency type, normal price, fast
        // price, then the star level at the next read. Each read advances index, so the message
        // must follow this order or every later value shifts.
        curCapitalType = (MoneyRecordData.CapitalType)list.GetInt32(index++);
        capitalNum = list.GetInt32(index++);
        fastCapitalNum = list.GetInt32(index++);
        var content = string.Empty;
        var fastContent = string.Empty;
        // The price prompts are filled only for silver; for any other currency both prompt texts
        // stay empty.
        if (curCapitalType == MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER)//银两
        {
            content = string.Format(TextManager.GetString("SpyPanel_Tip1"), capitalNum);
            fastContent = string.Format(TextManager.GetString("SpyPanel_Tip1"), fastCapitalNum);
        }

        int spyStar = list.GetInt32(index++);
        for (int i = 0; i < mTaskStar.Length; ++i) {
            // Example: spyStar 3 turns on stars 0, 1 and 2 and hides 3 and 4; values of 5 or more
            // show all five.
            mTaskStar[i].SetActive((i < spyStar));
        }

        // Refresh handlers are bound only while some of today's count remains; the lambdas capture
        // this call's spyStar and prompt texts.
        if(spyTaskNum != canSpyNum) {
            BindButton(mbtnFastRefresh,()=> {
                #region 替代
                RefreshTaskLv(spyStar,fastContent,2);
                #endregion

            }, UIBase.ButtonAniType.none);
            BindButton(mbtnRefresh, ()=> {
                #region 替代
                RefreshTaskLv(spyStar,content,1);
                #endregion
            }, UIBase.ButtonAniType.none);

            mbtnAcceptTask.gameObject.SetActive(true);
            noTask.SetActive(false);
        }
        else {
            // All quests are used: refresh is disabled, the accept button is hidden and the
            // no-task marker is shown.
            mbtnFastRefresh.interactable = false;
            mbtnRefresh.interactable = false;
            mlblTaskNum.text = TextManager.GetString("SpyPanel_MaxTip");
            mbtnAcceptTask.gameObject.SetActive(false);
            noTask.SetActive(true);
        }

        // Picks the task template whose star level equals the current spyStar and that fits the
        // role's level; if none fits, the name, description, date and rewards keep their previous
        // contents.
        Task task = GetDetailInfo(taskInfo,spyStar);

        if(null != task) {
            mlblTaskName.text = TaskManager.GetString(task.Title);
            mlblDec.text = task.GetDesc();
            mlblOpenDate.text = GetOpenDate(taskInfo.day);
            InitAwards(task.AwardID, mScrollRectAward.content);
        }

        TplSpyTaskInfo[] taskInfos = TemplateManager.GetTemplateData<SpyTaskInfoData>().GetSpyTaskInfoByNation(ObjectManager.mRole.Nation);
        for(int i = 0; i < taskInfos.Length; ++i) {
            // Computes tomorrow as a DayOfWeek, where Sunday is 0 and Saturday 6: Saturday wraps
            // to Sunday and any other day adds one, so Friday 5 gives 6.
            DayOfWeek nowDay = UtilTools.GetLocalDataTime().DayOfWeek;
            if(nowDay == DayOfWeek.Saturday)
                nowDay = DayOfWeek.Sunday;
            else nowDay+= 1;

            // Day lists are comma-separated integers in that numbering, and int.Parse throws on
            // anything else. The break leaves only the inner loop, so when several templates match
            // tomorrow the label shows the one-star task of the last match; with no match the
            // label keeps its old text.
            string[] nextDay = taskInfos[i].day.Split(',');
            for(int j = 0; j < nextDay.Length; ++j) {
                if((int)nowDay == int.Parse(nextDay[j])) { 
                    Task nextTask = GetDetailInfo(taskInfos[i],1);
                    if(null != nextTask) {
                        lblNextSpy.text = TaskManager.GetString(nextTask.Title);
                    }
                    break;
                }
            }
        }

    }

    /// <summary>
    /// lv 1 is the normal refresh and 2 the fast one; at five stars an extra confirmation is shown
    /// before the price prompt.
    /// </summary>
    private void RefreshTaskLv(int spyStar, string content,int lv) {
        if(spyStar == 5) {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("SpyPanel_Tip3"), PromptType.Style.CANCEL_OK, (data1) => { RefreshSingleLv(content, lv); });
        }
        else
            RefreshSingleLv(content,lv);
    }

    private void RefreshSingleLv(string content, int lv) {

        SystemPrompt.ShowMsgBox(string.Empty, content, PromptType.Style.CANCEL_OK, (data) => {
            bool canRefresh = false;
      
            if (lv == 1)
            {
                // HaveEnoughMoney receives a callback that sends the same refresh request;
                // separately, a true result sends the request here at once. An lv other than 1 or
                // 2 sends nothing.
                canRefresh = ObjectManager.mRole.HaveEnoughMoney(curCapitalType, capitalNum, true, () => {
                    MessageHandler.OnLogicRefreshTask(TaskType.Type.QUEST_TYPE_SPY, lv, (int)ObjectManager.mRole.Camp, mTaskId);
                });
            }
            else if (lv == 2)
            {
                canRefresh = ObjectManager.mRole.HaveEnoughMoney(curCapitalType, fastCapitalNum, true, () => {
                    MessageHandler.OnLogicRefreshTask(TaskType.Type.QUEST_TYPE_SPY, lv, (int)ObjectManager.mRole.Camp, mTaskId);
                });
                
            }
            if(canRefresh)
            {
                MessageHandler.OnLogicRefreshTask(TaskType.Type.QUEST_TYPE_SPY, lv, (int) ObjectManager.mRole.Camp, mTaskId);
            }
            
            
        });
    }

    //根据日期返回开启文字
    private string GetOpenDate(string dateStr) {
        string date = string.Empty;
        // Example: "1,3" builds the texts for keys SpyPanel_1 and SpyPanel_3, joins them with a
        // comma, then inserts them into the SpyPanel_OpenTip format.
        string[] dateStrs = dateStr.Split(',');
        for(int i = 0; i < dateStrs.Length; ++i) {
            date += TextManager.GetString(string.Format("SpyPanel_{0}", dateStrs[i]));
            if(i != dateStrs.Length - 1) {
                date += ",";
            }
        }
        return string.Format(TextManager.GetString("SpyPanel_OpenTip"), date);
    }

    private void InitAwards(string awardId, Transform awardParent) {
        // Earlier reward items are recycled first, so repeated redraws do not pile up entries
        // under the scroll content.
        ClearRewards();
        Award award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(awardId);
        List<PackDataViewBaseItem> mItems;
        // With an activity running and activityNum 2, the ActivityRadio ratio from the config is
        // applied, then reset to 1 for every non-capital item, so only currency rewards are
        // multiplied.
        if(ObjectManager.mRole.activtiyTime != 0 && ObjectManager.mRole.activityNum == 2) {
            mItems = AwardManager.ConvertToList(award,true,GameConfigManager.GetFloatVal("ActivityRadio"));
            for(int i = 0; i < mItems.Count; ++i) {
                if(mItems[i].itemInfo.itemType != ItemInfoType.Capital) {
                    mItems[i].ratio = 1.0f;
                }
            }
        }
        else
            mItems = AwardManager.ConvertToList(award, true);

        foreach (var info in mItems)
        {
            var temp = info;
            NormalItem normalItem =
                UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.itemInfo = temp.itemInfo;
            param.num = temp.StackNumber;
            param.showTip = true;
            param.ratio = temp.ratio;
            normalItem.Open(param);
            // Parents the pooled item under the scroll view content and records it for later
            // recycling.
            normalItem.transform.AttachTo(awardParent, true);
            rewardItemList.Add(normalItem.gameObject);
        }
    }

    private void InitActiveInfo() {
    }

    private void ClearRewards() {
        for(int i = 0; i < rewardItemList.Count; ++i) {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, rewardItemList[i]);
        }
        rewardItemList.Clear();
    }
    #endregion

    private Task GetDetailInfo(TplSpyTaskInfo taskInfo,int star) {
        // Returns the first id in the comma list whose template exists, whose
        // AcceptLevel..MaxLevel range includes the role's level, and whose star equals star. For
        // example, ids "10,11" at role level 30 return 11 if 10 requires level 40. Returns null
        // when TaskID is empty or nothing fits.
        if(!string.IsNullOrEmpty(taskInfo.TaskID)) {
            string[] ids = taskInfo.TaskID.Split(',');
            for(int i = 0; i < ids.Length; ++i) {
                //判断等级开启数
                Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(int.Parse(ids[i]));
                if(null != task && ObjectManager.mRole.mLevel >= task.AcceptLevel 
                    && ObjectManager.mRole.mLevel <= task.MaxLevel && task.TaskStar == star) {
                    return task;
                }
            }
        }

        return null;
    }
}
