/*
 * Drives part of the main HUD: red-point toggles, the minimap controller, a set of contextual
 * shortcut buttons, a challenge countdown, guild break and guild drink entry checks, PVP mode with
 * its countdown, and the follow-partner widget. InitNPCBtns fills npcBtns (shortcut containers by
 * key) and activeNpcID (the CheckPos tied to some keys). Most later methods look buttons up by
 * those same string keys, so InitNPCBtns has to run before them. Timers are started and destroyed
 * by name through TimerManager, so every start and stop of one countdown must use the same name
 * string.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// The text before the first underscore in args[0] picks the red point. For example "8_x" reads
    /// button state 8 into slot 8, and "1_x" reads state 1 into slot 9. Any other number is
    /// ignored. A state of 1 shows the point and any other value hides it.
    /// </summary>
    void BtnStateChangedCallBack(params object[] args)
    {
        var key = args[0] as string;
        var numIndex = int.Parse(key.Split('_')[0]);
        if (numIndex == 8)
        {
            mainViewRedPoints[8].SetActive( ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(numIndex) == 1);
        }
        else if (numIndex == 1)
        {
            mainViewRedPoints[9].SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(numIndex) == 1);
        }
    }
    /// <summary>
    /// The flag goes straight into red-point slot 7.
    /// </summary>
    void ShowActivityRedPointCallBack(bool obj)
    {
        const int GuildSigninBtnIndex = 7;
        mainViewRedPoints[GuildSigninBtnIndex].SetActive(obj);
    }

    /// <summary>
    /// Passing null clears the tipper's panel action. Nothing happens when no tipper exists.
    /// </summary>
    public void ClearMainViewRedPoint()
    {
        if(mainViewTipper != null)
        {
            mainViewTipper.SetPanelAction(null);
        }
    }

    /// <summary>
    /// Does nothing until mainViewRedPoints is assigned. childIndex must lie within the array.
    /// </summary>
    public void UpdateMainViewRedPoints(int childIndex, bool stateBools)
    {
        if(mainViewRedPoints != null)
        {
            mainViewRedPoints[childIndex].SetActive(stateBools);
        }
    }
    #region 小地图
    /// <summary>
    /// OnChangeSceneMiniMapUpdate and MapUpdate use the controller created here.
    /// </summary>
    void InitMiniMap()
    {
        m_minimapController = new MinimapController();
    }

    /// <summary>
    /// Looks up the comparison data for the current scene ID and disposes the controller's previous
    /// state. It then re-initialises the controller under this panel's transform and activates it,
    /// so each scene change rebuilds the minimap for the new scene.
    /// </summary>
    void OnChangeSceneMiniMapUpdate()
    {
        SceneIdComparision sceneIDComparisionData = null;
        sceneIDComparisionData = MapConfigManager.GetSceneIDComparisionData(GameSceneManager.sceneID);
        if (m_minimapController != null)
        {
            m_minimapController.OnDispose();
        }
        m_minimapController.InitController(gameObject.transform, sceneIDComparisionData);
        m_minimapController.Active = true;
    }

    /// <summary>
    /// Forwards the per-update tick to the minimap. Before InitMiniMap runs this is a no-op.
    /// </summary>
    void MapUpdate(params object[] args)
    {
        if (m_minimapController != null)
            m_minimapController.Update();
    }

    /// <summary>
    /// The click handlers below read the CheckPos stored in activeNpcID under their own key at
    /// click time, not at bind time. So the null placeholders set here only need to be replaced
    /// before the matching button is pressed.
    /// </summary>
    void InitNPCBtns()
    {
        activeNpcID = new Dictionary<string, CheckPos>();

        // The challenge button is not in npcBtns. It is shown and hidden through its parent
        // object, so HideAllFunction does not touch it.
        challengeBtn = gameObject.FindChild<Button>("ChallengeBtn");
        activeNpcID["ChallengeBtn"] = null;
        challengeCountDown = gameObject.FindChild<Text>("ChallengeText");
        BindButton(challengeBtn, () =>
        {
            // Accepting sends the remaining seconds as milliseconds, so 12 becomes 12000. It then
            // destroys the countdown timer, so the zero-count branch of
            // OnChallengeCountDownHandler no longer calls ReplyChallenge(0).
            ObjectManager.mRole.OnReceiveChallenge(challengeCountDownTime * 1000, challengeName, killTime);
            TimerManager.Destroy(name + "challengeTime");
            challengeBtn.transform.parent.gameObject.SetActive(false);

        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        npcBtns = new Dictionary<string, GameObject>();

        npcBtns.Add("SayGood", gameObject.FindChild("SayGood"));
        BindButton("SayGoodBtn", () =>
        {
            UIManager.CreatePanel<SayGoodPanel>();
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("Treat", gameObject.FindChild("Treat"));
        activeNpcID["Treat"] = null;
        BindButton("TreatBtn", () =>
        {
            UIManager.CreatePanel<TreatPanel>(true, activeNpcID["Treat"]);
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("SceneBox", gameObject.FindChild("SceneBox"));
        activeNpcID["SceneBox"] = null;
        // The box cannot be opened while linkNPC is set or while mReadyRide is true. A mounted
        // player is first sent through OnRideBtnClick, and the wait slider starts 0.5 s later.
        BindButton("SceneBoxBtn", () =>
        {
            if (ObjectManager.mRole.linkNPC != null)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("OnEscortNotCollect"));
                return;
            }
            if (ObjectManager.mRole.mReadyRide)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MountRidingTip"));
                return;
            }
            if (ObjectManager.mRole.isOnMount)
            {
                OnRideBtnClick();
                TimerManager.AddDelayTimer("WaitRideDown", 0.5f, (args) =>
                {
                    // The CheckPos is read again after the delay, and the slider starts only if an
                    // entry is still stored then.
                    if (activeNpcID["SceneBox"] != null)
                    {
                        // Slider length comes from the config key "SceneBoxTime_" plus the npcID,
                        // so npcID 5 reads "SceneBoxTime_5". When the slider completes, the box is
                        // opened and the shortcut hidden.
                        ShowWaitSlider(GameConfigManager.GetIntVal("SceneBoxTime_" + activeNpcID["SceneBox"].npcID), () =>
                        {
                            OpenTreasureBox(activeNpcID["SceneBox"].NPCstrID);
                            npcBtns["SceneBox"].SetActive(false);
                        });
                    }

                });

            }
            else
            {
                ShowWaitSlider(GameConfigManager.GetIntVal("SceneBoxTime_" + activeNpcID["SceneBox"].npcID), () =>
                {
                    OpenTreasureBox(activeNpcID["SceneBox"].NPCstrID);
                    npcBtns["SceneBox"].SetActive(false);
                });
            }

        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("OfferNpc", gameObject.FindChild("OfferNpc"));
        BindButton("OfferNpcBtn", () =>
        {
            UIManager.CreatePanel<ChallengConfirmPanel>(true, activeNpcID["OfferNpc"].npcID);
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("ChallengeNpc", gameObject.FindChild("ChallengeNpc"));
        BindButton("ChallengeNpcBtn",

        () =>
        {
            // Takes the boss list for floor floorCount + 1, with 3 as the first argument, and
            // opens the solo panel on its first entry.
            List<BossClient> bossList = TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList(3, floorCount + 1);
            UIManager.CreatePanel<BossSoloPanel>(true, bossList[0]);

        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("BossTrainNpc", gameObject.FindChild("BossTrainNpc"));
        activeNpcID["BossTrainNpc"] = null;
        BindButton("BossTrainNpcBtn",
        () =>
        {
            UIManager.CreatePanel<BossTrainPanel>(true, (CNpcObject)ObjectManager.FindObject(activeNpcID["BossTrainNpc"].NPCstrID));
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("Worship", gameObject.FindChild("Worship"));
        activeNpcID["Worship"] = null;
        BindButton("WorshipBtn",
        () =>
        {
            UIManager.CreatePanel<WorshipPanel>(true, (CNpcObject)ObjectManager.FindObject(activeNpcID["Worship"].NPCstrID));
        }, UIBase.ButtonAniType.shake, false, false, 118);

        // GuildDrink, GuildBreak and GuildImp are found by full path under FunctionBtns. The other
        // shortcuts are found by name alone.
        npcBtns.Add("GuildDrink", gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/GuildDrink"));
        activeNpcID["GuildDrink"] = null;
        BindButton(gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/GuildDrink/GuildDrinkmage/GuildDrinkBtn"),
        OnClickGuildDrinkBtn, UIBase.ButtonAniType.shake, true, 0f, 118);


        npcBtns.Add("CallEscort", gameObject.FindChild("CallEscort"));
        activeNpcID["CallEscort"] = null;
        BindButton("CallEscortBtn",
        () =>
        {
            // Picks the find-path row whose ActivityType is 11 and whose Nation matches the
            // role's.
            ActivityFindPathData path = TemplateManager.GetTemplateData<ActivityFindPathData>();
            var data = path.Query((tempData) =>
            {
                if (tempData.ActivityType == 11 && tempData.Nation == ObjectManager.mRole.Nation)
                {
                    return true;
                }
                return false;
            });

            // With a TalkID, the dialog plays first and TaskStagePanel opens in its completion
            // callback. Without one, the panel opens at once.
            if (!string.IsNullOrEmpty(data.TalkID))
            {
                Instance.Get<DialogControl>().StartCommonDialog(data.TalkID, data.GuideNPC, string.Empty, () =>
                {
                    UIManager.CreatePanel<TaskStagePanel>(true, true, data.GuideNPC);
                });
            }
            else
            {
                UIManager.CreatePanel<TaskStagePanel>(true, true, data.GuideNPC);
            }
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("FriendRequest", gameObject.FindChild("FriendRequest"));
        BindButton("FriendRequestBtn",
        () =>
        {
            // CallPanelFunc runs OnFriendPanelOpen against the FriendPanel just created, which
            // selects the apply tab.
            UIManager.CreatePanel<FriendPanel>();
            UIManager.CallPanelFunc<FriendPanel>(OnFriendPanelOpen);
            npcBtns["FriendRequest"].SetActive(false);
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("GiftReceive", gameObject.FindChild("GiftReceive"));
        BindButton("GiftReceiveBtn",
        () =>
        {
            UIManager.CreatePanel<FriendPanel>();
            UIManager.CallPanelFunc<FriendPanel>(OnFriendPanelOpenForGiftHistory);
            npcBtns["GiftReceive"].SetActive(false);
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("Apprentice", gameObject.FindChild("Apprentice"));
        BindButton("ApprenticeBtn",
        () =>
        {
            // Apprentice and Master open the same Apply mode. MATask opens TaskShare mode.
            UIManager.CreatePanel<MAPromptApplyPanel>(true, MAPromptApplyPanel.OpenType.Apply);

        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("Master", gameObject.FindChild("Master"));
        BindButton("MasterBtn",
        () =>
        {
            UIManager.CreatePanel<MAPromptApplyPanel>(true, MAPromptApplyPanel.OpenType.Apply);

        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("MATask", gameObject.FindChild("MATask"));
        BindButton("MATaskBtn",
        () =>
        {
            UIManager.CreatePanel<MAPromptApplyPanel>(true, MAPromptApplyPanel.OpenType.TaskShare);

        }, UIBase.ButtonAniType.shake, false, false, 118);
        npcBtns.Add("Prisoner", gameObject.FindChild("Prisoner"));
        activeNpcID["Prisoner"] = null;
        BindButton("PrisonerBtn",
        () =>
        {
            // Resolves the NPC of the check position the player is currently inside. A prisoner of
            // another nation hides the shortcut, calls Kill on t when set, and shows the failure
            // text. A prisoner of the player's own nation starts the rescue slider.
            CGameObject prisoner = ObjectManager.FindObject(CheckPosManager.NowEnterCheckPos().NPCstrID);
            if (prisoner != null)
            {
                int prisonerNation = 0;
                prisoner.mDataObject.QueryPropInt("Nation", ref prisonerNation);

                if (prisonerNation != ObjectManager.mRole.Nation)
                {
                    npcBtns["Prisoner"].SetActive(false);
                    if (t != null)
                        t.Kill();
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("PlayerMainPanel_RescueingFailed"));

                }
                else
                {
                    ShowSavePrisonerSlider(prisoner);
                }

            }
            else
            {
                // When no object is found, the shortcut is hidden and t is killed the same way,
                // but no text is shown.
                LogSystem.Log("No GameObject");
                npcBtns["Prisoner"].SetActive(false);
                if (t != null)
                    t.Kill();
            }
        }, UIBase.ButtonAniType.shake, false, false, 118);
        npcBtns.Add("DestoryRepair", gameObject.FindChild("DestoryRepair"));

        //拍卖行-关注按钮
        npcBtns.Add("AuctionFav", gameObject.FindChild("AuctionFav"));
        BindButton("AuctionFavBtn",
        () =>
        {
            // Opens the auction panel on its Favourite tab and hides the shortcut.
            CRoleObject.OpenAuctionPanel(AuctionPanel.AuctionT.Favourite);
            npcBtns["AuctionFav"].SetActive(false);
        }, UIBase.ButtonAniType.shake, false, false, 118);
        activeNpcID["LimitSceneBox"] = null;
        npcBtns.Add("LimitSceneBox", gameObject.FindChild("LimitSceneBox"));
        BindButton("LimitSceneBoxBtn",
        () =>
        {
            // Unlike SceneBox, this asks to open the box at once, with no wait slider.
            ObjectManager.mRole.LimitTimeSceneOpenBox(activeNpcID["LimitSceneBox"].NPCstrID);
        }, UIBase.ButtonAniType.shake, false, false, 118);

        npcBtns.Add("GuildBreak", gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/GuildBreak"));
        activeNpcID["GuildBreak"] = null;
        BindButton(gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/GuildBreak/GuildBreakImage/GuildBreakBtn"),
            OnClickGuildBreakBtn, UIBase.ButtonAniType.shake, true, 0f, 118);

        npcBtns.Add("GuildImp", gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/GuildImp"));
        activeNpcID["GuildImp"] = null;
        BindButton(gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/GuildImp/GuildImp/GuildImpBtn"),
        () =>
        {
            UIManager.CreatePanel<GuildInfoPanel>(true, 6);
            npcBtns["GuildImp"].SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        npcBtns.Add("HelperTip", gameObject.FindChild("HelperTip"));
        BindButton(gameObject.FindChild<Button>("HelperTipBtn"),
        () =>
        {
            UIManager.CreatePanel<HelperPanel>();
            npcBtns["HelperTip"].SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // FrameTip is kept in downFrameObj, not in npcBtns.
        downFrameObj = gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/FrameTip");
        var btn = downFrameObj.FindChild<Button>("FrameTipImage/FrameTipBtn");
        BindButton(btn, () =>
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("PlayerMainPanel_FpsTip"), PromptType.Style.CANCEL_OK, (type) =>
            {
                // Confirming lowers ImageQuality by one step. The tip hides as soon as the box
                // appears, whatever the player chooses.
                SystemSetting.ImageQuality -= 1;
            }, null, null, null, string.Empty, string.Empty);
            downFrameObj.gameObject.SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Once the auction panel exists, invokes its Favourite tab action. A null view is ignored.
    /// </summary>
    void OnCallAuctionPanel(PanelLogic pView, params object[] args)
    {
        if (pView == null)
        {
            return;
        }
        (pView as AuctionPanel).tabActions[(int)AuctionPanel.AuctionT.Favourite].Invoke();
    }

    /// <summary>
    /// Shows the DestoryRepair container and binds the first Button under it. A click runs the
    /// caller's action, then hides the container.
    /// </summary>
    public void BindDestoryRepairBtn(UnityEngine.Events.UnityAction action)
    {
        GameObject obj;
        if (npcBtns.TryGetValue("DestoryRepair", out obj))
        {
            obj.SetActive(true);
            BindButton(obj.GetComponentInChildren<UnityEngine.UI.Button>(), () =>
            {
                action();
                obj.SetActive(false);
            }, UIBase.ButtonAniType.none);
        }
    }

    /// <summary>
    /// Shows the shortcut when there is at least one apply record and the Friends function is
    /// active. Otherwise the current visibility is left as it is.
    /// </summary>
    void SetFriendRequestBtnState(object[] args)
    {
        var unreadApply =
        ObjectManager.mRole.applyRecord.GetAllData().Count;
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends, false))
        {
            npcBtns["FriendRequest"].SetActive(unreadApply != 0);
        }
    }

    /// <summary>
    /// Shows the gift shortcut with no further checks.
    /// </summary>
    void SetGiftReceiveBtnState(object[] args)
    {
        npcBtns["GiftReceive"].SetActive(true);
    }

    /// <summary>
    /// Callback for CallPanelFunc. A null panel ends it early.
    /// </summary>
    void OnFriendPanelOpen(PanelLogic panel, object[] args)
    {
        if (panel == null)
        {
            return;
        }
        var fp = panel as FriendPanel;
        fp.SelectRecord(FriendPanel.FriendPanelTab.friendApply);
    }

    /// <summary>
    /// Same pattern as OnFriendPanelOpen, but opens the gift history.
    /// </summary>
    void OnFriendPanelOpenForGiftHistory(PanelLogic panel, object[] args)
    {
        if (panel == null)
        {
            return;
        }
        var fp = panel as FriendPanel;
        fp.ShowGiftHistory();
    }

    /// <summary>
    /// Toggles only the container's first child, not the container itself. This keeps it separate
    /// from the visibility set by SetFastBtnState and HideAllFunction.
    /// </summary>
    public void UpdateNpcBtnsTemp(string name, bool isShow)
    {
        GameObject npcBtn = null;
        if (npcBtns.TryGetValue(name, out npcBtn))
        {
            npcBtn.transform.GetChild(0).gameObject.SetActive(isShow);
        }
    }
    /// <summary>
    /// Hides every container in npcBtns. The challenge button and FrameTip are not in the map, so
    /// they stay as they are.
    /// </summary>
    public void HideAllFunction()
    {
        if (npcBtns == null)
        {
            return;
        }
        foreach (var item in npcBtns)
        {
            item.Value.SetActive(false);
        }
    }
    #region 挑战倒计时
    /// <summary>
    /// Per-tick timer callback. A positive count is stored for the accept handler and shown. At
    /// zero or below, the timer is destroyed, the challenge UI hidden, and ReplyChallenge(0) sent.
    /// </summary>
    void OnChallengeCountDownHandler(int count, params object[] args)
    {
        if (challengeCountDown != null)
        {
            if (count > 0)
            {
                challengeCountDownTime = count;
                challengeCountDown.text = count.ToString();
            }
            else
            {
                TimerManager.Destroy(name + "challengeTime");
                challengeBtn.transform.parent.gameObject.SetActive(false);
                ObjectManager.mRole.ReplyChallenge(0);
            }
        }
    }

    /// <summary>
    /// Stores the challenger name and kill time for the accept handler, then starts a countdown of
    /// challengeTime ticks. The timer is named after this panel plus "challengeTime", matching the
    /// Destroy calls.
    /// </summary>
    public void OnChallengeClose(string playerName, int challengeTime, long _killTime)
    {
        challengeName = playerName;
        killTime = _killTime;
        TimerManager.AddTimerCount(name + "challengeTime", challengeTime, OnChallengeCountDownHandler);
        challengeBtn.transform.parent.gameObject.SetActive(true);
    }


    #endregion
    #endregion
    #region 按钮快捷入口
    /// <summary>
    /// Unknown keys are ignored.
    /// </summary>
    public void SetFastBtnState(string key, bool visible)
    {
        if (npcBtns.ContainsKey(key))
        {
            npcBtns[key].SetActive(visible);
        }
    }

    /// <summary>
    /// Hiding also calls DOKill on the slider, so a running tween cannot keep going while it is
    /// invisible.
    /// </summary>
    public void SetCollectSlider(bool visible)
    {
        collectSlider.gameObject.SetActive(visible);
        if (!visible)
        {
            collectSlider.DOKill();
        }
    }

    /// <summary>
    /// Checks run in this order: no team, then a team too small, then any member from another
    /// guild, then not being leader. Only a leader of a full guild team sends the entry request.
    /// For example, with GuildBreakTeamMateCount at 3, a team of 2 gets the invite prompt.
    /// </summary>
    public void OnClickGuildBreakBtn()
    {
        int TeamID = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("TeamID", ref TeamID);
        //没有队伍，先提示组队
        if (TeamID == 0)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("GuildBreakTipTitle"), TextManager.GetUIString("GuildBreakTipContent"),
                                    PromptType.Style.CANCEL_OK, (type) =>
                                    {
                                        UIManager.CreatePanel<TeamPanel>(true, (int)TeamPanel.TeamType.TeamGuild);
                                    }, null, null, null, TextManager.GetUIString("GuildBreakTipBtn"));
        }
        else
        {
            var myTeamCollection = ObjectManager.mRole.teamMemberRecordData.GetAllData();
            var count = myTeamCollection.Count;
            if (count < GameConfigManager.GetIntVal("GuildBreakTeamMateCount"))
            {
                OpenGuildInvitePanel();
            }
            else
            {
                //判断队员是否全为公会成员
                foreach (var item in myTeamCollection)
                {
                    // Stops at the first member whose guild name differs from the role's, names
                    // that member, and opens MyTeamPanel.
                    if (item.Value.guildName != ObjectManager.mRole.GuildName)
                    {
                        SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildBreakTipNotGuildMember"), item.Value.memName));
                        UIManager.CreatePanel<MyTeamPanel>();
                        return;
                    }
                }
                if (ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName != ObjectManager.mRole.Name)
                {
                    //不是队长
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildBreakTipLeaderOpen"));
                    return;
                }
                else
                {
                    // The request carries the ident of the NPC at the check position the player is
                    // currently inside.
                    CGameObject obj = ObjectManager.FindObject(CheckPosManager.NowEnterCheckPos().NPCstrID);
                    MessageHandler.OnLogicRequestGuildBreakIN(obj.mstrIdent);
                }
            }
        }
    }

    /// <summary>
    /// Confirming opens the team panel and the invite list, then switches the list to tab 1 through
    /// OnCallView.
    /// </summary>
    private void OpenGuildInvitePanel()
    {
        SystemPrompt.ShowMsgBox(TextManager.GetUIString("GuildBreakTipTitle"), TextManager.GetUIString("GuildBreakTipContent1"),
                                PromptType.Style.CANCEL_OK, (type) =>
                                {
                                    UIManager.CreatePanel<MyTeamPanel>();
                                    UIManager.CreatePanel<TeamInviteListPanel>();
                                    UIManager.CallPanelFunc<TeamInviteListPanel>(OnCallView);
                                });

    }

    private void OnCallView(PanelLogic pView, params object[] args)
    {
        var panel = pView as TeamInviteListPanel;
        panel.ChangeTab(1);
    }
    /// <summary>
    /// Remaining drinks are GuildDineMaxStep (read with UtilTools.IntParse, default 0) minus
    /// DailyDrinkTimes. With a max of 3, one use leaves 2 and opens the panel, and three uses leave
    /// 0 and show the used-up tip.
    /// </summary>
    public void OnClickGuildDrinkBtn()
    {
        if (ObjectManager.mRole != null)
        {
            int drinkTimes = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("DailyDrinkTimes", ref drinkTimes);
            if (UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("GuildDineMaxStep").Value, 0) - drinkTimes > 0)
            {
                UIManager.CreatePanel<GuildDrinkPanel>(true);
                if (npcBtns.ContainsKey("GuildDrink"))
                {
                    npcBtns["GuildDrink"].SetActive(false);
                }
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetString("GuildActivity_Tips_DrinkTimeEnd"));
            }
        }
    }

    //打开宝箱
    void OpenTreasureBox(string npcUid)
    {
        // In scene 609 the box is opened through LimitTimeSceneOpenBox. Elsewhere a scenes-box
        // custom message is sent with 1 and the ObjectID parsed from the uid string.
        if (GameSceneManager.sceneID == 609)
        {
            ObjectManager.mRole.LimitTimeSceneOpenBox(npcUid);
            return;
        }
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SCENES_BOX, new object[]
            { 1, Galletro.Client.Core.Util.ObjectID.FromString(npcUid) });
    }

    /// <summary>
    /// labExitActive is assigned here, and ExitPVP writes to it, so EnterPVP must run before
    /// ExitPVP. The exit button is rebound to a give-up confirm, and the pre-activity buttons are
    /// hidden during the fight.
    /// </summary>
    public void EnterPVP(int sec)
    {
        labExitActive = gameObject.FindChild<Text>("Text", exitActive.gameObject);
        labExitActive.text = TextManager.GetUIString("BorderAuctionPanel_Drop");
        // 打开战斗倒计时
        if (fightTimeRoot != null)
        {
            fightTimeRoot.SetActive(true);
        }

        BindButton(exitActive,
        () =>
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("PVP_GiveUP"), PromptType.Style.CANCEL_OK, (d) =>
            {
                MessageHandler.GiveUpPVP();
            });
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        ShowFuncActivityPreBtn(false);
        // 计时
        PVPCountDown(sec);
    }

    /// <summary>
    /// Reverses EnterPVP: restores the exit label and the pre-activity buttons, hides the fight
    /// timer, and destroys the countdown if it still runs.
    /// </summary>
    public void ExitPVP()
    {
        labExitActive.text = TextManager.GetUIString("UI_Exit");
        ShowFuncActivityPreBtn(true);
        //关闭战斗倒计时
        if (fightTimeRoot != null)
        {
            fightTimeRoot.SetActive(false);
        }
        //杀死定时器
        if (TimerManager.IsHaveTimer(PVPCountDownName))
        {
            TimerManager.Destroy(PVPCountDownName);
        }
    }

    /// <summary>
    /// An existing timer of the same name is destroyed first, so a second EnterPVP restarts the
    /// countdown instead of running two.
    /// </summary>
    void PVPCountDown(int sec)
    {
        if (TimerManager.IsHaveTimer(PVPCountDownName))
        {
            TimerManager.Destroy(PVPCountDownName);
        }

        TimerManager.AddTimerCount(PVPCountDownName, sec, RefreshPVPCountDown);
    }

    /// <summary>
    /// Below 30 seconds the converted time is wrapped in a red rich-text color tag, so 29 is shown
    /// red and 30 is not. At zero the timer is destroyed.
    /// </summary>
    void RefreshPVPCountDown(int count, params object[] args)
    {
        if (count > 0)
        {
            if (fightTimeText != null)
            {
                if(count < 30)
                {
                    fightTimeText.text = "<color=#FF0000>" + UtilTools.ConvertSecsToMinute(count) + "</color>";
                }
                else
                {
                    fightTimeText.text = UtilTools.ConvertSecsToMinute(count);
                }
            }
        }
        else
        {
            if (TimerManager.IsHaveTimer(PVPCountDownName))
            {
                TimerManager.Destroy(PVPCountDownName);
            }
        }
    }


    #region 跟随伙伴

    /// <summary>
    /// Caches the parts of the follow widget under LeftTopElem's "Role". A click opens
    /// PartnerFightPanel at the "location" child's position.
    /// </summary>
    private void InitFollowPanel()
    {
        btnFollowRole = gameObject.FindChild<Button>("Role", LeftTopElem.gameObject);
        mRoleTimeDownText = gameObject.FindChild<Text>("RoleTimeDown", btnFollowRole.gameObject);
        mRoleStateImage = gameObject.FindChild<Text>("RoleStateImage", btnFollowRole.gameObject);
        mRoleImageNone = gameObject.FindChild("RoleImage/RoleImageNone", btnFollowRole.gameObject);
        mRoleImageHave = gameObject.FindChild("RoleImage/RoleImageHave", btnFollowRole.gameObject);
        mRoleImage = gameObject.FindChild<UGUISprite>("RoleImage/RoleImageMask/Image", btnFollowRole.gameObject);
        mRoleLocation = gameObject.FindChild<Transform>("location", btnFollowRole.gameObject);
        mRoleHpImage = gameObject.FindChild<Image>("RoleImage/hp", btnFollowRole.gameObject);
        BindButton(btnFollowRole,
        () =>
        {
            UIManager.CreatePanel<PartnerFightPanel>(true, mRoleLocation.transform.position);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Fills the widget, then registers callbacks for partner property changes and for added
    /// partner views. The button is shown only when at least one partner view object exists.
    /// </summary>
    public void InitFollowRole(PartnerDataViewObjectItem onFightRoleVo)
    {
        UpdateFollowRolePropertyInfo(string.Empty, onFightRoleVo);
        ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(UpdateFollowRolePropertyInfo);
        ObjectManager.mRole.RegistOnPartnerViewAddCallBack(OnAddFollowRole);
        if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Count > 0)
        {
            btnFollowRole.gameObject.SetActive(true);
        }
        else
        {
            btnFollowRole.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called when a partner view is added. It shows the button if it is hidden.
    /// </summary>
    void OnAddFollowRole(params object[] args)
    {
        if(!btnFollowRole.gameObject.activeSelf)
        {
            btnFollowRole.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// When no partner is fighting: if any partner can fight, the cooldown callback is dropped and
    /// the state image shown. Otherwise RoleTimeDown is registered for the partner with the
    /// smallest cooldown, only if that ID is non-empty, and the countdown text is shown.
    /// </summary>
    public void UpdateFollowRoleInfo(params object[] args)
    {
        UpdateFollowRolePropertyInfo();
        if (ObjectManager.mRole.OnFightPartnerVo == null)
        {
            mRoleImage.gameObject.SetActive(false);
            if (ObjectManager.mRole.HasPartnerCanFight())
            {
                ObjectManager.mRole.UnRegistFightTimeCallBack(RoleTimeDown);
                mRoleTimeDownText.gameObject.SetActive(false);
                mRoleStateImage.gameObject.SetActive(true);
            }
            else
            {
                minPetID = ObjectManager.mRole.GetMinCDPartnerID();
                if (!string.IsNullOrEmpty(minPetID))
                {
                    ObjectManager.mRole.RegistFightTimeCallBack(RoleTimeDown);
                }
                mRoleStateImage.gameObject.SetActive(false);
                mRoleTimeDownText.gameObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// With a fighting partner, its partnerID becomes the sprite name and the "have" image and HP
    /// bar are shown. Without one, the "none" image is shown and the HP bar hidden.
    /// </summary>
    void UpdateFollowRolePropertyInfo(params object[] args)
    {
        if (ObjectManager.mRole.OnFightPartnerVo != null)
        {
            mRoleImage.spriteName = ObjectManager.mRole.OnFightPartnerVo.partnerID;
            mRoleImage.gameObject.SetActive(true);
            mRoleStateImage.gameObject.SetActive(false);
            mRoleTimeDownText.gameObject.SetActive(false);
            mRoleImageHave.SetActive(true);
            mRoleImageNone.SetActive(false);
            mRoleHpImage.gameObject.SetActive(true);
        }
        else
        {
            mRoleImageHave.SetActive(false);
            mRoleImageNone.SetActive(true);
            mRoleHpImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// args[0] is the current HP and args[1] the maximum, both longs. The fill is their ratio, so
    /// 300 of 1200 gives 0.25. Calls with no arguments are ignored.
    /// </summary>
    public void UpdateRoleHp(params object[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        long hp = (long)args[0];
        long maxHp = (long)args[1];
        mRoleHpImage.fillAmount = (float)hp / maxHp;

    }
    #endregion
    #endregion
}
