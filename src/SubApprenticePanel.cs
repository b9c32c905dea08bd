/*
 * Shows the player's apprentices in a fixed row of three pooled MasterApprenticeItem widgets and
 * keeps them in step with the role's master-apprentice record. If the item pool is missing, the
 * panel hides at once. Otherwise, on the first open it registers record add, remove and update
 * handlers plus a task record handler, pops three items and fills them through RefreshUI. Each
 * matching event fills them again. RefreshUI also recomputes count, which decides whether the
 * one-key button or the tip is shown and what the button passes on. Closing unregisters the
 * handlers and closes every item.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using LoginProtocol;

public class SubApprenticePanel : SubPanelLogic
{
    /// <summary>
    /// Fixed slot count: RefreshUI indexes listApprenticeItems from 0 to 2, so
    /// GenerateApprenticeItems must have added this many items first.
    /// </summary>
    private const int MAXAPPRENTICECOUNT = 3;
    private Transform apprenticeItemParent;
    private Button btnOneKey;
    private GameObject tipGo;

    private Vector2 orgLeftVec2;
    private Vector3 orgRightVec2;

    private List<MasterApprenticeItem> listApprenticeItems;

    /// <summary>
    /// Recomputed by every RefreshUI as the number of shown members with release != 1 and
    /// relationShip == 1; the one-key button passes it as the third argument when opening the
    /// SubMATask sub panel.
    /// </summary>
    private int count;
    private bool bSync = false;
    
    protected override void OnInit()
    {
        base.OnInit();
        if (listApprenticeItems == null)
        {
            listApprenticeItems = new List<MasterApprenticeItem>();
        }
        apprenticeItemParent = FindChild<Transform>(gameObject, "Viewport/Content");
        btnOneKey = FindChild<Button>(gameObject, "OneKeyBtn");
        tipGo = this.FindChild(gameObject, "Tip");

        // The handler reads count at click time, so it uses the result of the latest RefreshUI.
        BindButton(btnOneKey, delegate
        {
            if (count > 0)
                UIManager.GetPanelScript<FriendPanel>().OpenSubPanel(SubMAPanel.SubPanelType.SubMATask, string.Empty, count);
            else
                SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanel_NoneAppFit"), true);
        }, UIBase.ButtonAniType.shake, true, 0, 118);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
		
		// Without this pool, GenerateApprenticeItems could not pop items, so the panel hides
		// before registering any callback.
		if(!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SocialMAItem))
		{
			Hide();
			return;
		}
	
        // Setup runs only while isOpened is false, so a repeated OnOpen does not add another three
        // items or register the handlers twice.
        if (!isOpened)
        {
            RegistServerCallBack();
            GenerateApprenticeItems();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Unregistering comes first, so no record event can call RefreshUI while the items are
        // being closed.
        UnRegistServerCallBack();
        if (listApprenticeItems != null && listApprenticeItems.Count > 0)
        {
            for (int i = 0; i < listApprenticeItems.Count; i++)
            {
                listApprenticeItems[i].Close();
            }
        }
    }

    private void GenerateApprenticeItems()
    {
        GameObject item = null;
        for (int i = 0; i < MAXAPPRENTICECOUNT; i++)
        {
            item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAItem);
            // Each item starts empty with null data; RefreshUI below assigns members to the slots.
            item.GetComponent<MasterApprenticeItem>().Open(MasterApprenticeItem.MAItemType.Apprentice, null);
            item.transform.AttachTo(apprenticeItemParent);
            item.SetActive(true);
            listApprenticeItems.Add(item.GetComponent<MasterApprenticeItem>());
        }
        RefreshUI();
    }

    private void RefreshUI()
    {
        int i = 0;
        string myMasterName = string.Empty;
        // The role's MasterName property is passed to GetNotGList, which supplies the member list
        // for the slots.
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref myMasterName);

        List<MAMemberInfoItem> memberInfoList = ObjectManager.mRole.masterApprenticeReccord.GetNotGList(myMasterName);
        count = 0;
        // Example: with two members, the first having release 0 and relationShip 1 and the second
        // relationShip 2, slots 0 and 1 get data and slot 2 gets null. count ends at 1, so the
        // button shows and the tip hides.
        for (i = 0; i < MAXAPPRENTICECOUNT; i++)
        {
            // Members past index 2 are neither shown nor counted.
            if (i < memberInfoList.Count)
            {

                listApprenticeItems[i].Open(MasterApprenticeItem.MAItemType.Apprentice, memberInfoList[i]);
                if (memberInfoList[i].release != 1 && memberInfoList[i].relationShip == 1)
                { 
                    count++;
                }
            }
            else
            {
                listApprenticeItems[i].Open(MasterApprenticeItem.MAItemType.Apprentice, null);
            }
        }
        btnOneKey.gameObject.SetActive(count > 0);
        // The tip shows only when there are members but none qualify; with no members, both the
        // button and the tip stay hidden.
        tipGo.SetActive(count <= 0 && memberInfoList.Count > 0);
    }
    //Regist
    private void RegistServerCallBack()
    {
        // Without a role nothing is registered; UnRegistServerCallBack has the same guard, so the
        // two stay paired.
        if (ObjectManager.mRole == null) return;
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordModify);
        ObjectManager._mRole.taskRecordData.RegistCallback(OnUpdateTask);
    }

    private void UnRegistServerCallBack()
    {
        if (ObjectManager.mRole == null) return;

        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordModify);
        ObjectManager._mRole.taskRecordData.UnRegistCallback(OnUpdateTask);
    }

    private void OnMARecordAdd(RecordMode mode, string key, MAMemberInfoItem item)
    {
        // Each of the three record handlers refreshes only for its own RecordMode, so an event
        // reaching all three still triggers one RefreshUI.
        if (RecordMode.ADD == mode)
            RefreshUI();
    }

    private void OnMARecordDel(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.REMOVE)
            RefreshUI();
    }

    private void OnMARecordModify(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.UPDATE)
            RefreshUI();
    }


    private void OnUpdateTask(RecordMode mode, int key, TaskRecordItem data)
    {
        // Removals return before data.taskNo is read.
        if (mode == RecordMode.REMOVE)
            return;

        int type = TaskManager.GetTaskTypeById(data.taskNo);
        // Only task types 11 and 12 cause a refresh; changes to other task types are ignored.
        if (type == 11 || type == 12)
        {
            RefreshUI();
        }
    }

    /// <summary>
    /// Matches on each item's maName. Add names turn the red point on, then delete names turn it
    /// off, so a name in both lists ends up with it off.
    /// </summary>
    public void SetItemCanGraduation(List<string> addNames, List<string> delNames)
    {
        for (int i = 0; i < addNames.Count; i++)
        {
            for (int j = 0; j < listApprenticeItems.Count; j++)
            {
                if (listApprenticeItems[j].maName == addNames[i])
                {
                    listApprenticeItems[j].SetRedPoint(true);
                }
            }
        }
        for (int i = 0; i < delNames.Count; i++)
        {
            for (int j = 0; j < listApprenticeItems.Count; j++)
            {
                if (listApprenticeItems[j].maName == delNames[i])
                {
                    listApprenticeItems[j].SetRedPoint(false);
                }
            }
        }
    }
}
