/*
 * Two escort panels: EscortPanel lists escort grades with their cost item, deposit and rewards,
 * and GroupEscortPanel handles the team escort as leader, member or reward prompt. EscortPanel
 * sends escort subcommand 1 each time it opens, and OnEscortDataReceive fills the count labels and
 * binds one grade per QC slot in the order the IDs arrive. Confirming a grade checks token items,
 * copper and remaining count, asks for confirmation, path-finds to the escort target, then either
 * sends subcommand 2 or, for the RED grade, opens GroupEscortPanel as leader. Both panels take
 * item widgets from the NormalItem pool and keep them in awardObjs so they can be recycled before
 * rebinding and on close.
 */
using Galletro.Client.Core;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Galletro.Client.EasyLZ4;
using DG.Tweening;
using UnityEngine;
public class EscortPanel : PanelLogic
{
    GameObject tipModule;
    public string escortGuideNPC;
    int selectedId;
    /// <summary>
    /// Escort templates from the last data message, in message order; IDs with no template are
    /// dropped, so later grades shift into earlier slots.
    /// </summary>
    List<Escort> _datas;
    /// <summary>
    /// The five QC slot roots, filled in OnInit; slot i shows _datas[i], and the tab setup indexes
    /// this list by Escort.colors.
    /// </summary>
    List<GameObject> _objs;
    Text chance;
    Text chance2;
    GameObject teamBtn;
    /// <summary>
    /// Every pooled NormalItem created by BindEscortInfo (cost items and rewards alike), kept so
    /// they can be returned to the pool.
    /// </summary>
    List<GameObject> awardObjs;
    Button what;
    Text activityDesc;
    Text activityTime;
    GameObject xiaotian;
    /// <summary>
    /// Normal escorts left, taken from the first value of the data message and checked by the
    /// confirm button before anything is sent.
    /// </summary>
    int leftEscortCount;

    /// <summary>
    /// Controls only the visibility of tabs Lv1 to Lv4; with false, only the Lv0 tab button stays
    /// visible.
    /// </summary>
    private bool showOtherEscort = true; 

    public EscortPanel() : base("EscortPanel")
    {

    }
    public void SetChance(String change)
    {
        // The localised format string takes the already-built "current/total" text, for example
        // "2/3", as its single argument.
        chance.text = String.Format(TextManager.GetString("GuildInfoPanel_AcessTime"), change);
    }
    public void SetChance2(String change)
    {
        chance2.text = String.Format(TextManager.GetString("GuildInfoPanel_AcessTime2"), change);
    }
    protected override void OnInit()
    {
        BindButton("CloseBtn", HideSelf);
        teamBtn = base.gameObject.FindChild("MatchingBtn");
        what = base.gameObject.FindChild<Button>("What");
        chance = base.gameObject.FindChild<Text>("Chance");
        chance2 = base.gameObject.FindChild<Text>("Chance2");
        activityDesc = base.gameObject.FindChild<Text>("SelectModule/BG/Left/ActivityDesc");
        activityTime = base.gameObject.FindChild<Text>("SelectModule/BG/Left/ActivityDesc/Time");
        // Clicking the help overlay itself closes it, as does WhatCancelBtn; only Help shows it.
        this.BindButton(what, ()=>
        {
            what.gameObject.SetActive(false);
        });
        this.BindButton("WhatCancelBtn", () =>
        {
            what.gameObject.SetActive(false);
        });
        this.BindButton("Help", () =>
        {
            what.gameObject.SetActive(true);
        });
        this.BindButton("ComposeBtn", ()=>
        {
            // Looks for a pack item of the configured escort item type that GetRidOfItem reports
            // false for, and opens ComposePanel with the first one the dictionary enumeration
            // yields.
            int itemtype = GameConfigManager.GetIntVal("EscortItemType");
            bool opened = false;

            foreach (KeyValuePair<int, PackDataViewBaseItem> kv in Instance.Get<PackageDataView>().mPackItems)
            {
                if (kv.Value.itemInfo.iItemType == itemtype && ObjectManager.mRole.GetRidOfItem(kv.Value) == false)
                {
                    UIManager.CreatePanel<ComposePanel>(true, kv.Value, false);
                    opened = true;
                    break;
                }
            }

            // With no suitable item, ComposePanel opens without a preselected item; either way
            // this panel hides afterwards.
            if (!opened)
            {
                UIManager.CreatePanel<ComposePanel>(true);
            }

            HideSelf();
        });

        awardObjs = new List<GameObject>();
        _datas = new List<Escort>();
        _objs = new List<GameObject>();
        // The order of these Adds matters: InitTab indexes _objs by colour value, so it must run
        // after all five slots are present or the indexing would throw.
        _objs.Add(base.gameObject.FindChild("QC0"));
        _objs.Add(base.gameObject.FindChild("QC1"));
        _objs.Add(base.gameObject.FindChild("QC2"));
        _objs.Add(base.gameObject.FindChild("QC3"));
        _objs.Add(base.gameObject.FindChild("QC4"));


        // Invokes the action BindTab returned at the YELLOW index, so that tab's action runs once
        // during init.
        InitTab()[(int)Escort.colors.YELLOW]();
        // The matching button is shown only while the role's escort function check passes.
        teamBtn.SetActive(ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Escort));

