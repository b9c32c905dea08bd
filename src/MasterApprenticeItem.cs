/*
 * Draws one slot of the mentorship list, either a filled member card or an empty placeholder that
 * invites an application. OnOpen takes the slot type and member data and RefreshUI chooses the
 * view. Online members show a relationship status, which for relationship 0 is a live countdown
 * driven by a named timer. Offline members show how long ago they were last seen. Buttons open
 * task or apply sub-panels of FriendPanel, or a context menu of remove and give-up actions for the
 * member. OnClose stops the timer and returns the object to a pool.
 */
using Galletro.Client.Core.Util;
using com.game.data;
using com.game.Public.Message;
using com.u3d.bases.display;
using com.u3d.bases.loader;
using com.u3d.bases.pool;
using Foundation.Tasks;
using System;
using System.Collections.Generic;
using com.game.client;
using UnityEngine;
using UnityEngine.UI;

public class MasterApprenticeItem : SubPanelLogic
{
    /// <summary>
    /// Boxed as the first open argument. Apprentice and Master decide placeholder text, whether the
    /// operate button shows and which menu entries appear.
    /// </summary>
    public enum MAItemType
    {
        Master,
        Apprentice,
        None
    }

    private GameObject activeGo;
    private GameObject unActiveGo;
    private Text textTips;

    private UGUISprite imageHead;
    private GameObject job1;
    private GameObject job2;
    private GameObject job3;
    private Text textName;
    private Text textPower;
    private Text textLastOnLine;
    private Button btnOperate;
    private Text textLevel;

    private GameObject redPoint;

    /// <summary>
    /// Null means the slot is empty and the placeholder is shown.
    /// </summary>
    private MAMemberInfoItem data;
    private MasterApprenticeItem.MAItemType itemType;

    /// <summary>
    /// Empty string when the slot has no member.
    /// </summary>
    public string maName
    {
        get
        {
            if (data != null)
                return data.name;
            return string.Empty;
        }
    }

    public MasterApprenticeItem()
    {
        this.itemType = MasterApprenticeItem.MAItemType.None;
    }

    protected override void OnInit()
    {
        base.OnInit();
        this.activeGo = base.gameObject.FindChild("ActiveGo");
        this.unActiveGo = base.gameObject.FindChild("UnActiveGo");
        this.textTips = this.unActiveGo.FindChild<Text>("Desc/Text");
        this.imageHead = this.activeGo.FindChild<UGUISprite>("HeadIcon/headBg/icon");
        this.job1 = this.activeGo.FindChild("Name/Job1");
        this.job2 = this.activeGo.FindChild("Name/Job2");
        this.job3 = this.activeGo.FindChild("Name/Job3");
        this.textName = this.activeGo.FindChild<Text>("Name/Name");
        this.textPower = this.activeGo.FindChild<Text>("Power/PowerNum");
        this.textLastOnLine = this.activeGo.FindChild<Text>("OnlineState/State");
        this.btnOperate = this.activeGo.FindChild<Button>("TiSheng/BtnOperate");
        this.textLevel = base.gameObject.FindChild<Text>("HeadIcon/headBg/Level");
        this.redPoint = base.gameObject.FindChild("RedPoint");

        this.BindButton(this.btnOperate, new UnityEngine.Events.UnityAction(this.OnClickOperateBtn), UIBase.ButtonAniType.shake, true, 0f, 118);
        this.BindButton("BtnAdd", new UnityEngine.Events.UnityAction(this.OnClickAddBtn), UIBase.ButtonAniType.shake, false, false, 118);
        this.BindButton(this.activeGo.GetComponent<Button>(), new UnityEngine.Events.UnityAction(this.OnClickBGBtn), UIBase.ButtonAniType.none, true, 0f, 118);
    }

