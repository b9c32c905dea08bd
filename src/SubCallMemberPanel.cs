/*
 * Lists guild members who can be called into the fight, lets the player select some, and sends the
 * selected names. OnOpen appends OnMsgRespondList and requests the list. The response is parsed
 * into listCallMemeberInfos, and pooled CallMemberItem rows are grown or shrunk to match and then
 * filled. Rows report selection changes through AddToListCallMemeberItems and
 * DelFromListCallMemeberItems, which keep listSelectCallMembers. OnClose returns every row to the
 * pool, nulls the lists and destroys the pool; OnInit recreates any list that is null.
 */
using Client;
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.CampBattle;
using UnityEngine.UI;
using Galletro.Client.Core.Util;
using UnityEngine;

public class SubCallMemberPanel : SubPanelLogic
{
    private Button btnComfirm;
    private Button btnChooseAll;
    private Transform callMemberParent;

    /// <summary>
    /// Tracks the select-all toggle itself; it is not derived from the rows' current selection.
    /// </summary>
    private bool isSelectAll = false;

    private List<GuildCallMemberInfo> listCallMemeberInfos;
    private List<CallMemberItem> listCallMemeberItems;
    private List<GuildCallMemberInfo> listSelectCallMembers;

    override protected void OnInit()
    {
        base.OnInit();

        if (listCallMemeberInfos == null)
            listCallMemeberInfos = new List<GuildCallMemberInfo>();

        if (listCallMemeberItems == null)
            listCallMemeberItems = new List<CallMemberItem>();

        if (listSelectCallMembers == null)
            listSelectCallMembers = new List<GuildCallMemberInfo>();

        btnComfirm = gameObject.FindChild<Button>("Root/BtnComfirm");
        btnChooseAll = gameObject.FindChild<Button>("Root/BtnSelectAll");
        callMemberParent = gameObject.FindChild<Transform>("Root/Scroll View/Viewport/Content");

        BindButton(btnComfirm, OnClickComfirmBtn);
        BindButton(btnChooseAll, OnClickSelectAllBtn);
        BindButton(gameObject.FindChild<Button>("Root/BtnClose"), () => { Hide(); });

        // The template row gets its CallMemberItem and Init before becoming the pool prefab, so
        // popped rows can be read with GetComponent in AddItem.
        GameObject callMemberItemPerfab = gameObject.FindChild("Root/Scroll View/Viewport/CallMemberItem");
        var memberItem = callMemberItemPerfab.AddComponent<CallMemberItem>();
        memberItem.Init();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem, callMemberItemPerfab, false);
    }

    override protected void OnClose()
    {
        base.OnClose();

        ObjectManager.mRole.GCFCallListCallBack.RemoveCalls(OnMsgRespondList);

        if (listCallMemeberItems != null)
        {
            for (int i = 0; i < listCallMemeberItems.Count; i ++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem, listCallMemeberItems[i].gameObject); 
            }

            listCallMemeberItems.Clear();

            listCallMemeberItems = null;
        }

        if (listCallMemeberInfos != null)
        {
            listCallMemeberInfos.Clear();
            listCallMemeberInfos = null;
        }

        if (listSelectCallMembers != null)
        {
            listSelectCallMembers.Clear();
            listSelectCallMembers = null;
        }

        // Destroyed only after every row has been pushed back into it above.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem);
    }

    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (isOpened == false)
            ObjectManager.mRole.GCFCallListCallBack.AppendCalls(OnMsgRespondList);

        MessageHandler.OnLogicRequsetGFCCallGulidMemberList();
    }

    /// <summary>
    /// ModiItemsCount runs first, so the row list has exactly one row per info and index i is valid
    /// for both lists.
    /// </summary>
    private void UpdateCallMemberItems()
    {
        ModiItemsCount();
        for (int i = 0; i < listCallMemeberInfos.Count; i ++)
        {
            listCallMemeberItems[i].Open(listCallMemeberInfos[i], this);
        }
    }

    private void ModiItemsCount()
    {
        // Positive means surplus rows; for example, 5 rows and 3 infos give 2, so DelItem(2),
        // while 2 rows and 6 infos give -4, so AddItem(4).
        int count = listCallMemeberItems.Count - listCallMemeberInfos.Count;
        if (count > 0)
        {
            DelItem(count);
        }
        else if (count < 0)
        {
            AddItem(Mathf.Abs(count));
        }
    }

    private void AddItem(int count)
    {
        for (int i = 0; i < count; i ++ )
        {
            GameObject redPackStateItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem);

            // Parents the popped row under the scroll content before it is shown.
            Extensions.AttachTo(redPackStateItem.transform, callMemberParent); 
            redPackStateItem.SetActive(true);
            listCallMemeberItems.Add(redPackStateItem.GetComponent<CallMemberItem>());
        }
    }

    /// <summary>
    /// Removes rows from the front of the list; the remaining rows are refilled by index
    /// afterwards.
    /// </summary>
    private void DelItem(int count)
    {
        for (int i = 0; i < count; i++ )
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem, listCallMemeberItems[0].gameObject);
            listCallMemeberItems.RemoveAt(0);
        }
    }

    private void OnClickComfirmBtn()
    {
        VarList param = VarList.GetVarList();

        // Nothing is sent when no member is selected; names go into the VarList in selection
        // order, with the count passed separately.
        if (listSelectCallMembers.Count > 0)
        {
            for (int i = 0; i < listSelectCallMembers.Count; i ++)
            {
                param.AddWideStr(listSelectCallMembers[i].Name);
            }

            MessageHandler.OnLogicRequestGFCCallGuildMember(listSelectCallMembers.Count, param);
        }
    }

    private void OnClickSelectAllBtn()
    {
        isSelectAll = !isSelectAll;

        // Only rows that have an info are touched.
        for (int i = 0; i < listCallMemeberInfos.Count; i++)
        {
            listCallMemeberItems[i].SetSelected(isSelectAll);
        }
    }

    private void OnMsgRespondList(params object[] args)
    {
        // Expects exactly two arguments: the VarList and the index where this message's fields
        // begin.
        if (args == null || args.Length != 2)
            return;

        VarList vars = args[0] as VarList;

        if (vars == null)
            return;

        int startIndex = (int)args[1];
        // Each read advances startIndex, so the order below must match the message layout:
        // sub-command, count, then eight fields per member.
        int subCmd = vars.GetInt32(startIndex++);
        if (subCmd == (int)GM_BOARD_REQ_CMD.GM_BOARD_REQ_SUB_LIST)
        {
            listCallMemeberInfos.Clear();
            int memberCount = vars.GetInt32(startIndex++);
            for (int i = 0; i < memberCount; ++i)
            {
                GuildCallMemberInfo info = new GuildCallMemberInfo();

                // id is the member's position in the server list, not in the filtered list.
                info.id = i;
                info.Name = vars.GetWideStr(startIndex++);
                info.GameTimes = vars.GetInt32(startIndex++);
                info.HelpTimes = vars.GetInt32(startIndex++);
                info.sex = vars.GetInt32(startIndex++);
                info.job = vars.GetInt32(startIndex++);
                info.Lv = vars.GetInt32(startIndex++);
                info.GuildJob = vars.GetInt32(startIndex++);
                info.BattleAbility = vars.GetInt32(startIndex++);

                // Members with neither game times nor help times are skipped, but their fields
                // have already been read, so the index stays aligned.
                if (info.GameTimes > 0 || info.HelpTimes > 0)
                {
                    if (!listCallMemeberInfos.Contains(info))
                    {
                        listCallMemeberInfos.Add(info);
                    }
                    else
                    {
                        listCallMemeberInfos[info.id] = info;
                    }
                }
            }

            UpdateCallMemberItems();
        }
    }

    /// <summary>
    /// Keeps a single entry per info by checking Contains before adding.
    /// </summary>
    public void AddToListCallMemeberItems(GuildCallMemberInfo info)
    {
        if (!listSelectCallMembers.Contains(info))
        {
            listSelectCallMembers.Add(info);
        }
    }

    /// <summary>
    /// Removing an info that is not selected leaves the list unchanged.
    /// </summary>
    public void DelFromListCallMemeberItems(GuildCallMemberInfo info)
    {
        if (listSelectCallMembers.Contains(info))
        {
            listSelectCallMembers.Remove(info);
        }
    }
}
