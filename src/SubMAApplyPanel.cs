/*
 * Lists the master or apprentice applicants sent by the server and lets the player publish or
 * cancel their own recruit message. On the first open it subscribes to the role's MA list callback
 * and to the MasterAprtcContent property. Every open reads the master-pupil relation into mFlag,
 * sets the recruit area and titles, and requests the list. When the list arrives,
 * OnMasterListCallBack rebuilds listMaMemberInfos. RefreshUI then resizes the pooled
 * SubMAApplyItem rows to match and reopens each one with mFlag, its info and this panel. Rows call
 * back into DelItem(MAApplyMemberInfo) after a request, and closing unsubscribes, recycles the
 * rows, clears the data and destroys the refresh timer.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System;
using LoginProtocol;
using MapProtocol;
using UILogic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class SubMAApplyPanel : SubPanelLogic
{
    private Text textTitle;
    private Text textListTitle;
    private InputField input;
    private Text textInput;
    private Text textRecruit;
    private Transform itemParent;
    private Button bntRefresh;
    private Text textTimeDown;
    private Text textEmptyTip;

    /// <summary>
    /// Rows and data are paired by index, so ModiItemsCount must make the two lists the same length
    /// before UpdateItemsInfo reopens the rows.
    /// </summary>
    private List<SubMAApplyItem> listMaApplyItems;
    private List<MAApplyMemberInfo> listMaMemberInfos;
    private MasterApprenticeCondition mFlag;

    /// <summary>
    /// Set true only by RefreshRecruitPart when the role has no recruit content, and set false
    /// right after a publish; while it is false, the recruit button cancels instead.
    /// </summary>
    private bool canRecruit = false;    //是否可以继续发布

    protected override void OnInit()
    {
        base.OnInit();
        if (listMaApplyItems == null)
        {
            listMaApplyItems = new List<SubMAApplyItem>();
        }
        if (listMaMemberInfos == null)
        {
            listMaMemberInfos = new List<MAApplyMemberInfo>();
        }

        input = FindChild<InputField>(gameObject, "Root/Bottom/InputArea02");
        // This placeholder shows either the publish prompt or the currently published content.
        textInput = FindChild<Text>(input.gameObject, "Placeholder");
        textRecruit = FindChild<Text>(gameObject, "Root/Bottom/RecruitMasterBtn/Text");
        textTitle = FindChild<Text>(gameObject, "Bg/TitleApprentice");
        textListTitle = FindChild<Text>(gameObject, "Root/Top/Title");
        BindButton(textRecruit.transform.parent.GetComponent<Button>(), OnClickRecuitBtn, ButtonAniType.shake, true, 0, 118);
        itemParent = FindChild<Transform>(gameObject, "Root/Middle/MainScroll/Viewport/Content");
        bntRefresh = FindChild<Button>(gameObject, "Root/Top/RefreshBtn");
        textTimeDown = FindChild<Text>(bntRefresh.gameObject, "TimeDown");
        textEmptyTip = FindChild<Text>(gameObject, "Root/Middle/MainScroll/Viewport/Text_Null");
        BindButton(bntRefresh, OnClickRefreshBtn, ButtonAniType.shake, true, 0, 118);
        // Any open MAPromptApplyPanel is hidden before a new one is created.
        BindButton("NoobApprenticeBtn", delegate
        {
            MAPromptApplyPanel promptPanel = UIManager.GetPanelScript<MAPromptApplyPanel>();
            if (promptPanel != null)
            {
                promptPanel.HideSelf();
            }
            UIManager.CreatePanel<MAPromptApplyPanel>();
        }, ButtonAniType.shake, false);
        // The close button and the background both simply hide the panel.
        BindButton(FindChild<Button>(gameObject, "Bg/ClostBtn"), Hide, ButtonAniType.shake, true, 0, 118);
        BindButton(FindChild<Button>(gameObject, "BG"), Hide, ButtonAniType.shake, true, 0, 118);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (!isOpened)
        {
            RegistServerCallBack();
            RefreshPlayerInfo();
        }

        // mFlag is read on every open, before RefreshMAText and before any row is reopened with
        // it.
        mFlag = ObjectManager.mRole.GetMasterPupilRela();
        //更新徒弟申请招聘 师傅申请的招聘
        RefreshRecruitInfo();
        RefreshMAText();

        //更新申请师傅请求师傅列表
        MessageHandler.OnLogicQueryMAList();
    }

    protected override void OnClose()
    {
        base.OnClose();
        UnRegistServerCallBack();

        if (listMaApplyItems != null)
        {
            if (listMaApplyItems.Count > 0)
            {
                for (int i = 0; i < listMaApplyItems.Count; i++)
                {
                    listMaApplyItems[i].Close();
                }
            }
            // Each closed row pushes itself back into the pool, and the list is emptied so the
            // next open starts from zero rows.
            listMaApplyItems.Clear();
        }

        if (listMaMemberInfos != null)
        {
            listMaMemberInfos.Clear();
        }

        // Stops the refresh countdown started in OnClickRefreshBtn, which uses the same timer
        // name.
        TimerManager.Destroy("SubMAApplyPanelRefreshBtn");
    }

    //更新UI，为整个SubPanel提供接口
    private void RefreshUI()
    {
        // Order matters: UpdateItemsInfo reopens rows only when both counts are equal, so the
        // count is fixed first.
        ModiItemsCount();
        UpdateItemsInfo();
    }

    private void RefreshRecruitInfo()
    {
        // Without a role, the placeholder is cleared and the recruit button is hidden.
        if (ObjectManager.mRole == null)
        {
            BindText(textInput, string.Empty);
            textRecruit.transform.parent.gameObject.SetActive(false);
            return;
        }
        RefreshRecruitPart();
    }

    private void RefreshMAText()
    {
        //发布招收徒弟信息
        if (mFlag == MasterApprenticeCondition.MAY_PUPIL)
        {
            // MAY_PUPIL is tested before the ordered >= NO_MASTER check, so it takes this branch
            // whatever its enum value. Any other flag below NO_MASTER leaves the three texts as
            // they were.
            BindText(textTitle, TextManager.GetUIString("FriendPanel_NoobApprentice"));
            BindText(textListTitle, TextManager.GetUIString("FriendPanel_NoobApprentice1"));
            BindText(textEmptyTip, TextManager.GetUIString("FriendPanel_AApplyEmptyTip"));
        }///发布招收师傅信息
        else if (mFlag >= MasterApprenticeCondition.NO_MASTER)
        {
            BindText(textTitle, TextManager.GetUIString("FriendPanel_MasterLooking"));
            BindText(textListTitle, TextManager.GetUIString("FriendPanel_MasterLooking1"));
            BindText(textEmptyTip, TextManager.GetUIString("FriendPanel_MApplyEmptyTip"));
        }
    }

    /// <summary>
    /// 检查申请列表数量是否同步
    /// </summary>
    private void ModiItemsCount()
    {
        int diff = 0;
        // Example: 5 rows and 3 infos give diff 2, so DelItem(2) closes rows 1 then 0; 2 rows and
        // 4 infos give diff -2, so AddItem(2) adds two rows.
        diff = listMaApplyItems.Count - listMaMemberInfos.Count;
        if (diff > 0)
        {
            DelItem(diff);
        }
        else if (diff < 0)
        {
            AddItem(Mathf.Abs(diff));
        }
    }

    private void AddItem(int count)
    {
        for (int i=0; i<count; i++)
        {
            // New rows are not opened here; UpdateItemsInfo opens them with their data.
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAApplyItem);
            item.transform.AttachTo(itemParent);
            item.SetActive(true);
            listMaApplyItems.Add(item.GetComponent<SubMAApplyItem>());
        }
    }

    private void DelItem(int count)
    {
        // The loop runs from index count - 1 down to 0, so each RemoveAt leaves the lower indexes
        // still to visit in place; the remaining rows are reused with new data.
        for (int i = count - 1; i >= 0; i--)
        {
            listMaApplyItems[i].Close();
            listMaApplyItems.RemoveAt(i);
        }
    }

    private void UpdateItemsInfo()
    {
        // If the counts differ, no row is reopened; the empty tip below is still updated.
        if (listMaMemberInfos.Count == listMaApplyItems.Count)
        {
            for (int i = 0; i < listMaMemberInfos.Count; i++)
            {
                listMaApplyItems[i].Open(mFlag, listMaMemberInfos[i], this);
            }
        }

        //更新提示信息
        textEmptyTip.gameObject.SetActive(listMaMemberInfos != null && listMaMemberInfos.Count == 0 ? true : false);
    }

    private void RefreshRecruitPart()
    {
        //发布什么内容
        string content = string.Empty;
        // An empty MasterAprtcContent means nothing is published: the input is editable and the
        // button publishes. Non-empty content is shown, the input is locked and the button
        // cancels.
        ObjectManager.mRole.mDataObject.QueryPropString("MasterAprtcContent", ref content);
        if (string.IsNullOrEmpty(content))
        {
            //更新发布按钮上的文字
            BindText(textInput, TextManager.GetUIString("FriendPanel_ReleaseRecruit"));
            BindText(textRecruit, TextManager.GetUIString("FriendPanel_ReleaseRecruitOK"));
            input.interactable = true;
            canRecruit = true;
        }
        else
        {
            //更新发布按钮上的文字
            BindText(textInput, content);
            BindText(textRecruit, TextManager.GetUIString("FriendPanel_ReleaseRecruitCancel"));
            // canRecruit is left unchanged here; it starts false and is cleared after a publish,
            // so the button acts as cancel.
            input.interactable = false;
        }
    }

    //设置自己的信息
    private void RefreshPlayerInfo()
    {
        // The player's own row at the bottom is filled once, on the first open, and hidden when
        // there is no role.
        GameObject playerInfo = FindChild(gameObject, "Root/Bottom/MALifeItem");
        if (ObjectManager.mRole == null)
        {
            playerInfo.SetActive(false);
            return;
        }

        playerInfo.SetActive(true);
        var headSprite = UtilTools.GetSpriteName(ObjectManager.mRole.job, ObjectManager.mRole.sex);
        if (!string.IsNullOrEmpty(headSprite)) FindChild<UGUISprite>(playerInfo, "HeadIcon/headBg/icon").spriteName = headSprite;

        Text playerLevel = FindChild<Text>(playerInfo, "HeadIcon/headBg/Level");
        if (playerLevel != null)
        {
            UIHelp.ShowLevel(playerLevel,false,string.Empty);
        }

        Transform jobTrans = FindChild<Transform>(playerInfo, "Name/Job");
        // Uses the same job-to-child mapping as the apply rows.
        jobTrans.GetChild(0).gameObject.SetActive(ObjectManager.mRole.job == 2);
        jobTrans.GetChild(1).gameObject.SetActive(ObjectManager.mRole.job == 1);
        jobTrans.GetChild(2).gameObject.SetActive(ObjectManager.mRole.job == 3);

        Text playerName = FindChild<Text>(playerInfo, "Name/Name");
        BindText(playerName, ObjectManager.mRole.Name);
    }

    private void OnClickRecuitBtn()
    {
        if (canRecruit)
        {
            //发布
            string inputContent = string.Empty;
            // With empty input, only the tip shows and canRecruit stays true, so the player can
            // type and try again.
            if (string.IsNullOrEmpty(input.text))
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanel_ReleaseRecruitTip"), true);
            }
            else
            {
                inputContent = input.text;

                MessageHandler.OnLogicMAComfirmRecurit(inputContent);
                SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanel_MAApplyR"),true);
                // Cleared without waiting for the server; the later MasterAprtcContent change runs
                // RefreshRecruitPart to update the texts.
                canRecruit = false;
            }
        }
        else
        {
            //取消
            MessageHandler.OnLogicMACancelRecurit();
            // canRecruit is not set here; RefreshRecruitPart sets it true once the bound content
            // becomes empty.
            SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanel_MAApplyC"), true);
        }
    }

    private void OnClickRefreshBtn()
    {
        // Starts the named countdown with a count of 10 and disables the button.
        // UpdateRefreshBtnTimeDown shows each count in parentheses, for example "(3)", and
        // re-enables the button at 0.
        TimerManager.AddTimerCount("SubMAApplyPanelRefreshBtn", 10, UpdateRefreshBtnTimeDown);
        textTimeDown.gameObject.SetActive(true);
        bntRefresh.interactable = false;
        MessageHandler.OnLogicQueryMAList();
    }

    private void UpdateRefreshBtnTimeDown(int count, params object[] args)
    {
        BindText(textTimeDown, "(" + count + ")");
        if (count <= 0)
        {
            bntRefresh.interactable = true;
            textTimeDown.gameObject.SetActive(false);
        }
    }

    //注册服务器回调
    private void RegistServerCallBack()
    {
        if (ObjectManager.mRole == null) return;

        ObjectManager.mRole.OnMAListCallBack.AppendCalls(OnMasterListCallBack);
        // Any change to the property reruns RefreshRecruitPart through OnMasterAprtcContentChange.
        BindPropManager.BindProp(ObjectManager.mRole, "MasterAprtcContent", OnMasterAprtcContentChange, true);
    }

    private void UnRegistServerCallBack()
    {
        if (ObjectManager.mRole == null) return;

        ObjectManager.mRole.OnMAListCallBack.RemoveCalls(OnMasterListCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MasterAprtcContent", OnMasterAprtcContentChange);
    }

    //回调
    private void OnMasterListCallBack(params object[] args)
    {
        // Expects exactly a VarList and a start index; anything else is ignored and the list stays
        // as it was.
        if (args == null || args.Length != 2) return;

        VarList args0 = args[0] as VarList;
        if (args0 == null) return;

        // Layout: a count, then six fields per entry in the order uid, name, sex, job, lv,
        // content. Example: a start index of 0 with a count of 2 reads entries from positions 1–6
        // and 7–12.
        int index = (int)args[1];
        //徒弟包含师傅申请信息
        int count = args0.GetInt32(index++);
        //师傅列表需要先清空列表
        listMaMemberInfos.Clear();
        for (int i = 0; i < count; i++)
        {
            MAApplyMemberInfo info = new MAApplyMemberInfo();
            info.uid = args0.GetString(index++);
            info.name = args0.GetWideStr(index++);
            info.sex = args0.GetInt32(index++);
            info.job = args0.GetInt32(index++);
            info.lv = args0.GetInt32(index++);
            info.content = args0.GetWideStr(index++);
            listMaMemberInfos.Add(info);
        }

        RefreshUI();
    }

    //文本框编辑回调
    private void OnMasterAprtcContentChange(IGameSceneObject go)
    {
        if (ObjectManager.mRole == null)return;

        RefreshRecruitPart();
    }

    public void DelItem(MAApplyMemberInfo data)
    {
        if (listMaMemberInfos == null) return;

        // Only the first entry whose uid matches is removed; RefreshUI then drops one row and
        // reopens the rest.
        for (int i = 0; i < listMaMemberInfos.Count; i++)
        {
            if (listMaMemberInfos[i].uid == data.uid)
            {
                listMaMemberInfos.RemoveAt(i);
                break;
            }
        }

        //刷新
        RefreshUI();
    }
}
