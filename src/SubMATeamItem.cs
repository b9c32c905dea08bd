/*
 * Renders one master or apprentice row of the team list from the member and fight records passed
 * to Open, and keeps its pooled prefab in step with them. OnOpen stores the data and calls
 * RefreshUI, which sets the title, the state icons, the head and job icons, and the operate
 * button. The button either requests a test, counts down until a running test ends, or offers to
 * claim its reward. The countdown timer is keyed by member name, so RefreshUI, the expiry tick and
 * OnClose all reach the same timer. OnClose returns the object to the pool it was popped from.
 */
using Common.FunctionSwitch;
using Common.ServerConfig;
using UnityEngine;
using UnityEngine.UI;
using Common.Structs;
using Galletro.Framework;

public class SubMATeamItem : SubPanelLogic
{
    #region 成员变量
    /// <summary>
    /// Timer key prefix; the member name is appended so each row owns its own countdown timer.
    /// </summary>
    const string SUBMATEAMITEMTESTING = "SubMATeamItemTesting";
    Text textTitle;
    GameObject selectGo;
    UGUISprite imageHead;
    Text textLevel;
    Transform jobGo;
    Text textName;
    Transform stateGo;
    Button btnOperate;
    Text textBtn;
    GameObject redPoint;

    /// <summary>
    /// Master's name, read only on the first open and compared with member and fight names to tell
    /// the master row apart.
    /// </summary>
    string masterName = string.Empty;
    MAMemberInfoItem memberData;
    MAFightRecordItem fightData;
    /// <summary>
    /// Slot index from the owning panel: -1 is the master slot, 0 and up number the apprentices in
    /// list order.
    /// </summary>
    int index;
    /// <summary>
    /// Seconds left in a running test, shown and decremented once per timer tick.
    /// </summary>
    int timeDown;
    #endregion

