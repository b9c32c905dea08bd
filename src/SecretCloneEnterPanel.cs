/*
 * Shows a detail dialog for one scene that opens with a title, story text and a scrolling list of
 * drop items, and sends an enter request for that scene. OnOpen expects a SecretItemTpl and a
 * CloneSceneRecordItem in that order. It sets the title from the template first, and stops there
 * when the record is null. Otherwise it fills the story, collects the item IDs from dropItems and
 * starts the list. The list rows are shared NormalItem objects loaded from and recycled to a
 * common pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class SecretCloneEnterPanel : PanelLogic
{
    Text mTitle;
    Text mStory;
    Button mEntry;
    Button mClose;
    Button mMaskClose;

    public LoopScrollRect mScrollRect;
    SecretItemTpl mSelectItemUIData;
    CloneSceneRecordItem mSelectItemData;

    /// <summary>
    /// Item IDs for the list rows. It is rebuilt on each open that has a record.
    /// </summary>
    List<string> mItems = new List<string>();

    public SecretCloneEnterPanel() : base("SecretCloneEnterPanel")
    {
    }

    protected override void OnInit()
    {
        mTitle = GetText("AllPanel/Top/labDesc");
        mStory = GetText("AllPanel/Top/labStoryContent");
        mEntry = GetButton("AllPanel/Bottom/BtnEntry");
        mClose = GetButton("AllPanel/Top/BtnClosed/ClosedBtn");
        mMaskClose = GetButton("MaskImg");
        mScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/Middle/Right/Items/ScrollView");

        BindAllButtom();
    }

    protected override void OnOpen(params object[] showParams)
    {
        // With no parameters, the panel keeps whatever it showed before.
        if (showParams == null || showParams.Length == 0)
            return;

        mSelectItemUIData = (SecretItemTpl)showParams[0];
        mSelectItemData = (CloneSceneRecordItem)showParams[1];

        // The title key is "Clone" followed by the scene ID.
        mTitle.text = TextManager.GetString(UtilTools.StringBuilder("Clone", this.mSelectItemUIData.SceneID));

        // A null record leaves the story and items untouched. OnClickEnterHandler also does
        // nothing in this case.
        if (mSelectItemData == null)
        {
            return;
        }

        mStory.text = TextManager.GetUIString(UtilTools.StringBuilder("SecretStory_", mSelectItemUIData.SceneID));

        // Only the keys of the parsed dropItems pairs are kept. Entries with empty keys are
        // skipped, and the numbers are not shown.
        var items = UtilTools.FormatKeyNumberDot2(mSelectItemUIData.dropItems);
        mItems.Clear();
        foreach (var item in items)
        {
            var itemID = item.Key;
            if (string.IsNullOrEmpty(itemID))
                continue;

            mItems.Add(itemID);
        }

        InitItems();
    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(mScrollRect);

        // Drops the widget and data references when the panel closes.
        mClose = null;
        mEntry = null;
        mMaskClose = null;
        mTitle = null;
        mStory = null;
        mSelectItemData = null;
        mSelectItemUIData = null;
    }

    /// <summary>
    /// 绑定内部所有按钮的函数
    /// </summary>
    private void BindAllButtom()
    {
        BindButton(mEntry, OnClickEnterHandler);
        BindButton(mClose, () => { this.HideSelf(); });
        BindButton(mMaskClose, () => { this.HideSelf(); });
    }

    /// <summary>
    /// 初始化奖励
    /// </summary>
    private void InitItems()
    {
        // Creates one row per item ID. Rows are NormalItem objects taken from the shared common
        // pool and handed back to it on recycle.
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

        // A missing item info leaves the row as it was recycled.
        if (index < mItems.Count)
        {
            var itemID = mItems[index];
            ItemInfo info = UtilsProp.GetItemInfo(itemID, 0);
            if (info != null)
            {
                normalItem.Open(new NormalItem.NormalItemParam()
                {
                    itemInfo = info,
                    btnAction = () =>
                    {
                        // The closure captures this row's info, so tapping the row shows the tip
                        // for its own item.
                        Instance.Get<ShowTip>().ShowItemTip(info);
                    }
                });
            }
        }
    }

    /// <summary>
    ///  点击了进行挑战
    /// </summary>
    private void OnClickEnterHandler()
    {
        if (mSelectItemData == null)
        {
            return;
        }

        // Converts the template ID to an int for the enter request.
        string key = mSelectItemUIData.ID;
        MessageHandler.OnLogicRequestSecretSceneEnter(UtilTools.IntParse(key));
    }
}
