/*
 * Runs the lucky-bag activity panel. OnInit finds the widgets, makes a pool from the bag item
 * template and registers gold and lucky-money callbacks. It also subscribes ShowItems to activity
 * award messages and then requests activity 27. When a matching WelfareInfo arrives, ShowItems
 * fills the list with one pooled entry per award and sets the time label. OnClose returns the
 * entries to their pools and removes the callbacks and subscription that OnInit added.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class LuckyBagPanel : PanelLogic
{
    private Button closeBtn;
    private Button helpBtn;
    private Button shopBtn;
    private Button goldBtn;
    private Text goldText;
    private Text luckyMoneyText;

    private GameObject itemParent;
    private GameObject luckyBagItem;

    private Text timeText;

    private List<NormalItem> normalItemList;
    private List<LuckyBagItem> itemList;

    private WelfareInfo welfareInfo;
    public LuckyBagPanel(string name)
        : base("LuckyBagPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        closeBtn = gameObject.FindChild<Button>("Root/Bg/CloseBtn");
        helpBtn = gameObject.FindChild<Button>("Root/Bg/HelpBtn");
        shopBtn = gameObject.FindChild<Button>("Root/Bottom/GoToShop");
        itemParent = gameObject.FindChild("Root/Middle/Items");
        luckyBagItem = gameObject.FindChild("Root/Middle/Items/LuckybagItem");

        goldText = gameObject.FindChild<Text>("Root/Bottom/M1/C1/Text");
        goldBtn = gameObject.FindChild<Button>("Root/Bottom/M1/C1/Button");
        luckyMoneyText = gameObject.FindChild<Text>("Root/Bottom/M3/C3/Text");
        timeText = gameObject.FindChild<Text>("Root/Top/TimeText");

        normalItemList = new List<NormalItem>();
        itemList = new List<LuckyBagItem>();

        // The template child under Items becomes the pool's prefab, and popped entries are
        // attached under the same Items parent.
        PoolManagerUtils.CreatePrefabPool("LuckyBagItem", luckyBagItem);
        // These keep the two money labels in step with the role's balances. Each pairs with an
        // UnRegistMoneyCallback call in OnClose.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, UpdateMoney);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY, UpdateLuckyMoney);
        BindAllButtons();
        // The handler is attached before the request below is sent, so a reply handled after the
        // send reaches ShowItems.
        MessageHandler.ShowActivityAwardCallBack += ShowItems;
        // The ID sent here, 27, is the same ID that ShowItems filters incoming messages on.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, (int)WelfareType.WT_GiftChoose, 27);
    }


    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
    }

    private void BindAllButtons()
    {
        BindButton(closeBtn, () =>
        {
            HideSelf();
        });

        BindButton(helpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true,"LuckyBagPanel_Desc");
        });

        BindButton(shopBtn, () =>
        {
            UIManager.CreatePanel<ShopPanel>(true, ShopTab.LuckyShop);
        });

        BindButton(goldBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });

    }

    /// <summary>
    /// Every activity award message arrives here, but only info with ID 27 is used. Each award
    /// entry gets a pooled LuckyBagItem, which is given Init and then Open with the whole info and
    /// the entry. The entry is kept in itemList so OnClose can Close it and push it back. A second
    /// ID 27 message adds entries after the ones already shown.
    /// </summary>
    private void ShowItems(WelfareInfo info)
    {
        if (info.ID == 27)
        {
            welfareInfo = info;
            foreach(var item in info.awardList)
            {
                var itemGo = PoolManagerUtils.PopPrefab("LuckyBagItem");
                itemGo.SetActive(true);
                var bagItem = itemGo.GetOrAddComponent<LuckyBagItem>();
                bagItem.Init();
                bagItem.Open(info, item);
                itemList.Add(bagItem);
                itemGo.transform.AttachTo(itemParent.transform);
            }
            // Fills the localized time template with the activity's display time from UtilTools.
            timeText.text = string.Format(TextManager.GetUIString("LuckyBagPanel_TimeText"), UtilTools.GetActivityShowTime(info));
        }
    }

    private void UpdateMoney(long value)
    {
        goldText.text = value.ToString();
    }

    private void UpdateLuckyMoney(long value)
    {
        luckyMoneyText.text = value.ToString();
    }


    /// <summary>
    /// Each bag entry is closed before it is pushed back to its pool. Both lists are then cleared,
    /// so the next ShowItems starts from an empty set.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        if (normalItemList != null)
        {
            foreach (var item in normalItemList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,item.gameObject);
            }
            normalItemList.Clear();
        }
        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                item.Close();
                PoolManagerUtils.PushPrefab("LuckyBagItem", item.gameObject);
            }
            itemList.Clear();
        }

        // These undo the registrations made in OnInit.
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, UpdateMoney);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY, UpdateLuckyMoney);
        MessageHandler.ShowActivityAwardCallBack -= ShowItems;
    }
    
}