    #region 系统函数
    protected override void OnInit()
    {
        base.OnInit();
        selectGo = gameObject.FindChild("SelectedBg");
        textTitle = gameObject.FindChild<Text>("Title/text");
        imageHead = gameObject.FindChild<UGUISprite>("HeadIcon/headBg/icon");
        textLevel = gameObject.FindChild<Text>("HeadIcon/headBg/Level");
        jobGo = gameObject.FindChild<Transform>("Name/Job");
        textName = gameObject.FindChild<Text>("Name/Name");
        stateGo = gameObject.FindChild<Transform>("State");
        btnOperate = gameObject.FindChild<Button>("Operation/ApprenticeBtn");
        textBtn = btnOperate.gameObject.FindChild<Text>("Text");
        redPoint = gameObject.gameObject.FindChild("Operation/RedPoint");
        // Clicking the row itself shows the role's master-apprentice action list for this member,
        // once data has been set.
        BindButton(gameObject.GetComponent<Button>(), () =>
        {
            if (ObjectManager.mRole != null && memberData != null)
                ObjectManager.mRole.ShowMASystemBtnList(memberData);
        }, UIBase.ButtonAniType.none);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (!isOpened)
            Init();

        // Open needs exactly member data, fight record and index; otherwise the row is hidden and
        // left unrendered.
        if (args.Length != 3)
        {
            LogSystem.Log("SubMALifeItem OpenParam Error");
            Hide();
            return;
        }

        if (!isOpened)
        {
            masterName = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
        }
        memberData = args[0] as MAMemberInfoItem;
        fightData = args[1] as MAFightRecordItem;
        // A non-int third argument throws here, since the cast is unboxing.
        index = (int)args[2];

        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        TimerManager.Destroy(SUBMATEAMITEMTESTING + memberData.name);
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMATeamItem,gameObject);
    }

    #endregion

    #region 业务逻辑
    void RefreshUI()
    {
        // Master slot: child 2 of State shows only when relationShip is not 2, and children 1 and
        // 3 stay hidden.
        if (index == -1)
        {
            BindText(textTitle, TextManager.GetUIString("FriendPanel_MyMaster"));
            stateGo.GetChild(3).gameObject.SetActive(false);
            stateGo.GetChild(1).gameObject.SetActive(false);
            stateGo.GetChild(2).gameObject.SetActive(memberData.relationShip != 2);
        }
        else
        {
            // Apprentice titles are looked up by appending the index, so index 0 reads the key
            // "FriendPanel_Apprentice0".
            BindText(textTitle, TextManager.GetUIString("FriendPanel_Apprentice" + index));
            stateGo.GetChild(2).gameObject.SetActive(false);
            if (memberData.relationShip != 2)
            {
                // Level must be strictly above GraduationMinLevel (0 if unparsable): with a
                // setting of 40, level 41 shows child 3 and level 40 shows child 1.
                if (memberData.lv > UtilTools.IntParse(GameConfigManager.GetConfigDataById("GraduationMinLevel"), 0))
                {
                    stateGo.GetChild(3).gameObject.SetActive(true);
                    stateGo.GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    stateGo.GetChild(3).gameObject.SetActive(false);
                    stateGo.GetChild(1).gameObject.SetActive(true);
                }
            }
            else
            {
                stateGo.GetChild(3).gameObject.SetActive(false);
                stateGo.GetChild(1).gameObject.SetActive(false);
            }
        }
        // Child 0 of State is shown exactly when relationShip is 2, in both master and apprentice
        // rows.
        stateGo.GetChild(0).gameObject.SetActive(memberData.relationShip == 2);

        string spriteName = UtilTools.GetSpriteName(memberData.job, memberData.sex);
        if (!string.IsNullOrEmpty(spriteName))
            imageHead.spriteName = spriteName;
        UIHelp.ShowOtherLevel(textLevel, memberData.lv);
        // Job 2 lights child 0, job 1 lights child 1 and job 3 lights child 2; any other job
        // leaves all three hidden.
        jobGo.GetChild(0).gameObject.SetActive(memberData.job == 2);
        jobGo.GetChild(1).gameObject.SetActive(memberData.job == 1);
        jobGo.GetChild(2).gameObject.SetActive(memberData.job == 3);
        BindText(textName, memberData.name);

        // With a fight record the button reflects that test; without one it offers a new test only
        // when relationShip is 2 and the row is not the master.
        if (fightData != null)
        {
            if (fightData.apprenticeName == masterName)
            {
                btnOperate.gameObject.SetActive(true);
                RefreshBtnState();
            }
            else
            {
                btnOperate.gameObject.SetActive(true);
                // Remaining time is the test end time minus the current total seconds, so an end
                // 90 seconds ahead starts the countdown at 90.
                long time = fightData.testEndTime - UtilTools.GetTotleSeconds();
                if (time > 0)
                {
                    timeDown = (int)time;
                    TimerManager.AddTimerRepeat(SUBMATEAMITEMTESTING + memberData.name, 1, UpdateTestingTimeDown);
                    // Ticks once at once so the label shows the time before the first timer
                    // callback.
                    UpdateTestingTimeDown();
                    btnOperate.interactable = false;
                }
                else
                {
                    RefreshBtnState();
                }
            }
        }
        else if (memberData.relationShip == 2)
        {
            if (memberData.name == masterName)
            {
                btnOperate.gameObject.SetActive(false);
            }
            else
            {
                BindText(textBtn, TextManager.GetUIString("FriendPanel_Test"));
                btnOperate.gameObject.SetActive(true);
                btnOperate.interactable = true;
                BindButton(btnOperate, OnClickTestBtn);
            }
        }
        else
        {
            btnOperate.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Offers the reward claim while bGetAward is the protocol's false value; otherwise shows the
    /// claimed label with the button disabled.
    /// </summary>
    void RefreshBtnState()
    {
        if (fightData.bGetAward == (int)MasterApprenticeProtoBProtoType.B_PROTO_TYPE_FALSE)
        {
            BindText(textBtn, TextManager.GetUIString("FriendPanel_GetTestAward"));
            btnOperate.interactable = true;
            BindButton(btnOperate, OnClickGetAwardBtn);
        }
        else
        {
            BindText(textBtn, TextManager.GetUIString("WantedPanel_Get1"));
            btnOperate.interactable = false;
        }
    }

    /// <summary>
    /// Label shows timeDown before the check, so the last tick renders -1 and then fetches the
    /// fight record again and redraws the row, which now takes the reward branch.
    /// </summary>
    void UpdateTestingTimeDown(params object[] args)
    {
        BindText(textBtn, UtilTools.ConvertSecsToHours(timeDown));
        if (timeDown < 0)
        {
            TimerManager.Destroy(SUBMATEAMITEMTESTING + memberData.name);
            fightData = ObjectManager.mRole.masterApprenticeFightReccord.GetFightRecordItemByName(memberData.name);
            RefreshUI();
        }
        timeDown--;
    }

    void OnClickTestBtn()
    {
        MessageHandler.OnLogicMARequestFight(memberData.name);
    }

    void OnClickGetAwardBtn()
    {
        MessageHandler.OnLogicMARequestGetAward(memberData.name);
    }

    #endregion

    #region 外部接口
    /// <summary>
    /// Toggles the selection background child.
    /// </summary>
    public void SetSelected(bool b)
    {
        selectGo.SetActive(b);
    }

    /// <summary>
    /// Red point is optional in the prefab, so a missing child is ignored.
    /// </summary>
    public void ShowRedPoint(bool b)
    {
        if (redPoint != null)
        {
            redPoint.SetActive(b);
        }
    }

    #endregion
}
