/*
 * Lists compensation entries the player can claim and lets them claim one or all, paying in copper
 * or trade silver. OnInit finds the widgets, makes a pool from the ActivityReturnItem template
 * object, sends the compensation detail request and subscribes to money changes for the two
 * balance labels. OnOpen and OnRefresh read a VarList into ActivityReturnInfo objects and open one
 * pooled row per entry. The rows live in the static returnItemList, which the one-key buttons
 * total up and AddToItemPick walks. The static curSelectItem and isOneKeyReturn are written both
 * by the rows and by this panel. OnClose clears the selection, returns the rows, drops the money
 * callback and destroys the row pool.
 */
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

/// <summary>
/// One compensation entry as parsed from the VarList. num is the run count; costCopper and
/// silverCost are per-run prices that callers multiply by num, while the amounts in itemList are
/// already multiplied.
/// </summary>
public class ActivityReturnInfo
{
    public CompensateType type;
    public long costCopper;
    public int silverCost;
    public int num;
    public List<NormalItem.NormalItemParam> itemList = new List<NormalItem.NormalItemParam>();

    public string GetTitleByType()
    {
        // The enum value's name is used as the localization key, so each CompensateType value
        // needs a UI string of the same name.
        return TextManager.GetUIString(type.ToString());
    }
}

public class ActivityReturnPanel : PanelLogic
{
    private Button oneKeyPerfectBtn;
    private Button oneKeyNormalBtn;
    private Transform activityItemContainer;
    private Button closeBtn;
    private Text copper;
    private Text gold;
    private Button addCopper;
    private Button addGold;
    private GameObject bgClick;

    private GameObject activityReturnItem;

    /// <summary>
    /// Static so ActivityReturnItem rows can read and write the selection without a reference to
    /// the panel instance.
    /// </summary>
    public static ActivityReturnItem curSelectItem;
    /// <summary>
    /// Created anew in OnInit; filled by OnOpen and OnRefresh and emptied by RecycleItemList.
    /// </summary>
    public static List<ActivityReturnItem> returnItemList;

    public static bool isOneKeyReturn;

    public ActivityReturnPanel(string name)
        : base("ActivityReturnPanel") { }

    protected override void OnInit()
    {
        base.OnInit();
        isOneKeyReturn = false;
        returnItemList = new List<ActivityReturnItem>();
        copper = gameObject.FindChild<Text>("copper");
        gold = gameObject.FindChild<Text>("gold");
        addCopper = gameObject.FindChild<Button>("addCopper");
        addGold = gameObject.FindChild<Button>("addGold");
        closeBtn = gameObject.FindChild<Button>("closeBtn");
        oneKeyPerfectBtn = gameObject.FindChild<Button>("oneKeyPerfectReturn");
        activityItemContainer = gameObject.FindChild<Transform>("activityItemContainer");
        activityReturnItem = gameObject.FindChild("ActivityReturnItem");
        oneKeyNormalBtn = gameObject.FindChild<Button>("oneKeyNormalReturn");
        bgClick = gameObject.FindChild("BgClick");

        // The pool has to exist before OnOpen or OnRefresh load rows from it; OnClose destroys it
        // again after the rows are returned.
        UIManager.CreateUIPrefabPool<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem, activityReturnItem, null);

        // Sent once per initialisation; nothing here reads a reply.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_DETAIL);

        BindButton(closeBtn, () =>
        {
            HideSelf();
        }, ButtonAniType.shake);

