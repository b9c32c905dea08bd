/*
 * Shows the first-pass rewards of one scene and, when the record's best score is at least 3, lets
 * the player claim them. OnOpen expects a SecretItemTpl, a CloneSceneRecordItem and the
 * SecretCloneItem that opened it. It turns FirstStarPass into item and count pairs, picks the
 * confirm button's label and action from maxScore, and fills the list. OnInit registers a listener
 * for SERVER_CUSTOMMSG_SECRET_SCENE, and OnClose removes it. When the server answers a claim, the
 * listener clears the record's firstPass, hides the opener's award button and closes this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

public class SecretCloneFirstAwardPanel : PanelLogic
{
    Button mConfirm;
    Button mMaskClose;

    SecretItemTpl mSelectItemUIData;
    CloneSceneRecordItem mSelectItemData;
    public LoopScrollRect mScrollRect;

    /// <summary>
    /// Items are appended on each open and emptied only in OnClose.
    /// </summary>
    private List<Item> mItems = new List<Item>();
    Text mBtnText;

    SecretCloneItem itemPanel;

    public SecretCloneFirstAwardPanel() : base("SecretCloneFirstAwardPanel")
    {
    }

    protected override void OnInit()
    {
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SECRET_SCENE, OnReciveSecret);
        mConfirm = GetButton("ConfirmBtn");
        mMaskClose = GetButton("MaskImg");
        mBtnText = GetText("BtnText");
        mScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/Content/ScrollView");
    }

    protected override void OnOpen(params object[] showParams)
    {
        if (showParams == null || showParams.Length == 0)
            return;

        mSelectItemUIData = (SecretItemTpl)showParams[0];
        mSelectItemData = (CloneSceneRecordItem)showParams[1];
        itemPanel = (SecretCloneItem)showParams[2];
        // Each parsed pair gives an item ID as its key and a count as its value, and both are
        // shown.
        var items = UtilTools.FormatKeyNumberDot3(mSelectItemUIData.FirstStarPass);
        foreach (var item in items)
        {
            var itemData = new Item();
            itemData.itemId = item.Key;
            itemData.value = item.Value;
            mItems.Add(itemData);
        }
        // Below 3 the button only closes the panel. At 3 or more it sends the claim. For example,
        // maxScore 2 shows the confirm label and just hides the panel.
        if (mSelectItemData.maxScore < 3)
        {
            mBtnText.text = TextManager.GetUIString("OfflineHangUpPanel_Comfire");
            BindButton(mConfirm, () =>
            {
                this.HideSelf();
            });
        }
        else
        {
            mBtnText.text = TextManager.GetUIString("SecretCloneFirstAwardPanel_Award");
            BindButton(mConfirm, OnClickAWardHandler);
        }
        BindButton(mMaskClose, () => { this.HideSelf(); });

        InitItems();
    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(mScrollRect);

        // Pairs with the registration in OnInit.
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SECRET_SCENE, OnReciveSecret);
        mConfirm = null;
        mMaskClose = null;
        mSelectItemUIData = null;
        mSelectItemData = null;
        mScrollRect = null;
        mItems.Clear();
    }

    /// <summary>
    /// 初始化奖励
    /// </summary>
    private void InitItems()
    {
        // Rows come from the shared NormalItem pool, and each shows its item with the count from
        // mItems.
        LoopScrollManager.Start(mScrollRect, mItems.Count, FreshItemsCallBack,
        (Transform item, int index) =>
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        },
        () =>
        {
            return UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject;
        });
    }

    private void FreshItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        NormalItem normalItem = item.GetComponent<NormalItem>();
        if (normalItem == null)
            return;

        if (index < mItems.Count)
        {
            Item infoItem = mItems[index];
            ItemInfo info = UtilsProp.GetItemInfo(infoItem.itemId, 0);
            if (info != null)
            {
                normalItem.Open(new NormalItem.NormalItemParam()
                {
                    itemInfo = info,
                    num = infoItem.value,
                    btnAction = () =>
                    {
                        Instance.Get<ShowTip>().ShowItemTip(info);
                    }
                });
            }
        }
    }

    /// <summary>
    ///  点击了领取奖励
    /// </summary>
    private void OnClickAWardHandler()
    {
        if (mSelectItemUIData == null)
        {
            return;
        }

        // Converts the template ID to an int for the claim request.
        string key = mSelectItemUIData.ID;
        MessageHandler.OnLogicRequestSecretGetAward(UtilTools.IntParse(key));
    }

    /// <summary>
    /// The first int in args is the sub-message kind, and pos then points past it. Only
    /// SECRET_SCENE_GET_AWARD is handled, and any other kind is ignored.
    /// </summary>
    private void OnReciveSecret(int nid, VarList args, object context)
    {
        int pos = 0;
        MessageDefine.SecretSecondMsg kind = (MessageDefine.SecretSecondMsg)args.GetInt32(pos++);
        switch (kind)
        {
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_GET_AWARD:
                this.OnGetFirstAwardSuccess(args, pos);
                return;
        }

    }

    /// <summary>
    /// Reads a result code at the given index. A code of 0 is followed by the scene ID. For that
    /// code it clears firstPass on the local record for that scene, hides the opener's award button
    /// and shows a message. The panel hides whatever the code.
    /// </summary>
    private void OnGetFirstAwardSuccess(VarList args, int index)
    {
        var code = args.GetInt32(index++);

        if (code == 0)
        {
            var scene = args.GetInt32(index++);
            var record = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataBySceneID(scene);
            record.firstPass = 0;

            if (itemPanel != null)
            {
                itemPanel.SetAwardBtnState(false);
            }
            SystemText.ShowNoneSystemText(TextManager.GetUIString("SecretCloneFirstAwardPanel_Awardind"));
        }
        this.HideSelf();
    }

    /// <summary>
    /// One reward row: the item ID and its count.
    /// </summary>
    class Item
    {
        public string itemId;
        public int value;
    }
}
