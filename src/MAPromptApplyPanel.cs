/*
 * Lists pending mentorship applications or task share requests from the server and lets the player
 * handle them one row at a time. OnOpen reads the open type, registers server callbacks for that
 * type, sets the title and asks the server for the list. The callbacks rebuild listMaMemberInfos
 * from a VarList reply and redraw a looping scroll whose rows come from a prefab pool created in
 * OnInit. OnClose unregisters the callbacks, clears the lists and destroys that pool. Registration
 * and unregistration both branch on curType, so curType must stay unchanged between OnOpen and
 * OnClose.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;

public class MAPromptApplyPanel : PanelLogic
{
    /// <summary>
    /// Passed boxed as the single open argument. Apply and TaskShare each register callbacks and
    /// request data. TaskApply only sets a title. None is the value before the first open.
    /// </summary>
    public enum OpenType
    {
        Apply = 0,
        TaskShare = 1,
        TaskApply = 2,
        None = 3
    }

    private Text textTitle;
    private LoopScrollRect loopScrollRect;
    private List<MAApplyMemberInfo> listMaMemberInfos;
    private List<MAPromptApplyItem> listPrpmptApplyItems;

    /// <summary>
    /// Decides which server callbacks are attached and what mode each row is opened in.
    /// </summary>
    private MAPromptApplyPanel.OpenType curType = MAPromptApplyPanel.OpenType.None;
    /// <summary>
    /// Relationship state read in OnOpen for Apply only. It selects the title, the reaction to an
    /// accept or refuse reply and the flag given to each row.
    /// </summary>
    private MasterApprenticeCondition mFlag;

    public MAPromptApplyPanel(string name) : base("MAPromptApplyPanel")
    {
    }

    /// <summary>
    /// Lists are created only when missing, so a second init keeps existing instances. CreatePools
    /// runs here, before any reply can call RefreshUI, which pops rows from that pool.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        if (this.listMaMemberInfos == null)
        {
            this.listMaMemberInfos = new List<MAApplyMemberInfo>();
        }
        if (this.listPrpmptApplyItems == null)
        {
            this.listPrpmptApplyItems = new List<MAPromptApplyItem>();
        }
        this.CreatePools();
        this.textTitle = base.gameObject.FindChild<Text>("Root/MasterLooking/All/Title");
        this.loopScrollRect = base.gameObject.FindChild<LoopScrollRect>("Root/MasterLooking/All/MainScroll");
        this.BindButton("CloseBtn", new UnityEngine.Events.UnityAction(this.HideSelf), UIBase.ButtonAniType.shake, false, false, 118);
    }

    /// <summary>
    /// Expects exactly one argument holding an OpenType as a boxed int. A different count logs and
    /// hides the panel. A non-int argument makes the cast throw.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (args.Length != 1)
        {
            LogSystem.Log(new object[]
            {
                "MAPromptApplyPanel OpenParam Error"
            });
            this.HideSelf();
            return;
        }
        this.curType = (MAPromptApplyPanel.OpenType)((int)args[0]);
        // Must run after curType is set, since it attaches different handlers per type. TaskApply
        // and None attach nothing.
        this.RegistServerCallBack();
        if (this.curType == MAPromptApplyPanel.OpenType.Apply)
        {
            this.mFlag = ObjectManager.mRole.GetMasterPupilRela();
            // Any flag other than MAY_PUPIL, TEACHER or NO_TEACHER leaves the title untouched but
            // still requests the list.
            if (this.mFlag == MasterApprenticeCondition.MAY_PUPIL)
            {
                this.BindText(this.textTitle, TextManager.GetUIString("FriendPanel_MasterLooking"));
            }
            else if (this.mFlag == MasterApprenticeCondition.TEACHER || this.mFlag == MasterApprenticeCondition.NO_TEACHER)
            {
                this.BindText(this.textTitle, TextManager.GetUIString("FriendPanel_NoobApprentice"));
            }
            MessageHandler.OnLogicMAApplyList();
            return;
        }
        if (this.curType == MAPromptApplyPanel.OpenType.TaskShare)
        {
            this.BindText(this.textTitle, TextManager.GetUIString("FriendPanel_MasterTask"));
            MessageHandler.OnLogicMATaskApplyList();
            return;
        }
        if (this.curType == MAPromptApplyPanel.OpenType.TaskApply)
        {
            this.BindText(this.textTitle, TextManager.GetUIString("FriendPanel_TeamTask"));
            return;
        }
    }

    /// <summary>
    /// Unregistering first keeps late server replies from reaching handlers that refresh a cleared
    /// list and a destroyed pool.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        this.UnRegistServerCallBack();
        if (this.listPrpmptApplyItems != null)
        {
            if (this.listPrpmptApplyItems.Count > 0)
            {
                for (int i = 0; i < this.listPrpmptApplyItems.Count; i++)
                {
                    this.listPrpmptApplyItems[i].Close();
                }
            }
            this.listPrpmptApplyItems.Clear();
        }
        if (this.listMaMemberInfos != null)
        {
            this.listMaMemberInfos.Clear();
        }
        this.ClearPools();
    }

    /// <summary>
    /// The MAPromptApplyItem component is added and initialised on the template child before it is
    /// registered as the pool prefab. RefreshItem looks that component up on every popped row.
    /// </summary>
    private void CreatePools()
    {
        GameObject itemObject = base.gameObject.FindChild("MasterItem");
        MAPromptApplyItem applyItem = itemObject.AddComponent<MAPromptApplyItem>();
        applyItem.Init();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SocialMAPromptApplyItem, itemObject, false);
    }

    private void ClearPools()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SocialMAPromptApplyItem);
    }

    /// <summary>
    /// A null list hides the panel instead of drawing. Otherwise the scroll is cleared and
    /// restarted with the current count. RefreshItem fills each row, the first delegate returns
    /// scrolled-out rows to the pool and the second pops new ones.
    /// </summary>
    private void RefreshUI()
    {
        if (this.listMaMemberInfos == null)
        {
            this.HideSelf();
            return;
        }
        LoopScrollManager.Clear(this.loopScrollRect);
        LoopScrollManager.Start(this.loopScrollRect, this.listMaMemberInfos.Count, new LoopScrollManager.LoopScrollCallBack(this.RefreshItem), delegate (Transform item, int index)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAPromptApplyItem, item.gameObject);
        }, () => PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAPromptApplyItem), null);
    }

    /// <summary>
    /// Only Apply rows receive the real relationship flag. TaskShare and TaskApply rows get
    /// MasterApprenticeCondition.NULL, because mFlag is never read for those types.
    /// </summary>
    private void RefreshItem(GameObject item, int index, bool bRefresh)
    {
        if (curType == MAPromptApplyPanel.OpenType.Apply)
        {
            item.GetComponent<MAPromptApplyItem>().Open(new object[]
            {
                new MAPromptApplyItem.OpenParams(mFlag, this.listMaMemberInfos[index], this.curType)
            });
            return;
        }
        item.GetComponent<MAPromptApplyItem>().Open(new object[]
        {
            new MAPromptApplyItem.OpenParams(MasterApprenticeCondition.NULL, this.listMaMemberInfos[index], this.curType)
        });
    }

    /// <summary>
    /// A missing role skips registration. UnRegistServerCallBack makes the same check, so the two
    /// stay paired.
    /// </summary>
    private void RegistServerCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        if (curType == MAPromptApplyPanel.OpenType.Apply)
        {
            ObjectManager.mRole.OnMAApplyListOrPromptCallBack.AppendCalls(this.OnMAApplyListOrPromptCallBack);
            ObjectManager.mRole.OnMAReciveCallBack.AppendCalls(this.OnAgreeOrRefuseApply);
            return;
        }
        if (curType == MAPromptApplyPanel.OpenType.TaskShare)
        {
            ObjectManager.mRole.OnSynchTaskListOrPrompyCallBack.AppendCalls(this.OnPupilSynchTaskList);
            ObjectManager.mRole.OnMasterAgreeTaskCallBack.AppendCalls(this.OnAgreeTask);
            return;
        }
    }

    private void UnRegistServerCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        if (curType == MAPromptApplyPanel.OpenType.Apply)
        {
            ObjectManager.mRole.OnMAApplyListOrPromptCallBack.RemoveCalls(this.OnMAApplyListOrPromptCallBack);
            ObjectManager.mRole.OnMAReciveCallBack.RemoveCalls(this.OnAgreeOrRefuseApply);
            return;
        }
        if (curType == MAPromptApplyPanel.OpenType.TaskShare)
        {
            ObjectManager.mRole.OnSynchTaskListOrPrompyCallBack.RemoveCalls(this.OnPupilSynchTaskList);
            ObjectManager.mRole.OnMasterAgreeTaskCallBack.RemoveCalls(this.OnAgreeTask);
            return;
        }
    }

    /// <summary>
    /// args[0] is the VarList and args[1] the position where this reply's data starts. Reading
    /// order is a member count, then eight fields per member. Example: start 3 and count 2 read the
    /// count at 3, the first member from 4 to 11 and the second from 12 to 19. The list is
    /// replaced, not appended to.
    /// </summary>
    private void OnMAApplyListOrPromptCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList varList = args[0] as VarList;
        if (varList == null)
            return;
        int index = (int)args[1];
        int count = varList.GetInt32(index++, 0);
        this.listMaMemberInfos.Clear();
        for (int i = 0; i < count; i++)
        {
            MAApplyMemberInfo info = new MAApplyMemberInfo();
            info.uid = varList.GetString(index++, string.Empty);
            info.name = varList.GetWideStr(index++, string.Empty);
            info.lv = varList.GetInt32(index++, 0);
            info.nation = varList.GetInt32(index++, 0);
            info.job = varList.GetInt32(index++, 0);
            info.sex = varList.GetInt32(index++, 0);
            info.fight = varList.GetInt32(index++, 0);
            info.guildName = varList.GetWideStr(index++, string.Empty);
            this.listMaMemberInfos.Add(info);
        }
        this.RefreshUI();
    }

    /// <summary>
    /// Reads a result code, the uid of the application handled and a state. Each branch below may
    /// clear a fast button on the main panel and hide this panel. The uid's row is then removed in
    /// every case where a uid was sent, including after hiding.
    /// </summary>
    private void OnAgreeOrRefuseApply(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList varList = args[0] as VarList;
        if (varList == null)
            return;
        int index = (int)args[1];
        int result = varList.GetInt32(index++, 0);
        string uid = varList.GetString(index++, string.Empty);
        int state = varList.GetInt32(index++, 0);
        if (mFlag == MasterApprenticeCondition.MAY_PUPIL)
        {
            // For a prospective pupil, a zero result alone closes the flow.
            if (result == 0)
            {
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (mainPanel != null)
                {
                    mainPanel.SetFastBtnState("Apprentice", false);
                }
                this.HideSelf();
            }
        }
        else if (mFlag == MasterApprenticeCondition.TEACHER || mFlag == MasterApprenticeCondition.NO_TEACHER || mFlag == MasterApprenticeCondition.MAY_TEACHER)
        {
            // For the teacher-side flags, either a zero state or a zero result closes the flow.
            if (state == 0 || result == 0)
            {
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (mainPanel != null)
                {
                    mainPanel.SetFastBtnState("Master", false);
                }
                this.HideSelf();
            }
        }
        if (!string.IsNullOrEmpty(uid))
        {
            this.DelItem(uid);
        }
    }

    /// <summary>
    /// A zero result leaves the current list as it is. Otherwise members are read as triples until
    /// the end of the VarList: uid, name and one skipped value. Example: start 1 and GetCount 8
    /// read the result at 1, members at 2–3 and 5–6, and skip 4 and 7.
    /// </summary>
    private void OnPupilSynchTaskList(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList varList = args[0] as VarList;
        if (varList == null)
            return;
        int index = (int)args[1];
        int result = varList.GetInt32(index++, 0);
        if (result == 0)
        {
            return;
        }
        int count = varList.GetCount();
        this.listMaMemberInfos.Clear();
        while (index < count)
        {
            MAApplyMemberInfo info = new MAApplyMemberInfo();
            info.uid = varList.GetString(index++, string.Empty);
            info.name = varList.GetWideStr(index++, string.Empty);
            index++;
            this.listMaMemberInfos.Add(info);
        }
        this.RefreshUI();
    }

    /// <summary>
    /// When the result is zero, a task state of 1 only turns off the MATask fast button and keeps
    /// the row. Any other state removes the row for the returned uid. A non-zero result turns off
    /// the button and hides the panel.
    /// </summary>
    private void OnAgreeTask(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList varList = args[0] as VarList;
        if (varList == null)
            return;
        int index = (int)args[1];
        int result = varList.GetInt32(index++, 0);
        if (result == 0)
        {
            int taskState = varList.GetInt32(index++, 0);
            string uid = varList.GetString(index++, string.Empty);
            if (taskState == 1)
            {
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (mainPanel != null)
                {
                    mainPanel.SetFastBtnState("MATask", false);
                }
                return;
            }
            this.DelItem(uid);
            return;
        }
        else
        {
            PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (mainPanel != null)
            {
                mainPanel.SetFastBtnState("MATask", false);
            }
            this.HideSelf();
            return;
        }
    }

    /// <summary>
    /// Removes only the first row whose uid matches. The scroll is redrawn even when nothing
    /// matched.
    /// </summary>
    public void DelItem(string uid)
    {
        if (this.listMaMemberInfos == null)
        {
            return;
        }
        for (int i = 0; i < this.listMaMemberInfos.Count; i++)
        {
            if (this.listMaMemberInfos[i].uid == uid)
            {
                this.listMaMemberInfos.RemoveAt(i);
                break;
            }
        }
        this.RefreshUI();
    }
}
