/*
 * Runs the team part of the main panel: member rows, follow-the-leader, summoning, auto-match
 * display, the team DPS list and the team-zone countdown. InitTeamComponent must run first,
 * because it creates the lists, pools and button bindings. OnChangeSceneTeam registers callbacks
 * on the role's team record data, and ClearTeamProp removes that same set. Following is driven by
 * the static CRoleObject.followState: SetFollowState changes it and tells the server, and
 * TeamLeaderPosChanged then walks to the leader, teleports to the leader or toggles hang-up.
 * EnterTeamZone changes the layout and subscribes ExitTeamZone to scene changes until the next
 * scene finishes loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Property;
using Galletro.GUIPropControl;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;
using Galletro.CampaignData;
using This.Game.Shader;
using Galletro.StreamSource;
using Galletro.Render;
using Galletro.CustomData;
using Galletro.Sound;


/// <summary>
/// 主界面面板逻辑,队伍部分
/// </summary>
public partial class PlayerMainPanel 
{
    private void InitTeamComponent()
    {
        isFirstEnterTeam = true;
        summonCd = 0;
        teamDpsPanelOpen = false;
        // These two distances split the distance to the leader into three bands in
        // TeamLeaderPosChanged: closer than followDistance only affects hang-up, between the two
        // the role pathfinds, and beyond transferDistance it teleports.
        followDistance = GameConfigManager.GetFloatVal("followDistance");
        transferDistance = GameConfigManager.GetFloatVal("transferDistance");

        // This is the timer key for the once-a-second member follow refresh started in
        // TeamChangeCallBack; the key is destroyed before it is re-added, so at most one such
        // timer runs.
        freshLeaderPosKey = "freshLeaderPosKey";

        teamDpsList = new List<GameObject>();
        teamMemberDic = new Dictionary<string, TeamMemberInfo>();

        teamDpsPrefab = gameObject.FindChild("teamDpsPrefab");
        teamDpsContainer = gameObject.FindChild<Transform>("teamDpsContainer");

        teamDPSBtn = gameObject.FindChild<Button>("SecretDataBtn");
        teamDPSPanel = gameObject.FindChild("TeamSecretDPS");

        followLeaderBtn = gameObject.FindChild<Button>("FollowLeader");

        teamPrefab = gameObject.FindChild("TeamMemberInfo");

        TeamMatchingText = gameObject.FindChild<Text>("TeamMatchingText");

        teamTarget = gameObject.FindChild<Text>("MainPanelTeamTarget");

        autoMatchObj = gameObject.FindChild("MacthingTeam");
        cancelMatch = gameObject.FindChild<Button>("mainCancelMatchBtn");

        groupBtn = gameObject.FindChild<Transform>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GroupMoudle/TeamMemberContainer/ButtonGroup");
        teamBtn = gameObject.FindChild<Button>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GroupMoudle/Button_Group");
        teamContainer = gameObject.FindChild<Transform>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GroupMoudle/TeamMemberContainer");

        dismissBtn = groupBtn.gameObject.FindChild<Button>("dismissBtn");
        inviteBtn = groupBtn.gameObject.FindChild<Button>("inviteBtn");

        // Lock and Free show opposite states; SetFollowState keeps one of them active to match
        // followState.
        followObj = followLeaderBtn.gameObject.FindChild("Lock");
        cancelFollowObj = followLeaderBtn.gameObject.FindChild("Free");

        summonBtn = gameObject.FindChild<Button>("SummonBtn");
        summonBtnSp = summonBtn.gameObject.FindChild<UGUISprite>("Free");

        // InitMemeberTalk reads sizes from teamPrefab, so it has to come after teamPrefab is
        // found.
        InitMemeberTalk();

        BindButton(dismissBtn, () =>
        {
            DismissTeam();
        });

        BindButton(inviteBtn, () =>
        {
            UIManager.CreatePanel<TeamInviteListPanel>();
        });

        BindButton(followLeaderBtn, () =>
        {
            // The toggle reads the static follow flag, so the button always inverts the current
            // global state.
            SetFollowState(!CRoleObject.followState);
        });

        // TeamMemberAddCallBack draws member rows from this pool, and RecycleTeamMember returns
        // them.
        UIManager.CreateUIPrefabPool<TeamMemberInfo>(PoolManagerUtils.PoolKey.Prefab_CommenTeamItem, teamPrefab);
        BindButton(teamBtn, () => { UIManager.CreatePanel<TeamPanel>(); });

        BindButton(cancelMatch, () =>
        {
            // Sends auto-match 0 with the current targetID; the matching widgets change only
            // through the AutoMatch property callback, not here.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 0, targetID);
        });

        BindButton(summonBtn, () =>
        {
            // A summon is refused with a message when the role has no team, when its duty is not 1
            // (the leader duty used throughout this file) or while the cooldown runs; only
            // otherwise does it start the cooldown and send the convene request.
            if (ObjectManager.mRole.teamID == 0)
            {
                SystemText.ShowNoneSystemText("TeamConvene");//您还没有组队，无法召唤！
            }
            else
            {
                TeamMemeberRecordItem record = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
                if (record != null)
                {
                    if (record.teamDuty != 1)
                    {
                        SystemText.ShowNoneSystemText("TeamConvene");//只有团长可以召集队友！
                    }
                    else
                    {
                        if(summonCd > 0)
                        {
                            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("SummonCD"),summonCd));
                            return;
                        }
                        // This is a 15-count cooldown: each tick copies the remaining count into
                        // summonCd and shows button1001 while counting and button1002 at zero. A
                        // second press at, say, count 7 only shows the SummonCD text with 7.
                        TimerManager.AddTimerCount("SummonCD", 15, (count, data) =>
                        {
                            summonCd = count;
                            if(summonCd <= 0)
                                summonBtnSp.spriteName = "button1002";
                            else
                                summonBtnSp.spriteName = "button1001";
                        });
                        // The cooldown starts before the request is sent and does not depend on
                        // any reply.
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_CONVENE);
                    }
                }
            }
        });

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamDps, teamDpsPrefab, false);
    }

    /// <summary>
    /// Reads from index a row count and then three values per row: name, career code and an integer
    /// DPS. For example, a count of 2 consumes 1 + 2×3 = 7 values. The old rows are recycled first,
    /// so each refresh replaces the list instead of adding to it.
    /// </summary>
    public void RefreshTeamDps(VarList args, int index)
    {
        RecycleTeamPrefab();
        int count = args.GetInt32(index++);
        for(int i = 0; i < count; i++)
        {
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamDps);
            obj.SetActive(true);
            obj.transform.AttachTo(teamDpsContainer);
            Text name = obj.FindChild<Text>("name");
            name.text = args.GetWideStr(index++);
            Text career = obj.FindChild<Text>("carrer");
            // The career string is joined to the CreateRole_Career_0 prefix to form the UI text
            // key.
            career.text = TextManager.GetUIString(UtilTools.StringBuilder("CreateRole_Career_0", args.GetWideStr(index++)));
            Text dps = obj.FindChild<Text>("dps");
            dps.text = args.GetInt32(index++).ToString();
            teamDpsList.Add(obj);
        }
    }

    /// <summary>
    /// Each row goes back to the Prefab_TeamDps pool once, and the list is then emptied, so no row
    /// is pushed twice.
    /// </summary>
    private void RecycleTeamPrefab()
    {
        for (int i = 0; i < teamDpsList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TeamDps, teamDpsList[i]);
        }
        teamDpsList.Clear();
    }

    /// <summary>
    /// Closing the panel also recycles the rows, so on reopening it stays empty until the next
    /// RefreshTeamDps.
    /// </summary>
    private void TeamDpsPanelOpen(bool open)
    {
        teamDPSPanel.SetActive(open);
        teamDpsPanelOpen = open;
        if(open == false)
            RecycleTeamPrefab();
    }

    /// <summary>
    /// 设置跟随状态
    /// </summary>
    /// <param name="flag"></param>
    public void SetFollowState(bool follow)
    {
        // With no leader record nothing changes, not even the Lock/Free icons. When enabling, the
        // refusals (escorting an NPC, being in a guild station under a leader of another guild,
        // being in a hornbill scene) return before the state or server message changes. Disabling
        // always reaches the end of the method.
        TeamMemeberRecordItem leader = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
        if (leader == null)
            return;

        if(follow)
        {
            if(ObjectManager.mRole.linkNPC != null)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("EscortNotFollow"));
                return;
            }

            if (GameSceneManager.GetSceneMode() == SceneMode.GuildStation)
            {
                if (leader.guildName == ObjectManager.mRole.GuildName)
                {
                    // followState is set before TeamLeaderPosChanged because that method returns
                    // immediately while following is off.
                    CRoleObject.followState = follow;
                    TeamLeaderPosChanged(leader);
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("AntiSetFollowState"));
                    return;
                }
            }
            else
            {
                if (GameSceneManager.sceneType == SceneType.SCENE_TYPE_HORNBILL)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("AntiSetFollowState"));
                    return;
                }

                if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER).Count > 0)
                {
                    // An offer-type quest in progress also sends TEAMOFFER 2 before following
                    // starts.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAMOFFER, 2);
                }

                CRoleObject.followState = follow;
                TeamLeaderPosChanged(leader);
            }
        }

        // This is reached both by disabling and by a successful enable; the server receives 1 or
        // 0, and the icons are swapped to match.
        CRoleObject.followState = follow;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_SET_TEAM_FOLLOW ,follow ? 1 : 0);
        followObj.SetActive(CRoleObject.followState);
        cancelFollowObj.SetActive(!CRoleObject.followState);
    }

    /// <summary>
    /// 获取队长
    /// </summary>
    private CGameObject GetTeamLeader()
    {
        // Searches a snapshot of the scene objects for a CPlayerObject whose name matches the
        // leader record; returns null when there is no leader record or the leader is not in this
        // scene.
        TeamMemeberRecordItem record = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
        if (record == null)
            return null;
        List<CGameObject> sceneObjectList = ObjectManager.mObjects.Values.ToList();
        for (int i = 0; i < sceneObjectList.Count; i++)
        {
            if(sceneObjectList[i].Name.Equals(record.memName))
            {
                if (sceneObjectList[i] is CPlayerObject)
                    return sceneObjectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 队长位置改变
    /// </summary>
    /// <param name="value"></param>
    private void TeamLeaderPosChanged(params object[] args)
    {
        // This callback is registered for member position changes and is also called directly from
        // SetFollowState with the leader record as args[0]; it does nothing unless the role is
        // ready and following.
        if (!ObjectManager.mRole.IsRoleReady)
            return;
        if (!CRoleObject.followState)
            return;

        TeamMemeberRecordItem leader = args[0] as TeamMemeberRecordItem;
        if (leader.memName == ObjectManager.mRole.Name)
        {
            //自己成为队长
            return;
        }
        if(GameSceneManager.sceneID == leader.roleSceneId)
        {
            // Distance is measured in 2D, with the leader's posY used as the Z coordinate. With
            // followDistance 5 and transferDistance 50, a leader 20 away triggers pathfinding, 80
            // away a teleport, and 3 away only a hang-up check. A distance exactly equal to either
            // threshold matches no branch.
            float dis = MathUtils.Distance2D(ObjectManager.mRole.Position, new Vector3(leader.posX, 0, leader.posY));
            if (dis > followDistance && dis < transferDistance)
            {
                HangUpManager.CloseHangup();
                // Hang-up is closed before walking and turned back on when the path completes,
                // only if the leader is fighting (fightState 1).
                FindRoadTool.FindPath(leader.roleSceneId.ToString(), new Vector3(leader.posX, 0, leader.posY), 2, () =>
                {
                    if (leader != null && leader.fightState == 1) HangUpManager.SetHangUp();
                });
            }
            else if (dis > transferDistance)
            {
                if (ObjectManager.mRole.Dead == false)
                {
                    // The teleport happens only while the role is alive, but hang-up resumes
                    // whenever the leader is fighting.
                    MyTeamPanel.Transfer(null);
                }
                if (leader != null && leader.fightState == 1)
                {
                    HangUpManager.SetHangUp();
                }
            }
            else if (dis < followDistance && leader != null && leader.fightState == 1)
            {
                    HangUpManager.SetHangUp();
            }
        }
        else if(GameSceneManager.GetSceneMode() == SceneMode.GuildStation || GameSceneManager.GetSceneMode() == SceneMode.WorldBoss)
        {
            // The leader is in another scene while the role is in a guild station or world boss
            // scene: a transfer slider is shown whose callback leaves the current special scene.
            ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(() =>
            {
                if (GameSceneManager.GetSceneMode() == SceneMode.GuildStation)
                    MessageHandler.OnLogicLeaveGuildStation();
                else
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, 1);
            }, true, 2);
        }
        else
        {
            SceneClient client = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(leader.roleSceneId);
            // A scene id below 500, a guild station or a world boss scene counts as reachable; any
            // other scene turns following off with a message. A guild station of another guild is
            // skipped silently, and following stays on.
            if (leader.roleSceneId < 500 || GameSceneManager.GetSceneType(client.script) == SceneMode.GuildStation || GameSceneManager.GetSceneType(client.script) == SceneMode.WorldBoss)
            {
                if (GameSceneManager.GetSceneType(client.script) == SceneMode.GuildStation)
                {
                    if (leader.guildName == ObjectManager.mRole.GuildName)
                    {
                        ShowTransferSlider(() =>
                        {
                            MessageHandler.OnLogicEnterGuildStation();
                        }, true, 2);
                    }
                }
                else if (GameSceneManager.GetSceneType(client.script) == SceneMode.WorldBoss)
                {
                    // For a world boss scene the server is asked to enter the leader's scene id,
                    // instead of pathfinding there.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, 0, leader.roleSceneId);
                }
                else
                {
                    FindRoadTool.FindPath(leader.roleSceneId.ToString(), new Vector3(leader.posX, 0, leader.posY), 2, () =>
                    {
                    });
                }
            }
            else//不能去限制地图
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("AntiSetFollowState"));
                SetFollowState(false);
            }
        } 
    }

    private void TeamAutoMatchChangeCallBack(IGameSceneObject sceneObj)
    {
        // AutoMatch value 1 means matching: the matching widgets appear and the target name comes
        // from the TeamTypeData entry for targetID. The team button is hidden during matching only
        // when the role has no team.
        int isMatching = 0;
        sceneObj.QueryPropInt("AutoMatch", ref isMatching);
        autoMatchObj.SetActive(isMatching == 1);
        TeamMatchingText.gameObject.SetActive(isMatching == 1);

        if(ObjectManager.mRole.teamID == 0)
        {
            teamBtn.gameObject.SetActive(isMatching != 1);
        }

        if (isMatching == 1)
        {
            TeamTypeData teamTypeData = TemplateManager.GetTemplateData<TeamTypeData>();
            TplTeamType team_temp = teamTypeData.GetTemplate(targetID);
            if (team_temp != null)
                teamTarget.text = TextManager.GetUIString(team_temp.Name);
        }
    }

    private void DismissTeam()
    {
        // The prompt panel is created if it doesn't exist; OnCallDismiss then fills it with the
        // confirmation.
        if(!UIManager.HasPanel<SystemPrompt>())
        {
            UIManager.CreatePanel<SystemPrompt>();
        }

        UIManager.CallPanelFunc<SystemPrompt>(OnCallDismiss);
    }

    private void OnCallDismiss(PanelLogic view, params object[] args)
    {
        var promptPanel = view as SystemPrompt;

        // The prompt is taken from a pool and set up as cancel/OK on layer 3; only OK sends the
        // DestoryTeam request.
        PromptType promptType = PoolManagerUtils.PopObject<PromptType >(PoolManagerUtils.PoolKey.Object_PromptType);
        promptType.layer = 3;
        promptType.title = TextManager.GetString("TeamPanel_Title");
        promptType.content = TextManager.GetUIString("TeamPanel_DismissTeamConfirm");
        promptType.style = PromptType.Style.CANCEL_OK;
        promptType.callback_ok = (arg) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.DestoryTeam);
        };

        promptPanel.UpdateContent(promptType);
        return;
    }

    private void TeamChangeCallBack(IGameSceneObject sceneObj)
    {
        int teamId = 0;
        // Team id 0 means the role left: both timers stop, following turns off, the follow and
        // summon buttons hide, and isFirstEnterTeam is reset so the next join follows
        // automatically. A non-leader auto-follows only once per join. A leader, or a role with no
        // record, gets the summon button instead.
        sceneObj.QueryPropInt("TeamID", ref teamId);
        InitTeamMember(teamId);

        if(teamId == 0)
        {
            if (TimerManager.IsHaveTimer(freshLeaderPosKey))
                TimerManager.Destroy(freshLeaderPosKey);

            SetFollowState(false);
            followLeaderBtn.gameObject.SetActive(false);

            summonBtn.gameObject.SetActive(false);
            if (TimerManager.IsHaveTimer("LeaderSummon"))
                TimerManager.Destroy("LeaderSummon");

            isFirstEnterTeam = true;
        }
        else
        {
            TeamMemeberRecordItem record = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
            if (record != null && record.teamDuty != 1)
            {
                if (isFirstEnterTeam)
                {
                    SetFollowState(true);
                    followLeaderBtn.gameObject.SetActive(true);
                    isFirstEnterTeam = false;
                }
            }
            else
            {
                SetFollowState(false);
                followLeaderBtn.gameObject.SetActive(false);

                summonBtn.gameObject.SetActive(true);
                summonBtnSp.spriteName = "button1002";
            }
            if (TimerManager.IsHaveTimer(freshLeaderPosKey))
                TimerManager.Destroy(freshLeaderPosKey);
            // The repeat runs every second while in a team and skips entries whose widget object
            // has been destroyed, through Unity's object-to-bool test.
            TimerManager.AddTimerRepeat(freshLeaderPosKey, 1, (data) =>
            {
                if (ObjectManager.mRole.teamID == 0)
                    return;
                foreach (var item in teamMemberDic)
                {
                    if(item.Value)
                        item.Value.UpdateFollowState();
                }
            });
        }

        RefreshTeamFuncBtn();
    }

    private void TeamMemberChangeCallBack(params object[] args)
    {
        // This is registered for member HP changes. It refreshes the matching row and then derives
        // the leader UI again from the role's own record. With a team of 3 the leader sees the
        // invite/dismiss group; at 4, or in a TeamWork scene, it is hidden.
        TeamMemeberRecordItem record = args[0] as TeamMemeberRecordItem;
        TeamMemberInfo info;
        if (teamMemberDic.TryGetValue(record.memName,out info))
        {
            info.Refresh(record);
        }
        TeamMemeberRecordItem role = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
        followLeaderBtn.gameObject.SetActive(role.teamDuty != 1);
        if (role.teamDuty == 1)
        {
            SetFollowState(false);
            summonBtn.gameObject.SetActive(true);
        }
        else
            summonBtn.gameObject.SetActive(false);

        //队伍成员是团长
        if (role.teamDuty == 1 && GameSceneManager.GetSceneMode() != SceneMode.TeamWork && ObjectManager.mRole.teamMemberRecordData.GetAllData().Count < 4)
        {
            groupBtn.gameObject.SetActive(true);
            groupBtn.SetAsLastSibling();
        }
        else
            groupBtn.gameObject.SetActive(false);
    }

    private void TeamMemberAddCallBack(params object[] args)
    {
        // Rebuilds every row from scratch: one pooled widget for each member except the role
        // itself, keyed by member name, with its speak bubble hidden.
        RecycleTeamMember();
        List<TeamMemeberRecordItem> mems = ObjectManager.mRole.teamMemberRecordData.GetAllData().Values.ToList();
        for (int i = 0; i < mems.Count; i++)
        {
            if (mems[i].memName.Equals(ObjectManager.mRole.Name))
                continue;
            TeamMemberInfo member = UIManager.LoadCommonUIs<TeamMemberInfo>(PoolManagerUtils.PoolKey.Prefab_CommenTeamItem);
            member.gameObject.SetActive(true);
            member.gameObject.FindChild("SpeakLocation/MemberSpeak").SetActive(false);
            member.gameObject.transform.AttachTo(teamContainer, true);
            member.Open(mems[i]);
            teamMemberDic.Add(mems[i].memName, member);
        }
        TeamMemeberRecordItem record = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
        if (record == null)
            return;

        // mems includes the role itself, so the group buttons appear for a leader of a team of
        // fewer than 4. SetAsLastSibling keeps the group after the rows just attached.
        groupBtn.gameObject.SetActive(mems.Count < 4 && record.teamDuty == 1);
        groupBtn.SetAsLastSibling();

        //队伍任务是师门任务
        if(ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER).Count > 0)
        {
            // During an offer quest, a leader of a team below OfferLimitPeople is asked whether to
            // request a list of recommended players.
            if (mems.Count < GameConfigManager.GetIntVal("OfferLimitPeople"))
            {
                //队长有权限邀请
                if (ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName == ObjectManager.mRole.Name)
                {
                    SystemPrompt.ShowMsgBox("", TextManager.GetUIString("TeamOffer_LimitPeolpe"), PromptType.Style.CANCEL_OK, (arg) =>
                    {
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 1, 25);//向服务器请求推荐加入队伍列表（做任务用）
                    });
                }
            }
        }
    }

    private void InitTeamMember(int teamId)
    {
        // This only swaps the member container and the create-team button; the rows are built
        // elsewhere.
        teamContainer.gameObject.SetActive(teamId != 0);
        teamBtn.gameObject.SetActive(teamId == 0);
    }

    private void OnChangeSceneTeam()
    {
        // These four registrations and the AutoMatch binding are the exact set that ClearTeamProp
        // removes. The member list is built at once instead of waiting for a change.
        ObjectManager.mRole.teamMemberRecordData.RegistMemberPosChangedCallBack(TeamLeaderPosChanged);
        ObjectManager.mRole.teamMemberRecordData.RegistMemberAdd_RemoveCallBack(TeamMemberAddCallBack);
        ObjectManager.mRole.teamMemberRecordData.RegistMemberHPChangedCallBack(TeamMemberChangeCallBack);
        ObjectManager.mRole.teamMemberRecordData.RegistTeamLeaderFightStateCallBack(TeamLeaderFightStateCallBack);
        TeamMemberAddCallBack();
        BindPropManager.BindProp(ObjectManager.mRole, "AutoMatch", TeamAutoMatchChangeCallBack);

        TeamMemeberRecordItem team_leader = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
        
        // A hornbill scene outside a guild station forces following off.
        if(GameSceneManager.sceneType == SceneType.SCENE_TYPE_HORNBILL && GameSceneManager.GetSceneMode() != SceneMode.GuildStation)
        {
            SetFollowState(false);
        }
        if(team_leader != null && team_leader.memName != ObjectManager.mRole.Name)
        {
            // Passing the current flag resends it to the server and, when it is true, runs the
            // enable checks and leader tracking again in the new scene.
            SetFollowState(CRoleObject.followState);

            if (GameSceneManager.sceneType == SceneType.SCENE_TYPE_HORNBILL)
            {
                if (GameSceneManager.GetSceneMode() == SceneMode.GuildStation)
                {
                    if (team_leader.guildName == ObjectManager.mRole.GuildName)
                    {
                        SetFollowState(CRoleObject.followState);
                    }
                }
                else 
                {
                    SetFollowState(false);
                    summonBtn.gameObject.SetActive(false);
                }
            }
        }

        RefreshTeamFuncBtn();
    }

    private void TeamLeaderFightStateCallBack(params object[] args)
    {
        // While following, hang-up mirrors the leader's fight state; it is skipped only when the
        // leader is both farther than followDistance and in another scene.
        if (!CRoleObject.followState)
            return;
        TeamMemeberRecordItem leader = args[0] as TeamMemeberRecordItem;
        if (ObjectManager.mRole.teamMemberRecordData.GetDisBetweenLeader() > followDistance && leader.roleSceneId != GameSceneManager.sceneID)
            return;
        if (leader.fightState == 1)
            HangUpManager.SetHangUp();
        else
            HangUpManager.CloseHangup();
    }

    public void RefreshTeamFuncBtn()
    {
        // mTeamFunc is shown only in scene 401 or a boss hang-up scene, and only when the role has
        // no team.
        if (GameSceneManager.sceneID == 401 || GameSceneManager.bInBossHangUpSceneScene())
            if(ObjectManager.mRole.teamID == 0)
                mTeamFunc.gameObject.SetActive(true);
            else
                mTeamFunc.gameObject.SetActive(false);
        else
            mTeamFunc.gameObject.SetActive(false);
    }
    #region 队伍成员 
    private void RecycleTeamMember()
    {
        // Each row goes back to its pool, and every speak timer named in listTeamMemberSpeakTimer
        // is destroyed before the dictionary is emptied.
        for (int i = 0; i < teamMemberDic.Count; i++)
        {
            UIManager.RecycleCommonUI<TeamMemberInfo>(PoolManagerUtils.PoolKey.Prefab_CommenTeamItem, teamMemberDic.Values.ToList()[i].gameObject);
        }

        for (int i = 0; i < listTeamMemberSpeakTimer.Count; i++)
        {
            TimerManager.Destroy(listTeamMemberSpeakTimer[i]);
        }

        teamMemberDic.Clear();
    }
    #endregion

    #region 进入组队副本

    public void EnterTeamZone()
    {
        groupBtn.gameObject.SetActive(false);
        SetQinggongBtnState(QinggongBtnState.NoCanUse);

        // With no team or only one member the task container is hidden; otherwise tab 1 is opened
        // and locked, and tab 0 is hidden.
        if (ObjectManager.mRole.teamID == 0 || ObjectManager.mRole.teamMemberRecordData.GetAllData().Count <= 1)
        {
            taskContainer.SetActive(false);
        }
        else
        {
            leftTabFunc[1]();
            leftTabs[1].m_TabBtn.interactable = false;
            leftTabs[0].m_TabBtn.gameObject.SetActive(false);
        }

        fightTimeRoot.SetActive(true);

        BindButton(exitActive, () =>
        {
            SystemPrompt.ShowMsgBox("", TextManager.GetUIString("TeamPanel_ExitTeam"), PromptType.Style.CANCEL_OK, (data) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.LeaveTeam);
            });
        });

        teamDPSBtn.gameObject.SetActive(true);
        BindButton(teamDPSBtn, () =>
        {
            TeamDpsPanelOpen(!teamDpsPanelOpen);
        });

        activityPart.gameObject.SetActive(false);
        rightTopBtnContainer.SetActive(false);
        ShowFuncActivityPreBtn(false);
        rootNode.gameObject.SetActive(true);
        RefreshRideBtn();

        hideTopBtn.gameObject.SetActive(false);

        root.SetActive(true);
        // Entering the zone turns following on, so the usual checks in SetFollowState apply.
        SetFollowState(true);
        // ExitTeamZone unsubscribes itself, so this subscription lasts for one zone only.
        GameSceneManager.mSceneChanged.AppendCalls(ExitTeamZone);
    }

    private void ExitTeamZone(params object[] args)
    {
        // args[0] is false while the scene change is still in progress; only the completed change
        // restores the layout.
        bool isNewSceneOver = (bool)args[0];

        if (isNewSceneOver == false)
            return;

        ShowFuncActivityPreBtn(true);

        TimerManager.Destroy("TimeZoneCountDown");
        GameSceneManager.mSceneChanged.RemoveCalls(ExitTeamZone);
    }

    public void CheckTeamZoneTime(int sec)
    {
        // Any running countdown is replaced, so repeated calls restart it from sec.
        if (TimerManager.IsHaveTimer("TimeZoneCountDown"))
        {
            TimerManager.Destroy("TimeZoneCountDown");
        }
        TimerManager.AddTimerCount("TimeZoneCountDown", sec, TimeZoneCountDown);
    }

    private void TimeZoneCountDown(int count, params object[] args)
    {
        // Counts of 0 and above update the label; a negative count removes the timer.
        if (count >= 0)
        {
            string timer = UtilTools.ConvertSecsToMinute(count);
            fightTimeText.text = timer;
        }
        else
        {
            if (TimerManager.IsHaveTimer("TimeZoneCountDown"))
            {
                TimerManager.Destroy("TimeZoneCountDown");
            }
        }
    }

    #endregion

    private void ClearTeamProp()
    {
        // Tells the server following is off and undoes the registrations made in
        // OnChangeSceneTeam.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_SET_TEAM_FOLLOW , 0);
        ObjectManager.mRole.teamMemberRecordData.UnMemberAdd_RemoveCallBack(TeamMemberAddCallBack);
        ObjectManager.mRole.teamMemberRecordData.UnRegistMemberPosChangedCallBack(TeamLeaderPosChanged);
        ObjectManager.mRole.teamMemberRecordData.UnRegistMemberHPChangedCallBack(TeamMemberChangeCallBack);
        ObjectManager.mRole.teamMemberRecordData.UnRegistTeamLeaderFightStateCallBack(TeamLeaderFightStateCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "AutoMatch", TeamAutoMatchChangeCallBack);
    }

	//队伍成员说话
	private void InitMemeberTalk()
    {
        // The speak text's starting width and height are read from the template prefab, and the
        // timer-name list that RecycleTeamMember walks is created here.
        tsOrgWidth = teamPrefab.FindChild("SpeakLocation/MemberSpeak/Text").GetComponent<RectTransform>().sizeDelta.x;
        tsOrgHeigth = teamPrefab.FindChild("SpeakLocation/MemberSpeak/Text").GetComponent<RectTransform>().sizeDelta.y;
        listTeamMemberSpeakTimer = new List<string>();
    }
}
