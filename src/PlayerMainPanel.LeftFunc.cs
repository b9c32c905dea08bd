/*
 * Wires the main panel's function buttons and its left tab strip. InitLeftBtnFunc looks up every
 * button by name or hierarchy path, has BindBtnFunc attach a click handler that opens each panel,
 * collects red-point objects and builds nine tabs through InitLeftTab. It then runs the first
 * tab's action, hooks scroll gestures that switch tabs, registers the card tipper and subscribes
 * to marriage confession changes. Later, UpdateFunctionPanel shows or hides each function button
 * according to the scene type through SetFuncBtnState. The `selected` field records the active
 * tab; every tab action reads or writes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DataTable;
using GameCmd;
using Utility;
using RedPoint;
using System.Linq;

public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// 初始化左侧按钮
    /// </summary>
    public void InitLeftBtnFunc()
    {
        // Each lookup result is used without a null check, so every name or path here must match
        // the panel hierarchy.
        character = this.gameObject.FindChild<Button>("character");
        task = this.gameObject.FindChild<Button>("task");
        skill = this.gameObject.FindChild<Button>("skill");
        forge = this.gameObject.FindChild<Button>("forge");
        mount = this.gameObject.FindChild<Button>("mount");
        partner = this.gameObject.FindChild<Button>("partner");
        // Rank, camp battle, shop, team, melt, team zone and fashion are found by full path under
        // the Mid/1 or Mid/2 groups; the other buttons are looked up by bare name.
        rank = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/rank");
        setting = this.gameObject.FindChild<Button>("system");
        enemyChallenge = this.gameObject.FindChild<Button>("enemyChallenge");
        secret = this.gameObject.FindChild<Button>("secret");
        escort = this.gameObject.FindChild<Button>("escort");
        guild = this.gameObject.FindChild<Button>("guild");
        spy = this.gameObject.FindChild<Button>("Spy");
        mbtnCampBattleInfo = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/CampBattleInfo");
        markBtn = this.gameObject.FindChild<Button>("mark");
        titleBtn = this.gameObject.FindChild<Button>("title");
        outsideBossBtn = this.gameObject.FindChild<Button>("outsideBoss");
        worldBossBtn = this.gameObject.FindChild<Button>("worldBoss");
        campInfo = this.gameObject.FindChild<Button>("CampInfo");
        // The field mainPanel holds the "Mail" button; its click handler opens FriendPanel.
        mainPanel = this.gameObject.FindChild<Button>("Mail");

        shop = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/shopping");
        friends = this.gameObject.FindChild<Button>("friends");
        daily = this.gameObject.FindChild<Button>("daily");
        teamGroupBtn = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/Team");
        meltBtn = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/1/melt");
        teamZoneBtn = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/TeamZone");
        auction = this.gameObject.FindChild<Button>("auction");
        fashion = this.gameObject.FindChild<Button>("RootNode/FunctionPanel/Mid/2/fashion");

        mysticalBtn = this.gameObject.FindChild<Button>("mysticalBook");

        //卡片
        mCardFunc = this.gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/Card");
        // The card button is found relative to mCardFunc, so mCardFunc has to be assigned first.
        btnCardFunc = mCardFunc.FindChild<Button>("Card/RedPacketBtn");
        //组队
        mTeamFunc = this.gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/TeamTip");
        btnTeanFunc = this.gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/TeamTip/TeamTipImage/TeamTipBtn");
        //婚姻
        mMarryFunc = this.gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/MarryTip");
        btnMarryFunc = this.gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/MarryTip/MarryTipImage/MarryTipBtn");
        //挂机
        mHangUpFunc = this.gameObject.FindChild("RootNode/Root/CenterBottom/FunctionBtns/HangUpTip");
        btnHangUpFunc = this.gameObject.FindChild<Button>("RootNode/Root/CenterBottom/FunctionBtns/HangUpTip/HangUpTipImage/HangUpTipBtn");


        // BindBtnFunc passes the fields assigned above to BindButton, so it has to run after all
        // the lookups.
        BindBtnFunc();

        //buttons
        funcRedPoints = new GameObject[]
        {
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/skill/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/partner/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/character/redPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/mount/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/2/CampBattleInfo/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/mark/redPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/2/guild/redPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/melt/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/2/CampInfo/redPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/2/fashion/redPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/2/auction/RedPoint"),
            this.gameObject.FindChild("RootNode/FunctionPanel/Mid/1/mysticalBook/redPoint")
        };

        // InitLeftTab resets selected to None and fills leftTabs; the action list that BindTab
        // returns is kept in leftTabFunc.
        leftTabFunc = InitLeftTab();

        // InitLeftTab has just set selected to None, so this test normally passes and the first
        // tab's action runs during init.
        if (selected != EnumLeftFunc.Task)
        {
            leftTabFunc[0]();
        }

        ScrollRectEX rectFunctionPanel = this.gameObject.FindChild<ScrollRectEX>("OtherTask");
        // Pulling past the bottom of the OtherTask scroll view switches to the Border tab at index
        // 2, but only in Border scene mode. In other modes the gesture does nothing.
        rectFunctionPanel.verticalButtomDownAction = () =>
        {
            if (GameSceneManager.GetSceneMode() == SceneMode.Border)
            {
                leftTabFunc[2]();
            }
        };

        ScrollRectEX rectActivityPanel = this.gameObject.FindChild<ScrollRectEX>("BorderMoudle");
        // Pulling past the top of the BorderMoudle scroll view returns to the first tab, which
        // pairs with the bottom-pull gesture above.
        rectActivityPanel.verticalTopUpAction = () =>
        {
            leftTabFunc[0]();
        };

        // RefreshCardState returns early while mCardFunc is null, so the card tipper is registered
        // only after mCardFunc has been found.
        BindTipFunc();

        //婚戒提示
        ObjectManager.mRole.confessRecordData.confessRecordChange.AppendCalls(RefreshMarryFuncBtn);
    }

    /// <summary>
    /// 绑定按钮事件
    /// </summary>
    private void BindBtnFunc()
    {
        //熔炼
        BindButton(meltBtn, delegate
        {
            // Opens CharacterMainPanel on its Strengthen tab, the same call that ShowMeltPanel
            // makes.
            UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 角色资料
        BindButton(character, delegate
        {
            // CharacterMainPanel receives its starting tab through the object array, here the
            // property tab.
            UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { CharacterTab.PropertyTab });
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 任务
        BindButton(task, delegate
        {
            UIManager.CreatePanel<TaskPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 技能
        BindButton(skill, delegate
        {
            // Skill, forge and mount route through the public Show methods below, so other callers
            // can open exactly the same panels.
            ShowSkillPanel();
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 强化
        BindButton(forge, delegate
        {
            ShowForgePanel();
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 坐骑
        BindButton(mount, delegate
        {
            ShowMountPanel();
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 护送
        BindButton(escort, delegate
        {
            UIManager.CreatePanel<EscortPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 伙伴
        BindButton(partner, delegate
        {
            UIManager.CreatePanel<PartnerPanel>(true);

        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 排行榜
        BindButton(rank, delegate
        {
            UIManager.CreatePanel<RankPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 邮件界面
        BindButton(mainPanel, delegate
        {
            // The Mail button opens FriendPanel with no arguments, the same as the friends button.
            UIManager.CreatePanel<FriendPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 设置
        BindButton(setting, delegate
        {
            UIManager.CreatePanel<PlayerSettingPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 竞技
        BindButton(enemyChallenge, delegate
        {
            UIManager.CreatePanel<EnemyChallengePanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 秘境
        BindButton(secret, delegate
        {
            UIManager.CreatePanel<SecretCloneSelectPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 拍卖
        BindButton(auction, delegate
        {
            // The auction button uses a static helper on CRoleObject instead of calling UIManager
            // directly.
            CRoleObject.OpenAuctionPanel();
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 公会
        BindButton(guild, delegate
        {
            // A player in a guild gets the guild info panel; anyone else gets the guild list.
            if (ObjectManager.mRole.IsJionGuild())
            {
                UIManager.CreatePanel<GuildInfoPanel>(true);
            }
            else
            {
                UIManager.CreatePanel<GuildListPanel>(true);
            }
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 阵营战
        BindButton(mbtnCampBattleInfo, delegate
        {
            // The camp battle button passes 0 as the panel argument, while the camp info button
            // opens the same CampPanel with no arguments.
            UIManager.CreatePanel<CampPanel>(true, new object[] { 0 });
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 标记
        BindButton(markBtn, delegate
        {
            // A null or empty activeMarkID opens FirstPayPanel instead. Otherwise MarkerPanel
            // opens, and a CLIENT_CUSTOMMSG_MARKER message carrying 6 and the active mark ID is
            // sent.
            if (string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID))
            {
                UIManager.CreatePanel<FirstPayPanel>(true);
            }
            else
            {
                UIManager.CreatePanel<MarkerPanel>(true);
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, 6, ObjectManager.mRole.activeMarkID);
            }
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 称号
        BindButton(titleBtn, delegate
        {
            // Title and fashion pass 0f and 118 to BindButton, while most other buttons here pass
            // 0.5f and 119.
            UIManager.CreatePanel<TitlePanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // 野外BOSS按钮
        BindButton(outsideBossBtn, delegate
        {
            // The outside boss and world boss buttons both open BossPanel with no arguments, so
            // they show the same panel.
            UIManager.CreatePanel<BossPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 国王BOSS按钮
        BindButton(worldBossBtn, delegate
        {
            UIManager.CreatePanel<BossPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        // 玄书
        BindButton(mysticalBtn, delegate
        {
            UIManager.CreatePanel<MysticalBookPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        //调查
        BindButton(spy, delegate
        {
            UIManager.CreatePanel<SpyPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //阵营信息
        BindButton(campInfo, delegate
        {
            UIManager.CreatePanel<CampPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //商城
        BindButton(shop, delegate
        {
            UIManager.CreatePanel<ShopPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //好友
        BindButton(friends, delegate
        {
            UIManager.CreatePanel<FriendPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        // 家族战
        BindButton(teamZoneBtn, delegate
        {
            UIManager.CreatePanel<TeamSecretPanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //每日专区
        BindButton(daily, delegate
        {
            UIManager.CreatePanel<DailyZonePanel>(true);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //组队
        BindButton(teamGroupBtn, delegate
        {
            // A teamID of 0 opens TeamPanel; any other value opens MyTeamPanel. The Team tab
            // action in InitLeftTab repeats this choice.
            if (ObjectManager.mRole.teamID == 0)
            {
                UIManager.CreatePanel<TeamPanel>(true);
            }
            else
            {
                UIManager.CreatePanel<MyTeamPanel>(true);
            }

        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);

        //时装
        BindButton(fashion, delegate
        {
            UIManager.CreatePanel<FashionPanel>(true);

        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // The card, team tip, marriage tip and hang-up tip buttons pass only the animation type,
        // leaving BindButton's other parameters at their defaults.
        BindButton(btnCardFunc, delegate
        {
            UIManager.CreatePanel<MonthCardPanel>(true);
        }, UIBase.ButtonAniType.shake);

        //组队
        BindButton(btnTeanFunc, delegate
        {
            // TeamPanel is not opened directly. It is created inside the callback given to a
            // CANCEL_OK message box that has an empty title and the localized "TeamHint" text.
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("TeamHint"), PromptType.Style.CANCEL_OK, (PromptType data) =>
            {
                UIManager.CreatePanel<TeamPanel>(true);
            });
        }, UIBase.ButtonAniType.shake);

        //好友婚姻Tab
        BindButton(btnMarryFunc, delegate
        {
            // Opens FriendPanel on the Friend social tab with the marriage sub-tab preselected.
            UIManager.CreatePanel<FriendPanel>(true, new object[2] { FriendPanel.SocialTab.Friend, FriendPanel.FriendPanelTab.marriage });
        }, UIBase.ButtonAniType.shake);

        //挂机
        BindButton(btnHangUpFunc, delegate
        {
            UIManager.CreatePanel<HangUpSettingPanel>(true);
        }, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// 显示熔炼面板
    /// </summary>
    public void ShowMeltPanel()
    {
        UIManager.CreatePanel<CharacterMainPanel>(true, new object[1] { CharacterMainPanel.EquipPanelTab.Strengthen });
    }

    /// <summary>
    /// 显示技能面板
    /// </summary>
    public void ShowSkillPanel()
    {
        UIManager.CreatePanel<SkillPanel>(true);
    }

    /// <summary>
    /// 显示强化面板
    /// </summary>
    public void ShowForgePanel()
    {
        UIManager.CreatePanel<ForgePanel>(true);
    }

    /// <summary>
    /// 设置标志按钮状态
    /// </summary>
    /// <param name="show"></param>
    public void SetMarkBtnState(bool show)
    {
        // UpdateFunctionPanel calls this after its function loop, so the mark button's visibility
        // is decided per scene type.
        markBtn.gameObject.SetActive(show);
    }

    /// <summary>
    /// 显示坐骑面板
    /// </summary>
    public void ShowMountPanel()
    {
        // Mount is opened through UIManager.PresentMountPanel rather than CreatePanel.
        UIManager.PresentMountPanel();
    }

    /// <summary>
    /// Builds nine ToggleTab entries, each holding a tab button, its label, its content module and
    /// a toggle action, into leftTabs, and hands them to BindTab. Task and Team open their full
    /// panel only when clicked while already selected; the first click only records the selection.
    /// The remaining tabs only set selected.
    /// </summary>
    private List<Action> InitLeftTab()
    {
        selected = EnumLeftFunc.None;
        Image tabImage = this.gameObject.FindChild<Image>("TabActiveImage");
        Text tabText = this.gameObject.FindChild<Text>("TabActiveText");

        leftTabs = new ToggleTab[9];
        ToggleTab tempTab = default(ToggleTab);

        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("TaskTab");
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("TaskTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("TaskMoudle");
        tempTab.m_ToggleAction = () =>
        {
            // A second click on the already selected Task tab opens TaskPanel; the first click
            // only marks Task as selected.
            if (selected == EnumLeftFunc.Task)
            {
                UIManager.CreatePanel<TaskPanel>(true);
            }
            else
            {
                selected = EnumLeftFunc.Task;
            }
        };
        leftTabs[0] = tempTab;

        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("GroupTab");
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("GroupTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("GroupMoudle");
        tempTab.m_ToggleAction = () =>
        {
            // While Team is already selected, a click opens TeamPanel or MyTeamPanel depending on
            // whether teamID is 0.
            if (selected == EnumLeftFunc.Team)
            {
                if (ObjectManager.mRole.teamID == 0)
                {
                    UIManager.CreatePanel<TeamPanel>(true);
                }
                else
                {
                    UIManager.CreatePanel<MyTeamPanel>(true);
                }
            }
            else
            {
                selected = EnumLeftFunc.Team;
            }
        };
        leftTabs[1] = tempTab;

        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("BorderTab");
        // The Border, CampBattle and Guild tab buttons start hidden, and nothing in this method
        // shows them again. SetFuncBtnState shows the Team tab when the Team function is found.
        tempTab.m_TabBtn.gameObject.SetActive(false);
        tempTab.m_ToggleAction = () =>
        {
            if (selected != EnumLeftFunc.Border)
            {
                selected = EnumLeftFunc.Border;
            }
        };
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("BorderTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("BorderMoudle");
        leftTabs[2] = tempTab;

        // 阵营战
        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("CampBattleTab");
        tempTab.m_TabBtn.gameObject.SetActive(false);
        tempTab.m_ToggleAction = () =>
        {
            if (selected != EnumLeftFunc.CampBattle)
            {
                selected = EnumLeftFunc.CampBattle;
            }
        };
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("CampBattleTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("CampBattleMoudle");
        leftTabs[3] = tempTab;

        // 公会
        tempTab = new ToggleTab();
        // Unlike the other tabs, the Guild tab's button, label and module are found by full path
        // under LeftBtnAni.
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/TabButtons/GuildTab");
        tempTab.m_TabBtn.gameObject.SetActive(false);
        tempTab.m_ToggleAction = () =>
        {
            if (selected != EnumLeftFunc.Guild)
            {
                selected = EnumLeftFunc.Guild;
            }
        };
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/TabButtons/GuildTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GuildMoudle");
        leftTabs[4] = tempTab;

        // Boss
        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("BossTab");
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("BossTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("BossMoudle");
        tempTab.m_ToggleAction = () =>
        {
            if (selected != EnumLeftFunc.Boss)
            {
                selected = EnumLeftFunc.Boss;
            }
        };
        leftTabs[5] = tempTab;

        // BossInvade
        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("BossInvadeTab");
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("BossInvadeTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("BossInvadeMoudle");
        tempTab.m_ToggleAction = () =>
        {
            if (selected != EnumLeftFunc.BossInvade)
            {
                selected = EnumLeftFunc.BossInvade;
            }
        };
        leftTabs[6] = tempTab;

        // Practice Boss
        tempTab = new ToggleTab();
        //绑定按鈕
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("PracticeBossTab");
        //绑定文本
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("PracticeBossTab/Text");
        //绑定面板
        tempTab.m_TabPanel = this.gameObject.FindChild("PracticeBossModule");
        // The Practice Boss and World Boss actions assign selected without the inequality guard
        // that the other tabs use; assigning the same value again leaves the state unchanged, so
        // the outcome is the same.
        tempTab.m_ToggleAction = () =>
        {
            selected = EnumLeftFunc.PracticeBoss;
        };
        leftTabs[7] = tempTab;

        // World Boss
        tempTab = new ToggleTab();
        tempTab.m_TabBtn = this.gameObject.FindChild<Button>("WorldBossTab");
        tempTab.m_TabText = this.gameObject.FindChild<UIText>("WorldBossTab/Text");
        tempTab.m_TabPanel = this.gameObject.FindChild("WorldBossMoudle");
        tempTab.m_ToggleAction = () =>
        {
            selected = EnumLeftFunc.WorldBoss;
        };
        leftTabs[8] = tempTab;

        // The active-tab image and text found at the start of this method are passed to BindTab
        // along with all nine tabs.
        return BindTab(leftTabs, tabImage, tabText);
    }

    /// <summary>
    /// 绑定需要提示的按钮功能
    /// </summary>
    public void BindTipFunc()
    {
        //卡片功能的提示
        CardRedPointTipper cardtip = (CardRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.CardRedPointTipper);
        // A missing tipper skips registration; the direct cast lets null through to this check.
        if (cardtip != null)
        {
            cardtip.SetPanelAction(RefreshCardState);
            // This is called after SetPanelAction, so any state it reports can reach
            // RefreshCardState.
            cardtip.GetRedPointsState();
        }
    }

    private void UnBindTipFunc()
    {

    }

    /// <summary>
    /// Shows the card container when at least one flag is true. It hides the container first and
    /// then shows it for each true entry. For example, [false, true, false] leaves it shown, while
    /// an empty or all-false list leaves it hidden.
    /// </summary>
    private void RefreshCardState(List<bool> stateBools)
    {
        //卡片功能的提示
        if (null == mCardFunc)
        {
            return;
        }
        mCardFunc.gameObject.SetActive(false);
        for (int i = 0; i < stateBools.Count; i++)
        {
            //显示提示
            if (stateBools[i])
            {
                mCardFunc.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The arguments are ignored. InitLeftBtnFunc subscribes this method to confessRecordChange,
    /// and the marriage tip is visible exactly when at least one confession record exists.
    /// </summary>
    public void RefreshMarryFuncBtn(params object[] vars)
    {
        //婚姻功能的提示
        if (ObjectManager.mRole.confessRecordData.GetAllData().Count > 0)
        {
            mMarryFunc.SetActive(true);
        }
        else
        {
            mMarryFunc.SetActive(false);
        }
    }

    /// <summary>
    /// Decides whether the hang-up tip and the hang-up button are shown. Level starts at 0 and
    /// keeps that value if the query does not write it. Only the first main quest in the task list
    /// is checked. After the tip is set, hangUpBtn is shown when the level is at least the
    /// configured HangUpShowLevel.
    /// </summary>
    public void OnHangUpBtnShow(params object[] vars)
    {
        int level = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("Level", ref level);
        List<TaskRecordItem> allMainTask = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        TaskRecordItem mainTaskItem = allMainTask.Count > 0 ? allMainTask[0] : default(TaskRecordItem);
        Task tpl = TemplateManager.GetTemplateData<TaskData>().Query(t => t.ID == mainTaskItem.taskNo);
        // The tip shows when no template matches, or when the template has criteria type 8 and a
        // Count above the level. For example, Count 35 at level 30 shows the tip, while the same
        // quest at level 40 hides it.
        if ((tpl == null || (tpl.CriteriaType == 8 && tpl.Count > level)))
        {
            mHangUpFunc.SetActive(true);
        }
        else
        {
            mHangUpFunc.SetActive(false);
        }

        //开启挂机按钮 
        hangUpBtn.gameObject.SetActive(level >= GameConfigManager.GetIntVal("HangUpShowLevel"));
    }

    /// <summary>
    /// InitLeftTopFuncBtns runs first because the branches below read GameConfigManager's lists.
    /// With an empty function dictionary no button changes, but the role red points are still
    /// updated.
    /// </summary>
    public void UpdateFunctionPanel()
    {
        GameConfigManager.InitLeftTopFuncBtns();
        if (ObjectManager.mRole.mActivityFuncDic.Count > 0)
        {
            // In secret scenes, only functions listed in needFuncBtnsForSecret stay visible, and
            // the mark button follows activeMarkID. The key is cast to int because the lists hold
            // plain ints.
            if (GameSceneManager.IsSecretScene())
            {
                List<int> needFuncBtnsForSecret = GameConfigManager.needFuncBtnsForSecret;
                using (Dictionary<CRoleObject.FuncType, FuncActivityTpl>.Enumerator enumerator = ObjectManager.mRole.mActivityFuncDic.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<CRoleObject.FuncType, FuncActivityTpl> next = enumerator.Current;
                        SetFuncBtnState(next.Key, next.Value, needFuncBtnsForSecret.Contains((int)next.Key));
                    }
                    SetMarkBtnState(!string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID));
                }
            }
            else if (GameSceneManager.IsCampBattleScene() || GameSceneManager.IsArenaScene() || GameSceneManager.IsEnemyChallengeScene())
            {
                // In camp battle, arena and enemy challenge scenes, only functions in
                // defaultOpenFuncBtns stay visible and the mark button is hidden. For example, a
                // key whose int value is missing from the list is passed show=false, which hides
                // its object.
                List<int> defaultOpenFuncBtns = GameConfigManager.defaultOpenFuncBtns;
                using (Dictionary<CRoleObject.FuncType, FuncActivityTpl>.Enumerator enumerator = ObjectManager.mRole.mActivityFuncDic.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<CRoleObject.FuncType, FuncActivityTpl> next = enumerator.Current;
                        SetFuncBtnState(next.Key, next.Value, defaultOpenFuncBtns.Contains((int)next.Key));
                    }
                    SetMarkBtnState(false);
                }
            }
            else
            {
                // In other scenes, every function in the dictionary is shown through the default
                // show=true.
                using (Dictionary<CRoleObject.FuncType, FuncActivityTpl>.Enumerator enumerator = ObjectManager.mRole.mActivityFuncDic.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<CRoleObject.FuncType, FuncActivityTpl> next = enumerator.Current;
                        SetFuncBtnState(next.Key, next.Value);
                    }
                    SetMarkBtnState(!string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID));
                }
            }
        }
        // This runs whether or not the function dictionary had entries.
        UpdateRoleRedPoints();
    }

    /// <summary>
    /// Finds the button object by looking up the FuncRecData template named by tpl._spriteName and
    /// using that template's SpriteName as the key into funcObjects. When the key is absent,
    /// nothing changes.
    /// </summary>
    private void SetFuncBtnState(CRoleObject.FuncType key, FuncActivityTpl tpl, bool show = true)
    {
        GameObject obj;
        if (funcObjects.TryGetValue(TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(tpl._spriteName).SpriteName, out obj))
        {
            if (key == CRoleObject.FuncType.Team)
            {
                leftTabs[1].m_TabBtn.gameObject.SetActive(true);
            }
            if (key == CRoleObject.FuncType.ActivitySet && btnWeeklyActivity != null)
            {
                btnWeeklyActivity.gameObject.SetActive(true);
            }
            // The team tab and the weekly activity button are switched on whenever the object is
            // found, even when show is false. Only obj itself follows show.
            obj.SetActive(show);
        }
    }

    /// <summary>
    /// Registers the main-view tipper callback and forces all of its children to refresh. It then
    /// hooks the activity-degree and dynamic-activity callbacks and applies their current states
    /// immediately, so the red points are right before any change event arrives.
    /// </summary>
    public void InitMainViewRedPoint()
    {
        mainViewTipper = (MainViewRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.MainViewRedPointTipper);
        if (mainViewTipper != null)
        {
            mainViewTipper.SetPanelAction(UpdateMainViewRedPoints);
            mainViewTipper.ForceRefreshAllChild();
        }
        // Assigning the callback replaces any earlier one instead of adding to it.
        ObjectManager.mRole.activityDegreeRecordData.ShowRedPointCallback = new Action<bool>(ShowActivityRedPointCallBack);
        ObjectManager.mRole.dynamicActivityRecordData.RegistStateChangedCallBack(BtnStateChangedCallBack);
        ShowActivityRedPointCallBack(ObjectManager.mRole.activityDegreeRecordData.ShowPlayerMainPanelRedPoint());
        // Red point 8 follows button state 8 and red point 9 follows button state 1; each is shown
        // only when the state equals 1.
        mainViewRedPoints[8].SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(8) == 1);
        mainViewRedPoints[9].SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(1) == 1);
    }
}
