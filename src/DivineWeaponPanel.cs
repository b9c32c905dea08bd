/*
 * Drives the divine-weapon draw screen. OnInit resolves the UI and reads three price rows from the
 * DivineWeaponData template, and OnOpen shows prices, showcase items and currency totals and
 * requests the draw history. A draw button goes through OnClickBuyBtn, which checks funds, to
 * LuckyDraw, which sets inDraw and sends the request. DrawCallBack later clears inDraw and opens
 * DivineAwardPanel with the results, the draw type and LuckyDraw as the repeat callback. Hiding or
 * closing destroys the showcase effects, returns item views to the pool and removes the currency
 * callbacks registered in OnOpen.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class DivineWeaponPanel : PanelLogic
{
    /// <summary>
    /// Draw sizes offered; each maps to one template row (oneInfo, tenInfo, tweInfo) in
    /// OnClickBuyBtn and LuckyDraw, and is passed on to DivineAwardPanel as its draw type.
    /// </summary>
    public enum DrawType
    { 
        One,
        Ten,
        Fifty
    }
    #region Field Define Region

    private Button closeBtn;
    private Button helpBtn;
    private Button gotoShopBtn;
    private Button oneBtn;
    private Button tenBtn;
    private Button fiftyBtn;
    private Button goldBtn;
    private Text onePrice;
    private Text tenPrice;
    private Text twePrice;
    private UGUISprite oneImage;
    private UGUISprite tenImage;
    private UGUISprite tweImage;
    private GameObject effPart;
    private RawImage effImage;
    private Text c1;
    private Text c2;
    private Text c3;
    private GameObject showItemsParent;
    private ScrollRect history;
    private Text historyText;
    /// <summary>
    /// Set when a request is sent and cleared only in DrawCallBack; while it is set, the three draw
    /// buttons ignore clicks, so a second request cannot be sent before the result arrives.
    /// </summary>
    private bool inDraw = false;
    private ModelUIFactory.UIModelInfo modelLoader;
    /// <summary>
    /// Holds LuckyDraw after a draw; DrawCallBack hands it to DivineAwardPanel, so the again button
    /// sends the same request directly, without passing through OnClickBuyBtn.
    /// </summary>
    private Action<DivineWeaponPanel.DrawType> buyFunc;
    /// <summary>
    /// Type of the last request, sent along with buyFunc so the award panel repeats the same draw.
    /// </summary>
    private DivineWeaponPanel.DrawType drawType;
    private List<NormalItem> normalList;
    /// <summary>
    /// Effect instances loaded for the showcase, tracked so OnClear can destroy them.
    /// </summary>
    private List<GameObject> effList;
    private DivineWeaponStruct oneInfo;
    private DivineWeaponStruct tenInfo;
    private DivineWeaponStruct tweInfo;

    #endregion // Field Define End

    #region Constructor Method
    public DivineWeaponPanel(string name)
        : base("DivineWeaponPanel")
    {

    }
    #endregion // Constructor Method

    #region Override Methods

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("Root/Bg/CloseBtn");
        helpBtn = gameObject.FindChild<Button>("Root/Bg/HelpBtn");
        gotoShopBtn = gameObject.FindChild<Button>("Root/Bottom/GoToShop");
        oneBtn = gameObject.FindChild<Button>("Root/Middle/Left/Btns/One/OneBtn");
        tenBtn = gameObject.FindChild<Button>("Root/Middle/Left/Btns/Ten/TenBtn");
        fiftyBtn = gameObject.FindChild<Button>("Root/Middle/Left/Btns/Twe/FiftyBtn");
        goldBtn = gameObject.FindChild<Button>("Root/Bottom/M1/C1/Button");
        oneImage = gameObject.FindChild<UGUISprite>("Root/Middle/Left/Btns/One/Image");
        tenImage = gameObject.FindChild<UGUISprite>("Root/Middle/Left/Btns/Ten/Image");
        tweImage = gameObject.FindChild<UGUISprite>("Root/Middle/Left/Btns/Twe/Image");
        onePrice = oneImage.gameObject.FindChild<Text>("Text");
        tenPrice = tenImage.gameObject.FindChild<Text>("Text");
        twePrice = tweImage.gameObject.FindChild<Text>("Text");
        effPart = gameObject.FindChild("Root/EffPart");
        effImage = gameObject.FindChild<RawImage>("Root/EffPart/RawImage");
        c1 = gameObject.FindChild<Text>("Root/Bottom/M1/C1/Text");
        c2 = gameObject.FindChild<Text>("Root/Bottom/M2/C2/Text");
        c3 = gameObject.FindChild<Text>("Root/Bottom/M3/C3/Text");
        showItemsParent = gameObject.FindChild("Root/Middle/Left/ShowItems");
        history = gameObject.FindChild<ScrollRect>("Root/Middle/Right/Scroll View");
        historyText = history.content.GetComponent<Text>();

        // Rows are looked up by Number 1, 10 and 20. The Number is also what LuckyDraw sends to
        // the server, and each row's Price and CapitalID set the button cost.
        oneInfo = TemplateManager.GetTemplateData<DivineWeaponData>().Query(a => a.Number == 1);
        tenInfo = TemplateManager.GetTemplateData<DivineWeaponData>().Query(a => a.Number == 10);
        tweInfo = TemplateManager.GetTemplateData<DivineWeaponData>().Query(a => a.Number == 20);

        BindAllButtons();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        ShowPanel();
        // Each currency change rewrites one of c1 to c3; the same callbacks are removed in
        // OnClear, so a hidden panel stops receiving updates.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateGold, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_KEY, OnUpdateDivineKey, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY, OnUpdateDivineMoney, true);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnClear();
    }

    protected override void OnHide()
    {
        base.OnHide();
        OnClear();
    }

    /// <summary>
    /// Runs on both hide and close, undoing what OnOpen and ShowPanel set up.
    /// </summary>
    private void OnClear()
    {
        if (effList != null)
        {
            foreach (var temp in effList)
            {
                EffectControl.DestroyEffect(temp);
            }
            effList.Clear();
        }

        if (normalList != null)
        {
            foreach (var item in normalList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
            }
        }
        normalList.Clear();
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateGold);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY, OnUpdateDivineMoney);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_KEY, OnUpdateDivineKey);
    }
    #endregion // Override Methods End

    #region Public Methods

    #endregion // Public Method End

    #region Private Methods

    private void BindAllButtons()
    {
        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(helpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, "DivineWeaponPanel_help");
        }, UIBase.ButtonAniType.shake);
        BindButton(gotoShopBtn, () =>
        {
            UIManager.CreatePanel<ShopPanel>(true, ShopTab.DivineShop);
        }, UIBase.ButtonAniType.shake);
        BindButton(oneBtn, () =>
        {
            // Draw buttons check inDraw before anything else, so clicks are dropped while a
            // request is pending.
            if (inDraw)
                return;
            OnClickBuyBtn(DrawType.One);
        }, UIBase.ButtonAniType.shake);
        BindButton(tenBtn, () =>
        {
            if (inDraw)
                return;
            OnClickBuyBtn(DrawType.Ten);
        }, UIBase.ButtonAniType.shake);
        BindButton(fiftyBtn, () =>
        {
            if (inDraw)
                return;
            OnClickBuyBtn(DrawType.Fifty);
        }, UIBase.ButtonAniType.shake);
        BindButton(goldBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        }, UIBase.ButtonAniType.shake);
    }

    private void OnUpdateGold(long value)
    {
        BindText(c1, value.ToString());
    }

    private void OnUpdateDivineKey(long value)
    {
        BindText(c2, value.ToString());
    }

    private void OnUpdateDivineMoney(long value)
    {
        BindText(c3, value.ToString());
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    private void ShowPanel()
    {
        //服务器请求一下抽奖历史信息
        MessageHandler.OnLogicHistoryReq();
        //显示价格
        BindText(onePrice, oneInfo.Price.ToString());
        // Each row's CapitalID is cast to the currency enum to pick the icon shown beside its
        // price.
        oneImage.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)oneInfo.CapitalID);
        BindText(tenPrice, tenInfo.Price.ToString());
        tenImage.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)tenInfo.CapitalID);
        BindText(twePrice, tweInfo.Price.ToString());
        tweImage.spriteName = ObjectManager.mRole.GetCapitalIcon((MoneyRecordData.CapitalType)tweInfo.CapitalID);

        //加载物品
        string[] showItems = GameConfigManager.GetStrVal("ShowDivineItems").Split(new char[] { ',' });
        // Config ids that resolve to no item are skipped, so later ids move up one slot.
        List<ItemInfo> itemList = new List<ItemInfo>();
        foreach (var temp in showItems)
        {
            ItemInfo item = UtilsProp.GetItemInfo(temp);
            if (item == null)
                continue;
            itemList.Add(item);
        }

        if (normalList == null)
        {
            normalList = new List<NormalItem>();
        }
        normalList.Clear();
        // One showcase item goes into each child slot of showItemsParent; extra ids are ignored
        // and extra slots stay empty. For example, four slots and config "a,b,c" with b unknown
        // give itemList [a, c], which fills slots 0 and 1 only.
        for (int i = 0; i < showItemsParent.transform.childCount; i++)
        {
            if (itemList.Count >= (i + 1))
            {
                var temp = UIManager.CreateNormalItem(itemList[i], 0);
                temp.transform.AttachTo(showItemsParent.transform.GetChild(i));
                normalList.Add(temp);
                // Only the first two showcase items get the effect. It loads asynchronously, and
                // when the callback returns a GameObject, it is attached to the item and recorded
                // in effList.
                if (i < 2)
                {
                    Instance.Get<EffectControl>().LoadEffectAsset("Effect_UI_pan4", (args) =>
                        {
                            GameObject prefab = args[0] as GameObject;
                            if (prefab != null)
                            {
                                prefab.transform.AttachTo(temp.transform);
                                if (effList == null)
                                {
                                    effList = new List<GameObject>();
                                }
                                effList.Add(prefab);
                            }
                        });
                }
            }
        }
    }

    /// <summary>
    /// 点击开始购买
    /// </summary>
    private void OnClickBuyBtn(DrawType type)
    {
        // With an unknown type the defaults stay in place: price 0 in gold.
        int price = 0;
        MoneyRecordData.CapitalType capitalType = MoneyRecordData.CapitalType.CAPITAL_Gold;
        switch (type)
        { 
            case DrawType.One:
                {
                    price = oneInfo.Price;
                    capitalType = (MoneyRecordData.CapitalType)oneInfo.CapitalID;
                    break;
                }
            case DrawType.Ten:
                {
                    price = tenInfo.Price;
                    capitalType = (MoneyRecordData.CapitalType)tenInfo.CapitalID;
                    break;
                }
            case DrawType.Fifty:
                {
                    price = tweInfo.Price;
                    capitalType = (MoneyRecordData.CapitalType)tweInfo.CapitalID;
                    break;
                }
            default:
                break;
        }
        //监测购买条件
        if (ObjectManager.mRole.HaveEnoughMoney(capitalType, price, true))
        {
            // The request is sent only when HaveEnoughMoney passes for the row's currency and
            // price; otherwise nothing changes and inDraw stays false.
            LuckyDraw(type);
        }
    }

    //抽奖
    private void LuckyDraw(DrawType type)
    {
        // inDraw is set before the request, so further draw clicks are dropped until DrawCallBack.
        inDraw = true;                                                                                                                                                            
        buyFunc = LuckyDraw;
        drawType = type;
        switch (type)
        { 
            case DrawType.One:
                // The server receives the row's Number (1, 10 or 20), not the enum value.
                MessageHandler.OnLogicLuckyDraw(oneInfo.Number);
                break;
            case DrawType.Ten:
                MessageHandler.OnLogicLuckyDraw(tenInfo.Number);
                break;
            case DrawType.Fifty:
                MessageHandler.OnLogicLuckyDraw(tweInfo.Number);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 抽奖后结果
    /// </summary>
    /// <param name="args"></param>
    public void DrawCallBack(params object[] args)
    {
        // inDraw is cleared before the null check, so even an empty result re-enables the draw
        // buttons.
        inDraw = false;
        if (args == null)
        {
            return;
        }
        // The parameter order matches DivineAwardPanel.OnOpen: args[0] is the purchase-reward
        // string and args[1] the award list, followed by the repeat callback and the draw type.
        // args needs at least two entries.
        object[] actArgs = new object[]{args[0],args[1],buyFunc,drawType};
        
        // The award panel is opened by its type name.
        UIManager.CreatePanel(typeof(DivineAwardPanel).ToString(), true, actArgs);
    }

    /// <summary>
    /// 更新历史信息
    /// </summary>
    /// <param name="historyList"></param>
    public void UpdateHistory(List<MessageHandler.DivineHistory> historyList)
    {
        if (historyList == null)
        {
            // A null list leaves the existing history text unchanged.
            return;
        }
        List<string> strList = new List<string>();
        foreach (var temp in historyList)
        {
            // Each line fills a localized template with the player name, the item name as coloured
            // by GetColorName, and the count.
            string tempStr = string.Format(TextManager.GetUIString("DivineWeaponPanel_history_text"), temp.pName, ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(temp.itemId)), temp.count);
            strList.Add(tempStr);
        }
        if (historyText != null)
        {
            // Lines are joined with newlines into the text that is the scroll view's content; an
            // empty list clears it.
            historyText.text = string.Join("\n", strList.ToArray());
        }
    }
    
    #endregion // Private Methods End
}
