/*
 * Drives several parts of the main in-game panel: the partner countdown text, the practice-boss
 * list with its pooled rows and per-row timers, the role red points, the selected-player head or
 * list with its action menu, and the skill buttons with their unlock, mark, partner-awake and
 * official-post states. InitPracticeBoss has to run before EnterPracticeBoss, and InitSkillUI
 * before the other skill methods, because those init methods create the lists, the pool and the
 * button and sprite tables that everything else indexes. The selection code shares selectedObjs
 * between the show, hide and menu methods. Mark and official skills write static skill ids on
 * CRoleObject and bind them to virtual keys through VirtualKeyControl.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ClientDataModel;
using MessageCenter;
using Galletro.Client.Core;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

#region 注释标记 -> PlayerMainPanelInit
public partial class PlayerMainPanel : PanelLogic
{
    #region 女神助战时间倒计时处理

    /// <summary>
    /// Expects args[0] to be an id and args[1] the remaining time; the text only changes for the
    /// partner whose id equals minPetID.
    /// </summary>
    private void RoleTimeDown(params object[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        string id = args[0].ToString();

        // The cast unboxes, so the second argument must be a boxed int; a boxed long or float
        // would throw InvalidCastException.
        int time = (int)args[1];
        if (minPetID.Equals(id))
        {
            mRoleTimeDownText.text = ObjectManager.mRole.ConvertToSecondsForPartner(time);
        }
    }

    private void ClearFollowRole()
    {
    }
    #endregion

    #region 挑战BOSS
    /// <summary>
    /// Creates the lists that RecyclePracticeBossItem walks and registers the row template as the
    /// pool prefab that EnterPracticeBoss pops from, so it must run first.
    /// </summary>
    void InitPracticeBoss()
    {
        timerPrefixs = new List<string>();
        practiceBosses = new List<GameObject>();
        practiceBossContainer = gameObject.FindChild<Transform>("practiceBossContainer");
        practiceBossItem = gameObject.FindChild("PracticeBossPrefab");

        PoolManagerUtils.CreatePrefabPool(
            PoolManagerUtils.PoolKey.Prefab_PracticeBossItem,
            practiceBossItem, false);
    }

    /// <summary>
    /// Builds one pooled row per boss info, with icon, name, countdown text and a click that
    /// pathfinds to that boss. Old rows and timers are recycled before the new rows are built.
    /// </summary>
    public void EnterPracticeBoss(PracticeBossInfo[] bossInfos)
    {
        // Registered here and removed in ExitPracticeBossScene; every single-boss state change
        // then asks the server for the boss states again.
        WorldBossManager.SceneSingleBossInfoCallBack.AppendCalls(PracticeSecretBossStateChangeCallBack);
        RefreshRideBtn();
        fightTimeRoot.SetActive(true);
        fightTimeText.text = string.Empty;

        BindButton(exitActive, () =>
        {
            ExitPracticeBossScene();
        });
        // Shows left tab 7 and runs its handler before the rows are rebuilt.
        leftTabs[7].m_TabBtn.gameObject.SetActive(true);
        leftTabFunc[7]();
        // Calling EnterPracticeBoss again therefore replaces the rows instead of stacking a second
        // set of rows and timers.
        RecyclePracticeBossItem();
        for (int i = 0; i < bossInfos.Length; i++)
        {
            BossClient boss = TemplateManager.GetTemplateData<BossClientData>().GetTemplate(bossInfos[i].bossId);
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PracticeBossItem);
            // The name joins the boss id and the loop index, so boss "B1" at index 2 becomes
            // "B12".
            obj.name = bossInfos[i].bossId + i;
            obj.SetActive(true);
            obj.transform.AttachTo(practiceBossContainer);

            var icon = obj.FindChild<UGUISprite>("bossIcon");
            icon.spriteName = boss.IconPath;

            var name = obj.FindChild<Text>("name");
            name.text = TextManager.GetNameString(boss.ID);

            var timeText = obj.FindChild<Text>("Time");
            // The state value picks the countdown: above 1 it is itself the remaining seconds, 0
            // means already refreshed, and 1 counts down to a fixed time of day. Negative states
            // start no timer and leave the text as the pooled row had it.
            if (bossInfos[i].state > 1)
            {
                float lastTime = (float)bossInfos[i].state;
                if (lastTime > 0)
                {
                    // The prefix is unique per row index, so each row's timer can be cleared on
                    // its own; it is recorded in timerPrefixs for recycling.
                    string prefix = "PracticeBoss" + i;
                    // The callback receives the remaining count and the trailing state arguments,
                    // whose first item is timeText, passed as the last argument.
                    TimerManager.AddTimerCount(prefix, (float)lastTime, (count, state) =>
                    {
                        if (count <= 0)
                        {
                            ((Text)state[0]).text = TextManager.GetString("PracticeBossRefreshed");
                        }
                        else
                        {
                            ((Text)state[0]).text = UtilTools.TimeFormatWithoutHour(count);
                        }
                    }, timeText);
                    timerPrefixs.Add(prefix);
                }
            }
            else if (bossInfos[i].state == 0)
            {
                timeText.text = TextManager.GetString("PracticeBossRefreshed");
            }
            else if (bossInfos[i].state == 1)
            {
                // Remaining seconds to second 72000 of the local clock value; a negative result
                // wraps by one day. Example: nowSecond 75600 gives -3600, and adding 86400 gives
                // 82800; nowSecond 36000 gives 36000 directly.
                int nowSecond = UtilTools.GetLocalTotleSecond();
                float lastSeconds = 72000 - nowSecond;
                if (lastSeconds < 0)
                {
                    lastSeconds = 86400 + lastSeconds;
                }

                string prefix = "PracticeBoss" + i;
                TimerManager.AddTimerCount(prefix, (float)lastSeconds,
                    (count, state) =>
                    {
                        if (count <= 0)
                        {
                            ((Text)state[0]).text = TextManager.GetString("PracticeBossRefreshed");
                        }
                        else
                        {
                            ((Text)state[0]).text = UtilTools.TimeFormatWithoutHour(count);
                        }
                    },
                    timeText);
                timerPrefixs.Add(prefix);
            }
            // Copied into a local so the click closure keeps this row's boss id; capturing i would
            // read the loop variable after the loop has finished.
            string bossID = bossInfos[i].bossId;
            BindButton(obj.GetComponent<Button>(), () =>
            {
                PathFinding(bossID);
            });
            practiceBosses.Add(obj);
        }
    }

    /// <summary>
    /// Returns every row to the pool and clears every timer started for them, then empties both
    /// lists; on empty lists it does nothing.
    /// </summary>
    void RecyclePracticeBossItem()
    {
        for (int i = 0; i < practiceBosses.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PracticeBossItem, practiceBosses[i]);
        }
        for (int i = 0; i < timerPrefixs.Count; i++)
        {
            TimerManager.ClearTimerWithPrefix(timerPrefixs[i]);
        }
        practiceBosses.Clear();
        timerPrefixs.Clear();
    }

    /// <summary>
    /// Hides the tab, tells the server the client left, drops the state callback and recycles rows
    /// and timers.
    /// </summary>
    public void ExitPracticeBossScene()
    {
        leftTabs[7].m_TabBtn.gameObject.SetActive(false);
        MessageHandler.OnClientExitPracticeSecret();
        WorldBossManager.SceneSingleBossInfoCallBack.RemoveCalls(PracticeSecretBossStateChangeCallBack);
        RecyclePracticeBossItem();
    }

    /// <summary>
    /// The parameters are ignored; any notification just triggers a fresh query.
    /// </summary>
    private void PracticeSecretBossStateChangeCallBack(params object[] param)
    {
        MessageHandler.OnClientQueryBossState();
    }
    #endregion

    #region 红点注册
    /// <summary>
    /// Registers UpdateRoleRedPoints(int, bool) as the tipper's panel action, so the tipper can
    /// toggle funcRedPoints by child index; the forced refresh pushes the current state at once.
    /// </summary>
    public void InitRoleRedPoint()
    {
        tipper = (RedPoint.RoleRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.RoleRedPointTipper);
        if (tipper != null)
        {
            tipper.SetPanelAction(UpdateRoleRedPoints);
            tipper.ForceRefreshAllChild();
        }
    }

    /// <summary>
    /// Clearing the action stops the tipper from calling back into this panel.
    /// </summary>
    public void ClearRoleRedPoint()
    {
        if (tipper != null)
        {
            tipper.SetPanelAction(null);
        }
    }

    /// <summary>
    /// childIndex must be a valid index into funcRedPoints.
    /// </summary>
    public void UpdateRoleRedPoints(int childIndex, bool stateBools)
    {
        funcRedPoints[childIndex].SetActive(stateBools);
    }

    public void UpdateRoleRedPoints()
    {
        if (tipper != null)
        {
            tipper.ForceRefresh();
        }
    }

    /// <summary>
    /// Returns false while main-view red point 6 is already active. Otherwise it returns true for
    /// the first fund item whose bit info.ID in PlayerFundFlag is 0 and whose Level the role has
    /// reached. Example: flag 5 (binary 101) with ID 1 gives (5 &gt;&gt; 1) &amp; 1 = 0, so that
    /// item counts if the level fits; ID 2 gives 1 and is skipped.
    /// </summary>
    private bool IsShowWonderBtnRedPoint(params object[] vars)
    {
        if (mainViewRedPoints[6].activeSelf)
        {
            return false;
        }
        TplFundItem[] fundInfos = TemplateManager.GetTemplateData<FundItemData>().GetAll();
        foreach (TplFundItem info in fundInfos)
        {
            if (((ObjectManager.mRole.PlayerFundFlag >> info.ID) & 1) != 1
                && ObjectManager.mRole.mLevel >= info.Level)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Short-circuits in order; the later checks run only when the earlier ones are false.
    /// </summary>
    private bool IsShowSevenDayRedPoint(params object[] vars)
    {
        if (SevenDayPanel.CheckSevenRankRedpiont(vars))
        {
            return true;
        }
        if (SevenDayChargePanel.IsShowSevenDayChargeRedPoint())
        {
            return true;
        }
        if (SevenDayConPanel.IsShowSevenDayConRedPoint())
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 选择玩家UI初始化
    /// <summary>
    /// SelectPlayers is expected to hold one non-button child plus buttons named "1" to "n-1".
    /// Example: 4 children give 3 buttons named "1", "2" and "3" at indexes 0 to 2. Button i opens
    /// the menu for selectedObjs[i], and the head button opens it for index 0.
    /// </summary>
    public void InitSelectPlayerUI()
    {
        selectedHead = gameObject.FindChild("RootNode/Root/Center/SelectPlayer");
        selectedHeadBtn = gameObject.FindChild<Button>("selectBg", selectedHead);
        selectedHeadPic = gameObject.FindChild<UGUISprite>("selectHead", selectedHead);
        selectedListIns = gameObject.FindChild("RootNode/Root/Center/SelectPlayers");

        selectedBtnList = new Button[selectedListIns.transform.childCount - 1];
        selectedNameList = new Text[selectedListIns.transform.childCount - 1];
        for (int i = 0; i < selectedListIns.transform.childCount - 1; i++)
        {
            selectedBtnList[i] = gameObject.FindChild<Button>((i + 1).ToString(), selectedListIns);
            selectedNameList[i] = gameObject.FindChild<Text>("name", selectedBtnList[i].gameObject);

            // Copied per iteration so each button's closure keeps its own index.
            int index = i;
            BindButton(selectedBtnList[i], () => { ShowButtonList(index); });
        }
        BindButton(selectedHeadBtn, () => { ShowButtonList(0); });
    }

    //显示选中标示
    public void ShowSelectUI(CGameObject[] objs)
    {
        // A null or empty array is ignored, and the previous selection stays shown.
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        selectedObjs = objs;
        // One target, or an empty second slot, shows only the head icon; two or more show the name
        // list instead.
        if (selectedObjs.Length == 1 || null == selectedObjs[1])
        {
            UpdateSelectedList(false);
            UpdateSelectedHead(true);
        }
        else
        {
            UpdateSelectedList(true);
            UpdateSelectedHead(false);
        }
    }

    //隐藏选中标示
    public void HideSelectUI()
    {
        UpdateSelectedHead(false);
        UpdateSelectedList(false);
        selectedObjs = null;
    }

    //更新选择头像
    void UpdateSelectedHead(bool real)
    {
        // The show path returns without changing visibility when the first target is null or its
        // model has no role template; the hide path also removes the selection effect.
        if (real)
        { // 显示
            if (null == selectedObjs[0])
            {
                return;
            }
            RoleInfoTpl roleTpl = TemplateManager.GetTemplateData<RoleInfoData>()
                                                        .GetTemplate(selectedObjs[0].mstrModel);
            if (null == roleTpl)
            {
                return;
            }
            selectedHeadPic.spriteName = roleTpl.Icon;
            selectedHead.SetActive(true);
            ShowSelectedEffect(selectedObjs[0]);
        }
        else
        {
            if (null != selectedHead && selectedHead.activeInHierarchy)
            {
                selectedHead.SetActive(false);
            }
            HideSelectedEffect();
        }
    }

    //更新选择列表
    void UpdateSelectedList(bool real)
    {
        if (real)
        { // 显示
            if (null == selectedObjs || selectedObjs.Length <= 1)
            {
                return;
            }

            for (int i = 0; i < selectedBtnList.Length; i++)
            {
                // Stops at the shorter array. Null targets hide their button, and buttons past
                // selectedObjs.Length keep whatever active state they had.
                if (i >= selectedObjs.Length)
                {
                    break;
                }
                if (null == selectedObjs[i])
                {
                    selectedBtnList[i].gameObject.SetActive(false);
                    continue;
                }
                selectedNameList[i].text = selectedObjs[i].Name;
                selectedBtnList[i].gameObject.SetActive(true);
            }

            selectedListIns.SetActive(true);
        }
        else
        {
            if (null != selectedListIns && selectedListIns.activeInHierarchy)
            {
                selectedListIns.SetActive(false);
            }
        }
    }

    //显示操作列表
    void ShowButtonList(int index)
    {
        // Does nothing while the button-list panel is already open, when nothing is selected, or
        // when index is outside selectedObjs.
        if (UIManager.HasPanel<SystemBtnList>() || selectedObjs == null || selectedObjs.Length == 0 || selectedObjs.Length <= index)
        {
            return;
        }

        List<SystemBtnItem> optionBtns = new List<SystemBtnItem>();
        optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickPrivateChatBtn));
        // Blacklist and friend entries appear only once the Friends function is active; View, Chat
        // and Report are always added.
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends, false))
        {
            optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_BlackList"), OnClickAddBlackListBtn));
            optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_AddFriend"), OnClickAddFriendListBtn));
        }

        // The team entry is offered only for targets of the role's own nation.
        if (selectedObjs[index].Nation == ObjectManager.mRole.Nation)
        {
            optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        }

        CGameObject selectObj = selectedObjs[index];
        int PVPOpenLevel = GameConfigManager.GetIntVal("PVPOpenLevel");
        // PVP is offered only when both the role and the target have reached PVPOpenLevel.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mLevel >= PVPOpenLevel && selectObj.mLevel >= PVPOpenLevel)
        {
            optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("CompetitionPanel_PVP"), OnClickPVPBtn));
        }

        optionBtns.Add(new SystemBtnItem(TextManager.GetUIString("ChatPanel_Head_Report"), OnClickReportBtn));

        // Without a template for the target's model, Sex and Job come from a freshly constructed
        // RoleInfoTpl.
        RoleInfoTpl info = new RoleInfoTpl();
        if (TemplateManager.GetTemplateData<RoleInfoData>().HasTemplate(selectedObjs[index].mstrModel))
        {
            info = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(selectedObjs[index].mstrModel);
        }

        Information player = new Information(selectedObjs[index].Name,
                                             0,
                                             selectedObjs[index].mLevel,
                                             selectedObjs[index].mstrGuildName,
                                             info.Sex,
                                             info.Job,
                                             false);

        // The third item is the selected object; the option callbacks below cast their data
        // argument to CGameObject.
        UIManager.CreatePanel<SystemBtnList>(true, new object[] { optionBtns, player, selectedObjs[index] });
        // This clears selectedObjs, so selectedObjs[index] must not be read after this call.
        HideSelectUI();
    }

    //查看玩家信息
    void OnClickLookRoleBtn(object data)
    {
        // Opens the role view only for a non-null target with a non-empty name.
        if (null != data)
        {
            string name = ((CGameObject)data).Name;
            if (!string.IsNullOrEmpty(name))
            {
                ThirdRolePanel.Show(name);
            }
        }
    }

    // 聊天
    void OnClickPrivateChatBtn(object data)
    {
        if (null != data)
        {
            string name = ((CGameObject)data).Name;
            if (!string.IsNullOrEmpty(name))
            {
                ChatModule.OpenChatForPrivate(name);
            }
        }
    }

    //黑名单
    void OnClickAddBlackListBtn(object data)
    {
        if (null != data)
        {
            ObjectManager.mRole.AddBlackList(((CGameObject)data).Name);
        }
    }

    //加好友
    void OnClickAddFriendListBtn(object data)
    {
        if (null != data)
        {
            ObjectManager.mRole.AddFriend(((CGameObject)data).Name);
        }
    }
    // 邀请组队
    void OnClickGetTeamBtn(object data)
    {
        if (null != data)
        {
            // 其他功能未开启
            if (!ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends, false))
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("Setting001"));
                return;
            }

            CGameObject cgObj = (CGameObject)data;
            //发出组队邀请
            if (cgObj.Nation != ObjectManager.mRole.Nation)
            { //国家不一样
                SystemText.ShowNoneSystemText(TextManager.GetUIString("sys_friend_010"));
                return;
            }

            TeamPanel.InviteFriendCreateTeam(cgObj.Name);
        }
    }

    //PVP
    void OnClickPVPBtn(object data)
    {
        // A null target or an empty name falls through to the failure prompt; only a sent request
        // returns before it.
        if (data != null)
        {
            CGameObject cgObj = (CGameObject)data;
            if (cgObj != null)
            {
                if (!string.IsNullOrEmpty(cgObj.Name))
                {
                    MessageHandler.RequestPVP(cgObj);
                    return;
                }
            }
        }
        SystemText.ShowMsgTips(TextManager.GetUIString("PVP_Faild"), PromptType.Style.OK);
    }

    //举报玩家
    void OnClickReportBtn(object data)
    {
        if (null != data)
        {
            CGameObject cgObj = (CGameObject)data;
            Debug.LogErrorFormat("你举报了{0}", cgObj.Name);
        }
    }
    //显示选中选中效果
    void ShowSelectedEffect(CGameObject obj)
    {
        // The previous effect is removed first, so at most one selection effect is tracked in
        // selectedEffect.
        HideSelectedEffect();
        // A same-nation target gets RoleChoice02 and any other gets RoleChoice01; the instance is
        // stored only when the load callback runs.
        Instance.Get<EffectControl>().PlayEffect(obj.Nation == ObjectManager.mRole.Nation ? "EModel_RoleChoice02" : "EModel_RoleChoice01", obj.mVisualTrans, effectIns => { selectedEffect = effectIns; });
    }

    //隐藏选中选中效果
    void HideSelectedEffect()
    {
        if (null != selectedEffect)
        {
            EffectControl.DestroyEffect(selectedEffect);
        }
        // Reset even when no effect existed, so a second call does nothing.
        selectedEffect = null;
    }



    #endregion



    // 技能按钮资源
    public GameObject SkillQingGong
    {
        get { return skillQingGong; }
    }
    public Image QinggongImg
    {
        get { return qinggongImg; }
    }
    public Image QingGongSlider
    {
        get { return qingGongSlider; }
    }



    #region 技能拖动相关
    /// <summary>
    /// mbtnSkillAttacks and keyCodes do not line up by meaning: the mark button is
    /// mbtnSkillAttacks[8] with sprite skills[keyCodes[6]], the partner-awake button is [9] with
    /// skills[keyCodes[7]], and the official button is [10] with skills[keyCodes[8]]. The skills
    /// table gets entries only for keyCodes[0] to [8].
    /// </summary>
    public void InitSkillUI()
    {
        hasInit = false;
        skills = new DictionaryEx<CustomKeyCode, UGUISprite>();
        mbtnSkillAttacks = new GameObject[11];
        keyCodes = new CustomKeyCode[]{ CustomKeyCode.Skill1, CustomKeyCode.Skill2
                                       ,CustomKeyCode.Skill3, CustomKeyCode.Skill4, CustomKeyCode.Skill5,CustomKeyCode.Skill6

                                       ,CustomKeyCode.Attack1,CustomKeyCode.Skill7,CustomKeyCode.Skill8

                                       ,CustomKeyCode.Skill9,CustomKeyCode.Skill10
                                     };

        mbtnSkillAttacks[0] = gameObject.FindChild("skill01");
        mbtnSkillAttacks[1] = gameObject.FindChild("skill02");
        mbtnSkillAttacks[2] = gameObject.FindChild("skill03");
        mbtnSkillAttacks[3] = gameObject.FindChild("skill04");
        mbtnSkillAttacks[4] = gameObject.FindChild("RootNode/Root/RightBottomPanel/shanbi");
        mbtnSkillAttacks[5] = gameObject.FindChild("Qinggong");
        mbtnSkillAttacks[6] = gameObject.FindChild("pg");
        mbtnSkillAttacks[7] = gameObject.FindChild("skill06");
        mbtnSkillAttacks[8] = gameObject.FindChild("skill07");
        mbtnSkillAttacks[9] = gameObject.FindChild("skill08");

        mbtnSkillAttacks[10] = gameObject.FindChild("skill09");



        skills[keyCodes[0]] = gameObject.FindChild<UGUISprite>("Skill1");
        skills[keyCodes[1]] = gameObject.FindChild<UGUISprite>("Skill2");
        skills[keyCodes[2]] = gameObject.FindChild<UGUISprite>("Skill3");
        skills[keyCodes[3]] = gameObject.FindChild<UGUISprite>("Skill4");
        skills[keyCodes[4]] = gameObject.FindChild<UGUISprite>("RootNode/Root/RightBottomPanel/shanbi/Shanbi");
        skills[keyCodes[5]] = gameObject.FindChild<UGUISprite>("RootNode/Root/RightBottomPanel/skill05/Qinggong");
        skills[keyCodes[6]] = gameObject.FindChild<UGUISprite>("Skill7");
        skills[keyCodes[7]] = gameObject.FindChild<UGUISprite>("Skill8");
        skills[keyCodes[8]] = gameObject.FindChild<UGUISprite>("Skill9");

        btnQingGongShow = gameObject.FindChild("QingGongShow");
        skillQingGong = gameObject.FindChild("RootNode/Root/RightBottomPanel/skill05");
        qinggongImg = skillQingGong.FindChild<Image>("Qinggong");
        qinggongMask = skillQingGong.FindChild("QinggongMask");

        VirtualKeyControl virtualExt = Instance.Get<VirtualKeyControl>();
        // Existing key bindings are cleared before OnRoleChanged binds Skill9 below.
        virtualExt.ClearDic();

        //初始人物和伙伴绑定技能，以及特殊图标
        OnRoleChanged(ObjectManager.mRole.OnFightPartnerVo);
        // Order matters here: the partner button is bound first, then the key codes are set up,
        // then unlock states are applied and the unlock and remove callbacks are registered.
        InitKeyCode();
        UnLockSkills();

        UnLockHpSkill();
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookAddCallBack.AppendCalls(MysticalBookChangedCallBack);
    }

    void MysticalBookChangedCallBack(params object[] args)
    {
        UnLockHpSkill();
    }

    /// <summary>
    /// 根据技能解锁状态修改UI
    /// </summary>
    void UnLockSkills()
    {
        // Applies UnLockSkill to every skill already known, then registers for later unlocks and
        // removals, so both present and future state reach the buttons.
        Dictionary<string, SkillDataViewObjectItem> skillInfoDic = Instance.Get<SkillDataView>().skillInfoDic;
        foreach (KeyValuePair<string, SkillDataViewObjectItem> item in skillInfoDic)
        {
            UnLockSkill(new object[] { item.Value });
        }
        //监听解锁
        Instance.Get<SkillDataView>().RegistSkillUnLockCallBack(UnLockSkill);
        //监听删除
        Instance.Get<SkillDataView>().RegistSkillRemoveCallBack(LockSkill);
    }

    #region 注释标记 -> HpSkillUnLockInit

    /// <summary>
    /// 解锁技能
    /// </summary>
    public void OnRoleChanged(PartnerDataViewObjectItem info)
    {
        // Without an awake skill, button 9 is hidden. Without partner info, the lock is shown and
        // the skill sprite hidden; clicking the lock shows the Partner preview only while that
        // function is inactive. Partner info without a main template returns and leaves the
        // previous state. Otherwise it sets the static RoleSkillID, sets the icon and binds it to
        // Skill9.
        if (string.IsNullOrEmpty(ObjectManager.mRole.GetFightPartnerAwakeSkill()))
        {
            mbtnSkillAttacks[9].SetActive(false);
            return;
        }
        mbtnSkillAttacks[9].SetActive(true);
        Button lockBtn = mbtnSkillAttacks[9].FindChild<Button>("Lock");

        if (info == null)
        {
            lockBtn.gameObject.SetActive(true);
            skills[keyCodes[7]].gameObject.SetActive(false);
            BindButton(lockBtn, () =>
            {

                if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Partner, false))
                {
                }
                else
                {
                    ShowFuncActivityPreUI(CRoleObject.FuncType.Partner);
                }
            });

            return;

        }
        if (info.GetPetMainTpl() == null)
        {
            return;
        }
        skills[keyCodes[7]].gameObject.SetActive(true);
        CRoleObject.RoleSkillID = ObjectManager.mRole.GetFightPartnerAwakeSkill();
        lockBtn.gameObject.SetActive(false);
        string spriteName = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(CRoleObject.RoleSkillID).Icon;
        mbtnSkillAttacks[9].FindChild("Skill8").GetComponent<UGUISprite>().spriteName = spriteName;

        //监听绑定按键
        VirtualKeyControl virtualExt = Instance.Get<VirtualKeyControl>();
        virtualExt.OnKeyCodeBinding(CustomKeyCode.Skill9, new VirtualKeyInfo(CRoleObject.RoleSkillID));
    }

    /// <summary>
    /// Button 7 shows only when mystical book 1 has a nonzero level; the arguments are ignored, so
    /// this also works as a callback.
    /// </summary>
    public void UnLockHpSkill(params object[] args)
    {
        //没学习秘籍不显示演武按键
        if (ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(1) != 0)
        {
            mbtnSkillAttacks[7].SetActive(true);
        }
        else
        {
            mbtnSkillAttacks[7].SetActive(false);
        }
    }
    #endregion

    void OnRoleEnterCampSkill()
    {
        // Removing before appending keeps exactly one registration of the callback however often
        // this runs.
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookAddCallBack.RemoveCalls(MysticalBookChangedCallBack);
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookAddCallBack.AppendCalls(MysticalBookChangedCallBack);

        OnRoleChanged(ObjectManager.mRole.OnFightPartnerVo);

        // The normal-attack sprite on button 6 is taken from the SkillBaseData template for the
        // role's job.
        mbtnSkillAttacks[6].GetComponent<UGUISprite>().spriteName
            = TemplateManager.GetTemplateData<SkillBaseData>().GetTemplate(ObjectManager.mRole.job).NormalSpriteName;
        //行军取消官员技能
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle ||
            GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
        {
            // The official button is visible only in the two camp battle modes, and only when the
            // role holds an official post.
            if (ObjectManager.mRole.mOfficial != MessageDefine.ENationOfficialType.NATION_OFFICIAL_None)
            {
                mbtnSkillAttacks[10].SetActive(true);
            }
            else
            {
                mbtnSkillAttacks[10].SetActive(false);
            }
        }
        else
        {
            mbtnSkillAttacks[10].SetActive(false);
            return;
        }
    }
    /// <summary>
    /// An empty MarkerSkinID shows the lock with the job's mark icon, hides the skill sprite, and
    /// opens FirstPayPanel on click. Otherwise ActiveMarker is resolved to a mark; if none is
    /// found, the lock state is left as it was. On success it sets the static MarkSkillID and the
    /// icon, and binds the skill to Skill8.
    /// </summary>
    void OnMarkChanged(IGameSceneObject sceneObj)
    {
        mbtnSkillAttacks[8].SetActive(true);
        Button lockBtn = mbtnSkillAttacks[8].FindChild<Button>("Lock");
        sceneObj.QueryPropString("MarkerSkinID", ref activeMarkSkinID);
        if (string.IsNullOrEmpty(activeMarkSkinID))
        {
            lockBtn.GetComponent<UGUISprite>().spriteName = UtilTools.GetMarkIcon(ObjectManager.mRole.job);
            lockBtn.gameObject.SetActive(true);
            BindButton(lockBtn, () =>
            {

                UIManager.CreatePanel<FirstPayPanel>(true);

            });
            skills[keyCodes[6]].gameObject.SetActive(false);
            return;

        }
        sceneObj.QueryPropString("ActiveMarker", ref activeMarkID);
        mark = CRoleObject.GetMarkByID(activeMarkID);
        if (mark == null)
        {
            return;
        }

        CRoleObject.MarkSkillID = mark.skillId;
        lockBtn.gameObject.SetActive(false);
        skills[keyCodes[6]].gameObject.SetActive(true);
        skills[keyCodes[6]].spriteName = mark.skillIcon;
        Instance.Get<VirtualKeyControl>().OnKeyCodeBinding(CustomKeyCode.Skill8, new VirtualKeyInfo(CRoleObject.MarkSkillID));
    }

    void OnNationPostChanged(IGameSceneObject sceneObj)
    {
        int officePost = 0;
        //监听职务传家他肯放是否改变
        sceneObj.QueryPropInt("NationPost", ref officePost);
        // A post of 0 hides the official button. For a nonzero post this method sets the sprite
        // and binding but leaves visibility to OnRoleEnterCampSkill.
        if (officePost == 0)
        {
            mbtnSkillAttacks[10].SetActive(false);
            return;
        }
        TplOfficialSkill skillInfo = TemplateManager.GetTemplateData<OfficiaSkillData>().GetTemplate(officePost);
        skills[keyCodes[8]].spriteName = skillInfo.SpriteName;

        //监听绑定按键
        Instance.Get<VirtualKeyControl>().OnKeyCodeBinding(CustomKeyCode.Skill10, new VirtualKeyInfo(skillInfo.Skills.ToString()));
    }

    /// <summary>
    /// Maps the skill name to its key code, then to the sprite; returns null when the skills table
    /// has no entry for that key code.
    /// </summary>
    public GameObject GetSkillBtnByID(string stringName)
    {
        UGUISprite sprite = null;
        CustomKeyCode keyCode = Instance.Get<VirtualKeyControl>().GetKeyCodeBySkillName(stringName);
        if (skills.TryGetValue(keyCode, out sprite))
        {
            return sprite.gameObject;
        }
        return null;
    }

    /// <summary>
    /// 绑定技能按钮方法
    /// </summary>
    void BindSkillBtn()
    {
        // The key code is looked up from the button object at click time, so later rebinding
        // applies without binding the buttons again.
        for (int i = 0; i < mbtnSkillAttacks.Length; i++)
        {
            int btnIndex = i;
            BindButton(mbtnSkillAttacks[i].GetComponent<Button>(), () =>
            {
                //快捷键处理
                CustomKeyCode keyCode = Instance.Get<VirtualKeyControl>().GetKeyCodeByGo(mbtnSkillAttacks[btnIndex]);
                VirtualKeyLock isLock = Instance.Get<VirtualKeyControl>().GetSkillLockStateByKeyCode(keyCode);

                // Skill8 needs a resolved mark and a non-empty activeMarkID; Skill9 fires without
                // a lock check; Skill10 goes through OnOfficialSkillDown. Any other key fires only
                // in the UnLock state.
                if (keyCode == CustomKeyCode.Skill8)
                {
                    if (mark == null || string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID))
                    {
                        return;
                    }
                    OnMarkSkillDown();
                    Instance.Get<VirtualKeyControl>().OnKeyDown(keyCode);
                    return;
                }
                if (keyCode == CustomKeyCode.Skill9)
                {
                    Instance.Get<VirtualKeyControl>().OnKeyDown(keyCode);
                    return;
                }
                if (keyCode == CustomKeyCode.Skill10)
                {
                    OnOfficialSkillDown();
                    return;
                }
                if (isLock == VirtualKeyLock.UnLock)
                {
                    Instance.Get<VirtualKeyControl>().OnKeyDown(keyCode);
                }
                else
                {
                    SystemText.ShowNoneSystemText("SkillIsLocked");
                }
            });
        }
    }

    void OnOfficialSkillDown()
    {
        // Any remaining cooldown on the skill bound to Skill10 blocks the press.
        float cdLenth = SkillControl.GetSkillCD(Instance.Get<VirtualKeyControl>().GetSkillNameByKeyCode(CustomKeyCode.Skill10));
        if (cdLenth > 0) return;
        // The ZhHSh official opens a selection panel instead of casting at once; every other post
        // casts directly.
        if (ObjectManager.mRole.mOfficial == MessageDefine.ENationOfficialType.NATION_OFFICIAL_ZhHSh)
        {
            UIManager.CreatePanel<OfficialSkillSelectPanel>(true);
        }
        else
        {
            Instance.Get<VirtualKeyControl>().OnKeyDown(CustomKeyCode.Skill10);
        }
    }


    public void PlayOfficialSkill(int index)
    {
        // battleFlag is set before the Skill10 press, so the chosen index is in place when the
        // press is handled.
        ObjectManager.mRole.battleFlag = index;
        Instance.Get<VirtualKeyControl>().OnKeyDown(CustomKeyCode.Skill10);
    }

    void OnMarkSkillDown()
    {
        // The guards run in order: qinggong movement in progress, no mark skill bound, a skill
        // already playing, then a cooldown on the skill's cooldown category.
        if (ObjectManager.mRole.mDynamicUnit.yMoveControl.CheckQingGonging()) return;
        if (string.IsNullOrEmpty(CRoleObject.MarkSkillID))
        {
            return;
        }
        if (ObjectManager.mRole.IsPlaySkill)
        {
            return;
        }
        if (ObjectManager.mRole.skillCDData.GetSkillCd(Instance.Get<SkillControl>().GetSkillInfo(CRoleObject.MarkSkillID).iCoolDownCategory) > 0)
        {
            return;
        }
        if (ObjectManager.mRole != null && mark != null)
        {
            // Hides the MarkNode on the role model until the effect countdown ends.
            SetMarkState(false);

            // An existing timer under mark.id is destroyed first, so casting again restarts the
            // countdown from EffectTime.
            if (TimerManager.IsHaveTimer(mark.id))
            {
                TimerManager.Destroy(mark.id);//如果有相同的计时器，先删除之前的
            }
            TimerManager.AddTimerCount(mark.id, mark.EffectTime, MarkEffectCountDown);
        }
    }

    private void MarkEffectCountDown(int count, params object[] args)
    {
        // Restores MarkNode once the count reaches 1 or below, then destroys the timer if it is
        // still registered; it uses the current mark field for the timer id.
        if (count <= 1)
        {
            SetMarkState(true);
            //计时器自动销毁，再销毁一次
            if (TimerManager.IsHaveTimer(mark.id))
            {
                TimerManager.Destroy(mark.id);
            }

        }
    }

    private void SetMarkState(bool active)
    {
        // The role model must contain a child named MarkNode.
        GameObject node = ObjectManager.mRole.mFBX.FindChild("MarkNode");
        node.SetActive(active);
    }

    /// <summary>
    /// 动态更新UI
    /// </summary>
    void SkillUpdate()
    {
        // When a full sequence is playing, isPress is cleared, but this call still handles the
        // held key once. Only Attack1 and Skill6 have hold actions; other keys do nothing here.
        if (isPress)
        {
            if (Instance.Get<SequenceControl>().isTotlePlaying)
            {
                isPress = false;
            }
            CustomKeyCode keyCode = Instance.Get<VirtualKeyControl>().GetKeyCodeByGo(mCurPressBtn);
            if (keyCode != CustomKeyCode.None)
            {
                if (keyCode == CustomKeyCode.Attack1)
                {
                    Instance.Get<VirtualKeyControl>().OnKeyPress(CustomKeyCode.Attack1);
                }
                else if (keyCode == CustomKeyCode.Skill6)
                {
                    // Skill6 held sends a qinggong Press event instead of a normal key press.
                    Instance.Get<VirtualKeyControl>().OnKeyQinggong(BtnEventType.Press);
                }
            }
        }
    }
    #endregion
}
#endregion
