/*
 * Two UI classes for building a team: TeamInviteListPanel lists players who can be invited, and
 * TeamMemberInfo draws one team member's card with an action menu. The invite panel fills its rows
 * from one of three sources, chosen by tabs: online friends, online guild members that arrive
 * through a server callback, and nearby recommendations. Every fill path first returns the
 * previous rows to a shared prefab pool, then takes pooled TeamPrefab items, attaches them under
 * the container and opens each with a MemeberInfo. The pool and the guild callback are set up in
 * OnInit and torn down in OnClose. TeamMemberInfo receives a TeamMemeberRecordItem as the first
 * argument and routes kick and disband actions through a SystemPrompt confirmation before it sends
 * the team command.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GameLogic;
using Galletro;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using System.Collections.Generic;

public class TeamInviteListPanel : PanelLogic
{
    Transform inviteContainer;
    Button closeBtn;

    /// <summary>
    /// Row objects currently taken from the pool; every fill path adds to it so that
    /// RecycleMemberItem can return them all.
    /// </summary>
    List<GameObject> MemberList;
    /// <summary>
    /// Rebuilt on each guild callback and holds only members reported as online.
    /// </summary>
    List<MemeberInfo> guildMemberList;

    GameObject teamPrefab;
    GameObject rawImage;

    /// <summary>
    /// Toggle actions returned by BindTab, in tab order: 0 friends, 1 guild, 2 nearby. ChangeTab
    /// indexes into this list.
    /// </summary>
    List<System.Action> tabActions;

    public TeamInviteListPanel(string name): base("TeamInviteListPanel") { }

    protected override void OnInit()
    {
        base.OnInit();
        guildMemberList = new List<MemeberInfo>();
        MemberList = new List<GameObject>();
        rawImage = gameObject.FindChild("NoPeople");
        teamPrefab = gameObject.FindChild("TeamPrefab");
        inviteContainer = gameObject.FindChild<Transform>("inviteContainer");
        closeBtn = gameObject.FindChild<Button>("closeBtn");

        // The guild tab only sends a request, so its rows are built here when the reply arrives;
        // OnClose removes this registration.
        ObjectManager.mRole.guildMemberInfoCallBack.AppendCalls(ShowGuildLsit);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, FriendCmdType.FRIENDCMD_REQUEST_RECORD_GROUP);

        // The pool has to exist before any fill method calls LoadCommonUIs, and tabActions[0]
        // below already fills the friend list.
        UIManager.CreateUIPrefabPool<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem, teamPrefab);
        ShowInviteList();

        // 初始化按钮tab按纽
        tabActions = InitTabDic();
        // Runs the friend tab's action so the panel opens with the friend list filled.
        tabActions[0]();
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        ShowFriendList();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Rows are returned while the pool still exists, because the next line destroys it.
        RecycleMemberItem();
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem);
        ObjectManager.mRole.guildMemberInfoCallBack.RemoveCalls(ShowGuildLsit);
    }


    private void ShowInviteList()
    {
        BindButton(closeBtn, () => { HideSelf(); }, UIBase.ButtonAniType.shake, true, 0, 118);
    }

    /// <summary>
    /// Comparer that puts members without a team first. For example, x free and y in a team gives
    /// -1, so x comes first; List.Sort is unstable, so order within each group is not kept.
    /// </summary>
    private int GuildMemberSort(MemeberInfo x, MemeberInfo y)
    {
        if (x.inTeam && !y.inTeam)
            return 1;
        else if (!x.inTeam && y.inTeam)
            return -1;
        else
            return 0;
    }

    private void ShowFriendList()
    {
        RecycleMemberItem();
        // The NoPeople image shows only when no friend is online.
        rawImage.SetActive(ObjectManager.mRole.friendRecord.GetOnlineFriendList().Count <= 0);
        List<FriendRecordItem> tempList=ObjectManager.mRole.friendRecord.GetOnlineFriendList();
        // Orders friends with teamID 0, meaning no team, ahead of those in a team.
        tempList.Sort(SortFriendRecord);
        for (int i = 0; i < tempList.Count; i++)
        {
            FriendRecordItem temp = ObjectManager.mRole.friendRecord.GetOnlineFriendList()[i];
            MemeberInfo mInfo = new MemeberInfo();
            mInfo.name = temp.name;
            mInfo.job = temp.job;
            mInfo.level = temp.level;
            mInfo.sex = temp.sex;
            mInfo.power = temp.power;
            // A nonzero teamID marks the friend as already in a team.
            mInfo.inTeam = temp.teamID != 0;

            // Take a row from the pool, show it, parent it to the container, bind the data and
            // track it for recycling.
            TeamPrefab mPrefab = UIManager.LoadCommonUIs<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem);
            mPrefab.gameObject.SetActive(true);
            mPrefab.gameObject.transform.AttachTo(inviteContainer, true);
            mPrefab.Open(mInfo);
            MemberList.Add(mPrefab.gameObject);
        }
    }

    /// <summary>
    /// Same ordering as GuildMemberSort, keyed on teamID: free players first.
    /// </summary>
    private int SortFriendRecord(FriendRecordItem x, FriendRecordItem y)
    {
        if (x.teamID == 0 && y.teamID != 0)
            return -1;
        else if (x.teamID != 0 && y.teamID == 0)
            return 1;
        return 0;
    }

    /// <summary>
    /// Expects args as [VarList, start index]. The layout is two header ints, then a member count,
    /// then 11 fields per member. With begin = 3, the header is at 3 and 4, the count at 5, the
    /// first member at 6..16 and the second at 17..27.
    /// </summary>
    private void ShowGuildLsit(params object[] args)
    {
        // Clearing happens before validation, so a malformed reply leaves the panel empty instead
        // of showing stale rows.
        guildMemberList.Clear();
        RecycleMemberItem();
        if (args == null) return;
        if (args.Length != 2) return;
        VarList data = args[0] as VarList;
        if (data == null) return;
        // An unboxing cast, so it throws if args[1] is not a boxed int.
        int begin = (int)args[1];
        //guildId
        data.GetInt32(begin++, 0);
        // The second header int is read only to move the index past it.
        data.GetInt32(begin++, 0);


        int count = data.GetInt32(begin++, 0);

        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                // Fields that are not shown are still skipped with begin++, so each later read
                // stays aligned with the layout.
                MemeberInfo memberinfo = new MemeberInfo();

                //guildDuty 成员职位
                begin++;

                //memName 成员名字

                string memName = data.GetWideStr(begin++, "");
                memberinfo.name = memName;

                //sex  性别
                int sex = data.GetInt32(begin++, 0);
                memberinfo.sex = sex;

                //memLevel 成员等级
                int memLevel = data.GetInt32(begin++, 0);
                memberinfo.level = memLevel;

                //job 英雄职业
                int job = data.GetInt32(begin++, 0);
                memberinfo.job = job;

                //curHp  当前生命值
                begin++;
                //maxHp 生命上限
                begin++;

                //power  战力
                int power = data.GetInt32(begin++, 0);
                memberinfo.power = power;

                //online  是否在线
                int online = data.GetInt32(begin++, 0);

                //groupId  0--没队伍 1--有队伍
                int groupId = data.GetInt32(begin++, 0);

                //groupDuty  0--队员 1--队长
                int lGroupDuty = data.GetInt32(begin++, 0);
                // A nonzero groupId means the member is in a team. groupDuty is read above only to
                // advance the index.
                memberinfo.inTeam = groupId != 0;

                // Only members with online equal to 1 are kept; any other value drops the row.
                if (online == 1)
                {
                    guildMemberList.Add(memberinfo);
                }
            }
        }
        // The threshold is 1 rather than 0 because a single entry may be the player's own row, and
        // the loop below skips that row.
        rawImage.SetActive(guildMemberList.Count <= 1);
        guildMemberList.Sort(GuildMemberSort);
        for (int i = 0; i < guildMemberList.Count; i++)
        {
            MemeberInfo temp = guildMemberList[i];
            // The player's own row is skipped by comparing names.
            if (temp.name.Equals(ObjectManager.mRole.Name)) continue;
            TeamPrefab mPrefab = UIManager.LoadCommonUIs<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem);
            mPrefab.gameObject.SetActive(true);
            mPrefab.gameObject.transform.AttachTo(inviteContainer, true);
            mPrefab.Open(temp);
            MemberList.Add(mPrefab.gameObject);
        }
    }

    /// <summary>
    /// Rows follow the order of the dictionary's values, and no sort is applied here.
    /// </summary>
    private void ShowNearByList()
    {
        RecycleMemberItem();
        rawImage.SetActive(ObjectManager.mRole.nearRecommendRecord.GetAllData().Values.ToList().Count <= 0);
        for (int i = 0; i < ObjectManager.mRole.nearRecommendRecord.GetAllData().Values.ToList().Count; i++)
        {
            FriendRecordItem temp = ObjectManager.mRole.nearRecommendRecord.GetAllData().Values.ToList()[i];
            MemeberInfo mInfo = new MemeberInfo();
            mInfo.name = temp.name;
            mInfo.job = temp.job;
            mInfo.level = temp.level;
            mInfo.sex = temp.sex;
            mInfo.power = temp.power;
            mInfo.inTeam = temp.teamID != 0;
            TeamPrefab mPrefab = UIManager.LoadCommonUIs<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem);
            mPrefab.gameObject.SetActive(true);
            mPrefab.gameObject.transform.AttachTo(inviteContainer, true);
            mPrefab.Open(mInfo);
            MemberList.Add(mPrefab.gameObject);
        }
    }

    /// <summary>
    /// Recycling everything and clearing the list keeps repeated fills from stacking duplicate
    /// rows.
    /// </summary>
    private void RecycleMemberItem()
    {
        for (int i = 0; i < MemberList.Count; i++)
        {
            UIManager.RecycleCommonUI<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem, MemberList[i]);
        }
        MemberList.Clear();
    }

    // 初始化ToggleButton
    private List<System.Action> InitTabDic()
    {
        // Tabs are stored in the same order that tabActions uses.
        ToggleTab[] tabs = new ToggleTab[3];

        ToggleTab tab = new ToggleTab();
        GameObject right = gameObject.FindChild("Right");

        //好友
        tab.m_TabBtn = right.FindChild<Button>("TabGrid/Honor");
        tab.m_ActiveObj = right.FindChild("TabGrid/Honor/HonorS");
        tab.m_ToggleAction = () =>
        {
            ShowFriendList();
        };
        tabs[0] = tab;

        //公会 
        tab = new ToggleTab();
        tab.m_TabBtn = right.FindChild<Button>("TabGrid/CampBattle");
        tab.m_ActiveObj = right.FindChild("TabGrid/CampBattle/CampBattleS");
        // Clears the old rows and sends a request; the rows appear later, when ShowGuildLsit
        // handles the reply.
        tab.m_ToggleAction = () =>
        {
            RecycleMemberItem();
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, GuildCmdType.GUILDCMD_REQUEST_MEMBER);

        };
        tabs[1] = tab;

        //附近推荐
        tab = new ToggleTab();
        tab.m_TabBtn = right.FindChild<Button>("TabGrid/Officer");
        tab.m_ActiveObj = right.FindChild("TabGrid/Officer/OfficerS");
        tab.m_ToggleAction = () =>
        {
            ShowNearByList();
        };
        tabs[2] = tab;

        // BindTab wires the buttons and returns one action per tab.
        return BindTab(tabs);
    }

    /// <summary>
    /// Does nothing before OnInit has built tabActions. An index outside 0..2 throws.
    /// </summary>
    public void ChangeTab(int index)
    {
        if (tabActions != null)
        {
            tabActions[index]();
        }
    }
}

/// <summary>
/// Card for one team member. It shows the head, job, level, HP bar, leader, offline and death
/// markers, and the follow indicator, and opens an action menu on click.
/// </summary>
public class TeamMemberInfo : SubPanelLogic
{
    UGUISprite head;
    Text playerName;
    Text hp;
    Slider progress;
    Text level;
    TeamMemeberRecordItem teamInfo;
    Button operationBtn;
    GameObject leaderFlag;
    GameObject Offline;
    UGUISprite job;
    CanvasGroup canvasGroup;
    GameObject die;
    GameObject followObj;
    static PromptType.CallFunction dei;
    protected override void OnInit()
    {
        die = gameObject.FindChild("Die");
        level = gameObject.FindChild<Text>("PlayerLevel");
        head = gameObject.FindChild<UGUISprite>("headIcon");
        playerName = gameObject.FindChild<Text>("PlayerName");
        hp = gameObject.FindChild<Text>("hp");
        progress = gameObject.FindChild<Slider>("MemberHpSlider");
        operationBtn = GetComponent<Button>();
        leaderFlag = gameObject.FindChild("leaderFlag");
        Offline = gameObject.FindChild("Offline");
        job = gameObject.FindChild<UGUISprite>("JobIcon");
        followObj = gameObject.FindChild("followObj");
        canvasGroup = gameObject.FindChild<CanvasGroup>("CanvasGroup");
        // Clicks are ignored in TeamWork scene mode. On the player's own card the menu offers
        // leave, plus disband for a leader (teamDuty 1). On another member's card a leader also
        // gets set-leader, kick and disband, and everyone gets add-friend (only if not already a
        // friend), info, chat and leave.
        BindButton(operationBtn, () =>
        {
            if (GameSceneManager.GetSceneMode() == SceneMode.TeamWork)
            {
                return;
            }

            List<SystemBtnItem> list = new List<SystemBtnItem>();

            if (ObjectManager.mRole.Name.Equals(teamInfo.memName))
            {
                if (ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name).teamDuty == 1)
                {
                    list.Add(new SystemBtnItem(TextManager.GetUIString("TeamPanel_DismissTeam"), DismissTeam));
                }
                list.Add(new SystemBtnItem(TextManager.GetUIString("TeamPanel_BtnLeave"), LeaveTeam));
            }
            else
            {
                if (ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name).teamDuty == 1)
                {
                    list.Add(new SystemBtnItem(TextManager.GetUIString("Team_SetLeader"), SetLeader));
                    list.Add(new SystemBtnItem(TextManager.GetUIString("Team_RemoveMember"), RemoveMember));
                    list.Add(new SystemBtnItem(TextManager.GetUIString("TeamPanel_DismissTeam"), DismissTeam));
                }

                if (!ObjectManager.mRole.friendRecord.IsInFriendList(teamInfo.memName))
                {
                    list.Add(new SystemBtnItem(TextManager.GetUIString("Team_AddFriend"), AddFriend));
                }

                list.Add(new SystemBtnItem(TextManager.GetUIString("Team_ShowInfo"), ShowMemberInfo));
                list.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
                list.Add(new SystemBtnItem(TextManager.GetUIString("TeamPanel_BtnLeave"), LeaveTeam));
            }

            Information info = new Information(teamInfo.memName, 0, teamInfo.level, teamInfo.guildName, teamInfo.sex, teamInfo.job);
            // Opens the button list with the options, a summary of the member and the raw record.
            UIManager.CreatePanel<SystemBtnList>(true, list, info, teamInfo);

        }, UIBase.ButtonAniType.none, true, 0, 118);

        // The base init runs last, after the children and the button are found.
        base.OnInit();
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // OnRefresh reads args[0] again, so the record is passed on as its first argument.
        teamInfo = args[0] as TeamMemeberRecordItem;
        OnRefresh(teamInfo);
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
        teamInfo = args[0] as TeamMemeberRecordItem;
        // The death marker shows at zero or negative HP.
        die.SetActive(teamInfo.curHp <= 0);
        string spriteName = UtilTools.GetSpriteName(teamInfo.job, teamInfo.sex);
        if (!string.IsNullOrEmpty(spriteName))
        {
            head.spriteName = spriteName;
        }
        Offline.SetActive(teamInfo.online != (int)BooleanEnum.TRUE);
        // Full opacity only for online members who are the player or are in the same scene as the
        // client; everyone else is dimmed to 0.3.
        if (teamInfo.online == (int)BooleanEnum.TRUE && (teamInfo.memName == ObjectManager.mRole.Name || GameSceneManager.sceneID == teamInfo.roleSceneId))
        {
            canvasGroup.alpha = 1f;
        }
        else
        {
            canvasGroup.alpha = 0.3f;
        }
        playerName.text = teamInfo.memName;
        job.spriteName = UtilTools.GetJobIconSpriteName(teamInfo.job);
        hp.text = UtilTools.StringBuilder(teamInfo.curHp, "/", teamInfo.maxHp);

        UIHelp.ShowOtherLevel(level, teamInfo.level);
        // The follow marker shows when the member is following, online, not the leader, and
        // farther from the leader than the configured followDistance.
        followObj.SetActive(teamInfo.followState == (int)BooleanEnum.TRUE && GetDistance() > GameConfigManager.GetFloatVal("followDistance") && teamInfo.teamDuty != (int)TeamDutyType.TEAMDUTY_LEADER && teamInfo.online == (int)BooleanEnum.TRUE);
        leaderFlag.SetActive(teamInfo.teamDuty == (int)TeamDutyType.TEAMDUTY_LEADER);
        // Guards the division: maxHp 0 gives an empty bar. For example, curHp 50 and maxHp 200
        // gives 0.25.
        if (teamInfo.maxHp == 0)
        {
            progress.value = 0;
        }
        else
        {
            progress.value = (float)teamInfo.curHp / (float)teamInfo.maxHp;
        }

    }

    /// <summary>
    /// Recomputes only the follow marker, with the same rule as OnRefresh, without redrawing the
    /// card.
    /// </summary>
    public void UpdateFollowState()
    {
        followObj.SetActive(teamInfo.followState == (int)BooleanEnum.TRUE && GetDistance() > GameConfigManager.GetFloatVal("followDistance") && teamInfo.teamDuty != (int)TeamDutyType.TEAMDUTY_LEADER && teamInfo.online == (int)BooleanEnum.TRUE);
    }

    /// <summary>
    /// Distance on the ground plane: posX and posY map to x and z with y set to 0. A leader at
    /// (0,0) and a member at (3,4) gives 5.
    /// </summary>
    private float GetDistance()
    {
        TeamMemeberRecordItem leader = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
        return Vector3.Distance(new UnityEngine.Vector3(leader.posX, 0, leader.posY), new UnityEngine.Vector3(teamInfo.posX, 0, teamInfo.posY));
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void AddFriend(object o)
    {
        ObjectManager.mRole.AddFriend(teamInfo.memName);
    }

    private void ShowMemberInfo(object o)
    {
        ThirdRolePanel.Show(teamInfo.memName);
    }
    private void SetLeader(object o)
    {
        // The appoint command is sent only when the player confirms the message box, and it
        // carries the member's name.
        SystemPrompt.ShowMsgBox(string.Empty,
            string.Format(TextManager.GetUIString("TeamPanel_SetLeader"), teamInfo.memName),
            PromptType.Style.CANCEL_OK,
              (PromptType data) =>
              {
                  GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamCmdType.TEAMCMD_APPOINT_LEADER, WideStr.Make(teamInfo.memName));
              }
            );

    }
    private void RemoveMember(object o)
    {
        // The prompt panel is created if missing, so that CallPanelFunc has a panel to pass to
        // OnCallSystemPromptData.
        if (!UIManager.HasPanel<SystemPrompt>()) UIManager.CreatePanel<SystemPrompt>();
        UIManager.CallPanelFunc<SystemPrompt>(OnCallSystemPromptData);
    }
    private void DismissTeam(object o)
    {
        if (!UIManager.HasPanel<SystemPrompt>()) UIManager.CreatePanel<SystemPrompt>();
        UIManager.CallPanelFunc<SystemPrompt>(OnCallDismiss);
    }

    private void OnCallDismiss(PanelLogic view, params object[] args)
    {
        SystemPrompt panel = view as SystemPrompt;
        // Takes a PromptType from the object pool and fills it for the team layer; confirming
        // sends the disband command.
        PromptType data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        data.layer = (int)SystemPrompt.PromptLayer.team;
        data.title = TextManager.GetString("TeamPanel_Title");
        data.content = TextManager.GetUIString("TeamPanel_DismissTeamConfirm");
        data.style = PromptType.Style.CANCEL_OK;
        data.callback_ok = (PromptType data2) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamCmdType.TEAMCMD_DISBAND);
        };
        panel.UpdateContent(data);
    }
    private void OnCallSystemPromptData(PanelLogic view, params object[] args)
    {
        SystemPrompt panel = view as SystemPrompt;

        PromptType data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        data.layer = (int)SystemPrompt.PromptLayer.team;
        data.title = TextManager.GetString("TeamPanel_Title");
        data.content = string.Format(TextManager.GetUIString("TeamPanel_RemoveMember"), teamInfo.memName);
        data.style = PromptType.Style.CANCEL_OK;
        data.callback_ok = (PromptType data2) =>
        {
            // The lambda reads teamInfo when OK is pressed, so it kicks whichever member the card
            // holds at that moment.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamCmdType.TEAMCMD_KICKMEM, WideStr.Make(teamInfo.memName));
        };
        panel.UpdateContent(data);
    }

    private void LeaveTeam(object data)
    {
        // Sent at once, without a confirmation prompt.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamCmdType.TEAMCMD_EXIT);
    }
    private void OnClickChatRoleBtn(object data)
    {
        ChatModule.OpenChatForPrivate(teamInfo.memName);
        // Closes the action menu after opening the private chat.
        UIManager.HidePanel(UIManager.GetPanelScript<SystemBtnList>(), true);
    }

}
