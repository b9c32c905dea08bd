/*
 * Lets the player browse and join open teams. OnInit builds one category button per team type the
 * role may use. Clicking a category either opens its sub-type buttons or picks its first sub-type
 * directly, and each final pick stores a target ID in currentSelectID and asks the server for that
 * target's team list. The reply is parsed into TeamInfo records, sorted by member count and drawn
 * as pooled rows that have apply buttons. currentSelectID is also the target that the create,
 * refresh and auto-match buttons send, and a repeating timer keeps the waiting leader and member
 * counts fresh until OnClose stops it.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Hegemony.UI;
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Common;
using Galletro.Common.Util;
using Galletro.TemplateSchema.Data;
using Galletro.TemplateSchema.Data.Custom;
using UnityEngine;
using UnityEngine.UI;

public class TeamPanel : PanelLogic
{
    /// <summary>
    /// The name argument is not used; the base always receives the fixed panel name.
    /// </summary>
    public TeamPanel(string name)
        : base("TeamPanel")
    {
    }
    /// <summary>
    /// Sent as the first int after the CLIENT_CUSTOMMSG_REQUEST header, followed by a wide-string
    /// player name.
    /// </summary>
    public enum RequestType
    {
        JoinTeam = 1,

        InviteTeam = 2,
    }
    /// <summary>
    /// Sent as the first int after the CLIENT_CUSTOMMSG_TEAM header, and read back as the first int
    /// of a reply in ShowTeamInfo.
    /// </summary>
    public enum SubMessageId
    {
        CreateTeam = 1,
        KickOffMember = 2,
        DestoryTeam = 3,
        LeaveTeam = 4,
        ChangeLeader = 5,
        NearbyTeam = 6,
        RefreshTeamMemberPos = 7,
        RemoveApplyList = 8,
        RequestApplyList = 9,
        SetTeamIsOpen = 10,

        /// <summary>
        /// The members below have no explicit value, so they count on from 10: this one is 11,
        /// GET_TEAM_LIST is 18, MATCH_TEAM_INFO is 19 and the last is 25. Inserting or reordering a
        /// member shifts every later value sent to the server.
        /// </summary>
        CLIENT_CUSTOMMSG_TEAM_REFRESH,
        CLIENT_CUSTOMMSG_TEAM_SET_AUTO_JOIN,
        CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO, // 获得队伍属性
        CLIENT_CUSTOMMSG_TEAM_SET_TEAM_OBJECT_ID, // 设置目标ID
        CLIENT_CUSTOMMSG_TEAM_SET_TEAM_LIMIT_LEVEL, // 设置等级限制
        CLIENT_CUSTOMMSG_TEAM_ENTRY_SECRET_SCENE,
        CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, // 进入自动匹配（目标、是否自动）
        CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST, // 刷新队伍列表
        CLIENT_CUSTOMMSG_TEAM_MATCH_TEAM_INFO, // 获取等待队伍人数
        CLIENT_CUSTOMMSG_TEAM_TRANSFER_CAPTAIN_SITE,
        CLIENT_CUSTOMMSG_TEAM_JOIN_TEAM_RESULT,
        CLIENT_CUSTOMMSG_TEAM_REQ_ADD_TEAM, // 自己向1个有队伍的玩家申请加入
        CLIENT_CUSTOMMSG_TEAM_CONVENE, // 召集队友
        CLIENT_CUSTOMMSG_TEAM_FULL, // 发送是否队伍已满(24)
        CLIENT_CUSTOMMSG_SET_TEAM_FOLLOW, // 帮派传送自动跟随（25）
    }

    /// <summary>
    /// The member names double as UI string keys through ToString, so renaming a member changes
    /// which label text is looked up.
    /// </summary>
    public enum TeamType
    {
        TeamNone = 0,
        TeamSecret = 1,		// TeamSecret=1
        TeamEscort = 2,		// TeamEscort=2
        TeamWorldBoss = 3,	// TeamWorldBoss=3
        TeamCamp = 4,		// TeamCamp=4
        TeamWanted = 5,	    // TeamWanted=5
        TeamBorder = 6,	    // TeamBorder=6
        TeamSpy = 7,		// TeamSpy=7
        TeamGuild = 8,		// TeamGuild=8
        TeamMarry = 9,		// TeamMarry=9
    }

    private Button createBtn;
    private Transform nearByItemContainer;
    /// <summary>
    /// Last TeamID read from the role; any nonzero value closes the panel.
    /// </summary>
    private int teamID;

    private Button freshBtn;
    private Button autoMatchBtn;
    private Button cancelAutoMatchBtn;

    private GameObject teamTypeBtnPrefab;
    private GameObject subTeamTypeBtnPrefab;
    private Transform teamTypeBtnPrefabContainer;

    /// <summary>
    /// Despite its name, this list holds the sub-type buttons of the open category, which
    /// RecycleSubTeamTypeBtn destroys.
    /// </summary>
    private List<GameObject> teamTypeBtnList;

    /// <summary>
    /// Rows currently taken from the pool and shown; RecycleTeamPrefab gives them back.
    /// </summary>
    private List<GameObject> teamInfoPrefabList;
    private GameObject teamInfoPrefab;
    /// <summary>
    /// Category type to its button, used by OnOpen to find the button for a requested template.
    /// </summary>
    private Dictionary<int, GameObject> typeBtnDic;
    /// <summary>
    /// Sub-type ID to its button, for the open category only. IDs within one category must be
    /// distinct, because Dictionary.Add throws on a repeat.
    /// </summary>
    private Dictionary<int, GameObject> subTypeBtn;

    private Text teamLeaderNum;
    private Text teamMemberNum;

    private class TeamInfo
    {
        public int lowLevel;
        public int highLevel;
        public int target;
        public List<MemberInfo> memberList = new List<MemberInfo>();
    }

    /// <summary>
    /// A duty of 1 marks the team leader when rows are drawn.
    /// </summary>
    private class MemberInfo
    {
        public string name;
        public int level;
        public int job;
        public int sex;
        public int duty;
        public int power;
    }

    private Button nearByBtn;
    private GameObject noTeamObj;
    private int curSelectID;
    /// <summary>
    /// Every write goes through this setter so PlayerMainPanel.targetID always mirrors the selected
    /// target.
    /// </summary>
    private int currentSelectID
    {
        get
        {
            return curSelectID;
        }
        set
        {
            curSelectID = value;
            PlayerMainPanel.targetID = curSelectID;
        }
    }
    Button backbtn;

    /// <summary>
    /// Layout element of the category that is open now, or null when none is open; ShowTypeBtn uses
    /// it to collapse the previous category.
    /// </summary>
    LayoutElement lastLe;
    /// <summary>
    /// 1 while the role is auto-matching; any other value counts as not matching.
    /// </summary>
    int isAutoMatch;
    private Text curSelectType;
    private GameObject selectBigBg;
    private GameObject selectSmallBg;

    /// <summary>
    /// Category buttons in creation order; OnOpen with no arguments puts the highlight on the first
    /// one.
    /// </summary>
    List<GameObject> BigBtnList;
    protected override void OnInit()
    {
        base.OnInit();

        typeBtnDic = new Dictionary<int, GameObject>();
        subTypeBtn = new Dictionary<int, GameObject>();
        teamInfoPrefabList = new List<GameObject>();
        teamTypeBtnList = new List<GameObject>();
        BigBtnList = new List<GameObject>();
        noTeamObj = this.gameObject.FindChild("NoTeamObj");
        
        selectBigBg = this.gameObject.FindChild("SelectedBigBg");
        selectSmallBg = this.gameObject.FindChild("SelectedSmallBG");
        curSelectType = this.gameObject.FindChild<Text>("curSelectType");

        cancelAutoMatchBtn = gameObject.FindChild<Button>("TeamCancelMatchBtn");

        backbtn = gameObject.FindChild<Button>("backBtn");
        autoMatchBtn = gameObject.FindChild<Button>("TeamMatchBtn");
        teamLeaderNum = gameObject.FindChild<Text>("TeamLeaderNum");
        teamMemberNum = gameObject.FindChild<Text>("TeamMemberNum");
        teamInfoPrefab = gameObject.FindChild("TeamInfoPrefab");
        teamTypeBtnPrefab = gameObject.FindChild("TeamTypeBtn");
        subTeamTypeBtnPrefab = gameObject.FindChild("SubTeamTypeBtn");
        teamTypeBtnPrefabContainer = gameObject.FindChild<Transform>("TeamTypeBtnContainer");
        createBtn = gameObject.FindChild<Button>("CreateTeamBtn");

        freshBtn = gameObject.FindChild<Button>("RefreshBtn");
        nearByBtn = gameObject.FindChild<Button>("NearByBtn");
        nearByItemContainer = gameObject.FindChild<Transform>("nearByItemContainer");

        // The row template becomes a pool that GenerateTeamList pops from and OnClose destroys.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamInfoPrefab, teamInfoPrefab, false);

        // These callbacks run when the role's TeamID or AutoMatch property changes.
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", TeamInfoChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "AutoMatch", TeamAutoMatchChanged);

        MessageHandler.OnLogicQueryGuildMember();
        // Asks for the waiting counts at once; the reply comes back as the MATCH_TEAM_INFO case of
        // ShowTeamInfo.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_MATCH_TEAM_INFO);

        BindButton(createBtn, () =>
            {

                // The team is created for whatever target is selected at the moment of the click.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CreateTeam, currentSelectID);
            }, ButtonAniType.shake, true, 0f, 118);

        BindButton(freshBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST, currentSelectID);
            }, ButtonAniType.shake, true, 0f, 118);

        BindButton(autoMatchBtn, () =>
        {
            // The flag 1 starts matching for the selected target; the cancel button sends 0 with
            // the same target.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 1, currentSelectID);
        }, ButtonAniType.shake, true, 0f, 118);

        BindButton(cancelAutoMatchBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 0, currentSelectID);
        }, ButtonAniType.shake, true, 0f, 118);

        BindButton(nearByBtn, () =>
            {
                UIManager.CreatePanel<TeamNearByPanel>();
            }, ButtonAniType.shake, true, 0f, 118);

        BindButton(backbtn, HideSelf, ButtonAniType.shake, true, 0f, 118);
        // typeBtnDic and BigBtnList must be filled here, because OnOpen reads both.
        ShowTeamTypeBtn();
        // Re-requests the waiting counts every 3 seconds. The key must match the one OnClose
        // passes to TimerManager.Destroy.
        TimerManager.AddTimerRepeat("FreshWaitMath", 3f, FreshWaitMatch);
    }

    /// <summary>
    /// Exactly one of the two buttons is visible: cancel while the value is 1, start otherwise.
    /// </summary>
    private void TeamAutoMatchChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("AutoMatch", ref isAutoMatch);
        autoMatchBtn.gameObject.SetActive(!(isAutoMatch == 1));
        cancelAutoMatchBtn.gameObject.SetActive((isAutoMatch == 1));
    }

    private void FreshWaitMatch(params object[] args)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_MATCH_TEAM_INFO);
    }

    /// <summary>
    /// As soon as the role has a team, browsing for one is no longer needed, so the panel hides
    /// itself.
    /// </summary>
    private void TeamInfoChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("TeamID", ref teamID);

        if (teamID != 0)
        {
            // 自动退出
            HideSelf();
        }
    }

    /// <summary>
    /// The first int picks the reply kind, and index then points at the payload. Reply kinds other
    /// than the two handled here are ignored.
    /// </summary>
    public void ShowTeamInfo(int nid, VarList args, object context)
    {
        int index = 0;
        SubMessageId id = (SubMessageId)args.GetInt32(index++);
        switch (id)
        {
            case SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST:
                ShowTeamList(args, index);
                // 刷新队伍列表
                break;
            case SubMessageId.CLIENT_CUSTOMMSG_TEAM_MATCH_TEAM_INFO:
                // 获取等待队伍人数
                ShowTeamLeaderAndMemeberNum(args, index);
                break;
        }
    }

    /// <summary>
    /// The payload is two ints, the waiting leader count and then the waiting member count, each
    /// put into its own localized format string.
    /// </summary>
    private void ShowTeamLeaderAndMemeberNum(VarList args, int index)
    {
        teamLeaderNum.text = string.Format(TextManager.GetUIString("TeamPanel_WaitLeader"), args.GetInt32(index++));
        teamMemberNum.text = string.Format(TextManager.GetUIString("TeamPanel_WaitMemeber"), args.GetInt32(index++));
    }

    /// <summary>
    /// The reply layout is a team count, then per team: target, member count, six values per member
    /// (name, level, job, sex, duty, power), low level and high level. A list with one two-member
    /// team therefore reads 1 + (1 + 1 + 12 + 2) = 17 values after the sub-message ID.
    /// </summary>
    private void ShowTeamList(VarList args, int index)
    {
        List<TeamInfo> teamInfoList = new List<TeamInfo>();

        int teamNum = args.GetInt32(index++);
        // The empty notice shows for a count of zero or less, and the loop then reads nothing
        // more.
        noTeamObj.SetActive(teamNum <= 0);

        for (int teamIndex = 0; teamIndex < teamNum; teamIndex++)
        {
            TeamInfo newTeamInfo = new TeamInfo();

            newTeamInfo.target = args.GetInt32(index++);
            var memberNum = args.GetInt32(index++);
            for (int memberIndex = 0; memberIndex < memberNum; memberIndex++)
            {
                MemberInfo newMemberInfo = new MemberInfo();
                newMemberInfo.name = args.GetWideStr(index++);
                newMemberInfo.level = args.GetInt32(index++);
                newMemberInfo.job = args.GetInt32(index++);
                newMemberInfo.sex = args.GetInt32(index++);
                newMemberInfo.duty = args.GetInt32(index++);
                newMemberInfo.power = args.GetInt32(index++);
                newTeamInfo.memberList.Add(newMemberInfo);
            }

            newTeamInfo.lowLevel = args.GetInt32(index++);
            newTeamInfo.highLevel = args.GetInt32(index++);

            teamInfoList.Add(newTeamInfo);
        }

        // Sorts ascending, so teams with fewer members come first. List.Sort is not stable, so
        // teams with equal counts may swap places.
        teamInfoList.Sort(delegate(TeamInfo x, TeamInfo y)
        {
            if (x.memberList.Count > y.memberList.Count)
            {
                return 1;
            }
            else if (x.memberList.Count < y.memberList.Count)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        });

        GenerateTeamList(teamInfoList);
    }

    private void GenerateTeamList(List<TeamInfo> list)
    {
        // The previous rows go back to the pool first, so they can be reused for this list.
        RecycleTeamPrefab();

        for (int teamIndex = 0; teamIndex < list.Count; teamIndex++)
        {
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamInfoPrefab);
            item.SetActive(true);
            item.transform.AttachTo(nearByItemContainer);

            int teamTarget = list[teamIndex].target;
            int memberNum = list[teamIndex].memberList.Count;
            string leaderName = string.Empty;
            int leaderLevel = 0;
            int leaderJob = 0;
            int leaderSex = 0;
            int teamLeaderPower = 0;
            // Each row has four member slots. Every slot is reset and then only the unused ones
            // get the empty placeholder; with 3 members, only Image04 is shown.
            GameObject[] memberEmptyArray = new GameObject[] { item.FindChild("Image01"), item.FindChild("Image02"), item.FindChild("Image03"), item.FindChild("Image04") };
            for (int i = 0; i < memberEmptyArray.Length; i++)
            {
                memberEmptyArray[i].SetActive(false);
            }
            for (int childIndex = memberNum; childIndex < 4; childIndex++)
            {
                memberEmptyArray[childIndex].SetActive(true);
            }
            // Member icons are hidden first so slots left on from a row's earlier use do not show.
            GameObject[] memberInfoArray = new GameObject[] { item.FindChild("member01"), item.FindChild("member02"), item.FindChild("member03"), item.FindChild("member04") };
            for (int i = 0; i < memberInfoArray.Length; i++)
            {
                memberInfoArray[i].SetActive(false);
            }

            for (int memberIndex = 0; memberIndex < list[teamIndex].memberList.Count; memberIndex++)
            {
                string name = list[teamIndex].memberList[memberIndex].name;
                int level = list[teamIndex].memberList[memberIndex].level;
                int job = list[teamIndex].memberList[memberIndex].job;
                int sex = list[teamIndex].memberList[memberIndex].sex;
                int duty = list[teamIndex].memberList[memberIndex].duty;
                int power = list[teamIndex].memberList[memberIndex].power;

                memberInfoArray[memberIndex].SetActive(true);
                UGUISprite memberIconSprite = memberInfoArray[memberIndex].GetComponent<UGUISprite>();
                memberIconSprite.spriteName = UtilTools.GetJobIconSpriteName(job);
                Text levelText = memberInfoArray[memberIndex].FindChild<Text>("Level");
                UIHelp.ShowOtherLevel(levelText, level);

                // The leader's details come from the member whose duty is 1, and a later such
                // member overwrites an earlier one. If there is none, the leader fields stay empty
                // or zero.
                if (duty == 1)
                {
                    leaderName = name;
                    leaderLevel = level;
                    leaderJob = job;
                    leaderSex = sex;
                    teamLeaderPower = power;
                }
            }

            int limitLowLevel = list[teamIndex].lowLevel;
            int limitHighLevel = list[teamIndex].highLevel;

            Text teamTypeText = item.FindChild<Text>("teamTarget");
            teamTypeText.text = TextManager.GetUIString(TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(teamTarget).Name);
            // The target name is shown only when currentSelectID is 0.
            teamTypeText.gameObject.SetActive(currentSelectID == 0);
            // 头像
            UGUISprite teamLeaderHeadSprite = item.FindChild<UGUISprite>("headIcon");
            string headIconName = UtilTools.GetSpriteName(leaderJob, leaderSex);
            // With an empty sprite name the head icon is left unchanged, so a reused row keeps the
            // sprite it had before.
            if (!string.IsNullOrEmpty(headIconName))
            {
                teamLeaderHeadSprite.spriteName = headIconName;
            }
            UGUISprite jobSprite = item.FindChild<UGUISprite>("JobIcon");
            jobSprite.spriteName = UtilTools.GetJobIconSpriteName(leaderJob);

            Text powerText = item.FindChild<Text>("PlayerPower");
            powerText.text = teamLeaderPower.ToString();

            Text leaderText = item.FindChild<Text>("PlayerName");
            leaderText.text = leaderName;

            Button btn = item.FindChild<Button>("applyBtn");
            // The click captures this row's leaderName and sends a join request naming that
            // leader.
            BindButton(btn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, (int)RequestType.JoinTeam, WideStr.Make(leaderName));
            }, ButtonAniType.shake, true, 0f, 118);

            Text leaderLevelText = item.FindChild<Text>("PlayerLevel");
            UIHelp.ShowOtherLevel(leaderLevelText, leaderLevel);

            Text limitLevelText = item.FindChild<Text>("TeamLimitLevel");
            // Both level limits are multiplied by UIHelp.UIShowLevelTimes before they are
            // formatted for display.
            limitLevelText.text = string.Format(TextManager.GetUIString("TeamPanelList_LimitLevel"),
                limitLowLevel * UIHelp.UIShowLevelTimes,
                limitHighLevel * UIHelp.UIShowLevelTimes);

            teamInfoPrefabList.Add(item);
        }
    }

    /// <summary>
    /// Every shown row goes back to the pool, and the list is cleared so the next build starts
    /// empty.
    /// </summary>
    private void RecycleTeamPrefab()
    {
        for (int childIndex = 0; childIndex < teamInfoPrefabList.Count; childIndex++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TeamInfoPrefab, teamInfoPrefabList[childIndex]);
        }
        teamInfoPrefabList.Clear();
    }

    /// <summary>
    /// Static, so other code can send a team invite by player name without an instance of this
    /// panel.
    /// </summary>
    public static void InviteFriendCreateTeam(string name)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, (int)RequestType.InviteTeam, WideStr.Make(name));
    }



    /// <summary>
    /// Creates one button per type from GetTotalType, skipping types for which TeamLimitLevel
    /// returns false. type and btnObj are declared inside the loop, so each click handler captures
    /// its own values.
    /// </summary>
    private void ShowTeamTypeBtn()
    {
        var teamtypeList = ObjectManager.mRole.GetTotalType();
        for (int index = 0; index < teamtypeList.Count; index++)
        {
            var type = teamtypeList[index];
            if (!ObjectManager.mRole.TeamLimitLevel(type))
            {
                continue;
            }
            GameObject btnObj = CacheObjects.Instantiate(teamTypeBtnPrefab, Vector3.zero, default(Quaternion)) as GameObject;
            btnObj.SetActive(true);
            btnObj.transform.AttachTo(teamTypeBtnPrefabContainer);
            BigBtnList.Add(btnObj);
            Text txt = btnObj.FindChild<Text>("teamTypeName");
            txt.text = TextManager.GetUIString(((TeamType)teamtypeList[index]).ToString());

            Button btn = btnObj.GetComponent<Button>();
            BindButton(btn, () =>
                {
                    ShowTypeBtn(type, btnObj);
                }, ButtonAniType.none, true, 0f, 118);
            typeBtnDic[type] = btnObj;
        }
    }

    /// <summary>
    /// Decides whether a category click opens sub-type buttons or selects a target directly. For
    /// the secret type one sub-type is enough to open the list, while other types need more than
    /// one: a guild category with one sub-type is selected directly, but a secret category with one
    /// sub-type opens.
    /// </summary>
    private void ShowTypeBtn(int type, GameObject obj)
    {
        // The auto-match button is hidden while the guild category is picked.
        autoMatchBtn.gameObject.SetActive(type != (int)TeamType.TeamGuild);

        var rectLayou = obj.GetComponent<LayoutElement>();
        int count = ObjectManager.mRole.GetTeamType(type).Count;
        bool condition =false;
        if(type == (int)TeamType.TeamSecret)
        {
            condition =  count >= 1; 
        }
        else
        {
            condition = count > 1;
        }
        if (condition)
        {
            ShowSubTeamBtn(type, obj);
            // Clicking the category that is already open closes it: the sub buttons just built are
            // destroyed, the height animates back to 50 and no category is left open.
            if (lastLe == rectLayou)
            {
                RecycleSubTeamTypeBtn();
                lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50),0.2f);
                lastLe = null;
                return;
            }
            else if (lastLe != null)
            {
                // A different category was open, so it shrinks back to 50 before this one grows.
                lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50), 0.2f);
            }
            else if (lastLe == null)
            {
                lastLe = rectLayou;
            }
            // Grows by 50 per sub-type that GetTeamType returns; three sub-types take a height of
            // 50 to 200 over 0.2 seconds.
            rectLayou.DOPreferredSize(new Vector2(rectLayou.preferredWidth, rectLayou.preferredHeight + 50 * ObjectManager.mRole.GetTeamType(type).Count), 0.2f,false);

            lastLe = rectLayou;
        }
        else
        {
            if (lastLe != null)
            {
                lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50), 0.2f);
            }
            lastLe = null;
            RecycleSubTeamTypeBtn();
            // Picks the first sub-type's ID, so GetTeamType must return at least one entry for
            // this type.
            currentSelectID = (ObjectManager.mRole.GetTeamType(type)[0]).ID;
            selectSmallBg.SetActive(false);
            selectBigBg.SetActive(true);
            // The large highlight is moved under the category button at sibling index 1 and placed
            // 28 units up.
            selectBigBg.transform.AttachTo(obj.transform);
            selectBigBg.transform.SetSiblingIndex(1);
            selectBigBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 28);
            curSelectType.text = TextManager.GetUIString(((TeamType)type).ToString());
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST, (ObjectManager.mRole.GetTeamType(type)[0]).ID);
        }
    }

    /// <summary>
    /// Plays a UI sound, destroys the old sub buttons, then builds a button in the parent's
    /// SubTeamBtnContainer for each sub-type whose LimitLevel the role has reached.
    /// </summary>
    private void ShowSubTeamBtn(int type, GameObject parent)
    {

        SoundControl.PlayUIAudio(120);
        RecycleSubTeamTypeBtn();
        subTypeBtn.Clear();
        var teamTypes = ObjectManager.mRole.GetTeamType(type);
        for (int j = 0; j < teamTypes.Count; j++)
        {
            var team = teamTypes[j];

            if (ObjectManager.mRole.mLevel < team.LimitLevel)
            {
                continue;
            }

            GameObject btnObj = CacheObjects.Instantiate(subTeamTypeBtnPrefab, Vector3.zero, default(Quaternion)) as GameObject;
            btnObj.SetActive(true);
            btnObj.transform.AttachTo(parent.FindChild<Transform>("SubTeamBtnContainer"));
            teamTypeBtnList.Add(btnObj);
            Text txt = btnObj.FindChild<Text>("subTeamTypeName");
            txt.text = TextManager.GetUIString(team.Name);

            Button btn = btnObj.GetComponent<Button>();
            BindButton(btn, () =>
                {
                    ShowSelectSubBtn(team, btnObj);
                }, ButtonAniType.none, true, 0f, 118);
            subTypeBtn.Add(team.ID, btnObj);
        }

    }

    /// <summary>
    /// Selecting a sub-type stores its ID, swaps the large highlight for the small one on that
    /// button, and requests the team list for that ID.
    /// </summary>
    private void ShowSelectSubBtn(TplTeamType data, GameObject obj)
    {
        currentSelectID = data.ID;
        curSelectType.text = TextManager.GetUIString(data.Name);
        selectBigBg.SetActive(false);
        selectSmallBg.SetActive(true);
        selectSmallBg.transform.AttachTo(obj.transform);
        selectSmallBg.transform.SetSiblingIndex(1);

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST, data.ID);
    }

    private void RecycleSubTeamTypeBtn()
    {
        // The small highlight is moved back under the panel first, so it is no longer inside a sub
        // button when those buttons are destroyed.
        selectSmallBg.SetActive(false);
        selectSmallBg.transform.AttachTo(this.transform);
        for (int btnIndex = 0; btnIndex < teamTypeBtnList.Count; btnIndex++)
        {

            DestroyUtils.GameDestory(teamTypeBtnList[btnIndex], false);
        }
        teamTypeBtnList.Clear();
    }
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // The first argument must be a boxed int template ID. Its Type must be a category that
        // ShowTeamTypeBtn created, otherwise the typeBtnDic lookup throws.
        if (showParams.Length > 0)
        {
            int id = (int)showParams[0];
            var data = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(id);
            GameObject typeObj = typeBtnDic[data.Type];

            ShowTypeBtn(data.Type, typeObj);
            GameObject subTypeObj;
            // A sub button exists only if ShowTypeBtn opened the category; otherwise ShowTypeBtn
            // has already chosen the target directly.
            if (subTypeBtn.TryGetValue(id, out subTypeObj))
            {
                ShowSelectSubBtn(data, subTypeObj);
            }
        }
        else
        {
            // With no arguments, the highlight goes on the first category button, and the first
            // sub-type of the first total type becomes the target and has its list requested.
            selectBigBg.SetActive(true);
            selectSmallBg.SetActive(false);

            selectBigBg.transform.AttachTo(BigBtnList[0].transform);

            selectBigBg.transform.SetSiblingIndex(1);
            selectBigBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 28);
            currentSelectID = (ObjectManager.mRole.GetTeamType(ObjectManager.mRole.GetTotalType()[0]))[0].ID;
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST, (ObjectManager.mRole.GetTeamType(ObjectManager.mRole.GetTotalType()[0]))[0].ID);
        }

    }

    /// <summary>
    /// Gives back the rows, destroys the sub buttons, removes the AutoMatch binding, stops the
    /// count timer and destroys the row pool.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        RecycleTeamPrefab();
        RecycleSubTeamTypeBtn();

        BindPropManager.UnBindProp(ObjectManager.mRole, "AutoMatch", TeamAutoMatchChanged);

        TimerManager.Destroy("FreshWaitMath");
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_TeamInfoPrefab);
    }
}
