/*
 * Runs a two-tier recruit screen with a normal and a senior draw, each offered as a single or a
 * ten draw. OnInit caches the widgets, picks the normal and senior rows from MountRecruitData and
 * registers three money callbacks that keep the copper, silver and gold counters current. Each
 * OnOpen asks the server for recruit times and then fills in the costs, currency icons, item names
 * and the open–close time range. The buy buttons go through SendMessage, which sends a prize
 * request only when the role can pay the chosen tier's price. OnClose returns the pooled
 * NormalItem objects and removes the callbacks registered in OnInit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using ZenmeLin;

public class MountRecruitPanel: PanelLogic
{
    private Button closeBtn;
    private Button helpBtn;
    private Button addCopperBtn;
    private Button addSilverBtn;
    private Button addGoldBtn;
    private Text copperText;
    private Text silverText;
    private Text goldText;
    private Button normalPreviewBtn;
    private Button seniorPreviewBtn;
    private Button normalOneBuyBtn;
    private Button normalTenBuyBtn;
    private Button seniorOneBuyBtn;
    private Button seniorTenBuyBtn;
    private Text timeText;
    private Text normalItemName;
    private Text seniorItemName;
    private UGUISprite normalOneIcon;
    private UGUISprite normalTenIcon;
    private UGUISprite seniorOneIcon;
    private UGUISprite seniorTenIcon;
    private Text normalOneCost;
    private Text normalTenCost;
    private Text seniorOneCost;
    private Text seniorTenCost;
    private Text seniorLeftTimes;
    private List<WelfareAward> awardList;

    /// <summary>
    /// Pooled NormalItem instances; OnClose recycles each one into the Prefab_NormalItem pool and
    /// then empties the list.
    /// </summary>
    private List<NormalItem> normalItemList;

    /// <summary>
    /// Activity record found under key 28 in OnInit; it stays null when that key is absent, and
    /// ShowPanel then leaves timeText untouched.
    /// </summary>
    private WelfareInfo welfareInfo;
    /// <summary>
    /// The name argument is not used; the base always receives the fixed panel name.
    /// </summary>
    public MountRecruitPanel(string name) : base("MountRecruitPanel")
    {
    }

    /// <summary>
    /// Each field holds the single template row whose Type matches Normal (1) or Senior (2);
    /// ShowPanel and SendMessage both read them.
    /// </summary>
    private MountRecruitTpl normalInfos;
    private MountRecruitTpl seniorInfos;

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = FindChild<Button>(gameObject, "Root/Bg/CloseBtn");
        helpBtn = FindChild<Button>(gameObject, "Root/Bg/HelpBtn");
        addCopperBtn = FindChild<Button>(gameObject, "Root/Main/Bottom/M1/bg/Button");
        addSilverBtn = FindChild<Button>(gameObject, "Root/Main/Bottom/M2/bg/Button");
        addGoldBtn = FindChild<Button>(gameObject, "Root/Main/Bottom/M3/bg/Button");
        copperText = FindChild<Text>(gameObject, "Root/Main/Bottom/M1/bg/Text");
        silverText = FindChild<Text>(gameObject, "Root/Main/Bottom/M2/bg/Text");
        goldText = FindChild<Text>(gameObject, "Root/Main/Bottom/M3/bg/Text");
        // Both tier items share one child layout, so the same relative paths (OneBtn, TenBtn,
        // Desc/...) resolve inside each of them.
        GameObject normalItem = FindChild(gameObject, "Root/Main/Middle/NormalRecruitItem");
        GameObject seniorItem = FindChild(gameObject, "Root/Main/Middle/SeniorRecruitItem");
        normalPreviewBtn = FindChild<Button>(normalItem, "Desc/PreviewBtn");
        seniorPreviewBtn = FindChild<Button>(seniorItem, "Desc/PreviewBtn");
        normalOneBuyBtn = FindChild<Button>(normalItem, "OneBtn");
        normalTenBuyBtn = FindChild<Button>(normalItem, "TenBtn");
        seniorOneBuyBtn = FindChild<Button>(seniorItem, "OneBtn");
        seniorTenBuyBtn = FindChild<Button>(seniorItem, "TenBtn");
        timeText = FindChild<Text>(gameObject, "Root/Main/Top/TimeText");
        normalItemName = FindChild<Text>(normalItem, "Desc/Image/Text");
        seniorItemName = FindChild<Text>(seniorItem, "Desc/Image/Text");
        normalOneIcon = FindChild<UGUISprite>(normalItem, "OneBtn/Cost/Icon");
        normalTenIcon = FindChild<UGUISprite>(normalItem, "TenBtn/Cost/Icon");
        // The cost Text is the Cost node itself, and the currency icon is its child Icon.
        normalOneCost = FindChild<Text>(normalItem, "OneBtn/Cost");
        normalTenCost = FindChild<Text>(normalItem, "TenBtn/Cost");
        seniorOneIcon = FindChild<UGUISprite>(seniorItem, "OneBtn/Cost/Icon");
        seniorTenIcon = FindChild<UGUISprite>(seniorItem, "TenBtn/Cost/Icon");
        seniorOneCost = FindChild<Text>(seniorItem, "OneBtn/Cost");
        seniorTenCost = FindChild<Text>(seniorItem, "TenBtn/Cost");
        seniorLeftTimes = FindChild<Text>(seniorItem, "LeftCount/Text");
        normalItemList = new List<NormalItem>();
        awardList = new List<WelfareAward>();
        // TryGetValue leaves welfareInfo null when there is no entry, and ShowPanel checks for
        // that.
        MessageHandler.welfareDic.TryGetValue(28, out welfareInfo);
        // The RecruitType values must match the Type column of MountRecruitData, or Query finds no
        // row for that tier.
        normalInfos = TemplateManager.GetTemplateData<MountRecruitData>().Query(a => { return a.Type == (int)RecruitType.Normal; });
        seniorInfos = TemplateManager.GetTemplateData<MountRecruitData>().Query(a => { return a.Type == (int)RecruitType.Senior; });
        // Each callback gets the new long amount and writes it to its Text; OnClose removes the
        // same three method delegates.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, UpdateCopper);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, UpdateSilver);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, UpdateGold);
        
        BindAllButtons();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The times request goes out on every open, before the static costs and time range are
        // filled in.
        MessageHandler.TimesReq();
        ShowPanel();
    }

    private void BindAllButtons()
    {
        BindButton(closeBtn, HideSelf);
        BindButton(helpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, new object[] { "MountRecruitPanel_Desc" });

        });
        BindButton(addCopperBtn, () => 
        {
            UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_COPPER });
        });
        BindButton(addSilverBtn, () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER });
        });
        BindButton(addGoldBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { ShopPanelTab.Charge });
        });

        BindButton(normalPreviewBtn, () => { });
        BindButton(seniorPreviewBtn, () => { });
        // A count of 1 or 10 selects OneSpendValue or TenSpendValue inside SendMessage.
        BindButton(normalOneBuyBtn, () => { SendMessage(RecruitType.Normal, 1); });
        BindButton(normalTenBuyBtn, () => { SendMessage(RecruitType.Normal, 10); });
        BindButton(seniorOneBuyBtn, () => { SendMessage(RecruitType.Senior, 1); });
        BindButton(seniorTenBuyBtn, () => { SendMessage(RecruitType.Senior, 10); });
    }

    private void ShowPanel()
    {
        // Both buttons of a tier show the same icon, taken from the tier's CapitalType cast to the
        // capital enum.
        normalOneIcon.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)normalInfos.CapitalType);
        normalTenIcon.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)normalInfos.CapitalType);
        normalOneCost.text = normalInfos.OneSpendValue.ToString();
        normalTenCost.text = normalInfos.TenSpendValue.ToString();
        // Only the text before the first ':' in BuyItem is passed to GetItemInfo; without a colon,
        // Split returns the whole string.
        normalItemName.text = ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(normalInfos.BuyItem.Split(':')[0], 0));

        seniorOneIcon.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)seniorInfos.CapitalType);
        seniorTenIcon.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)seniorInfos.CapitalType);
        seniorOneCost.text = seniorInfos.OneSpendValue.ToString();
        seniorTenCost.text = seniorInfos.TenSpendValue.ToString();
        seniorItemName.text = ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(seniorInfos.BuyItem.Split(':')[0], 0));

        if (welfareInfo != null)
        {
            // The date parts are joined as Y-M-D H:M and parsed with Convert.ToDateTime under the
            // current culture; a part that does not form a valid date makes it throw a
            // FormatException.
            DateTime open = Convert.ToDateTime(UtilTools.StringBuilder(welfareInfo.openYear, "-", welfareInfo.openMonth, "-", welfareInfo.openDay, " ", welfareInfo.openHour, ":", welfareInfo.openMinute));
            DateTime close = Convert.ToDateTime(UtilTools.StringBuilder(welfareInfo.closeYear, "-", welfareInfo.closeMonth, "-", welfareInfo.closeDay, " ", welfareInfo.closeHour, ":", welfareInfo.closeMinute));
            // Both times are reformatted with a 24-hour clock, joined with an em dash and inserted
            // as {0} into the localized template.
            timeText.text = string.Format(TextManager.GetUIString("MountRecruitPanel_Time_Desc"), UtilTools.StringBuilder(open.ToString("yyyy/MM/dd HH:mm:ss"), "—",close.ToString("yyyy/MM/dd HH:mm:ss")));
        }
    }

    public void ShowLeftTimes()
    {
        // Reads seniorMountRecruitTimes from the role at the moment of the call, so it shows
        // whatever count the role holds then.
        seniorLeftTimes.text = string.Format(TextManager.GetUIString("MountRecruitPanel_senior_left_times"), ObjectManager.mRole.seniorMountRecruitTimes);
    }

    private void UpdateCopper(long value)
    {
        copperText.text = value.ToString();
    }

    private void UpdateSilver(long value)
    {
        silverText.text = value.ToString();
    }

    private void UpdateGold(long value)
    {
        goldText.text = value.ToString();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // The pooled items are recycled before the callbacks are removed; the list is emptied so
        // the next close does not recycle the same objects again.
        if (normalItemList != null)
        {
            foreach (var item in normalItemList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
            }
            normalItemList.Clear();
        }

        PoolManagerUtils.DestoryPools("RecruitItem");
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, UpdateCopper);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER ,UpdateSilver);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold ,UpdateGold);
    }

    private void SendMessage(RecruitType type, int count)
    {
        // Starts from the normal tier, so a type outside the switch falls back to the normal data
        // and the normal message type.
        var data = normalInfos;
        MessageDefine.PrizeType messageType = MessageDefine.PrizeType.MountRecruit_Normal;
        switch (type)
        {
            case RecruitType.Normal:
                data = normalInfos;
                messageType = MessageDefine.PrizeType.MountRecruit_Normal;
                break;
            case RecruitType.Senior:
                data = seniorInfos;
                messageType = MessageDefine.PrizeType.MountRecruit_Senior;
                break;
        }
        // value stays 0 for a count other than 1 or 10; for example, a count of 5 asks
        // HaveEnoughMoney about zero and then sends 5.
        var value = 0;
        switch (count)
        {
            case 1:
                value = data.OneSpendValue;
                break;
            case 10:
                value = data.TenSpendValue;
                break;
        }
        // When funds are short, nothing is sent and nothing is shown; the check uses the currency
        // of the chosen tier.
        if(ObjectManager.mRole.HaveEnoughMoney((MoneyRecordData.CapitalType)data.CapitalType, value))
        { 
            // The request carries the tier's PrizeType as an int and the draw count, with 1 passed
            // between them unchanged.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRIZE, 1, (int)messageType, count);
        }
        
    }

    /// <summary>
    /// OnInit compares these values with the template's integer Type, so they must stay 1 and 2.
    /// </summary>
    public enum RecruitType
    {
        //普通抽取
        Normal = 1,
        //高级抽取
        Senior = 2,
    }
}
