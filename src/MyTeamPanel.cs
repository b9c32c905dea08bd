/*
 * Shows the local player's team: up to four member slots with name, level and leader mark, role
 * models drawn into a RawImage, and an editor for team target, level range and auto-match. OnInit
 * finds the widgets, registers for TeamID changes, member add/change/remove callbacks and SNS data
 * replies, asks the server for team info, then loads the render-texture scene. Slot numbers 1–4
 * link PosNameDic, the "teamMemberPrefab0N" objects and the "flagPoint_N" model anchors. Most
 * buttons only send team messages, and server-driven callbacks update the view. OnClose removes
 * every registration and destroys the models.
 */
using Galletro.Client.Logic.Role;
using System.Collections.Generic;
//using Galletro.Client.Core.Config;
using Galletro.Client.Logic.UI;

using System;
using System.Linq;
using Galletro.Client.Logic;
using Galletro.Client.Logic.Map;
using Galletro.Client.Logic.Task;
using Galletro.Data.Common;
using Galletro.Client.Core.Game.Pool;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using Animation = UnityEngine.Animation;
using Galletro.Client.Core.Res;
using Galletro.Client.Core.Game.Manager;
using Galletro.Core.Log;



public class MyTeamPanel : PanelLogic
{
    /// <summary>
    /// Chat share text built in ShowTeamTarget. It ends with a literal "{0}" that the chat link
    /// code fills in later.
    /// </summary>
    private string teamTargetText = string.Empty;

    private Button backBtn;
    private Button openToggle;//开启组队
    private Button isAutoAgree;
    private Button dismissTeamBtn;
    private Button leaveTeamBtn;

    private Button teamMatchBtn;
    private Button teamCancelMatchBtn;
    private Button teamChatBtn;

    private Text teamTarget;

    /// <summary>
    /// Member name to the model loaded for that member. LoadRoleModel fills it, and removal and
    /// OnClose destroy the entries.
    /// </summary>
    private Dictionary<string, GameObject> modelObjDic;
    /// <summary>
    /// Member name to the slot object that shows that member, so change and remove callbacks can
    /// find it again.
    /// </summary>
    private Dictionary<string, GameObject> prefabDic;
    /// <summary>
    /// Slot number (1–4) to member name, where an empty string marks a free slot. The keys only
    /// exist after the render-texture scene has loaded in InitMyTeam.
    /// </summary>
    private Dictionary<int, string> PosNameDic;
    private RawImage rt;
    /// <summary>
    /// Render-texture scene returned by ModelUIFactory. It stays null until InitMyTeam's callback
    /// runs, and LoadRoleModel returns early while it or its root is missing.
    /// </summary>
    private ModelUIFactory.UIModelsInfo modelInfo;
    private GameObject teamLeaderContainer;
    private Button inviteBtn;
    private Vector3[] flagPos;

    private GameObject teamConditionPanel;
    private Button teamConditionBtn;
    private Transform teamConditonTypeBtnContainer;

    /// <summary>
    /// Team type template ID currently chosen. It is sent with match, target and confirm messages,
    /// and the condition editor's back button restores it from CRoleObject.teamTargetID.
    /// </summary>
    private int currentSelectBtnID;

    private List<GameObject> teamConditionBtnList;
    private List<GameObject> teamConditionSubBtnList;

    private ScrollRect lowerLevelContainer;
    private ScrollRect higherLevelContainer;
    /// <summary>
    /// Read from game config. It is the number of entries built in each level wheel.
    /// </summary>
    private int maxLevel;
    private GameObject limitLevelPrefab;
    /// <summary>
    /// Holds the entries of both level wheels together, so one loop can destroy them before a
    /// rebuild.
    /// </summary>
    private List<GameObject> limitLvList;
    /// <summary>
    /// Lower and upper level limits. The server info reply sets them, and the level wheels
    /// overwrite them whenever an entry is centred.
    /// </summary>
    private int lowerLevel;
    private int higherLevel;
    private Button teamConditionConfirmBtn;

    private GameObject teamTypeBtnPrefab;
    private GameObject subTeamTypeBtnPrefab;
    private List<GameObject> teamTypeBtnList;
    /// <summary>
    /// LayoutElement of the type button currently expanded to show its sub buttons. It is null when
    /// none is expanded.
    /// </summary>
    private LayoutElement lastLe;

    /// <summary>
    /// Last state reported by the server. Toggle buttons send its inverse and do not flip it
    /// locally.
    /// </summary>
    private bool isOpen;
    private bool isAutogree;
    /// <summary>
    /// Auto-match choice. The team info reply sets it and the condition editor toggles it, but it
    /// is only sent to the server on confirm.
    /// </summary>
    private bool isAutoMatch;
    private GameObject agreeMark;
    private Text dayTimes;
    private Text limitLv;
    private Button conditionBackBtn;
    private GameObject selectBigBg;
    private GameObject selectSmallBg;
    private GameObject conditionAutoMatchMark;
    private Button conditionAutoBtn;
    private Button goBtn;
    public MyTeamPanel(string name) : base("MyTeamPanel")
    {
    }