        BindButton(oneKeyPerfectBtn, () =>
        {
            // One-key claims send 6 in place of a single entry's type; the last argument is 1 for
            // trade silver here and 0 for copper below, as in the row buttons.
            isOneKeyReturn = true;
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("OneKeyReturnTitle"),
                string.Format(TextManager.GetUIString("OneKeyReturnContent"), GetReturnTotalSilver()),
                PromptType.Style.CANCEL_OK, (data) =>
                {
                    // The callback handed to HaveEnoughMoney and the branch taken when it returns
                    // true send the identical command.
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER,
                         GetReturnTotalSilver(), true, () =>
                         {
                             GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD, 6, 1);
                         }))
                    {
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD,
                            6, 1);
                    }
                });
        }, ButtonAniType.shake);

        BindButton(oneKeyNormalBtn, () =>
        {
            isOneKeyReturn = true;
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("OneKeyNormalReturn"),
                string.Format(TextManager.GetUIString("OneKeyNormalReturnContent"), GetReturnTotalCopper()),
                PromptType.Style.CANCEL_OK, (data) =>
                {
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER,
                        (int)GetReturnTotalCopper(), true, () =>
                        {
                            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD, 6, 0);
                        }))
                    {
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD,
                            6, 0);
                    }
                });
        },
            ButtonAniType.shake);

        BindButton(addCopper, () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        },
            ButtonAniType.shake
        );

        BindButton(addGold, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        },
            ButtonAniType.shake);

        // Labels are filled once here; later changes arrive through MoneyChangedCallBack,
        // registered just below. The gold label shows trade silver, not gold.
        copper.text = ObjectManager.mRole.moneyData.MCopper.ToString();
        gold.text = ObjectManager.mRole.moneyData.MCTradeSilver.ToString();

        ObjectManager.mRole.moneyData.RegistCallback(MoneyChangedCallBack);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // With no parameters the panel opens without rows.
        if (showParams.Length == 0) return;
        VarList list = (showParams[0] as VarList);

        // Slot 0 is skipped and slot 1 holds the entry count. Each entry then takes type, run
        // count, exp, copper, one skipped slot, item count, an id and number pair per item, then
        // silver cost and copper cost. One entry with two items uses slots 2 to 13, and a second
        // entry would start at 14.
        int index = 1;
        int count = list.GetInt32(index++);
        for (int i = 0; i < count; i++)
        {
            int runCount = 0;
            ActivityReturnInfo info = new ActivityReturnInfo();
            info.type = (CompensateType)list.GetInt32(index++);
            runCount = list.GetInt32(index++);
            info.num = runCount;
            long exp = list.GetInt64(index++);
            // Zero exp or copper adds no icon; amounts are scaled by runCount, e.g. 200 exp × 3 runs =
            // 600.
            if (exp != 0)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                ItemInfo itemInfo = UtilsProp.GetItemInfo("Exp");
                param.itemInfo = itemInfo;
                param.num = (exp * runCount);
                // This tip looks the Exp item up again when clicked, while the other tips reuse
                // the itemInfo stored in their param.
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(UtilsProp.GetItemInfo("Exp"), ShowTip.OpenType.Others);
                };
                info.itemList.Add(param);
            }
            long capitalCopper = list.GetInt64(index++); //copper
            if (capitalCopper != 0)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = UtilsProp.GetItemInfo("CapitalCopper");
                param.num = (capitalCopper * runCount);
                // param is declared inside the if, so each closure captures its own instance and
                // shows its own item.
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others);
                };
                info.itemList.Add(param);
            }
            // This slot is not read; the index only steps past it to stay aligned.
            index++; //diamond
            int itemCount = list.GetInt32(index++);
            for (int j = 0; j < itemCount; j++)
            {
                string itemID = list.GetString(index++);
                int itemNum = list.GetInt32(index++);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = UtilsProp.GetItemInfo(itemID);
                param.btnAction = () =>
                    {
                        Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others);
                    };
                param.num = (itemNum * runCount);
                info.itemList.Add(param);
            }
            // The costs follow the item pairs, so they can only be read after the whole item loop.
            info.silverCost = list.GetInt32(index++);
            info.costCopper = list.GetInt64(index++);

            // OnOpen appends to any rows already present; only OnRefresh recycles them first.
            ActivityReturnItem item = UIManager.LoadCommonUIs<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem);
            item.transform.AttachTo(activityItemContainer);
            item.gameObject.SetActive(true);
            item.Open(info);
            returnItemList.Add(item);
        }

    }

    void MoneyChangedCallBack(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
    {
        // m_flag carries the capital type; changes to any type other than copper and trade silver
        // leave the labels alone.
        MoneyRecordData.CapitalType type = (MoneyRecordData.CapitalType)ItemData.m_flag;
        switch (type)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                copper.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                gold.text = ItemData.DataValue.ToString();
                break;
        }
    }

    /// <summary>
    /// Sums per-run silver cost times run count over all rows, e.g. rows of 10 × 2 and 5 × 4 give
    /// 40; returns 0 with no rows.
    /// </summary>
    int GetReturnTotalSilver()
    {
        int total = 0;
        for (int i = 0; i < returnItemList.Count; i++)
        {
            total += returnItemList[i].info.silverCost*returnItemList[i].info.num;
        }
        return total;
    }

    /// <summary>
    /// Same sum for copper, accumulated as long.
    /// </summary>
    long GetReturnTotalCopper()
    {
        long total = 0;
        for (int i = 0; i < returnItemList.Count; i++)
        {
            total += returnItemList[i].info.costCopper*returnItemList[i].info.num;
        }
        return total;
    }

    /// <summary>
    /// Hands every reward of every row to the item pick panel with its run-scaled number and colour
    /// level; entries whose item type is Capital are skipped.
    /// </summary>
    public void AddToItemPick()
    {
        for (int i = 0; i < returnItemList.Count; i++)
        {
            for (int j = 0; j < returnItemList[i].info.itemList.Count; j++)
            {
                NormalItem.NormalItemParam param = returnItemList[i].info.itemList[j];
                string strID = param.itemInfo.strID;
                if (param.itemInfo.itemType == ItemInfoType.Capital)
                    continue;
                ObjectManager.mRole.mItemPickPanel.AddItem(strID, param.num, param.itemInfo.iColorLevel);
            }
        }
    }

    protected override void OnRefresh(params object[] showParams)
    {
        if (showParams.Length == 0) return;
        // Rows are recycled before reading, so the list is replaced rather than extended; the
        // parse follows the same slot layout as OnOpen.
        RecycleItemList();
        VarList list = (showParams[0] as VarList);

        int index = 1;
        int count = list.GetInt32(index++);
        for (int i = 0; i < count; i++)
        {
            int runCount = 0;
            ActivityReturnInfo info = new ActivityReturnInfo();
            info.type = (CompensateType)list.GetInt32(index++);
            runCount = list.GetInt32(index++);
            info.num = runCount;
            long exp = list.GetInt64(index++);
            if (exp != 0)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                ItemInfo itemInfo = UtilsProp.GetItemInfo("Exp");
                param.itemInfo = itemInfo;
                param.num = (exp * runCount);
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(UtilsProp.GetItemInfo("Exp"), ShowTip.OpenType.Others);
                };
                info.itemList.Add(param);
            }
            long capitalCopper = list.GetInt64(index++); //copper
            if (capitalCopper != 0)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = UtilsProp.GetItemInfo("CapitalCopper");
                param.num = (capitalCopper * runCount);
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others);
                };
                info.itemList.Add(param);
            }
            index++; //diamond
            int itemCount = list.GetInt32(index++);
            for (int j = 0; j < itemCount; j++)
            {
                string itemID = list.GetString(index++);
                int itemNum = list.GetInt32(index++);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = UtilsProp.GetItemInfo(itemID);
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others);
                };
                param.num = (itemNum * runCount);
                info.itemList.Add(param);
            }
            info.silverCost = list.GetInt32(index++);
            info.costCopper = list.GetInt64(index++);

            ActivityReturnItem item = UIManager.LoadCommonUIs<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem);
            item.transform.AttachTo(activityItemContainer);
            item.gameObject.SetActive(true);
            item.Open(info);
            returnItemList.Add(item);
        }
    }

    /// <summary>
    /// Returns rows to the pool by GameObject and empties the static list, so the totals and
    /// AddToItemPick no longer see them.
    /// </summary>
    void RecycleItemList()
    {
        for (int i = 0; i < returnItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem,
                returnItemList[i].gameObject);
        }
        returnItemList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Clears the row selection set by ActivityReturnItem buttons.
        curSelectItem = null;
        RecycleItemList();
        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyChangedCallBack);
        // Destroyed last, after RecycleItemList has returned every row to it.
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem);
    }

}