    /// <summary>
    /// Initialises on first open if needed. Expects two arguments: an item type as a boxed int and
    /// the member data. Because of the `as` cast, data of another type becomes null and shows the
    /// placeholder.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (!isOpened)
        {
            Init();
        }
        if (args.Length != 2)
        {
            LogSystem.Log(new object[]
            {
                "ApprenticeItem OpenParam Error"
            });
            Hide();
            return;
        }
        this.itemType = (MasterApprenticeItem.MAItemType)((int)args[0]);
        this.data = (args[1] as MAMemberInfoItem);
        this.RefreshUI();
    }

    /// <summary>
    /// The timer is destroyed under the same key that RefreshUI created, uid plus "MADelay". This
    /// must happen before data is cleared, because the key is built from data.uid and the timer
    /// callback reads data.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        if (this.data != null)
        {
            TimerManager.Destroy(this.data.uid + "MADelay");
            this.data = null;
        }
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAPromptApplyItem, base.gameObject);
    }

    private void RefreshUI()
    {
        if (this.data == null)
        {
            this.activeGo.SetActive(false);
            this.unActiveGo.SetActive(true);
            // Placeholder text depends only on the type. Master and None both use the apply-master
            // string.
            if (itemType == MasterApprenticeItem.MAItemType.Apprentice)
            {
                BindText(this.textTips, TextManager.GetUIString("FriendPanel_ApplyApprentice"));
            }
            else
            {
                BindText(this.textTips, TextManager.GetUIString("FriendPanel_ApplyMaster"));
            }
            return;
        }
        this.activeGo.SetActive(true);
        this.unActiveGo.SetActive(false);
        // Job codes map crosswise: job 2 shows Job1, job 1 shows Job2, job 3 shows Job3. Any other
        // code shows no job icon.
        this.job1.SetActive(this.data.job == 2);
        this.job2.SetActive(this.data.job == 1);
        this.job3.SetActive(this.data.job == 3);
        this.BindText(this.textName, this.data.name);
        string spriteName = UtilTools.GetSpriteName(this.data.job, this.data.sex);
        // An empty sprite name keeps whatever head sprite the reused object already had.
        if (!string.IsNullOrEmpty(spriteName))
        {
            this.imageHead.spriteName = spriteName;
        }
        UIHelp.ShowOtherLevel(textLevel, data.lv, false, string.Empty, 0);
        UIHelp.ShowPower(this.textPower, this.data.fight, string.Empty);
        // The operate button appears only on Apprentice cards whose relationship is not 2.
        this.btnOperate.gameObject.SetActive(this.data.relationShip != 2 && itemType == MasterApprenticeItem.MAItemType.Apprentice);
        // An offline value of zero means the member is online. A non-zero value is taken as the
        // time they went offline, in the same seconds as GetTotleSeconds.
        if (this.data.offline == 0L)
        {
            string stateText = string.Empty;
            switch (this.data.relationShip)
            {
                case 0:
                    {
                        int trainerSeconds = UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("MATrainerTimeDown").Value, 0);
                        // Remaining time is the configured trainer period minus the time since
                        // apprenticeTime. Example: a period of 259200 and 100000 seconds elapsed
                        // leave 159200 seconds to count down.
                        long remainSeconds = (long)trainerSeconds - (UtilTools.GetTotleSeconds() - this.data.apprenticeTime);
                        if (remainSeconds > 0L)
                        {
                            TimerManager.AddTimerCount(this.data.uid + "MADelay", remainSeconds, new TimerManager.TimerManagerCountHandler(this.UpdateTrainerTimeDown), new object[]
                            {

                            });
                            return;
                        }
                        // When the period has already run out, the card hides itself instead of
                        // showing a status.
                        this.Hide();
                        LogSystem.Log(new object[]
                        {
                            "Error"
                        });
                        return;
                    }
                case 1:
                    if (this.itemType == MasterApprenticeItem.MAItemType.Apprentice)
                    {
                        stateText = TextManager.GetUIString("FriendPanel_MaState2");
                    }
                    else
                    {
                        stateText = TextManager.GetUIString("FriendPanel_MaState3");
                    }
                    this.textLastOnLine.text = stateText;
                    return;
                case 2:
                    this.textLastOnLine.text = TextManager.GetUIString("FriendPanel_MaState1");
                    return;
                default:
                    return;
            }
        }
        else
        {
            // Shows only the largest non-zero unit of the elapsed offline time. Example: 0 days
            // and 3 hours shows the hour string with 3, whatever the minutes. Under one minute
            // shows the plain offline string.
            int days = 0;
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            UtilTools.ConvertSecondToDate(UtilTools.GetTotleSeconds() - this.data.offline, ref days, ref hours, ref minutes, ref seconds);
            if (days > 0)
            {
                this.textLastOnLine.text = string.Format(TextManager.GetUIString("FriendPanelDayTime"), days);
                return;
            }
            if (hours > 0)
            {
                this.textLastOnLine.text = string.Format(TextManager.GetUIString("FriendPanelHourTime"), hours);
                return;
            }
            if (minutes > 0)
            {
                this.textLastOnLine.text = string.Format(TextManager.GetUIString("FriendPanelMinuteTime"), minutes);
                return;
            }
            this.textLastOnLine.text = TextManager.GetUIString("FriendPanelOffline");
            return;
        }
    }

    /// <summary>
    /// Timer callback with the seconds left. At zero or below it destroys its own timer and blanks
    /// the status text.
    /// </summary>
    public void UpdateTrainerTimeDown(int count, params object[] args)
    {
        string timeText = string.Empty;
        if (count > 0)
        {
            timeText = string.Format(TextManager.GetUIString("FriendPanel_MaState5"), UtilTools.ConvertSecsToHours(count));
        }
        else
        {
            TimerManager.Destroy(this.data.uid + "MADelay");
        }
        this.textLastOnLine.text = timeText;
    }

    /// <summary>
    /// Checks run in order: an already released task shows a message, then an unofficial
    /// relationship (0) shows another. Only then is the task sub-panel opened with the member's uid
    /// and 0. Nothing happens when FriendPanel is not present.
    /// </summary>
    private void OnClickOperateBtn()
    {
        FriendPanel panelScript = UIManager.GetPanelScript<FriendPanel>();
        if (panelScript != null)
        {
            if (this.data.release == 1)
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("MATaskAlreadyRelease"), data.name), true);
                return;
            }
            if (this.data.relationShip == 0)
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("MATaskAlreadyNotOfftical"), data.name), true);
                return;
            }
            panelScript.OpenSubPanel(SubMAPanel.SubPanelType.SubMATask, new object[]
            {
                this.data.uid,
                0
            });
        }
    }

    /// <summary>
    /// Builds the context menu at click time. Apprentice cards offer give-up only while the role
    /// has a master-type task, then kick. Master cards offer betray. The menu is handed this.data
    /// so each entry's callback receives it.
    /// </summary>
    private void OnClickBGBtn()
    {
        if (ObjectManager.mRole != null && this.data != null)
        {
            List<SystemBtnItem> list = new List<SystemBtnItem>();
            if (this.itemType == MasterApprenticeItem.MAItemType.Apprentice)
            {
                List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER);
                if (taskList != null && taskList.Count > 0)
                {
                    list.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_ApprenticeTaskGiveUp"), new SystemBtnItem.CallFunc(this.OnClickGiveUpMATask)));
                }
                list.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_ApprenticeKick"), new SystemBtnItem.CallFunc(this.OnClickBetrayBtn)));
            }
            if (this.itemType == MasterApprenticeItem.MAItemType.Master)
            {
                list.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Betray"), new SystemBtnItem.CallFunc(this.OnClickBetrayBtn)));
            }
            ObjectManager.mRole.ShowMASystemBtnList(this.data, list);
        }
    }

    /// <summary>
    /// Sends a remove request for the uid of the object the menu passes back.
    /// </summary>
    private void OnClickBetrayBtn(object data)
    {
        MAApplyMemberInfo applyInfo = data as MAApplyMemberInfo;
        MessageHandler.OnLogicRemoveMA(applyInfo.uid);
    }

    /// <summary>
    /// Re-reads the master-type task list at click time and gives up the first task in it.
    /// </summary>
    private void OnClickGiveUpMATask(object data)
    {
        List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER);
        if (taskList != null)
        {
            MessageHandler.OnLogicMAGiveUpTask(taskList[0].taskNo);
        }
    }

    private void OnClickAddBtn()
    {
        FriendPanel panelScript = UIManager.GetPanelScript<FriendPanel>();
        if (panelScript != null)
        {
            panelScript.OpenSubPanel(SubMAPanel.SubPanelType.SubMAApplyPanel, new object[]
            {

            });
        }
    }

    public void SetSelected(bool b)
    {
    }

    public void SetRedPoint(bool b)
    {
        this.redPoint.SetActive(b);
    }
}