    protected override void OnInit()
    {
        info = new ThirdRoleBaseInfo();
        maxLevel = GameConfigManager.GetIntVal("maxLevel");
        teamConditionBtnList = new List<GameObject>();
        teamConditionSubBtnList = new List<GameObject>();
        modelObjDic = new Dictionary<string, GameObject>();
        prefabDic = new Dictionary<string, GameObject>();
        PosNameDic = new Dictionary<int, string>();
        limitLvList = new List<GameObject>();
        teamTypeBtnList = new List<GameObject>();
        base.OnInit();
        conditionAutoMatchMark = FindChild("conditionAutoMatchMark");
        conditionAutoBtn = FindChild<Button>("conditionAutoBtn");
        inviteBtn = FindChild<Button>("InviteListBtn");
        teamChatBtn = FindChild<Button>("teamChatBtn");
        selectBigBg = FindChild("SelectedBigBg");
        selectSmallBg = FindChild("SelectedSmallBG");
        conditionBackBtn = FindChild<Button>("conditionBackBtn");
        agreeMark = FindChild("autoMark");
        teamTypeBtnPrefab = FindChild("TeamTypeBtn");
        subTeamTypeBtnPrefab = FindChild("SubTeamTypeBtn");
        teamLeaderContainer = FindChild("TeamLeaderContainer");
        teamConditionConfirmBtn = FindChild<Button>("teamConditionConfirmBtn");
        limitLevelPrefab = FindChild("limitLvLower");
        lowerLevelContainer = FindChild<ScrollRect>("LowerScrollerView");
        higherLevelContainer = FindChild<ScrollRect>("HigherScrollView");
        teamConditonTypeBtnContainer = FindChild<Transform>("TeamConditonTypeBtnContainer");
        teamConditionBtn = FindChild<Button>("EditBtn");
        teamConditionPanel = FindChild("TeamConditonPanel");
        rt = FindChild<RawImage>("SceneModelRT");
        backBtn = FindChild<Button>("backBtn");
        openToggle = FindChild<Button>("OpenTeam");
        isAutoAgree = FindChild<Button>("AutoAgree");
        dismissTeamBtn = FindChild<Button>("DissmissTeamBtn");
        teamTarget = FindChild<Text>("teamTarget");
        teamMatchBtn = FindChild<Button>("teamMatchBtn");
        teamCancelMatchBtn = FindChild<Button>("teamCancelMatchBtn");
        leaveTeamBtn = FindChild<Button>("LeaveTeamBtn");
        // limitLv is bound to the "DayTimes" object and dayTimes to "LimitTimes".
        // ShowConditionLimit writes the level limit into limitLv and the time text into dayTimes.
        limitLv = FindChild<Text>("DayTimes");
        dayTimes = FindChild<Text>("LimitTimes");
        goBtn = FindChild<Button>("GoBtn");

        // A TeamID of 0 hides the panel; see TeamInfoChanged.
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", TeamInfoChanged);
        // These keep the slots in step with the team record. OnClose unregisters all three.
        ObjectManager.mRole.teamMemberRecordData.RegistMemberChangeDelegateCallBack(MemberChangeCallBack);
        ObjectManager.mRole.teamMemberRecordData.RegistAddMemberCallBack(AddMemeberCallBack);
        ObjectManager.mRole.teamMemberRecordData.RegistRemoveMemberCallBack(RemoveMemberCallBack);

        // SNS data replies carry member role data and lead to model loading through OnCallBack and
        // LoadModel.
        Instance.Get<Galletro.Client.Logic.Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SNS_DATA, OnCallBack);

