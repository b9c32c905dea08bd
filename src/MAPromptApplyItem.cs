/*
 * Shows one row of a master–apprentice prompt list. OnOpen takes a single OpenParams holding the
 * mode and the member data, and RefreshUI wires the buttons for that mode, then fills in the head
 * icon, name, level and job marker. In Apply mode, accept and refuse send OnLogicAgreeMAApply with
 * true or false for the member's uid, and tapping the row itself opens the member's action list.
 * In TaskShare mode only the accept button is shown, and it sends OnLogicMAAgreeTaskApply.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAPromptApplyItem : SubPanelLogic
{
    /// <summary>
    /// Carries everything one row needs; the caller passes a single instance as the only argument
    /// of OnOpen.
    /// </summary>
    public class OpenParams
    {
        public MAPromptApplyPanel.OpenType openType = MAPromptApplyPanel.OpenType.None;
        public MasterApprenticeCondition flag;
        public MAApplyMemberInfo data;

        public OpenParams(MasterApprenticeCondition flag, MAApplyMemberInfo data, MAPromptApplyPanel.OpenType openType)
        {
            this.flag = flag;
            this.data = data;
            this.openType = openType;
        }
    }

    #region UI Property
    Text textName;
    UGUISprite imageHead;
    Text textLevel;
    GameObject job1;
    GameObject job2;
    GameObject job3;


    Button btnApprentice;
    Button btnRefuseRequest;
    #endregion

    OpenParams openParams;


    protected override void OnInit()
    {
        base.OnInit();

        textName = gameObject.FindChild<Text>("Name/Name");
        job1 = gameObject.FindChild("Name/Job1");
        job2 = gameObject.FindChild("Name/Job2");
        job3 = gameObject.FindChild("Name/Job3");

        imageHead = gameObject.FindChild<UGUISprite>("HeadIcon/headBg/icon");
        textLevel = gameObject.FindChild<Text>("HeadIcon/headBg/Level");

        btnApprentice = gameObject.FindChild<Button>("ApprenticeBtn");
        btnRefuseRequest = gameObject.FindChild<Button>("RefuseRequestBtn");
    }


    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Init runs while the row is not yet opened, so the child lookups in OnInit are done
        // before RefreshUI reads those fields.
        if (!isOpened)
        {
            Init();
        }

        // Any argument count other than exactly one logs, hides the row and returns, leaving
        // openParams as it was.
        if (args.Length != 1)
        {
            Module.Log.LogSystem.Log("MAPromptApplyItem OpenParam Error");
            Hide();
            return;
        }

        openParams = (OpenParams)args[0];

        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }



    void RefreshUI()
    {
        if (openParams != null && openParams.openType == MAPromptApplyPanel.OpenType.Apply)
        {
            // Apply mode binds three targets: accept, refuse, and the row's own Button with no
            // press animation.
            btnRefuseRequest.gameObject.SetActive(true);

            BindButton(btnApprentice, OnClickAcceptBtn);
            BindButton(btnRefuseRequest, OnClickRefuseBtn);
            BindButton(gameObject.GetComponent<Button>(), OnClickBGBtn, UIBase.ButtonAniType.none);
        }
        else if (openParams != null && openParams.openType == MAPromptApplyPanel.OpenType.TaskShare)
        {
            btnRefuseRequest.gameObject.SetActive(false);
            BindButton(btnApprentice, OnClickAcceptTaskBtn);
            // The row's background click listeners are cleared, so tapping the row does nothing in
            // task-share mode.
            gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

            // data is replaced by the locally stored record looked up by the member's name, and
            // every field shown below is read from that record.
            openParams.data = ObjectManager.mRole.masterApprenticeReccord.GetMALocalItem(openParams.data.name);         
        }
        else if (openParams != null && openParams.openType == MAPromptApplyPanel.OpenType.TaskApply)
        {
        }

       
        string spriteName = UtilTools.GetSpriteName(openParams.data.job, openParams.data.sex);
        // An empty sprite name leaves the previous head sprite in place.
        if (!string.IsNullOrEmpty(spriteName))
        {
            imageHead.spriteName = spriteName;
        }
        BindText(textName, openParams.data.name);
        UIHelp.ShowOtherLevel(textLevel, openParams.data.lv);


        // One marker is shown for job values 1 to 3 (job 2 shows Job1, job 1 shows Job2, job 3
        // shows Job3); any other value hides all three.
        job1.SetActive(openParams.data.job == 2);
        job2.SetActive(openParams.data.job == 1);
        job3.SetActive(openParams.data.job == 3);
     
    }

    void OnClickAcceptBtn()
    {
        if (openParams != null && openParams.data != null)
        {
            MessageHandler.OnLogicAgreeMAApply(openParams.data.uid, true);
        }
    }

    void OnClickRefuseBtn()
    {
        if (openParams != null && openParams.data != null)
        {
            MessageHandler.OnLogicAgreeMAApply(openParams.data.uid, false);
        }
    }

    void OnClickAcceptTaskBtn()
    {
        MessageHandler.OnLogicMAAgreeTaskApply(openParams.data.uid);
    }

    void OnClickBGBtn()
    {
        // Opens the member's action list through the role; the tap is ignored while the params,
        // the role or the data is missing.
        if (openParams != null && ObjectManager.mRole != null && openParams.data != null)
        {
            ObjectManager.mRole.ShowMASystemBtnList(openParams.data);
        }
    }
}
