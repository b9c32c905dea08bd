/*
 * Runs a multi-tab mall panel with a goods shop, a cross-server commerce exchange with buy and
 * sell sides, VIP rewards, recharge rows, and month and forever cards. OnInit calls every Init*
 * method once, OnOpen calls every Open* method and then picks a starting tab from the open
 * parameters, and OnHide undoes the Open* work through the matching Hide* methods. OnClose
 * destroys the parts' pools first and then calls OnHide, so the hide steps also run on close. The
 * parts share role data on ObjectManager.mRole, prefab pools keyed by PoolKey, and several detail
 * widgets that are rebound on each selection. The shop tab is built only when the server's shop
 * list reply arrives through payShoppingCallBack, which invokes InitShopPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.CommonDefine;
using Galletro.GameLogic;
using Galletro.MallSystem;
using Galletro.ServerHandler;

/// <summary>
/// 现金商店界面
/// </summary>
public class PayShoppingPanel : PanelLogic
{
	/// <summary>
	/// Property name on the role data object. RefreshCardInfo reads it as a 64-bit end time and
	/// treats the month card as active while that time is later than the current UTC time.
	/// </summary>
	public const string PROP_MONTH_CARD_END_DATE = "MonthCardEndDate";
	/// <summary>
	/// Property name for the forever card. RefreshCardInfo reads it as an int and treats any value
	/// above zero as owned, while IsShowForeverCardRedPoint reads it as a 64-bit value and accepts
	/// any nonzero value.
	/// </summary>
	public const string PROP_FOREVER_CARD_END_DATE = "ForeverCardState";

    /// <summary>
    /// Bit field property. A card type's bit is tested with a shift by that type's number, and a
    /// zero bit means that card's daily welfare has not been picked yet.
    /// </summary>
    public const string PROP_CARD_PICKED_FLAG = "CardPickedFlag";

    public enum CardState
    {
        NoBuy = 0,//0未购买
        NoGet,//1已购买未领取
        Get//2已领取
    };

    public PayShoppingPanel() : base("PayShoppingPanel")
    {
    }

    #region 充值界面
    /// <summary>
    /// Template object for recharge rows. LoadPanel registers it as the Prefab_PayGoldItem pool
    /// source the first time the pool is missing.
    /// </summary>
    private GameObject payGoldItem;
    private LoopHorizontalScrollRect loopScroll_PayGoldItem;

    /// <summary>
    /// OnInit calls this after InitShop, and InitShop is where closeBtn is looked up, so moving
    /// this call earlier would bind a null button.
    /// </summary>
    public void InitChargePanel()
    {
        base.OnInit();
        this.payGoldItem = FindChild(gameObject, "PayGoldItem");
        this.loopScroll_PayGoldItem = FindChild<LoopHorizontalScrollRect>(gameObject, "PayScrollView");

        BindButton(closeBtn, HideSelf, ButtonAniType.shake);
    }

    public void OpenChargePanel()
    {
        LoadPanel();
    }

    /// <summary>
    /// OnClose calls this before OnHide, so the recharge pool is destroyed here and HideChargePanel
    /// then runs against it.
    /// </summary>
    private void CloseChargePanel()
    {
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_PayGoldItem);
    }

    /// <summary>
    /// Returns pooled rows and clears the scroll so the next LoadPanel starts from an empty list.
    /// </summary>
    private void HideChargePanel()
    {
        UIManager.ClearUIPrefabPool(PoolManagerUtils.PoolKey.Prefab_PayGoldItem);
        LoopScrollManager.Clear(loopScroll_PayGoldItem);
    }

    /// <summary>
    /// Refreshes the live scroll in place. The row count given to LoopScrollManager.Start in
    /// LoadPanel is not passed again, so a change in the length of payShopsInfo needs LoadPanel to
    /// run again.
    /// </summary>
    public void OnInfoChanged()
    {
        loopScroll_PayGoldItem.RefreshData();
    }

    private void LoadPanel()
    {
        // The HasPool guard keeps a second open from registering the pool twice. CloseChargePanel
        // destroys it, so the open that follows a close creates it again.
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_PayGoldItem))
        {
            UIManager.CreateUIPrefabPool<PayGoldItem>(PoolManagerUtils.PoolKey.Prefab_PayGoldItem, payGoldItem);
        }

        // The row count comes from the same list that LoopScrollCallBack indexes, so the list must
        // not shrink while the scroll is live or a row index would fall outside it.
        int count = ObjectManager.mRole.payShopsInfo.Count;
        Debug.Log("pay shops Info:" + count);
        foreach (MessageDefine.PayShopItem item in ObjectManager.mRole.payShopsInfo)
        {
            Debug.Log("Pay Item:" + item.productId);
        }
        // Start takes the row count, the bind callback, a recycle callback that pushes a row back
        // into the PayGoldItem pool, and a factory that takes a row from that pool.
        LoopScrollManager.Start(loopScroll_PayGoldItem, count, LoopScrollCallBack,
                    (x, index) =>
                    {
                        UIManager.RecycleCommonUI<PayGoldItem>
                                (PoolManagerUtils.PoolKey.Prefab_PayGoldItem, x.gameObject);
                    },
                    () =>
                    {
                        return UIManager.LoadCommonUIs<PayGoldItem>(
                            PoolManagerUtils.PoolKey.Prefab_PayGoldItem).gameObject;
                    }
                );
    }

    private void LoopScrollCallBack(GameObject item, int index, bool bRefresh)
    {
        // A null row ends the bind with nothing shown.
        if (item == null)
        {
            return;
        }
        PayGoldItem prefab = item.GetComponent<PayGoldItem>();
        if (prefab != null)
        {
            // Init runs before Open on every bind, so a recycled row is reset before it shows the
            // payShopsInfo entry at this index.
            prefab.Init();
            prefab.Open(ObjectManager.mRole.payShopsInfo[index]);
        }

    }
    #endregion
    #region 跨服交易所
    /// <summary>
    /// Template for commerce result rows. InitCommercePanel registers it as the
    /// Prefab_CommerceItemPrefab pool, and SelectedItems pops and pushes rows from that pool.
    /// </summary>
    private GameObject commerceItem;
    //一级目录预制件
    private GameObject firstLevelPrafab;
    //二级目录预制件
    private GameObject secondLevelPrafab;
    //左侧目录根节点
    private GameObject leftTabRoot;
    //搜索结果
    private LoopVerticalScrollRect resultScroll;

    //选中物品名字
    private Text selectedName;
    //选中物品描述
    private Text selectedDesc;
    //选中物品价格调整
    private Text priceChangeText;
    //选择物品总价
    private Text totlePriceText;
    /// <summary>
    /// Placeholder shown when nothing is selected. It is always toggled opposite to itemDitials.
    /// </summary>
    private GameObject unSelectedText;
    /// <summary>
    /// Detail block for the selected buy or sell item, kept hidden until SelecteItem,
    /// SelectedSellItem or DefultSell shows it.
    /// </summary>
    private GameObject itemDitials;


    /// <summary>
    /// Sprite and label of the buy button. SelecteItem switches both between the sold-out state and
    /// the purchasable state.
    /// </summary>
    private UGUISprite commerceBuySprite;
    private Text lblCommerceBuy;
    //购买按钮
    private Button buyBtn;
    //出售按钮
    private Button sellBtn;
    //修改数量
    private Button changeNum;
    /// <summary>
    /// ChangeNumA raises and ChangeNumP lowers the count in sellNum. Every buy or sell selection
    /// rebinds them so their closures use the price and limit of the current item.
    /// </summary>
    private Button changeNumA;
    private Button changeNumP;
    private Text sellNum;
    /// <summary>
    /// Multiplier read from game config and applied to the sell price in SelectedSellItem. With
    /// ItemPrice 1000, rate 0.1 and a multiplier of 0.8, the price is (long)(1000 * 1.1 * 0.8) =
    /// 880.
    /// </summary>
    private float sellRate;

    /// <summary>
    /// Currency icons. A buy selection shows buyMoneyIcon and a sell selection shows sellMoneyIcon.
    /// </summary>
    private GameObject buyMoneyIcon;
    private GameObject sellMoneyIcon;
    //剩余量
    private Text canSellText;

    /// <summary>
    /// Selection markers that are reparented under the chosen row. The recycle callbacks move them
    /// back under the panel so a pooled row does not carry a marker into its next use.
    /// </summary>
    private Transform selecteItem;
    private Transform selecteSellItem;
    /// <summary>
    /// Highlight images for the chosen first-level and second-level entries in the left tree.
    /// </summary>
    private GameObject fSelectedImg;
    private GameObject sSelectedImg;

    /// <summary>
    /// Tab actions that BindTab builds from the BuyTab and SellTab entries. OpenCommercePart
    /// invokes index 0, and OnOpen invokes index 1 for a sell request.
    /// </summary>
    private List<Action> commerceAction;
    //1购买，2出售
    private int tabType;
    //数据接收控制
    private bool hasCreat;

    /// <summary>
    /// Balance labels updated by OnTradeSilverCallback and OnTradeCopperCallback.
    /// </summary>
    private Text tradeSliverText;
    private Text copperText;

    /// <summary>
    /// LayoutElement of each first-level row, in template order. SelectedFirstLevel changes its
    /// preferredHeight to expand or collapse the row.
    /// </summary>
    private List<LayoutElement> firstLevels;
    /// <summary>
    /// Second-level row objects keyed as "firstIndex_secondIndex". CreatPanel fills it and
    /// SelectedItems looks rows up using lastSelected.
    /// </summary>
    private Dictionary<string, GameObject> secondLevelByKey;
    /// <summary>
    /// These lists start empty in InitCommercePanel and are rebuilt by CreatPanel.
    /// </summary>
    private List<GameObject> secondList;
    /// <summary>
    /// Every object that CreatPanel instantiates, kept so that HideCommercePanel can destroy them.
    /// </summary>
    private List<GameObject> firstList;
    /// <summary>
    /// True until the first default selection has been scheduled. FirstSelected clears it,
    /// HideCommercePanel sets it again, and SelectItem clears it so a deep link is not overwritten
    /// by the default.
    /// </summary>
    private bool bfirst;
    /// <summary>
    /// Index of the expanded first-level row, or -1 when every row is collapsed.
    /// </summary>
    private int lastSelected;
    /// <summary>
    /// Item ids of the current second-level group. Result row n shows selectedItems[n].
    /// </summary>
    private string[] selectedItems;
    /// <summary>
    /// Maps each Text that shows a trade-silver price to its raw value, so OnTradeSilverCallback
    /// can recolour every visible price when the balance changes. The recycle callback removes a
    /// row's entry.
    /// </summary>
    private Dictionary<Text, long> checkPrice;

    //选中的购买物品ID
    private string selectedBuyItemID;
    /// <summary>
    /// Scroll list of bag items that can be sold, filled by SetOwnItem.
    /// </summary>
    private LoopVerticalScrollRect bagItemScroll;

    /// <summary>
    /// Called once from OnInit with the CommerceMiddle node. It collects the widgets, resets
    /// selection state, registers the result-row pool and builds the buy and sell tabs.
    /// </summary>
    public void InitCommercePanel(GameObject commerceRoot)
    {
        // These resets match the values that HideCommercePanel restores, so every open starts from
        // the same state.
        checkPrice = new Dictionary<Text, long>();
        hasCreat = false;
        bfirst = true;
        lastSelected = -1;

        selecteItem = FindChild<Transform>(commerceRoot, "SelecteItem");
        selecteSellItem = FindChild<Transform>(commerceRoot, "SelecteSellItem");

        buyMoneyIcon = FindChild(commerceRoot, "BuyMoneyIcon");
        sellMoneyIcon = FindChild(commerceRoot, "SellMoneyIcon");

        commerceItem = FindChild(commerceRoot, "CommerceItem");

        // Both highlight images are searched from the panel root, not from commerceRoot.
        fSelectedImg = FindChild(gameObject, "FSelectedImg");
        sSelectedImg = FindChild(gameObject, "SSelectedImg");

        resultScroll = FindChild<LoopVerticalScrollRect>(commerceRoot, "ResultScroll");
        leftTabRoot = FindChild(commerceRoot, "LeftTabRoot");
        firstLevelPrafab = FindChild(commerceRoot, "FirstLevel");
        priceChangeText = FindChild<Text>(commerceRoot, "PriceChangeText");
        totlePriceText = FindChild<Text>(commerceRoot, "TotlePriceText");
        secondLevelPrafab = FindChild(commerceRoot, "SecondLevel");
        unSelectedText = FindChild(commerceRoot, "UnSelected");
        itemDitials = FindChild(commerceRoot, "ItemDitials");
        selectedName = FindChild<Text>(commerceRoot, "SelectedName");
        selectedDesc = FindChild<Text>(commerceRoot, "SelectedDesc");

        canSellText = FindChild<Text>(commerceRoot, "CanSellText");
        buyBtn = FindChild<Button>(commerceRoot, "BuyBtn");
        // The buy button's label and sprite are cached so SelecteItem can switch the button
        // between sold-out and purchasable.
        lblCommerceBuy = FindChild<Text>(buyBtn.gameObject, "Text");
        commerceBuySprite = buyBtn.gameObject.GetComponent<UGUISprite>();
        sellBtn = FindChild<Button>(commerceRoot, "SellBtn");
        changeNum = FindChild<Button>(commerceRoot, "ChangeNum");
        changeNumA = FindChild<Button>(commerceRoot, "ChangeNumA");
        changeNumP = FindChild<Button>(commerceRoot, "ChangeNumP");
        sellNum = FindChild<Text>(commerceRoot, "SellNum");

        bagItemScroll = FindChild<LoopVerticalScrollRect>(commerceRoot, "BagItemScroll");
        tradeSliverText = FindChild<Text>(commerceRoot, "OwnCoinText");
        copperText = FindChild<Text>(commerceRoot, "CopperText");

        firstLevels = new List<LayoutElement>();
        secondList = new List<GameObject>();
        firstList = new List<GameObject>();
        // Created once here. SetOwnItem clears and refills it on every open.
        ownedItems = new DictionaryEx<string, PackDataViewBaseItem>();

        // Read once at init, so a config change takes effect only after the panel is initialised
        // again.
        sellRate = GameConfigManager.GetFloatVal("CommerceSellRate");

        // Details stay hidden until an item is selected.
        itemDitials.SetActive(false);
        unSelectedText.SetActive(true);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CommerceItemPrefab, commerceItem);

        // The buy and sell tab actions must exist before OpenCommercePart, which calls
        // commerceAction[0].
        commerceAction = InitCharacterTabDic(commerceRoot);

        // Leaves this panel and opens the separate ShopPanel.
        BindButton(FindChild<Button>(commerceRoot, "GotoShop"),
        () =>
        {
            HideSelf();
            UIManager.CreatePanel<ShopPanel>();
        });
    }

    /// <summary>
    /// Fills the sell list first, then switches to the buy tab, then subscribes to the two
    /// balances. It builds the category tree right away when cached commerce data is still fresh,
    /// or clears the cache, asks the server again and builds the tree once the reply arrives.
    /// </summary>
    private void OpenCommercePart()
    {
        SetOwnItem();

        // The buy tab action runs DefultBuy. This happens before the stale cache is cleared below,
        // so it can still select from the cached commerceInfos.
        commerceAction[0]();

        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnTradeCopperCallback);

        // A refresh time earlier than the current UTC time means the cached prices are stale. The
        // cache is emptied and a new list is requested with argument 0.
        if (ObjectManager.mRole.nextRefreshTime < UtilTools.GetUTCTime())
        {
            ObjectManager.mRole.commerceInfos.Clear();
            MessageHandler.OnCommerceList(0);
            // CreatPanelDel waits on the list-done event. HideCommercePanel removes it, so a reply
            // that arrives after hiding does not build a tree.
            ObjectManager.mRole.commerceListDataOver.AppendCalls(CreatPanelDel);
        }
        else
        {
            CreatPanel();
        }
    }

    /// <summary>
    /// Adapts CreatPanel to the object[] signature that commerceListDataOver calls with.
    /// </summary>
    private void CreatPanelDel(object[] args)
    {
        CreatPanel();
    }

    /// <summary>
    /// Besides the balance label, every price registered in checkPrice is rebuilt through
    /// GetPriceString, so prices turn red or back to plain as the trade-silver balance crosses
    /// them.
    /// </summary>
    private void OnTradeSilverCallback(long value)
    {
        if (tradeSliverText != null)
        {
            tradeSliverText.text = value.ToString();
        }
        foreach (var item in checkPrice)
        {
            item.Key.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, item.Value);
        }
    }

    private void OnTradeCopperCallback(long value)
    {
        if (copperText != null)
        {
            copperText.text = value.ToString();
        }
    }

    /// <summary>
    /// Moves the first-level highlight under the given row and makes it the first sibling, so UGUI
    /// draws it before, and therefore behind, the row's other children.
    /// </summary>
    private void SetFSelectedImg(GameObject par)
    {
        fSelectedImg.gameObject.SetActive(true);
        fSelectedImg.transform.AttachTo(par.transform);
        fSelectedImg.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Same as SetFSelectedImg, for the second-level highlight.
    /// </summary>
    private void SetSSelectedImg(GameObject par)
    {
        sSelectedImg.gameObject.SetActive(true);
        sSelectedImg.transform.AttachTo(par.transform);
        sSelectedImg.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Builds the buy and sell sub-tabs inside the commerce part. It is a separate overload from
    /// the parameterless InitCharacterTabDic, which builds the main tab strip.
    /// </summary>
    private List<Action> InitCharacterTabDic(GameObject commerceRoot)
    {
        ToggleTab[] toggleTabs = new ToggleTab[2];
        ToggleTab _toggle = new ToggleTab();

        // One shared selected-state text and image are passed to BindTab for both tabs.
        var tabText = FindChild<Text>(commerceRoot, "TextSelected");
        var tabImage = FindChild<Image>(commerceRoot, "TabSelected");

        _toggle.m_TabBtn = FindChild<Button>(commerceRoot, "BuyTab");
        _toggle.m_TabPanel = FindChild(commerceRoot, "BuyMoudle");
        _toggle.m_TabText = FindChild<Text>(_toggle.m_TabBtn.gameObject, "TextNormal");
        _toggle.m_ToggleAction = DefultBuy;
        toggleTabs[0] = _toggle;

        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(commerceRoot, "SellTab");
        _toggle.m_TabPanel = FindChild(commerceRoot, "SellMoudle");
        _toggle.m_TabText = FindChild<Text>(_toggle.m_TabBtn.gameObject, "TextNormal");
        _toggle.m_ToggleAction = DefultSell;
        toggleTabs[1] = _toggle;

        // Selecting the buy tab runs DefultBuy and selecting the sell tab runs DefultSell.
        return BindTab(toggleTabs, tabImage, tabText);
    }

    /// <summary>
    /// Builds the left tree from CommerceClientData: one first-level row per template and
    /// LevelCount second-level rows inside it. Each second-level row selects group j of its
    /// template. Setting hasCreat at the end releases SelectItem's polling timer.
    /// </summary>
    public void CreatPanel()
    {
        secondList = new List<GameObject>();
        firstList = new List<GameObject>();
        firstLevels = new List<LayoutElement>();
        secondLevelByKey = new Dictionary<string, GameObject>();

        CommerceClient[] commerce = TemplateManager.GetTemplateData<CommerceClientData>().data;
        for (int i = 0; i < commerce.Length; i++)
        {
            // A copy of the loop index for the closure. A C# for-loop variable is shared by all
            // iterations, so capturing i directly would make every button use the final value.
            int indexi = i;
            CommerceClient _data = commerce[i];
            GameObject _firstLevel = UnityEngine.Object.Instantiate(firstLevelPrafab) as GameObject;
            _firstLevel.FindChild<Text>("Text").text = TextManager.GetString(_data.LevelCountStr);

            firstLevels.Add(_firstLevel.GetComponent<LayoutElement>());
            firstList.Add(_firstLevel);

            for (int j = 0; j < _data.LevelCount; j++)
            {
                GameObject _secondLevel = UnityEngine.Object.Instantiate(secondLevelPrafab) as GameObject;
                secondList.Add(_secondLevel);
                // The label key is LevelCountStr followed by the two-digit index, so j = 3 adds
                // "03".
                _secondLevel.FindChild<Text>("SecondLevelText").text = TextManager.GetString(
                    UtilTools.StringBuilder(_data.LevelCountStr, j.ToString("00")));
                // Per-iteration copy for the closure, for the same reason as indexi.
                int index = j;
                BindButton(_secondLevel.GetComponent<Button>(),
                ()=>
                {
                    SelectedItems(_data, index);
                });
                _secondLevel.SetActive(true);
                // Second-level rows go under the "Node" child. SelectedFirstLevel counts that
                // child's children to size the expanded row.
                _secondLevel.transform.AttachTo(_firstLevel.FindChild("Node").transform);
                // With i = 1 and j = 2 the key is "1_2". Dictionary.Add throws on a repeated key,
                // but the dictionary is recreated at the top of this method and each i,j pair is
                // added once.
                secondLevelByKey.Add(i + "_" + j, _secondLevel);
            }

            _firstLevel.SetActive(true);
            _firstLevel.transform.AttachTo(leftTabRoot.transform);

            BindButton(_firstLevel.FindChild<Button>("FirstLevelBtn"),

            () => {
                SelectedFirstLevel(indexi);
            });
        }

        // Runs before hasCreat is set. FirstSelected only schedules work, so the order does not
        // change what the timer sees.
        FirstSelected();
        hasCreat = true;
    }

    /// <summary>
    /// Schedules the default selection once per open, because bfirst is cleared here. After a 0.1 s
    /// delay named "CommercePanelInit" it expands category 0, shows its first group and runs
    /// DefultBuy again so the detail block matches.
    /// </summary>
    private void FirstSelected()
    {
        if (!bfirst)
        {
            return;
        }

        bfirst = false;

        TimerManager.AddDelayTimer("CommercePanelInit", 0.1f,(object[] args) => {
            // The check avoids calling SelectedFirstLevel(0) on a row that is already expanded,
            // because that call would collapse it.
            if (lastSelected != 0)
            {
                SelectedFirstLevel(0);
            }
            // Indexes data[0], so at least one CommerceClient template must exist.
            SelectedItems(TemplateManager.GetTemplateData<CommerceClientData>().data[0], 0);
            DefultBuy();
        });
    }

    /// <summary>
    /// Works as an accordion. Every row is 60 high, and the chosen row grows to 60 + 50 per child +
    /// 5 per gap; four children give 60 + 200 + 15 = 275. Clicking the expanded row again collapses
    /// it and sets lastSelected to -1.
    /// </summary>
    private void SelectedFirstLevel(int index)
    {
        int count = 0;
        // The highlight moves to the clicked row even when the click collapses it.
        SetFSelectedImg(firstLevels[index].gameObject.FindChild("FirstLevelBtn"));
        if (lastSelected == index)
        {
            firstLevels[index].preferredHeight = 60;
            lastSelected = -1;
            return;
        }
        for (int i = 0; i < firstLevels.Count; i++)
        {
            if (i != index)
            {
                firstLevels[i].preferredHeight = 60;
            }
            else
            {
                count = firstLevels[i].gameObject.FindChild<RectTransform>("Node").childCount;
                // With zero children this gives 60 + 0 - 5 = 55, slightly less than the collapsed
                // height.
                firstLevels[i].preferredHeight = 60 + (count * 50) + 5 * (count - 1);
            }
        }
        lastSelected = index;
    }

    /// <summary>
    /// 选中二级目录，刷新搜索结果
    /// </summary>
    /// <param name="data">一级目录数据</param>
    /// <param name="_index">二级目录序号</param>
    private void SelectedItems(CommerceClient data, int _index)
    {
        GameObject selectedObj = null;
        // The key uses lastSelected, not the template's own index. When nothing is expanded the
        // key is "-1_n", no row matches and the highlight stays where it was.
        if (secondLevelByKey.TryGetValue(UtilTools.StringBuilder(lastSelected, "_", _index), out selectedObj))
        {
            SetSSelectedImg(selectedObj);
        }
        // Clearing the buy selection lets FreshItemsCallBack auto-select row 0 of the new group.
        selectedBuyItemID = string.Empty;
        // Value holds groups separated by ';' with item ids separated by ','. For "A,B;C" and
        // _index 1 the group is "C". An _index past the last group throws
        // IndexOutOfRangeException.
        string itemIds = data.Value.Split(new char[] { ';' })[_index];
        // Clearing first sends the old rows through the recycle callback before the new count is
        // started.
        LoopScrollManager.Clear(resultScroll);
        selectedItems = itemIds.Split(new char[] { ',' });
        LoopScrollManager.Start(resultScroll, selectedItems.Length, FreshItemsCallBack,
        (item, index) =>
        {
            if (item == null)
            {
                return;
            }
            // The row's price text is removed from checkPrice so balance updates stop writing to a
            // pooled row.
            Text moneyText = item.gameObject.FindChild<Text>("MoneyText");
            if (moneyText != null)
            {
                checkPrice.Remove(moneyText);
            }
            NormalItem normalItem = item.GetComponentInChildren<NormalItem>();
            if (normalItem != null)
            {
                // The icon that FreshItemsCallBack created is returned to the NormalItem pool
                // separately from the row.
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
            }
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CommerceItemPrefab, item.gameObject);
            // A selection marker found on the row is moved back under the panel and hidden, so the
            // marker survives the row's reuse.
            Transform selected = item.FindChild<Transform>("SelecteItem");
            if (selected != null)
            {
                selected.AttachTo(this.transform);
                selected.gameObject.SetActive(false);
            }
        },
        () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CommerceItemPrefab);
        });
    }

    /// <summary>
    /// 交易所搜索菜单选择物品
    /// </summary>
    private void SelecteItem(ItemInfo itemInfo, float rate, long price, int leftCount, Transform obj = null)
    {
        if (obj != null)
        {
            selecteItem.gameObject.SetActive(true);
            selecteItem.AttachTo(obj);
        }
        // Hides the sell-only "can sell" row that SelectedSellItem shows.
        canSellText.transform.parent.gameObject.SetActive(false);
        selectedBuyItemID = itemInfo.strID;

        sellMoneyIcon.SetActive(false);
        buyMoneyIcon.SetActive(true);

        itemDitials.SetActive(true);
        unSelectedText.SetActive(false);

        // rate is a fraction. 0.125 shows a green "+12.50%", -0.05 shows a red "-5.00%", and 0
        // shows a plain "0%" without two decimals.
        if (rate > 0)
        {
            priceChangeText.text = LabelTool.GreenString(UtilTools.StringBuilder("+", (rate * 100).ToString("0.00"), "%"));
        }
        else if (rate < 0)
        {
            priceChangeText.text = LabelTool.RedString(UtilTools.StringBuilder((rate * 100).ToString("0.00"), "%"));
        }
        else
        {
            priceChangeText.text = UtilTools.StringBuilder(rate * 100, "%");
        }
        // The total is written and also registered in checkPrice, so a later trade-silver change
        // recolours it.
        totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price);
        UpdateTotlePrice(price);
        selectedName.text = ObjectManager.mRole.GetColorName(itemInfo);
        selectedDesc.text = TextManager.GetPropsString(
            UtilTools.StringBuilder(itemInfo.strID, "_desc"));
        // With no stock left the count starts at 0 rather than 1.
        if (leftCount == 0)
        {
            sellNum.text = "0";
        }
        else
        {
            sellNum.text = "1";
        }
        buyBtn.gameObject.SetActive(true);
        sellBtn.gameObject.SetActive(false);
                    
        BindButton(changeNum,
        () =>
        {
            // The input panel allows 1 to leftCount, and its result updates both the count and the
            // total.
            NumInputPanel.ShowInputPanel(1, leftCount,
            (int result) =>
            {
                sellNum.text = result.ToString();
                totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price * result);
                UpdateTotlePrice(price * result);
            });
        });

        BindButton(changeNumA,
        () =>
        {
            int result = UtilTools.IntParse(sellNum.text);
            // The count stops at leftCount; with leftCount 3 and a displayed 3, the click does
            // nothing.
            if (leftCount == result)
            {
                return;
            }
            result++;
            sellNum.text = result.ToString();
            totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price * result);
            UpdateTotlePrice(price * result);
        });

        BindButton(changeNumP,
        () =>
        {
            int result = UtilTools.IntParse(sellNum.text);
            // The count can go down to 0 on the buy side.
            if (result == 0)
            {
                return;
            }
            result--;
            sellNum.text = result.ToString();
            totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price * result);
            UpdateTotlePrice(price * result);
        });

        // Sold-out state: listeners are removed, the button is made non-interactive and its sprite
        // is swapped.
        if (leftCount == 0)
        {
            lblCommerceBuy.text = TextManager.GetUIString("ShopPanel_Nothing");
            buyBtn.onClick.RemoveAllListeners();
            buyBtn.interactable = false;
            commerceBuySprite.spriteName = "button001_04";
        }
        else 
        {
            lblCommerceBuy.text = TextManager.GetUIString("PayShoppingPanel_BuyBtn");
            commerceBuySprite.spriteName = "button001_02";
            buyBtn.interactable = true;
            BindButton(buyBtn,
            () =>
            {
                int result = UtilTools.IntParse(sellNum.text);
                // The cast binds to price alone, so the cost is computed in int as (int)price *
                // result. The purchase is sent right away when HaveEnoughMoney returns true, and
                // the lambda is handed to HaveEnoughMoney as well.
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, (int)price * result, true,
                () =>
                {
                    // This send reads sellNum when the lambda runs, not when it was created.
                    MessageHandler.OnCommerceBuy(itemInfo.strID, UtilTools.IntParse(sellNum.text));
                }
                )){
                    MessageHandler.OnCommerceBuy(itemInfo.strID, UtilTools.IntParse(sellNum.text));
                }
            });
        }
    }

    /// <summary>
    /// Inserts or updates the entry for the shared total label, so checkPrice keeps a single entry
    /// for it however many selections are made.
    /// </summary>
    private void UpdateTotlePrice(long price)
    {
        if (checkPrice.ContainsKey(totlePriceText))
        {
            checkPrice[totlePriceText] = price;
        }
        else
        {
            checkPrice.Add(totlePriceText, price);
        }
    }

    /// <summary>
    /// Refreshes the live result scroll in place. FreshItemsCallBack skips creating a new icon when
    /// it is called with bRefresh true.
    /// </summary>
    public void RefreshBuyItems()
    {
        LoopScrollManager.RefreshData(resultScroll);
    }

    /// <summary>
    /// Binds result row index to item selectedItems[index]. The price is the template price scaled
    /// by the server rate and truncated: ItemPrice 200 with rate -0.1 gives 180. The remaining
    /// amount is SaleAbleNum minus recorded purchases: 10 - 4 = 6.
    /// </summary>
    void FreshItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        item.SetActive(true);
        ItemInfo itemInfo = UtilsProp.GetItemInfo(selectedItems[index]);
        item.FindChild<Text>("Name").text = ObjectManager.mRole.GetColorName(itemInfo);
       
        if (!bRefresh)
        {
            // The icon is created only on a first bind. The recycle callback in SelectedItems
            // finds it again with GetComponentInChildren.
            UIManager.CreateNormalItem(itemInfo, 0, null).transform.AttachTo(item.FindChild<Transform>("NormalItemRoot"));
        }
        // info stays null for an id with no server data. Such a row shows no price or stock and
        // gets no click handler.
        CRoleObject.CommerceInfo info = null;

        Text priceText = item.FindChild<Text>("NumText");
        Text totlePricetext = item.FindChild<Text>("MoneyText");
        int left = 0;
        long price = 0;

        if (ObjectManager.mRole.commerceInfos.TryGetValue(itemInfo.strID, out info))
        {
            CommerceItem commerceTem = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(itemInfo.strID);
            if (commerceTem != null)
            {
                left = 0;
                price  = (long)(commerceTem.ItemPrice * (1 + info.rate));
                CommerceRecordItem recordInfo = new CommerceRecordItem();
                // Purchases are subtracted only when a record exists and its Values pass IsValid;
                // otherwise the full SaleAbleNum is shown. The new CommerceRecordItem above is
                // replaced by TryGetValue's out value.
                if (ObjectManager.mRole.commerceRecordData.GetAllData().TryGetValue(itemInfo.strID, out recordInfo)
                    && recordInfo.Values.IsValid())
                {
                    left = (commerceTem.SaleAbleNum - recordInfo.buyCount);
                }
                else
                {
                    left = commerceTem.SaleAbleNum;
                }

                priceText.text = left.ToString();

                totlePricetext.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price);
                // Registers the row's price text so OnTradeSilverCallback can recolour it.
                if (checkPrice.ContainsKey(totlePricetext))
                {
                    checkPrice[totlePricetext] = price;
                }
                else
                {
                    checkPrice.Add(totlePricetext, price);
                }

                // The click handler uses the price and left values computed at this bind.
                BindButton(item.GetComponent<Button>(), 
                ()=>{
                    SelecteItem(itemInfo, info.rate, price, left, item.transform);
                });
            }
        }
        // The row for "Item2010001", the same id DefultBuy falls back to, takes the buy marker
        // when the marker is hidden.
        if (itemInfo.strID.Equals("Item2010001") && selecteItem.gameObject.activeSelf == false)
        {
            selecteItem.gameObject.SetActive(true);
            selecteItem.AttachTo(item.transform);
        }
        // With nothing chosen, the first row that binds auto-selects itself when its id exists in
        // commerceInfos.
        if (string.IsNullOrEmpty(selectedBuyItemID) && index == 0 && info != null) 
        {
            // info is set here because the id has server data in commerceInfos.
            SelecteItem(itemInfo, info.rate, price, left, item.transform);
        }
    }

    /// <summary>
    /// Handler for the buy tab. It sets tabType to 1 so GetPriceString turns unaffordable prices
    /// red, falls back to "Item2010001" when nothing is chosen, and selects that item only if
    /// commerceInfos has server data for it. Passing no row object leaves the marker where it is.
    /// </summary>
    public void DefultBuy()
    {
        tabType = 1;
        if (string.IsNullOrEmpty(selectedBuyItemID)) 
        {
            selectedBuyItemID = "Item2010001";
        }
        CRoleObject.CommerceInfo info = null;
        ItemInfo itemInfo = UtilsProp.GetItemInfo(selectedBuyItemID);
        if (ObjectManager.mRole.commerceInfos.TryGetValue(selectedBuyItemID, out info))
        {
            int left = 0;
            CommerceItem commerceTem = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(itemInfo.strID);
            // Same formula as FreshItemsCallBack: the template price times (1 + rate), truncated
            // to long.
            long price = (long)(commerceTem.ItemPrice * (1 + info.rate));
            CommerceRecordItem recordInfo = new CommerceRecordItem();
            if (ObjectManager.mRole.commerceRecordData.GetAllData().TryGetValue(itemInfo.strID, out recordInfo)
                && recordInfo.Values.IsValid())
            {
                left = (commerceTem.SaleAbleNum - recordInfo.buyCount);
            }
            else
            {
                left = commerceTem.SaleAbleNum;
            }

            SelecteItem(itemInfo, info.rate, price, left);
        }
    }

    /// <summary>
    /// Handler for the sell tab. It sets tabType to 2 so GetPriceString stops colouring. It keeps
    /// the previous sell selection while that item is still owned, otherwise picks the first owned
    /// item, and shows the placeholder when nothing sellable is owned.
    /// </summary>
    public void DefultSell()
    {
        tabType = 2;
        if (ownedItems.Count > 0 && string.IsNullOrEmpty(selectedSellItemID))
        {
            // mList holds the keys in order, so mList[0] is the first uniqueId that SetOwnItem
            // added.
            SelectedSellItem(ownedItems[ownedItems.mList[0]]);
        }
        else if (ownedItems.Count > 0 && !string.IsNullOrEmpty(selectedSellItemID))
        {
            PackDataViewBaseItem item = null;
            if (ownedItems.TryGetValue(selectedSellItemID, out item))
            {
                SelectedSellItem(item);
            }
            else if (ownedItems.Count > 0)
            {
                SelectedSellItem(ownedItems[ownedItems.mList[0]]);
            }
        }
        else
        {
            itemDitials.SetActive(false);
            unSelectedText.SetActive(true);
        }
    }

    /// <summary>
    /// OnClose calls this before OnHide, so the result-row pool is gone before HideCommercePanel
    /// clears it.
    /// </summary>
    void CloseCommercePanel()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CommerceItemPrefab);
    }

    /// <summary>
    /// Restores the state that InitCommercePanel set, so the next open auto-selects again. Both
    /// highlights are moved back under the panel root before the tree rows are destroyed below, so
    /// they are not destroyed with them.
    /// </summary>
    void HideCommercePanel()
    {
        checkPrice = new Dictionary<Text, long>();
        hasCreat = false;
        bfirst = true;
        lastSelected = -1;
        SetFSelectedImg(gameObject);
        SetSSelectedImg(gameObject);
        // Drops a pending list-done callback so a late server reply does not build a tree while
        // the panel is hidden.
        ObjectManager.mRole.commerceListDataOver.RemoveCalls(CreatPanelDel);
        LoopScrollManager.Clear(resultScroll);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_CommerceItemPrefab);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnTradeCopperCallback);
        // Destroys every tree row that CreatPanel instantiated. The lists are emptied so a later
        // CreatPanel starts clean.
        for (int i = 0; i < firstList.Count; i++)
        {
            UnityEngine.Object.Destroy(firstList[i]);
        }
        firstList.Clear();
        for (int i = 0; i < secondList.Count; i++)
        {
            UnityEngine.Object.Destroy(secondList[i]);
        }
        secondList.Clear();
    }

    #region 出售部分 === 背包物品列表

    /// <summary>
    /// 索引列表 key:uniqueId,value:背包物品
    /// </summary>
    private DictionaryEx<string, PackDataViewBaseItem> ownedItems;

    /// <summary>
    /// Sets the own item.
    /// </summary>
    public void SetOwnItem()
    {
        Dictionary<int, PackDataViewBaseItem> packageItems = ObjectManager.mRole.GetPackageItemData().mPackItems;
        ownedItems.Clear();
        foreach (var item in packageItems)
        {
            string itemId = item.Value.itemInfo.strID;
            // HasTemplate is checked first, and the template is also null-checked before the item
            // is added.
            if (TemplateManager.GetTemplateData<CommerceItemData>().HasTemplate(itemId))
            {
                CommerceItem commerceItem = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(itemId);
                if (commerceItem != null)
                {
                    ownedItems.Add(item.Value.uniqueId, item.Value);
                }
            }
        }

        //刷新出售列表
        LoopScrollManager.Clear(bagItemScroll);
        LoopScrollManager.Start(bagItemScroll, ownedItems.Count, FreshBagItemCallBack,
        (item, index)=>{
            // The sell marker is moved out of the row before the row returns to the NormalItem
            // pool, so another list reusing that pool does not get the marker.
            Transform selectMark = item.FindChild<Transform>("SelecteSellItem");
            if (selectMark != null)
            {
                selectMark.AttachTo(this.transform);
                selectMark.gameObject.SetActive(false);
            }
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        },
        ()=>{
            return UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject;
        });
    }

    /// <summary>
    /// 背包物品列表刷新回调
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="index">Index.</param>
    private void FreshBagItemCallBack(GameObject item, int index,bool bRefresh)
    {
        NormalItem prefab = item.GetComponent<NormalItem>();
        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
        {
            itemInfo = ownedItems[ownedItems.mList[index]].itemInfo,
            btnAction = () =>
            {
                SelectedSellItem(ownedItems[ownedItems.mList[index]], item);
            },
            num = ownedItems[ownedItems.mList[index]].StackNumber,
            bTrade = ownedItems[ownedItems.mList[index]].bTrade,
        };
        prefab.Init();
        prefab.Open(param);
        // Rebinding the selected item reattaches the sell marker to its row.
        if (selectedSellItemID == ownedItems[ownedItems.mList[index]].uniqueId)
        {
            selecteSellItem.gameObject.SetActive(true);
            selecteSellItem.transform.AttachTo(item.transform);
        }
    }

    //选中的出售物品ID
    private string selectedSellItemID;
    /// <summary>
    /// Selecteds the sell item.
    /// </summary>
    /// <param name="viewItem">View item.</param>
    private void SelectedSellItem(PackDataViewBaseItem viewItem,GameObject obj = null)
    {
        if (obj != null)
        {
            selecteSellItem.gameObject.SetActive(true);
            selecteSellItem.transform.AttachTo(obj.transform);
        }
        selectedSellItemID = viewItem.uniqueId;
        itemDitials.SetActive(true);
        unSelectedText.SetActive(false);

        sellMoneyIcon.SetActive(true);
        buyMoneyIcon.SetActive(false);

        CommerceItem template = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(viewItem.itemInfo.strID);
        CRoleObject.CommerceInfo commerceInfo = null;
        long price = 0;
        if (ObjectManager.mRole.commerceInfos.TryGetValue(viewItem.itemInfo.strID, out commerceInfo))
        {
            if (commerceInfo.rate > 0)
            {
                priceChangeText.text = LabelTool.GreenString(UtilTools.StringBuilder("+", (commerceInfo.rate * 100).ToString("0.00"), "%"));
            }
            else if (commerceInfo.rate < 0)
            {
                priceChangeText.text = LabelTool.RedString(UtilTools.StringBuilder((commerceInfo.rate * 100).ToString("0.00"), "%"));
            }
            else
            {
                priceChangeText.text = UtilTools.StringBuilder(commerceInfo.rate * 100, "%");
            }
            price = (long)(template.ItemPrice*(1 + commerceInfo.rate) * sellRate);
            // The sell total is written as plain text and is not added to checkPrice, so balance
            // changes do not rewrite it.
            totlePriceText.text = price.ToString();
        }
        canSellText.transform.parent.gameObject.SetActive(true);
        int left = 0;
        CommerceRecordItem recordInfo = new CommerceRecordItem();
        if (ObjectManager.mRole.commerceRecordData.GetAllData().TryGetValue(viewItem.itemInfo.strID, out recordInfo)
            && recordInfo.Values.IsValid())
        {
            left = template.PurchaseAbleNum - recordInfo.sellCount;
        } 
        else
        {
            left = template.PurchaseAbleNum;
        }
        canSellText.text = left.ToString();
        selectedName.text = ObjectManager.mRole.GetColorName(viewItem.itemInfo);
        selectedDesc.text = TextManager.GetPropsString(UtilTools.StringBuilder(viewItem.itemInfo.strID, "_desc"));
        buyBtn.gameObject.SetActive(false);
        sellBtn.gameObject.SetActive(true);
        // Resets the count to 1 even when no sales are left.
        sellNum.text = "1";


        BindButton(changeNum, 
        ()=>{
            NumInputPanel.ShowInputPanel(1, Math.Min(viewItem.StackNumber,left), 
            (int result) =>
            {
                sellNum.text = result.ToString();
                totlePriceText.text = (price*result).ToString();
            }
        );
        });

        BindButton(changeNumA, 
        ()=>{
            int result = UtilTools.IntParse(sellNum.text);
            // Stops at the smaller of the stack size and the remaining sell count.
            if (Math.Min(viewItem.StackNumber,left) == result)
            {
                return;
            }
            result++;
            sellNum.text = result.ToString();
            totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price * result);
        });

        BindButton(changeNumP, 
        ()=>{
            int result = UtilTools.IntParse(sellNum.text);
            // The count can go down to 0 on the sell side.
            if (result == 0)
            {
                return;
            }
            result--;
            sellNum.text = result.ToString();
            totlePriceText.text = GetPriceString(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, price * result);
        });

        BindButton(sellBtn, 
        ()=>{
            // Sends the bag item's uniqueId, not its template id, with the displayed count.
            MessageHandler.OnCommerceSell(viewItem.uniqueId, UtilTools.IntParse(sellNum.text));
        });
    }
    #endregion

    /// <summary>
    /// 交易所部分
    /// </summary>
    /// <returns>The price string.</returns>
    /// <param name="capitalType">Capital type.</param>
    /// <param name="costValue">Cost value.</param>
    private string GetPriceString(MoneyRecordData.CapitalType capitalType, long costValue)
    {
        if (tabType == 1)
        {
            long moneyValue = ObjectManager.mRole.moneyData.GetMoneyValueByType((int)capitalType);
            if (moneyValue < costValue)
            {
                return LabelTool.RedString(costValue.ToString());
            }
        }
        return costValue.ToString();
    }

    /// <summary>
    /// Deep link into the commerce tree. It finds the group that contains itemID, then polls every
    /// 0.1 s until CreatPanel has set hasCreat, then expands that category and shows that group.
    /// </summary>
    private void SelectItem(string itemID)
    {
        // Stops FirstSelected from scheduling the default selection, which would override the deep
        // link.
        bfirst = false;
        
        Dictionary<int, string[]> indexDic = new Dictionary<int, string[]>();
        CommerceClient[] commerce = TemplateManager.GetTemplateData<CommerceClientData>().data;
        for (int i = 0; i < commerce.Length; i++)
        {
            // Keyed by template ID, so a repeated ID keeps the last template's groups.
            indexDic[commerce[i].ID] = commerce[i].Value.Split(new char[] { ';' });
        }
        int first = 0;
        int second = 0;
        foreach (var item in indexDic)
        {
            for (int i = 0; i < item.Value.Length; i++)
            {
                // Contains is a substring test on the whole ',' list, so "Item1" also matches a
                // group that lists "Item10". break only leaves the inner loop, so a match in a
                // later template replaces an earlier one. With no match, first and second stay 0.
                if (item.Value[i].Contains(itemID))
                {
                    // ID minus one is used as the index into data and as the tree row index. That
                    // only lines up with CreatPanel's index i when the IDs run 1, 2, 3 in array
                    // order.
                    first = item.Key - 1;
                    second = i;
                    break;
                }
            }
        }
        
        TimerManager.AddTimerRepeat("WaitCommercePanelInit",0.1f, 
        (object[] args) => {
            if (hasCreat)
            {
                // The repeating timer removes itself on the first tick after the tree exists.
                // OnHide also destroys it in case the tree never appears.
                TimerManager.Destroy("WaitCommercePanelInit");
                if (first != lastSelected)
                {
                    SelectedFirstLevel(first);
                }
                SelectedItems(TemplateManager.GetTemplateData<CommerceClientData>().data[first], second);
            }
        });
    }
    #endregion

    #region 月卡界面
    private ScrollRect cardSR;
    private GameObject monthFreeAward;
	private List<GameObject> cardRedList = null;
    private Button monthBuyBtn;
    private Button foreverBuyBtn;
    /// <summary>
    /// Card rows keyed by productId, used to refresh a row when its properties change and to return
    /// rows to the pool on hide.
    /// </summary>
    private Dictionary<string, GameObject> cardItemDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Property-change delegates keyed by property name, kept so HideMonthPart can unbind them.
    /// </summary>
    private Dictionary<string, BindCallBackDelelage> cardDelelageDic = new Dictionary<string, BindCallBackDelelage>();

    /// <summary>
    /// Registers the CardItem template as a pool and binds the month free-award button. Called once
    /// from OnInit.
    /// </summary>
    void InitMonth()
    {
        cardSR = FindChild<ScrollRect>(gameObject, "BG/MainBG/MonthMiddle/Scroll View");
        GameObject monthCardItem = FindChild(gameObject, "BG/MainBG/MonthMiddle/CardItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CardItem, monthCardItem, true);

        monthFreeAward = FindChild(gameObject, "BG/MainBG/MonthMiddle/FreeAward");
        BindButton(monthFreeAward.GetComponent<Button>(),
			() => {
				ObjectManager.mRole.GetFreeAward(CRoleObject.FreeAwardType.MonthCard);
			});
    }

    /// <summary>
    /// Starts with fresh collections, subscribes to free-award changes and the pick-flag property,
    /// then pops and fills one pooled row per card product and binds that card's end-date property.
    /// Red points are set up last, once cardRedList is full.
    /// </summary>
    void OpenMonthPart()
    {
        cardItemDic = new Dictionary<string, GameObject>();
		cardRedList = new List<GameObject>();
		cardDelelageDic = new Dictionary<string, BindCallBackDelelage>();

		if (ObjectManager.mRole != null && ObjectManager.mRole.freeAwardRecordData != null)
		{
			ObjectManager.mRole.freeAwardRecordData.FreeAwardChange.AppendCalls(RefreshMonthFreeAwardState);
		}
		RefreshMonthFreeAwardState();

        BindPropManager.BindProp(ObjectManager.mRole, PROP_CARD_PICKED_FLAG, RefreshCardState, true);

       // One row per entry in payShopCardList, attached to the scroll content in list order.
       for (int i = 0; i < ObjectManager.mRole.payShopCardList.Count; ++i)
        {
            MessageDefine.PayShopItem temPayItem = ObjectManager.mRole.payShopCardList[i];
            GameObject tempItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CardItem);
            tempItem.gameObject.SetActive(true);
            tempItem.transform.AttachTo(cardSR.content);

            // Dictionary.Add throws if payShopCardList holds the same productId twice.
            cardItemDic.Add(temPayItem.productId, tempItem);
			// Red points are added in the same order as payShopCardList. UpdateCardRedPoints sets
			// them by position.
			cardRedList.Add(tempItem.FindChild("monthBtn/redPoint"));

            RefreshCardInfo(ObjectManager.mRole.mDataObject, temPayItem, tempItem);
            
            BindCallBackDelelage cb = null;
            CardTpl cardInfo = TemplateManager.GetTemplateData<CardClientData>().GetTemplate(temPayItem.productId);

            switch (cardInfo.CardType)
            {
                case 1: //月卡
                    // temPayItem and tempItem are declared inside the loop body, so each card's
                    // closure refreshes its own row.
                    cb = (sceneObj) =>
                    {
                        RefreshCardInfo(sceneObj, temPayItem, tempItem);
                    };

                    // One delegate is kept per property name, so HideMonthPart unbinds the
                    // delegate stored last for each card type.
                    cardDelelageDic[PROP_MONTH_CARD_END_DATE] = cb;

                    BindPropManager.BindProp(ObjectManager.mRole, PROP_MONTH_CARD_END_DATE, cb, true);

                    monthBuyBtn = tempItem.FindChild<Button>("monthBtn");
                    break;
                case 2://永久卡
                    cb = (sceneObj) =>
                    {
                        RefreshCardInfo(sceneObj, temPayItem, tempItem);
                    };

                    cardDelelageDic[PROP_FOREVER_CARD_END_DATE] = cb;

                    BindPropManager.BindProp(ObjectManager.mRole, PROP_FOREVER_CARD_END_DATE, cb, true);

                    foreverBuyBtn = tempItem.FindChild<Button>("monthBtn");
                    break;
                default:
                    break;
            }
        }

		InitCardRedPoint();
    }

    void CloseMonth()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CardItem);
    }

    /// <summary>
    /// Returns the card rows to the pool, unbinds the stored delegates and the pick-flag binding,
    /// and stops the countdown. cardDelelageDic is set to null here and recreated by OpenMonthPart.
    /// </summary>
    void HideMonthPart()
    {
        if (cardItemDic != null)
        {
            foreach (var item in cardItemDic.Values)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CardItem, item);
            }
            cardItemDic.Clear();
        }

        if (cardDelelageDic != null)
        {
            foreach (var item in cardDelelageDic)
            {
                BindPropManager.UnBindProp(ObjectManager.mRole, item.Key, item.Value);
            }

            cardDelelageDic = null;
        }
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_CardItem);

        // Stops the limited-time countdown started in RefreshCardInfo.
        TimerManager.Destroy("MonthTimer");

        BindPropManager.UnBindProp(ObjectManager.mRole, PROP_CARD_PICKED_FLAG, RefreshCardState);

		ClearCardRedPoint();

		if (ObjectManager.mRole != null && ObjectManager.mRole.freeAwardRecordData != null)
		{
			ObjectManager.mRole.freeAwardRecordData.FreeAwardChange.RemoveCalls(RefreshMonthFreeAwardState);
		}
	}

    /// <summary>
    /// Runs when the pick flag changes. It refreshes every card that has a row, because one flag
    /// holds a bit per card type, and then recomputes the panel's red points.
    /// </summary>
    private void RefreshCardState(IGameSceneObject sceneObj)
    {
        for (int i = 0; i < ObjectManager.mRole.payShopCardList.Count; ++i)
        {
            if (cardItemDic.ContainsKey(ObjectManager.mRole.payShopCardList[i].productId))
            {
				RefreshCardInfo(sceneObj, ObjectManager.mRole.payShopCardList[i], cardItemDic[ObjectManager.mRole.payShopCardList[i].productId]);

            }
        }
		RedPointHelp.UpdateRedPoint<PayShoppingPanel>(this);
    }

	//更新月卡、永久卡节点信息
    private void RefreshCardInfo(IGameSceneObject sceneObj, MessageDefine.PayShopItem itemInfo, GameObject itemRoot)
    {
        if (sceneObj != null)
        {
            CardTpl cardInfo = TemplateManager.GetTemplateData<CardClientData>().GetTemplate(itemInfo.productId);
            if (cardInfo != null)
            {
				Text m_CardNameText = itemRoot.FindChild<Text>("Title/Text");
				Text m_CardDescText = itemRoot.FindChild<Text>("CardDesc");
				Text m_CardGetText = itemRoot.FindChild<Text>("GetDesc");
                Text m_CardOperaText = itemRoot.FindChild<Text>("monthBtn/Text");
                Text lblLimit = itemRoot.FindChild<Text>("Limit/Text");
                Button normalBtn = itemRoot.FindChild<Button>("monthBtn");
				UGUISprite icon = itemRoot.FindChild<UGUISprite>("CardImage");
				GameObject recommendObj = itemRoot.FindChild("Recommend");
                GameObject limitObj = itemRoot.FindChild("Limit");

				m_CardNameText.text = TextManager.GetUIString(cardInfo.Name);
				m_CardDescText.text = TextManager.GetUIString(cardInfo.CardDesc);
				m_CardGetText.text = TextManager.GetUIString(cardInfo.GetDesc);

                icon.spriteName = cardInfo.CardSprite;


				//是否推荐
                recommendObj.SetActive(cardInfo.IsRecommend == 1);

                int pickFlag = 0;
                long nowTime = UtilTools.GetUTCTime();
                long cardEndDate = 0;
                int efrCardEndDate = 0;
                bool isCardValid = false;
				MessageDefine.EmCardType cardType = MessageDefine.EmCardType.EM_CARD_NONE;
                sceneObj.QueryPropInt(PROP_CARD_PICKED_FLAG, ref pickFlag);

                // The buy handler is bound first. The active-card branches below replace it with
                // the pick handler or remove it.
                BindButton(normalBtn,
                () => {
                    OnBuyCard(itemInfo);
                });

				switch (cardInfo.CardType)
				{
					//card type 1--> 月卡, 2-->永久卡
                    case 1:
						cardType = MessageDefine.EmCardType.EM_CARD_MONTH;
						// A failed property query leaves the card inactive because of the &&
						// short-circuit.
						isCardValid = sceneObj.QueryPropInt64(PROP_MONTH_CARD_END_DATE, ref cardEndDate) && cardEndDate > nowTime;
						break;
					case 2:
						cardType = MessageDefine.EmCardType.EM_CARD_FORERVER;
						isCardValid = sceneObj.QueryPropInt(PROP_FOREVER_CARD_END_DATE, ref efrCardEndDate) && efrCardEndDate > 0;
						break;
					default:
						break;
                }




                //设置是否已经购买过卡
				if (isCardValid == true) 
                {
					// >> binds tighter than &, so this tests bit number (int)cardType of pickFlag.
					// For a type numbered 2 and pickFlag 4 (binary 100) the result is 1, which
					// counts as already picked.
					if ((pickFlag >> (int)cardType & 1) == 0)
                    {
                        //未领取
                        normalBtn.enabled = true;
                        BindButton(normalBtn,
                                () => {
                            OnPickWelfare(cardType);
                        });
                        m_CardOperaText.text = TextManager.GetUIString("PayShoppingPanel_NoGet");
                    }
                    else
                    {
                        //已领取
                        normalBtn.enabled = false;
                        normalBtn.onClick.RemoveAllListeners();
                        m_CardOperaText.text = TextManager.GetUIString("PayShoppingPanel_HasGet");
                    }

                    //计算是否限时
                    if (cardInfo.HasLimitTime == 1)//如果限时
                    {
                        // Seconds left until the month end date. "MonthTimer" counts them down and
                        // hides the limit label when the count reaches 0.
                        long limit = cardEndDate - nowTime;
                        TimerManager.AddTimerCount("MonthTimer", limit, (int count, object[] args) =>
                        {
                            if (count > 0)
                            {
                                lblLimit.text = UtilTools.HandleTime(count);
                                limitObj.SetActive(true);
                            }
                            else
                            {
                                limitObj.SetActive(false);
                            }
                        });
                    }
                }
                else
                {
                    limitObj.SetActive(false);
                    normalBtn.enabled = true;
                    // The product's price is formatted into the localized buy label.
                    m_CardOperaText.text = string.Format(TextManager.GetUIString("PayShoppingPanel_CardBuy"), itemInfo.itemPrice);
                }
            }
        }
    }

    private void OnBuyForeverCard()
    {
        GameCommand.SendGM("buycard 5");
    }

    private void OnBuyMonthCard()
    {
        GameCommand.SendGM("buycard 2");
    }

    /// <summary>
    /// 购买卡片操作
    /// </summary>
    /// <param name="payItem">Pay item.</param>
    private void OnBuyCard(MessageDefine.PayShopItem payItem) 
    {
        // Places a shop order for the card's productId.
        MessageHandler.OnLogicShopOrder(payItem.productId);
    }

    //领取福利操作
    private void OnPickWelfare(MessageDefine.EmCardType cardType)
    {
        // Sends a custom shop message with the welfare-pick activity code and the card type as an
        // int.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP,
                new object[] {
                    (int)MessageDefine.ActivitType.CS_SHOP_PICK_WELFARE_CARD, (int)cardType });

    }

    /// <summary>
    /// Shows the free-award button only while the role still has a month-card free award.
    /// </summary>
    private void RefreshMonthFreeAwardState(params object[] args)
    {
		if (monthFreeAward != null)
		{
			monthFreeAward.SetActive(ObjectManager.mRole.HasFreeAward(CRoleObject.FreeAwardType.MonthCard));
		}
    }

	/// <summary>
	/// Static check used by red-point logic. It returns true when the month end date is later than
	/// now and bit 2 of the pick flag is clear. Both locals start at -1, so a failed end-date query
	/// returns false, and a failed flag query leaves every bit set, which also returns false.
	/// </summary>
	public static bool IsShowMonthCardRedPoint(params object[] vars)
	{
		long endDate = -1;
		ObjectManager.mRole.mDataObject.QueryPropInt64(PROP_MONTH_CARD_END_DATE, ref endDate);

		if(endDate > UtilTools.GetUTCTime())
		{
			int card_flag = -1;
			ObjectManager.mRole.mDataObject.QueryPropInt(PROP_CARD_PICKED_FLAG, ref card_flag);

			if (((card_flag >> 2) & 1) == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Forever-card version of the red-point check. Any nonzero flag value counts as owned, and bit
	/// 5 of the pick flag marks the welfare as picked.
	/// </summary>
	public static bool IsShowForeverCardRedPoint(params object[] vars)
	{
		long endDate = -1;
		ObjectManager.mRole.mDataObject.QueryPropInt64(PROP_FOREVER_CARD_END_DATE, ref endDate);

		if (endDate != 0)
		{
			int card_flag = -1;
			ObjectManager.mRole.mDataObject.QueryPropInt(PROP_CARD_PICKED_FLAG, ref card_flag);

			if (((card_flag >> 5) & 1) == 0)
			{
				return true;
			}
		}

		return false;
	}


	#endregion

	#region 小红点

	private RedPoint.MallRedPointTipper mallRpt = null;

	private CardRedPointTipper cardRpt = null;

	/// <summary>
	/// Fetches the mall red-point tipper once, installs UpdateMallRedPoints as its panel callback,
	/// and asks it for the current states.
	/// </summary>
	private void InitMallRedPoint()
	{
		if (mallRpt == null)
		{
			mallRpt = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.MallRedPointTipper) as RedPoint.MallRedPointTipper;
		}

		if (mallRpt != null)
		{
			mallRpt.SetPanelAction(UpdateMallRedPoints);

			mallRpt.GetRedPointsState();
		}
	}

	/// <summary>
	/// Same as InitMallRedPoint for the card tipper. It runs at the end of OpenMonthPart, after
	/// cardRedList is filled.
	/// </summary>
	private void InitCardRedPoint()
	{
		if (cardRpt == null)
		{
			cardRpt = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.CardRedPointTipper) as CardRedPointTipper;
		}

		if (cardRpt != null)
		{
			cardRpt.SetPanelAction(UpdateCardRedPoints);

			cardRpt.GetRedPointsState();
		}
	}

	/// <summary>
	/// 更新“商城” - 按钮组中的小红点
	/// </summary>
	/// <param name="stateBools">State bools.</param>
	private void UpdateMallRedPoints(List<bool> stateBools)
	{
		// State i drives mallTabRedList[i], in the order VIP, month card, snatch set in
		// InitCharacterTabDic. More states than red points would throw.
		for (int i = 0; i < stateBools.Count; i++)
		{
			mallTabRedList[i].SetActive(stateBools[i]);
		}
	}

	private void UpdateCardRedPoints(List<bool> stateBools)
	{
		for (int i = 0; i < stateBools.Count; i++)
		{
			// State i matches payShopCardList position i, the order in which OpenMonthPart filled
			// cardRedList.
			cardRedList[i].SetActive(stateBools[i]);
		}
	}


	private List<GameObject> mallTabRedList;

	/// <summary>
	/// The mall tipper's callback is set to null, while the card tipper removes only this panel's
	/// callback in ClearCardRedPoint.
	/// </summary>
	private void ClearMallRedPoint()
	{
		if (mallRpt != null)
		{
			mallRpt.SetPanelAction(null);
		}
		mallRpt = null;
	}

	private void ClearCardRedPoint()
	{
		if (cardRpt != null)
		{
			cardRpt.RemovePanelAction(UpdateCardRedPoints);
		}
		cardRpt = null;
	}

	/// <summary>
	/// 商城红点标签显示调用的函数
	/// </summary>
	/// <returns><c>true</c>, if card tab red point was shown, <c>false</c> otherwise.</returns>
	/// <param name="vars">Variables.</param>
	public static bool IsShowCardTabRedPoint(params object[] vars)
	{
		//从小红点控制器读取月卡和永久卡的红点状态
		//在有变化时PayShoppingPanel程序调用RedPointHelp.UpdateRedPoint<PayShoppingPanel>(this);
		//用商城的月卡、永久卡红点接口IsShowCardTabRedPoint使UpdateRedPoint刷新界面小红点
		return IsShowMonthCardRedPoint() || IsShowForeverCardRedPoint();
	}

	#endregion

	#region 商城跳转界面
	private Text copper;
	private Text silver;
	private Text gold;
	private Button addCopper;
	private Button addSilver;
	private Button addGold;
	private Button btnGotoShop;

    private Button cardTabBtn;

    /// <summary>
    /// Main tab actions by index: 0 shop, 1 commerce, 2 VIP, 3 recharge, 4 month card, 5 snatch.
    /// Other parts call index 3 to jump to recharge.
    /// </summary>
    public List<Action> m_characterTabActions;
    /// <summary>
    /// The parameters of the last OnOpen, kept for InitShopPanel, which runs later when the shop
    /// list reply arrives.
    /// </summary>
    object[] showVars;
	#endregion


	#region 商城界面
	private Text lblSliver;
	private Button closeBtn;
	private LoopVerticalScrollRect scrollRect;
	private List<Action> tabActions;
	private Dictionary<string, int> shopTabDic;
	private int curShopTabType;
	private Transform shopContent;
	private GameObject normalPart;
	private Text lblShopName;
	private Text lblShopLimitLv;
	private Text lblShopDesc;
	private Text lblShopLeftNum;
	private Button btnShopInput;
	private Text lblShopInput;
	private Text lblShopPrice;
	private Button btnShopAdd;
	private Button btnShopSub;
	private Button btnShopBuy;
	private Button btnNoShopBuy;
	private Text lblNoShopBuy;
	private RectTransform imgShopSelected;
	private GameObject fashionPart;
	private RawImage fashionRT;
	private Text lblShopPrice2;
	private Button btnShopBuy2;
	private Button btnNoShopBuy2;
	private Text lblNoShopBuy2;
	private MessageDefine.PayGoodInfo curPayGoodInfo;
	private bool bLoadShopBG;

	/// <summary>
	/// Icon of each shop row keyed by row index, so the recycle callback in ShowGoods can return
	/// the icon to its pool.
	/// </summary>
	Dictionary<int, NormalItem> goodNormalItems = new Dictionary<int, NormalItem>();
    List<MessageDefine.PayGoodInfo> curPayGoodInfos = new List<MessageDefine.PayGoodInfo>();
	/// <summary>
	/// Index of the selected shop row. -1 makes the first row bound afterwards select itself.
	/// </summary>
	private int shopSelIdx = -1;

	/// <summary>
	/// Collects the shop widgets and registers the goods-row and tab-button pools when they are
	/// missing, then binds the buy buttons. OnInit calls it first, before InitChargePanel uses
	/// closeBtn.
	/// </summary>
	void InitShop()
	{
		closeBtn = FindChild<Button>(gameObject, "BG/BGItem1/ClosedBtn");
		lblSliver = FindChild<Text>(gameObject, "BG/MainBG/ShopMiddle/Top/Coin/Text");
		scrollRect = FindChild<LoopVerticalScrollRect>(gameObject, "BG/MainBG/ShopMiddle/Bottom/Mid/Scroll View");
		lblShopName = FindChild<Text>(gameObject, "BG/MainBG/ShopMiddle/Bottom/Right/ItemDetail/Title/SelectedName");
		normalPart = FindChild(gameObject, "BG/MainBG/ShopMiddle/Bottom/Right/ItemDetail/NormalPanel");
		lblShopLimitLv = FindChild<Text>(normalPart, "LevelLimits/Level");
		lblShopDesc = FindChild<Text>(normalPart, "SelectedDesc");
		lblShopLeftNum = FindChild<Text>(normalPart, "CanSellText");
		btnShopInput = FindChild<Button>(normalPart, "Coin/ChangeNum");
		lblShopInput = FindChild<Text>(normalPart, "Coin/SellNum");
		lblShopPrice = FindChild<Text>(normalPart, "TotalPrice/Coin/TotlePriceText");
		btnShopAdd = FindChild<Button>(normalPart, "Count/ChangeNumA");
		btnShopSub = FindChild<Button>(normalPart, "Count/ChangeNumP");
		btnShopBuy = FindChild<Button>(normalPart, "ShopBuyBtn");
		lblNoShopBuy = FindChild<Text>(normalPart, "NoBuyBtn/Text");
		btnNoShopBuy = FindChild<Button>(normalPart, "NoBuyBtn");

		fashionPart = FindChild(gameObject, "BG/MainBG/ShopMiddle/Bottom/Right/ItemDetail/FashionPanel");
		fashionRT = FindChild<RawImage>(fashionPart, "ModelTexture");
		lblShopPrice2 = FindChild<Text>(fashionPart, "TotalPrice/Coin/TotlePriceText");
		btnShopBuy2 = FindChild<Button>(fashionPart, "ShopBuyBtn");
		btnNoShopBuy2 = FindChild<Button>(fashionPart, "NoBuyBtn");
		lblNoShopBuy2 = FindChild<Text>(fashionPart, "NoBuyBtn/Text");
		imgShopSelected = FindChild<RectTransform>(gameObject, "BG/MainBG/ShopMiddle/Bottom/Mid/SelectedImg");
		shopContent = FindChild<Transform>(gameObject, "BG/MainBG/ShopMiddle/Bottom/Left/Content");
		GameObject payItem = FindChild(gameObject, "BG/MainBG/ShopMiddle/Bottom/Mid/PropItem");
		if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_PayShopItem))
		{
			PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PayShopItem, payItem, true);
		}
		GameObject tabObj = FindChild(gameObject, "BG/MainBG/ShopMiddle/Bottom/Left/GiftsBtn");
		if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_PayShopTab))
		{
			PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PayShopTab, tabObj, true);
		}

		BindAllButtons();
	}

	/// <summary>
	/// Hides the whole panel object and asks the server for the shop list. InitShopPanel shows the
	/// panel again when the reply arrives through payShoppingCallBack. The gold balance, purchase
	/// results and that reply are all subscribed here.
	/// </summary>
	void OpenShopPanel()
	{
		gameObject.SetActive(false);
		MessageHandler.OnQueryShops();

		ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback);

		ObjectManager.mRole.onMallBuySuccess.AppendCalls(RefreshGoods);
		ObjectManager.mRole.payShoppingCallBack.AppendCalls(InitShopPanel);

		bLoadShopBG = false;
	}

	/// <summary>
	/// Destroys both shop pools and the UI model. OnClose then runs HideShopPanel, which clears the
	/// same state again.
	/// </summary>
	void CloseShopPanel()
	{

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PayShopItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PayShopTab);
		ModelUIFactory.DestroryUIModel(uiModel);
		uiModel = null;
		curRoleModel = null;
		bLoadShopBG = false;
	}

	/// <summary>
	/// Returns the tab buttons to their pool, drops the cached goods, unsubscribes the Open-time
	/// callbacks and releases the UI model.
	/// </summary>
	void HideShopPanel()
	{
		if (cachedPrefab != null)
		{
			foreach (var item in cachedPrefab)
			{
				PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PayShopTab, item);
			}
			cachedPrefab.Clear();
		}
        ObjectManager.mRole.mShopGoods.Clear();

		ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback);

		ObjectManager.mRole.onMallBuySuccess.RemoveCalls(RefreshGoods);
		ObjectManager.mRole.payShoppingCallBack.RemoveCalls(InitShopPanel);

		LoopScrollManager.Clear(scrollRect);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PayShopItem);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PayShopTab);
		ModelUIFactory.DestroryUIModel(uiModel);
		uiModel = null;
		curRoleModel = null;
		bLoadShopBG = false;
	}

	/// <summary>
	/// Both buy buttons read curPayGoodInfo and the count text when clicked, so they always act on
	/// the goods detail shown last. int.Parse throws if the count text is not an integer.
	/// </summary>
	void BindAllButtons()
	{
		BindButton(closeBtn, HideSelf);

		BindButton(btnShopBuy,
		()=>{
			if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, curPayGoodInfo.price * int.Parse(lblShopInput.text), true,
			() => {
				MessageHandler.OnLogicShopping(curPayGoodInfo.strId, int.Parse(lblShopInput.text));			
			}))
			{
				MessageHandler.OnLogicShopping(curPayGoodInfo.strId, int.Parse(lblShopInput.text));
			}
		});

		BindButton(btnShopBuy2,
				()=>{
					if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, curPayGoodInfo.price * int.Parse(lblShopInput.text), true,
					()=>
					{
						MessageHandler.OnLogicShopping(curPayGoodInfo.strId, int.Parse(lblShopInput.text));	
					}
					))
					{
						MessageHandler.OnLogicShopping(curPayGoodInfo.strId, int.Parse(lblShopInput.text));
					}
				}
					);
	}

	/// <summary>
	/// 初始化分页菜单
	/// </summary>
	/// <returns>The tab dic.</returns>
	List<Action> InitTabDic()
	{
		ToggleTab[] toggleTabs = new ToggleTab[ObjectManager.mRole.shopTypeDic.Count];
		shopTabDic = new Dictionary<string, int>();
		int index = 0;
		foreach (var item in ObjectManager.mRole.shopTypeDic)
		{
			shopTabDic[item.Value] = index;
			toggleTabs[index] = SetTab(item.Value);
			index++;
		}
		return BindTab(toggleTabs);
	}

    List<GameObject> cachedPrefab = null;

	/// <summary>
	/// Takes a tab button from the pool, parents it under the tab column and records it in
	/// cachedPrefab so HideShopPanel can return it. Its action shows the goods of this tab's name.
	/// </summary>
	private ToggleTab SetTab(string goodTabName)
	{
        if (cachedPrefab == null)
        {
            cachedPrefab = new List<GameObject>();
        }

        string tabKey = goodTabName;

        GameObject tabButton = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PayShopTab);
        tabButton.transform.AttachTo(shopContent);
        tabButton.gameObject.SetActive(true);

        cachedPrefab.Add(tabButton);

        ToggleTab _toggle = new ToggleTab()
        {
            m_ActiveObj = FindChild(tabButton, "Selected"),
            m_NoActiveObj = FindChild(tabButton, "NoSelected"),
            m_TabBtn = tabButton.GetComponent<Button>(),
            m_ToggleAction = delegate
            {
                ShowGoods(tabKey);
            }
        };

		Text tabText = tabButton.FindChild<Text>("NoSelected/Text");
		Text tabSelectedText = tabButton.FindChild<Text>("Selected/Text");
		if (tabText != null && tabSelectedText != null)
		{
			tabText.text = TextManager.GetUIString(goodTabName);
			tabSelectedText.text = TextManager.GetUIString(goodTabName);
		}
		return _toggle;
	}

	/// <summary>
	/// Handler for the shop list reply. It shows the panel again, builds the tabs and, when any tab
	/// exists, opens the tab and goods requested by the parameters of the last OnOpen.
	/// </summary>
	public void InitShopPanel(object[] args)
	{
		gameObject.SetActive(true);
        tabActions = InitTabDic();

        if (tabActions.Count > 0)
        {
            OpenPayShoppingPanel(showVars); 
        }
	}

    /// <summary>
    /// 刷新数量
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void RefreshGoods(object[] args)
	{
		LoopScrollManager.RefreshData(scrollRect);
	}

	/// <summary>
	/// 根据类型选择显示商品
	/// </summary>
	/// <param name="tabKey">Tab key.</param>
	public void ShowGoods(string tabKey)
	{
		shopSelIdx = -1;
        if (!ObjectManager.mRole.payGoodInfoDic.ContainsKey(tabKey))
        {
            return;
        }

		curPayGoodInfos = ObjectManager.mRole.payGoodInfoDic[tabKey];
        LoopScrollManager.Clear(scrollRect);

        LoopScrollManager.Start(scrollRect, curPayGoodInfos.Count, FreshDataCallBack,
        (item, index)=>{
            
            // A row that had an icon returns it to the NormalItem pool. When that row was
            // selected, the marker is moved under the panel first so it is not recycled with the
            // row.
            if (goodNormalItems.ContainsKey(index))
            {
                if (shopSelIdx == index)
                {
                    imgShopSelected.AttachTo(base.transform);
                    imgShopSelected.gameObject.SetActive(false);
                }
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, goodNormalItems[index].gameObject);
                goodNormalItems.Remove(index);
            }         
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PayShopItem, item.gameObject);
        },
        ()=>{
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PayShopItem);
        }
        );
	}

	/// <summary>
	/// Binds shop row index to curPayGoodInfos[index]. discount is a percentage: with discount 80
	/// and price 400 the old price shown is 400 * 100 / 80 = 500, and the label gets 80 / 10 = 8 by
	/// integer division.
	/// </summary>
	private void FreshDataCallBack(GameObject obj, int index, bool bRefresh)
	{
        Transform item = FindChild<Transform>(obj, "ItemPoint");
        Text itemName = FindChild<Text>(obj, "ItemName");
        GameObject newTip = FindChild(obj, "NewTip");
        GameObject limitTip = FindChild(obj, "LimitTip");
        GameObject discount = FindChild(obj, "Discount");
        GameObject labelDiscount = FindChild(obj, "LabelDiscount");
        GameObject labelNone = FindChild(obj, "LabelNone");
        GameObject maskNoGoods = FindChild(obj, "MaskNoGoods");
        Text discountValue = FindChild<Text>(obj, "LabelDiscount/Text");
        Text oldPrice = FindChild<Text>(obj, "PayBuyBtn/OldPrice");
        Text newPrice = FindChild<Text>(obj, "PayBuyBtn/NewPrice");

        Button touchBtn = FindChild<Button>(obj, "Button");
        //剩余时间
        Text time = FindChild<Text>(obj, "Limit");
        Text leftNum = FindChild<Text>(obj, "LeftNum");


        //折扣
        discount.SetActive(curPayGoodInfos[index].discount != 100);
        labelDiscount.SetActive(curPayGoodInfos[index].discount != 100);
        discountValue.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Discount"), curPayGoodInfos[index].discount / 10);

        //加载图标 
        ItemInfo itemInfo = null;
        // Goods whose id starts with "Gift_", and ids with no item info, use the icon of
        // "Item6010001".
        if (curPayGoodInfos[index].strId.StartsWith("Gift_"))
        {
            itemInfo = UtilsProp.GetItemInfo("Item6010001", 0);
        }
        else {
            itemInfo= UtilsProp.GetItemInfo(curPayGoodInfos[index].strId);
            if (itemInfo == null)
            {
                itemInfo = UtilsProp.GetItemInfo("Item6010001", 0);
            }
        }
        // The icon is made when the row is built (its despawn takes it back); a refresh keeps it.
        if (!bRefresh)
        {
            NormalItem normalItem = UIManager.CreateNormalItem(itemInfo, 0, null, 0, string.Empty, false);
            normalItem.transform.AttachTo(item);
            goodNormalItems[index] = normalItem;
        }

        //设置名称
        itemName.text = ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(curPayGoodInfos[index].strId));

        //是否是最新商品
        newTip.gameObject.SetActive(curPayGoodInfos[index].newGoods == 1);

        //是否是限时商品
        limitTip.gameObject.SetActive(curPayGoodInfos[index].count != 0 || curPayGoodInfos[index].dailyBuy != 0);

        //折扣
        if (curPayGoodInfos[index].discount != 100)
        {
            oldPrice.gameObject.SetActive(true);

            oldPrice.text = (curPayGoodInfos[index].price * 100 / curPayGoodInfos[index].discount).ToString();
        }
        else
        {
            oldPrice.gameObject.SetActive(false);
        }
        newPrice.text = curPayGoodInfos[index].price.ToString();

        //是gift的才显示时间
        time.gameObject.SetActive(curPayGoodInfos[index].strId.StartsWith("Gift_"));
        // Before the on-sale time the row shows a countdown to it, and this replaces the gift-only
        // rule for showing the time label.
        if (UtilTools.GetSconds() < curPayGoodInfos[index].onTime)
        {
            long on = curPayGoodInfos[index].onTime - UtilTools.GetSconds();
           
            time.text = string.Format(TextManager.GetUIString("PayShoppingPanel_On"), GetShopLeft(on));
            time.gameObject.SetActive(true);
        }
        else if (curPayGoodInfos[index].offTime != 0 && curPayGoodInfos[index].strId.StartsWith("Gift_"))//限制有下架时间
        {
            long off = curPayGoodInfos[index].offTime - UtilTools.GetSconds();
            int day = Convert.ToInt16(off / 24 / 60 / 60);//转换天数

            time.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Off"), GetShopLeft(off));
			// Off-sale times 31 or more days away hide the label, and those under a day start a
			// timer named per row index.
			if (day >= 31)
			{
                time.gameObject.SetActive(false);
            }
			else if (day <= 0)
			{
				TimerManager.AddTimerCount("PayGood"+ index, off, (int count, object[] args) =>
				{
					if (time != null)
					{
						if (Convert.ToInt16(off % 86400 % 3600 / 60) > 0)
						{
							time.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Off"), GetShopLeft(off));
                        }
                        else
                        {
                            time.gameObject.SetActive(false);
                        }
					}
				});
			}
		}
        else
        {
            time.gameObject.SetActive(false);
        }

		//剩余数量
		int leftN = -1;
		//资源道具
		if (curPayGoodInfos[index].count != 0)
		{
			// Total cap case: with count 10 and sold 10, 0 are left, so the sold-out label and
			// mask are shown, the discount label is hidden and the 0 is drawn red.
			leftN = curPayGoodInfos[index].count - curPayGoodInfos[index].sold;
			labelNone.SetActive(leftN <= 0);
			maskNoGoods.SetActive(leftN <= 0);
			if (leftN <= 0)
			{
				labelDiscount.SetActive(false);
			}
			if (leftN > 0)
			{
                leftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.GreenString(leftN.ToString()), curPayGoodInfos[index].count);
			}
			else
			{
                leftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.RedString(leftN.ToString()), curPayGoodInfos[index].count);
			}
		}
		else if (curPayGoodInfos[index].dailyBuy != 0)
		{
			// Daily cap case, using the role's own purchase count today instead of the global sold
			// count.
			leftN = curPayGoodInfos[index].dailyBuy - curPayGoodInfos[index].myNum;
			labelNone.SetActive(leftN <= 0);
			maskNoGoods.SetActive(leftN <= 0);
			if (leftN <= 0)
			{
				labelDiscount.SetActive(false);
			}
			if (leftN > 0)
			{
                leftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.GreenString(leftN.ToString()), curPayGoodInfos[index].dailyBuy);
			}
			else
			{
                leftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.RedString(leftN.ToString()), curPayGoodInfos[index].dailyBuy);
			}
		}

		// A rebound selected row gets the marker back. With no selection, whichever row binds
		// first takes the marker, sets shopSelIdx to 0 and shows the details of entry 0.
		if (shopSelIdx == index)
		{
            imgShopSelected.AttachTo(obj.transform);
            imgShopSelected.gameObject.SetActive(true);
			OnShowItemDetail(curPayGoodInfos[index]);
		}
		else if (shopSelIdx == -1) {
            imgShopSelected.AttachTo(obj.transform);
            imgShopSelected.gameObject.SetActive(true);
			shopSelIdx = 0;
			OnShowItemDetail(curPayGoodInfos[0]);
		}

        BindButton(touchBtn, 
        ()=>{
            imgShopSelected.AttachTo(obj.transform);
            imgShopSelected.gameObject.SetActive(true);
			shopSelIdx = index;
            OnShowItemDetail(curPayGoodInfos[index]);
        });
	}

	/// <summary>
	/// Records the goods for the buy buttons and shows its name. Goods with no item info, or with
	/// any item type other than fashion, use the normal detail block; fashion goods show the
	/// fashion block with a count of 1 and its price.
	/// </summary>
	private void OnShowItemDetail(MessageDefine.PayGoodInfo payGoodInfo)
	{
		curPayGoodInfo = payGoodInfo;
		lblShopName.text = TextManager.GetNameString(payGoodInfo.strId);
		ItemInfo itemInfo = UtilsProp.GetItemInfo(payGoodInfo.strId);
		// Fashion items show the fashion part with their own price; the normal part is hidden.
		if (itemInfo == null || itemInfo.itemType != ItemInfoType.Fashion)
		{
			ShowNormalItemDetail(payGoodInfo);
		}
		else
		{
			normalPart.gameObject.SetActive(false);
			fashionPart.gameObject.SetActive(true);
			lblShopInput.text = "1";
			RefreshCost(payGoodInfo);
		}
	}

	/// <summary>
	/// 普通物品显示
	/// </summary>
	/// <param name="payGoodInfo">Pay good info.</param>
	private void ShowNormalItemDetail(MessageDefine.PayGoodInfo payGoodInfo)
	{
		normalPart.gameObject.SetActive(true);
		fashionPart.gameObject.SetActive(false);
		if (ObjectManager.mRole.mLevel < payGoodInfo.level)
		{
			lblShopLimitLv.text = LabelTool.RedString(payGoodInfo.level.ToString());
		}
		else
		{
			lblShopLimitLv.text = LabelTool.GreenString(payGoodInfo.level.ToString());
		}
		if (payGoodInfo.strId.StartsWith("Gift_"))
		{
			lblShopDesc.text = payGoodInfo.introduce;
		}
		else {
			lblShopDesc.text = TextManager.GetPropsString(payGoodInfo.strId + "_desc");
		}
		int limitNum = -1;
		if (payGoodInfo.count != 0)
		{
			limitNum = payGoodInfo.count - payGoodInfo.sold;
			if (limitNum > 0)
			{
                lblShopLeftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"),LabelTool.GreenString(limitNum.ToString()), payGoodInfo.count);
			}
			else
			{
                lblShopLeftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.RedString(limitNum.ToString()), payGoodInfo.count);
			}
		}
		else if (payGoodInfo.dailyBuy != 0)
		{
			limitNum = payGoodInfo.dailyBuy - payGoodInfo.myNum;
            if (limitNum > 0)
            {
                lblShopLeftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.GreenString(limitNum.ToString()), payGoodInfo.dailyBuy);
            }
            else
            {
                lblShopLeftNum.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Left"), LabelTool.RedString(limitNum.ToString()), payGoodInfo.dailyBuy);
            }
		}
		lblShopInput.text = "1";

        BindButton(btnShopInput,()=>{
            // The input panel allows 1 to limitNum, and the chosen count reprices immediately.
            NumInputPanel.ShowInputPanel(1, limitNum,
            (int result) =>
            {
                lblShopInput.text = result.ToString();
                RefreshCost(payGoodInfo);
            }
        );
        });
		RefreshCost(payGoodInfo);
		// The buy button appears once the goods is on sale. The unavailable button appears while
		// it is not on sale or while the role's level is too low, with a label for whichever
		// applies.
		btnShopBuy.gameObject.SetActive(UtilTools.GetSconds() >= payGoodInfo.onTime);
		btnNoShopBuy.gameObject.SetActive(UtilTools.GetSconds() < payGoodInfo.onTime || ObjectManager.mRole.mLevel < payGoodInfo.level);
		if (UtilTools.GetSconds() < payGoodInfo.onTime)
		{
			lblNoShopBuy.text = TextManager.GetUIString("PayShoppingPanel_NoBuyBtn");
		}
		else if (ObjectManager.mRole.mLevel < payGoodInfo.level)
		{
			lblNoShopBuy.text = TextManager.GetUIString("PayShoppingPanel_NoLevel");
		}

		if (UtilTools.GetSconds() >= payGoodInfo.onTime)
		{
			// With a cap the count stays between 1 and the cap. A cap of 0 leaves both buttons
			// without listeners. Without a cap (-1) neither bound is checked.
			if (limitNum != -1 && limitNum != 0)
			{
				BindButton(btnShopAdd, 
				()=>{
					if (int.Parse(lblShopInput.text) < limitNum)
					{
						lblShopInput.text = (int.Parse(lblShopInput.text) + 1).ToString();
					}
					RefreshCost(payGoodInfo);
				});
				BindButton(btnShopSub, 
				()=>{
					if (int.Parse(lblShopInput.text) > 1)
					{
						lblShopInput.text = (int.Parse(lblShopInput.text) - 1).ToString();
					}
					RefreshCost(payGoodInfo);
				});
			}
			else if (limitNum == 0)
			{
				btnShopAdd.onClick.RemoveAllListeners();
				btnShopSub.onClick.RemoveAllListeners();
			}
			else {
				BindButton(btnShopAdd, 
				()=>{
					lblShopInput.text = (int.Parse(lblShopInput.text) + 1).ToString();
					RefreshCost(payGoodInfo);
				});
				BindButton(btnShopSub, 
				()=>{
                    lblShopInput.text = (int.Parse(lblShopInput.text) - 1).ToString();
                    RefreshCost(payGoodInfo);
                });
            }
        }
    }

	public ModelUIFactory.UIModelInfo uiModel;
	RoleModel curRoleModel;

	/// <summary>
	/// 刷新开销和玩家身上资源的显示
	/// </summary>
	/// <param name="payGoodInfo">Pay good info.</param>
	private void RefreshCost(MessageDefine.PayGoodInfo payGoodInfo)
	{
		// Total cost is the unit price times the displayed count, in int. Both price labels turn
		// green when the gold balance covers it and red when it does not.
		int payCost = payGoodInfo.price * int.Parse(lblShopInput.text);
		if (ObjectManager.mRole.moneyData.MGold >= payCost)
		{
			lblShopPrice.text = LabelTool.GreenString(payCost.ToString());
			lblShopPrice2.text = LabelTool.GreenString(payCost.ToString());
		}
		else
		{
			lblShopPrice.text = LabelTool.RedString(payCost.ToString());
			lblShopPrice2.text = LabelTool.RedString(payCost.ToString());
		}
	}

	/// <summary>
	/// Formats seconds as days and hours, or as hours and minutes under a day. 90061 s gives 1 day
	/// and 1 hour, and 3720 s gives 1 hour and 2 minutes.
	/// </summary>
	public string GetShopLeft(long t)
	{
		int days = Convert.ToInt16(t / 24 / 60 / 60);//转换天数
		int hours = Convert.ToInt16(t % 86400 / 3600);//转换小时
		if (days <= 0)
		{
			int minutes = Convert.ToInt16(t % 86400 % 3600 / 60);//转换分钟
			return hours + TextManager.GetString("PayShoppingPanel_Hour") + minutes + TextManager.GetString("PayShoppingPanel_minute");
		}
		else
		{
			return days + TextManager.GetUIString("PayShoppingPanel_Day") + hours + TextManager.GetString("PayShoppingPanel_Hour");
		}
	}

	/// <summary>
	/// Registered on the gold balance in OpenShopPanel and writes it to the shop's coin label.
	/// </summary>
	private void OnSilverCallback(long value)
	{
		lblSliver.text = value.ToString();
	}

	#endregion

	#region Vip系统界面
	private Text vipLevelText;
	private Text pay;
	private Text nextLevel;
	private Slider progress;
	private Text progressValue;
	private Text vipRight;
	private GameObject rightItem;
	private Text vipGetItem;
	private Text vipBuyItem;
	private Transform vipGetItemContainer;
    private Transform vipBuyItemContainer;
    private Button vipGetItemBtn;
    private Button vipBuyItemBtn;
	private Button payBtn;
	private int vipLevel;
	private List<GameObject> vipBtnList;
	private List<GameObject> itemList;
	/// <summary>
	/// Bit field of VIP level gifts already picked. Bit n stands for level n.
	/// </summary>
	private long PickedVipItem;
    private int BoughtVipItem;
	private GameObject haveGetBtn;
	private GameObject haveBuyBtn;
	private int showVipLevel;
	private GameObject maxLevel;
	private GameObject notMaxLevel;
	private GameObject vipBtnPrefab;
	private Transform vipBtnContainer;
	private Transform selectVipBtn;
	private GameObject[] vipRecommend;
	private Button allRightBtn; 
	private Transform allRightsContaienr;
	private Button allRightsCloseBtn;
	private Transform vipContainer;
	private GameObject vipPrefab;
	private GameObject rightPrefab;
	private GameObject arrowPrefab;
	private GameObject timePrefab;
	private GameObject allRightsPanel;
	private GameObject VipInfoPanel;
	private List<GameObject> allRightsList;
	private VipRuleData vipData;

    private GameObject vipFreeAward;

    /// <summary>
    /// Collects the VIP widgets, shows level 1 by default and binds the buttons. OnInit builds
    /// m_characterTabActions before calling this, so the pay button can switch to the recharge tab.
    /// </summary>
    void InitVipPanel()
	{
		showVipLevel = 1;
		vipData = TemplateManager.GetTemplateData<VipRuleData>();
		maxLevel = FindChild(gameObject, "MaxLevel");
		notMaxLevel = FindChild(gameObject, "notMaxLevel");
		haveBuyBtn = FindChild(gameObject, "HaveBuyBtn");
		haveGetBtn = FindChild(gameObject, "HaveGetBtn");
		vipLevelText = GetText("CurrentVipLevel");
		pay = GetText("PayDesc");
		nextLevel = GetText("NextVipLevel");
		progress = FindChild<Slider>(gameObject, "Slider");
		progressValue = GetText("progressValue");
		vipRight = GetText("vipRight");
		rightItem = FindChild(gameObject, "VipPrivileges");
		vipGetItem = GetText("vipGetItem");
		vipBuyItem = GetText("vipBuyItem");
		vipBuyItemContainer = FindChild<Transform>(gameObject, "vipBuyItemContainer");
		vipGetItemContainer = FindChild<Transform>(gameObject, "vipGetItemContainer");
		vipGetItemBtn = GetButton("GetBtn");
		vipBuyItemBtn = GetButton("BuyBtn");
		payBtn = GetButton("gotBtn");
		vipBtnPrefab = FindChild(gameObject, "VipBtn01");
		selectVipBtn = FindChild<Transform>(gameObject, "VipBtnSelect");
		vipBtnContainer = FindChild<Transform>(gameObject, "vipBtnContainer");
		vipRecommend = new GameObject[3] { FindChild(gameObject, "VIPRecommend01"), FindChild(gameObject, "VIPRecommend02"), FindChild(gameObject, "VIPRecommend03") };
		allRightBtn = FindChild<Button>(gameObject, "allRightBtn");
		allRightsContaienr = FindChild<Transform>(gameObject, "allRightsContaienr");
		allRightsCloseBtn = FindChild<Button>(gameObject, "closeAllRightBtn");
		vipContainer = FindChild<Transform>(gameObject, "vipContainer");
		rightPrefab = FindChild(gameObject, "MonthCardTab");
		arrowPrefab = FindChild(gameObject, "righsConatienr/State");
		timePrefab = FindChild(gameObject, "righsConatienr/Num");
		vipPrefab = FindChild(gameObject, "vipContainer/Haoxia0");
		VipInfoPanel = FindChild(gameObject, "VIPMiddle/BG");
		allRightsPanel = FindChild(gameObject, "VIPMiddle/AllRights");

        vipFreeAward = FindChild(gameObject, "BG/MainBG/VIPMiddle/FreeAward");
        BindButton(vipFreeAward.GetComponent<Button>(),
        () =>
        {
            ObjectManager.mRole.GetFreeAward(CRoleObject.FreeAwardType.VIP);
        });

		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_VIPRightItem, rightItem);

		BindButton(payBtn,
		()=>{
            m_characterTabActions [3]();
		});
		BindButton(vipGetItemBtn,
		()=>{
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, new object[] { (int)MessageDefine.ActivitType.CS_SHOP_PICK_VIP_GIFT, showVipLevel });
		});
		BindButton(vipBuyItemBtn,
		()=>{ 
			// The daily award can only be claimed while viewing the role's own VIP level. Any
			// other level shows a system message instead.
			if(showVipLevel != ObjectManager.mRole.VipLevel)
			{
				//显示系统提示 "Vip-{0}因今日充值未达到标准，无法领取礼包"			
				SystemText.ShowNoneSystemText(TextManager.GetUIString("VipDayAward"), true);
			}
			else
			{
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, new object[] { (int)MessageDefine.ActivitType.CS_SHOP_PICK_VIP_DAY_AWARD });
			}
		});

        BindButton(allRightBtn,
        () =>
        {
            VipInfoPanel.SetActive(false);
            allRightsPanel.SetActive(true);
        });

        BindButton(allRightsCloseBtn,
        () =>
        {
            VipInfoPanel.SetActive(true);
            allRightsPanel.SetActive(false);
        });
}

/// <summary>
/// Tests the picked bit of the level being viewed; viewing level 3 tests mask 1 &lt;&lt; 3 = 8. A
/// clear bit shows the get button and a set bit shows the picked state.
/// </summary>
private void PickedVipItemChanged(IGameSceneObject sceneObj)
{
    sceneObj.QueryPropInt64("PickedVipItem", ref PickedVipItem);
    int value = (int)PickedVipItem & (1 << (this.showVipLevel));
    vipGetItemBtn.gameObject.SetActive(value == 0);
    haveGetBtn.SetActive(value == 0 ? false : true);
	VipBtnRedPointChanged(showVipLevel);
}

   /// <summary>
   /// Daily-award buttons show only for the role's own level, with the buy button for flag 0 and
   /// the bought state for flag 1.
   /// </summary>
   private void BoughtVipItemChanged(IGameSceneObject sceneObj)
{
    sceneObj.QueryPropInt("VipPickedFlag", ref BoughtVipItem);
    vipBuyItemBtn.gameObject.SetActive(ObjectManager.mRole.VipLevel == showVipLevel && BoughtVipItem == 0);
    haveBuyBtn.gameObject.SetActive(ObjectManager.mRole.VipLevel == showVipLevel && BoughtVipItem == 1);
	VipBtnRedPointChanged(showVipLevel);
}

/// <summary>
/// Stores the new level and rebuilds both the level buttons and the detail view.
/// </summary>
void VipLevelChanged(IGameSceneObject sceneObj)
{
    sceneObj.QueryPropInt("VipLevel", ref vipLevel);
    ShowVipLevelInfo();
    ShowVipInfo();
}

/// <summary>
/// The lists are created before the property bindings, because VipLevelChanged rebuilds the level
/// buttons through vipBtnList. A role at level 0 keeps the default selection of button 1 set by
/// ShowVipLevelInfo.
/// </summary>
void OpenVipPanel()
{
    allRightsList = new List<GameObject>();
    itemList = new List<GameObject>();
    vipBtnList = new List<GameObject>();
    BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged, true);
    BindPropManager.BindProp(ObjectManager.mRole, "VipPickedFlag", BoughtVipItemChanged, false);
    BindPropManager.BindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged, false);
    ShowAllVipRights();
    VipInfoPanel.SetActive(true);
    allRightsPanel.SetActive(false);
    ShowVipLevelInfo();
    if (ObjectManager.mRole.VipLevel != 0)
    {
        showVipLevel = ObjectManager.mRole.VipLevel;
        selectVipBtn.gameObject.SetActive(true);
        // vipBtnList is indexed from 0 while levels start at 1, hence showVipLevel - 1.
        selectVipBtn.AttachTo(vipBtnList[showVipLevel - 1].transform);
        selectVipBtn.SetSiblingIndex(1);
    }

    ShowVipInfo();

    if (ObjectManager.mRole != null && ObjectManager.mRole.freeAwardRecordData != null)
    {
        ObjectManager.mRole.freeAwardRecordData.FreeAwardChange.AppendCalls(RefreshVIPFreeAwardState);
    }
    RefreshVIPFreeAwardState();
}

/// <summary>
/// At the role's own level the red point shows when the level gift is unpicked or a daily award is
/// available. Other levels show it only when the gift is unpicked and the level has been reached.
/// vip must be between 1 and the number of level buttons.
/// </summary>
void VipBtnRedPointChanged(int vip)
{
    int value = ((int)ObjectManager.mRole.vipPickItem) & (1 << (vip));

	if(vip == ObjectManager.mRole.VipLevel)
	{
        vipBtnList[vip - 1].FindChild("redPoint").SetActive((value == 0 || ObjectManager.mRole.vipDayPickItem) && !(ObjectManager.mRole.VipLevel < vip));
    }
	else
	{
    	vipBtnList[vip - 1].FindChild("redPoint").SetActive(value == 0 && !(ObjectManager.mRole.VipLevel < vip));
	}

   
}

/// <summary>
/// Rebuilds ten level buttons, levels 1 to 10, and sets each one's red point. It then moves the
/// selection marker to button 1, so callers that want another level move the marker afterwards.
/// </summary>
void ShowVipLevelInfo()
{
    RecycleVipBtnList();
    int max = 10;
    for (int i = 1; i <= max; i++)
    {
        GameObject vipBtn = (CacheObjects.Instantiate(this.vipBtnPrefab, new Vector3(), new Quaternion()) as GameObject);
        vipBtn.SetActive(true);
        vipBtn.transform.AttachTo(vipBtnContainer);
        int temp = i;
        Button btn = vipBtn.FindChild<Button>("NormalBg");
        BindButton(btn,
        () =>
        {
            showVipLevel = temp;
            ShowVipInfo();
            selectVipBtn.AttachTo(vipBtnList[temp - 1].transform);
            selectVipBtn.SetSiblingIndex(1);
        });
        Text vipLevelText = vipBtn.FindChild<Text>("Text");
        vipLevelText.text = string.Format(TextManager.GetUIString("VipName"), i);

        vipBtnList.Add(vipBtn);
		GameObject redPoint = vipBtn.FindChild("redPoint");
		int value = ((int)ObjectManager.mRole.vipPickItem) & (1 << (i));
		if(i == ObjectManager.mRole.VipLevel)
		{
        	redPoint.SetActive((value == 0 || ObjectManager.mRole.vipDayPickItem) && !(ObjectManager.mRole.VipLevel < i));
        }
		else
		{
			redPoint.SetActive(value == 0 && !(ObjectManager.mRole.VipLevel < i) );	
		}
    }
    //默认值
    selectVipBtn.gameObject.SetActive(true);
    selectVipBtn.AttachTo(vipBtnList[0].transform);
    selectVipBtn.SetSiblingIndex(1);
}

/// <summary>
/// Moves the marker out before destroying the buttons so it is not destroyed with its parent.
/// </summary>
void RecycleVipBtnList()
{
    selectVipBtn.AttachTo(transform);
    for (int i = 0; i < vipBtnList.Count; i++)
    {
        DestroyUtils.GameDestory(vipBtnList[i]);
    }
    vipBtnList.Clear();
}

/// <summary>
/// The level counts as maximum when it reaches the template count minus one, and the bar is then
/// full. Otherwise, 300 paid toward 1000 gives a bar at 0.3, "300/1000" and a need of 700.
/// </summary>
void ShowVipInfo()
{
    vipLevelText.text = this.vipLevel.ToString();
    if (vipLevel >= (vipData.GetAll().Length - 1))
    {
        notMaxLevel.SetActive(false);
        maxLevel.SetActive(true);
        progress.value = 1;
        progressValue.text = UtilTools.StringBuilder(vipData.GetTemplate(this.vipLevel).UnlockPay,
            "/", vipData.GetTemplate(this.vipLevel).UnlockPay);
    }
    else
    {
        notMaxLevel.SetActive(true);
        maxLevel.SetActive(false);
        int curPay = ObjectManager.mRole.VipExp;
        int nextPay = vipData.GetTemplate(this.vipLevel + 1).UnlockPay;
        int valuePay = nextPay - curPay;
        pay.text = string.Format(TextManager.GetUIString("VIPPanel_StatusDesc"), valuePay);
        nextLevel.text = (this.vipLevel + 1).ToString();
        progress.value = (float)curPay / (float)nextPay;
        progressValue.text = UtilTools.StringBuilder(curPay, "/", nextPay);
    }

    // The localized lists hold one ';' entry per level and ',' items inside it. Three items are
    // read for the three recommend slots, so each level needs at least three.
    string[] SpecialDisplayName = TextManager.GetUIString("VIPRight_SpecialDisplayName").Split(new char[] { ';' });
    string[] SpecialDisplayDesc = TextManager.GetUIString("VIPRight_SpecialDisplayDesc").Split(new char[] { ';' });

    string[] specialDisplayName = SpecialDisplayName[showVipLevel - 1].Split(new char[] { ',' });
    string[] specialDisplayDesc = SpecialDisplayDesc[showVipLevel - 1].Split(new char[] { ',' });
    string[] specialDisplaySprites = TemplateManager.GetTemplateData<VipRuleData>().GetTemplate(showVipLevel).VipDesc.Split(new char[] { ',' });

    for (int i = 0; i < vipRecommend.Length; i++)
    {
        Text mainText = vipRecommend[i].FindChild<Text>("Main");
        mainText.text = specialDisplayName[i];

        Text mainDescText = vipRecommend[i].FindChild<Text>("MainDesc");
        mainDescText.text = specialDisplayDesc[i];

        UGUISprite sp = vipRecommend[i].FindChild<UGUISprite>("DiWen/Icon");
        sp.spriteName = specialDisplaySprites[i];
    }

    vipRight.text = string.Format(TextManager.GetUIString("VIPPanel_Right"),
        UtilTools.StringBuilder("VIP", showVipLevel));
    ShowVipGetItems();
}

/// <summary>
/// 显示vip的宝箱
/// </summary>
void ShowVipGetItems()
{
    // Old reward icons are recycled first, so switching levels does not stack icons.
    RecycleNormalItem();

    int getVipGiftValue = ((int)ObjectManager.mRole.vipPickItem) & (1 << (showVipLevel));
    // The get button and the picked state show only for levels the role has reached, and which one
    // shows follows the level's picked bit.
    haveGetBtn.SetActive(getVipGiftValue == 0 ? false : (ObjectManager.mRole.VipLevel < showVipLevel ? false : true));
    vipGetItemBtn.gameObject.SetActive(getVipGiftValue == 0 ? (ObjectManager.mRole.VipLevel < showVipLevel ? false : true) : false);
    vipBuyItemBtn.gameObject.SetActive(ObjectManager.mRole.VipLevel == showVipLevel && ObjectManager.mRole.vipDayPickItem);
    haveBuyBtn.gameObject.SetActive(ObjectManager.mRole.VipLevel == showVipLevel && !ObjectManager.mRole.vipDayPickItem);
    vipGetItem.text = string.Format(TextManager.GetUIString("VIPPanel_GetItem"), showVipLevel);
    vipBuyItem.text = string.Format(TextManager.GetUIString("VIPPanel_BuyItem"), showVipLevel);

    // The level's one-time rewards go in one container and its daily rewards in the other.
    // itemList collects both so RecycleNormalItem can return them.
    List<PackDataViewBaseItem> vipItems = AwardManager.ConvertToList(vipData.GetTemplate(showVipLevel).Award, true);
    for (int i = 0; i < vipItems.Count; i++)
    {
        NormalItem itemPrefab = UIManager.CreateNormalItem(vipItems[i].itemInfo, vipItems[i].StackNumber, null);
        itemPrefab.gameObject.SetActive(true);
        itemPrefab.transform.AttachTo(vipGetItemContainer);
        itemList.Add(itemPrefab.gameObject);
    }
    VIPRule path = TemplateManager.GetTemplateData<VipRuleData>().GetTemplate(showVipLevel);
    if (path != null)
    {
        List<PackDataViewBaseItem> vipBuyItems = AwardManager.ConvertToList(path.DayAward, true);
        for (int i = 0; i < vipBuyItems.Count; i++)
        {
            NormalItem itemPrefab = UIManager.CreateNormalItem(vipBuyItems[i].itemInfo, vipBuyItems[i].StackNumber, null);
            itemPrefab.gameObject.SetActive(true);
            itemPrefab.transform.AttachTo(vipBuyItemContainer);
            itemList.Add(itemPrefab.gameObject);
        }
    }
}

/// <summary>
/// 清除vip奖励框
/// </summary>
void RecycleNormalItem()
{
    for (int i = 0; i < itemList.Count; i++)
    {
        UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
    }
    itemList.Clear();
}

/// <summary>
/// Destroys the all-rights grid built by ShowAllVipRights.
/// </summary>
void RecycleAllRightsList()
{
    for (int i = 0; i < allRightsList.Count; i++)
    {
        UnityEngine.Object.Destroy(allRightsList[i]);
    }
    allRightsList.Clear();
}

/// <summary>
/// 显示右侧所有权益
/// </summary>
void ShowAllVipRights()
{
    //创建VIP0-10
    for (int i = 0; i <= 10; i++)
    {
        GameObject levelGo = UnityEngine.Object.Instantiate(vipPrefab) as GameObject;
        levelGo.SetActive(true);
        levelGo.transform.AttachTo(vipContainer);
        levelGo.GetComponent<Text>().text =
          ObjectManager.mRole.vipLevel == i ? LabelTool.BlueString(string.Format(TextManager.GetUIString("VipName"), i)) : LabelTool.WhiteGrey(string.Format(TextManager.GetUIString("VipName"), i));
        allRightsList.Add(levelGo);
    }
    //创建所有权益
    VipRightData vipRightData = TemplateManager.GetTemplateData<VipRightData>();
    for (int i = 0; i < vipRightData.GetAll().Length; i++)
    {
        TplVipRight info = vipRightData.GetAll()[i];
        GameObject tab = UnityEngine.Object.Instantiate(rightPrefab) as GameObject;
        tab.SetActive(true);
        tab.transform.AttachTo(allRightsContaienr);
        tab.FindChild<Text>("NoSelect/Text").text = info.Name;
        allRightsList.Add(tab);
        Transform state = tab.FindChild<Transform>("righsConatienr");

        for (int j = 0; j <= 10; j++)
        {
            if (info.Level == 0)
            {
                bool isUpGrade = false;
                isUpGrade = (vipRightData.GetFloatVipMaxTimes(info.ID, j + 1) > vipRightData.GetFloatVipMaxTimes(info.ID, j) && ObjectManager.mRole.vipLevel == j);
                //time
                GameObject time = UnityEngine.Object.Instantiate(timePrefab) as GameObject;
                time.transform.AttachTo(state);
                time.SetActive(true);
                Text timeText = time.GetComponent<Text>();
                timeText.text =
                ObjectManager.mRole.vipLevel == j ? LabelTool.BlueString(vipRightData.GetFloatVipMaxTimes(info.ID, j).ToString()) : LabelTool.WhiteGrey(vipRightData.GetFloatVipMaxTimes(info.ID, j).ToString());
                allRightsList.Add(time);
                GameObject up = time.FindChild("up");
                up.SetActive(isUpGrade);
                //显示下一等级数值变动
                if (ObjectManager.mRole.vipLevel + 1 == j && vipRightData.GetFloatVipMaxTimes(info.ID, j) > vipRightData.GetFloatVipMaxTimes(info.ID, j - 1))
                {
                    timeText.text = LabelTool.GreenString(vipRightData.GetFloatVipMaxTimes(info.ID, j).ToString());
                }

            }
            else
            {
                //箭头
                GameObject arrow = UnityEngine.Object.Instantiate(arrowPrefab) as GameObject;
                arrow.transform.AttachTo(state);
                arrow.SetActive(true);
                UGUISprite arrowSp = arrow.FindChild<UGUISprite>("No");
                arrowSp.spriteName = (j >= info.Level ? "fuhao03" : "fuhao02");
                allRightsList.Add(arrow);
                arrowSp.SetImageColor(new Color(63 / 255f, 57 / 255f, 71 / 255f));
                if (j == ObjectManager.mRole.vipLevel) //当前等级
                {
                    arrowSp.SetImageColor(new Color(8 / 255f, 113 / 255f, 255 / 255f));
                }
                GameObject up = arrow.FindChild("up");
                // For a right unlocked at level 4 with the role at level 3, column 3 gets the up
                // mark and column 4 turns green.
                if (j < info.Level && j + 1 >= info.Level && ObjectManager.mRole.vipLevel == j)
                {
                    up.SetActive(true);
                }
                if (j >= info.Level && j - 1 < info.Level && ObjectManager.mRole.vipLevel + 1 == j)
                {
                    arrowSp.SetImageColor(new Color(37 / 255f, 136 / 255f, 56 / 255f));
                    up.SetActive(false);
                }
            }
        }
    }
}

void CloseVipPanel()
{
    PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_VIPRightItem);
}

/// <summary>
/// Restores the default level, unbinds the properties bound in OpenVipPanel and releases every
/// object the VIP part created.
/// </summary>
void HideVipPanel()
{
    showVipLevel = 1;
    selectVipBtn.AttachTo(this.transform);
    selectVipBtn.gameObject.SetActive(false);
    PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_VIPRightItem);
    BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged);
    BindPropManager.UnBindProp(ObjectManager.mRole, "VipPickedFlag", BoughtVipItemChanged);
    BindPropManager.UnBindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged);
    RecycleAllRightsList();
    RecycleNormalItem();
    RecycleVipBtnList();

    if (ObjectManager.mRole != null && ObjectManager.mRole.freeAwardRecordData != null)
    {
        ObjectManager.mRole.freeAwardRecordData.FreeAwardChange.RemoveCalls(RefreshVIPFreeAwardState);
    }
}

    private void RefreshVIPFreeAwardState(params object[] args)
    {
        if (vipFreeAward != null)
        {
            vipFreeAward.SetActive(ObjectManager.mRole.HasFreeAward(CRoleObject.FreeAwardType.VIP));
        }
    }
#endregion

	#region 商城重写

    /// <summary>
    /// Init order matters: the main tab actions exist before InitVipPanel binds a button to index
    /// 3, and InitShop assigns closeBtn before InitChargePanel binds it.
    /// </summary>
    protected override void OnInit()
	{
		base.OnInit();
		this.copper = FindChild<Text>(gameObject, "copper");
		this.silver = FindChild<Text>(gameObject, "silver");
		this.gold = FindChild<Text>(gameObject, "gold");
		this.addCopper = FindChild<Button>(gameObject, "btnAddCount");
		this.addSilver = FindChild<Button>(gameObject, "btnAddSilver");
		this.addGold = FindChild<Button>(gameObject, "btnAddGold");
		this.btnGotoShop = FindChild<Button>(gameObject, "GotoShop");

        cardTabBtn = FindChild<Button>(gameObject, "BG/CharacterBottom/MonthCardTab");
        m_characterTabActions = InitCharacterTabDic();

        InitShop();
		InitChargePanel();
		InitVipPanel();
		InitMonth();
		InitCommercePanel(FindChild(gameObject, "CommerceMiddle"));

        BindButton(addCopper,
        ()=>{
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        });
        BindButton(addSilver, 
        ()=>{
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        });
        BindButton(addGold,
        ()=>{
            m_characterTabActions[3]();
        });
        BindButton(btnGotoShop, 
        ()=>{
            UIManager.CreatePanel<ShopPanel>();
        });
    }

    /// <summary>
    /// Turns BShield on while the panel is open and mirrors the balances through
    /// MoneyChangedCallBack. After opening every part it picks the starting tab from showParams[0];
    /// for the commerce tab, showParams[1] equal to 0 deep-links to the item id in showParams[2]
    /// and any other value opens the sell side.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

		if (Instance.Contains<GameUnity>())
		{
			Instance.Get<GameUnity>().BShield = true;
		}

        ObjectManager.mRole.moneyData.RegistCallback(MoneyChangedCallBack);
        this.copper.text = ObjectManager.mRole.moneyData.MCopper.ToString();
        this.silver.text = ObjectManager.mRole.moneyData.MCTradeSilver.ToString();
        this.gold.text = ObjectManager.mRole.moneyData.MGold.ToString();
        InitMallRedPoint();

        OpenShopPanel();
        OpenChargePanel();
        OpenVipPanel();
        OpenMonthPart();
        OpenCommercePart();
        this.showVars = showParams;
        if (showParams.Length > 0)
        {
            // showParams[0] is unboxed as int before conversion to ShopPanelTab, so it must be a
            // boxed int.
            switch ((ShopPanelTab)(int)showParams[0])
            {
                case ShopPanelTab.Charge:
                    m_characterTabActions[3]();
                    break;
                case ShopPanelTab.VIP:
                    m_characterTabActions[2]();
                    break;
                case ShopPanelTab.Commerce:
                    m_characterTabActions[1]();
                    if (((int)showParams[1]) == 0)
                    {
                        SelectItem((string)showParams[2]);
                    }
                    else {
                        commerceAction[1]();
                    }
                    break;
                case ShopPanelTab.Months:
                    m_characterTabActions[4]();
                    break;
                case ShopPanelTab.Shop:
                    m_characterTabActions[0]();
                    break;
            }
        } else {
            // With no parameters the shop tab opens.
            m_characterTabActions[0]();
        }

        RedPointHelp.UpdateRedPoint<PayShoppingPanel>(this);
    }

    /// <summary>
    /// Opens a shop tab once the tab list exists. With a leading 0 and at least three parameters it
    /// finds the goods id in payGoodInfoDic, switches to the tab whose name holds it and preselects
    /// its row. When the id is not found, the tab index stays the value from showParams[1].
    /// </summary>
    private void OpenPayShoppingPanel(object[] showParams)
    {
        if (showParams.Length > 0)
        {
            if ((int)showParams[0] == 0)
            {
                if (showParams.Length > 2)
                {
                    //showParams[1] 物品类型
                    this.curShopTabType = (int)showParams[1];
                    string goodsId = (string)showParams[2];
                    bool isFind = false;
                    foreach (var item in ObjectManager.mRole.payGoodInfoDic)
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            if (item.Value[i].strId == goodsId)
                            {
                                isFind = true;
                                int tempIndex = 0;
                                foreach (var shopType in ObjectManager.mRole.shopTypeDic)
                                {
                                    if (shopType.Value == item.Key)
                                    {
                                        // The tab index is the position of the matching name in
                                        // shopTypeDic's enumeration, the same order InitTabDic
                                        // used.
                                        this.curShopTabType = tempIndex;
                                    }
                                    tempIndex++;
                                }
                                // The row is preselected, so its first bind in FreshDataCallBack
                                // shows its details.
                                this.shopSelIdx = i;
                                break;
                            }
                        }

                        if (isFind)
                        {
                            break;
                        }
                    }

                    tabActions[this.curShopTabType]();

                    return;
                }
            }
        }

        tabActions[0]();
    }

    /// <summary>
    /// Destroys the pools and models first and then runs OnHide, so on close every Hide* step runs
    /// after its part's Close* step.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        CloseShopPanel();
        CloseChargePanel();
        CloseVipPanel();
        CloseMonth();
        CloseCommercePanel();
        OnHide();
    }

    /// <summary>
    /// Turns BShield off, clears red points and hides every part. It reactivates DeadPromptPanel
    /// when one exists and stops the commerce deep-link timer.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

		if (Instance.Contains<GameUnity>())
		{
			Instance.Get<GameUnity>().BShield = false;
		}

        ClearMallRedPoint();
		RedPointHelp.ClearRePoint<PayShoppingPanel>(this);

		HideShopPanel();
		HideChargePanel();
		HideVipPanel();
		HideMonthPart();
		HideCommercePanel();

        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyChangedCallBack);

		DeadPromptPanel deadPant = UIManager.GetPanelScript<DeadPromptPanel>();
		if (deadPant != null)
		{
			deadPant.gameObject.SetActive(true);
		}

		TimerManager.Destroy("WaitCommercePanelInit");
	}

    /// <summary>
    /// Maps each money record's flag to its capital type and updates the matching header label;
    /// other types are ignored.
    /// </summary>
    private void MoneyChangedCallBack(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
    {
        MoneyRecordData.CapitalType capitalType = (MoneyRecordData.CapitalType)ItemData.m_flag;
        switch (capitalType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                this.copper.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                this.gold.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                this.silver.text = ItemData.DataValue.ToString();
                break;
            default:
                break;
        }
    }

    #endregion

    //所属分页菜单的GameObject
    //列表：1 商城 2 交易所 3 Vip 4 充值 5 月卡 6 积分夺宝
    List<Action> InitCharacterTabDic()
	{
		// Tabs are stored by explicit index rather than creation order. The index must match the
		// ones used elsewhere: 3 for recharge, 2 for VIP, 1 for commerce and 4 for the month card.
		GameObject mainBtns = FindChild(gameObject, "BG/CharacterBottom");

        // Order must match the state list that the mall red-point tipper passes to
        // UpdateMallRedPoints.
        mallTabRedList = new List<GameObject>()
        {
            mainBtns.FindChild("VipTab/redPoint"),//“Vip”按钮红点
            mainBtns.FindChild("MonthCardTab/redPoint"),//月卡按钮红点
            mainBtns.FindChild("SnatchTab/redPoint")//积分夺宝按钮
		};

        //CharacterTabActions
        ToggleTab[] toggleTabs = new ToggleTab[6];
        ToggleTab _toggle = new ToggleTab();
        int _index = 0;
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "ShopTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "ShopMiddle");
        toggleTabs[_index] = _toggle;
        _index = 2;
        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "VipTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "VIPMiddle");
        toggleTabs[_index] = _toggle;
        _index = 3;
        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "RechargeTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "RechargeMiddle");
        toggleTabs[_index] = _toggle;
        _index = 4;
        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "MonthCardTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "MonthMiddle");
        toggleTabs[_index] = _toggle;
        _index = 1;
        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "CommerceTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "CommerceMiddle");
        toggleTabs[_index] = _toggle;
        _index = 5;
        _toggle = new ToggleTab();
        _toggle.m_TabBtn = FindChild<Button>(mainBtns, "SnatchTab");
        _toggle.m_ActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "Select");
        _toggle.m_NoActiveObj = FindChild(_toggle.m_TabBtn.gameObject, "NoSelect");
        _toggle.m_TabPanel = FindChild(gameObject, "SnatchMiddle");
        toggleTabs[_index] = _toggle;

        return BindTab(toggleTabs);
    }
}
