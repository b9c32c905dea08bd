/*
 * Drives one row of the guild activity list. UpdateActivityItem looks up the activity template for
 * a GuildActivityMode and asks the player role whether the activity is unlocked for data.OpenLv.
 * It then either shows a locked mask with the opening level or hands off to a per-type Refresh
 * method that sets the enter button, its caption and a status line. Two separate states are read:
 * GuildActivityState from GetActivityState (the level gate) and GuildActivitysState from
 * guildInfo.dicGuildActivityState (the live schedule). OnInit must run before any update or click,
 * because those methods use the widgets it looks up. The red point is redrawn after each update
 * and whenever the role fires guildActivityStateCallBack, which OnInit subscribes to and OnClose
 * unsubscribes from.
 */
namespace pelnerio.mir.client.stacklayout
{
    using DataTable;
    using UnityEngine;
    using UnityEngine.UI;
    using Galletro.Client.CommMessageClass;

    /// <summary>
    /// One instance per activity row; which activity it shows is set by the mode last passed to
    /// UpdateActivityItem.
    /// </summary>
    public class GuildItemActivity : SubPanelLogic
    {
        private Text textActivityName;             //活动名字
        private Text textActivityTimes;             //活动次数

        private GameObject maskLocked;            //开启标记
        private Text textLocked;               //开启显示

        private Button btnEnterActivity;        //进入活动
        private Text textEnterActivity;         //进入按钮文字
        private Text textCurActivityState;      //当前活动状态    

        private Button btnFunc;         //功能

        private Image imageBG;           //背景

        private GameObject redPointGo;

        /// <summary>
        /// Template row for itemMode; null until the first UpdateActivityItem and again after
        /// OnClose, which is why RefreshedPoint and OnClickEnterActivityBtn return early when it is
        /// null.
        /// </summary>
        private GuildLocalActivityTpl data;

        /// <summary>
        /// Starts at OTHER so that the first update with any other mode loads the template;
        /// together with data it forms the cache check in UpdateActivityItem.
        /// </summary>
        private GuildActivityMode itemMode = GuildActivityMode.OTHER;

        /// <summary>
        /// Owning panel, assigned from outside this class; the BOSS branch and OnClickHelpBtn call
        /// it without a null check, so it must be set before those buttons can be clicked.
        /// </summary>
        public GuildInfoPanel guildInfoPanel;

        protected override void OnInit()
        {
            base.OnInit();
            textActivityName = gameObject.FindChild<Text>("textActivityName");
            textActivityTimes = gameObject.FindChild<Text>("textActivityTime");

            maskLocked = gameObject.FindChild("maskLocked");
            textLocked = gameObject.FindChild<Text>("Text", maskLocked);

            btnEnterActivity = gameObject.FindChild<Button>("Btns/btnEnterActivity");
            btnFunc = gameObject.FindChild<Button>("Btns/btnFunc");
            // Looked up under the button's own object, so this must come after the
            // btnEnterActivity lookup.
            textEnterActivity = gameObject.FindChild<Text>("Text", btnEnterActivity.gameObject);
            textCurActivityState = gameObject.FindChild<Text>("textActivityState");

            BindButton(btnEnterActivity, OnClickEnterActivityBtn, UIBase.ButtonAniType.shake, true, 1f, 118);

            // The help button sits under the activity name text; it and the background image bound
            // below both open the help text for the current activity.
            BindButton(textActivityName.gameObject.FindChild<Button>("BtnHelp"), OnClickHelpBtn, UIBase.ButtonAniType.shake, true, 0f, 118);

            // Hidden by default; only the BOSS, DINNER and Break refreshers switch it on.
            textCurActivityState.gameObject.SetActive(false);
            imageBG = gameObject.FindChild<Image>("Image");
            redPointGo = gameObject.FindChild("RedPoint");

            // Subscribe so that server-driven state changes redraw the red point; the RemoveCalls
            // in OnClose must pass the same method group.
            if (ObjectManager.mRole != null)
                ObjectManager.mRole.guildActivityStateCallBack.AppendCalls(RefreshedPoint);

            // Uses ButtonAniType.none, so tapping the background opens help without the shake that
            // the real buttons use.
            BindButton(imageBG.GetComponent<Button>(), OnClickHelpBtn, UIBase.ButtonAniType.none, true, 0f, 118);
        }
        protected override void OnClose()
        {
            base.OnClose();
            data = null;
            textActivityName = null;
            textActivityTimes = null;
            maskLocked = null;
            textLocked = null;

            // Unsubscribe, otherwise the role would keep calling RefreshedPoint on a closed item.
            if (ObjectManager.mRole != null)
                ObjectManager.mRole.guildActivityStateCallBack.RemoveCalls(RefreshedPoint);
        }

