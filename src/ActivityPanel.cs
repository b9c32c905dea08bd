/*
 * A Unity UI panel with three areas that share one root object: a tabbed activity list drawn
 * through a recycling loop scroll, a weekly calendar, and a boss list. OnInit looks up the child
 * objects, builds the four tab actions, and runs InitCalendar and InitBossPanel. OnOpen creates
 * the item pools, draws the activity degree markers, and runs the tab action picked by the first
 * show parameter. It also registers the custom-message listener, the DailyActivityValue binding
 * and the activity record delegate, and both OnClose and OnHide remove them again. Boss countdowns
 * read expiry times that ActivityBossCallBack stores in bossRemainTimeDic, and they run as timers
 * whose keys start with "ActivityBoss_".
 */
using Galletro.Client.Core;
using Galletro.Client.Logic;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using Galletro.Client.Core.Util;

/// <summary>
/// Panel logic for the activity window; all three areas are set up in OnInit, so that must run
/// before any tab action or OnOpen.
/// </summary>
public class ActivityPanel : PanelLogic
{
    /// <summary>
    /// Tab button for the personal boss list; clicking it moves the selectType highlight onto this
    /// button.
    /// </summary>
    private Button personalBtn;
    /// <summary>
    /// Tab button for the outside boss list; clicking it builds one floor button per floor under
    /// btnContainer.
    /// </summary>
    private Button outBossBtn;
    private Button worldBossBtn;
    private GameObject bossItem;
    /// <summary>
    /// Parent under which ShowBossInfo places each cloned bossItem entry.
    /// </summary>
    private Transform bossItemContaienr;
    private Transform btnContainer;
    /// <summary>
    /// Inactive template that ClickOutBossBtn clones into a floor button.
    /// </summary>
    private GameObject btnPrefab;
    private GameObject activityPanel;
    private GameObject bossPanel;
    /// <summary>
    /// Floor buttons currently under btnContainer, in floor order, so btnList[floor - 1] is the
    /// button for that floor.
    /// </summary>
    private List<GameObject> btnList;
    /// <summary>
    /// Boss entries drawn by ShowBossInfo; RecycleBossItem destroys them all before each redraw.
    /// </summary>
    private List<GameObject> bossItemList;
    private Transform selectType;
    private Transform selectTypeOutBoss;
    /// <summary>
    /// Highlight that sits under the selected floor button; it must be moved off a floor button
    /// before that button is destroyed.
    /// </summary>
    private Transform selectSubType;
    /// <summary>
    /// Maps a boss ID string to the whole second of Time.realtimeSinceStartup at which its refresh
    /// is due.
    /// </summary>
    private Dictionary<string, int> bossRemainTimeDic;

    public ActivityPanel(string name) : base("ActivityPanel")
    {
    }

    #region Boss管理

    /// <summary>
    /// Creates the boss lists and dictionary and binds the two boss tab buttons; OnInit must call
    /// it before any tab action reads activityPanel or bossPanel.
    /// </summary>
    private void InitBossPanel()
    {
        bossRemainTimeDic = new Dictionary<string, int>();
        bossItemList = new List<GameObject>();
        btnList = new List<GameObject>();
        bossItem = gameObject.FindChild("bossItem");
        bossItemContaienr = gameObject.FindChild<Transform>("bossItemContaienr");
        activityPanel = gameObject.FindChild("activityPanel");
        bossPanel = gameObject.FindChild("bossPanel");
        personalBtn = gameObject.FindChild<Button>("personalBtn");
        outBossBtn = gameObject.FindChild<Button>("outBossBtn");
        btnPrefab = gameObject.FindChild("btnPrefab");
        btnContainer = gameObject.FindChild<Transform>("btnContainer");
        selectType = gameObject.FindChild<Transform>("SelectFriend");
        selectTypeOutBoss = gameObject.FindChild<Transform>("SelectTypeOutBoss");
        selectSubType = gameObject.FindChild<Transform>("SelectedTabImage");

        // The personal button uses the shake animation while the outside-boss button uses none.
        BindButton(
            personalBtn,
            () => { ClickPersonalBossBtn(); },
            UIBase.ButtonAniType.shake
            );
        BindButton(
            outBossBtn,
            () => { ClickOutBossBtn(); },
            UIBase.ButtonAniType.none
            );
    }

    /// <summary>
    /// Switches the boss area to the personal list by clearing the floor buttons and showing the
    /// personal highlight.
    /// </summary>
    private void ClickPersonalBossBtn()
    {
        // Moves the floor highlight to the panel root first, because RecycleBtnList destroys the
        // floor button that may still parent it.
        Extensions.AttachTo(selectSubType, transform);
        RecycleBtnList();
        selectType.gameObject.SetActive(true);
        selectTypeOutBoss.gameObject.SetActive(false);
        selectSubType.gameObject.SetActive(false);
        Extensions.AttachTo(selectType, personalBtn.transform);
        // Makes the highlight the first sibling, so UGUI draws it behind the button's own
        // graphics.
        selectType.SetAsFirstSibling();

        ShowBossTypeInfo(3);
    }

