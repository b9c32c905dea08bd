/*
 * Shows the guild's cross-server fight record and the local player's enrollment state, and drives
 * one enter button. OnOpen appends handlers to the role's callback lists and sends the info and
 * group requests. Main-info and sign-up-info answers run a full Refresh, which redraws the guild
 * record and then calls RefreshUI. Other pushes call only RefreshUI, which redraws the
 * enrollment-dependent part and restarts the stage countdown under StageTimerKey. OnHide and
 * OnClose remove the handlers, and OnClose also destroys the countdown timer.
 */
using Client;
using System.Text;
using Galletro.CampBattle;
using UnityEngine.UI;
public class SubBaseInfoPanel : SubPanelLogic
{
    private Text textGuildNameValue;
    private Text textRankLevelValue;

    private Text textTotleTimesValue;
    private Text textWinTimesValue;
    private Text textLoseTimesValue;
    private Text textDrawTimesValue;
    private Text textLeaderboardValue;

    private Text textGroupStr;
    private Text textGroupValue;
    private Text textJoinTimesValue;
    private Text textHelpTimesValue;

    private Button btnEnter;
    private Text textStatus;
    private Text textStageTime;
    /// <summary>
    /// Assigned from outside this class; when it is null, a valid sign-up click in OnClickEnterBtn
    /// does nothing.
    /// </summary>
    public GuildFightPanel guildFightPanel;

    /// <summary>
    /// Single timer key, so RefreshUI can destroy the previous countdown before starting a new one,
    /// and OnClose can stop it.
    /// </summary>
    private string StageTimerKey = "stagetimerkey";

    /// <summary>
    /// Child paths must match the panel hierarchy; FindChild results are cached here and used by
    /// every later refresh.
    /// </summary>
    override protected void OnInit()
    {
        base.OnInit();

        textGuildNameValue = gameObject.FindChild<Text>("Left/GuildNameStr/Value");
        textRankLevelValue = gameObject.FindChild<Text>("Left/RankLevelStr/Value");

        textTotleTimesValue = gameObject.FindChild<Text>("Left/TotalCountStr/Value");
        textWinTimesValue = gameObject.FindChild<Text>("Left/WinCountStr/Value");
        textLoseTimesValue = gameObject.FindChild<Text>("Left/LoseCountStr/Value");
        textDrawTimesValue = gameObject.FindChild<Text>("Left/DrawCountStr/Value");
        textLeaderboardValue = gameObject.FindChild<Text>("Left/ScoreStr/Value");

        textGroupStr = gameObject.FindChild<Text>("Right/Up/GroupStr");
        textGroupValue = gameObject.FindChild<Text>("Right/Up/GroupStr/Value");
        textJoinTimesValue = gameObject.FindChild<Text>("Right/Up/JoinTimeStr/Value");
        textHelpTimesValue = gameObject.FindChild<Text>("Right/Up/HelpTimeStr/Value");

        btnEnter = gameObject.FindChild<Button>("Right/Down/BtnEnter");
        // Searched under the button's own object, so this is the button label that RefreshUI
        // rewrites per enrollment state.
        textStatus = gameObject.FindChild<Text>("Text", btnEnter.gameObject);
        textStageTime = gameObject.FindChild<Text>("Right/Down/StageTimeStr");

        BindButton(btnEnter, OnClickEnterBtn);
    }
    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Handlers are appended only while isOpened is false; OnHide and OnClose remove the same
        // seven handlers with RemoveCalls.
        if (isOpened == false)
            RegistPanelCallBack();