        /// <summary>
        /// //  更新活动条目
        /// </summary>
        /// <param name="mode"></param>
        public void UpdateActivityItem(GuildActivityMode mode)
        {
            // Reload the template only when nothing is cached or the mode changed; for example,
            // two calls with BOSS do the lookup once, and a following call with DINNER loads
            // again.
            if (data == null || itemMode != mode)
            {
                data = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetActivityUnit((int)mode);
                itemMode = mode;
            }

            // Icon path is the guild icon folder plus the template's UIIcon.
            BindImage(imageBG, ResourceDefine.GuildIconPath + data.UIIcon);

            // Level-gated state for this activity; NotOpen and UnKnow are both treated as locked
            // below.
            GuildActivityState openStr = ObjectManager.mRole.GetActivityState((GuildActivityMode)data.Type, data.OpenLv);

            // Locked: show the mask with the required level filled into the localized format, and
            // hide the enter button entirely.
            if (openStr == GuildActivityState.NotOpen || openStr == GuildActivityState.UnKnow)
            {
                maskLocked.SetActive(true);
                BindText(textLocked, string.Format(TextManager.GetUIString("GuildInfoPanel_ActivityOpenLevel"), data.OpenLv));
                BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                btnEnterActivity.gameObject.SetActive(false);
            }
            else
            {

                maskLocked.SetActive(false);
                // Unlocked: dispatch on the template's Type; modes without a case here leave the
                // button and status as they were.
                switch (data.Type)
                {
                    case (int)GuildActivityMode.BOSS:
                        RefreshBossPart();
                        break;
                    case (int)GuildActivityMode.DINNER:
                        RefreshDrinkPart(openStr);
                        break;
                    case (int)GuildActivityMode.Task:
                        RefreshTaskPart();
                        break;
                    case (int)GuildActivityMode.Assist:
                        RefreshAssistPart();
                        break;
                    case (int)GuildActivityMode.Break:
                        RefreshBreakPart(openStr);
                        break;
                }
            }

            // The name key is the prefix plus the numeric type, so Type 2 gives
            // GuildActivity_Name2.
            BindText(textActivityName, TextManager.GetUIString("GuildActivity_Name" + data.Type));
            // The times text comes straight from the role for this mode.
            BindText(textActivityTimes, ObjectManager.mRole.GetActivityList((GuildActivityMode)data.Type));

            // Redraw the red point last, once data is set, because RefreshedPoint does nothing
            // while data is null.
            RefreshedPoint();
        }

        /// <summary>
        /// Shows the red point when the live schedule state is the running value for this type:
        /// Open for BOSS and Break, DancesOpen for DINNER. Every other type hides it. The args
        /// array only matches the callback signature and is not read.
        /// </summary>
        public void RefreshedPoint(params object[] args)
        {
            // This can fire from the role callback before the first UpdateActivityItem or after
            // OnClose, so both null checks are needed.
            if (redPointGo == null || data == null)
                return;
            switch (data.Type)
            {
                case (int)GuildActivityMode.BOSS:
                    {
                        redPointGo.SetActive(ObjectManager.mRole.guildInfo.dicGuildActivityState[(GuildActivityMode)data.Type] == GuildActivitysState.Open);
                        return;
                    }
                case (int)GuildActivityMode.DINNER:
                    {
                        redPointGo.SetActive(ObjectManager.mRole.guildInfo.dicGuildActivityState[(GuildActivityMode)data.Type] == GuildActivitysState.DancesOpen);
                        return;
                    }
                case (int)GuildActivityMode.Break:
                    {
                        redPointGo.SetActive(ObjectManager.mRole.guildInfo.dicGuildActivityState[(GuildActivityMode)data.Type] == GuildActivitysState.Open);
                        return;
                    }
                default:
                    redPointGo.SetActive(false);
                    return;
            }
        }

