/*
 * Runs the main panel's guild-station interface and its function-unlock notices.
 * OpenGuildStationPanel shows the guild tab and panel, binds role property watchers and callbacks
 * for drink times, group ID, guild info and activity state, and builds the guild task row.
 * ExitGuild is subscribed to scene changes; when its first argument is true it undoes those
 * bindings and hides every guide button. Activity-state callbacks drive the boss and dancer guide
 * buttons, and a group ID of 100000 or more switches the quit button and top bar into the
 * boss-break layout. Function notices open FuncActivityPanel either singly in mode 0 or as a list
 * in mode 1, where each panel's callback shows the next.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Fancy;
using UnityEngine.SocialPlatforms;
using System;
using System.Linq;
using Galletro.Paperport;
using Galletro.Common;
using Galletro.Client;
//using Galletro.Client.LitJson;
using Galletro.Client.Schedule;
using Galletro.Client.Core;

/// <summary>
/// 主界面panel
/// </summary>
public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Finds Button_Group and binds a shake-animated click that only writes a log line.
    /// </summary>
    public void InitGroupUI()
    {
        this.btnGroup = this.FindChild<Button>("Button_Group");
        this.BindButton(this.btnGroup, () =>
        {
            LogSystem.Log("GroupButton");
        }, ButtonAniType.shake);
    }

    #region NormalFunction

    /// <summary>
    /// Fills the notice button from one template; a null template leaves the button as it was. The
    /// click binding captures fa, so the popup shows the template passed on the latest call.
    /// </summary>
    public void UpdateFuncActivityPreBtn(FuncActivityTpl fa)
    {
        if (fa == null)
        {
            return;
        }
        // 图片
        string fileName = ((CRoleObject.FuncType) fa._funcType).ToString() + "_notice_icon";
        this.imgFuncPre.spriteName = fileName;
        // 标题
        this.labFuncPre.text = TextManager.GetUIString(fa.FuncName);
        // 描述
        this.labFuncPreCondition.text = string.Format(TextManager.GetUIString(fa.FuncCondition), UIHelp.GetFuncUnLock(fa));
        // 福利
        this.labFuncPreF.text = TextManager.GetUIString(fa.FuncName);
        // 按钮事件
        this.BindButton(this.btnFuncPre, () =>
        {
            // 弹出功能预告界面
            ShowFuncActivityPreUI(fa);
        }, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// 蓝图部分不开启,包括系统开启
    /// </summary>
    /// <param name="real"></param>
    public void ShowFuncActivityPreBtn(bool real = true)
    {
        // nextFa may be null, in which case UpdateFuncActivityPreBtn returns without changing
        // anything.
        FuncActivityTpl fa = ObjectManager.mRole.nextFa;
        // A missing or empty "NoFuncActiveScene" config returns at once, so the button keeps
        // whatever visibility it had.
        string noFuncIDStr = GameConfigManager.GetStrVal("NoFuncActiveScene");
        if (string.IsNullOrEmpty(noFuncIDStr))
            return;
        // IDs are compared as exact strings after splitting on commas, so spaces around an entry
        // stop it from matching the scene ID.
        string[] noFun = noFuncIDStr.Split(',');
        // With real false, as the guild and boss-break entries pass, the button is hidden even in
        // listed scenes and its content is not refreshed.
        if (noFun.Contains(GameSceneManager.sceneID.ToString()) && !ObjectManager.mRole.allFuncOpen)
        {
            // 只在允许的名单的地图，开启提示
            if (real)
            {
                UpdateFuncActivityPreBtn(fa);
            }
            if (btnFuncPreIns != null) btnFuncPreIns.SetActive(real);
        }
        else
        {
            if(btnFuncPreIns!=null)
            btnFuncPreIns.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the first entry of funcInfoList flagged NeedNotice == 1 whose _funcType matches; a
    /// null list or no match opens nothing.
    /// </summary>
    public void ShowFuncActivityPreUI(CRoleObject.FuncType type)
    {
        if (funcInfoList != null)
        {
            FuncActivityTpl tempFA = null;
            for (int i = 0; i < funcInfoList.Count; ++i)
            {
                if (funcInfoList[i].NeedNotice == 1 && funcInfoList[i]._funcType == (int)type)
                {
                    tempFA = funcInfoList[i];
                    break;
                }
            }
            if (tempFA != null)
            {
                ShowFuncActivityPreUI(tempFA);
            }
        }
    }

    public void ShowFuncActivityPreUI(FuncActivityTpl fa)
    {
        // The source icon path comes from the FuncRecData template keyed by fa._spriteName,
        // followed by its "Image" child.
        Image fromImg = this.FindChild<Image>(TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(fa._spriteName).SpriteName + "/Image");
        Vector3 fromPos = Vector3.zero;
        // Mode 0 arguments: the leading 0, the template, the source image and a zero start
        // position; no callback is passed.
        object[] args = new object[] { 0, fa, fromImg, fromPos };
        UIManager.CreatePanel<FuncActivityPanel>(true, args);
    }

    /// <summary>
    /// 通过列表依次弹出功能界面
    /// </summary>
    /// <param name="funcs"></param>
    public void ShowFuncActivitySuccessUIs(List<FuncActivityTpl> funcs)
    {
        // Replaces any queue already running and restarts it from the first entry.
        tempFuncs = funcs;
        funcIndex = 0;
        NextFuncActivitySuccessUI();
    }

    /// <summary>
    /// Passes itself as the panel's callback, so each finished panel triggers the next entry until
    /// funcIndex reaches the list count.
    /// </summary>
    void NextFuncActivitySuccessUI()
    {
        if (tempFuncs != null && funcIndex < tempFuncs.Count)
        {
            ShowFuncActivitySuccessUI(tempFuncs[funcIndex],NextFuncActivitySuccessUI);
            // The index advances after the show call; if ShowFuncActivitySuccessUI returns early,
            // no callback is registered and the chain stops at that entry.
            funcIndex++;
        }
    }

    public void ShowFuncActivitySuccessUI(FuncActivityTpl fa, System.Action callback)
    {
        Image fromImg = this.FindChild<Image>(TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(fa._spriteName).SpriteName + "/Image");
        // Resolves fa.Target as a child path; the panel flies the icon toward this transform's
        // world position.
        RectTransform rt = this.FindChild<RectTransform>(fa.Target);
        if (rt == null || string.IsNullOrEmpty(fa.Target))
            return;
        // Mode 1 arguments add the target position and the callback that NextFuncActivitySuccessUI
        // uses for chaining.
        object[] args = new object[] { 1, fa, fromImg, rt.position, callback };
        UIManager.CreatePanel<FuncActivityPanel>(true, args);
    }
    #endregion NormalFunction
   


    #region 帮会界面重建

    /// <summary>
    /// Empties both lists in place rather than replacing them.
    /// </summary>
    public void Clear()
    {
        funcInfoList.Clear();
        funcObjects.Clear();
    }
    /// <summary>
    /// Caches the guild-station controls: GuildPanel under Root, and the guide buttons under the
    /// left-center GuildGroup.
    /// </summary>
    private void InitGuildPanel()
    {
        GuildPanel = this.FindChild("Root/GuildPanel");
        btnSpare = GuildPanel.FindChild<Button>("BtnRewardDancer");

        guildMoudle = this.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GuildMoudle");
        guildItemParent = this.guildMoudle.FindChild<Transform>("GuildGroup");
        btnGuideDrink = this.guildMoudle.FindChild<Button>("GuildGroup/GuideDrink");
        btnGuideBoss = this.guildMoudle.FindChild<Button>("GuildGroup/GuideBoss");
        bossDetailPart = this.btnGuideBoss.gameObject.FindChild("BossPart");
        btnGuideDancer = this.guildMoudle.FindChild<Button>("GuildGroup/GuideDancer");
        btnGuildQuit = GuildPanel.FindChild<Button>("Btns/bg/QuitActivity");
        btnGuildBossRank = GuildPanel.FindChild<Button>("Btns/bg/DataBtn");

        BindButton(btnSpare, OnClickDancerAawrdBtn, UIBase.ButtonAniType.shake);
        BindButton(btnGuideDrink, OnClickGuideDrinkBtn, UIBase.ButtonAniType.shake);
        BindButton(btnGuideBoss, OnClickGuideBossBtn, UIBase.ButtonAniType.shake);
        // The dancer guide button uses the same handler as the drink guide, walking the player to
        // the wine position.
        BindButton(btnGuideDancer, OnClickGuideDrinkBtn, UIBase.ButtonAniType.shake);
        BindButton(btnGuildBossRank, OnClickDemageRankToggle, UIBase.ButtonAniType.shake);
        
        // Every guild control starts hidden; the state callbacks show the guide buttons later.
        GuildPanel.SetActive(false);
        btnGuideDrink.gameObject.SetActive(false);
        btnGuideBoss.gameObject.SetActive(false);
        btnGuideDancer.gameObject.SetActive(false);
    }

    public void OpenGuildStationPanel()
    {
        // Slot 4 holds the guild tab. selected is cleared to None before leftTabFunc[4] runs it.
        if (leftTabs[4] != null && leftTabs[4].m_TabBtn != null)
        {
            selected = EnumLeftFunc.None;
            leftTabs[4].m_TabBtn.gameObject.SetActive(true);
            leftTabFunc[4]();
        }
        // Restores the normal leave-station action, which OpenBossBreakPanel replaces with a
        // leave-team prompt.
        BindButton(btnGuildQuit, OnClickLeaveGuildBtn, UIBase.ButtonAniType.shake);
        this.btnGuildBossRank.gameObject.SetActive(false);
        if (ObjectManager.mRole != null)
        {
            // Each binding and callback added here has a matching removal in ExitGuild.
            BindPropManager.BindProp(ObjectManager.mRole, "DailyDrinkTimes", this.UpdateGuildDrinkGuide);
            BindPropManager.BindProp(ObjectManager.mRole, "GroupID", this.OnGroupIDChanged);

            // GuildInfoCallBack4Activity removes itself after its first call, so it runs once per
            // entry.
            ObjectManager.mRole.guildInfoCallBack.AppendCalls(this.GuildInfoCallBack4Activity);
            ObjectManager.mRole.guildActivityStateCallBack.AppendCalls(this.UpdateBossState);
            ObjectManager.mRole.guildActivityStateCallBack.AppendCalls(this.UpdateDanceGrilState);
            RefrshGuildTaskItem();
        }
        // GuildTimeCurrent is also one-shot: it re-queries the boss activity after the next time
        // correction.
        UtilTools.CorrectionTime.AppendCalls(this.GuildTimeCurrent);

        // ExitGuild stays subscribed until a scene change passes true, and then removes itself.
        GameSceneManager.mSceneChanged.AppendCalls(this.ExitGuild);
        GuildPanel.SetActive(true);
        this.ShowFuncActivityPreBtn(false);
        // Qinggong stays disabled while in the station; ExitGuild turns it back on.
        ObjectManager.mRole.CanUseQinggong(false);
    }

    /// <summary>
    /// Shows only the first guild-type quest. The row is built once with a 60-unit preferred height
    /// and refreshed on later calls; an empty list hides the existing row.
    /// </summary>
    public void RefrshGuildTaskItem()
    {
        List<TaskRecordItem> nowList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_GUILD);
        if (nowList.Count <= 0)
        {
            if (guildTask != null)
            {
                guildTask.taskObj.gameObject.SetActive(false);
            }
            return;
        }
        //防止重复添加
        if (guildTask != null)
        {
            guildTask.OnRefresh(nowList[0]);
        }
        else
        {
            guildTask = new FastTaskInfo(nowList[0], mainTask, taskPrefab, guildItemParent);
            UnityEngine.UI.LayoutElement ele = guildTask.taskObj.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
            ele.preferredHeight = 60f;
        }
        guildTask.taskObj.gameObject.SetActive(true);
    }

    public void DestroyGuildTaskItem()
    {
        if (guildTask != null)
        {
            // After destruction the field is nulled, so the next RefrshGuildTaskItem builds a new
            // row.
            guildTask.OnDestory();
            guildTask = null;
        }
    }

    private void ExitGuild(params object[] args)
    {
        // args[0] must be a bool; false means the scene change keeps the player in the station, so
        // nothing is undone and the handler stays subscribed.
        var needClose = (bool)args[0];
        if (!needClose) return;
        // Restores the quit binding and top controls first, in case the player left while in
        // boss-break mode.
        CloseBossBreakPanel();
        if (leftTabs[4] != null && leftTabs[4].m_TabBtn != null)
        {
            leftTabs[4].m_TabBtn.gameObject.SetActive(false);
        }
        if (selected != EnumLeftFunc.SecretRepository)  //若左侧分页栏停留在帮会界面
        {
            leftTabFunc[0]();       //重置到秘宝库
        }
        if (ObjectManager.mRole != null)
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "DailyDrinkTimes", this.UpdateGuildDrinkGuide);
            BindPropManager.UnBindProp(ObjectManager.mRole, "GroupID", this.OnGroupIDChanged);
            ObjectManager.mRole.guildInfoCallBack.RemoveCalls(this.GuildInfoCallBack4Activity);
            ObjectManager.mRole.guildActivityStateCallBack.RemoveCalls(this.UpdateBossState);
            ObjectManager.mRole.guildActivityStateCallBack.RemoveCalls(this.UpdateDanceGrilState);
        }
        DestroyGuildTaskItem();
        ExitGuildBossRank();
        GuildPanel.SetActive(false);
        // With real defaulting to true, the notice button is checked again against the scene list.
        this.ShowFuncActivityPreBtn();
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.CanUseQinggong(true);
        }
        // Hiding every guide button means the next entry starts with none visible until the state
        // callbacks show them.
        btnSpare.gameObject.SetActive(false);
        btnGuideDancer.gameObject.SetActive(false);
        btnGuideBoss.gameObject.SetActive(false);
        btnGuideDrink.gameObject.SetActive(false);

        GameSceneManager.mSceneChanged.RemoveCalls(this.ExitGuild);
    }
    //进入帮会压强怪系统
    public void OpenBossBreakPanel()
    {
        // Boss-break mode turns on hang-up, turns the quit button into a confirm dialog that sends
        // a leave-team message, and disables the head, top buttons and right-top container.
        HangUpManager.SetHangUp();

        BindButton(btnGuildQuit, delegate
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("GuildBreakTipTitle"), TextManager.GetUIString("GuildBreakTipQuitContent"), PromptType.Style.CANCEL_OK, (data) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.LeaveTeam);
            });
        }, UIBase.ButtonAniType.shake);
        rightTopBtnContainer.SetActive(false);
        ShowFuncActivityPreBtn(false);
        headBg.interactable = false;
        this.hideTopBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses OpenBossBreakPanel and also hides bordScore.
    /// </summary>
    private void CloseBossBreakPanel()
    {
        BindButton(btnGuildQuit, OnClickLeaveGuildBtn, UIBase.ButtonAniType.shake);

        headBg.interactable = true;
        rightTopBtnContainer.SetActive(true);
        bordScore.SetActive(false);
        this.hideTopBtn.gameObject.SetActive(true);
    }
    #endregion

    #region 帮会控件按钮事件

    /// <summary>
    /// After confirmation, the leave request is sent only once the transfer slider's callback runs.
    /// </summary>
    private void OnClickLeaveGuildBtn()
    {
        SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("GUildInfoPanel_LeaveStation"), PromptType.Style.CANCEL_OK, (data) =>
        {
            ShowTransferSlider(() => { MessageHandler.OnLogicLeaveGuildStation(); });
        });
    }

    private void OnClickDancerAawrdBtn()
    {
        // Hides any open dancer panel before creating one in AwardDancer mode.
        CheckDancerPanel();
        UIManager.CreatePanel<GuildDancerPanel>(true, new object[] { GuildDancerOpenType.AwardDancer });
    }

    /// <summary>
    /// 酒位置点击
    /// </summary>
    private void OnClickGuideDrinkBtn()
    {
        // The config value is parsed into a Vector3, and a path is found within the current scene;
        // an empty config does nothing.
        string tempStr = GameConfigManager.GetConfigDataById("GuildWinePosition");
        if (string.IsNullOrEmpty(tempStr))
        {
            return;
        }
        Vector3 point = UtilTools.ParseVector3(tempStr);
        FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), point);
    }

    /// <summary>
    /// Boss位置点击
    /// </summary>
    private void OnClickGuideBossBtn()
    {
        // Same as the drink guide, but it reads "GuildBossPosition".
        string tempStr = GameConfigManager.GetConfigDataById("GuildBossPosition");
        if (string.IsNullOrEmpty(tempStr))
        {
            return;
        }
        Vector3 point = UtilTools.ParseVector3(tempStr);
        FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), point);
    }
    #endregion

    #region 帮会itembt事件

    public void UpdateBossState(params object[] args)
    {
        // Expects {GuildActivityMode, int state}; a different argument count or any mode other
        // than BOSS is ignored.
        if (args.Length != 2) return;
        if ((GuildActivityMode)args[0] != GuildActivityMode.BOSS) return;
        int state = (int)args[1];
        GuildLocalActivityTpl tpl = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetActivityUnit((int)GuildActivityMode.BOSS);
        if (tpl == null) 
        {
            LogSystem.Log("GuildLocalActivity Error");
            return;
        }
        // The button is shown before the weekday lookup, so it stays visible even when today has
        // no unit and the method returns early.
        btnGuideBoss.gameObject.SetActive(true);
        LayoutElement ele = btnGuideBoss.GetComponent<LayoutElement>();
        Text detailDesp = btnGuideBoss.gameObject.FindChild<Text>("Text");
        UGUISprite icon = this.bossDetailPart.FindChild<UGUISprite>("Icon");
        Text bossName = this.bossDetailPart.FindChild<Text>("BossName");
        Image bossHpSlider = this.bossDetailPart.FindChild<Image>("BossHpSlider");
        Button  awardBtn = this.bossDetailPart.FindChild<Button>("AwardBtn");
        System.DateTime time = UtilTools.GetLocalDataTime();
        WeekDayUnit tempUnit = null;
        for(int i=0;i<tpl.Units.Count;i++)
        {
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so Units[i].Week must use
            // that numbering.
            if(tpl.Units[i].Week == (int)time.DayOfWeek)
            {
                tempUnit = tpl.Units[i];
                break;
            }
        }
        if(tempUnit == null) return;

        // State 0 collapses the entry to 40 units and closes the rank view. The current second is
        // compared with tempUnit.start to choose between the start-time text and GuildBossGuide5.
        if (state == 0)
        {
            this.bossDetailPart.SetActive(false);
            ExitGuildBossRank();
            ele.preferredHeight = 40f;
            this.btnGuildBossRank.gameObject.SetActive(false);
            int currSec = UtilTools.GetLocalTotleSecond();
            if (currSec < tempUnit.start)
            {
                this.BindText(detailDesp, string.Format(TextManager.GetUIString("GuildBossGuide1"), UtilTools.ConvertSecsToHour(tempUnit.start)));
            }
            else
            {
                this.BindText(detailDesp, TextManager.GetUIString("GuildBossGuide5"));
            }
            
        }
        else
        {
            // Any nonzero state expands the entry to 80 units, opens the rank view and shows the
            // boss from guildInfo.bossID. HP starts full, and UpdateBossHP updates it later.
            ele.preferredHeight = 80f;
            this.bossDetailPart.SetActive(true);
            
            EnterGuildBossRank();
            this.btnGuildBossRank.gameObject.SetActive(true);
            OnClickDemageRankToggle();
            this.BindText(detailDesp, TextManager.GetUIString("GuildBossGuide2"));
            GuildBossLevelTpl bossTpl = TemplateManager.GetTemplateData<GuildBossLevelData>().GetTpl(ObjectManager.mRole.guildInfo.bossID);
            if (bossTpl == null) return;
            icon.spriteName = bossTpl.Icon;
            bossName.text = UtilTools.StringBuilder(TextManager.GetNameString(bossTpl.NpcID), "Lv.", bossTpl.Level);
            bossHpSlider.fillAmount = 1;
            BindButton(awardBtn, delegate
            {
                // 1 + Level - 1 equals Level, so a level-5 boss opens the reward panel with 5.
                UIManager.CreatePanel<RankRewardPanel>(true, 1 + bossTpl.Level - 1, mBossRank);
            });
        }
    }

    public void UpdateDanceGrilState(params object[] args)
    {
        // Reacts only to DINNER; state 1 asks the server for the dancer award state, and any other
        // state hides both dancer buttons.
        if (args.Length != 2) return;
        if ((GuildActivityMode)args[0] != GuildActivityMode.DINNER) return;
        int state = (int)args[1];
        if (state == 1)
        {
            MessageHandler.OnLogicRequestGuildDancerAwardState();
        }
        else
        {
            btnSpare.gameObject.SetActive(false);
            UpdateRewardBtnState(-1);
        }
    }

    /// <summary>
    /// -1 hides the dancer guide. 0 shows GuildBossGuide3 and the reward button; any other value
    /// shows GuildBossGuide4 and hides it. The same state value is used to look up the buff percent
    /// shown in the head panel.
    /// </summary>
    public void UpdateRewardBtnState(int state)
    {
        if (state == -1)
        {
            this.btnGuideDancer.gameObject.SetActive(false);
            return;
        }
        this.btnGuideDancer.gameObject.SetActive(true);
        if (state == 0)
        {
            this.BindText(this.btnGuideDancer.gameObject.FindChild<Text>("Text"), TextManager.GetUIString("GuildBossGuide3"));
            btnSpare.gameObject.SetActive(true);
        }
        else
        {
            this.BindText(this.btnGuideDancer.gameObject.FindChild<Text>("Text"), TextManager.GetUIString("GuildBossGuide4"));
            btnSpare.gameObject.SetActive(false);
        }
   
        PlayerHeadPanel panel = UIManager.GetPanelScript<PlayerHeadPanel>();//更新头部界面状态--顶视图
        if (panel != null)
        {
            int percent = TemplateManager.GetTemplateData<GuildDineAwardDancingGirlData>().GetAddPropByID(state);
            panel.SetGuildDrinkBuff(ObjectManager.mRole.mstrIdent, percent, 0);//添加界面显示
        }
    }

    private void CheckDancerPanel()
    {
        GuildDancerPanel dancerPanel = UIManager.GetPanelScript<GuildDancerPanel>();
        if (dancerPanel != null)
        {
            dancerPanel.HideSelf();
        }
    }

    /// <summary>
    /// Re-shows the drink button, then picks its text by DINNER state: remaining and max times
    /// while dances are open, a not-open text before, and hidden otherwise.
    /// </summary>
    public void UpdateGuildDrinkGuide(IGameSceneObject obj)
    {
        if (ObjectManager.mRole == null) return;
        if (!btnGuideDrink.gameObject.activeSelf)
        {
            btnGuideDrink.gameObject.SetActive(true);
        }
        GuildInfo guildInfo = ObjectManager.mRole.guildInfo;
        if (guildInfo.dicGuildActivityState[GuildActivityMode.DINNER] == GuildActivitysState.DancesOpen)
        {
            int sulDrinkTimes = ObjectManager.mRole.GetSurplusDrinkTimes();
            // A negative remaining count leaves the previous text unchanged; the max comes from
            // "GuildDineMaxStep" and falls back to 0 if parsing fails.
            if(sulDrinkTimes >= 0)
            {
                this.BindText(btnGuideDrink.gameObject.FindChild<Text>("Text"), string.Format(TextManager.GetUIString("GuildDrinkGuide"), sulDrinkTimes, UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("GuildDineMaxStep").Value, 0)));
            }
        }
        else if (guildInfo.dicGuildActivityState[GuildActivityMode.DINNER] == GuildActivitysState.DancesWillOpen)
        {
            this.BindText(btnGuideDrink.gameObject.FindChild<Text>("Text"), TextManager.GetUIString("GuildInfoPanel_DancerNotOpen"));
        }
        else
        {
            btnGuideDrink.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// value is a percentage: 37 gives a fillAmount of 0.37. It applies only while the BOSS state
    /// is Open.
    /// </summary>
    public void UpdateBossHP(int value)
    {
        GuildInfo guildInfo = ObjectManager.mRole.guildInfo;
        if (guildInfo == null) return;
        if (guildInfo.dicGuildActivityState[GuildActivityMode.BOSS] == GuildActivitysState.Open && this.bossDetailPart != null)
        {
            var bossHpSlider = this.bossDetailPart.FindChild<Image>("BossHpSlider");
            bossHpSlider.fillAmount = (value) / (float)100;
        }
    }

    /// <summary>
    /// 入口近帮会压强怪系统要打开帮会伤害排行榜；
    /// </summary>
    private void EnterGuildBossRank()
    {
        // Hides rankCloseBtn and clears the scroll list; ExitGuildBossRank shows the button again
        // and hides bossRankPanel.
        InitBossRankInfo();
        rankCloseBtn.gameObject.SetActive(false);
        LoopScrollManager.Clear(m_scrollRect);
    }
    /// <summary>
    /// 切换场景时关闭伤害排行榜
    /// </summary>
    private void ExitGuildBossRank()
    {
        bossRankPanel.SetActive(false);
        rankCloseBtn.gameObject.SetActive(true);
        
    }

    /// <summary>
    /// Runs on the first guild info after entry: it refreshes the drink guide, queries boss and
    /// dancer state, and then unsubscribes.
    /// </summary>
    private void GuildInfoCallBack4Activity(params object[] args)
    {
        UpdateGuildDrinkGuide(null);
        
        MessageHandler.OnLogicQueryGuildBossActivity();
        MessageHandler.OnLogincQueryDancerState();

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.guildInfoCallBack.RemoveCalls(this.GuildInfoCallBack4Activity);
        }
    }

    /// <summary>
    /// Re-queries the boss activity once after a time correction, then unsubscribes.
    /// </summary>
    private void GuildTimeCurrent(params object[] args)
    {
        MessageHandler.OnLogicQueryGuildBossActivity();
        UtilTools.CorrectionTime.RemoveCalls(this.GuildTimeCurrent);
    }

    private void OnGroupIDChanged(IGameSceneObject obj)
    {
        // If the property query fails, groupID stays -1, which selects the normal layout.
        int groupID = -1;
        ObjectManager.mRole.mDataObject.QueryPropInt("GroupID", ref groupID);
        // For example, 100003 switches to boss-break mode, while 42 restores the normal layout.
        if (groupID >= 100000)
        {
            this.OpenBossBreakPanel();
        }
        else
        {
            this.CloseBossBreakPanel();
        }
    }

    public void OnGuildPositionChange(IGameSceneObject obj)
    {
        // A GuildPosition of 0 shows the call-help button; any other value, including -1 left by a
        // failed query, hides it before CheckCallHelpBtn runs.
        int val = -1;
        ObjectManager.mRole.mDataObject.QueryPropInt("GuildPosition", ref val);
        guildCallHelp.gameObject.SetActive(val == 0);
        CheckCallHelpBtn();
    }
    #endregion
}
