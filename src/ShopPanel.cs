/*
 * Runs a shop window with seven tabs. Each tab shows one shop's goods from the role's cached shop
 * data, with a detail pane for the selected good, a purchase-quantity control and a countdown to
 * the next stock refresh. OnInit looks up the widgets and builds the tab actions. OnOpen registers
 * currency callbacks and runs one tab action, which calls ToggleShopAction. That method either
 * draws cached goods through ShowGoods and InitRefresh, or sends a shop query through
 * MessageHandler; both public methods act only when their shop type matches curShopType. Good rows
 * are pooled objects tracked in curGoodsDic by good index, and OnHide returns them, clears the
 * role's cached shop goods and unregisters the callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static MessageDefine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopPanel : PanelLogic
{
    private Button closeBtn;
    /// <summary>
    /// Toggle actions returned by BindTab, one per tab, in the order of the tabs array built in
    /// InitTabDic; OnOpen invokes one of them by tab index.
    /// </summary>
    private List<Action> tabActions;

    //中部
    private Transform midRoot;
    /// <summary>
    /// Row template found under Mid; OnInit registers it as the prefab of the shop-good pool, and
    /// every displayed row is a pooled copy of it.
    /// </summary>
    private GameObject shopItem;
    /// <summary>
    /// Selection marker: while a good is selected it is parented under that good's row, otherwise
    /// it is parked hidden under midRoot so it does not go into the pool along with a row.
    /// </summary>
    private Transform selectedImg;

    //右侧
    private GameObject goodInfoPanel;
    private GameObject noInfoPanel;
    private Text goodTitle;
    private Text goodDesc;
    private Text goodCost;
    private Text ownCapital;
    private UGUISprite costImg;
    private UGUISprite ownImg;
    /// <summary>
    /// Holds the purchase quantity as text; the quantity handlers and the buy button parse it back
    /// with int.Parse, so it must contain a whole number.
    /// </summary>
    private Text lblBuyNum;
    private Button btnBuyNum;
    private Button addNumBtn;
    private Button subNumBtn;
    private Button buyBtn;

    //装备额外信息
    private GameObject equipDes;
    private Text equipJob;
    private Text equipLv;
    private Text equipProp;

    //刷新
    private Text refreshTime;
    private Button refreshBtn;
    private Text lblRefresh;
    private Text lblRefreshCount;
    private ScrollRect scrollRect;

    /// <summary>
    /// Shop whose tab is showing; ShowGoods and InitRefresh ignore calls for any other type, and
    /// OnHide resets it to 0.
    /// </summary>
    private MessageDefine.ShopType curShopType = 0;
    /// <summary>
    /// Currency of the current shop; it picks the coin sprites, the balance read in ShowGoodInfo
    /// and OnMoneyCallback, and the currency checked on purchase.
    /// </summary>
    private MoneyRecordData.CapitalType curCapitalType = MoneyRecordData.CapitalType.CAPITAL_COPPER;
    /// <summary>
    /// Good shown in the detail pane; its index tells RecycleGoodItem and RefreshGood which row
    /// holds the marker or needs the pane redrawn.
    /// </summary>
    private GoodInfo curSelectedGood;
    /// <summary>
    /// Row objects per shop type, where list position equals the good's index in the role's goods
    /// list. ToggleShopAction drops the entry of the shop being left, so normally only the current
    /// shop has one.
    /// </summary>
    private Dictionary<ShopType, List<GameObject>> curGoodsDic = new Dictionary<ShopType, List<GameObject>>();
    private GameObject[] redPoints;

    /// <summary>
    /// Total cost last passed to RefreshCost, that is unit price times quantity; the buy button
    /// checks the balance against this value.
    /// </summary>
    private int curCostNum = 0;

    public ShopPanel() : base("ShopPanel") { }

    protected override void OnInit()
    {
        // Every widget is found by a fixed hierarchy path under the panel root, so these paths
        // must match the prefab hierarchy exactly.
        closeBtn = gameObject.FindChild<Button>("closeBtn/CloseBG/CloseBtn");
        midRoot = gameObject.FindChild<Transform>("closeBtn/BGRoot/Mid");
        shopItem = gameObject.FindChild("closeBtn/BGRoot/Mid/ShopItem");
        selectedImg = gameObject.FindChild<Transform>("closeBtn/BGRoot/Mid/Selected");
        goodInfoPanel = gameObject.FindChild("closeBtn/BGRoot/Right/Panel");
        noInfoPanel = gameObject.FindChild("closeBtn/BGRoot/Right/Nothing");
        goodTitle = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Top/SelectedGoodsTitle");
        goodDesc = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Top/SelectedGoodsDesc");
        goodCost = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Mid/Need/textTotalCostNum");
        ownCapital = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Mid/Have/textMineNum");
        equipDes = gameObject.FindChild("closeBtn/BGRoot/Right/Panel/Top/EquipDes");
        equipJob = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Top/EquipDes/lblJob");
        equipLv = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Top/EquipDes/lblLv");
        equipProp = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Top/EquipDes/Base/lblProp");
        costImg = gameObject.FindChild<UGUISprite>("closeBtn/BGRoot/Right/Panel/Mid/Need/Icon");
        ownImg = gameObject.FindChild<UGUISprite>("closeBtn/BGRoot/Right/Panel/Mid/Have/Icon");
        lblBuyNum = gameObject.FindChild<Text>("closeBtn/BGRoot/Right/Panel/Mid/Num/InputField/textBuyCount");
        btnBuyNum = gameObject.FindChild<Button>("closeBtn/BGRoot/Right/Panel/Mid/Num/InputField");
        addNumBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Right/Panel/Mid/Num/btnAddCount");
        subNumBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Right/Panel/Mid/Num/btnSubCount");
        buyBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Right/Panel/btnBuy");
        refreshTime = gameObject.FindChild<Text>("closeBtn/BGRoot/Mid/Refresh/Time");
        refreshBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Mid/Refresh/btnRefresh");
        lblRefresh = gameObject.FindChild<Text>("closeBtn/BGRoot/Mid/Refresh/btnRefresh/Text");
        lblRefreshCount = gameObject.FindChild<Text>("closeBtn/BGRoot/Mid/Refresh/count");
        scrollRect = gameObject.FindChild<ScrollRect>("closeBtn/BGRoot/Mid/Scroll View");
        // Red-dot objects of five tab buttons, stored in the order Forge, Credit, PVP, Silver,
        // Chivalrous, which differs from the tab order in InitTabDic.
        redPoints = new GameObject[5];
        redPoints[0] = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnForgelShop/redPoint");
        redPoints[1] = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnCreditShop/redPoint");
        redPoints[2] = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnPVPShop/redPoint");
        redPoints[3] = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnSilverShop/redPoint");
        redPoints[4] = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnChivalrousShop/redPoint");

        tabActions = InitTabDic();
        BindAllButtons();
        // Registers shopItem as the pool prefab; OnHide clears this pool and OnClose destroys it,
        // so rows are popped only between OnInit and OnClose.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ShopGoodItem, shopItem);
    }

    protected override void OnOpen(object[] showParams)
    {
        // Callbacks are registered on each open and removed in OnHide, pairing every open with one
        // removal.
        RegistMoneyCallBack();
        if (showParams.Length >= 1)
        {
            // showParams[0] must be a boxed int tab index in InitTabDic order: 0 opens the
            // SHOP_TYPE_Coin tab, 1 SHOP_TYPE_ACHIETICS, 2 SHOP_TYPE_EXPLOIT; a boxed value of
            // another type makes the unboxing cast throw, and an index above 6 is out of range.
            tabActions[(int)showParams[0]].Invoke();
        }
        else
        {
            // Without a parameter, the tab index that UIManager stores for this panel name is
            // used.
            tabActions[UIManager.GetTabSelect(panelName)].Invoke();
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Closing runs the hide cleanup first, so rows are back in the pool before the pool itself
        // is destroyed.
        OnHide();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ShopGoodItem);
    }

    protected override void OnHide()
    {
        base.OnHide();
        // With the type back at 0 and the role's shop goods cleared below, the next tab action for
        // a nonzero shop type finds no cached goods and sends a fresh shop query.
        curShopType = 0;
        curCapitalType = MoneyRecordData.CapitalType.CAPITAL_COPPER;
        curSelectedGood = null;
        TimerManager.Destroy("ShopItemRefresh");
        // Returns every tracked row to the pool along with its item icon, passing the list
        // position as the good index.
        foreach (var kvp in curGoodsDic)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                RecycleGoodItem(kvp.Value[i].transform, i);
            }
        }
        curGoodsDic.Clear();
        ObjectManager.mRole.mShopGoods.Clear();
        UnRegistMoneyCallBack();
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_ShopGoodItem);
    }

    private void BindAllButtons()
    {
        BindButton(closeBtn, delegate { HideSelf(); }, UIBase.ButtonAniType.shake);
        BindButton(costImg.GetComponent<Button>(), delegate { OnClickCoinIcon(); }, UIBase.ButtonAniType.shake);
    }

    private List<Action> InitTabDic()
    {
        // Declared before the array is built because the toggle lambdas read tabs; C# rejects a
        // lambda that reads a local inside that local's own initializer, and the lambdas run only
        // after the assignment.
        ToggleTab[] tabs = null;
        tabs = new ToggleTab[7]
        {
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnForgelShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnForgelShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnForgelShop"),
            m_ToggleAction = ()=> {
                // Each tab action switches to its shop, then turns off that shop's red-point
                // tipper if the manager returns one; the other six entries repeat this with their
                // own index and ShopType.
                var tab = tabs[0];
                ToggleShopAction(tab, ShopType.SHOP_TYPE_Coin);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_Coin) as RedPoint.ChildShopRedPointTipper;
                if (item!=null)
                {
                    item.ShowRed = false;
                }
             }},
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnPVPShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnPVPShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnPVPShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[1];
                ToggleShopAction(tab, ShopType.SHOP_TYPE_ACHIETICS);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_ACHIETICS) as RedPoint.ChildShopRedPointTipper;
                if (item != null)
                {
                    item.ShowRed = false;
                }
            }},
            new ToggleTab{ m_ActiveObj =  gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnCreditShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnCreditShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnCreditShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[2];
                ToggleShopAction(tab, ShopType.SHOP_TYPE_EXPLOIT);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_EXPLOIT) as RedPoint.ChildShopRedPointTipper;
                if (item != null)
                {
                    item.ShowRed = false;
                }
            }},
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnSilverShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnSilverShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnSilverShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[3];
                ToggleShopAction(tab, ShopType.SHOP_TYPE_CAMPVALUE);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_CAMPVALUE) as RedPoint.ChildShopRedPointTipper;
                if (item!=null)
                {
                    item.ShowRed = false;
                }
             }},
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnChivalrousShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnChivalrousShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnChivalrousShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[4];
                ToggleShopAction(tab,ShopType.SHOP_TYPE_CHIVALRY);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_CHIVALRY) as RedPoint.ChildShopRedPointTipper;
                if (item != null)
                {
                    item.ShowRed = false;
                }
            }},
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnDivineShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnDivineShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnDivineShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[5];
                ToggleShopAction(tab,ShopType.SHOP_TYPE_DIVINE);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_DIVINE) as RedPoint.ChildShopRedPointTipper;
                if (item != null)
                {
                    item.ShowRed = false;
                }
            }},
            new ToggleTab{ m_ActiveObj = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnLuckyShop/Select"),
            m_RedPoint = gameObject.FindChild("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnLuckyShop/redPoint"),
            m_TabBtn = gameObject.FindChild<Button>("closeBtn/BGRoot/Left/Scroll/ShopTypes/Content/BtnLuckyShop"),
            m_ToggleAction = ()=> {
                var tab = tabs[6];
                ToggleShopAction(tab,ShopType.SHOP_TYPE_LUCKY);
                var item = Instance.Get<RedPointTiperManager>().GetRedPointTipper(
                     RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)ShopType.SHOP_TYPE_LUCKY) as RedPoint.ChildShopRedPointTipper;
                if (item != null)
                {
                    item.ShowRed = false;
                }
            }}};
        // BindTab turns the seven tabs into the action list kept in tabActions, whose positions
        // follow this array: 0 Coin, 1 ACHIETICS, 2 EXPLOIT, 3 CAMPVALUE, 4 CHIVALRY, 5 DIVINE, 6
        // LUCKY.
        return BindTab(tabs);
    }

    private void ToggleShopAction(ToggleTab tab, ShopType type)
    {
        // Choosing the tab that is already showing does nothing, so neither a query nor a redraw
        // happens.
        if (type != curShopType)
        {
            // Only the tracking entry is dropped; the old rows stay under the scroll content until
            // ShowGoods for the new shop recycles every content child.
            curGoodsDic.Remove(curShopType);
            curShopType = type;
            // The old shop's countdown stops here; the new one starts in RefreshTime, which runs
            // only when InitRefresh is called for this shop.
            TimerManager.Destroy("ShopItemRefresh");
            if (!ObjectManager.mRole.mShopGoods.ContainsKey(type))
            {
                // Nothing is drawn for an uncached shop at this point; the panel stays as it is
                // until ShowGoods and InitRefresh are called with this type.
                MessageHandler.OnLogicQueryShop(type);
            }
            else
            {
                // The cached path needs mShopCapitalTypeDic and mShopRefreshCountDic to hold this
                // type as well as mShopGoods; a key that is not present throws
                // KeyNotFoundException.
                curCapitalType = ObjectManager.mRole.mShopCapitalTypeDic[type];
                UIManager.CallPanelFunc<MoneyTitlePanel>(delegate (PanelLogic panel, object[] args) { (panel as MoneyTitlePanel).ChangeCapitalType(curCapitalType); });
                ShowGoods(curShopType, ObjectManager.mRole.mShopCapitalTypeDic[curShopType], ObjectManager.mRole.mShopGoods[curShopType]);
                InitRefresh(type, ObjectManager.mRole.mShopRefreshCountDic[type]);
            }
        }
    }

    private void RegistMoneyCallBack()
    {
        // Every currency a shop can charge in gets the same handler, which reads curCapitalType
        // itself, so a change in any of them just refreshes the pane's balance.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_HONOR, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_CHIVALRY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_WISH, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
    }
    private void UnRegistMoneyCallBack()
    {
        // Each new delegate wraps the same method and instance as the one registered, so it
        // compares equal to it under standard delegate equality.
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_HONOR, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_CHIVALRY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_WISH, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY, new MoneyRecordData.DelegateFunction(OnMoneyCallback));
    }

    public void ShowGoods(ShopType shopType, MoneyRecordData.CapitalType capitalType, List<GoodInfo> goodInfos)
    {
        // The row list for shopType is replaced by an empty one even when shopType is not current;
        // RefreshGoods then fills it in index order.
        if (curGoodsDic.ContainsKey(shopType)) curGoodsDic[shopType] = new List<GameObject>();
        else curGoodsDic.Add(shopType, new List<GameObject>());
        if (shopType == curShopType)
        {
            if (scrollRect != null)
            {
                // The count is read first and child 0 is taken each time, because each recycled
                // row is expected to leave content; the loop index is passed as the good index for
                // the marker check.
                int count = scrollRect.content.childCount;
                for (int i = 0; i < count; i++)
                {
                    RecycleGoodItem(scrollRect.content.GetChild(0), i);
                }
            }
            // The marker is parked before rows are rebuilt so it is not left on a pooled row.
            selectedImg.AttachTo(midRoot);
            selectedImg.gameObject.SetActive(false);
            curSelectedGood = null;
            // curCapitalType must be set before rows are built, since SetCoinIcon inside
            // ShowGoodItem reads it.
            curCapitalType = capitalType;
            UIManager.CallPanelFunc<MoneyTitlePanel>(delegate (PanelLogic panel, object[] args) { (panel as MoneyTitlePanel).ChangeCapitalType(curCapitalType); });
            // Only goodInfos.Count is used here; RefreshGoods reads each good from the role's
            // cached list for curShopType, so the two must hold the same goods in the same order.
            for (int i = 0; i < goodInfos.Count; i++)
            {
                var poolItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ShopGoodItem);
                RefreshGoods(poolItem.gameObject, i);
            }
            // Auto-selects the first good still in stock.
            SelectNextItem(shopType);
        }
    }

    public void InitRefresh(ShopType shopType, int remainFreeCount)
    {
        if (shopType == curShopType)
        {
            // A positive free count shows the free-refresh label, zero or less the paid one; the
            // number itself is shown in both cases.
            if (remainFreeCount > 0) lblRefresh.text = TextManager.GetString("ShopPanel_FreeRefresh");
            else lblRefresh.text = TextManager.GetString("ShopPanel_PayRefresh");
            lblRefreshCount.text = remainFreeCount.ToString();
            RefreshTime(curShopType);
            // The click reads curShopType when pressed, not when bound, so the request goes to
            // whichever shop is showing.
            BindButton(refreshBtn, delegate { MessageHandler.OnLogicRefreshShop(curShopType); });
        }
    }

    private void RefreshTime(ShopType shopType)
    {
        string[] refreshTimes = null;
        // Each shop maps to a reset-time list; SHOP_TYPE_CHIVALRY shares RESET_ARENA_SHOP with the
        // arena shop and SHOP_TYPE_LUCKY shares RESET_DIVINE_SHOP with the divine shop. A type not
        // listed leaves the array null and starts no countdown.
        switch (shopType)
        {
            case ShopType.SHOP_TYPE_Coin:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_SMELT_SHOP);
                break;
            case ShopType.SHOP_TYPE_EXPLOIT:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_EXPLOIT_SHOP);
                break;
            case ShopType.SHOP_TYPE_ACHIETICS:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_ARENA_SHOP);
                break;
            case ShopType.SHOP_TYPE_CAMPVALUE:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_CAMP_SHOP);
                break;
            case ShopType.SHOP_TYPE_CHIVALRY:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_ARENA_SHOP);
                break;
            case ShopType.SHOP_TYPE_DIVINE:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_DIVINE_SHOP);
                break;
            case ShopType.SHOP_TYPE_LUCKY:
                refreshTimes = TemplateManager.GetTemplateData<ResetTimeListData>().GetRefreshTime(ResetTimerTypes.RESET_DIVINE_SHOP);
                break;
        }
        // Returning here also leaves any running countdown untouched, because the timer is
        // destroyed only after this check.
        if (refreshTimes == null) return;
        TimerManager.Destroy("ShopItemRefresh");
        for (int i = 0; i < refreshTimes.Length; i++)
        {
            // Each entry is parsed as an hour of day and turned into seconds since midnight, so it
            // must be a whole number; int.Parse throws on anything else.
            int refreshTime = int.Parse(refreshTimes[i]) * 3600;
            // Because it is compared against hour times 3600, this value is treated as seconds
            // into the local day.
            int nowTime = UtilTools.GetLocalTotleSecond();
            // The first entry later than now wins, so the list must be in ascending order. With
            // entries 6 and 18 at 10:00 (36000), 21600 is skipped and 64800 gives a 28800-second
            // countdown.
            if (nowTime < refreshTime)
            {
                TimerManager.AddTimerCount("ShopItemRefresh", refreshTime - nowTime, OnCountDownHandler);
                return;
            }
            if (i == refreshTimes.Length - 1)
            {
                // When every entry has passed, the countdown targets the first entry on the next
                // day: with 6 and 18 at 20:00 (72000), 21600 - 72000 + 86400 = 36000 seconds.
                TimerManager.AddTimerCount("ShopItemRefresh", int.Parse(refreshTimes[0]) * 3600 - nowTime + 3600 * 24, OnCountDownHandler);
            }
        }
    }

    private void OnCountDownHandler(int count, params object[] args)
    {
        // The remaining seconds become a DateTime counted from year 1 so they can be formatted as
        // HH:mm:ss; 3725 shows 01:02:05, and whole days wrap around to 00.
        DateTime time = new DateTime(new TimeSpan(0, 0, count).Ticks);
        this.refreshTime.text = string.Format("{0}   {1}", TextManager.GetUIString("ShopPanel_Refresh"), time.ToString("HH:mm:ss"));
    }

    public void RefreshGood(GoodInfo goodInfo)
    {
        // Updates one row in place; it requires ShowGoods to have created the current shop's row
        // list and skips a good whose index has no row.
        if (curGoodsDic[curShopType].Count > goodInfo.index && curGoodsDic[curShopType][goodInfo.index] != null)
        {
            // Passing false keeps the row's existing icon and parent and only rewrites the text,
            // the stock overlay and the click binding.
            ShowGoodItem(curGoodsDic[curShopType][goodInfo.index], goodInfo, false);
            if (curSelectedGood != null && curSelectedGood.index == goodInfo.index)
            {
                // The pane is redrawn when the selected good changed, which also rebinds the
                // quantity and buy buttons to the new GoodInfo and resets the quantity to 1.
                ShowGoodInfo(goodInfo);
            }
        }
    }

    private void RefreshGoods(GameObject item, int index)
    {
        // Puts the row at the good's index, appending when the list is still shorter; ShowGoods
        // calls this with 0, 1, 2 and so on after emptying the list, so it appends.
        if (curGoodsDic[curShopType].Count > index) curGoodsDic[curShopType][index] = item;
        else curGoodsDic[curShopType].Add(item);
        ShowGoodItem(item, ObjectManager.mRole.mShopGoods[curShopType][index], true);
    }

    private void RecycleGoodItem(Transform item, int index)
    {
        // The row goes back to the pool first; the marker and the item icon under it are then
        // taken off so they are not reused with the row.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ShopGoodItem, item.gameObject);
        if (curSelectedGood != null && curSelectedGood.index == index)
        {
            selectedImg.AttachTo(midRoot);
            selectedImg.gameObject.SetActive(false);
        }
        // The icon made by UIManager.CreateNormalItem sits under ItemPoint and goes back to its
        // own NormalItem pool.
        NormalItem normalItem = item.FindChild<Transform>("ItemPoint").GetComponentInChildren<NormalItem>();
        if (normalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
        }
    }

    public void SelectNextItem(ShopType type)
    {
        // Rows and goods are matched by position, so items needs a row at every index up to the
        // first good in stock.
        List<GameObject> items = curGoodsDic[type];
        List<GoodInfo> infos = ObjectManager.mRole.mShopGoods[type];
        for (int i = 0; i < infos.Count; i++)
        {
            // The first good with count above 0 is selected; if every count is 0 or the list is
            // empty, the empty pane shows and curSelectedGood keeps its previous value.
            if (infos[i].count > 0)
            {
                goodInfoPanel.SetActive(true);
                noInfoPanel.SetActive(false);
                selectedImg.AttachTo(items[i].transform);
                selectedImg.gameObject.SetActive(true);
                curSelectedGood = infos[i];
                ShowGoodInfo(infos[i]);
                // Scrolling is deferred so the rows just attached have been laid out.
                StartCoroutine(CenterToSelectedIE(items[i]));
                return;
            }
        }
        goodInfoPanel.SetActive(false);
        noInfoPanel.SetActive(true);
    }

    IEnumerator CenterToSelectedIE(GameObject item)
    {
        // Unity treats a yielded value that is not a yield instruction as a one-frame wait, which
        // gives the layout time to size content and place the new rows.
        yield return 1;
        CenterToSelected(item);
    }

    private void CenterToSelected(GameObject item)
    {
        RectTransform target = item.GetComponent<RectTransform>();
        // Rows sit at negative y below the content's top, so negating y gives the content offset
        // that brings the row to the top of the view.
        Vector2 pos = new Vector2(0, -target.anchoredPosition.y);
        // max is the furthest the content can scroll: content 1000 high in a 600 viewport gives
        // 400, so a row at y -250 scrolls content to 250 and a row at -700 is clamped to 400.
        float max = scrollRect.content.rect.height - scrollRect.viewport.rect.height;
        // Content shorter than the viewport gives a negative max, and then nothing moves.
        if (max < 0)
        {
            return;
        }
        if (pos.y < max)
        {
            scrollRect.content.anchoredPosition = pos;
        }
        else
        {
            scrollRect.content.anchoredPosition = new Vector2(0, max);
        }
    }

    private void ShowGoodItem(GameObject item, GoodInfo goodInfo, bool bAttachScroll)
    {
        // These child names must match the row prefab; the same lookups run for new rows and for
        // in-place updates.
        UGUISprite icon = item.FindChild<UGUISprite>("Consume/Icon");
        Text name = item.FindChild<Text>("textName");
        Text cost = item.FindChild<Text>("Consume/Num");
        Text stock = item.FindChild<Text>("texLimit");
        Button button = item.FindChild<Button>("Btn");
        Transform itemPoint = item.FindChild<Transform>("ItemPoint");
        GameObject nothing = item.FindChild("Nothing");

        name.text = ObjectManager.mRole.GetColorName(goodInfo.ItemInfo);
        SetCoinIcon(icon);
        cost.text = goodInfo.costNomal.ToString();
        // ShopPanel_BuyNum is a format string taking the stock count; a count of 0 or less also
        // shows the Nothing overlay.
        stock.text = string.Format(TextManager.GetString("ShopPanel_BuyNum"), goodInfo.count);
        nothing.SetActive(goodInfo.count <= 0);
        // The icon is made when the item is built (RecycleGoodItem takes it back); an update in place keeps it.
        if (bAttachScroll)
            UIManager.CreateNormalItem(goodInfo.ItemInfo, 1).transform.AttachTo(itemPoint);
        // Only goods in stock are clickable; a click moves the marker onto this row and fills the
        // pane with the goodInfo captured at bind time, which is why RefreshGood rebinds with the
        // newest data.
        if (goodInfo.count > 0)
        {
            BindButton(button, delegate
            {
                selectedImg.AttachTo(item.transform);
                selectedImg.gameObject.SetActive(true);
                curSelectedGood = goodInfo;
                ShowGoodInfo(goodInfo);
            });
        }
        else
        {
            // Removing the listeners keeps a sold-out row from selecting itself after an in-place
            // update.
            button.onClick.RemoveAllListeners();
        }
        if (bAttachScroll)
        {
            // New rows are parented into the scroll content in creation order, which is the good
            // index order.
            item.transform.AttachTo(scrollRect.content);
            item.SetActive(true);
        }
    }

    private void SetCoinIcon(UGUISprite icon)
    {
        // The sprite follows curCapitalType, so every icon set here shows the current shop's
        // currency.
        icon.spriteName = ObjectManager.mRole.GetCapitalIcon(curCapitalType);
    }

    /// <summary>
    /// 点击金币icon
    /// </summary>
    private void OnClickCoinIcon()
    {
        // Looks up the item that stands for the current currency and shows its tip; nothing
        // happens when no item info is found.
        ItemInfo itemInfo = UtilsProp.GetItemInfo(ObjectManager.mRole.GetCapitalId(curCapitalType));
        if (itemInfo != null)
        {
            Instance.Get<ShowTip>().ShowItemTip(itemInfo, ShowTip.OpenType.Others);
        }
    }

    /// <summary>
    /// 展示商品信息
    /// </summary>
    private void ShowGoodInfo(MessageDefine.GoodInfo info)
    {
        // Sold-out goods show the empty pane and return early, so the quantity and buy buttons
        // keep their earlier bindings while hidden.
        if (info.count <= 0)
        {
            goodInfoPanel.SetActive(false);
            noInfoPanel.SetActive(true);
            return;
        }
        goodInfoPanel.SetActive(true);
        noInfoPanel.SetActive(false);
        goodTitle.text = ObjectManager.mRole.GetColorName(info.ItemInfo);
        goodDesc.text = TextManager.GetPropsString(info.ItemInfo.strID + "_desc");
        if (info.ItemInfo.IsEquip)
        {
            // Equip goods are cast to EquipItemInfo; the class limit fills the
            // CreateRole_Career_0{0} key, so class 3 reads CreateRole_Career_03.
            equipJob.text = string.Format(TextManager.GetString("ShopPanel_Job"), TextManager.GetString(string.Format("CreateRole_Career_0{0}", (info.ItemInfo as EquipItemInfo).iClasslimit)));
            UIHelp.ShowLimitLevel(equipLv, info.ItemInfo.iLimitLevel,false, "ShopPanel_Lv");
            // Only the first base property is shown, so the list must hold at least one
            // BasePackInfo.
            List<object> values = UtilsProp.GetEquipBaseProperty(info.ItemInfo.strID, info.ItemInfo.iColorLevel);
            BasePackInfo basePack = values[0] as BasePackInfo;
            string valueName = TextManager.GetString(basePack.ValueName);
            string valueNum = UtilTools.StringBuilder(" ", basePack.ValueNum);
            equipProp.text = string.Format("{0}:{1}", valueName, valueNum);
            equipDes.SetActive(true);
        }
        else
        {
            equipDes.SetActive(false);
        }
        SetCoinIcon(costImg);
        SetCoinIcon(ownImg);

        int myCampital = 0;
        // Reads the current currency's balance both as an int for cost colouring and as the shown
        // text; a type not listed leaves myCampital at 0 and the shown balance unchanged.
        switch (curCapitalType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                myCampital = (int)(ObjectManager.mRole.moneyData.MCopper);
                this.ownCapital.text = ObjectManager.mRole.moneyData.MCopper.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL:
                myCampital = (int)(ObjectManager.mRole.moneyData.battleSoul);
                this.ownCapital.text = ObjectManager.mRole.moneyData.battleSoul.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_HONOR:
                myCampital = (int)(ObjectManager.mRole.moneyData.MHonor);
                this.ownCapital.text = ObjectManager.mRole.moneyData.MHonor.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE:
                myCampital = (int)(ObjectManager.mRole.moneyData.MCampValue);
                this.ownCapital.text = ObjectManager.mRole.moneyData.MCampValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_CHIVALRY:
                myCampital = (int)(ObjectManager.mRole.moneyData.MChivalry);
                this.ownCapital.text = ObjectManager.mRole.moneyData.MChivalry.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_WISH:
                myCampital = (int)(ObjectManager.mRole.moneyData.MWish);
                this.ownCapital.text = ObjectManager.mRole.moneyData.MWish.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY:
                myCampital = (int)ObjectManager.mRole.moneyData.MDivineMoney;
                this.ownCapital.text = ObjectManager.mRole.moneyData.MDivineMoney.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY:
                myCampital = (int)ObjectManager.mRole.moneyData.MLuckyMoney;
                this.ownCapital.text = ObjectManager.mRole.moneyData.MLuckyMoney.ToString();
                break;

        }

        // The pane always opens at quantity 1, so the starting cost is the unit price.
        RefreshCost(info.costNomal, myCampital);
        this.lblBuyNum.text = "1";
        // The balance captured in myCampital when the pane was drawn is reused by the three
        // quantity handlers below.
        BindButton(btnBuyNum, delegate
        {
            // The input panel limits the quantity to the range from 1 to the stock count.
            NumInputPanel.ShowInputPanel(1, info.count, delegate (int result)
            {
                this.lblBuyNum.text = result.ToString();
                RefreshCost(info.costNomal * int.Parse(this.lblBuyNum.text), myCampital);
            });

        }, UIBase.ButtonAniType.shake);
        // Plus stops at the stock count and minus at 1; both recompute the cost as unit price
        // times quantity, so a price of 50 at quantity 3 gives 150.
        BindButton(addNumBtn, delegate {
            int buyNum = int.Parse(lblBuyNum.text);
            if (buyNum < info.count)
            {
                lblBuyNum.text = (buyNum + 1).ToString();
            }
            RefreshCost(info.costNomal * int.Parse(this.lblBuyNum.text), myCampital);
            });
        BindButton(subNumBtn, delegate
        {
            int buyNum = int.Parse(lblBuyNum.text);
            if (buyNum > 1)
            {
                lblBuyNum.text = (buyNum - 1).ToString();
            }
            RefreshCost(info.costNomal * int.Parse(this.lblBuyNum.text), myCampital);
        });
        BindButton(buyBtn, delegate
        {
         
           // The same purchase request is handed to HaveEnoughMoney as a callback and also sent
           // directly when the call returns true; the check uses curCostNum, the total from the
           // last RefreshCost.
           if( ObjectManager.mRole. HaveEnoughMoney(curCapitalType, curCostNum,true, () => MessageHandler.OnLogicBuyShop(curShopType, info.index, int.Parse(lblBuyNum.text))))
            {
                MessageHandler.OnLogicBuyShop(curShopType, info.index, int.Parse(lblBuyNum.text));
            }
        });
    }

    private void RefreshCost(int cost, int myCampital)
    {
        // The cost is stored for the buy check, then shown white when it is within myCampital and
        // red otherwise: a cost of 150 against a balance of 120 turns red.
        curCostNum = cost;
        this.goodCost.text = cost.ToString();
        if (cost <= myCampital)
        {
            goodCost.color = Color.white;
        }
        else
        {
            goodCost.color = new Color32(220, 44, 16, 255);
        }
    }

    private void OnMoneyCallback(long value)
    {
        // The value argument is not used; the cost is parsed back from goodCost's text, which
        // RefreshCost writes, so the label must hold a number before any currency change arrives.
        long curCost = long.Parse(goodCost.text);
        // Reads the current currency's balance fresh and recolours by the same rule as
        // RefreshCost, so the cost colour follows balance changes while the pane is open.
        long myCost = ObjectManager.mRole.moneyData.GetMoneyValueByType((int)curCapitalType);
        ownCapital.text = myCost.ToString();
        if (curCost <= myCost)
        {
            goodCost.color = Color.white;
        }
        else
        {
            goodCost.color = new Color32(220, 44, 16, 255);
        }
    }
}