        // Requests team info. ShowTeamInfo parses a reply with this sub-id into the flags, target
        // and level range.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO);
        BindComponent();
        // Starts the asynchronous scene load. Member slots and models are only shown after it
        // finishes.
        InitMyTeam();
    }

    /// <summary>
    /// Hides the panel when the role's TeamID reads 0, meaning no team. If the query fails, teamID
    /// keeps its default of 0 and the panel hides as well.
    /// </summary>
    private void TeamInfoChanged(IGameSceneObject sceneObj)
    {
        int teamID = 0;
        sceneObj.QueryPropInt("TeamID", ref teamID);
        if(teamID == 0)
        {
            HideSelf();
        }
    }

    private void BindComponent()
    {
        BindButton(backBtn, HideSelf, ButtonAniType.shake);
        BindButton(leaveTeamBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.LeaveTeam);
        }, ButtonAniType.shake);
        BindButton(dismissTeamBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.DestoryTeam);
        }, ButtonAniType.shake);
        // Sends the inverse of the current auto-agree flag, so true sends 0 and false sends 1. The
        // flag itself changes only when a later team info reply arrives.
        BindButton(isAutoAgree, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_AUTO_JOIN, isAutogree ? 0 : 1);
        }, ButtonAniType.shake);
        BindButton(openToggle, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.SetTeamIsOpen, isOpen ? 0 : 1);
        }, ButtonAniType.shake);
        // Starts matching (1) for the currently selected target ID. The cancel button below sends
        // 0 with the same ID.
        BindButton(teamMatchBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 1, currentSelectBtnID);
        }, ButtonAniType.shake);

        BindButton(teamCancelMatchBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 0, currentSelectBtnID);
        }, ButtonAniType.shake);

        // Opening the editor rebuilds both level wheels and the type buttons. ShowTeamConditionBtn
        // also resets currentSelectBtnID to its default entry.
        BindButton(teamConditionBtn, () =>
        {
            teamConditionPanel.SetActive(true);
            ShowLimitLevel();
            ShowTeamConditionBtn();
        }, ButtonAniType.shake);

        // Cancel drops any choice made in the editor by restoring the target ID saved by
        // GetTeamInfoCallBack, then destroys the editor's buttons.
        BindButton(conditionBackBtn, () =>
        {
            currentSelectBtnID = CRoleObject.teamTargetID;
            teamConditionPanel.SetActive(false);
            RecycleTeamConditionBtn();
            RecycleTeamConditionSubBtn();
        }, ButtonAniType.shake);

        // The lower limit must be strictly below the upper limit, so 30 and 30 are rejected. After
        // that, target, level range and auto-match are sent in that order.
        BindButton(teamConditionConfirmBtn, () =>
        {
            if (lowerLevel >= higherLevel)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_LevelError"));
                return;
            }
            teamConditionPanel.SetActive(false);
            RecycleTeamConditionBtn();
            RecycleTeamConditionSubBtn();
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_TEAM_OBJECT_ID, currentSelectBtnID);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_TEAM_LIMIT_LEVEL, lowerLevel, higherLevel);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, isAutoMatch ? 1 : 0, currentSelectBtnID);

        }, ButtonAniType.shake);

        BindButton(inviteBtn, () =>
        {
            UIManager.CreatePanel<TeamInviteListPanel>();
        }, ButtonAniType.shake);

        BindButton(teamChatBtn, () =>
        {
            ChatModule.AddUrl(UrlAddWay.SendToServer, ChatUrl.UrlType.Team, teamTargetText, UtilTools.StringBuilder(3, ",", ObjectManager.mRole.Name), TextManager.GetUIString("Team_ClickToJoin"), "#0036FF");
        }, ButtonAniType.shake);
        // Changes only the local choice and its mark. The choice is sent to the server on confirm.
        BindButton(conditionAutoBtn, () =>
        {
            if (isAutoMatch)
            {
                isAutoMatch = false;
            }
            else
            {
                isAutoMatch = true;
            }
            conditionAutoMatchMark.SetActive(isAutoMatch);
        }, ButtonAniType.shake);

        // Acts on the selected template. A zone template opens TeamSecretPanel with its ID. Type
        // value 5 walks to the first NPC of the role's first offer quest, or opens the activity
        // when there is none. Other types open their activity, or ActivityPanel when it has none.
        // The panel hides in every case, even when no template is found.
        BindButton(goBtn, () =>
        {
            TplTeamType template = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(currentSelectBtnID);
            if (template != null)
            {
                if (template.IsTeamZone == 1)
                {
                    UIManager.CreatePanel<TeamSecretPanel>(true,template.ID);
                }
                else
                {
                    Activity activity = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(template.ActivityID);
                    if (template.Type == 5)
                    {
                        var taskRecordItems = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER);
                        if (taskRecordItems.Count > 0)
                        {
                            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskRecordItems[0].taskNo);
                            if (task != null)
                            {
                                // The first comma-separated entry of NpcList is used as the
                                // target-position key. SceneID is evaluated and formatted with
                                // "F0", which gives no decimal places.
                                string npcId = task.NpcList.Split(',')[0];
                                TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(npcId);
                                FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 2, () =>
                                {
                                    HangUpManager.SetHangUp();
                                });
                            }
                        }
                        else
                        {
                            if (activity != null)
                            {
                                ObjectManager.mRole.OnClickActivity(activity);
                            }
                        }
                    }
                    else
                    {
                        if (activity != null)
                        {
                            ObjectManager.mRole.OnClickActivity(activity);
                        }
                        else
                        {
                            UIManager.CreatePanel<ActivityPanel>();
                        }
                    }
                }
            }
            HideSelf();
        }, ButtonAniType.shake);
    }

    /// <summary>
    /// Builds the model scene at the RawImage's current size. When it is ready, the callback marks
    /// slots 1–4 free and then fills them from the team record, so PosNameDic is empty until then.
    /// </summary>
    private void InitMyTeam()
    {
        ModelUIFactory.CreateUIModelWithRT<ModelUIFactory.UIModelsInfo>(UtilTools.StringBuilder(ResourceDefine.LoginStageModel, "RenderTextureModelWithFour"), info =>
        {
            for(int i = 1; i < 5; i++)
            {
                PosNameDic[i] = string.Empty;
            }
            modelInfo = info;
            rt.texture = modelInfo.rtexture;
            rt.gameObject.SetActive(true);
            ShowSelfMemberInfo();
        }, rt.GetComponent<RectTransform>().rect.width, rt.GetComponent<RectTransform>().rect.height);

    }
    /// <summary>
    /// The first int is the sub-id. Only the team info sub-id is handled, and other sub-ids are
    /// ignored.
    /// </summary>
    public void ShowTeamInfo(int nid, VarList args, object context)
    {
        int idx = 0;
        TeamPanel.SubMessageId subId = (TeamPanel.SubMessageId)args.GetInt32(idx++);
        switch(subId)
        {
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO:
                GetTeamInfoCallBack(args, idx);
                break;


        }
    }

    /// <summary>
    /// Expects the local role to be in the team record. The leader container and the edit button
    /// are enabled only when the local role's duty is 1.
    /// </summary>
    private void ShowSelfMemberInfo(params object[] args)
    {
        TeamMemeberRecordItem self = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
        teamLeaderContainer.SetActive(self.teamDuty == 1);
        teamConditionBtn.interactable = (self.teamDuty == 1);
        List<TeamMemeberRecordItem> memberInfo = ObjectManager.mRole.teamMemberRecordData.GetAllData().Values.ToList();
        // Puts duty-1 members first. List.Sort is not stable, so the order among the other members
        // may vary.
        memberInfo.Sort(SortTeamMember);
        for (int i = 0; i < memberInfo.Count; i++)
        {
            TeamMemeberRecordItem info = memberInfo[i];
            // The sorted position picks the slot object, so the second member uses
            // "teamMemberPrefab02".
            GameObject teamMemberPrefab = FindChild(UtilTools.StringBuilder("teamMemberPrefab0", i + 1));
            teamMemberPrefab.SetActive(true);
            Text memberName = FindChild<Text>(teamMemberPrefab, "memberName");
            memberName.text = info.memName;
            Text memberLevel = FindChild<Text>(teamMemberPrefab, "memberLevel");
            UIHelp.ShowOtherLevel(memberLevel, info.level, false, "TeamPanel_Level");
            GameObject leader = FindChild(teamMemberPrefab, "leader");
            leader.SetActive(info.teamDuty == 1);
            Button btn = teamMemberPrefab.GetComponent<Button>();
            BindButton(btn, () =>
            {
                // Clicking one's own slot opens no menu.
                if(self == info)
                {
                    return;
                }
                ShowSystemBtnList(info);
            }, ButtonAniType.none);
            prefabDic[info.memName] = teamMemberPrefab;
            PosNameDic[i+1] = info.memName;
           
            // Staggers the per-member info requests 0.1 s apart, so the third member waits 0.2 s.
            // The timer is keyed by the member name.
            TimerManager.AddDelayTimer(info.memName, 0.1f * i, (arg) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, SnsDefine.SnsAction.REVIEW_GET_PERSON_INFO_MORE_INFO_REQ, Galletro.Client.Core.WideStr.Make(info.memName));
            });
        }

    }

    /// <summary>
    /// Comparator for the sort above. It ranks a duty-1 member before any other and treats all
    /// other pairs as equal.
    /// </summary>
    private int SortTeamMember(TeamMemeberRecordItem member01, TeamMemeberRecordItem member02)
    {
        if(member01.teamDuty == 1 && member02.teamDuty != 1)
        {
            return -1;
        }
        
        if(member01.teamDuty != 1 && member02.teamDuty == 1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Refreshes level and leader mark for a member already in a slot. If the changed member is the
    /// local role, it also updates the leader container.
    /// </summary>
    private void MemberChangeCallBack(params object[] args)
    {
        TeamMemeberRecordItem info = args[0] as TeamMemeberRecordItem;
        GameObject teamMemberPrefab;
        if(prefabDic.TryGetValue(info.memName,out teamMemberPrefab))
        {
            Text memberLevel = FindChild<Text>(teamMemberPrefab, "memberLevel");
            UIHelp.ShowOtherLevel(memberLevel, info.level, false);
            GameObject leader = FindChild(teamMemberPrefab, "leader");
            leader.SetActive(info.teamDuty == 1);
        }
        if (info.memName.Equals(ObjectManager.mRole.Name))
        {
            teamLeaderContainer.SetActive(info.teamDuty == 1);
        }
    }
    /// <summary>
    /// Places a new member in the lowest free slot; for example, with slots 1 and 2 taken, the
    /// member goes into slot 3. Then it asks for the member's role data so a model can be loaded.
    /// </summary>
    private void AddMemeberCallBack(params object[] args)
    {
        TeamMemeberRecordItem info = args[0] as TeamMemeberRecordItem;
        int pos = GetFreePos();
        PosNameDic[pos] = info.memName;
        GameObject teamMemberPrefab = FindChild(base.gameObject, UtilTools.StringBuilder("teamMemberPrefab0", pos));
        teamMemberPrefab.SetActive(true);
        Text memberName = FindChild<Text>(teamMemberPrefab, "memberName");
        memberName.text = info.memName;
        Text memberLevel = FindChild<Text>(teamMemberPrefab, "memberLevel");
        UIHelp.ShowOtherLevel(memberLevel, info.level, false);
        GameObject leader = FindChild(teamMemberPrefab, "leader");
        leader.SetActive(info.teamDuty == 1);
        Button btn = teamMemberPrefab.GetComponent<Button>();
        BindButton(btn, () =>
        {
            ShowSystemBtnList(info);
        }, ButtonAniType.none);
        prefabDic[info.memName] = teamMemberPrefab;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, SnsDefine.SnsAction.REVIEW_GET_PERSON_INFO_MORE_INFO_REQ, Galletro.Client.Core.WideStr.Make(info.memName));
    }
    /// <summary>
    /// Frees the member's slot, hides its object and destroys its model if one was loaded.
    /// </summary>
    private void RemoveMemberCallBack(params object[] args)
    {
        TeamMemeberRecordItem info = args[0] as TeamMemeberRecordItem;
        int pos = GetModelPosByName(info.memName);
        PosNameDic[pos] = string.Empty;
        prefabDic[info.memName].SetActive(false);
        GameObject modelObj;
        if (modelObjDic.TryGetValue(info.memName, out modelObj))
        {
            DestroyUtils.GameDestory(modelObj);
        }
    }
    /// <summary>
    /// Reads fixed positions: 1 auto-agree, 2 open, 3 target ID, 4 matching state, 5 and 6 the
    /// level range. The target ID is also kept in CRoleObject.teamTargetID for the editor's cancel
    /// path.
    /// </summary>
    private void GetTeamInfoCallBack(VarList args, int index)
    {
        isAutogree = args.GetInt32(1) == 1;
        isOpen = args.GetInt32(2) == 1;
        currentSelectBtnID = args.GetInt32(3);
        CRoleObject.teamTargetID = currentSelectBtnID;
        // The matching state picks which of the two match buttons is visible, and the auto-match
        // mark follows the same value.
        teamMatchBtn.gameObject.SetActive(args.GetInt32(4) == 0);
        teamCancelMatchBtn.gameObject.SetActive(args.GetInt32(4) == 1);

        isAutoMatch = args.GetInt32(4) == 1;
        conditionAutoMatchMark.SetActive(isAutoMatch);
        lowerLevel = args.GetInt32(5);
        higherLevel = args.GetInt32(6);
        ShowTeamTarget();
    }

    private void ShowTeamTarget()
    {
        agreeMark.SetActive(isAutogree);
        // Both texts use the localized name of the target template plus the lower and upper
        // levels. The chat version gets "{0}" appended for the link.
        teamTarget.text = string.Format(TextManager.GetUIString("TeamPanel_TeamTarget"), TextManager.GetUIString(TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(currentSelectBtnID).Name), lowerLevel, higherLevel);
        teamTargetText = string.Format(TextManager.GetUIString("TeamPanel_TeamChat"), TextManager.GetUIString(TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(currentSelectBtnID).Name), lowerLevel, higherLevel) + "{0}";
    }

    /// <summary>
    /// Rebuilds one button per team type whose TeamLimitLevel check passes. Each label uses the
    /// TeamPanel.TeamType enum name as its UI string key.
    /// </summary>
    private void ShowTeamConditionBtn()
    {
        RecycleTeamConditionBtn();
        List<int> types = ObjectManager.mRole.GetTotalType();
        for (int i = 0; i < types.Count; i++)
        {
            int type = types[i];
            if (!ObjectManager.mRole.TeamLimitLevel(type))
            {
                continue;
            }
            GameObject btn = CacheObjects.Instantiate(teamTypeBtnPrefab) as GameObject;
            btn.SetActive(true);
            btn.transform.AttachTo(teamConditonTypeBtnContainer);
            Text teamTypeName = FindChild<Text>(btn, "teamTypeName");
            teamTypeName.text = TextManager.GetUIString(((TeamPanel.TeamType)types[i]).ToString());
            Button teamTypeBtn = btn.GetComponent<Button>();
            LayoutElement le = btn.GetComponent<LayoutElement>();
            // A type with several templates expands to show sub buttons, and clicking it again
            // while it is expanded collapses it. A type with one template is selected directly and
            // gets the large highlight.
            BindButton(teamTypeBtn, () =>
            {
                List<TplTeamType> list = ObjectManager.mRole.GetTeamType(type);
                if (list.Count > 1)
                {
                    // Sub buttons are created before the collapse check. When the same button is
                    // clicked again, they are then recycled along with any others.
                    ShowTeamConditionSubBtn(type, btn);
                    if (lastLe == le)
                    {
                        RecycleTeamConditionSubBtn();
                        lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50f), 0.2f);
                        lastLe = null;
                        return;
                    }
                    if (lastLe != null)
                    {
                        lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50f), 0.2f);
                    }
                    else if(lastLe == null)
                    {
                        lastLe = le;
                    }
                    // Grows the button by 44 per template in the list, so 3 templates add 132 to
                    // its current preferred height. A previously expanded button shrinks back to
                    // 50.
                    le.DOPreferredSize(new Vector2(le.preferredWidth, le.preferredHeight + 44 * list.Count), 0.2f);                 
                    lastLe = le;
                }
                else
                {
                    ShowConditionLimit(list[0]);
                    if(lastLe != null)
                    {
                        lastLe.DOPreferredSize(new Vector2(lastLe.preferredWidth, 50f), 0.2f);
                    }
                    lastLe = null;
                    RecycleTeamConditionSubBtn();
                    currentSelectBtnID = list[0].ID;
                    selectSmallBg.SetActive(false);
                    selectBigBg.SetActive(true);
                    selectBigBg.transform.AttachTo(btn.transform);
                    selectBigBg.transform.SetSiblingIndex(1);
                }
            }, ButtonAniType.none);
            teamConditionBtnList.Add(btn);
        }
        // The default selection is the first template of the first type, and the highlight goes to
        // the first created button.
        currentSelectBtnID = ObjectManager.mRole.GetTeamType(types[0])[0].ID;//默认选第一个
        selectBigBg.SetActive(true);
        selectSmallBg.SetActive(false);
        selectBigBg.transform.AttachTo(teamConditionBtnList[0].transform);
        selectBigBg.transform.SetSiblingIndex(1);
    }

    /// <summary>
    /// Adds one sub button per template of the type, skipping templates whose LimitLevel is above
    /// the role's level. The buttons go under the parent's "SubTeamBtnContainer".
    /// </summary>
    private void ShowTeamConditionSubBtn(int type, GameObject parent)
    {
        List<TplTeamType> list = ObjectManager.mRole.GetTeamType(type);
        for (int i = 0; i < list.Count; i++)
        {
            TplTeamType team = list[i];
            if(ObjectManager.mRole.mLevel < team.LimitLevel)
            {
                continue;
            }
            GameObject btn = CacheObjects.Instantiate(subTeamTypeBtnPrefab) as GameObject;
            btn.SetActive(true);
            btn.transform.AttachTo(FindChild<Transform>(parent, "SubTeamBtnContainer"));
            teamTypeBtnList.Add(btn);
            Text teamTypeName = FindChild<Text>(btn, "subTeamTypeName");
            teamTypeName.text = TextManager.GetUIString(team.Name);
            Button teamTypeBtn = btn.GetComponent<Button>();
            // Selecting a sub button sets the target ID, shows its limits, and moves the small
            // highlight onto it in place of the large one.
            BindButton(teamTypeBtn, () =>
            {
                currentSelectBtnID = team.ID;
                ShowConditionLimit(team);
                selectBigBg.SetActive(false);
                selectSmallBg.SetActive(true);
                selectSmallBg.transform.AttachTo(btn.transform);
                selectSmallBg.transform.SetSiblingIndex(0);
            }, ButtonAniType.shake);
            teamConditionSubBtnList.Add(btn);
        }
    }
    /// <summary>
    /// Shows the template's level limit and its localized time-limit text.
    /// </summary>
    private void ShowConditionLimit(TplTeamType data)
    {
        limitLv.text = string.Format(TextManager.GetUIString("MyTeamPanel_LimitLv"), data.LimitLevel);
        dayTimes.text = string.Format(TextManager.GetUIString("MyTeampanel_LimitTime"), TextManager.GetUIString(data.LimitTime));
    }

    /// <summary>
    /// Detaches the shared highlight back to the panel before destroying the buttons, because it
    /// may be a child of one of them.
    /// </summary>
    private void RecycleTeamConditionBtn()
    {
        selectBigBg.SetActive(false);
        selectBigBg.transform.AttachTo(transform);
        for (int i = 0; i < teamConditionBtnList.Count; i++)
        {
            DestroyUtils.GameDestory(teamConditionBtnList[i]);
        }
        teamConditionBtnList.Clear();
    }

    private void RecycleTeamConditionSubBtn()
    {
        selectSmallBg.SetActive(false);
        selectSmallBg.transform.AttachTo(transform);
        for (int i = 0; i < teamConditionSubBtnList.Count; i++)
        {
            DestroyUtils.GameDestory(teamConditionSubBtnList[i]);
        }
        teamConditionSubBtnList.Clear();
    }

    /// <summary>
    /// Rebuilds both wheels with entries for levels 1 to maxLevel. Each wheel gets one
    /// CenterOnChild, and its onCenter handler stores the centred level.
    /// </summary>
    private void ShowLimitLevel()
    {
        for (int i = 0; i < limitLvList.Count; i++)
        {
            DestroyUtils.GameDestory(limitLvList[i]);
        }
        limitLvList.Clear();
        for (int i = 0; i < maxLevel; i++)
        {
            int level = i + 1;
            GameObject prefab = CacheObjects.Instantiate(limitLevelPrefab) as GameObject;
            prefab.SetActive(true);
            prefab.transform.AttachTo(lowerLevelContainer.content);
            Text limit = prefab.GetComponent<Text>();
            UIHelp.ShowOtherLevel(limit, level, false);
            limitLvList.Add(prefab);
        }

        for (int i = 0; i < maxLevel; i++)
        {
            int level = i + 1;
            GameObject prefab = CacheObjects.Instantiate(limitLevelPrefab) as GameObject;
            prefab.SetActive(true);
            prefab.transform.AttachTo(higherLevelContainer.content);
            Text limit = prefab.GetComponent<Text>();
            UIHelp.ShowOtherLevel(limit, level, false);
            limitLvList.Add(prefab);
        }

        CenterOnChild cocL = lowerLevelContainer.GetComponent<CenterOnChild>();
        if (cocL == null)
        {
            cocL = lowerLevelContainer.gameObject.AddComponent<CenterOnChild>();
        }
        cocL.onCenter += ShowLimitLowerLevel;
        // Turns the stored level into a wheel index: level 1 gives index 0, and any other level is
        // divided by UIHelp.UIShowLevelTimes before subtracting 1.
        cocL.SetPos((lowerLevel == 1 ? lowerLevel : lowerLevel / UIHelp.UIShowLevelTimes) - 1);

        CenterOnChild cocH = higherLevelContainer.GetComponent<CenterOnChild>();
        if (cocH == null)
        {
            cocH = higherLevelContainer.gameObject.AddComponent<CenterOnChild>();
        }
        cocH.onCenter += ShowLimitHigherLevel;
        cocH.SetPos((higherLevel == 1 ? higherLevel : higherLevel / UIHelp.UIShowLevelTimes) - 1);
    }

    /// <summary>
    /// Parses the centred entry's text, so the text written by ShowOtherLevel must be a plain
    /// integer or int.Parse throws.
    /// </summary>
    private void ShowLimitLowerLevel(GameObject centerChild)
    {
        Text limit = centerChild.GetComponent<Text>();
        lowerLevel = int.Parse(limit.text);
    }

    private void ShowLimitHigherLevel(GameObject centerChild)
    {
        Text limit = centerChild.GetComponent<Text>();
        higherLevel = int.Parse(limit.text);
    }

    ThirdRoleBaseInfo info;

   
    /// <summary>
    /// Shows the loading panel when the panel opens. LoadRoleModel hides it once a model has
    /// loaded, and OnClose hides it too.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        UIManager.OpenUILoadingPanel(string.Empty);
    }

    /// <summary>
    /// 展示队员列表按钮
    /// </summary>
    /// <param name="info"></param>
    private void ShowSystemBtnList(TeamMemeberRecordItem info)
    {
        // Builds the member menu. It shows "add friend" only for non-friends and "set leader" and
        // "remove" only when the local role has duty 1. It always shows "show info" and "chat",
        // and shows "transfer" when the clicked member has duty 1.
        List<SystemBtnItem> li = new List<SystemBtnItem>();
        if (!ObjectManager.mRole.friendRecord.IsInFriendList(info.memName))
        {
            li.Add(new SystemBtnItem(TextManager.GetUIString("Team_AddFriend"), AddFriend));
        }
        li.Add(new SystemBtnItem(TextManager.GetUIString("Team_ShowInfo"), ShowMemberInfo));
        if (ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name).teamDuty == 1)
        {
            li.Add(new SystemBtnItem(TextManager.GetUIString("Team_SetLeader"), SetLeader));
            li.Add(new SystemBtnItem(TextManager.GetUIString("Team_RemoveMember"), RemoveMember));
        }
        li.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        if (info.teamDuty == 1)
        {
            li.Add(new SystemBtnItem(TextManager.GetUIString("WorldBossPanel_Transfer"), Transfer));
        }
        // The menu header uses the local role's Nation, not the member's.
        Information infor = new Information(info.memName, ObjectManager.mRole.Nation, info.level, info.guildName, info.sex, info.job, false);
        // The record goes to SystemBtnList with the list, and each action casts its object
        // argument back to TeamMemeberRecordItem.
        UIManager.CreatePanel<SystemBtnList>(true, li, infor, info);
    }

    private void AddFriend(object o)
    {
        TeamMemeberRecordItem item = o as TeamMemeberRecordItem;
        ObjectManager.mRole.AddFriend(item.memName);
    }

    /// <summary>
    /// Opens the member's role panel by name, then hides this panel.
    /// </summary>
    private void ShowMemberInfo(object o)
    {
        TeamMemeberRecordItem item = o as TeamMemeberRecordItem;
        ThirdRolePanel.Show(item.memName);
        HideSelf(true);
        
    }
    /// <summary>
    /// Makes sure a SystemPrompt exists, then fills it through OnCallSetSystemPromptData. Nothing
    /// is sent until the player presses OK.
    /// </summary>
    private void SetLeader(object o)
    {
        TeamMemeberRecordItem item = o as TeamMemeberRecordItem;
        if (!UIManager.HasPanel<SystemPrompt>())
        {
            UIManager.CreatePanel<SystemPrompt>();
        }
        UIManager.CallPanelFunc<SystemPrompt>(OnCallSetSystemPromptData, item);
      
    }
    /// <summary>
    /// Takes a PromptType from the object pool and sets it up as an OK/Cancel prompt on the high
    /// layer. OK sends ChangeLeader with the member's name as a wide string.
    /// </summary>
    private void OnCallSetSystemPromptData(PanelLogic view, params object[] args)
    {
        TeamMemeberRecordItem item = args[0] as TeamMemeberRecordItem;
        SystemPrompt playerInfoPanel = view as SystemPrompt;
        var data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        data.layer = (int)UILayer.High;
        data.title = TextManager.GetString("TeamPanel_Title");
        data.content = string.Format(TextManager.GetUIString("TeamPanel_SetLeader"), item.memName);
        data.style = PromptType.Style.CANCEL_OK;
        data.callback_ok = (prompt) => 
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.ChangeLeader, Galletro.Client.Core.WideStr.Make(item.memName));
        };

        playerInfoPanel.UpdateContent(data);
    }
    /// <summary>
    /// Same flow as SetLeader, but the prompt is filled by OnCallSystemPromptData.
    /// </summary>
    private void RemoveMember(object o)
    {
        TeamMemeberRecordItem item = o as TeamMemeberRecordItem;
        if (!UIManager.HasPanel<SystemPrompt>())
        {
            UIManager.CreatePanel<SystemPrompt>();
        }
        UIManager.CallPanelFunc<SystemPrompt>(OnCallSystemPromptData, item);
    }

    /// <summary>
    /// OK sends KickOffMember with the member's name.
    /// </summary>
    private void OnCallSystemPromptData(PanelLogic view, params object[] args)
    {
        TeamMemeberRecordItem item = args[0] as TeamMemeberRecordItem;
        SystemPrompt playerInfoPanel = view as SystemPrompt;
        var data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        data.layer = (int)UILayer.High;
        data.title = TextManager.GetString("TeamPanel_Title");
        data.content = string.Format(TextManager.GetUIString("TeamPanel_RemoveMember"), item.memName);
        data.style = PromptType.Style.CANCEL_OK;
        data.callback_ok = (prompt) => 
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.KickOffMember, Galletro.Client.Core.WideStr.Make(item.memName));
        };

        playerInfoPanel.UpdateContent(data);
    }

  
    /// <summary>
    /// Opens private chat with the member, then hides the member menu and TeamPanel.
    /// </summary>
    private void OnClickChatRoleBtn(object data)
    {
        TeamMemeberRecordItem item = data as TeamMemeberRecordItem;
        ChatModule.OpenChatForPrivate(item.memName);
        UIManager.HidePanel(UIManager.GetPanelScript<SystemBtnList>());
        UIManager.HidePanel(UIManager.GetPanelScript<TeamPanel>());
       
    }

    /// <summary>
    /// Ignores its argument and sends the transfer request without a member name.
    /// </summary>
    public static void Transfer(object o)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_TRANSFER_CAPTAIN_SITE);
    }


    /// <summary>
    /// Works on a clone of the reply. Only the rank-list player sub-type is handled: it fills the
    /// shared info object and then calls LoadModel.
    /// </summary>
    private void OnCallBack(int nid, VarList args, object context)
    {
        VarList get = args.Clone();
        MessageDefine.SNS_DATA_Em index = (MessageDefine.SNS_DATA_Em)get.GetInt32(0);
        switch (index)
        {
            case MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER:
                info.UpdataInfo(get, LoadModel);
                break;

        }
    }




    /// <summary>
    /// While a ThirdRolePanel exists, a model loads only when the reply's name is not found in the
    /// team record; otherwise every reply loads. After each load, info is replaced with a fresh
    /// object for the next reply.
    /// </summary>
    void LoadModel()
    {
        if (UIManager.HasPanel<ThirdRolePanel>())
        {
            if (ObjectManager.mRole.teamMemberRecordData.QueryMemByName(info.mRoleInfo.name) == null)
            {
                LoadRoleModel(info.mRoleModel, info.mRoleInfo);
                info = new ThirdRoleBaseInfo();
            }
        }
        else
        {
            LoadRoleModel(info.mRoleModel, info.mRoleInfo);
            info = new ThirdRoleBaseInfo();
        }
    }


    /// <summary>
    /// The info parameter here shadows the field. The load callback hides the loading panel and
    /// looks up the member's slot. It then attaches the model under "flagPoint_" plus that slot
    /// (slot 2 gives "flagPoint_2") and records it by name.
    /// </summary>
    private void LoadRoleModel(RoleModel model, RoleInfo info)
    {
        model.path = ResourceDefine.ObjectPath;
        ModelUIFactory.LoadRoleModel(rt.gameObject, rt.gameObject, model, (obj) =>
        {
            UIManager.HideUILoadingPanel();//加载完人物关闭等待界面
            int flagPos = GetModelPosByName(info.name);
            if (modelInfo == null || modelInfo.oRoot == null)
            {
                return;
            }
            Transform parent = modelInfo.oRoot.FindChild<Transform>( UtilTools.StringBuilder("flagPoint_" , flagPos));
            obj.transform.AttachTo(parent);
            modelObjDic[info.name] = obj;
        }, modelInfo.camera);
    }

    /// <summary>
    /// Linear search of the slots. It returns 0, which is never a slot key, when the name is not
    /// seated.
    /// </summary>
    private int GetModelPosByName(string name)
    {
        foreach (var pair in PosNameDic)
        {
            if (pair.Value.Equals(name))
            {
                return pair.Key;
            }
        }
        return 0;
    }
    /// <summary>
    /// Checks keys 1 up to the slot count in order and returns the first empty one. With all four
    /// taken, or before the scene has loaded, it returns 0.
    /// </summary>
    private int GetFreePos()
    {
        for(int i = 0; i < PosNameDic.Count; i++)
        {
            if (PosNameDic[i + 1] == string.Empty)
                return i + 1;
        }
        return 0;
    }

    /// <summary>
    /// Undoes OnInit's listener, callback and property registrations, then destroys every loaded
    /// model and, if it loaded, the render-texture scene root.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        UIManager.HideUILoadingPanel();
        Instance.Get<Galletro.Client.Logic.Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SNS_DATA,OnCallBack);
        ObjectManager.mRole.teamMemberRecordData.UnRegistMemberChangeDelegateCallBack(MemberChangeCallBack);
        ObjectManager.mRole.teamMemberRecordData.UnRegistAddMemberCallBack(AddMemeberCallBack);
        ObjectManager.mRole.teamMemberRecordData.UnRegistRemoveMemberCallBack(RemoveMemberCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", TeamInfoChanged);

        int length = modelObjDic.Values.ToList().Count;
        for (int i = 0; i < length; i++)
        {
            DestroyUtils.GameDestory(modelObjDic.Values.ToList()[i]);
        }
        if (modelInfo != null)
        {
            DestroyUtils.GameDestory(modelInfo.oRoot);
        }
    }
}
