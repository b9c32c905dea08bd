/*
 * Lists the configured flower gifts for one target player and sends the selected one. OnOpen takes
 * the target's name, sex and uid; ShowPanel chooses the gift id list by sex and builds one
 * NormalItem per known id through UpdateGifts. UpdateGifts is also registered in OnInit as the
 * pack-data update callback, so the owned counts are rebuilt when the inventory changes. Clicking
 * an item records its index and moves the highlight onto it, and SendFlower turns that index into
 * giftIndex for the custom friend message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using Galletro.Template;
using System.Linq;

/// <summary>
/// 鲜花送花面板
/// </summary>
public class FlowerSendPanel : PanelLogic
{

    Button closeBtn;
    GameObject all;
    GameObject selectImage;
    Text targetName;
    Transform giftParent;
    Button sendBtn;

    string playerName;
    int playerSex;
    string playerUid;


    public FlowerSendPanel(string name) : base("FlowerSendPanel")
    {
    }

    Dictionary<string, NormalItem> normalList;
    string[] giftIds;

    /// <summary>
    /// -1 means nothing is selected; Clear resets it to this value.
    /// </summary>
    int selectIndex = -1;

    string curSelect
    {
        get
        {
            string select = string.Empty;
            // Returns an empty string when nothing is selected or the index lies beyond the
            // current list, and SendFlower treats that as no selection.
            if (giftIds != null && selectIndex >= 0 && giftIds.Length > selectIndex)
            {
                select = giftIds[selectIndex];
            }
            return select;
        }
    }

    int giftIndex
    {
        get
        {
            int index = 0;
            // Male targets (sex 1) use offset 0 and others use 3, plus the 1-based position of the
            // selection; for example, a female target with the gift at position 1 gives 3 + 1 + 1
            // = 5.
            index = (playerSex == 1 ? 0 : 3) + giftIds.IndexOf(curSelect) + 1;
            return index;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = base.gameObject.FindChild<Button>("Root/All/Close");
        all = base.gameObject.FindChild("Root/All");
        selectImage = base.gameObject.FindChild("Root/All/GiftSelected");
        targetName = base.gameObject.FindChild<Text>("Root/All/Target/Name");
        giftParent = base.gameObject.FindChild<Transform>("Root/All/Gifts/Viewport/Content");
        sendBtn = base.gameObject.FindChild<Button>("Root/All/SendGiftBtn");

        normalList = new Dictionary<string, NormalItem>();

        ObjectManager.mRole.AddPackDataUpdataCallBack(UpdateGifts);

        BindButton(closeBtn, HideSelf);
        BindButton(sendBtn, SendFlower);
    }


    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // With any other count the method returns before ShowPanel, so the fields and items from
        // the previous open stay as they were.
        if (showParams.Length != 3)
        {
            return;
        }

        playerName = (string)showParams[0];
        playerSex = (int)showParams[1];
        playerUid = (string)showParams[2];
        ShowPanel();
    }

    void ShowPanel()
    {
        targetName.text = playerName;
        string key = playerSex == 1 ? "Gift_Man" : "Gift_Woman";
        // Empty entries produced by Split are skipped in UpdateGifts, but they still take a
        // position, which shifts the indices used by giftIndex.
        giftIds = GameConfigManager.GetStrVal(key).Split(',');

        UpdateGifts(UpdataType.ADD);
    }

    void UpdateGifts(UpdataType updataType, string obj_index = null, string name = null)
    {
        // Rebuilding starts with Clear, so every inventory update also drops the current selection
        // and the highlight.
        Clear();

        for (int i = 0; i < giftIds.Length; i++)
        {
            // The loop index is copied so that each click handler selects its own slot.
            int index = i;
            string itemId = giftIds[index];
            if (string.IsNullOrEmpty(itemId))
                continue;

            ItemInfo info = UtilsProp.GetItemInfo(itemId);
            if (info == null)
                continue;

            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            int ownedCount = ObjectManager.mRole.GetItemCountByItemId(itemId);

            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = info,
                num = ownedCount,
                btnAction = () =>
                {
                    SelectedGift(index);
                },
                showLink = ownedCount <= 0,
            };

            item.Open(param);
            item.transform.AttachTo(giftParent);
            // Dictionary.Add throws on a repeated key, so the configured ids must be distinct.
            normalList.Add(itemId, item);
        }
    }

    void SelectedGift(int index)
    {
        selectIndex = index;
        string itemId = giftIds[index];

        // The highlight is parented under the clicked item's view so it appears on that item.
        selectImage.transform.AttachTo(normalList[itemId].transform);
        selectImage.SetActive(true);
    }

    void SendFlower()
    {
        // Nothing is sent unless a gift is selected and at least one is owned; the last argument
        // is 1 when playerUid is not in the friend records and 0 when it is.
        if (!string.IsNullOrEmpty(curSelect) && ObjectManager.mRole.HaveEnoughItem(curSelect, 1))
        {
            List<FriendRecordItem> friendRecord = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList();
            List<FriendRecordItem> rtn = friendRecord.Where(f => f.id == playerUid).ToList();
            if (rtn.Count == 0)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 17, playerUid, giftIndex, 1);
            }
            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 17, playerUid, giftIndex, 0);
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(UpdateGifts);
        Clear();
    }

    protected override void OnHide()
    {
        base.OnHide();
        ObjectManager.mRole.RemovePackDataUpdataCallBack(UpdateGifts);
        Clear();
    }

    void Clear()
    {
        selectIndex = -1;
        // The highlight is moved back under the root before the items are recycled, so it does not
        // go into the pool along with the item it was attached to.
        selectImage.transform.AttachTo(all.transform);
        selectImage.SetActive(false);

        if (normalList != null)
        {
            foreach (var line in normalList)
            {
                UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, line.Value.gameObject);
            }
            normalList.Clear();
        }
    }
}