    /// <summary>
    /// Rebuilds five floor buttons, labels each one with the scene of its floor's first boss, and
    /// then selects floor 1.
    /// </summary>
    private void ClickOutBossBtn()
    {
        selectType.gameObject.SetActive(false);
        selectTypeOutBoss.gameObject.SetActive(true);

        RecycleBtnList();

        // The floor count is fixed at 5 here, independent of how many floors the boss data holds.
        for (int i = 1; i <= 5; i++)
        {
            GameObject obj = Instantiate(btnPrefab);
            obj.SetActive(true);
            obj.transform.AttachTo(btnContainer);
            Button btn = obj.GetComponent<Button>();
            // The loop counter is copied into a local so that each click handler keeps its own
            // floor; floor 3, for example, shows floor 3 and highlights btnList[2].
            int floor = i;
            BindButton(btn, () =>
            {
                ShowBossTypeInfo(1, floor);
                selectSubType.gameObject.SetActive(true);
                Extensions.AttachTo(selectSubType, btnList[floor - 1].transform);
                selectSubType.SetAsFirstSibling();
            }, UIBase.ButtonAniType.shake);
            Text title = obj.FindChild<Text>("SublistText");
            // Indexes [0] of the floor's boss list, so every floor from 1 to 5 needs at least one
            // boss for this label.
            title.text = MapConfigManager.GetNationNameAndSceneNameBySceneId(TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList(1, floor)[0].SceneID);
            btnList.Add(obj);
        }

        //默认第1层
        ShowBossTypeInfo(1, 1);
        selectSubType.gameObject.SetActive(true);
        Extensions.AttachTo(selectSubType, btnList[0].transform);
        selectSubType.SetAsFirstSibling();
    }

