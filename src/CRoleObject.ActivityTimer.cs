/*
 * Handles a colon-separated command string that opens a panel, paths the role to a location or
 * starts an activity, and drives the activity countdown buttons on the main panel. It also parses
 * arena and auction house replies, sets up the role's visual components, and checks whether an
 * item can be traded. Countdowns start when UtilTools.CorrectionTime fires InitActivityTimeDown.
 * Requests made before that are buffered in listTempTime and replayed. Today's
 * ActivityTimeDownData units are then loaded into listActivityUnits and polled by
 * UpdateActivityTimeDownList on a repeating 30 interval; once every unit has expired, polling
 * moves to CheckActivityTomorrow on a 300 interval. Arena and auction handlers read VarList values
 * in a fixed order by advancing one index, store the result on the role, and pass it to registered
 * callbacks or the open AuctionPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core.Base;
using Galletro.Client.Core.Util;
using Galletro.Io;
using UnityEngine.UI;
using Galletro.GamePacket;
using DG.Tweening;
using UnityEngine.Events;
using Galletro.Packets.PacketEnum;
using DoozyUI;


/// <summary>
/// RoleObject
/// </summary>
/// 
public partial class CRoleObject : CGameObject
{
    //故障恢复 纯客户端显示标记
    public void GoParam(string param)
    {
        // param has the form "type:payload". Type 1 opens a panel, type 2 paths to the role's
        // nation entry, and type 3 starts an activity by template ID. Without a ':' the read of
        // splits[1] throws, and int.Parse throws on a non-numeric type.
        string[] splits = param.Split(':');
        int type = int.Parse(splits[0]);

        if (type == 1)
        {
            // Two comma fields are "panel,index" and three are
            // "panel,lastListIndex,currShowIndex"; any other count does nothing.
            string[] splits2 = splits[1].Split(',');
            if (splits2.Length == 2)
            {
                string panelName = splits2[0];
                int index = int.Parse(splits2[1]);

                // A guild info request from a role with an empty GuildName is redirected to the
                // guild list without an index. For example, "1:GuildInfoPanel,2" ends at the plain
                // CreatePanel call with GuildListPanel.
                if (panelName == "GuildInfoPanel" && string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
                {
                    panelName = "GuildListPanel";
                    index = -1;
                }

                // A negative index opens the panel with no extra argument. CharacterMainPanel gets
                // the number cast to its tab enum, AuctionPanel goes through OpenAuctionPanel, and
                // every other panel receives the raw int.
                if (index >= 0)
                {
                    if (panelName == "CharacterMainPanel")
                        UIManager.CreatePanel(panelName, true, (CharacterMainPanel.EquipPanelTab)index); //特殊处理
                    else if(panelName == "AuctionPanel")
                        OpenAuctionPanel(index);
                    else
                        UIManager.CreatePanel(panelName, true, index);
                }
                else
                {
                    UIManager.CreatePanel(panelName, true);
                }
                
            }
            else if (splits2.Length == 3)
            {
                string panelName = splits2[0];
                int lastListIndex = int.Parse(splits2[1]);
                int currShowIndex = int.Parse(splits2[2]);

                // Both numbers reach the panel together as one two-element object array, with the
                // last list index first.
                UIManager.CreatePanel(panelName, true, new object[2] { lastListIndex, currShowIndex });
            }
        }
        else if (type == 2)
        {
            //故障恢复 任务恢复
            string[] nationEntries = splits[1].Split(';');//名字|位置|国家
            // The payload is split on ';' and indexed by nation minus one, so it needs at least as
            // many entries as the highest nation value; a nation of 0 gives index -1 and throws.
            // The value read here is the entry used for pathing.
            string des = nationEntries[ObjectManager.mRole.Nation - 1];
            // The nation's ';' entry is used for pathing, as "sceneId|position"; the position
            // text goes through UtilTools.ParseVector3.
            string sceneid = des.Split('|')[0];
            string pos = des.Split('|')[1];

            FindRoadTool.FindPath(sceneid, UtilTools.ParseVector3(pos), 2f);

            // Once pathing has been requested, any open SevenDayAwardPanel is hidden.
            if (UIManager.HasPanel<SevenDayAwardPanel>())
            {
                SevenDayAwardPanel panel = UIManager.GetPanelScript<SevenDayAwardPanel>();
                UIManager.HidePanel(panel);
            }
        }
        else if (type == 3)
        {
            // The payload is an ActivityData template ID; its template goes to OnClickActivity,
            // and then an open SevenDayAwardPanel is hidden as in type 2.
            int activityID = int.Parse(splits[1]);
            Activity activityData = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(activityID);
            OnClickActivity(activityData);

            if (UIManager.HasPanel<SevenDayAwardPanel>())
            {
                SevenDayAwardPanel panel = UIManager.GetPanelScript<SevenDayAwardPanel>();
                UIManager.HidePanel(panel);
            }
        }
    }

    #region 活动倒计时
    /// <summary>
    /// Registers InitActivityTimeDown with the next time correction and creates any of the three
    /// countdown lists that are still null, because CheckActivityTimeDown adds to listActivityUnits
    /// without a null check.
    /// </summary>
    void InitActivityTimer()
    {
        UtilTools.CorrectionTime.AppendCalls(InitActivityTimeDown);

        if (listActivityUnits == null)
        {
            listActivityUnits = new List<ActivityUnit>();
        }

        if (listCurTimeDown == null)
        {
            listCurTimeDown = new List<int>();
        }

        if (listTempTime == null)
        {
            listTempTime = new List<InitTimeDownUnit>();
        }
    }

    /// <summary>
    /// Stops the next-day poll, the 30 interval active poll and the one-shot delayed refresh, then
    /// empties the three lists. It leaves bTimerCurrent and any buttons already shown on
    /// mPlayerMainPanel unchanged.
    /// </summary>
    void ClearActivityTimers()
    {
        if (TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWNTMR))
        {
            TimerManager.Destroy(TIMERACTIVITYTIMEDOWNTMR);
        }

        if (TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWN))
        {
            TimerManager.Destroy(TIMERACTIVITYTIMEDOWN);
        }

        if (TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWNDELAY))
        {
            TimerManager.Destroy(TIMERACTIVITYTIMEDOWNDELAY);
        }

        if (listCurTimeDown != null)
        {
            listCurTimeDown.Clear();
        }

        if (listActivityUnits != null)
        {
            listActivityUnits.Clear();
        }

        if (listTempTime != null)
        {
            listTempTime.Clear();
        }
    }

    //初始化活动界面，获取当前时间下是否拥有活动倒计时
    void InitActivityTimeDown(params object[] args)
    {
        // Unregisters itself first, so one AppendCalls registration leads to one run of this
        // method.
        UtilTools.CorrectionTime.RemoveCalls(InitActivityTimeDown);

        //当前已经添加了活动的倒数计时
        if (bTimerCurrent == false)
        {
            // Requests that arrived through StartAvtivityTimeDown before the first correction are
            // replayed now. A request is skipped when its time is 0 or less and its state is not
            // Opening. Setting the flag afterwards sends later requests straight to AddActivity.
            if (listTempTime != null && listTempTime.Count > 0)
            {
                for (int i = 0; i < listTempTime.Count; i++)
                {
                    if (listTempTime[i].tempTime > 0 || listTempTime[i].tempState == ATDState.Opening)
                    {
                        int leftTime = GetLeftTime(listTempTime[i].tempType, listTempTime[i].tempTime);

                        AddActivity(listTempTime[i].tempType, leftTime, listTempTime[i].tempState, listTempTime[i].tempTimerEnd, listTempTime[i].tempTimerClick);
                    }
                }

                listTempTime.Clear();
            }

            bTimerCurrent = true;
        }

        //添加到创建一天内已经进行活动的倒数计时
        StartActivityTime();
        // These role-level steps run after the countdown lists have been rebuilt from today's
        // template.
        ObjectManager.mRole.InitBorderTime();
        ObjectManager.mRole.CorrectCardTime();
        ObjectManager.mRole.SetLocalPush();
    }

    /// <summary>
    /// Converts the time carried by a countdown request into seconds left, depending on type.
    /// GuildBreak ignores time and counts to the constant 48600 on the
    /// UtilTools.GetLocalTotleSecond scale, so a reading of 40000 returns 8600. CampActivity1,
    /// CampActivity2 and Border already carry a remaining duration, which is only narrowed to int.
    /// Every other type carries an absolute value measured against UtilTools.GetTotleSeconds, so
    /// time 1000 at 940 gives 60. A moment already passed gives a negative result.
    /// </summary>
    private int GetLeftTime(ATDSDefine type,long time)
    {
        int leftTime = 0;

        switch(type)
        {
            case ATDSDefine.GuildBreak:
                leftTime = 48600 - UtilTools.GetLocalTotleSecond();
                break;
            case ATDSDefine.CampActivity1:
            case ATDSDefine.CampActivity2:
            case ATDSDefine.Border:
                leftTime = (int)time;
                break;
            default:
                leftTime = (int)(time - UtilTools.GetTotleSeconds());
                break;
        }

        return leftTime;
    }

    //启动下一天的活动检测定时器
    void ResetActivityTimeDown()
    {
        // Acts only when the next-day poll is not already running. In that case it clears all
        // timers and lists and starts CheckActivityTomorrow on a repeating 300 interval. When that
        // poll exists the call does nothing, so repeated empty-list results do not restart it.
        if (!TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWNTMR))
        {
            ClearActivityTimers();
            TimerManager.AddTimerRepeat(TIMERACTIVITYTIMEDOWNTMR, 300, CheckActivityTomorrow);
        }
    }

    public void ForceRefreshActivityTimer()
    {
        // Runs one UpdateActivityTimeDown pass after a delay of 1, under the shared delay timer
        // name. ClearActivityTimers and CheckActivityTimeDown destroy that name, so a pending
        // refresh is dropped when the timers are rebuilt.
        TimerManager.AddDelayTimer(TIMERACTIVITYTIMEDOWNDELAY, 1, args =>
        {
            UpdateActivityTimeDown();
        });
    }

    //启动活动检测定时器
    void StartActivityTime()
    {
        // Clearing first means the units loaded below start from empty lists, so a restart neither
        // duplicates entries nor keeps types marked as already shown.
        ClearActivityTimers();

        //取得当前时间下是否有活动
        CheckActivityTimeDown();
    }

    //检测当前剩余时间下是否存在活动
    void CheckActivityTimeDown()
    {
        //检查当前时间是否有活动
        DateTime current = UtilTools.GetLocalDataTime();
        // Units come from today's ActivityTimeDownData entry, keyed by DayOfWeek cast to int
        // (Sunday is 0 and Saturday is 6).
        ActivityTimeDownTpl actTpl = TemplateManager.GetTemplateData<ActivityTimeDownData>().GetActivityUnits((int)current.DayOfWeek);

        if (actTpl == null || actTpl.Units.Count == 0)
        {
            return;
        }

        for (int i = 0; i < actTpl.Units.Count; i++)
        {
            // Only units flagged for a preparation or running countdown are tracked; the rest
            // never get a button from this path.
            if (actTpl.Units[i].localPrepare || actTpl.Units[i].localStart)
            {
                listActivityUnits.Add(actTpl.Units[i]);
            }
        }

        // With no tracked units the method returns without starting or stopping any timer.
        if (listActivityUnits.Count == 0)
        {
            return;
        }

        //检查当前活动列表中是否有应该显示的活动
        if (UpdateActivityTimeDownList())
        {
            // Every loaded unit had already expired, so control passes to the next-day poll.
            ResetActivityTimeDown();
        }
        else
        {
            // At least one unit is still pending or active. The delayed refresh and next-day poll
            // are stopped, and UpdateActivityTimeDown runs every 30 until the list empties.
            if (TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWNDELAY))
            {
                TimerManager.Destroy(TIMERACTIVITYTIMEDOWNDELAY);
            }

            if (TimerManager.IsHaveTimer(TIMERACTIVITYTIMEDOWNTMR))
            {
                TimerManager.Destroy(TIMERACTIVITYTIMEDOWNTMR);
            }

            //启动活动检查定时器
            TimerManager.AddTimerRepeat(TIMERACTIVITYTIMEDOWN, 30, UpdateActivityTimeDown);
        }
    }

    //更新活动列表
    bool UpdateActivityTimeDownList()
    {
        // Walks the units backwards so that RemoveAt does not skip the following unit. It returns
        // true only when no units remain after the pass; a null list returns false. Take a unit
        // with prepare 100, start 200 and end 500: at second 50 it is skipped; at 150 a Prepare
        // countdown of 50 is added once; at 300 a RestTime countdown of 200 is sent on every pass;
        // at 600 it is dropped from both lists.
        bool bOut = false;
        if (listActivityUnits == null)
        {
            return bOut;
        }

        for (int i = listActivityUnits.Count - 1; i >= 0; i--)
        {
            int currentSec = UtilTools.GetLocalTotleSecond();

            //活动当前还没开启则跳过
            if (currentSec < listActivityUnits[i].activityPrepare)
            {
                continue;
            }

            //添加或更新活动预备倒数计时
            if (currentSec <= listActivityUnits[i].activityStart && listActivityUnits[i].localPrepare)
            {
                // The Contains check makes the preparation countdown a one-time add, so later
                // passes do not resend it while the type stays listed.
                if (!listCurTimeDown.Contains(listActivityUnits[i].Type))
                {
                    int time = listActivityUnits[i].activityStart - currentSec;

                    AddActivity((ATDSDefine)listActivityUnits[i].Type, time, ATDState.Prepare);

                    listCurTimeDown.Add(listActivityUnits[i].Type);
                }
            }
            //添加或更新活动开启倒数
            else if (currentSec <= listActivityUnits[i].activityEnd && listActivityUnits[i].localStart)
            {
                // A unit without localPrepare also lands here during its preparation window and
                // counts down to activityEnd. Unlike the preparation case, AddActivity runs on
                // every pass to refresh the time, while the type is recorded only once.
                int time = listActivityUnits[i].activityEnd - currentSec;

                AddActivity((ATDSDefine)listActivityUnits[i].Type, time, ATDState.RestTime);

                if (!listCurTimeDown.Contains(listActivityUnits[i].Type))
                {
                    listCurTimeDown.Add(listActivityUnits[i].Type);
                }
            }
            //活动过期的移除
            else
            {
                // The unit is expired or not flagged for its current phase. Its type is released
                // so that a later reload can add it again, and the unit leaves the tracked list.
                if (listCurTimeDown.Contains(listActivityUnits[i].Type))
                {
                    listCurTimeDown.Remove(listActivityUnits[i].Type);
                }

                listActivityUnits.RemoveAt(i);
            }
        }

        if (listActivityUnits.Count == 0)
        {
            bOut = true;
        }

        return bOut;
    }

    //实时更新倒计时按钮文本
    void UpdateActivityTimeDown(params object[] args)
    {
        // Timer callback for the 30 interval poll and the delayed refresh; once every unit has
        // expired it hands over to the next-day poll.
        if (UpdateActivityTimeDownList())
        {
            ResetActivityTimeDown();
        }
    }

    void CheckActivityTomorrow(params object[] args)
    {
        // Each 300 interval tick reloads today's units; if any are still pending,
        // CheckActivityTimeDown replaces this poll with the 30 interval one.
        CheckActivityTimeDown();
    }

    //添加活动倒计时
    void AddActivity(ATDSDefine type, int leftTime, ATDState bStart, UnityAction timerEnd = null, UnityAction timerClick = null)
    {
        // Looks up today's unit for this type; if one exists and the role reports its activity as
        // not open, no button is made. A type with no unit for today still gets a button.
        DateTime current = UtilTools.GetLocalDataTime();
        ActivityUnit unit = TemplateManager.GetTemplateData<ActivityTimeDownData>().GetActivityUnit((int)current.DayOfWeek, (int)type);

        if (ObjectManager.mRole == null) return;

        if (unit != null && !ObjectManager.mRole.ActivityIsOpen(unit.ActivityID))
        {
            return;
        }
        // A click handler supplied by the caller is used as given. Without one, Border,
        // BossInvade, WorldBoss and the two guild types get their default handlers, and every
        // other type keeps null. The end handler has no default.
        UnityAction OnTimerEnd = timerEnd, OnTimerClick = timerClick;
        if (timerClick == null)
        {
            switch (type)
            {
            case ATDSDefine.Border:
                OnTimerClick = BorderClickCallBack;
                break;
            case ATDSDefine.BossInvade:
                OnTimerClick = BossBreakClickCallBack;
                break;
            case ATDSDefine.WorldBoss:
                OnTimerClick = WorldBossClickCallBack;
                break;
            case ATDSDefine.GuildBreak:
            case ATDSDefine.GuildCoach:
                OnTimerClick = OnGuildActivityTimerEnd;
                break;
            default:
                break;
            }
        }
        //创建倒数计时按钮
        if (mPlayerMainPanel != null)
        {
            // Without a main panel the request is dropped and nothing here keeps it for a panel
            // created later.
            mPlayerMainPanel.VisialRightActivityBtn(type, leftTime, bStart, OnTimerEnd, OnTimerClick);
        }
    }
    //世界BOSS
    public static void WorldBossClickCallBack()
    {
        // An existing BossPanel is hidden before CreatePanel is called for it again.
        BossPanel bossPanel = UIManager.GetPanelScript<BossPanel>();
        if (bossPanel != null)
        {
            bossPanel.HideSelf();
        }
        UIManager.CreatePanel<BossPanel>(true);
    }
    //Boss来袭
    void BossBreakClickCallBack()
    {
        // 008 and 058 are ordinary decimal int literals in C#, equal to 8 and 58. In either scene,
        // activity template 31 starts at once. Elsewhere a CANCEL_OK box asks first, and the same
        // template starts from its callback.
        if (GameSceneManager.sceneID == 008 || GameSceneManager.sceneID == 058)
        {
            Activity act = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(31);
            ObjectManager.mRole.OnClickActivity(act);
        }
        else
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("CampBattleTransferTitle"),
                TextManager.GetUIString("BossInvadeTransferTipContent"),
                PromptType.Style.CANCEL_OK,
                (args) => {
                Activity act = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(31);
                ObjectManager.mRole.OnClickActivity(act);
            });
        }
    }

    void BorderClickCallBack()
    {
        // Scene template 401 supplies both the level gate and the destination; a null role, or one
        // below LowLevel, only gets the level-limit text.
        SceneClient data = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(401);

        if (ObjectManager.mRole == null || ObjectManager.mRole.mLevel < data.LowLevel)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_LimitLevel"));
            return;
        }

        // In Border scene mode the role paths straight to scene 401's bornPos. From any other
        // mode, a confirm box naming the target through MapConfigManager comes before the same
        // pathing.
        SceneMode mode = GameSceneManager.GetSceneMode();
        if (mode == SceneMode.Border)
        {
            FindRoadTool.FindPath("401", data.bornPos, 2);
        }
        else
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("CampBattleTransferTitle"),
                string.Format(TextManager.GetUIString("confirmTransfer"), MapConfigManager.GetNationNameAndSceneNameBySceneId(401)),
                PromptType.Style.CANCEL_OK,
                (args) => {
                FindRoadTool.FindPath("401", data.bornPos, 2);
                }
            );
        }
    }

    /// <summary>
    /// Entry point for countdowns requested from outside this file. Until the first time correction
    /// has run, the request is stored in listTempTime, creating the list if needed, and
    /// InitActivityTimeDown replays it later. After that, lefttime is converted by GetLeftTime and
    /// shown at once. A new unit is built on every call, so whether Contains rejects a repeat
    /// depends on InitTimeDownUnit's equality.
    /// </summary>
    public void StartAvtivityTimeDown(ATDSDefine type, long lefttime, ATDState state, UnityAction timerEnd = null, UnityAction timerClick = null)
    {
        if (bTimerCurrent == false)
        {
            InitTimeDownUnit unit = new InitTimeDownUnit();

            unit.tempType = type;
            unit.tempTime = lefttime;
            unit.tempState = state;
            unit.tempTimerEnd = timerEnd;
            unit.tempTimerClick = timerClick;

            if (listTempTime == null)
            {
                listTempTime = new List<InitTimeDownUnit>();
            }

            if (!listTempTime.Contains(unit))
            {
                listTempTime.Add(unit);
            }
        }
        else
        {
            int leftTime = GetLeftTime(type, lefttime);
            AddActivity(type, leftTime, state, timerEnd, timerClick);
        }
    }

    /// <summary>
    /// Releases the type from listCurTimeDown, then removes its first buffered request if there is
    /// one. When a buffered request was removed it returns at once, leaving the tracked units and
    /// the panel button alone. Otherwise the first tracked unit of that type is dropped, an emptied
    /// list hands over to the next-day poll, and the main panel removes the button.
    /// </summary>
    public void DestroyActivityTimeDown(ATDSDefine type)
    {
        if (listCurTimeDown != null)
        {
            if (listCurTimeDown.Contains((int)type))
            {
                listCurTimeDown.Remove((int)type);
            }
        }

        if (listTempTime != null)
        {
            for(int i = 0; i < listTempTime.Count; i++)
            {
                if(listTempTime[i].tempType == type)
                {
                    listTempTime.RemoveAt(i);

                    return;
                }
            }
        }

        //是否还存在活动
        if (listActivityUnits != null)
        {
            for (int i = 0; i < listActivityUnits.Count; i++)
            {
                if (listActivityUnits[i].Type == (int)type)
                {
                    listActivityUnits.RemoveAt(i);
                    break;
                }
            }

            if (listActivityUnits.Count == 0)
            {
                ResetActivityTimeDown();
            }
        }

        if (mPlayerMainPanel == null) return;
        mPlayerMainPanel.DestroyRightActivityTimeDown(type);
    }
    #endregion

    #region 竞技场

    public void OnGetArenaInfo(VarList args, int index)
    {
        // Reads six values in order from index: used and total challenge counts, ranking, fight
        // power, fight soul and the ranking list name. A new ArenaInfo replaces the previous one
        // before the callbacks run.
        arenaInfo = new ArenaInfo();
        arenaInfo.challengeNumUsed = args.GetInt32(index++, 0);
        arenaInfo.challengeNumTotel = args.GetInt32(index++, 0);
        arenaInfo.ranking = args.GetInt32(index++, 0);
        arenaInfo.fightPower = args.GetInt32(index++, 0);
        arenaInfo.fightSoul = args.GetInt32(index++, 0);
        arenaInfo.rankingListName = args.GetString(index++, string.Empty);

        if (getArenaInfoCallback != null)
            getArenaInfoCallback.ExecuteCalls(arenaInfo);
    }

    public void OnGetArenaChallengeObjInfo(VarList args, int index)
    {
        // The value after the count is skipped. Each entry then consumes 16 values, four of them
        // skipped. With count 3 and a starting index of 0, the entries start at 2, 18 and 34 and
        // reading ends at 50.
        canChallengeObjNum = args.GetInt32(index++, 0);
        index++;
        // The server count sets the array size; the callback below gets one argument per entry,
        // so fewer than three leave the rest of ArenaPanel's slots hidden.
        challengeObjs = new ArenaChallengeObjInfo[canChallengeObjNum];
        for (int i = 0; i < challengeObjs.Length; i++)
        {
            ArenaChallengeObjInfo info = new ArenaChallengeObjInfo();
            info.ranking = args.GetInt32(index++, 0);
            info.ID = args.GetString(index++, string.Empty);
            index++;
            info.name = args.GetString(index++, string.Empty);
            info.career = args.GetInt32(index++, 0);
            info.sex = args.GetInt32(index++, 0);
            info.nation = args.GetInt32(index++, 0);
            info.fightPower = args.GetInt32(index++, 0);
            info.level = args.GetInt32(index++, 0);
            info.arenaState = args.GetInt32(index++, 0);

            info.modelInfo = new RoleModel();
            // The model's gender copies the sex just read, and the path comes from ResourceDefine
            // rather than from the packet.
            info.modelInfo.gender = info.sex;
            info.modelInfo.clothModel = args.GetString(index++, string.Empty);
            info.modelInfo.weapenModel = args.GetString(index++, string.Empty);
            index++;
            info.modelInfo.modelId = args.GetString(index++, string.Empty);
            index++;
            index++;
            info.modelInfo.path = ResourceDefine.ObjectPath;

            challengeObjs[i] = info;
        }
        if (getChallengeObjInfoCallback != null)
            getChallengeObjInfoCallback.ExecuteCalls(challengeObjs);
    }

    public void OnRefreshChallengeNum(VarList args, int index)
    {
        // Forwards the single int at index to the callback without storing it on the role.
        if (refreshChallengeNumLeftCallback != null)
            refreshChallengeNumLeftCallback.ExecuteCalls(args.GetInt32(index, 0));
    }

    public void OnArenaFightReady(VarList args, int index)
    {
        // Only the first int is read and handed to the ready callback; OnArenaFight below does the
        // same for the start callback.
        int remainTime = args.GetInt32(index++, 0);
        if (arenaFightReadyCallback != null)
            arenaFightReadyCallback.ExecuteCalls(remainTime);
    }

    public void OnArenaFight(VarList args, int index)
    {
        int remainTime = args.GetInt32(index++, 0);
        if (arenaFightStartCallback != null)
            arenaFightStartCallback.ExecuteCalls(remainTime);
    }

    public void OnArenaFightEnd(VarList args, int index)
    {
        ArenaEndInfo info = new ArenaEndInfo();
        // fightValue is true when the first int is 0. Money rewards arrive as text and go through
        // UtilTools.FormatKeyNumberDot2. The head panel target is then hidden and ArenaOverPanel
        // opens with the result, and only after that do the callbacks run.
        info.fightValue = args.GetInt32(index++, 0) == 0;
        info.exp = args.GetInt32(index++, 0);
        string moneyRewards = args.GetString(index++, string.Empty);
        info.moneyRewards = UtilTools.FormatKeyNumberDot2(moneyRewards);
        info.oriRanking = args.GetInt32(index++, 0);
        info.newRanking = args.GetInt32(index++, 0);
        info.bestRanking = args.GetInt32(index++, 0);

        if (mPlayerHeadPanel != null)
            mPlayerHeadPanel.HideTarget();

        UIManager.CreatePanel<ArenaOverPanel>(true, info);

        if (arenaFightEndCallback != null)
            arenaFightEndCallback.ExecuteCalls(info);
    }

    public void OnGetFightResultData(VarList args, int index)
    {
        // Each record consumes five values: the result flag (true on 0), the enemy name as a wide
        // string, the old and new ranking, and a 64-bit fight time. The new array replaces
        // fightResultDatas.
        int dataNum = args.GetInt32(index++, 0);
        fightResultDatas = new FightResultData[dataNum];
        for (int i = 0; i < fightResultDatas.Length; i++)
        {
            FightResultData data = new FightResultData();
            data.fightValue = args.GetInt32(index++, 0) == 0;
            data.enemyName = args.GetWideStr(index++, string.Empty);
            data.oldRanking = args.GetInt32(index++, 0);
            data.newRanking = args.GetInt32(index++, 0);
            data.fightTime = args.GetInt64(index++, 0);
            fightResultDatas[i] = data;
        }
        if (getFightResultDataCallback != null)
            getFightResultDataCallback.ExecuteCalls(fightResultDatas);
    }

    public void OnFightResultDataChangeTip(VarList args, int index)
    {
        // This notice carries no payload; listeners are only told that the records changed.
        if (arenaFightResultDataChangeCallback != null)
            arenaFightResultDataChangeCallback.ExecuteCalls();
    }

    #endregion

	/// <summary>
	/// When flag is set and a visual exists, any RoleControl on it is destroyed and a new one is
	/// added and kept in mRoleControl; then the arrow is initialised and an AudioSource is added.
	/// Unity's Destroy takes effect at the end of the frame, so the old component is briefly still
	/// attached. LoopWeather is targeted whenever flag is set, and base.CreateState runs last in
	/// every case.
	/// </summary>
	protected override void CreateState(bool flag)
	{
		if (flag)
		{
			if (mVisualTrans != null)
			{
				RoleControl rc = mVisualTrans.gameObject.GetComponent<RoleControl>();
				if (rc != null)
					GameObject.Destroy(rc);

				mRoleControl = mVisualTrans.gameObject.AddComponent<RoleControl>();
				
                /**圆环指示箭头初始化**/
				InitRoleArrow();

				mAudioSource = mVisualTrans.gameObject.AddComponent<AudioSource>();
			}
		    LoopWeather.SetTarget(mVisualTrans);
		}
		base.CreateState(flag);
	}

	protected override void  AddBoxCollider()
	{
		if (mFBX == null)
			return;

		// Reuses an existing collider or adds one, then sizes it 1 by 3 by 1 around center y 1.5,
		// so it spans local y 0 to 3. It is left disabled here.
		BoxCollider collider = mFBX.GetComponent<BoxCollider>();
		if (collider == null)
			collider = mFBX.AddComponent<BoxCollider>();

		collider.size = new Vector3(1.0f, 3.0f, 1.0f);
		collider.center = new Vector3(0.0f, 1.5f, 0.0f);
		collider.enabled = false;
	}

    public override void OnAssembleReady()
    {
        base.OnAssembleReady();
        // The flag is set before CheckClientIsReady so that check sees the role's resources as
        // assembled.
        bRoleResReady = true;

        Debug.Log("OnAssembleReady:" + bRoleResReady);
        CheckClientIsReady();
    }

    protected override void OnActive(bool flag)
    {
        base.OnActive(flag);
        if (flag)
        {
            // The direction arrow is rechecked each time the role is activated; deactivation only
            // runs the base method.
            CheckRoleArrow();
        }
    }

    public bool CheckTradable(PackDataViewBaseItem item)
    {
        // Locked items are not tradable; otherwise the item's ID, color level and equip flag
        // decide.
        if (item.bLock) return false;
        return CheckTradable(item.itemInfo.strID, item.itemInfo.iColorLevel, item.itemInfo.IsEquip);
    }

    public bool CheckTradable(string itemId, int color, bool isEquip = false)
    {
        // For equipment, the character at index 9 is replaced with '0' when the ID has at least
        // ten characters. The lookup key is ID + "_" + color, so equipment ID "ABCDEFGHIJK" at
        // color 3 looks up "ABCDEFGHI0K_3" in AuctionItemData.
        if (isEquip)
        {
            char[] ids = itemId.ToCharArray();
            if (ids.Length > 9)
            {
                ids[9] = '0';
                itemId = new string(ids);
            }
        }
        return TemplateManager.GetTemplateData<AuctionItemData>().HasTemplate(UtilTools.StringBuilder(itemId, "_", color));
    }

    #region 拍卖行

    public void InitAuction()
    {
        // Requests the favorites list once, then runs CheckFav every 0.6 under the name
        // AuctionFavTimer.
        GetFav();
        TimerManager.AddTimerRepeat("AuctionFavTimer", 0.6f, args =>
        {
            CheckFav();
        });
    }

    public void OnAuctionMsgReceive(int nid, VarList args, object text)
    {
        int index = 0;
        // The first int selects the reply kind, and index then advances over that reply's fields.
        // Types 8, 7, 6, 12 and 11 are tested with separate ifs after the else-if chain, but type
        // holds a single value, so at most one branch runs. Any other value does nothing.
        int type = args.GetInt32(index++, 0);

        //查询
        if (type == 1)
        {
            // In a query reply, the results replace auctionItems. Each entry takes seven values:
            // the ID, five constructor fields and canBuyTime. Entries are keyed by the ID.
            auctionItems.Clear();

            int count = args.GetInt32(index++, 0);
            for (int i = 0; i < count; i++)
            {
                long ID = args.GetInt64(index++, 0);
                AuctionItem item = new AuctionItem(ID,
                    args.GetString(index++, string.Empty),
                    args.GetInt32(index++, 0),
                    args.GetInt32(index++, 0),
                    args.GetInt32(index++, 0),
                    args.GetString(index++, string.Empty),
                    0,
                    0);
                item.canBuyTime = args.GetInt64(index++, 0);
                auctionItems.Add(ID, item);
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.ShowQueryResult(auctionItems);
        }
        //购买
        else if (type == 2)
        {
            int result = args.GetInt32(index++, 0);
            // Result 3 carries two more values: an item ID and a number stored as that item's
            // totleNum when the ID is in auctionItems. Success closes the buy confirmation and
            // repeats the last search with the saved range; any other result goes to ShowResult.
            if (result == 3)
            {
                long ID = args.GetInt64(index++, 0);
                AuctionItem item = null;
                if (auctionItems.TryGetValue(ID, out item))
                {
                    item.totleNum = args.GetInt32(index++, 0);
                }
            }

            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_1", PromptType.Style.OK);

                AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
                if (panel != null) panel.buyConfirmPopup.SetActive(false);

                RefreshSearch();
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }

        }
        //上架
        else if (type == 3)
        {
            int result = args.GetInt32(index++, 0);

            // On success the listing reply shows its tip and lets the open panel react; on failure
            // it only goes through ShowResult.
            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_2", PromptType.Style.OK);
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }

            AuctionPanel auctionPanel = UIManager.GetPanelScript<AuctionPanel>();
            if (auctionPanel != null && result == (int)EmAuctionResult.AR_OK)
            {
                auctionPanel.PutOnSuccess();
            }
        }
        //下架
        else if (type == 4)
        {
            int result = args.GetInt32(index++, 0);

            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_3", PromptType.Style.OK);
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }

            AuctionPanel auctionPanel = UIManager.GetPanelScript<AuctionPanel>();
            if (auctionPanel != null && result == (int)EmAuctionResult.AR_OK)
            {
                auctionPanel.PutOffSuccess();
            }
        }
        //获取已经上架的物品
        else if (type == 5)
        {
            // Own listings are keyed by their stall index, the first of eight values in each
            // entry, and the auction ID is set to 0 for them.
            int count = args.GetInt32(index++, 0);
            myAuctionItems.Clear();

            for (int i = 0; i < count; i++)
            {
                int putOnIndex = args.GetInt32(index++, 0);
                AuctionItem item = new AuctionItem(0,
                         args.GetString(index++, string.Empty),
                         args.GetInt32(index++, 0),
                         args.GetInt32(index++, 0),
                         args.GetInt32(index++, 0),
                         args.GetString(index++, string.Empty),
                         args.GetInt64(index++, 0),
                         args.GetInt64(index++, 0));
                item.putOnIndex = putOnIndex;

                myAuctionItems.Add(putOnIndex, item);
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.ShowPutOnItems(myAuctionItems);
        }
        //预览列表
        else if (type == 10)
        {
            // The preview reply has one skipped value before the count. Each entry takes six
            // values and leaves two constructor fields at 0.
            index++;

            int count = args.GetInt32(index++, 0);
            showAuctionItems.Clear();

            for (int i = 0; i < count; i++)
            {
                long ID = args.GetInt64(index++, 0);
                showAuctionItems.Add(ID, new AuctionItem(ID,
                        args.GetString(index++, string.Empty),
                        args.GetInt32(index++, 0),
                        args.GetInt32(index++, 0),
                        0,
                        args.GetString(index++, string.Empty),
                        args.GetInt64(index++, 0),
                        0));
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.ShowShowItems(showAuctionItems);
        }
        //打开摊位
        else if (type == 9)
        {
            int result = args.GetInt32(index++, 0);

            // Result 1 shows the sys_shop_sliver_not_enough text rather than going through
            // ShowResult.
            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_6", PromptType.Style.OK);
            }
            else if (result == 1)
            {
                SystemText.ShowMsgTips("sys_shop_sliver_not_enough", PromptType.Style.OK);
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }
        }
        //历史记录
        if (type == 8)
        {
            // Each history entry takes five values and becomes one line formatted from
            // AuctionPanelHistoryBuy, in this order: name, converted time, price, sliverCost, then
            // des used as a text key.
            List<string> history = new List<string>();
            int count = args.GetInt32(index++, 0);
            for (int i = 0; i < count; i++)
            {
                string des = args.GetString(index++, string.Empty);
                int price = args.GetInt32(index++, 0);
                int sliverCost = args.GetInt32(index++, 0);
                long time = args.GetInt64(index++, 0);
                string name = args.GetWideStr(index++, string.Empty);

                history.Add(string.Format(TextManager.GetString("AuctionPanelHistoryBuy"), name, UtilTools.ConvertSecsToSecend(time), price, sliverCost, TextManager.GetString(des)));
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.ShowHistory(history);
        }

        //关注列表
        if (type == 7)
        {
            int count = args.GetInt32(index++, 0);
            favAuctionItems.Clear();

            for (int i = 0; i < count; i++)
            {
                long ID = args.GetInt64(index++, 0);
                AuctionItem item = new AuctionItem(ID,
                        args.GetString(index++, string.Empty),
                        args.GetInt32(index++, 0),
                        args.GetInt32(index++, 0),
                        0,
                        args.GetString(index++, string.Empty),
                        args.GetInt64(index++, 0),
                        args.GetInt64(index++, 0));
                // Favorite entries take seven values each, and canBuyTime is copied from
                // putOnTime, the field CheckFav compares with the current UTC value.
                item.canBuyTime = item.putOnTime;

                favAuctionItems.Add(ID, item);
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.ShowFavItems(favAuctionItems);
        }

        //关注
        if (type == 6)
        {
            // Adding a favorite requests the favorites list again whatever the result, then closes
            // the buy confirmation.
            int result = args.GetInt32(index++, 0);

            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_4", PromptType.Style.OK);
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }

            //关注一个成功刷新列表
            ObjectManager.mRole.GetFav();

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.buyConfirmPopup.SetActive(false);
        }

        //取消关注
        if (type == 12)
        {
            // Mirrors type 6 for removing a favorite, with its own success tip.
            int result = args.GetInt32(index++, 0);

            if (result == (int)EmAuctionResult.AR_OK)
            {
                SystemText.ShowMsgTips("AuctionResult00_5", PromptType.Style.OK);
            }
            else
            {
                ShowResult((EmAuctionResult)result);
            }

            //关注一个成功刷新列表
            ObjectManager.mRole.GetFav();

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.buyConfirmPopup.SetActive(false);
        }

        if (type == 11)
        {
            // Pairs of a 64-bit ID and an int are gathered into a new dictionary for
            // OnGetSumNumberReturn; the dictionary is not kept on the role.
            int count = args.GetInt32(index++, 0);
            Dictionary<long, int> dic = new Dictionary<long, int>();
            for (int i = 0; i < count; i++)
            {
                dic.Add(args.GetInt64(index++, 0), args.GetInt32(index++, 0));
            }

            AuctionPanel panel = UIManager.GetPanelScript<AuctionPanel>();
            if (panel != null) panel.OnGetSumNumberReturn(dic);
        }
    }

    void CheckFav()
    {
        // On each 0.6 tick, scans the favorites for a putOnTime exactly equal to the current UTC
        // value. A match lights the AuctionFav button on the main panel while AuctionPanel is not
        // open. This method only ever turns that button on.
        long utc = UtilTools.GetUTCTime();
        bool bOut = false;

        for (int i = 0; i < favAuctionItems.Count; i++)
        {
            bOut = bOut || favAuctionItems[favAuctionItems.mList[i]].putOnTime == utc;
        }

        if (!bOut) return;

        if (!UIManager.HasPanel<AuctionPanel>() && mPlayerMainPanel != null)
        {
            mPlayerMainPanel.npcBtns["AuctionFav"].SetActive(bOut);
        }
    }

    public void RefreshSearch()
    {
        // Repeats the search using the start and end saved by the last RequestList, with list
        // index 0.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.Search, 0, lastStart, lastEnd);
    }

    public void RequestList(int lastIndex, long start, long end = 0)
    {
        // The range is stored before sending so that RefreshSearch can reissue it after a
        // purchase.
        lastStart = start;
        lastEnd = end;

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.Search, lastIndex, start, end);
    }

    public void Buy(long auctionID, int num)
    {
        // The favorites list is requested right after the buy request, without waiting for the buy
        // reply.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.Buy, auctionID, num);

        GetFav();
    }

    /// <summary>
    /// 上架
    /// </summary>
    /// <param name="uid">物品uid</param>
    /// <param name="price">价格</param>
    /// <param name="num">数量</param>
    public void PutOn(int index, string uid, int price, int num)
    {
        // The stall index is sent ahead of the item uid, price and count.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.PutOn, index, uid, price, num);
    }

    public void PutOut(int index)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.PutOut, index);
    }

    public void RePutOut(int index)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.RePutOut, index);
    }

    /// <summary>
    /// 解锁摊位
    /// </summary>
    public void UnLockStall()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.OpenStall);
    }

    /// <summary>
    /// 请求已上架列表
    /// </summary>
    public void RequestMyPutOnItems()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.GetPutOnItems);
    }

    /// <summary>
    /// 请求预览列表
    /// </summary>
    public void RequestPreSaleList(int page)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, (int)EmAuctionAction.PreSaleList, page);
    }

    #endregion

}