        this.BindButton("MatchingBtn", ()=>
        {

            // A teamID of 0 means no team: the team list opens with the configured escort team id;
            // otherwise the role's own team panel opens.
            if (ObjectManager.mRole.teamID == 0)
            {
                UIManager.CreatePanel<TeamPanel>(true, GameConfigManager.GetIntVal("EscortTeamId"));
            }
            else
            {
                UIManager.CreatePanel<MyTeamPanel>(true);
            }
        });
    }

     List<Action> InitTab()
    {

        // SelectedQC is handed to BindTab as the shared selection marker for all five tabs.
        Image selectedImage = gameObject.FindChild<Image>("SelectedQC");
        ToggleTab[] tabs = new ToggleTab[]{
            new ToggleTab{
                 m_TabBtn = gameObject.FindChild<Button>("Lv0"),
                 m_TabPanel = _objs[(int)Escort.colors.YELLOW],
                 m_ToggleAction = () => {},
             },
            new ToggleTab{
                m_TabBtn = gameObject.FindChild<Button>("Lv1"),
                m_TabPanel = _objs[(int)Escort.colors.GREEN],
                m_ToggleAction = () => {},
             },
             new ToggleTab{
                m_TabBtn = gameObject.FindChild<Button>("Lv2"),
                m_TabPanel = _objs[(int)Escort.colors.LAN],
                m_ToggleAction = () => {},
             },
             new ToggleTab{
                m_TabBtn = gameObject.FindChild<Button>("Lv3"),
                m_TabPanel = _objs[(int)Escort.colors.ZI],
                m_ToggleAction = () => {},
             },
             new ToggleTab{
                m_TabBtn = gameObject.FindChild<Button>("Lv4"),
                m_TabPanel = _objs[(int)Escort.colors.RED],
                m_ToggleAction = () => {},
             }};
        // Only the first (YELLOW) tab button ignores showOtherEscort; its panel root is still
        // bound like the others.
        tabs[1].m_TabBtn.gameObject.SetActive(showOtherEscort);
        tabs[2].m_TabBtn.gameObject.SetActive(showOtherEscort);
        tabs[3].m_TabBtn.gameObject.SetActive(showOtherEscort);
        tabs[4].m_TabBtn.gameObject.SetActive(showOtherEscort);
        return BindTab(tabs, selectedImage, null);
    }

    protected override void OnClose(bool pushSelf)
    {
        // OnClose undoes OnOpen: pooled widgets go back, the CallEscort NPC button that OnOpen hid
        // is shown again, and the countdown timer is destroyed by the same name SetActivityTime
        // registers.
        ClearObjs();
        PlayerMainPanel pMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pMainPanel != null)
            pMainPanel.UpdateNpcBtnsTemp("CallEscort", true);
        TimerManager.Destroy("EscortActivity");
    }

    public void Request_Escort_Start()
    {
        // Escort subcommand 1 with an empty string argument; the grade confirm uses subcommand 2
        // and GroupEscortPanel uses 9 to 12.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, new object[] { 1, string.Empty });
    }

    protected override void OnOpen(object[] showParams)
    {
        Request_Escort_Start();
        PlayerMainPanel pMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pMainPanel != null)
            pMainPanel.UpdateNpcBtnsTemp("CallEscort", false);
        // Only an activityNum of exactly 1 passes the stored activity time; any other value is
        // shown as not open through SetActivityTime(0).
        if (ObjectManager.mRole.activityNum == 1)
        {
            SetActivityTime(ObjectManager.mRole.activtiyTime);
        }
        else
        {
            SetActivityTime(0);
        }
    }

    void ClearObjs()
    {
        if (awardObjs == null)
            return;
        // Null entries are skipped, so a widget already destroyed elsewhere doesn't reach the
        // pool.
        foreach (var offting in awardObjs)
        {
            if (offting != null)
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, offting);
        }
        awardObjs.Clear();
    }
    /// <summary>
    /// Reads from args starting at index: current normal count, normal total, current extra count,
    /// extra total, a grade count, then that many template IDs. For args 2,3,0,1,2,101,102 the
    /// labels read "2/3" and "0/1" and templates 101 and 102 are looked up. index is a local copy,
    /// so the caller's position does not move.
    /// </summary>
    public void OnEscortDataReceive(Galletro.Client.Core.Util.VarList args, int index)
    {
        int curTimes = args.GetInt32(index++, 0);
        leftEscortCount = curTimes;
        int normalEscortTotalTimes = args.GetInt32(index++, 0);
        int curExceptTimes = args.GetInt32(index++, 0);
        int exceptEscortTotalTimes = args.GetInt32(index++, 0);
        SetChance(UtilTools.StringBuilder(curTimes, "/", normalEscortTotalTimes));
        SetChance2(UtilTools.StringBuilder(curExceptTimes, "/", exceptEscortTotalTimes));

        _datas.Clear();
        int count = args.GetInt32(index++, 0);
        for (int i = 0; i < count; i++)
        {
            // An ID without a template is still consumed from args but not added, keeping the read
            // position aligned with the message.
            Escort data = TemplateManager.GetTemplateData<EscortData>().GetTemplate(args.GetInt32(index++, 0));
            if (data != null)
                _datas.Add(data);
        }

        // The previous bind's pooled widgets are returned first; without this every data message
        // would add another cost item and reward set under each slot.
        if (awardObjs != null)
        {
            foreach (var offting in awardObjs)
            {
                if (offting != null)
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, offting);
            }
            awardObjs.Clear();
        }


        // Binds at most five grades; extra templates are ignored and slots beyond the data count
        // keep whatever they showed before.
        for (int i = 0; i < Math.Min(_objs.Count, _datas.Count); i++)
            BindEscortInfo(_objs[i], _datas[i]);
    }

    void BindEscortInfo(GameObject infoRoot, Escort _data)
    {
        #region 路费物品
        // EscortToken is read as "itemId:count", for example "1001:2" meaning two of item 1001;
        // any other shape skips the cost item and its text.
        string[] s = _data.EscortToken.Split(':');
        if (s.Length == 2)
        {
            NormalItem costItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            
            string _id = s[0];
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = UtilsProp.GetItemInfo(_id),
                btnAction = () => UIManager.CreatePanel<ItemTipPanel>(true, UtilsProp.GetItemInfo(_id), true)
            };
            costItem.Open(new object[] { param });
            costItem.transform.AttachTo(infoRoot.FindChild<Transform>("CostRoot"));
            // The Cost text is built from the role's held count of that item against the required
            // count.
            infoRoot.FindChild<Text>("Cost").text = UtilTools.BuildConsumeString(ObjectManager.mRole.GetItemCountByItemId(s[0]), UtilTools.IntParse(s[1]));
            awardObjs.Add(costItem.gameObject);
        }
        #endregion
        #region 保证金
        // EscortDeposit uses the same "type:amount" form, but only the amount is used and compared
        // to the role's copper; for "x:500" with 300 copper, "500" is shown red.
        s = _data.EscortDeposit.Split(':');
        if (s.Length == 2)
        {
            int need = UtilTools.IntParse(s[1]);
            
            if (need > ObjectManager.mRole.moneyData.MCopper)
            {
                infoRoot.FindChild<Text>("Money").text = s[1].RedString();
            }
            else
            {
                infoRoot.FindChild<Text>("Money").text = s[1];
            }
        }

        // The checks run in order token items, copper deposit, remaining count, and the first
        // failure shows its tip and stops; a failing deposit check goes through HaveEnoughMoney
        // for its prompt.
        BindButton(infoRoot.FindChild<Button>("ConfirmBtn"), delegate ()
        {
            if (!string.IsNullOrEmpty(_data.EscortToken))
            {
                s = _data.EscortToken.Split(':');
                if (UtilTools.IntParse(s[1]) > ObjectManager.mRole.GetItemCountByItemId(s[0]))
                {
                    SystemText.ShowMsgTips("str_escort_sysinfo_token_not_enough", PromptType.Style.OK);
                    return;
                }
            }
            if (!string.IsNullOrEmpty(_data.EscortDeposit))
            {
                s = _data.EscortDeposit.Split(':');
                if (UtilTools.IntParse(s[1]) > ObjectManager.mRole.moneyData.MCopper)
                {
                     ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, UtilTools.IntParse(s[1]), true);
                    return;
                }
            }
            if (leftEscortCount <= 0)
            {
                SystemText.ShowMsgTips("str_escort_sysinfo_num_not_enough", PromptType.Style.OK);
                return;
            }
            SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("EscortPanel_CommitEscort"), TextManager.GetString(UtilTools.StringBuilder("EscortNPC_", _data.EscortColor))),
                PromptType.Style.CANCEL_OK, args1 =>
                {
                    // Path-finding to the escort target runs first; the start message or the
                    // leader panel only follows in its completion callback.
                    ObjectManager.mRole.OnActivityPathFinding(TaskType.SubType.CRITERIA_TYPE_ESCORT, ObjectManager.mRole.Nation,
                        () =>
                        {
                            // Non-RED grades start directly with subcommand 2 and the template ID;
                            // the RED grade needs a group, so the leader view of GroupEscortPanel
                            // opens with the template instead.
                            if (_data.EscortColor != (int)Escort.colors.RED)
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 2, _data.ID);
                                return;
                            }
                            UIManager.CreatePanel<GroupEscortPanel>(true, GroupEscortPanel.GroupEscortPanelType.leader, _data);
                        });
                    // Hides this panel right after path-finding is requested, without waiting for
                    // its callback.
                    HideSelf();
                });
        });
        #endregion
        #region 奖励
        // Looks up the success reward, then shows each converted reward as a pooled item under the
        // slot's Content root; a missing template or a null list only logs an error.
        Reward rReward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(_data.SucceedReward);
        if (rReward != null && AwardManager.ConvertToList(ObjectManager.mRole.GetReward(rReward), true) != null)
        {
            foreach (var offting in AwardManager.ConvertToList(ObjectManager.mRole.GetReward(rReward), true))
            {
                var item = offting;
                NormalItem award = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
                {
                    itemInfo = item.itemInfo,
                    num = item.StackNumber,
                    showTip = true
                };
                award.Open(new object[] { param });
                award.transform.AttachTo(infoRoot.FindChild<Transform>("Content"));
                award.gameObject.SetActive(true);
                awardObjs.Add(award.gameObject);
            }
        }
        else
        {
            LogSystem.LogError("Do not find ID:" + _data.SucceedReward + "in EscortRewardData");
        }
        #endregion
    }

    /// <summary>
    /// A time of 0 or less shows the not-open text at once; otherwise the "EscortActivity" timer
    /// calls back with a count, and the open text with the converted remaining time is shown until
    /// the count reaches 0.
    /// </summary>
    public void SetActivityTime(long time)
    {
        if(time <= 0)
        {
            activityDesc.text = TextManager.GetUIString("EscortPanel_Activity_NotOpen");
            activityTime.text = string.Empty;
        }
        else
        {
            TimerManager.AddTimerCount("EscortActivity", time, (count, vars) =>
            {
                if(count <= 0)
                {
                    activityDesc.text = TextManager.GetUIString("EscortPanel_Activity_NotOpen");
                    activityTime.text = string.Empty;
                }
                else
                {
                    activityDesc.text = TextManager.GetUIString("EscortPanel_Activity_Open");
                    activityTime.text = UtilTools.ConvertSecsToHours(count);
                }
            });
        }
    }
}
/// <summary>
/// Team escort dialog whose text and button actions depend on the mode in showParams[0]; all modes
/// then list the rewards of the chosen escort template.
/// </summary>
public class GroupEscortPanel : PanelLogic
{
    GameObject awards;
    Text needText;
    List<GameObject> awardObjs;
    Button confirmBtn;
    Text confirmBtnText;
    Button inviteBtn;
    Text inviteBtnText;
    /// <summary>
    /// Chosen by showParams[0]; leader and award modes also expect an Escort in showParams[1].
    /// </summary>
    public enum GroupEscortPanelType
    {
        leader = 0, //队长
        munber=1,    //队员
        award = 2
    }
    GroupEscortPanelType type;
    Escort _data;
    /// <summary>
    /// Set only by the award mode's buttons; OnClose uses it to know whether an answer was sent.
    /// </summary>
    bool awardAnswered;
    public GroupEscortPanel() : base("GroupEscortPanel")
    {

    }
    protected override void OnInit()
    {
        awardObjs = new List<GameObject>();
        awards = gameObject.FindChild("Awards");
        needText = gameObject.FindChild<Text>("NeedText");
        confirmBtn = gameObject.FindChild<Button>("ConfirmBtn");
        confirmBtnText = gameObject.FindChild<Text>("ConfirmBtnText");
        inviteBtn = gameObject.FindChild<Button>("InviteBtn");
        inviteBtnText = gameObject.FindChild<Text>("InviteBtnText");
        BindButton("CloseBtn", HideSelf);
    }