    /// <summary>
    /// Runs when the boss tab is toggled: it shows the personal list, attaches the boss callback,
    /// and then asks the server for boss info.
    /// </summary>
    private void OpenBossPanel()
    {
        ClickPersonalBossBtn();
        // The callback is attached before the query is sent, so a reply cannot arrive before the
        // handler is in place.
        WorldBossManager.ActivityPanelBossCallBack.AppendCalls(ActivityBossCallBack);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_BOSS_INFO);
    }

    /// <summary>
    /// Only fills bossRemainTimeDic; entries that are already drawn read the stored values the next
    /// time ShowBossInfo runs.
    /// </summary>
    private void ActivityBossCallBack(params object[] param)
    {
        VarList varList = (VarList)param[0];
        int index = 0;
        // Pre-increment skips slot 0, so the count is at slot 1 and each boss uses three slots
        // after it; with a count of 2 the bosses are read from slots 2–4 and 5–7.
        int bossCount = varList.GetInt32(++index);
        for (int i = 0; i < bossCount; i++)
        {
            string bossIndex = varList.GetWideStr(++index);
            int remainTime = varList.GetInt32(++index);
            int totalTime = varList.GetInt32(++index);
            // Stores an absolute expiry rather than seconds left: 120 seconds remaining at startup
            // time 1000 is stored as 1120. A repeated boss ID overwrites its earlier entry.
            bossRemainTimeDic[bossIndex] = remainTime + (int)Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Destroys every floor button and empties btnList, first moving selectSubType under bossPanel
    /// so the highlight survives.
    /// </summary>
    private void RecycleBtnList()
    {
        if (selectSubType != null)
        {
            Extensions.AttachTo(selectSubType, bossPanel.transform);
        }
        for (int i = 0; i < btnList.Count; i++)
        {
            Destroy(btnList[i]);
        }
        btnList.Clear();
    }

    /// <summary>
    /// Clears and redraws the boss entries for one type; a subType is used only for the outside
    /// list, and any other type draws nothing.
    /// </summary>
    private void ShowBossTypeInfo(int type, int subType = 0)
    {
        RecycleBossItem();
        // Stops the countdowns of the old entries so their timer callbacks no longer write into
        // Text objects that were just destroyed.
        TimerManager.ClearTimerWithPrefix("ActivityBoss_");
        if (type == (int)BossClientData.BossType.Outside)
        {
            List<BossClient> bossDataList = TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList(type, subType);
            for (int i = 0; i < bossDataList.Count; i++)
            {
                ShowBossInfo(bossDataList[i], type);
            }
        }
        else if (type == (int)BossClientData.BossType.Personal)
        {
            List<BossClient> bossDataList = TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList(type);
            for (int i = 0; i < bossDataList.Count; i++)
            {
                ShowBossInfo(bossDataList[i], type);
            }
        }
    }

    /// <summary>
    /// Clones one boss entry and fills its name, level, state, icon, place and go button; personal
    /// and outside bosses differ in state text and go action.
    /// </summary>
    private void ShowBossInfo(BossClient data, int type)
    {
        GameObject obj = Instantiate(bossItem);
        obj.SetActive(true);
        obj.transform.AttachTo(bossItemContaienr);
        Text bossName = obj.FindChild<Text>("bossName");
        bossName.text = TextManager.GetNameString(data.Name);
        GameObject lockObj = obj.FindChild("Limit");
        Text bossLevel = obj.FindChild<Text>("bossLevel");
        UIHelp.ShowLimitLevel(bossLevel, data.Level, false, "RecommondLevel");
        Text bossState = obj.FindChild<Text>("bossState");

        //个人boss
        if (type == (int)BossClientData.BossType.Personal)
        {
            //屏蔽锁定
            lockObj.SetActive(false);
            // A personal boss counts as killed when its repeat task is complete; the same check
            // later hides its go button.
            bossState.text = ObjectManager.mRole.questRepeatRecordData.TaskIsComplete(data.TaskID) == true ? TextManager.GetUIString("PersonalBossState_Kill") : TextManager.GetUIString("PersonalBossState_NoKill");
        }
        else if (type == (int)BossClientData.BossType.Outside)
        {
            // The lock marker shows when the role is more than 10 levels above the boss: role 45
            // against boss 30 gives 15 and shows it, while role 40 gives 10 and keeps it hidden.
            lockObj.SetActive(ObjectManager.mRole.mLevel - data.Level > 10);
            // Reads the entry the boss info reply filled for data.ID. A missing entry shows the
            // refresh state.
            int expireTime;
            // A stored expiry at or before the current whole second also falls through to the
            // refresh text.
            if (!bossRemainTimeDic.TryGetValue(data.ID, out expireTime) || expireTime - (int)Time.realtimeSinceStartup <= 0)
            {
                bossState.text = TextManager.GetUIString("BossRefreshState");
            }
            else
            {
                // The timer key is the "ActivityBoss_" prefix plus type and ID, so
                // ClearTimerWithPrefix in ShowBossTypeInfo and CloseBossPanel removes it. It
                // starts with the seconds left, for example 1120 − 1050 = 70.
                TimerManager.AddTimerCount("ActivityBoss_" + type + data.ID, bossRemainTimeDic[data.ID] - (int)Time.realtimeSinceStartup, (count, args) =>
                {
                    if (count > 0)
                    {
                        // While count is positive the seconds are shown in hour form; when it
                        // reaches zero the entry switches to the refresh text.
                        bossState.text = string.Format(TextManager.GetUIString("BossRefreshTime"), UtilTools.ConvertSecsToHours(count));
                    }
                    else
                    {
                        bossState.text = TextManager.GetUIString("BossRefreshState");
                    }
                });
            }
        }
        UGUISprite icon = obj.FindChild<UGUISprite>("bossIcon");
        icon.spriteName = data.IconPath;
        Text address = obj.FindChild<Text>("Address");
        address.text = MapConfigManager.GetNationNameAndSceneNameBySceneId(data.SceneID);
        Button goBtn = obj.FindChild<Button>("gotBtn");
        Text limitLevel = obj.FindChild<Text>("limitLevel");
        UIHelp.ShowLimitLevel(limitLevel, data.LimitLevel, false, "ActivityOpenLevel");
        // The level requirement text shows only while the role is below LimitLevel, which is the
        // same condition that blocks the go button.
        limitLevel.gameObject.SetActive(ObjectManager.mRole.mLevel < data.LimitLevel);
        Text goBtnText = goBtn.gameObject.FindChild<Text>("Text");
        goBtnText.text = TextManager.GetUIString("PromotePowerPanel_GoDo");
        //个人boss
        if (type == (int)BossClientData.BossType.Personal)
        {
            // A personal boss offers the go button only if its task is not complete and the role
            // meets LimitLevel.
            goBtn.gameObject.SetActive(!ObjectManager.mRole.questRepeatRecordData.TaskIsComplete(data.TaskID) && !(ObjectManager.mRole.mLevel < data.LimitLevel));
            BindButton(
            goBtn,
            () =>
            {
                // The level is checked again at click time, because the binding can outlive the
                // visibility check above.
                if (ObjectManager.mRole.mLevel < data.LimitLevel) return;
                // Paths to the boss's NPC position in its scene, and opens BossSoloPanel with this
                // boss's data once pathing completes.
                FindRoadTool.FindPath(data.SceneID.ToString(), UtilTools.ParseVector3(data.NPCPos), 2, () =>
                {
                    UIManager.CreatePanel<BossSoloPanel>(true, data);
                });
                // The panel hides right after pathing starts, not when pathing completes.
                HideSelf();
            },
            UIBase.ButtonAniType.shake
            );
        }
        else
        {
            BindButton(
            goBtn,
            () =>
            {
                if (ObjectManager.mRole.mLevel < data.LimitLevel) return;
                // Outside bosses path to bossPos and start hang-up on completion instead of
                // opening a panel.
                FindRoadTool.FindPath(data.SceneID.ToString(), data.bossPos, 2, () =>
                {
                  HangUpManager.SetHangUp();
                });
                HideSelf();
            },
            UIBase.ButtonAniType.shake
            );
            // For outside bosses the go button shows on level alone: a role at exactly LimitLevel
            // sees it.
            goBtn.gameObject.SetActive(ObjectManager.mRole.mLevel >= data.LimitLevel);
        }
        // Tracks the entry so that RecycleBossItem can destroy it on the next redraw.
        bossItemList.Add(obj);
    }

    /// <summary>
    /// Destroys every drawn boss entry and empties the list, so the next redraw starts from an
    /// empty container.
    /// </summary>
    public void RecycleBossItem()
    {
        for (int i = 0; i < bossItemList.Count; i++)
        {
            Destroy(bossItemList[i]);
        }
        bossItemList.Clear();
    }

    /// <summary>
    ///关闭世界boss面板的时候，清除定时器
    /// </summary>
    private void CloseBossPanel()
    {
        // Detaching the callback stops later boss replies from writing into bossRemainTimeDic;
        // both OnClose and OnHide call this method.
        WorldBossManager.ActivityPanelBossCallBack.RemoveCalls(ActivityBossCallBack);
        TimerManager.ClearTimerWithPrefix("ActivityBoss_");
    }
    #endregion

    #region 日程管理
    /// <summary>
    /// Week rows in the order ShowCalendar created them; the day-of-week selection indexes them
    /// directly.
    /// </summary>
    private List<GameObject> weekList;
    private Button closeCalendarBtn;
    private GameObject calendarPanel;
    private GameObject prefab;
    private GameObject acPrefab;
    private Transform selectCalendar;
    private Transform prefabContainer;
    /// <summary>
    /// Calendar template: each entry is one week row whose Ids list the activities shown in that
    /// row.
    /// </summary>
    private ActivityCalendarData data;
    private ActivityData acData;

    /// <summary>
    /// Finds the calendar objects, loads both templates, binds the open and close buttons, and
    /// builds the rows once per OnInit.
    /// </summary>
    private void InitCalendar()
    {
        weekList = new List<GameObject>();
        closeCalendarBtn = gameObject.FindChild<Button>("closeCalendarBtn");
        prefab = gameObject.FindChild("Week");
        acPrefab = gameObject.FindChild("acActivity");
        selectCalendar = gameObject.FindChild<Transform>("selectCalendar");
        prefabContainer = gameObject.FindChild<Transform>("prefabContainer");
        calendarPanel = gameObject.FindChild("Calendar");
        calendarBtn = gameObject.FindChild<Button>("calendarBtn");
        data = TemplateManager.GetTemplateData<ActivityCalendarData>();
        acData = TemplateManager.GetTemplateData<ActivityData>();
       
        // Closing the calendar also hides the whole activity panel, not just the calendar.
        BindButton(
            closeCalendarBtn,
            () =>
            {
                ShowCalendar(false);
                HideSelf();
            },
            UIBase.ButtonAniType.shake
            );
        BindButton(
            calendarBtn,
            () =>
            {
                ShowCalendar(true);
            },
            UIBase.ButtonAniType.shake
            );
        ShowCalendar();
    }

    /// <summary>
    /// Builds one row per calendar template entry with its activities, then moves the
    /// selectCalendar marker onto today's row.
    /// </summary>
    private void ShowCalendar()
    {
        // GetAll() is called on each pass and index; the loop assumes it returns the same array
        // each time.
        for (int i = 0; i < data.GetAll().Length; i++)
        {
            TplActivityCalendar tplData = data.GetAll()[i];
            GameObject week = Instantiate(prefab);
            //设置周名字
            week.SetActive(true);
            week.transform.AttachTo(prefabContainer);
            Text weekName = week.FindChild<Text>("TextNormal");
            weekName.text = TextManager.GetUIString("CampBattle_Week_" + tplData.ID);
            Transform container = week.FindChild<Transform>("acContainer");

            //添加每周活动
            for (int j = 0; j < tplData.Ids.Length; j++)
            {
                // The activity clone is attached before its template is checked, so an ID with no
                // Activity template leaves an item that keeps its prefab text and has no click
                // binding.
                GameObject activity = Instantiate(acPrefab);
                activity.SetActive(true);
                activity.transform.AttachTo(container);
                Activity acTplData = acData.GetTemplate(tplData.Ids[j]);
                if (acTplData == null) continue;
                Text acName = activity.FindChild<Text>("acName");
                acName.text = TextManager.GetUIString(acTplData.ActivityTitle);
                Text time = activity.FindChild<Text>("acTime");
                time.text = acTplData.CalendarTime;

                Button btn = activity.GetComponent<Button>();
                // Copying j keeps each click bound to its own ID; tplData is declared inside the
                // loop, so each closure sees its own row.
                int activityIndex = j;
                BindButton(
            btn,
            () =>
            {
                // A click looks up the role's current record for this activity ID and opens the
                // same detail popup that list items use.
                ShowActivityDes(ObjectManager.mRole.activityRecordData.GetValue(tplData.Ids[activityIndex]));
            },
            UIBase.ButtonAniType.shake
            );
            }
            weekList.Add(week);
        }
        // DayOfWeek counts Sunday as 0, while the rows run Monday first: Wednesday (3) selects
        // weekList[2] and Sunday selects weekList[6]. At least seven rows are needed.
        int weekIndex = (int)UtilTools.GetLocalDataTime().DayOfWeek;
        if (weekIndex == 0)
        {
            selectCalendar.AttachTo(weekList[6].transform);
        }
        else
        {
            selectCalendar.AttachTo(weekList[weekIndex - 1].transform);
        }
    }

    /// <summary>
    /// Shows or hides the calendar area; the null check covers calls made before InitCalendar has
    /// found it.
    /// </summary>
    public void ShowCalendar(bool b)
    {
        if (calendarPanel != null)
        {
            calendarPanel.SetActive(b);
        }
    }
    #endregion

    #region 活动管理

    private Text title;
    private Transform select;
    private List<GameObject> activityItemList;
    private GameObject prefabActivity;
    private GameObject showDesObj;
    private Button desCloseBtn;

    private GameObject awardTextObj;
    private int curSelectType;
    private Button calendarBtn;
    /// <summary>
    /// Tab actions returned by BindTab; OnOpen calls the entry picked by its first show parameter,
    /// or entry 0.
    /// </summary>
    private List<Action> actionList;
    private Button bgCloseBtn;
    private GameObject starPrefab;
    private GameObject tagPrefab;

    private LoopVerticalScrollRect mLoopScrollRect;
    private List<ActivityDegreeItem> degreeList;
    /// <summary>
    /// Records for the current tab, sorted by SortActivity; the loop scroll callback reads entries
    /// from this list by index.
    /// </summary>
    private List<ActivityRecordItem> list;

    /// <summary>
    /// Returns a scrolled-out item to the ActivityItem pool that OnInit creates.
    /// </summary>
    private static LoopScrollManager.DespawnCallBack despawnActivityItem = (item, index) =>
    {

        // 调用LoopScrollManager 中已经展示的sr的ReturnToPool
        UIManager.RecycleCommonUI<ActivityItem>(PoolManagerUtils.PoolKey.Prefab_ActivityItem, item.gameObject);

    };
    /// <summary>
    /// Takes an item from the same pool when the loop scroll needs another visible row.
    /// </summary>
    private static LoopScrollManager.SpawnCallBack spawnActivityItem = () => {

        // 调用LoopScrollManager 中没有展示sr的LoadPrefab
        return UIManager.LoadCommonUIs<ActivityItem>(PoolManagerUtils.PoolKey.Prefab_ActivityItem).gameObject;
    };
    /// <summary>
    /// Gates on the NightCity function check, the same test that InitCharacterTabDic gives the boss
    /// tab.
    /// </summary>
    private static ToggleTab.ToggleEnableAction ast = () => {

        return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.NightCity, true);
    };

    /// <summary>
    /// Tab indices 0–3; the first three values are passed as the type to GetActivityListByType.
    /// </summary>
    private enum ActivityTab
    {
        Daily,
        LimitTime,
        Camp,
        Boss,
    }

    // 活动在活动列表中的顺序
    public enum ActivityKind : int
    {
        /// <summary>
        /// ShowActivityDes compares these values with template activity IDs, as it does for
        /// PulishTask.
        /// </summary>
        ChallengScrete = 1,
        Escort = 2,
        OutSideBoss = 3,
        WorldBoss = 4,
        Spy = 5,
        Arnea = 6,
        EquipEnhance = 7,
        SkillUp = 8,
        Mount = 9,
        WuTemple = 10,
        GuildDonate = 11,
        EnemyChallenge = 12,
        GuildDrink = 13,
        DaillySecret = 14,
        SystemWanted = 15,
        PlayerWanted = 16,
        CampTask = 17,
        Melt = 18,
        KillEnemy = 19,
        ChallengPartner = 20,
        VisitPartner = 21,
        DailyTask = 22,
        PulishTask = 23,
        GuildTask = 24,
        TeamSecret = 25,
        GUILD_INVADED = 26, // 	(DAILY_ACTIVITY_TYPE) 公会入侵玩法
        BEHEAD = 27,   //斩魔
        DOUBLE_SCORE = 28, // 狼骑兵
        Worship = 29, // 膜拜 
        Tower = 30,  //千层塔
        BossInvade = 31, //超级世界boss
        NightCity = 32,
        DAILY_ACTIVITY_TYPE_PRACTICE_SCENE = 33,
        BossTrain = 34,
        DAILY_ACTIVITY_TYPE_ESCORT_ROB = 35,
    }
    #region EventCallBack

    /// <summary>
    /// Handles custom server messages; when the first value is 1, it opens the award panel for the
    /// activity degree whose ID follows.
    /// </summary>
    private void ActivityServerCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        // Post-increment reads slot 0 and then slot 1, unlike the pre-increment reading in
        // ActivityBossCallBack.
        if (args.GetInt32(index++) == 1)
        {
            int id = args.GetInt32(index++);
            ActivityDegreeRecordItem item = ObjectManager.mRole.activityDegreeRecordData.GetValue(id);
            // A degree record without activityDegree data opens no award panel.
            if (item.activityDegree != null)
            {
                var awardData = TemplateManager.GetTemplateData<AwardData>().GetTemplate(item.activityDegree.Award);
                List<PackDataViewBaseItem> list = AwardManager.ConvertToList(awardData, true, 1f);
                UIManager.CreatePanel<TaskAwardPanel>(true, list, TaskAwardPanel.AwardType.activity, true);
            }
        }

    }

    /// <summary>
    /// Runs when the role's DailyActivityValue changes, and updates the degree text and the
    /// progress bar.
    /// </summary>
    private void ActivityValueChangedCallBack(IGameSceneObject sceneObj)
    {
        int value = 0;
        sceneObj.QueryPropInt("DailyActivityValue", ref value);

        curDegree.text = value.ToString();
        // The bar fills as the value divided by the configured MaxValue: 60 of 120 gives 0.5.
        // Float division does not throw when maxValue is 0.
        progress.value = (float)value / (float)maxValue;
    }

    #endregion

    #region UIMethod



    /// <summary>
    /// Looks up the shared list, popup and detail objects and creates the ActivityItem pool; the
    /// tab actions, calendar and boss area are built at the end.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        degreeList = new List<ActivityDegreeItem>();
        activityItemList = new List<GameObject>();
        awardItemList = new List<GameObject>();
        tagPrefab = gameObject.FindChild("tagPrefab");
        starPrefab = gameObject.FindChild("starPrefab");
        showDesObj = gameObject.FindChild("PopUp");
        awardTextObj = gameObject.FindChild("Desc03");
        select = gameObject.FindChild<Transform>("Select");
        title = gameObject.FindChild<Text>("activityTitle");
        // int.Parse throws if the "MaxValue" config entry is not an integer, which stops the rest
        // of initialization.
        maxValue = int.Parse(GameConfigManager.GetConfigDataById("MaxValue"));
        activityDegreeItemContainer = gameObject.FindChild<Transform>("ActivityDegreeItemContainer");
        activityDegreeItem = gameObject.FindChild("ActivityDegreeItem");
        closeBtn = gameObject.FindChild<Button>("ClosedBtn");
        curDegree = gameObject.FindChild<Text>("curDegree");
        content = gameObject.FindChild<Text>("ActivityContent");
        awardDes = gameObject.FindChild<Text>("activityAwardDes");
        awardContainer = gameObject.FindChild<Transform>("awardContainer");
        progress = gameObject.FindChild<Slider>("Slider");
        activityContainer = gameObject.FindChild<Transform>("activityContainer");
        times = gameObject.FindChild<Text>("maxNum");
        addDegree = gameObject.FindChild<Text>("addDegree");
        openTime = gameObject.FindChild<Text>("Desc01");
        prefabActivity = gameObject.FindChild("ActivityItem");
        // The pool must exist before any tab action runs, because spawnActivityItem and
        // despawnActivityItem use it.
        UIManager.CreateUIPrefabPool<ActivityItem>(PoolManagerUtils.PoolKey.Prefab_ActivityItem, prefabActivity);
        // This is a static hook, so item clicks reach the panel instance that was initialized
        // last.
        ActivityItem.OnClickCallBack = ShowActivityDes;

        desCloseBtn = gameObject.FindChild<Button>("DesClosedBtn");
        bgCloseBtn = gameObject.FindChild<Button>("PopUp/Bg");
        goBtn = gameObject.FindChild<Button>("ActivityDesc/gotBtn");
        mLoopScrollRect = gameObject.FindChild<LoopVerticalScrollRect>("activityPanel/Scroll View");

        BindButton(
            closeBtn,
                    () =>
                    {
                        HideSelf();
                    },
            UIBase.ButtonAniType.shake
            );
        BindButton(
            desCloseBtn,
                    delegate ()
                    {
                        showDesObj.SetActive(false);
                    },
            UIBase.ButtonAniType.shake);
        BindButton(
            bgCloseBtn,
                    delegate ()
                    {
                        showDesObj.SetActive(false);
                    },
            UIBase.ButtonAniType.shake);
        // Tab 3 calls OpenBossPanel, which needs the buttons and lists that InitBossPanel creates;
        // OnOpen runs these actions only after OnInit.
        actionList = InitCharacterTabDic();
        InitCalendar();
        InitBossPanel();
    }

    /// <summary>
    /// Sets the panel up for one showing; each registration made here is undone in both OnClose and
    /// OnHide.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        // Star and tag pools are created on every open, because OnClose destroys them.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ActivityStar, starPrefab, false);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ActivityTag, tagPrefab, false);
        base.OnOpen(showParams);
        ShowActivityDegree();
        if (showParams.Length > 0)
        {
            // The first show parameter must be an int index into actionList; with four tabs, a
            // value outside 0–3 throws.
            actionList[(int)showParams[0]]();
        }
        else
        {
            actionList[0]();
        }
        // Listens for CMD_CUSTOMMSG only while the panel is shown; ActivityServerCallBack filters
        // these messages by their first value.
        Instance.Get<Game>().GetCore().SetMainCustomListener((int)Define.CMD.CMD_CUSTOMMSG, ActivityServerCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "DailyActivityValue", ActivityValueChangedCallBack, true);
        ObjectManager.mRole.activityRecordData.ActivityDelegate.AppendCalls(RefreshActivity);
    }

    /// <summary>
    /// Undoes OnOpen in full and destroys the item, star and tag pools instead of only clearing
    /// them.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Puts the Select transform back under the panel root before the list items are recycled.
        select.AttachTo(gameObject.transform);
        LoopScrollManager.Clear(mLoopScrollRect);
        RecycleActivityItem();
        RecycleAwardItem();
        CloseBossPanel();
        RecycleDegreeList();
        BindPropManager.UnBindProp(ObjectManager.mRole, "DailyActivityValue", ActivityValueChangedCallBack);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener((int)Define.CMD.CMD_CUSTOMMSG, ActivityServerCallBack);
        // Pools are destroyed here, so OnOpen must create them again before any tab draws.
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_ActivityItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ActivityStar);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ActivityTag);
        ObjectManager.mRole.activityRecordData.ActivityDelegate.RemoveCalls(RefreshActivity);
    }

    /// <summary>
    /// Undoes OnOpen like OnClose does, but closes the detail popup and clears the pools without
    /// destroying them.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        showDesObj.SetActive(false);
        select.AttachTo(gameObject.transform);
        LoopScrollManager.Clear(mLoopScrollRect);
        RecycleActivityItem();
        RecycleAwardItem();
        CloseBossPanel();
        RecycleDegreeList();
        BindPropManager.UnBindProp(ObjectManager.mRole, "DailyActivityValue", ActivityValueChangedCallBack);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener((int)Define.CMD.CMD_CUSTOMMSG, ActivityServerCallBack);
        ObjectManager.mRole.activityRecordData.ActivityDelegate.RemoveCalls(RefreshActivity);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_ActivityStar);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_ActivityTag);
        UIManager.ClearUIPrefabPool(PoolManagerUtils.PoolKey.Prefab_ActivityItem);
    }


    #endregion

    #region 活动明细

    private Button closeBtn;
    private Text curDegree;
    private Text content;
    private Text awardDes;
    private Transform awardContainer;
    private Text addDegree;
    private Text times;
    private Button goBtn;
    private Text openTime;
    private Transform activityContainer;
    private Transform degreeContainer;
    private GameObject haveComplete;
    private Slider progress;
    private List<GameObject> awardItemList;
    private GameObject activityDegreeItem;
    private Transform activityDegreeItemContainer;
    private int maxValue = 0;

    /// <summary>
    /// Places one marker per degree record along the bar, at a distance from its left end
    /// proportional to the record's value.
    /// </summary>
    private void ShowActivityDegree()
    {
        int value = ObjectManager.mRole.activityDegreeRecordData.GetMaxValue();

        int width = (int)activityDegreeItemContainer.GetComponent<RectTransform>().sizeDelta.x;

        Dictionary<int, ActivityDegreeRecordItem> dataDic = ObjectManager.mRole.activityDegreeRecordData.GetData();
        foreach (var item in dataDic)
        {
            GameObject obj = Instantiate(activityDegreeItem);
            obj.transform.AttachTo(activityDegreeItemContainer);
            obj.SetActive(true);
            ActivityDegreeItem degreeItem = obj.AddComponent<ActivityDegreeItem>();
            // x is the record value over the maximum times the container width: 50 of 100 on a
            // 600-wide bar gives 300. A maximum of 0 gives a non-finite x.
            degreeItem.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)item.Value.value / (float)value * width, -45);
            degreeItem.OnInit();
            degreeItem.OnOpen(item.Value);
            degreeList.Add(degreeItem);
        }
    }

    /// <summary>
    /// Closes each marker before destroying its object, then empties the list so that the next open
    /// draws a fresh set.
    /// </summary>
    private void RecycleDegreeList()
    {
        for (int i = 0; i < degreeList.Count; i++)
        {
            degreeList[i].Close();
            Destroy(degreeList[i].gameObject);
        }
        degreeList.Clear();
    }

    /// <summary>
    /// Replaces the scroll contents with the records of one tab type: it clears the view, refetches
    /// and sorts the records, and restarts the view with their count.
    /// </summary>
    private void ShowTypeActivity(int type)
    {
        LoopScrollManager.Clear(mLoopScrollRect);
        // The field is replaced before Start, so the index callback reads the new list.
        list = ObjectManager.mRole.activityRecordData.GetActivityListByType(type);
        list.Sort(SortActivity);
        // The despawn wrapper removes the object from activityItemList before pooling it, so
        // RefreshActivity only visits visible items.
        LoopScrollManager.Start(mLoopScrollRect, list.Count, ShowTypeActivity, (item, index) =>
        {
            activityItemList.Remove(item.gameObject);
            despawnActivityItem(item, index);
        }, spawnActivityItem);
    }

    /// <summary>
    /// Fills a pooled item with the record at index and tracks it, so that RefreshActivity can
    /// update it later.
    /// </summary>
    private void ShowTypeActivity(GameObject item, int index, bool bRefresh = false)
    {
        ActivityRecordItem activity = list[index];
        ActivityItem activityItem = item.GetComponent<ActivityItem>();
        activityItem.transform.AttachTo(activityContainer);
        activityItem.Open(activity);
        // Pooled objects come back for new indices, and this check keeps each one in the list only
        // once.
        if (!activityItemList.Contains(activityItem.gameObject))
        {
            activityItemList.Add(activityItem.gameObject);
        }
    }

    /// <summary>
    /// Updates the first visible item whose record type matches the changed record; when no visible
    /// item matches, nothing happens.
    /// </summary>
    private void RefreshActivity(params object[] args)
    {
        ActivityRecordItem activityRecordItem = (ActivityRecordItem)args[0];

        for (int i = 0; i < activityItemList.Count; i++)
        {
            ActivityItem activityItem = activityItemList[i].GetComponent<ActivityItem>();

            if (activityItem.activity.type == activityRecordItem.type)
            {
                activityItem.RefreshPanel(activityRecordItem);
                break;
            }
        }
    }

    /// <summary>
    /// Orders records by state ascending, then open before closed, then SubType 1, then SubType 3,
    /// then the rest, and finally by Index descending.
    /// </summary>
    private int SortActivity(ActivityRecordItem ac01, ActivityRecordItem ac02)
    {
        if (ac01.state < ac02.state)
        {
            return -1;
        }
        if (ac01.state > ac02.state)
        {
            return 1;
        }

        // Records in the same state: an open activity sorts before a closed one.
        if (UtilTools.ActivityIsOpen(ac01.tplActivity.ID) && !UtilTools.ActivityIsOpen(ac02.tplActivity.ID))
        {
            return -1;
        }
        else if (!UtilTools.ActivityIsOpen(ac01.tplActivity.ID) && UtilTools.ActivityIsOpen(ac02.tplActivity.ID))
        {
            return 1;
        }

        // For two open records, SubType 1 beats any other subtype, including 3.
        if (ac01.tplActivity.SubType == 1 && ac02.tplActivity.SubType != 1)
        {
            return -1;
        }
        else if (ac01.tplActivity.SubType != 1 && ac02.tplActivity.SubType == 1)
        {
            return 1;
        }

        // SubType 3 sorts before every subtype except 1: 3 beats 2, and 1 beats 3 through the
        // check above.
        if (ac01.tplActivity.SubType == 3 && ac02.tplActivity.SubType != 3)
        {
            return -1;
        }
        else if (ac01.tplActivity.SubType != 3 && ac02.tplActivity.SubType == 3)
        {
            return 1;
        }

        // Higher Index comes first: Index 5 sorts before Index 2, and equal Index counts as equal.
        if (ac01.tplActivity.Index > ac02.tplActivity.Index)
        {
            return -1;
        }
        else if (ac01.tplActivity.Index < ac02.tplActivity.Index)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Opens the detail popup and fills its texts, awards and go action; when tplActivity is null
    /// the popup opens with its previous contents.
    /// </summary>
    private void ShowActivityDes(ActivityRecordItem activity)
    {
        showDesObj.SetActive(true);
        string awardStr = string.Empty;
        if (activity.tplActivity != null)
        {
            // For this activity the four comma-separated config fields are the title key, content
            // key, award description key and award string. A role value other than 1 or 2 keeps
            // the old texts and leaves no awards.
            if (activity.tplActivity.ID == (int)ActivityKind.PulishTask)
            {
                if (ObjectManager.mRole.MasterAprtc == 1)//师傅
                {
                    title.text = TextManager.GetUIString(GameConfigManager.GetStrVal("MasterActivity").Split(',')[0]);
                    content.text = TextManager.GetUIString(GameConfigManager.GetStrVal("MasterActivity").Split(',')[1]);
                    awardDes.text = TextManager.GetUIString(GameConfigManager.GetStrVal("MasterActivity").Split(',')[2]);
                    awardStr = GameConfigManager.GetStrVal("MasterActivity").Split(',')[3];
                }
                else if (ObjectManager.mRole.MasterAprtc == 2)//徒弟
                {
                    title.text = TextManager.GetUIString(GameConfigManager.GetStrVal("ApprenticeActivity").Split(',')[0]);
                    content.text = TextManager.GetUIString(GameConfigManager.GetStrVal("ApprenticeActivity").Split(',')[1]);
                    awardDes.text = TextManager.GetUIString(GameConfigManager.GetStrVal("ApprenticeActivity").Split(',')[2]);
                    awardStr = GameConfigManager.GetStrVal("ApprenticeActivity").Split(',')[3];
                }

            }
            else
            {
                title.text = TextManager.GetUIString(activity.tplActivity.ActivityTitle);
                content.text = TextManager.GetUIString(activity.tplActivity.ActivityDesc);
                awardDes.text = TextManager.GetUIString(activity.tplActivity.AwardDesc);

                awardStr = activity.tplActivity.Award;
            }
            openTime.text = string.Format(TextManager.GetUIString("ActivityPanel_Desc01"), TextManager.GetUIString(activity.tplActivity.OpenTime));
            // Both sides are multiplied by ActivityValue: a value of 10 with 2 of 5 runs shows
            // "20/50".
            addDegree.text = string.Format(TextManager.GetUIString("ActivityDegreeAdd"),
              activity.tplActivity.ActivityValue * activity.times + "/" + activity.tplActivity.ActivityValue * activity.maxTimes);
            times.text = string.Format(TextManager.GetUIString("ActivityTimes"), activity.times + "/" + activity.maxTimes);

            // An empty award string clears the previous award icons and hides the award label.
            if (!string.IsNullOrEmpty(awardStr))
            {
                ShowAward(awardStr);
            }
            else
            {
                RecycleAwardItem();
            }
            awardTextObj.SetActive(!string.IsNullOrEmpty(awardStr));
            // The go button is rebound on each call, so its action uses the activity shown most
            // recently.
            BindButton(
                            goBtn,
                                    delegate ()
                                    {
                                        ObjectManager.mRole.OnClickActivity(activity.tplActivity);
                                    },
            UIBase.ButtonAniType.shake);
        }
    }

    /// <summary>
    /// Converts the award string to item entries and shows one pooled NormalItem per entry in
    /// awardContainer.
    /// </summary>
    private void ShowAward(string id)
    {
        RecycleAwardItem();
        // Old icons are recycled first, so awards from different activities never pile up.
        List<PackDataViewBaseItem> list = AwardManager.ConvertToList(id, true, 1f, null, true);
        for (int i = 0; i < list.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.transform.AttachTo(awardContainer);
            item.gameObject.SetActive(true);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = list[i].itemInfo,
                showTip = true
            };
            item.Open(param);
            awardItemList.Add(item.gameObject);
        }
    }

    /// <summary>
    /// Returns every award icon to the NormalItem pool and empties the list.
    /// </summary>
    private void RecycleAwardItem()
    {
        for (int i = 0; i < awardItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardItemList[i]);
        }
        awardItemList.Clear();
    }

    /// <summary>
    /// Entries that have already been destroyed are skipped, and the list is emptied afterwards.
    /// </summary>
    private void RecycleActivityItem()
    {
        for (int i = 0; i < activityItemList.Count; i++)
        {
            if (activityItemList[i] != null)
            {
                UIManager.RecycleCommonUI<ActivityItem>(PoolManagerUtils.PoolKey.Prefab_ActivityItem, activityItemList[i]);
            }

        }
        activityItemList.Clear();
    }
    /// <summary>
    /// Builds the four tab definitions and returns BindTab's actions; tabs 0–2 show the activity
    /// list for their type, and tab 3 shows the boss area.
    /// </summary>
    private List<Action> InitCharacterTabDic()
    {
        ToggleTab[] tabBtns = new ToggleTab[4];
        ToggleTab tabBtn = new ToggleTab();
        int position = 0;
        tabBtn.m_TabBtn = gameObject.FindChild<Button>("Tab01");
        // Each tab looks up a child named "Tab01Selected" under its own button, so the same name
        // resolves to a different object per tab.
        tabBtn.m_ActiveObj = tabBtn.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabBtn.m_ToggleAction = (() =>
        {
            ShowTypeActivity((int)ActivityTab.Daily);
            activityPanel.SetActive(true);
            bossPanel.SetActive(false);
        });
        tabBtns[position] = tabBtn;

        position = 1;
        tabBtn = new ToggleTab();
        tabBtn.m_TabBtn = gameObject.FindChild<Button>("Tab02");
        tabBtn.m_ActiveObj = tabBtn.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabBtn.m_ToggleAction = (() =>
        {
            ShowTypeActivity((int)ActivityTab.LimitTime);
            activityPanel.SetActive(true);
            bossPanel.SetActive(false);
        });
        tabBtns[position] = tabBtn;

        position = 2;
        tabBtn = new ToggleTab();
        tabBtn.m_TabBtn = gameObject.FindChild<Button>("Tab03");
        tabBtn.m_ActiveObj = tabBtn.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabBtn.m_ToggleAction = (() =>
        {
            ShowTypeActivity((int)ActivityTab.Camp);
            activityPanel.SetActive(true);
            bossPanel.SetActive(false);
        });
        tabBtns[position] = tabBtn;
        position = 3;
        tabBtn = new ToggleTab();
        tabBtn.m_TabBtn = gameObject.FindChild<Button>("Tab04");
        tabBtn.m_ActiveObj = tabBtn.m_TabBtn.gameObject.FindChild("Tab01Selected");
		// Only the boss tab has an enable check; it uses the same NightCity test as the static
		// ast.
		tabBtn.m_ToggleEnableAction = (() =>
        {
            return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.NightCity, true);
        });
		tabBtn.m_ToggleAction = (() =>
        {
            // OpenBossPanel already draws a boss list through ClickPersonalBossBtn, and the next
            // line replaces it with the Personal type list.
            OpenBossPanel();
            ShowBossTypeInfo((int)BossClientData.BossType.Personal);
            activityPanel.SetActive(false);
            bossPanel.SetActive(true);
        });
        tabBtns[position] = tabBtn;

        return BindTab(tabBtns);
    }

    #endregion





    #endregion

}