        /// <summary>
        /// ///  刷新Boss活动部分
        /// </summary>
        private void RefreshBossPart()
        {
            // The BOSS button is always enabled and uses the member-view caption. The status line
            // maps NonOpen, Open and End to their texts; any other value leaves the previous
            // status text in place.
            btnEnterActivity.gameObject.SetActive(true);
            btnEnterActivity.interactable = true;
            BindText(textEnterActivity, TextManager.GetUIString("GuildInfoPanel_MemberSee"));

            textCurActivityState.gameObject.SetActive(true);
            GuildActivitysState tempString;

            tempString = ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.BOSS];

            switch (tempString)
            {
                case GuildActivitysState.NonOpen:
                    BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_NotOpenActivity"));
                    break;
                case GuildActivitysState.Open:

                    BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_BossIng"));
                    break;
                case GuildActivitysState.End:
                    BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_EndActivity"));
                    break;
            }
        }
        /// <summary>
        /// ////  刷新安定活动
        /// </summary>
        /// <param name="state"></param>
        private void RefreshDrinkPart(GuildActivityState state)
        {
            btnEnterActivity.gameObject.SetActive(true);
            textCurActivityState.gameObject.SetActive(true);
            // Stays -1 when the role or guildInfo is missing, which the branches below treat as no
            // scheduled time.
            long temptime = -1;
            if (ObjectManager.mRole != null && ObjectManager.mRole.guildInfo != null)
            {
                temptime = ObjectManager.mRole.guildInfo.danceDestine;
            }
            // A positive scheduled time takes priority: the status shows that time converted by
            // ConvertSecsToMinute, and the per-state branches below write the status only when
            // temptime is negative. DancesEnd is the exception and always overwrites it.
            if (temptime > 0)
            {
                BindText(textCurActivityState, string.Format(TextManager.GetUIString("GuildActivity_NotOpenActivityTime"), (UtilTools.ConvertSecsToMinute(temptime))));
            }
            // The button caption and enabled state follow the live dinner state.
            switch (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.DINNER])
            {
                case GuildActivitysState.DancesNoOpen:
                    {
                        // Not started yet: only an unlocked activity (state Open) lets the player
                        // press the button to start it; otherwise the button is disabled and shows
                        // the not-open caption.
                        if (state == GuildActivityState.Open)
                        {
                            btnEnterActivity.interactable = true;
                            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_OpenActivity"));
                            if (temptime < 0)
                            {
                                BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_ClickOpenActivity"));
                            }
                        }
                        else
                        {
                            btnEnterActivity.interactable = false;
                            if (temptime < 0)
                            {
                                BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_NotOpenActivity"));
                            }
                            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                        }

                        break;
                    }
                case GuildActivitysState.DancesWillBegin:
                    {
                        btnEnterActivity.interactable = true;
                        BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EnterAcitivity"));
                        if (temptime < 0)
                        {
                            BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_WillOpenActivity"));
                        }
                        break;
                    }
                case GuildActivitysState.DancesOpen:
                    {
                        btnEnterActivity.interactable = true;
                        BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EnterAcitivity"));
                        if (temptime < 0)
                        {
                            BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_BossIng"));
                        }
                        break;
                    }
                case GuildActivitysState.DancesEnd:
                    {
                        btnEnterActivity.interactable = false;
                        BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EndActivity"));

                        BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_EndActivity"));
                        break;
                    }
                default:
                    {
                        btnEnterActivity.interactable = false;
                        BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                        if (temptime < 0)
                        {
                            BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_NotOpenActivity"));
                        }
                        break;
                    }
            }