    protected override void OnClose(bool pushSelf)
    {
        foreach (var offting in awardObjs)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, offting);
        }
        awardObjs.Clear();
        // Closing the reward prompt without a button press sends the same answer as the second
        // button (subcommand 12 with 2), so the server always gets a reply.
        if(type == GroupEscortPanelType.award && !awardAnswered)
        {
             GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 12, 2);
        }
        // Removes the TeamID binding the leader invite may have added; OnTeamCreated would
        // otherwise keep running after the panel closes.
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", OnTeamCreated);
    }
    protected override void OnOpen(object[] showParams)
    {
        // Recycling first lets OnRefresh rerun OnOpen without stacking a second set of reward
        // widgets.
        foreach (var offting in awardObjs)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, offting);
        }
        awardObjs.Clear();
        type = (GroupEscortPanelType)showParams[0];
        if (type == GroupEscortPanelType.leader)
        {
            _data = (Escort)showParams[1];
            // The tip shows the amount part of the deposit string, for example "500" from "x:500".
            needText.text = string.Format(TextManager.GetString("GroupEscortPanel_Tip"), _data.EscortDeposit.Split(':')[1]);
            confirmBtnText.text = TextManager.GetString("GroupEscortPanel_LeaderC");
            inviteBtnText.text = TextManager.GetString("GroupEscortPanel_LeaderI");
            BindButton(confirmBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 10, _data.ID);
            });
            BindButton(inviteBtn, () =>
            {
                // With a team of fewer than 4 members the invite is sent as subcommand 9; a full
                // team of 4 only gets a tip.
                if (ObjectManager.mRole.teamID != 0)
                {
                    if (ObjectManager.mRole.teamMemberRecordData.GetAllData().Count < 4)
                    {
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 9, _data.ID);
                    }
                    else
                    {
                        SystemText.ShowMsgTips("GroupEscortPanel_Have4Mumber",PromptType.Style.OK);
                    }
                }
                else
                {
                    // Without a team, a create-team request is sent and TeamID is watched;
                    // OnTeamCreated sends the invite once the role has a non-zero team id.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CreateTeam, GameConfigManager.GetIntVal("EscortTeamId"));
                    SystemText.ShowMsgTips("GroupEscortPanel_DoNotHaveTeam",PromptType.Style.OK);
                    BindPropManager.BindProp(ObjectManager.mRole, "TeamID", OnTeamCreated, true);
                }
            });
        }
        else if (type == GroupEscortPanelType.munber)
        {
            // A member receives no template, so the RED grade (colour 4) matching the role's level
            // range is looked up. If none matches, _data is null and the reward lookup below is
            // skipped.
            _data = GetEscortByLevel();
            needText.text = TextManager.GetString("GroupEscortPanel_Tip3");
            confirmBtnText.text = TextManager.GetString("GroupEscortPanel_MumberC");
            inviteBtnText.text = TextManager.GetString("GroupEscortPanel_MumberI");
            BindButton(confirmBtn, () =>
            {
                // Member mode answers the leader's request with subcommand 11: 1 from the confirm
                // button, 2 from the invite button, then closes.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 11, 1);
                HideSelf();
            });
            BindButton(inviteBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 11, 2);
                HideSelf();
            });
        }
        else if (type == GroupEscortPanelType.award)
        {
            awardAnswered = false;
            _data = (Escort)showParams[1];
            // showParams[2] is an int and showParams[3] a float ratio shown as a percent, so 0.25
            // becomes "25%".
            needText.text = string.Format(TextManager.GetString("GroupEscortPanel_Tip4"), (int)showParams[2], UtilTools.StringBuilder(((float)showParams[3]) * 100, "%"));
            confirmBtnText.text = TextManager.GetString("GroupEscortPanel_AwardC");
            inviteBtnText.text = TextManager.GetString("GroupEscortPanel_AwardI");
            BindButton(confirmBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 12, 1);
                awardAnswered = true;
                HideSelf();
            });
            BindButton(inviteBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 12, 2);
                awardAnswered = true;
                HideSelf();
            });
        }
        // Stops only when no template is known, which can happen in member mode when no level
        // range matches.
        if (_data == null)
            return;
        Reward rReward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(_data.SucceedReward);
        if(rReward!=null && AwardManager.ConvertToList(ObjectManager.mRole.GetReward(rReward), true) != null)
        {
            foreach (var offting in AwardManager.ConvertToList(ObjectManager.mRole.GetReward(rReward), true))
            {
                var item = offting;
                NormalItem award = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam { itemInfo = item.itemInfo, num = item.StackNumber, showTip = true };
                award.Open(new object[] { param });
                award.transform.AttachTo(awards.transform);
                award.gameObject.SetActive(true);
                awardObjs.Add(award.gameObject);
            }
        }
        else
        {
            LogSystem.LogError("Do not find ID:" + _data.SucceedReward + "in EscortRewardData");
        }
    }

    void OnTeamCreated(IGameSceneObject sceneObj)
    {
        int tid = 0;
        // Reads the current TeamID from the bound object; a zero result means the team is not yet
        // set, so nothing is sent.
        sceneObj.QueryPropInt("TeamID", ref tid);
        if (tid != 0)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 9, _data.ID);
        }
    }

    protected override void OnRefresh(object[] showParams)
    {
        // A refresh is treated as a fresh open with the new parameters.
        OnOpen(showParams);
    }

    Escort GetEscortByLevel()
    {
        // Both level bounds are inclusive: with LowerLvl 30 and UpperLvl 39, levels 30 to 39
        // match.
        int lvl = ObjectManager.mRole.mLevel;
        Escort _data = TemplateManager.GetTemplateData<EscortData>().Query(tempData =>
           {
               if (lvl >= tempData.LowerLvl && lvl <= tempData.UpperLvl && tempData.EscortColor == 4)
                   return true;
               return false;
           });
        return _data;
    }
}