        // Data is not drawn here; the panel fills in when the server answers through the
        // registered callbacks.
        RequestMainInfo();
    }

    override protected void OnClose()
    {
        base.OnClose();

        // Stops UpdateStageTime from writing to the label after the panel closes.
        TimerManager.Destroy(StageTimerKey);

        UnRegistPanelCallBack();
    }

    override protected void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);

        if (ObjectManager.mRole == null)
            return;

        GuildMatchData data = ObjectManager.mRole.guildMatchData;

        BindText(textGuildNameValue, data.guildName);

        GVGGuildRankConfigData rankCfg = TemplateManager.GetTemplateData<GVGGuildRankConfigData>();
        // When no template matches data.rank, the label falls back to the "none" rank string
        // instead of a rank name.
        GVGGuildRankConfigTpl rankTpl = rankCfg.GetGuildRankConfigByRank(data.rank);
        if (rankTpl != null)
            BindText(textRankLevelValue, TextManager.GetNameString(rankTpl.RankName));
        else
            BindText(textRankLevelValue, TextManager.GetUIString("GuildCrossFightRankNone"));             
        
        BindText(textTotleTimesValue, data.totalMatchCount.ToString());
        BindText(textWinTimesValue, data.totalWinCount.ToString());
        BindText(textLoseTimesValue, data.totalFailCount.ToString());
        BindText(textDrawTimesValue, data.totalDrawCount.ToString());
        BindText(textLeaderboardValue, data.totalIntegration.ToString());

        RefreshUI();
    }

    override protected void OnHide()
    {
        base.OnHide();

        UnRegistPanelCallBack();
    }

    /// <summary>
    /// Branches on enrollmentStatus: 0 disables the button and hides the stage time, 1 enables it,
    /// and 2, 3 and 4 disable it with a phase label. Any other nonzero value leaves the button and
    /// status label as they were, but still redraws the group and counter rows and restarts the
    /// timer.
    /// </summary>
    void RefreshUI()
    {
        if (ObjectManager.mRole == null)
            return;

        GuildMemberData memberData = ObjectManager.mRole.guildMemberData;

        // In state 0 the group row always shows the level limit, whether or not the role has group
        // data.
        if (memberData.enrollmentStatus == 0)
        {
            btnEnter.interactable = false;
            BindText(textStatus, TextManager.GetUIString("GuildCrossFightEnrolling"));
            textStageTime.gameObject.SetActive(false);

            BindText(textGroupStr, TextManager.GetUIString("GuildCrossFightLevelLimit"));
            BindText(textGroupValue, ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFPlayerLevelLim).ToString());
        }
        else
        {
            GroupData groupData = ObjectManager.mRole.mGroupData;

            if (memberData.enrollmentStatus == 1)
            {
                btnEnter.interactable = true;

                // In state 1, having group data switches the label to the cancel text, which
                // matches OnClickEnterBtn offering exit when a group exists.
                if (groupData != null)
                    BindText(textStatus, TextManager.GetUIString("GuildCrossFightCanelEnrolling"));
                else
                    BindText(textStatus, TextManager.GetUIString("GuildCrossFightEnrolling"));

                textStageTime.gameObject.SetActive(true);
            }
            else if (memberData.enrollmentStatus == 2)
            {
                btnEnter.interactable = false;
                BindText(textStatus, TextManager.GetUIString("GuildCrossFightAllocating"));
                textStageTime.gameObject.SetActive(true);
            }
            else if (memberData.enrollmentStatus == 3)
            {
                btnEnter.interactable = false;
                BindText(textStatus, TextManager.GetUIString("GuildCrossFightMatching"));
                textStageTime.gameObject.SetActive(true);
            }
            else if (memberData.enrollmentStatus == 4)
            {
                btnEnter.interactable = false;
                BindText(textStatus, TextManager.GetUIString("GuildCrossFightGaming"));
                textStageTime.gameObject.SetActive(false);
            }

            // With a group, a groupType of 0 shows a fill count such as 3 members with
            // GCFGroupPlayerNum 5 giving "3/5"; any other type shows the temp-team text instead of
            // a count.
            if (groupData != null)
            {
                BindText(textGroupStr, TextManager.GetUIString("GuildCrossFightGroupPlayerCount"));

                if(groupData.groupType == 0)
                    BindText(textGroupValue, UtilTools.StringBuilder(groupData.memberCount, "/", ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFGroupPlayerNum)));
                else
                    BindText(textGroupValue, TextManager.GetUIString("GuildCrossFightTeamTemp"));
            }
            else
            {
                BindText(textGroupStr, TextManager.GetUIString("GuildCrossFightLevelLimit"));
                BindText(textGroupValue, ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFPlayerLevelLim).ToString());
            }
        }

        // Both counters are shown as value over configured maximum; for example, thisWeekCount 2
        // with GCFPlayNum 3 gives "2/3".
        BindText(textJoinTimesValue, UtilTools.StringBuilder(memberData.thisWeekCount, "/", ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFPlayNum)));
        BindText(textHelpTimesValue, UtilTools.StringBuilder(memberData.assistCount, "/", ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFHelpNum)));

        var curTime = UtilTools.GetTotleSeconds();
        // Remaining seconds equal the saved server time plus the stored remainder minus now; for
        // example, saveTime 1000, remainSeconds 300 and now 1100 give 200.
        var time2 = memberData.saveTime + memberData.remainSeconds - curTime;
        // The old timer is destroyed before adding, so repeated pushes never stack countdowns;
        // when time2 is zero or less, no timer runs and the label keeps its last text.
        TimerManager.Destroy(StageTimerKey);
        if (time2 > 0)
            TimerManager.AddTimerCount(StageTimerKey, time2, UpdateStageTime);
    }

    /// <summary>
    /// Timer callback; formats the count passed in by TimerManager with ConvertSecsToMinute.
    /// </summary>
    void UpdateStageTime(int count, params object[] args)
    {
        BindText(textStageTime, UtilTools.ConvertSecsToMinute(count));
    }

    /// <summary>
    /// Only enrollmentStatus 1 reacts. Without a group, the player's level must reach
    /// GCFPlayerLevelLim and thisWeekCount must be above zero before team choice opens in SignUp
    /// mode. With a group, the button instead asks to confirm leaving.
    /// </summary>
    void OnClickEnterBtn()
    {
        if (ObjectManager.mRole == null)
            return;

        GuildMemberData memberData = ObjectManager.mRole.guildMemberData;

        if (memberData.enrollmentStatus == 1)
        {
            if (ObjectManager.mRole.mGroupData == null)
            {
                int lv = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFPlayerLevelLim);
                if (lv <= ObjectManager.mRole.mLevel)
                {
                    if (ObjectManager.mRole.guildMemberData.thisWeekCount > 0)
                    {
                        if (guildFightPanel != null)
                            guildFightPanel.OpenSubUI(GuildFightPanel.SubUIType.ChooseTeam, SubChooseTeamPanel.OpenType.SignUp);
                    }
                    else
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetSysString("GuildCrossFightNoTimes"));
                    }
                }
                else
                    SystemText.ShowNoneSystemText(TextManager.GetSysString("str_battle_sysinfo_limit_lvl"));
            }
            else
            {
                string title = TextManager.GetUIString("GuildCrossFightExit");
                // The prompt object is taken from a pool, so style, layer, title, content and the
                // OK callback are all set here.
                PromptType promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
                promptType.style = PromptType.Style.CANCEL_OK;
                promptType.layer = (int)SystemPrompt.PromptLayer.SystemMessage;
                promptType.title = string.Empty;
                promptType.content = title;
                promptType.callback_ok = ExitMacthConfirm;
                UIManager.CreatePanel<SystemPrompt>(true, promptType);
            }

        }
    }


    /// <summary>
    /// Only sends the exit request; the redraw happens when GCFExitCallBack fires
    /// OnExitMatchCallback.
    /// </summary>
    private void ExitMacthConfirm(PromptType data)
    {     
        MessageHandler.OnLogicRequestGFCExit();
    }

    /// <summary>
    /// If the role is missing, nothing is appended, and UnRegistPanelCallBack skips the same way.
    /// </summary>
    void RegistPanelCallBack()
    {
        if (ObjectManager.mRole == null)
            return;

        ObjectManager.mRole.GCFMainInfoCallBack.AppendCalls(OnMainInfoCallback);
        ObjectManager.mRole.GCFStatePushCallBack.AppendCalls(OnMatchStatePush);
        ObjectManager.mRole.GCFSignUpInfoCallBack.AppendCalls(OnSignUpInfoCallback);
        ObjectManager.mRole.GCFSyncSignUpCallBack.AppendCalls(OnSyncSignUpCallback);
        ObjectManager.mRole.GCFSyncAdjustCallBack.AppendCalls(OnSyncAdjustCallback);
        ObjectManager.mRole.GCFCallResultCallBack.AppendCalls(OnSyncCallResultCallback);
        ObjectManager.mRole.GCFExitCallBack.AppendCalls(OnExitMatchCallback);
    }

    /// <summary>
    /// Must name exactly the handlers appended in RegistPanelCallBack.
    /// </summary>
    void UnRegistPanelCallBack()
    {
        if (ObjectManager.mRole == null)
            return;

        ObjectManager.mRole.GCFMainInfoCallBack.RemoveCalls(OnMainInfoCallback);
        ObjectManager.mRole.GCFStatePushCallBack.RemoveCalls(OnMatchStatePush);
        ObjectManager.mRole.GCFSignUpInfoCallBack.RemoveCalls(OnSignUpInfoCallback);
        ObjectManager.mRole.GCFSyncSignUpCallBack.RemoveCalls(OnSyncSignUpCallback);
        ObjectManager.mRole.GCFSyncAdjustCallBack.RemoveCalls(OnSyncAdjustCallback);
        ObjectManager.mRole.GCFCallResultCallBack.RemoveCalls(OnSyncCallResultCallback);
        ObjectManager.mRole.GCFExitCallBack.RemoveCalls(OnExitMatchCallback);
    }

    /// <summary>
    /// Public entry point; skips the requests when there is no role or the role's guild name is
    /// empty.
    /// </summary>
    public void RequestMainInfo()
    {
        CRoleObject role = ObjectManager.mRole;
        if (role == null)
            return;

        if (string.IsNullOrEmpty(role.GuildName))
            return;

        MessageHandler.OnLogicRequestGCFInfoAndState();
        MessageHandler.OnLogicRequestGCFGroupInfo();
    }

    /// <summary>
    /// Main-info and sign-up-info answers go through Refresh, so the guild record is redrawn as
    /// well as the enrollment part.
    /// </summary>
    void OnMainInfoCallback(params object[] args)
    {
        this.Refresh();
    }

    /// <summary>
    /// State, sign-up sync, adjust, call-result and exit pushes only affect member state, so they
    /// redraw through RefreshUI alone.
    /// </summary>
    void OnMatchStatePush(params object[] args)
    {
        RefreshUI();
    }

    void OnSignUpInfoCallback(params object[] args)
    {
        this.Refresh();
    }

    void OnSyncSignUpCallback(params object[] args)
    {
        RefreshUI();
    }

    void OnSyncAdjustCallback(params object[] args)
    {
        RefreshUI();
    }

    void OnSyncCallResultCallback(params object[] args)
    {
        RefreshUI();
    }

    void OnExitMatchCallback(params object[] args)
    {
        RefreshUI();
    }
}
