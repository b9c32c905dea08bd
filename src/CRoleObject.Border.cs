/*
 * Handles the role's border activity, time-limited scene, auction and camp battle traffic. Small
 * senders push custom messages with numeric subcodes to the server through GameCommand.SendCustom.
 * The OnBorderMSGReceive, OnTimeLimitSceneMSGReceive and OnMsg* handlers read a VarList by
 * advancing an index cursor and pass the decoded values to panels, timers and listener lists. Two
 * border activity windows are built from config entries and anchored to the current date, then
 * compared with local time on every read of isInBorderActivityTime. Camp battle handlers store
 * results in shared fields (campBattleState, campBattleHistoriesData, campBattleInfoData,
 * campBattleFlagInfo) that panels refresh from. Deferred work goes to named timers or a stored
 * correction-time delegate so it can be removed later.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Galletro.Sound;
using Galletro.Client.Core.Network;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using DeathGod;
using ProtoBuf;
using System.Text;
using FireEyeSdk;
using OTRT;
using Apgm;
using Galletro.CommonDefineOpt;
using Galletro.Base;
using DG.Tweening;
using Galletro.Core.Resource;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Sends auction subcode 8 with no arguments; nothing is read back in this method.
    /// </summary>
    public void GetRecord()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 8);
    }

    public void GetMoney()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 12);
    }

    /// <summary>
    /// Favorite and DelFavorite both send the auction id, with subcodes 6 and 14, so adding and
    /// removing are separate requests rather than one toggle.
    /// </summary>
    public void Favorite(long auctionID)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 6, auctionID);
    }

    public void DelFavorite(long auctionID)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 14, auctionID);
    }

    public void GetFav()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 7);
    }

    /// <summary>
    /// The start and end values are sent as given, as two Int64 arguments after subcode 11, with no
    /// ordering check on the client.
    /// </summary>
    public void GetSumNumber(Int64 start, Int64 end)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_AUCTION, 11, start, end);
    }

    /// <summary>
    /// A gold shortage goes to HaveEnoughMoney with jumpTo set, and its return value is not used.
    /// Every other result shows a tip keyed by its numeric value.
    /// </summary>
    private void ShowResult(EmAuctionResult result)
    {
        if (result == EmAuctionResult.EM_AUCTION_RESULT_LACK_GOLD)
        {
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, -1, jumpTo: true))
            {
            }
        }
        else
        {
            // The number is padded to two digits, so result value 3 gives key "AuctionResult03"
            // and value 12 gives "AuctionResult12".
            SystemText.ShowMsgTips("AuctionResult" + ((int)result).ToString("00"));
        }
    }

    /// <summary>
    /// Reads MonthCardEndDate into a value that starts at 0, so a card counts as active only when
    /// the queried end time is strictly later than GetUTCTime; an end time equal to now counts as
    /// expired.
    /// </summary>
    public static bool HaveMonthCard()
    {
        Int64 int64 = 0L;
        ObjectManager.mRole.mDataObject.QueryPropInt64("MonthCardEndDate", ref int64);
        if (int64 > UtilTools.GetUTCTime())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The month card gates the auction panel: vars are forwarded unchanged to CreatePanel, and
    /// without a card only the need-monthcard system text is shown.
    /// </summary>
    public static void OpenAuctionPanel(params object[] vars)
    {
        if (HaveMonthCard())
        {
            UIManager.CreatePanel<AuctionPanel>(true, vars);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_auction_need_monthcard"), true);
        }
    }

    /// <summary>
    /// The getter recomputes the flag from the current local time on every read, so a value
    /// assigned through the setter lasts only until the next get.
    /// </summary>
    public bool isInBorderActivityTime
    {
        get
        {
            _isInBorderActivityTime = CheckInBorderActivityTime();
            return _isInBorderActivityTime;
        }
        set
        {
            _isInBorderActivityTime = value;
        }
    }
    /// <summary>
    /// Once a SetBorderTime call has parsed both halves, later calls return at once, so the stored
    /// windows stay anchored to the date of that first successful parse.
    /// </summary>
    public void InitBorderTime()
    {
        if (haveInitBorderActivityTime == true)
        {
            return;
        }

        // Both windows are built before the state is evaluated. A window whose key fails to parse
        // keeps the values its fields already held, and a start can be updated while its end is
        // not.
        SetBorderTime("BorderActivityTime1", ref borderActivityStart1, ref borderActivityEnd1);
        SetBorderTime("BorderActivityTime2", ref borderActivityStart2, ref borderActivityEnd2);

        SetBorderActivityState();
    }

    /// <summary>
    /// Expects a value of the form H:M:S-H:M:S and adds each time to midnight of the current local
    /// date. Example: "20:00:00-21:30:00" splits on '-' into two parts, each part splits on ':'
    /// into three numbers, giving today 20:00:00 as the start and today 21:30:00 as the end.
    /// </summary>
    public void SetBorderTime(string key, ref DateTime startTime, ref DateTime endTime)
    {
        string val = GameConfigManager.GetConfigDataById(key);
        // A value with no '-' or with more than one gives a length other than 2, and the method
        // returns without touching either time.
        string[] spilts = val.Split(new char[] { '-' });

        if (spilts.Length != 2)
        {
            return;
        }

        DateTime now = UtilTools.GetLocalDataTime();
        now = now.Date;
        string[] start = spilts[0].Split(new char[] { ':' });
        if (start.Length != 3)
        {
            return;
        }
        // TimeSpan(days, hours, minutes, seconds) is built with days 0, so only the clock part of
        // the config value matters.
        startTime = now + new TimeSpan(0, UtilTools.IntParse(start[0]), UtilTools.IntParse(start[1]), UtilTools.IntParse(start[2]));
        string[] end = spilts[1].Split(new char[] { ':' });
        if (end.Length != 3)
        {
            return;
        }
        endTime = now + new TimeSpan(0, UtilTools.IntParse(end[0]), UtilTools.IntParse(end[1]), UtilTools.IntParse(end[2]));
        // The shared initialised flag is set only here, after both halves parse, so one good key
        // is enough to mark initialisation as done.
        haveInitBorderActivityTime = true;
    }

    /// <summary>
    /// Without initialisation the activity flag is forced to false and no panel or prompt is
    /// touched.
    /// </summary>
    public void SetBorderActivityState()
    {
        if (!haveInitBorderActivityTime)
        {
            _isInBorderActivityTime = false;
            return;
        }

        // After recomputing the flag, the head panel score is refreshed whether or not the window
        // is open.
        _isInBorderActivityTime = CheckInBorderActivityTime();
        PlayerHeadPanel headPanel = UIManager.GetPanelScript<PlayerHeadPanel>();
        if (headPanel != null)
        {
            headPanel.UpdateBoardScore();
        }
        if (_isInBorderActivityTime == true && GameSceneManager.GetSceneMode() == SceneMode.Border)
        {
            // The prompt fills the BorderActivityTips text with the two raw config strings, not
            // with the parsed DateTime values.
            SystemPrompt.ShowMsgBox(null, string.Format(TextManager.GetString("BorderActivityTips"), GameConfigManager.GetConfigDataById("BorderActivityTime1"), GameConfigManager.GetConfigDataById("BorderActivityTime2")), PromptType.Style.OK);
        }
    }

    /// <summary>
    /// Both bounds are exclusive, so a time exactly equal to a start or an end counts as outside.
    /// Example: for a window 20:00:00–21:00:00, the result at 20:00:00 is false and at 20:00:01 is
    /// true.
    /// </summary>
    private bool CheckInBorderActivityTime()
    {
        DateTime current = UtilTools.GetLocalDataTime();
        if ((current > borderActivityStart1 && current < borderActivityEnd1) ||
            (current > borderActivityStart2 && current < borderActivityEnd2))
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// The first int selects the message type, and i then walks the remaining arguments in the
    /// order each case reads them, so each case's read order must match the message layout. C#
    /// evaluates arguments left to right, so ExecuteCalls(args.GetString(i++), args.GetInt32(i++))
    /// reads the string before the int.
    /// </summary>
    public void OnBorderMSGReceive(int nid, VarList args, object context)
    {
        int i = 0;
        Border_MSG messageType = (Border_MSG)args.GetInt32(i++);
        switch (messageType)
        {
            case Border_MSG.None:
                break;
            // Acted on only inside a Border scene; in other scenes the daily countdown value is
            // left unread.
            case Border_MSG.ActivateBorderActive:
                if (GameSceneManager.GetSceneMode() == SceneMode.Border)
                {
                    OnEnterBorderActive();
                    SetBoederDailyTime(args.GetInt64(i++));
                }

                break;
            case Border_MSG.SyncAltarNationState:
                // The sync carries exactly four (string, int) pairs, each passed in order to the
                // onAltarNationChange listeners, which consumes eight arguments after the type.
                for (int index = 0; index < 4; index++)
                {
                    onAltarNationChange.ExecuteCalls(args.GetString(i++), args.GetInt32(i++));
                }
                break;
            case Border_MSG.ChangeAltarNationState:
                onAltarNationChange.ExecuteCalls(args.GetString(i++), args.GetInt32(i++));
                break;
            case Border_MSG.InformCamperBattle:
                break;
            case Border_MSG.NotNationAltarMap:
                // When this message arrives, the client asks for the altar nation state again.
                RequestAltarNationState();
                break;
            case Border_MSG.AltarSaveProgress:
                // If the main panel is missing, the handler returns before reading the state
                // argument.
                PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
                if (pmp == null)
                {
                    return;
                }
                // State 0 breaks the rescue and 2 starts it; any other value shows the rescue
                // success text.
                int state = args.GetInt32(i++);
                if (state == 0)
                {
                    pmp.BreakSavePrisoner();
                }
                else if (state == 2)
                {
                    pmp.StartSavePrisoner();
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("PlayerMainPanel_RescueingSuccess"));
                }
                break;
            case Border_MSG.PrisonerState:
                {
                    // The task NPC identifier is present only when result is 0; otherwise no third
                    // argument is read and an empty string is passed instead.
                    int result = args.GetInt32(i++);
                    string prisonerGuid = args.GetString(i++);
                    string taskNpc = string.Empty;
                    if (result == 0)
                    {
                        taskNpc = args.GetString(i++);
                    }
                    PlayPrisonerAnimation(result, prisonerGuid, taskNpc);
                }
                break;
            case Border_MSG.LiveDesCriminalInfo:
                // Three values are read in order and forwarded unchanged to the
                // onExcutedStateChange listeners.
                int resultInfo = args.GetInt32(i++);
                int change = args.GetInt32(i++);
                string name = args.GetString(i++);
                onExcutedStateChange.ExecuteCalls(resultInfo, change, name);
                break;
            case Border_MSG.GetBarrack:
                {
                    // Two award strings are converted and joined into one list, and each entry is
                    // added to the item pick panel in that order.
                    List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();
                    list.AddRange(AwardManager.ConvertToList(args.GetString(i++)));
                    list.AddRange(AwardManager.ConvertToList(args.GetString(i++)));

                    for (int j = 0; j < list.Count; j++)
                    {
                        ObjectManager.mRole.mItemPickPanel.AddItem(list[j]);
                    }
                }
                break;
            case Border_MSG.GoOnAttackTower:
                // Two (int, int) pairs are read, one UpdateTowerHP call per pair, and they are
                // read only when the main panel exists.
                if (mPlayerMainPanel != null)
                {
                    mPlayerMainPanel.UpdateTowerHP(args.GetInt32(i++), args.GetInt32(i++));
                    mPlayerMainPanel.UpdateTowerHP(args.GetInt32(i++), args.GetInt32(i++));
                }
                break;
            case Border_MSG.GoOnAttackTowerState:
                {
                    // Only the tower-begin state in a scene with id below 500 goes on. The
                    // activity unit is looked up for today's day of week with second argument 5,
                    // and a missing unit, a missing role or a closed activity ends the handler.
                    Border_ACTIV_STATE act_state = (Border_ACTIV_STATE)args.GetInt32(i++);
                    if (act_state == Border_ACTIV_STATE.FROTIER_TOWER_BEGIN && GameSceneManager.sceneID < 500)
                    {
                        DateTime now = UtilTools.GetLocalDataTime();
                        ActivityUnit unit = TemplateManager.GetTemplateData<ActivityTimeDownData>().GetActivityUnit((int)now.DayOfWeek, 5);
                        if (unit == null || ObjectManager.mRole == null)
                        {
                            return;
                        }
                        if (!ObjectManager.mRole.ActivityIsOpen(unit.ActivityID))
                        {
                            return;
                        }
                        // The transfer prompt is offered before the time string is read, so the
                        // countdown callback is still registered even if the player declines the
                        // transfer.
                        TransferToJZ();

                        string timeStr = args.GetString(i++);
                        if (!string.IsNullOrEmpty(timeStr))
                        {
                            // Any earlier pending callback is removed first, so only one countdown
                            // refresh is queued. The new delegate is stored so
                            // StartActivityCorrTime can remove it after it runs.
                            if (borderTimeCallBacks != null)
                            {
                                UtilTools.CorrectionTime.RemoveCalls(borderTimeCallBacks);
                            }
                            // The lambda captures act_state and timeStr, so the callback uses this
                            // message's values whenever the correction time fires.
                            UserDelegate.OnCallBack call = (param) =>
                            {
                                StartActivityCorrTime(act_state, timeStr);
                            };
                            UtilTools.CorrectionTime.AppendCalls(call);

                            borderTimeCallBacks = call;
                        }


                    }

                    break;
                }

            case Border_MSG.GoOnAttackTowerDestoryed:
                {
                    // The tip key is built by UtilTools.StringBuilder from "BorderTower_", the
                    // tower type number, "Nation_", and "0" when the nation matches the role's own
                    // or "1" otherwise.
                    TowerType towerType = (TowerType)args.GetInt32(i++);
                    int nation = args.GetInt32(i++);
                    SystemText.ShowMsgTips(TextManager.GetString(UtilTools.StringBuilder("BorderTower_", (int)towerType, "Nation_", nation == ObjectManager.mRole.Nation ? "0" : "1")));
                    break;
                }
        }

    }

    /// <summary>
    /// Converts an H:M:S clock time into seconds and subtracts GetLocalTotleSecond. Example:
    /// "20:30:00" gives 20*3600 + 30*60 = 73800, and with GetLocalTotleSecond at 72000 the left
    /// time is 1800; a smaller clock time gives a negative value, which is passed on unchanged. The
    /// callback then unregisters itself, so it runs once per registration.
    /// </summary>
    void StartActivityCorrTime(Border_ACTIV_STATE state, string timeStr)
    {
        // The string must have at least three ':' parts; with fewer, indexing strs[2] throws
        // IndexOutOfRangeException.
        string[] strs = timeStr.Split(new char[] { ':' });
        int leftTIme = UtilTools.IntParse(strs[0]) * 3600 + UtilTools.IntParse(strs[1]) * 60 + UtilTools.IntParse(strs[2]) - UtilTools.GetLocalTotleSecond();

        UIManager.CallPanelFunc<PlayerMainPanel>((panel, param) =>
        {
            (panel as PlayerMainPanel).FreshJZGFZTime(state, leftTIme);
        });

        UtilTools.CorrectionTime.RemoveCalls(borderTimeCallBacks);
        borderTimeCallBacks = null;
    }

    /// <summary>
    /// The border entry UI is shown only when the window is open at this moment, because
    /// isInBorderActivityTime recomputes on read; the head panel score is refreshed either way.
    /// </summary>
    void OnEnterBorderActive()
    {
        PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pmp != null && ObjectManager.mRole.isInBorderActivityTime)
        {
            pmp.OnEnterBorderScene();
        }
        PlayerHeadPanel headPanel = UIManager.GetPanelScript<PlayerHeadPanel>();
        if (headPanel != null)
        {
            headPanel.UpdateBoardScore();
        }
    }

    /// <summary>
    /// Uses the STATE_BANQUET header with subcode 1, not the auction header used by the senders
    /// above.
    /// </summary>
    public void RequestAltarNationState()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STATE_BANQUET, 1);
    }

    /// <summary>
    /// Registers a countdown named countTimeNameDaily that starts at countTime, with each tick
    /// handled by OnBorderCountDownHandler.
    /// </summary>
    public void SetBoederDailyTime(Int64 countTime)
    {
        TimerManager.AddTimerCount(countTimeNameDaily, countTime, OnBorderCountDownHandler);
    }

    /// <summary>
    /// Positive counts update the panel display, and a count of zero or below destroys the named
    /// timer. With no main panel the tick is ignored and the timer is not destroyed.
    /// </summary>
    void OnBorderCountDownHandler(int count, params object[] args)
    {
        PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pmp != null)
        {
            if (count > 0)
            {
                pmp.SetBorderDailyCountDownTime(count);
            }
            else
            {
                TimerManager.Destroy(countTimeNameDaily);
            }
        }
    }

    /// <summary>
    /// 播放囚犯的动画
    /// </summary>
    private void PlayPrisonerAnimation(int result, string strIdent, string strIdent2)
    {
        // Both identifiers are looked up, but only a missing prisoner ends the method; the task
        // NPC may be absent.
        CGameObject prisoner = ObjectManager.FindObject(strIdent);
        CGameObject taskNpc = ObjectManager.FindObject(strIdent2);
        if (prisoner == null)
        {
            return;
        }
        // The as-casts give null for objects that are not CNpcObject, which the result-0 branch
        // checks for the task NPC.
        CNpcObject npcPrisoner = prisoner as CNpcObject;
        CNpcObject npcTask = taskNpc as CNpcObject;

        
        // Result 0 animates the task NPC when it is present. Any other result releases
        // the prisoner, unless it is the special NPC id, and triggers its special talk line.
        if (result == 0)
        {
            if (npcTask != null && npcTask.mNpcInfo.ID.Equals("npc1401011"))
            {
                npcTask.DoAction(ActionName.AC_Attack1);
            }
        }
        else
        {
            if (!npcPrisoner.mNpcInfo.ID.Equals("npc1401011"))
            {
                npcPrisoner.DoAction(ActionName.Release);
            }
            if (npcPrisoner.cNpcTalk != null)
            {
                npcPrisoner.cNpcTalk.SpecialTalk();
            }
        }
    }

    /// <summary>
    /// Reads the message type first, then advances index through the payload in the order each case
    /// consumes it.
    /// </summary>
    public void OnTimeLimitSceneMSGReceive(int nid, VarList args, object context)
    {
        int index = 0;
        TimeLimitScene_MSG messageType = (TimeLimitScene_MSG)args.GetInt32(index++);
        switch (messageType)
        {
            case TimeLimitScene_MSG.SetCountDown:
                {
                    // Only a nation matching the role's Nation is handled. Outside the welfare
                    // scene a prompt offers travel to the SWTY position and the countdown value is
                    // left unread; inside it the Int64 countdown goes to the main panel.
                    if (args.GetInt32(index++) == Nation)
                    {
                        if (!GameSceneManager.bInWelfareScene())
                        {
                            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("BorderGoToSWTY"), PromptType.Style.CANCEL_OK, ConfirmTOSWTY);
                        }
                        else if (mPlayerMainPanel != null)
                        {
                            mPlayerMainPanel.SetWelfareCountDown(args.GetInt64(index++));
                        }
                    }
                    // The tower timer display is reset to FROTIER_TOWER_END with 0 for every
                    // SetCountDown message, whatever nation it names.
                    if (mPlayerMainPanel != null)
                    {
                        mPlayerMainPanel.FreshJZGFZTime(Border_ACTIV_STATE.FROTIER_TOWER_END, 0);
                    }
                }

                break;
            case TimeLimitScene_MSG.ShowSelectPrompt:
                break;
            case TimeLimitScene_MSG.UpdataTimeLimitSceneInfo:
                if (GameSceneManager.bInWelfareScene())
                {
                    // Destroying the old timer first keeps a single timer under this name.
                    TimerManager.Destroy("SCENE_NEXT_REFRESH_TIM");
                    // leftSeconds is the server's UTC target minus the current UTC time; for
                    // example, a target 90 seconds ahead gives 90, and a positive value hides the
                    // welfare state first. The timer is registered even when leftSeconds is zero
                    // or negative.
                    int leftSeconds = (int)(args.GetInt64(index++) - UtilTools.GetUTCTime());
                    if (leftSeconds > 0)
                    {
                        if (mPlayerMainPanel != null)
                        {
                            mPlayerMainPanel.SetWelfarePMPState(false);
                        }
                    }
                    TimerManager.AddTimerCount("SCENE_NEXT_REFRESH_TIM", leftSeconds, SetLimitSceneNextTime);
                }
                break;
            case TimeLimitScene_MSG.Dead:
                if (GameSceneManager.bInWelfareScene())
                {
                    // The object id arrives as an object and is converted to its string form for
                    // the lookup.
                    CGameObject player = ObjectManager.FindObject(args.GetObject(index++).ToString());
                    if (player != null)
                    {
                        player.DoAction(ActionName.AC_DIE);
                    }
                }       

                break;
        }
    }

    /// <summary>
    /// Timer tick. Leaving the welfare scene destroys the timer, but this tick still goes on to
    /// update the panel. Positive counts show the BorderNextBox text with the count, and zero or
    /// below restores the welfare state.
    /// </summary>
    private void SetLimitSceneNextTime(int count, params System.Object[] args)
    {
        if (!GameSceneManager.bInWelfareScene())
        {
            TimerManager.Destroy("SCENE_NEXT_REFRESH_TIM");
        }
        if (mPlayerMainPanel == null)
        {
            return;
        }
        if (count > 0)
        {
            mPlayerMainPanel.welfareTimeDown.GetComponentInChildren<Text>().text = string.Format(TextManager.GetString("BorderNextBox"), count);
        }
        else
        {
            mPlayerMainPanel.SetWelfarePMPState(true);
        }
    }


    private void ConfirmTOSWTY(PromptType data)
    {
        // The prompt data is not read; the destination always comes from the SWTY config key.
        string targetPos = GameConfigManager.GetConfigDataById("SWTY");
        GoToTargetPos(targetPos);
    }
    public void BorderSelectGotoTarget()
    {
        // Two-choice prompt that passes ConfirmTODFJXQ and ConfirmTODFLCQ as its callbacks, with
        // the BorderDFJXQ and BorderDFLCQ text keys.
        SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("BorderSelecteTarget"), PromptType.Style.CANCEL_OK, ConfirmTODFJXQ, null, ConfirmTODFLCQ, null, "BorderDFJXQ", "BorderDFLCQ");
    }

    private void ConfirmTODFJXQ(PromptType data)
    {
        // Nation 2 picks the _CT config key and every other nation the _JH key; ConfirmTODFLCQ
        // uses the same split.
        string targetPos = GameConfigManager.GetConfigDataById(Nation == 2 ? "JXQ_CT" : "JXQ_JH");
        GoToTargetPos(targetPos);
    }

    private void ConfirmTODFLCQ(PromptType data)
    {
        string targetPos = GameConfigManager.GetConfigDataById(Nation == 2 ? "LCQ_CT" : "LCQ_JH");
        GoToTargetPos(targetPos);
    }

    /// <summary>
    /// 传送到境作攻防战
    /// </summary>
    void TransferToJZ()
    {
        // A role with nation 0 is never offered the transfer, and nothing happens when the current
        // scene already equals BorderSceneId.
        if (ObjectManager.mRole.Nation == 0)
        {
            return;
        }
        int borderSceneId = GameConfigManager.GetIntVal("BorderSceneId");
        if (borderSceneId != GameSceneManager.sceneID)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("BorderJZGFZTransfer"), PromptType.Style.CANCEL_OK, (args) =>
            {
                // The scene id is captured, and the transfer is sent only if the player confirms.
                MessageHandler.Transfer(borderSceneId);
            }, sureText: "BorderJZGFZTransferSure");
        }
    }

    /// <summary>
    /// Resolves a target id to a scene and position, and an unknown id does nothing. The scene id
    /// is evaluated through Expression.Express and formatted with F0 into a whole-number string,
    /// then passed to FindPath with 5f and an empty completion callback.
    /// </summary>
    public void GoToTargetPos(string targetId)
    {
        TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetId);

        if (target == null)
        {
            return;
        }

        FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, 5f, () =>
        {
        });

    }

    public void LimitTimeSceneOpenBox(string uid)
    {
        // The uid string is converted to an ObjectID before it is sent with subcode 0.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LIMIT_TIME_SCENE, 0, ObjectID.FromString(uid));
    }

    /// <summary>
    /// Keyed by mstrIdent, so a duplicate identifier is ignored and fires no callback; the add
    /// callback fires only for player objects.
    /// </summary>
    public void AddCGameObj(CGameObject obj)
    {
        if (!playerViewObjDic.ContainsKey(obj.mstrIdent))
        {
            playerViewObjDic[obj.mstrIdent] = obj;
            if (obj is CPlayerObject && AddCGameObjCallBack != null)
            {
                AddCGameObjCallBack();
            }
        }
    }

    /// <summary>
    /// Removing an identifier that is not stored does nothing; the remove callback fires only for
    /// player objects.
    /// </summary>
    public void RemoveCGameObj(CGameObject obj)
    {
        if (playerViewObjDic.ContainsKey(obj.mstrIdent))
        {
            playerViewObjDic.Remove(obj.mstrIdent);
            if (obj is CPlayerObject && RemoveCGameObjCallBack != null)
            {
                RemoveCGameObjCallBack();
            }
        }

    }

    /// <summary>
    /// The first int is a popup flag (1 means true) and the second is the battle state. The state
    /// is stored in campBattleState before SetCampBattleCountdown reads it. Outside camp battle
    /// scenes, prepare or start reads the next int as milliseconds and passes whole seconds, so
    /// 65500 becomes 65, while end hides the entry button.
    /// </summary>
    public void OnMsgBattleStart(VarList args, int index)
    {
        bool bPop = args.GetInt32(index++) == 1;
        MessageDefine.BattleState state = (MessageDefine.BattleState)args.GetInt32(index);
        campBattleState = state;
        if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
        {
            if (state == MessageDefine.BattleState.BATTLE_STATE_PREPARE || state == MessageDefine.BattleState.BATTLE_STATE_START)
            {
                index++;
                SetCampBattleCountdown(args.GetInt32(index) / 1000, bPop);
            }
            else if (state == MessageDefine.BattleState.BATTLE_STATE_END && UIManager.HasPanel<PlayerMainPanel>())
            {
                //离开活动时，入口结束
                PlayerMainPanel pmp = ObjectManager.mRole.mPlayerMainPanel;
                if (pmp != null)
                {
                    pmp.VisialActivityBtn(PlayerMainPanel.FunBtnDefine.CampBattle, 0, false);
                }
            }
            return;
        }
        else
        {
            // Inside a camp battle scene, index is advanced past the state so the lambda reads the
            // following int, divided by 1000, for HandleEnterCampBattle.
            index++;
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.CallPanelFunc<PlayerMainPanel>((panel , arg) =>
                {
                    (panel as PlayerMainPanel).HandleEnterCampBattle(args.GetInt32(index) / 1000);
                });
            }
        }
    }

    /// <summary>
    /// Any state other than prepare destroys the BattleCountDown timer first. A positive count
    /// shows the entry button with the count and, when bPop is set and the camp battle function
    /// check passes, a join prompt whose confirm calls OnLogicJoinBattle; zero or below hides the
    /// button.
    /// </summary>
    private void SetCampBattleCountdown(int count, bool bPop)
    {
        if (campBattleState != MessageDefine.BattleState.BATTLE_STATE_PREPARE)
        {
            TimerManager.Destroy("BattleCountDown");
        }
        if (count > 0)
        {
            if (bPop && CheckFuncActivity(CRoleObject.FuncType.CampBattleInfo, false))
            {
                SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("CampBattle_CampStartTip"), PromptType.Style.CANCEL_OK, (data) =>
                {
                    MessageHandler.OnLogicJoinBattle();
                },
                null,
                null,
                null,
                TextManager.GetUIString("CampBattle_Join"),
                TextManager.GetUIString("CampBattle_Leave"));
            }
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
                if (pmp != null)
                {
                    pmp.VisialActivityBtn(PlayerMainPanel.FunBtnDefine.CampBattle, count);
                }
            }
        }
        else
        {
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
                if (pmp != null)
                {
                    pmp.VisialActivityBtn(PlayerMainPanel.FunBtnDefine.CampBattle, count, false);
                }
            }
        }
    }

    public void OnMsgBattleHistory(VarList args, int index)
    {
        // The win rate is scaled by 100 and rounded to two decimals, so 0.56789 becomes 56.79.
        campBattleWinning = (float)Math.Round(args.GetFloat(index) * 100, 2);
        index++;
        // The history list is cleared before the count and its (date, camp, result) triples are
        // read, so each message replaces the previous history.
        campBattleHistoriesData.Clear();
        int historyCount = args.GetInt32(index);
        for (int i = 0; i < historyCount; i++)
        {
            MessageDefine.CampBattleHistory history = new MessageDefine.CampBattleHistory();
            // index is advanced before each read because it still points at the count or at the
            // previous field.
            index++;
            history.Date = args.GetString(index);
            index++;
            history.CampType = (MessageDefine.EnumCamp)args.GetInt32(index);
            index++;
            history.Result = (MessageDefine.CampBattleResult)args.GetInt32(index);
            campBattleHistoriesData.Add(history);
        }

        if (UIManager.HasPanel<CampPanel>())
        {
            UIManager.CallPanelFunc<CampPanel>((panel, param) =>
            {
                (panel as CampPanel).RefreshCampBattleHistory();
            });
        }
    }

    public void OnMsgBattleInfo(VarList args, int index, bool canOpenCampBattle)
    {
        MessageDefine.CampBattleInfo info = new MessageDefine.CampBattleInfo();
        // canOpenCampBattle sets the layout: four ints (camp, state, week, countdown) when true,
        // otherwise a single player count. The new info replaces campBattleInfoData either way,
        // and the fields not read keep their defaults.
        if (canOpenCampBattle)
        {
            info.CampType = (MessageDefine.EnumCamp)args.GetInt32(index);
            index++;
            info.State = (MessageDefine.EnumState)args.GetInt32(index);
            index++;
            info.Week = args.GetInt32(index);
            index++;
            info.CountDown = args.GetInt32(index);
        }
        else
        {
            info.curPlayerNum = args.GetInt32(index);
        }

        campBattleInfoData = info;

        if (UIManager.HasPanel<CampPanel>())
        {
            UIManager.CallPanelFunc<CampPanel>((panel, param) => 
            {
                (panel as CampPanel).RefreshMainUI(canOpenCampBattle);
            });
        }
    }

    public void OnMsgBattleAward(VarList args, int index)
    {
        var rewardData = TemplateManager.GetTemplateData<BattleRewardData>();
        // The reward id is read first and the state int after it. When the template is unknown,
        // nothing more is read and the panel is not updated.
        Reward reward = rewardData.GetTemplate(args.GetString(index++));
        if (reward != null)
        {
            List<PackDataViewBaseItem> awards = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward));
            int state = args.GetInt32(index);

            if (UIManager.HasPanel<CampPanel>())
            {
                UIManager.CallPanelFunc<CampPanel>((panel, args2) =>
                {
                    (panel as CampPanel).SetBattleAwards(awards, state);
                });
            }
        }
    }

    public void OnMsgOpenAwardPanel(VarList args, int index)
    {
        var rewardData = TemplateManager.GetTemplateData<BattleRewardData>();
        Reward reward = rewardData.GetTemplate(args.GetString(index));
        // Opens the award panel with the converted reward list, the getAward type and true as its
        // show parameters.
        UIManager.CreatePanel<TaskAwardPanel>(showParams: new object[] { AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward)), TaskAwardPanel.AwardType.getAward, true});
    }

    public void OnMsgOpenDeadPromptPanel(VarList args, int index)
    {
        // Only the fifth slot comes from the message, widened from int to long; the other slots
        // are fixed values.
        object[] arrPanelInfo = new object[]
            {
                string.Empty, 
                0L,
                2,
                string.Empty,
                (long)args.GetInt32(index),
                0
            };
        UIManager.CreatePanel<DeadPromptPanel>(true, arrPanelInfo);
    }

    public void OnMsgCloseDeadPromptPanel(VarList args, int index)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        // Plays the revive effect on the role, snaps the camera, then hides the death prompt if it
        // is open.
        Instance.Get<EffectControl>().PlayEffect("EModel_Revive", ObjectManager.mRole);
        GameSceneManager.SetCameraImmidietely();
        if (UIManager.HasPanel<DeadPromptPanel>())
        {
            UIManager.GetPanelScript<DeadPromptPanel>().HideSelf();
        }
    }

    public void OnMsgKillCountDown(VarList args, int index)
    {
        // Both values are read only when the camp battle part exists.
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            int killCount = args.GetInt32(index++);
            int coolTime = args.GetInt32(index++);
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ComboCountDown(killCount, coolTime);
        }
    }

    public void OnMsgChooseJob(VarList args, int index)
    {
        MessageDefine.EnumJobChoose choose = (MessageDefine.EnumJobChoose)args.GetInt32(index);

        // Atk and Def play the same revive effect; any other value does nothing.
        switch (choose)
        {
            case MessageDefine.EnumJobChoose.Atk:
                Instance.Get<EffectControl>().PlayEffect("EModel_Revive", ObjectManager.mRole);              
                break;
            case MessageDefine.EnumJobChoose.Def:
                Instance.Get<EffectControl>().PlayEffect("EModel_Revive", ObjectManager.mRole);
                break;
            default:
                break;
        }
    }

    public void OnMsgCatchFlagTip(VarList args, int index)
    {
        short flagIndex = 0;
        short HolderCamp = 0;
        // One int packs two shorts, which SplitShort separates into the flag index and the holding
        // camp. The holder is compared with the role's Nation to choose the own or enemy text.
        MathUtils.SplitShort((UInt32)args.GetInt32(index), ref flagIndex, ref HolderCamp);

        string flagName = TextManager.GetUIString(string.Format("CampBattle_{0}", flagIndex));
        string campId;
        if (HolderCamp == ObjectManager.mRole.Nation)
        {
            campId = TextManager.GetString("CampBattle_Own");
        }
        else
        {
            campId = TextManager.GetString("CampBattle_Enemy");
        }

        SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("CampBattle_CatchFlag"), flagName, campId));
    }

    public void OnMsgFlagWarning(VarList args, int index)
    {
        // The int picks a CampBattle_{n} UI string, so 3 gives CampBattle_3, which fills the
        // FlagWarning text.
        string flagName = TextManager.GetUIString(string.Format("CampBattle_{0}", args.GetInt32(index)));
        SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("CampBattle_FlagWarning"), flagName));
    }

    public void OnMsgSyncMapInfo(VarList args, int index)
    {
        // Reads a count, then for each entry a catch flag and one int that SplitByte unpacks into
        // index, holder, camp and hp.
        int entryCount = args.GetInt32(index++);
        for (int i = 0; i < entryCount; i++)
        {
            bool bCatch = args.GetInt32(index++) == 1;

            sbyte idx = 0;
            sbyte Holder = 0;
            sbyte camp = 0;
            sbyte hp = 0;

            MathUtils.SplitByte((UInt32)args.GetInt32(index++), ref idx, ref Holder, ref camp, ref hp);
            MessageDefine.CampBattleMapInfo mapInfo = new MessageDefine.CampBattleMapInfo
            {
                FlagIndex = idx,
                OwnCampType = (CampType)Holder,
                CampType = (MessageDefine.EnumCamp)camp,
                Hp = hp
            };

            // Camp 0 is neutral, and a holder equal to the role's Nation means the flag is already
            // held. Otherwise bCatch chooses between can and cannot.
            if (camp == 0)
            {
                mapInfo.State = MessageDefine.EnumBattleFlagState.Neutral;
            }
            else if (ObjectManager.mRole.Nation == Holder)
            {
                mapInfo.State = MessageDefine.EnumBattleFlagState.Already;
            }
            else if (ObjectManager.mRole.Nation != Holder)
            {
                if (bCatch)
                {
                    mapInfo.State = MessageDefine.EnumBattleFlagState.Can;
                }
                else
                {
                    mapInfo.State = MessageDefine.EnumBattleFlagState.Cannot;
                }
            }

            // If the battle part is not built yet, the update is queued in campBattleCallBack
            // instead of being applied now.
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                if (UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ChangeFlagInfo(mapInfo);
                }
                else
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().campBattleCallBack.Add((part) =>
                    {
                        part.ChangeFlagInfo(mapInfo);
                    });
                }
            }

            // Entries are keyed by flag index, so later messages overwrite earlier ones.
            // ChangeFlagColor then runs for that index with false.
            if (!campBattleFlagInfo.ContainsKey(idx))
            {
                campBattleFlagInfo.Add(idx, mapInfo);
            }
            else
            {
                campBattleFlagInfo[idx] = mapInfo;
            }

            ChangeFlagColor(idx, false);


        }

        // The flag guide starts once, after all entries are processed, and only if the battle part
        // exists.
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.StartFlagGuide();
        }
    }

    public void OnMsgSyncCampInfo(VarList args, int index)
    {
        int atkScore = 0;
        int defScore = 0;
        // The count is read at index, and each entry advances index before its read. Each packed
        // int splits into a camp type and a score: type 1 fills atkScore and type 2 fills
        // defScore, and later entries of the same type overwrite earlier ones.
        int entryCount = args.GetInt32(index, 0);
        for (int i = 0; i < entryCount; i++)
        {
            index++;
            short CampType = 0;
            short Value = 0;
            MathUtils.SplitShort((uint)args.GetInt32(index), ref CampType, ref Value);

            if (CampType == 1)
            {
                atkScore = Value;
            }
            if (CampType == 2)
            {
                defScore = Value;
            }
        }

        int oScore = 0;
        int dScore = 0;

        // For nation 1 on attack or nation 2 on defend, the attack score goes to dScore and the
        // defend score to oScore; every other combination uses the reverse. Example: with atk 30
        // and def 10, nation 1 attacking gives oScore 10 and dScore 30.
        if ((ObjectManager.mRole.Nation == 1 && ObjectManager.mRole.Camp == MessageDefine.EnumCamp.Attack)
            || (ObjectManager.mRole.Nation == 2 && ObjectManager.mRole.Camp == MessageDefine.EnumCamp.Defend))
        {
            dScore = atkScore;
            oScore = defScore;
        }
        else
        {
            dScore = defScore;
            oScore = atkScore;
        }

        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.BindCampInfo(oScore, dScore);
        }
    }

    public void OnMsgSyncSelfInfo(VarList args, int index)
    {
        short kill = 0;
        short occupy = 0;
        // One int packs the kill and occupy counts as two shorts, and they are bound only when the
        // main panel exists.
        MathUtils.SplitShort((UInt32)args.GetInt32(index), ref kill, ref occupy);

        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.GetPanelScript<PlayerMainPanel>().BindSelfInfo(kill, occupy);
        }
    }


}