            // Runs on every dinner refresh, so the visibility of the schedule button is checked
            // again on each update.
            OpenDanceDestine();
        }
        /// <summary>
        /// ////  任务活动
        /// </summary>
        private void RefreshTaskPart()
        {
            // Task has no schedule state: the button is always shown and enabled, and the status
            // line is left untouched.
            btnEnterActivity.gameObject.SetActive(true);
            btnEnterActivity.interactable = true;
            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EnterAcitivity"));
        }
        /// <summary>
        /// ///    帮派任务
        /// </summary>
        private void RefreshAssistPart()
        {
            // Same as Task apart from the caption: always shown and enabled, with no status text.
            btnEnterActivity.gameObject.SetActive(true);
            btnEnterActivity.interactable = true;
            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EnterAssist"));
        }
        /// <summary>
        /// ////   帮派攻防
        /// </summary>
        /// <param name="state"></param>
        private void RefreshBreakPart(GuildActivityState state)
        {
            // The button starts enabled, then the live state decides. End with an unlocked
            // activity offers the open caption and the click prompt, Open allows entry, and any
            // other state disables the button.
            btnEnterActivity.gameObject.SetActive(true);
            btnEnterActivity.interactable = true;
            textCurActivityState.gameObject.SetActive(true);

            switch (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.Break])
            {
                case GuildActivitysState.End:
                    {
                        if (state == GuildActivityState.Open)
                        {
                            btnEnterActivity.interactable = true;
                            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_OpenActivity"));
                            BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_ClickOpenActivity"));
                        }
                        else
                        {
                            btnEnterActivity.interactable = false;
                            BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                            BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_NotOpenActivity"));

                        }
                        break;
                    }

                case GuildActivitysState.Open:
                    {
                        btnEnterActivity.interactable = true;
                        BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_EnterAcitivity"));
                        BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_BossIng"));
                        break;
                    }
                default:

                    btnEnterActivity.interactable = false;
                    BindText(textEnterActivity, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                    BindText(textCurActivityState, TextManager.GetUIString("GuildActivity_NotOpenActivity"));
                    break;
            }
        }

        /// <summary>
        /// 打开宴会设置   
        /// </summary>
        private void OpenDanceDestine()
        {
            if (ObjectManager.mRole.guildInfo.selfGuildPosition <= 1)//只要是会长或者领导无论是否宴会状态都可以设置宴会时间
            {
                btnFunc.gameObject.SetActive(true);
                btnFunc.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("GuildDanceDestine");
                // The handler is bound again on each refresh; the closure reads itemMode and
                // danceDestine when clicked, not when bound.
                BindButton(btnFunc, () =>
                {
                    // The local named data is the current local time and hides the template field
                    // inside this lambda.
                    System.DateTime data = UtilTools.GetLocalDataTime();
                    // Today's weekday unit gives the window for the picker: it opens at the stored
                    // danceDestine, moves in steps of 30 * 60 = 1800 between unit.start and
                    // unit.end, and reports the choice to OnClickDestineBtn.
                    WeekDayUnit unit = ObjectManager.mRole.GetActivityUnit(itemMode, data.DayOfWeek);
                    ActivityDestinePanel.OpenParams openpara = new ActivityDestinePanel.OpenParams();
                    openpara.orgTime = ObjectManager.mRole.guildInfo.danceDestine;
                    openpara.Step = 30 * 60;
                    openpara.startTime = unit.start;
                    openpara.endTime = unit.end;
                    openpara.actionSure = OnClickDestineBtn;
                    openpara.tipContent = TextManager.GetUIString("GuildDanceDesctineStr");
                    UIManager.CreatePanel<ActivityDestinePanel>(true, openpara);
                }, UIBase.ButtonAniType.shake, true, 0f, 118);
            }
            else
            {
                // Other guild positions never see the schedule button.
                btnFunc.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// //  点击进入活动按钮
        /// </summary>
        private void OnClickEnterActivityBtn()
        {
            // Ignore clicks that come before the first update or after close.
            if (data == null)
            {
                return;
            }
            // Read the level gate again at click time instead of relying on the last refresh.
            GuildActivityState openStr = ObjectManager.mRole.GetActivityState((GuildActivityMode)data.Type, data.OpenLv);

            switch (data.Type)
            {
                case (int)GuildActivityMode.BOSS:
                    guildInfoPanel.ShowGuildBossEnter();
                    break;
                case (int)GuildActivityMode.DINNER:
                    {
                        // Dinner clicks do nothing unless the activity is unlocked; after that,
                        // the live state picks the action.
                        if (openStr == GuildActivityState.Open)
                        {
                            // Not started: leaders get a confirm box that requests the start, and
                            // other members get one that opens a private chat with the guild
                            // captain.
                            if (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.DINNER] == GuildActivitysState.DancesNoOpen)
                            {
                                if (ObjectManager.mRole.miGuildPosition <= 1)//会长，副会长
                                {
                                    SystemPrompt.ShowMsgBox(TextManager.GetUIString("GuildInfoPanel_OpenDancerTip")
                                            , TextManager.GetUIString("GuildInfoPanel_OpenDancer")
                                           , PromptType.Style.CANCEL_OK
                                           , OnClickOpenDancerBtn);
                                }
                                else//提示联系会长副会长
                                {
                                    SystemPrompt.ShowMsgBox(TextManager.GetUIString("GuildInfoPanel_OpenDancerTip")
                                            , TextManager.GetUIString("GuildInfoPanel_CallMasterDancer")
                                           , PromptType.Style.CANCEL_OK
                                           , OnClickCallMasterDancerBtn);
                                }
                            }
                            else if (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.DINNER] == GuildActivitysState.DancesOpen)  //传送
                            {
                                // Running: outside the station scene, ask the panel to enter it;
                                // inside, pathfind in the current scene to the point stored under
                                // the GuildWinePosition config key.
                                if (!GameSceneManager.bStationScene)
                                {
                                    if (guildInfoPanel != null)
                                    {
                                        guildInfoPanel.OnClickEnterStationBtn();
                                    }
                                }
                                else
                                {
                                    string str = GameConfigManager.GetConfigDataById("GuildWinePosition");
                                    Vector4 position = UtilTools.ParseVector3(str);
                                    FindRoadTool.FindPath(GameSceneManager.sceneID.ToString()
                                                             , position
                                                             , 2f
                                                             , null
                                                             , null
                                                             , 0f
                                                             , true);
                                }
                            }
                            else if (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.DINNER] == GuildActivitysState.DancesWillBegin)
                            {
                                // About to begin: confirm first, then enter the station; the
                                // callback does not inspect the PromptType it receives.
                                SystemPrompt.ShowMsgBox("UI_Tips"
                                      , TextManager.GetString("GuildDrinkPanel_StartDrink")
                                      , PromptType.Style.CANCEL_OK
                                      , delegate (PromptType datas)
                                      {
                                          if (guildInfoPanel != null)
                                          {
                                              guildInfoPanel.OnClickEnterStationBtn();
                                          }
                                      });
                            }
                            else
                            {
                                // Any other dinner state is reported as ended.
                                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildActivity_EndActivity"), true);
                            }
                        }
                        break;
                    }
                case (int)GuildActivityMode.Task:
                    // Task uses the same route as a running dinner: enter the station, or, if
                    // already there, pathfind to the GuildWinePosition point.
                    if (!GameSceneManager.bStationScene)
                    {
                        if (guildInfoPanel != null)
                        {
                            guildInfoPanel.OnClickEnterStationBtn();
                        }
                    }
                    else
                    {
                        string str = GameConfigManager.GetConfigDataById("GuildWinePosition");
                        Vector4 position = UtilTools.ParseVector3(str);
                        FindRoadTool.FindPath(GameSceneManager.sceneID.ToString()
                                                 , position
                                                 , 2f
                                                 , null
                                                 , null
                                                 , 0f
                                                 , true);
                    }
                    break;
                case (int)GuildActivityMode.Assist:
                    if (guildInfoPanel != null)
                    {
                        guildInfoPanel.ShowGuildAssist();
                    }
                    break;
                case (int)GuildActivityMode.Break:
                    // Break only needs the player in the station scene; if they are already there,
                    // a notice says so.
                    if (!GameSceneManager.bStationScene)
                    {
                        if (guildInfoPanel != null)
                        {
                            guildInfoPanel.OnClickEnterStationBtn();
                        }
                    }
                    else
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_HasInStation"), true);
                    }
                    break;
            }
        }
        /// <summary>
        ///   帮助按钮点击
        /// </summary>
        private void OnClickHelpBtn()
        {
            // The help key is the prefix plus the numeric type; this needs both data and
            // guildInfoPanel to be set.
            guildInfoPanel.ShowHelpPanel("GuildInfoPanel_ActivityTip" + data.Type);
        }

        private void OnClickOpenDancerBtn(PromptType data = null)
        {
            // The prompt argument is not used; the request carries no parameters.
            MessageHandler.OnLogicRequestGuildActivityDancer();
        }

        private void OnClickCallMasterDancerBtn(PromptType data = null)
        {
            // Opens a private chat addressed to the captain name held in guildInfo.
            ChatModule.OpenChatForPrivate(ObjectManager.mRole.guildInfo.captainName);
        }

        /// <summary>
        /// 宴会自动开启时间设置
        /// </summary>
        /// <param name="time"></param>
        private void OnClickDestineBtn(int time)
        {
            // Passes the time chosen in the picker to the server request unchanged.
            MessageHandler.OnLogicSetDanceAutoOpen(time);
        }
    }
}
