/*
 * Lets the player combine items into higher-tier items in two modes. Normal mode builds a
 * two-level tab tree (ItemInfoType, then iItemType) from pack items and gems mounted in equipment,
 * lists the matching stacks, and sends a compose request for a typed count or for the full
 * affordable count. Fast mode, for gems, fills a point total for the target gem from owned gems
 * first and then shop goods paid in trade silver, lets each row be adjusted, and sends owned and
 * bought gems as separate lists. OnInit creates the shared row pool and both parts, OnOpen picks
 * the mode, pack, equipment and money callbacks keep the views current, and OnClose releases
 * everything; composeData, the current recipe, is shared by both modes.
 */
using Framework.Base;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using Framework;

public class ComposePanel : PanelLogic
{
    /// <summary>
    /// Height of a collapsed top tab in VisibleSubTab; an expanded one adds SUBHEIGHT per sub tab
    /// plus the container spacing between them, e.g. 3 sub tabs with spacing 4 give 62 + 3*58 + 2*4
    /// = 244.
    /// </summary>
    private const int TOPHEIGHT = 62;
    private const int SUBHEIGHT = 58;
    #region 快捷版合成宝石
    private ScrollRect leftSR;
    private ScrollRect rightSR;
    private Button btnTitle;
    private Text lblTitle;
    private GameObject itemPoint;
    private Slider sliderLeft;
    private Slider sliderRigtht;
    private Text lblComposeNum;
    private Button btnCompose;
    private Text lblMoney;
    private Text lblSilver;
    /// <summary>
    /// Icon of the fast-compose target shown at itemPoint; ShowFastMidPart and CloseFastPart
    /// recycle it before it is replaced or the panel closes.
    /// </summary>
    private NormalItem curFastCompose;
    /// <summary>
    /// Gems picked per fast-compose row, keyed by pack unique id for owned gems or by "Shop" plus
    /// item id for shop goods. A key containing "Shop" marks the row as bought, which both the cost
    /// label and the compose request rely on. Mounted gems never get an entry.
    /// </summary>
    private Dictionary<string, ComposeInfo> curNumList;
    /// <summary>
    /// Trade silver owed for the shop rows picked so far. ShowSingleItem adds price times the
    /// auto-filled amount and the row buttons add or subtract one price per click, so it must be
    /// reset together with curNumList, as RefreshFastPart does.
    /// </summary>
    private int curBuyCost;
    /// <summary>
    /// Row objects from the Prefab_ComposeItem pool and NormalItem icons created for the fast part,
    /// kept so ClearComposeObjs can return them on every rebuild.
    /// </summary>
    private List<GameObject> composeObjList;
    private List<GameObject> fastNormalList;
    private GameObject selectPart;
    private Button btnCloseSelectPart;
    private Button btnCloseSelectPart2;
    private ScrollRect selectSubRect;
    private ScrollRect selectTopRect;
    private Button btnSelectComfire;

    /// <summary>
    /// Rows of the gem selection dialog keyed by gem item type (top) or by level (sub); the
    /// *LevelDic twins hold each row's "SelectedBG" child used as the highlight.
    /// </summary>
    private Dictionary<int, GameObject> selectedTopDic;
    private Dictionary<int, GameObject> selectedSubDic;
    private Dictionary<int, GameObject> selectedTopLevelDic;
    private Dictionary<int, GameObject> selectedSubLevelDic;
    /// <summary>
    /// Highlight objects currently shown in the selection dialog, hidden again when another row is
    /// chosen.
    /// </summary>
    private GameObject lastTopBg;
    private GameObject lastSubBg;

    /// <summary>
    /// Gem picked in the selection dialog. ShowFastMidPart resets it to the current target,
    /// SelectFastSub overwrites it, and the confirm button copies it into composeData.
    /// </summary>
    private JewelItemInfo selectItemInfo;

    /// <summary>
    /// Creates the selection dictionaries and curSelectNumDic up front so ClearFastTop,
    /// ClearFastSub and lookups work before ShowSelectFast or RefreshNormalPanel replace them with
    /// new instances.
    /// </summary>
    public ComposePanel(string name) : base("ComposePanel")
    {
        curSelectNumDic = new Dictionary<PackDataViewBaseItem, Text>();
        selectedTopDic = new Dictionary<int, GameObject>();
        selectedSubDic = new Dictionary<int, GameObject>();
        selectedTopLevelDic = new Dictionary<int, GameObject>();
        selectedSubLevelDic = new Dictionary<int, GameObject>();
    }

    /// <summary>
    /// Finds the fast-part widgets under FastRoot and SelectPart, turns three template objects into
    /// pools, asks for the coin shop data, registers pack and money callbacks and builds the top
    /// column of the selection dialog once.
    /// </summary>
    private void InitFastPart()
    {
        leftSR = gameObject.FindChild<ScrollRect>("FastRoot/LeftRoot");
        rightSR = gameObject.FindChild<ScrollRect>("FastRoot/RightRoot");
        btnTitle = gameObject.FindChild<Button>("FastRoot/MidRoot/TitleBtn");
        lblTitle = gameObject.FindChild<Text>("FastRoot/MidRoot/TitleBtn/Text");
        itemPoint = gameObject.FindChild("FastRoot/MidRoot/ItemPoint");
        sliderLeft = gameObject.FindChild<Slider>("FastRoot/MidRoot/SliderBG/LeftSlider");
        sliderRigtht = gameObject.FindChild<Slider>("FastRoot/MidRoot/SliderBG/RightSlider");
        lblComposeNum = gameObject.FindChild<Text>("FastRoot/MidRoot/Num");
        btnCompose = gameObject.FindChild<Button>("FastRoot/MidRoot/ComposeBtn");
        lblMoney = gameObject.FindChild<Text>("FastRoot/MidRoot/Custom/Money/money");
        lblSilver = gameObject.FindChild<Text>("FastRoot/MidRoot/Custom/Coin/money");
        selectPart = gameObject.FindChild("SelectPart");
        btnCloseSelectPart = gameObject.FindChild<Button>("SelectPart/backBtn");
        // The SelectPart root itself is used as a button, so a tap on the dialog background closes
        // it just like the back button.
        btnCloseSelectPart2 = gameObject.FindChild<Button>("SelectPart");
        selectSubRect = gameObject.FindChild<ScrollRect>("SelectPart/SubScroll");
        selectTopRect = gameObject.FindChild<ScrollRect>("SelectPart/TopScroll");
        btnSelectComfire = gameObject.FindChild<Button>("SelectPart/SureBtn");
        FastBindButtons();
        GameObject topTip = gameObject.FindChild("SelectPart/TopTipBtn");
        // Each template object becomes the source of a pool; this has to happen before
        // ShowSelectFast below, which pops Prefab_SelectedComposeTop rows.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SelectedComposeTop, topTip);
        GameObject subTip = gameObject.FindChild("SelectPart/SubTipBtn");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SelectedComposeSub, subTip);
        GameObject composeItem = gameObject.FindChild("SelectPart/ComposeItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FastComposeItem, composeItem);
        composeObjList = new List<GameObject>();
        fastNormalList = new List<GameObject>();
        curNumList = new Dictionary<string, ComposeInfo>();
        MessageHandler.OnLogicQueryShop(MessageDefine.ShopType.SHOP_TYPE_Coin);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnFastPackCallBack);
        // Builds the top selection column only now, after the top-row pool exists; the sub column
        // is built later, each time a type is chosen.
        ShowSelectFast();
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback);
    }

    /// <summary>
    /// Undoes InitFastPart. Selection rows and compose rows are pushed back into their pools by
    /// ClearComposeObjs, ClearFastTop and ClearFastSub before the pools themselves are destroyed at
    /// the end.
    /// </summary>
    void CloseFastPart()
    {
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnFastPackCallBack);
        ClearComposeObjs();
        if( curFastCompose != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curFastCompose.gameObject);
        }
        ClearFastTop();
        ClearFastSub();
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_FastComposeItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SelectedComposeTop);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SelectedComposeSub);
    }

    void FastBindButtons()
    {
        BindButton(btnCloseSelectPart, () => {
            selectPart.SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnCloseSelectPart2, () => {
            selectPart.SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Confirm copies only ID, ConsumeNum and ConsumeCapital from the picked gem into
        // composeData, which must already exist, then rebuilds all three columns for the new
        // target.
        BindButton(btnSelectComfire, () => {
            selectPart.SetActive(false);
            composeData.ID = selectItemInfo.strID;
            composeData.ConsumeNum = selectItemInfo.PointValue;
            composeData.ConsumeCapital = selectItemInfo.iUpMoney;
            RefreshFastPart();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Returns fast-part rows to the Prefab_ComposeItem pool and their icons to the NormalItem
    /// pool. Entries that compare equal to null, as Unity objects do once destroyed, are skipped
    /// instead of pushed.
    /// </summary>
    private void ClearComposeObjs()
    {
        for (int i = 0; i < composeObjList.Count; i++)
        {
            if (composeObjList[i] == null)
            {
                continue;
            }
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeItem, composeObjList[i]);
        }
        composeObjList.Clear();
        for (int i = 0; i < fastNormalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, fastNormalList[i]);
        }
        fastNormalList.Clear();
    }

    /// <summary>
    /// Rebuilds the fast part for composeData. The order matters: ShowSingleItem auto-fills rows
    /// only while the picked point total is below ConsumeNum, so owned gems (left) are filled
    /// before shop goods (right), and the shop only covers what owned gems leave open.
    /// </summary>
    private void RefreshFastPart()
    {
        curNumList.Clear();
        curBuyCost = 0;
        ClearComposeObjs();
        ShowFastLeftPart();
        ShowFastMidPart();
        var item = UtilsProp.GetItemInfo(composeData.ID) as JewelItemInfo;
        // Shop goods are looked up by the target gem's item type and level.
        ShowFastRigthPart(ObjectManager.mRole.GetCommerceInfoByType(item.iItemType, item.iLevel));
    }

    /// <summary>
    /// Left column: owned pack gems usable for composeData.ID, then gems mounted in equipment. Pack
    /// gems are sorted by PointValue descending so auto-fill takes the largest gems first; e.g.
    /// needing 9 points with gems worth 3 and 1, the 3s are taken before any 1.
    /// </summary>
    void ShowFastLeftPart()
    {
        // Keys are equipment positions and values gem slot indices, passed on as position and
        // gemPos.
        Dictionary<int, int> curEquipGemNum = Instance.Get<RoleEquipmentInfo>().GetGemInParts(composeData.ID);
        List<PackDataViewBaseItem> packGemItems = Instance.Get<PackageDataView>().GetComposeGemList(composeData.ID);
        packGemItems.Sort(delegate(PackDataViewBaseItem last,PackDataViewBaseItem next)
        {
            return ((JewelItemInfo)next.itemInfo).PointValue.CompareTo(((JewelItemInfo)last.itemInfo).PointValue);
        });
        curNumList.Clear();
        for (int i = 0; i < packGemItems.Count; i++)
        {
            ShowSingleItem(leftSR, (JewelItemInfo)packGemItems[i].itemInfo, packGemItems[i].uniqueId, packGemItems[i].StackNumber);
        }
        foreach (var kp in curEquipGemNum)
        {
            string id = Instance.Get<RoleEquipmentInfo>().GetBoxGemItemId(kp.Key, kp.Value);
            // Mounted gems get a non-zero position, so ShowSingleItem gives them no curNumList
            // entry and only an unmount button; they never count toward the total.
            ShowSingleItem(leftSR, (JewelItemInfo)UtilsProp.GetItemInfo(id), id, 1, kp.Key, kp.Value);
        }
    }

    /// <summary>
    /// Right column: shop goods sorted by PointValue descending, same as the left column, so the
    /// largest gems are bought first during auto-fill.
    /// </summary>
    public void ShowFastRigthPart(List<CRoleObject.CommerceItemInfo> goodsList)
    {
        goodsList.Sort(delegate(CRoleObject.CommerceItemInfo last, CRoleObject.CommerceItemInfo next)
        {
            return ((JewelItemInfo)UtilsProp.GetItemInfo(next.strId)).PointValue.CompareTo(((JewelItemInfo)UtilsProp.GetItemInfo(last.strId)).PointValue);
        });
        for (int i = 0; i < goodsList.Count; i++)
        {
            ItemInfo item = UtilsProp.GetItemInfo(goodsList[i].strId);
            // Sold-out goods get no row.
            if (goodsList[i].count == 0)
            {
                continue;
            }
            // The "Shop" prefix keeps shop rows apart from owned rows of the same gem in
            // curNumList and marks them as bought.
            ShowSingleItem(rightSR, (JewelItemInfo)item, "Shop"+ item.strID, goodsList[i].count, 0, 0, goodsList[i].price);
        }
    }

    /// <summary>
    /// Middle column: binds the title button to open the selection dialog at the current gem's type
    /// and level, shows the target name and icon, refreshes the progress text and binds the compose
    /// button.
    /// </summary>
    void ShowFastMidPart()
    {
        BindButton(btnTitle, () => {
            selectPart.SetActive(true);
            var item = UtilsProp.GetItemInfo(composeData.ID);
            JewelItemInfo jewelItem = item as JewelItemInfo;
            if (jewelItem != null)
            {
                SelectFastTop(jewelItem.iItemType, jewelItem.iLevel);
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        ItemInfo info = UtilsProp.GetItemInfo(composeData.ID);
        lblTitle.text = ObjectManager.mRole.GetColorName(info);
        // Starts the dialog selection at the current target, so confirming without picking another
        // row keeps the same recipe.
        selectItemInfo = UtilsProp.GetItemInfo(composeData.ID) as JewelItemInfo;
        if (curFastCompose != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curFastCompose.gameObject);
        }
        curFastCompose = UIManager.CreateNormalItem(info); 
        curFastCompose.transform.AttachTo(itemPoint.transform);
        curFastCompose.gameObject.SetActive(true);
        RefreshProcessAndCost();
        BindButton(btnCompose, () => {
            // Composes once only if copper covers ConsumeCapital and trade silver covers
            // curBuyCost. Rows with zero gems are left out; owned gems go in the first list and
            // rows keyed with "Shop" in the second, paid list.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, composeData.ConsumeCapital) && 
            ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, curBuyCost))
            {
                List<MessageDefine.JewelComposeInfo> allInfo = new List<MessageDefine.JewelComposeInfo>();
                List<MessageDefine.JewelComposeInfo> silverInfo = new List<MessageDefine.JewelComposeInfo>();
                foreach (var kp in curNumList)
                {
                    if (kp.Value.jewelNum == 0)
                    {
                        continue;
                    }
                    MessageDefine.JewelComposeInfo composeInfo = new MessageDefine.JewelComposeInfo() { jewelIndex = kp.Value.jewelItemInfo.Index, jewelNum = kp.Value.jewelNum };
                    if (kp.Key.Contains("Shop"))
                    {
                        silverInfo.Add(composeInfo);
                    }
                    else
                    {
                        allInfo.Add(composeInfo);
                    }
                }
                MessageHandler.OnLogicComposeGem(((JewelItemInfo)UtilsProp.GetItemInfo(composeData.ID)).Index, 1, allInfo, silverInfo);
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Sums picked points from curNumList and updates the progress text, both sliders and both cost
    /// labels. Example: ConsumeNum 12, two owned gems worth 3 and one shop gem worth 3 give
    /// "6+3/12" with the 3 in blue, and each slider gets 9 * 0.5 / 12 = 0.375.
    /// </summary>
    void RefreshProcessAndCost()
    {
        int buyCnt = 0;
        int ownCnt = 0;
        int shouldBuyCopper = composeData.ConsumeCapital;
        foreach (var kp in curNumList)
        {
            if (kp.Key.Contains("Shop"))
            {
                buyCnt += kp.Value.jewelItemInfo.PointValue * kp.Value.jewelNum;
            }
            else
            {
                ownCnt += kp.Value.jewelItemInfo.PointValue * kp.Value.jewelNum;
            }
        }
        lblComposeNum.text = string.Format("{0}+{1}/{2}", (ownCnt), LabelTool.BlueString(buyCnt.ToString()), composeData.ConsumeNum);
        sliderLeft.value = (buyCnt + ownCnt) * 1f * 0.5f / composeData.ConsumeNum;
        sliderRigtht.value = (buyCnt + ownCnt) * 1f * 0.5f / composeData.ConsumeNum;
        // Costs turn red when the role's current copper or trade silver is below them, green
        // otherwise.
        lblMoney.text = shouldBuyCopper > ObjectManager.mRole.moneyData.MCopper ? LabelTool.RedString(shouldBuyCopper.ToString()) : LabelTool.GreenString(shouldBuyCopper.ToString());
        lblSilver.text = curBuyCost > ObjectManager.mRole.moneyData.MCTradeSilver ? LabelTool.RedString(curBuyCost.ToString()) : LabelTool.GreenString(curBuyCost.ToString());
    }
    
    /// <summary>
    /// Adds one fast-compose row to the given column. position 0 means a pack or shop gem that can
    /// be counted with plus/minus buttons; any other value is an equipment position with gem slot
    /// gemPos, shown with an unmount button instead.
    /// </summary>
    void ShowSingleItem(ScrollRect scrollRect,JewelItemInfo itemInfo, string uid, int totalNum = 0,int position = 0,int gemPos = 0,int price = 0)
    {
        if (position == 0)
        {
            // Registers the row with zero gems before summing, so the sum below covers only
            // earlier rows.
            curNumList[uid] = new ComposeInfo() { jewelItemInfo = itemInfo, jewelNum = 0 };
        }
        int temp = curNumList.Sum((kp) =>
        {
            return kp.Value.jewelItemInfo.PointValue * kp.Value.jewelNum;
        });
        if (temp < composeData.ConsumeNum && position == 0)
        {
            // Auto-fills as many of this gem as fit into the remaining points, capped by stock.
            // Example: ConsumeNum 12, 6 points picked, PointValue 4: (12 - 6) / 4 = 1 gem. Integer
            // division gives 0 when one gem is worth more than what remains.
            int needOwn = (composeData.ConsumeNum - temp) / itemInfo.PointValue;
            int dstBuyNum = needOwn > totalNum ? totalNum : needOwn;
            curNumList[uid] = new ComposeInfo() { jewelItemInfo = itemInfo, jewelNum = dstBuyNum };
            if (scrollRect == rightSR)
            {
                curBuyCost += price * dstBuyNum;
            }
            RefreshProcessAndCost();
        }
        GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeItem);
        obj.transform.AttachTo(scrollRect.content);
        obj.SetActive(true);
        composeObjList.Add(obj);
        Transform pos = obj.FindChild<Transform>("ItemPoint");
        Text lblName = obj.FindChild<Text>("textName");
        Text lblPos = obj.FindChild<Text>("postion");
        Text lblNum = obj.FindChild<Text>("Num");
        // The child "PlusBtn" serves as the decrement button and "Btn" as the increment button.
        Button btnMinus = obj.FindChild<Button>("PlusBtn");
        Button btnPlus = obj.FindChild<Button>("Btn");
        Button btnMount = obj.FindChild<Button>("MountBtn");
        GameObject price2 = obj.FindChild("Consume");
        Text lblPrice = obj.FindChild<Text>("Consume/Num");
        
        NormalItem item = UIManager.CreateNormalItem(itemInfo, tip: false);
        item.transform.AttachTo(pos);
        fastNormalList.Add(item.gameObject);
        lblName.text = ObjectManager.mRole.GetColorName(itemInfo);
        lblPos.text = UtilsProp.GetEquipPositionName(position);
        lblPrice.text = price.ToString();

        // Equipment position text appears only in the left column and the price only in the right.
        lblPos.gameObject.SetActive(scrollRect == leftSR);
        price2.gameObject.SetActive(scrollRect == rightSR);
        lblNum.gameObject.SetActive(position == 0);
        btnPlus.gameObject.SetActive(position == 0);
        // Decrement is shown only while at least one gem of the row is picked.
        btnMinus.gameObject.SetActive(position == 0 && curNumList[uid].jewelNum != 0);
        btnMount.gameObject.SetActive(position != 0);
        if (position == 0)
        {
            lblNum.text = string.Format("{0}/{1}", curNumList[uid].jewelNum, totalNum);
            BindButton(btnMinus, () => {
                // Lowers the row by one gem and, for shop rows, refunds one price from curBuyCost;
                // a row already at zero is left as it is.
                if (curNumList[uid].jewelNum >= 1)
                {
                    curNumList[uid].jewelNum--;
                    lblNum.text = string.Format("{0}/{1}", curNumList[uid].jewelNum, totalNum);
                    if (scrollRect == rightSR)
                    {
                        curBuyCost -= price;
                    }
                    RefreshProcessAndCost();
                }
                btnMinus.gameObject.SetActive(curNumList[uid].jewelNum != 0);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
            BindButton(btnPlus, () => {
                int curCnt = curNumList.Sum((kp) =>
                {
                    return kp.Value.jewelItemInfo.PointValue * kp.Value.jewelNum;
                });
                // Adds one gem only while below stock and while the new total stays within
                // ConsumeNum. Example: 10 of 12 points picked and a gem worth 3 gives 13, so the
                // click is refused.
                if (curNumList[uid].jewelNum < totalNum && (curCnt + curNumList[uid].jewelItemInfo.PointValue <= composeData.ConsumeNum))
                {
                    curNumList[uid].jewelNum++;
                    lblNum.text = string.Format("{0}/{1}", curNumList[uid].jewelNum, totalNum);
                    if (scrollRect == rightSR)
                    {
                        curBuyCost += price;
                    }
                    RefreshProcessAndCost();
                }
                btnMinus.gameObject.SetActive(curNumList[uid].jewelNum != 0);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
        else
        {
            BindButton(btnMount, () => {
                // Asks to unmount this gem from its equipment slot; a resulting pack update of the
                // target's item type rebuilds the part through OnFastPackCallBack.
                MessageHandler.OnLogicExtireGem(itemInfo, position, gemPos);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
    }

    /// <summary>
    /// Builds one top row per distinct gem item type in JewelData that has a "Compose_SubTab" name
    /// string; types without a name are skipped and repeated types are ignored through the
    /// ContainsKey check.
    /// </summary>
    void ShowSelectFast()
    {
        selectedTopDic = new Dictionary<int, GameObject>();
        selectedTopLevelDic = new Dictionary<int, GameObject>();
        var items = TemplateManager.GetTemplateData<JewelData>().GetAll();
        for (int i = 0; i < items.Length; i++)
        {
            string name = UtilTools.StringBuilder("Compose_SubTab", items[i].iItemType);
            if (!TextManager.HasNameString(name))
            {
                continue;
            }
            if (selectedTopDic.ContainsKey(items[i].iItemType))
            {
                continue;
            }
            GameObject subObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SelectedComposeTop);
            Button btn = subObj.GetComponent<Button>();
            GameObject selectObj = subObj.FindChild("SelectedBG");
            Text lblName = subObj.FindChild<Text>("BG/Text");
            Text lblNameSelect = subObj.FindChild<Text>("SelectedBG/Text");
            subObj.transform.AttachTo(selectTopRect.content);
            subObj.SetActive(true);
            selectObj.SetActive(false);
            // Copied into a local so each click handler captures its own type; the loop variable i
            // is shared by all iterations.
            int tempItemType = items[i].iItemType;
            BindButton(btn, () =>
            {
                // Level 1 has no sub row, so ShowSelectSubFast falls back to the lowest level
                // shown for the type.
                SelectFastTop(tempItemType, 1);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
            lblName.text = TextManager.GetNameString(name);
            lblNameSelect.text = TextManager.GetNameString(name);
            selectedTopDic.Add(items[i].iItemType, subObj);
            selectedTopLevelDic.Add(items[i].iItemType, selectObj);
        }
    }
    /// <summary>
    /// Moves the top highlight to iItemType, which must have a row from ShowSelectFast because the
    /// dictionary indexer throws otherwise, then rebuilds the level column for that type.
    /// </summary>
    void SelectFastTop(int iItemType,int iLevel)
    {
        if (lastTopBg != null)
        {
            lastTopBg.SetActive(false);
        }
        lastTopBg = selectedTopLevelDic[iItemType];
        lastTopBg.SetActive(true);
        ClearFastSub();
        ShowSelectSubFast(iItemType, iLevel);
    }

    /// <summary>
    /// Builds one level row per JewelData entry of iItemType, skipping level 1, so only levels 2
    /// and above can be picked as a target; each row's label comes from the "StrengthenPanel_Lv"
    /// format string.
    /// </summary>
    void ShowSelectSubFast(int iItemType, int iLevel)
    {
        selectedSubDic = new Dictionary<int, GameObject>();
        selectedSubLevelDic = new Dictionary<int, GameObject>();
        var items = TemplateManager.GetTemplateData<JewelData>().GetAll();
        for (int i = 0; i < items.Length; i++)
        {
            if (iItemType != items[i].iItemType)
            {
                continue;
            }
            if (items[i].iLevel == 1)
            {
                continue;
            }
            GameObject subObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SelectedComposeSub);
            Button btn = subObj.GetComponent<Button>();
            GameObject selectObj = subObj.FindChild("SelectedBG");
            Text lblName = subObj.FindChild<Text>("BG/Text");
            Text lblNameSelect = subObj.FindChild<Text>("SelectedBG/Text");
            subObj.transform.AttachTo(selectSubRect.content);
            subObj.SetActive(true);
            selectObj.SetActive(false);
            // Local copy so each click handler keeps its own level.
            int level = items[i].iLevel;
            BindButton(btn, () =>
            {
                SelectFastSub(iItemType, level);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
            string str = string.Format(TextManager.GetUIString("StrengthenPanel_Lv"), items[i].iLevel);
            lblName.text = str;
            lblNameSelect.text = str;
            selectedSubDic.Add(items[i].iLevel, subObj);
            selectedSubLevelDic.Add(items[i].iLevel, selectObj);
        }
        // Highlight and select the requested level once the rows exist. A level without a row
        // falls back to the lowest level built above.
        if (!selectedSubLevelDic.ContainsKey(iLevel) && selectedSubLevelDic.Count > 0)
        {
            iLevel = selectedSubLevelDic.Keys.Min();
        }
        SelectFastSub(iItemType, iLevel);
    }
    /// <summary>
    /// Moves the level highlight to iLevel, which must be a key in selectedSubLevelDic, and stores
    /// the JewelData entry of that exact type and level for the confirm button.
    /// </summary>
    void SelectFastSub(int iItemType,int iLevel)
    {
        if (lastSubBg != null)
        {
            lastSubBg.SetActive(false);
        }
        lastSubBg = selectedSubLevelDic[iLevel];
        lastSubBg.SetActive(true);
        selectItemInfo = TemplateManager.GetTemplateData<JewelData>().Query(info =>
        {
            return info.iItemType == iItemType && info.iLevel == iLevel;
        });
    }
    void ClearFastTop()
    {
        foreach (var kp in selectedTopDic)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SelectedComposeTop, kp.Value);
        }
        selectedTopDic.Clear();
        selectedTopLevelDic.Clear();
    }
    /// <summary>
    /// Pushes the level rows back to their pool and empties both sub dictionaries; the null check
    /// lets it run before any level column exists.
    /// </summary>
    void ClearFastSub()
    {
        if (selectedSubDic == null)
        {
            return;
        }
        foreach (var kp in selectedSubDic)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SelectedComposeSub, kp.Value);
        }
        selectedSubDic.Clear();
        selectedSubLevelDic.Clear();
    }
    /// <summary>
    /// Rebuilds the fast part after a pack change, but only while the fast root is visible, only
    /// for remove, add and change updates, and only when the changed item has the target's
    /// iItemType. obj_index is the pack index as text.
    /// </summary>
    public void OnFastPackCallBack(UpdataType updataType, string obj_index, string name)
    {
        if (!fastRoot.activeSelf)
        {
            return;
        }
        if (updataType != UpdataType.REMOVE_BEFORE && updataType != UpdataType.ADD && updataType != UpdataType.CHANAGE)
        {
            return;
        }
        if (composeData != null)
        {
            var packItem = ObjectManager.mRole.GetItemByIndex(int.Parse(obj_index));
            var item = UtilsProp.GetItemInfo(composeData.ID);
            if (item.iItemType == packItem.itemInfo.iItemType)
            {
                RefreshFastPart();
            }
        }
    }
    /// <summary>
    /// Recolors the copper cost when copper changes; nothing happens until a recipe exists.
    /// </summary>
    void OnCopperCallback(long value)
    {
        if (composeData == null)
        {
            return;
        }
        lblMoney.text = composeData.ConsumeCapital > ObjectManager.mRole.moneyData.MCopper ? LabelTool.RedString(composeData.ConsumeCapital.ToString()) : LabelTool.GreenString(composeData.ConsumeCapital.ToString());
    }

    /// <summary>
    /// Recolors the trade silver cost against the role's current balance whenever it changes.
    /// </summary>
    void OnSilverCallback(long value)
    {
        lblSilver.text = curBuyCost > ObjectManager.mRole.moneyData.MCTradeSilver ? LabelTool.RedString(curBuyCost.ToString()) : LabelTool.GreenString(curBuyCost.ToString());
    }
    /// <summary>
    /// A class, not a struct, so the row buttons can change jewelNum in place through
    /// curNumList[uid].
    /// </summary>
    class ComposeInfo
    {
        public JewelItemInfo jewelItemInfo;
        public int jewelNum;
    }
    #endregion
    /// <summary>
    /// One top tab of the normal-mode tree per ItemInfoType; bPop says whether its sub tabs are
    /// expanded, and subTabDic is keyed by iItemType.
    /// </summary>
    class TopTabStruct
    {
        public ItemInfoType tabInfoType;
        public GameObject tabObj;
        public bool bPop;
        public Dictionary<int, SubTabStruct> subTabDic;
    }

    /// <summary>
    /// One sub tab: the pack and mounted items of one iItemType plus the pooled tab object that
    /// lists them.
    /// </summary>
    class SubTabStruct
    {
        public int itemType;
        public List<PackDataViewBaseItem> packDataItems;
        public GameObject tabObj;
    }

    private Text needNum;
    private Transform fragPoint;
    private Transform composePoint;
    private Toggle toggle;
    private Text lblToggle;
    private InputField composeNum;
    private Text costCapitalNum;
    private Text allCostCapitalNum;
    private Button composeBtn;
    private Button allComposeBtn;
    private ScrollRect composeSR;
    private GameObject ImgSelected;
    private Button btnFastCompose;
    private ScrollRect topTabSR;
    private GameObject noComposePart;
    private GameObject composePart;

    /// <summary>
    /// Material count found by RefreshItemCnt for the current recipe, narrowed to bound or unbound
    /// stacks when the toggle is on.
    /// </summary>
    private int totalCnt;
    private NormalItem fragItem;
    private NormalItem composeItem;
    /// <summary>
    /// Most compositions the material allows, used by the "all" button and its cost label;
    /// RefreshItemCnt keeps it at least 1.
    /// </summary>
    private int composeNumLimit;

    private GameObject lastSelectedObj;

    private NormalItem selectNormalItem;
    private Dictionary<ItemInfoType, TopTabStruct> composeTabDic;
    private List<GameObject> composeBagList;
    private List<NormalItem> composeNormalItems;
    /// <summary>
    /// Count label of each normal-mode row keyed by its merged pack item, rebuilt by
    /// RefreshNormalPanel.
    /// </summary>
    private Dictionary<PackDataViewBaseItem, Text> curSelectNumDic;
    /// <summary>
    /// Item passed to OnOpen to preselect; RefreshComposeDetail uses it once and clears it.
    /// </summary>
    private PackDataViewBaseItem mustItemInfo;
    private PackDataViewBaseItem curItemInfo;
    /// <summary>
    /// Recipe of the selected item: ConsumeItem, ConsumeNum, ConsumeCapital and the result ID.
    /// </summary>
    private ItemCompose composeData;
    /// <summary>
    /// Mounted gem whose unmount was requested; UpdataEquipData removes it from the tree when its
    /// equipment position changes.
    /// </summary>
    private PackDataViewJewelItem curGemInfo;


    Button closeBtn;
    GameObject normalRoot;
    GameObject fastRoot;

    /// <summary>
    /// bBack is set when fast mode was opened from normal mode, so the back button returns instead
    /// of closing; bOnlyFast is set when the panel was opened in fast mode only, which makes
    /// OnPackDataUpdataCallBack skip normal rebuilds.
    /// </summary>
    bool bBack;
    bool bOnlyFast;
    /// <summary>
    /// Finds the normal-mode widgets, creates the two tab pools from template objects and registers
    /// the copper callback that recolors costs.
    /// </summary>
    void InitNormalPanel()
    {
        needNum = gameObject.FindChild<Text>("needNum");
        fragPoint = gameObject.FindChild<Transform>("FragFrame");
        composePoint = gameObject.FindChild<Transform>("ComposeFrame");
        costCapitalNum = gameObject.FindChild<Text>("NormalRoot/Right/ComposePanel/One/money");
        allCostCapitalNum = gameObject.FindChild<Text>("NormalRoot/Right/ComposePanel/All/money");
        composeBtn = gameObject.FindChild<Button>("NormalRoot/Right/ComposePanel/composeBtn");
        allComposeBtn = gameObject.FindChild<Button>("NormalRoot/Right/ComposePanel/allComposeBtn");
        composeSR = gameObject.FindChild<ScrollRect>("NormalRoot/Mid/LeftRoot");
        ImgSelected = gameObject.FindChild("NormalRoot/Right/ComposePanel/SelectedImage");
        toggle = gameObject.FindChild<Toggle>("NormalRoot/Right/ComposePanel/Toggle");
        lblToggle = gameObject.FindChild<Text>("NormalRoot/Right/ComposePanel/Toggle/Label");
        btnFastCompose = gameObject.FindChild<Button>("NormalRoot/Mid/LeftRoot/Viewport/Content/FastCompose");
        composeNum = gameObject.FindChild<InputField>("NormalRoot/Right/ComposePanel/InputField");
        topTabSR = gameObject.FindChild<ScrollRect>("NormalRoot/Left/Scroll View");
        composePart = gameObject.FindChild("NormalRoot/Right/ComposePanel");
        noComposePart = gameObject.FindChild("NormalRoot/Right/NoCompose");
        composeBagList = new List<GameObject>();
        composeNormalItems = new List<NormalItem>();

        GameObject subTip = gameObject.FindChild("NormalRoot/Left/SubTipBtn");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ComposeSubTip, subTip);

        GameObject topTip = gameObject.FindChild("NormalRoot/Left/TopTipBtn");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ComposeTopTip, topTip);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnNormalCopperCallback);
    }

    /// <summary>
    /// Undoes InitNormalPanel: recycles the source and result icons and the listed rows, destroys
    /// the tab pools and removes the copper callback.
    /// </summary>
    private void CloseNormalPart()
    {
        if (fragItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, fragItem.gameObject);
        }
        if (composeItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, composeItem.gameObject);
        }
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ComposeSubTip);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ComposeTopTip);
        RecycleBagList();
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnNormalCopperCallback);
    }

    private void BindNoramlButtons()
    {
        // Text that does not parse as an integer sends nothing.
        BindButton(composeBtn, () => {
            int inputCount;
            if (!int.TryParse(composeNum.text, out inputCount))
            {
                return;
            }
            OnComposeCallBack(inputCount);
        },UIBase.ButtonAniType.shake,true,0f,0);
        BindButton(allComposeBtn, () => {
            OnComposeCallBack(composeNumLimit);
        }, UIBase.ButtonAniType.shake, true, 0f, 0);
        // Switches to fast mode for the current composeData and sets bBack so the back button
        // returns here.
        BindButton(btnFastCompose, () =>
        {
            normalRoot.SetActive(false);
            fastRoot.SetActive(true);
            bBack = true;
            RefreshFastPart();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Sends a normal compose request for composeCount compositions after checking copper for
    /// composeCount * ConsumeCapital. Gems send the consumed gem count, other items the material
    /// count split by the bound toggle.
    /// </summary>
    private void OnComposeCallBack(int composeCount)
    {
        if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, composeCount * composeData.ConsumeCapital, true))
        {
            return;
        }
        if (curItemInfo.itemInfo.itemType == ItemInfoType.Jewel)
        {
            var itemInfo = UtilsProp.GetItemInfo(composeData.ID) as JewelItemInfo;
            var consumInfo = UtilsProp.GetItemInfo(composeData.ConsumeItem) as JewelItemInfo;
            List<MessageDefine.JewelComposeInfo> info = new List<MessageDefine.JewelComposeInfo>();
            // ConsumeNum holds target points, so the gem count is points / consumed gem's
            // PointValue times count; e.g. 9 / 3 * 2 = 6 gems for two compositions.
            info.Add(new MessageDefine.JewelComposeInfo()
            {
                jewelIndex = consumInfo.Index,
                jewelNum = composeData.ConsumeNum / consumInfo.PointValue * composeCount
            });
            MessageHandler.OnLogicComposeGem(itemInfo.Index, composeCount, info);
        }
        else
        {
            if ((composeData.ConsumeNum * composeCount > totalCnt)&&(curItemInfo.itemInfo.itemType == ItemInfoType.Jewel))
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("str_jewel_sysinfo109"));
                return;
            }
            if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, composeData.ConsumeCapital * composeCount, true))
            {
                HideSelf();
                return;
            }
            // With the toggle off only the total is sent; with it on the count goes into the
            // second argument for bound (bLock) stacks and into the third for unbound ones.
            if (!toggle.isOn)
            {
                int needCount = composeCount * composeData.ConsumeNum;
                MessageHandler.OnLogicComposeItem(composeData.ConsumeItem, needCount);
            }
            else
            {
                if (curItemInfo.bLock)
                {
                    int needCount = composeCount * composeData.ConsumeNum;
                    MessageHandler.OnLogicComposeItem(composeData.ConsumeItem, needCount, 0);
                }
                else
                {
                    int needCount = composeCount * composeData.ConsumeNum;
                    MessageHandler.OnLogicComposeItem(composeData.ConsumeItem, 0, needCount);
                }
            }
        }
    }

    /// <summary>
    /// Chooses the item to show and rebuilds the tabs. An explicit top/sub key picks the first item
    /// in that sub tab with enough material and copper, else its first item; otherwise the current
    /// item is kept while it still has stock, or its sub tab's first item. Failing that, the whole
    /// tree is scanned and the very first item is the last resort. A pending mustItemInfo overrides
    /// any of these. An empty tree shows a tip and hides the panel.
    /// </summary>
    private void RefreshComposeDetail(ItemInfoType topKey = 0, int subKey = 0)
    {
        if (composeTabDic.Count == 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("ComposePanel_Tip1"));
            HideSelf();
            return;
        }
        noComposePart.SetActive(false);
        composePart.SetActive(true);
        PackDataViewBaseItem temp = null;
        if (topKey != 0 && subKey != 0 && composeTabDic.ContainsKey(topKey) && composeTabDic[topKey].subTabDic.ContainsKey(subKey))
        {
            composeTabDic[topKey].subTabDic[subKey].packDataItems.Sort(SortList);
            PackDataViewBaseItem validItem = GetItemInCurList(composeTabDic[topKey].subTabDic[subKey].packDataItems);
            if (validItem != null)
            {
                temp = validItem;
            }
            else
            {
                temp = composeTabDic[topKey].subTabDic[subKey].packDataItems[0];
            }
        }
        else
        {
            if (curItemInfo != null)
            {
                // HandleDeletePackageItem sets stackNumber to 0 when the current stack disappears,
                // which sends selection to the sub tab's first item.
                if (curItemInfo.stackNumber > 0)
                {
                    temp = curItemInfo;
                }
                else if (composeTabDic.ContainsKey(curItemInfo.itemInfo.itemType) && composeTabDic[curItemInfo.itemInfo.itemType].subTabDic.ContainsKey(curItemInfo.itemInfo.iItemType))
                {
                    temp = composeTabDic[curItemInfo.itemInfo.itemType].subTabDic[curItemInfo.itemInfo.iItemType].packDataItems[0];
                }
            }
            if (temp == null)
            {
                PackDataViewBaseItem firstValidItem = null;
                PackDataViewBaseItem firstSwitchValidItem = null;
                // Scan of every item: firstValidItem keeps the first with enough material,
                // firstSwitchValidItem one that is also affordable in copper; an affordable one is
                // preferred.
                foreach (var topItem in composeTabDic)
                {
                    foreach (var subItem in topItem.Value.subTabDic)
                    {
                        for (int i = 0; i < subItem.Value.packDataItems.Count; i++)
                        {
                            var temItem = GetComposeData(subItem.Value.packDataItems[i].itemInfo);
                            if (temItem.ConsumeNum <= Instance.Get<PackageDataView>().GetPackItemCountByItemId(temItem.ConsumeItem))
                            {
                                if (firstValidItem == null)
                                {
                                    firstValidItem = subItem.Value.packDataItems[i];
                                }
                                if (temItem.ConsumeCapital <= ObjectManager.mRole.moneyData.MCopper)
                                {
                                    firstSwitchValidItem = subItem.Value.packDataItems[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                if (firstSwitchValidItem != null)
                {
                    temp = firstSwitchValidItem;
                }
                else if (firstValidItem != null)
                {
                    temp = firstValidItem;
                }
            }
            if (temp == null)
            {
                temp = composeTabDic.First().Value.subTabDic.First().Value.packDataItems[0];
            }
            // Sorts the chosen item's sub tab with SortList, as the explicit-key path does above.
            composeTabDic[temp.itemInfo.itemType].subTabDic[temp.itemInfo.iItemType].packDataItems.Sort(SortList);
        }
        if (mustItemInfo != null)
        {
            // A mounted gem is matched by gem slot and equipment position among the sub tab's
            // items, since the passed object need not be the same instance.
            if (mustItemInfo is PackDataViewJewelItem)
            {
                List<PackDataViewBaseItem> packItems = composeTabDic[mustItemInfo.itemInfo.itemType].subTabDic[mustItemInfo.itemInfo.iItemType].packDataItems;
                for (int i = 0; i < packItems.Count; i++)
                {
                    if (packItems[i] is PackDataViewJewelItem && ((PackDataViewJewelItem)packItems[i]).gemIndex == ((PackDataViewJewelItem)mustItemInfo).gemIndex && ((PackDataViewJewelItem)packItems[i]).partIndex == ((PackDataViewJewelItem)mustItemInfo).partIndex)
                    {
                        temp = packItems[i];
                        break;
                    }
                }
            }
            else
            {
                temp = mustItemInfo;
            }
            // Cleared so the preselection applies only to the first refresh after opening.
            mustItemInfo = null;
        }
        curItemInfo = temp;
        SelectedItemCallBack(composeTabDic[curItemInfo.itemInfo.itemType].subTabDic[curItemInfo.itemInfo.iItemType]);
        ShowTopTab();
    }

    /// <summary>
    /// First item whose recipe has enough material in the pack and whose copper cost the role can
    /// pay, or null.
    /// </summary>
    private PackDataViewBaseItem GetItemInCurList(List<PackDataViewBaseItem> packDataViewBaseItems)
    {
        for (int i = 0; i < packDataViewBaseItems.Count; i++)
        {
            var temItem = GetComposeData(packDataViewBaseItems[i].itemInfo);
            if (temItem.ConsumeNum <= Instance.Get<PackageDataView>().GetPackItemCountByItemId(temItem.ConsumeItem) &&
                temItem.ConsumeCapital <= ObjectManager.mRole.moneyData.MCopper)
            {
                return packDataViewBaseItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Lists one sub tab in the middle column and opens the detail of the row matching curItemInfo
    /// by id, bound state and whether both are mounted gem entries. A null sub tab only hides the
    /// compose part.
    /// </summary>
    private void RefreshNormalPanel(SubTabStruct subTab)
    {
        if (subTab == null)
        {
            composePart.SetActive(false);
            return;
        }
        // Integer division: the fast-compose entry shows for types 200 to 299, e.g. 201 / 100 ==
        // 2.
        btnFastCompose.gameObject.SetActive(subTab.itemType / 100 == 2);
        composePart.SetActive(true);
        // Clearing first keeps composeNormalItems and composeBagList aligned with tempList, since
        // each ShowSingleItem call appends exactly one entry to both; the indices i below rely on
        // that.
        RecycleBagList();
        List<PackDataViewBaseItem> tempList = SortOutPackItems(subTab.packDataItems);
        tempList.Sort(SortList);
        curSelectNumDic = new Dictionary<PackDataViewBaseItem, Text>();
        NormalItem selectItem = null;
        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i] is PackDataViewJewelItem)
            {
                PackDataViewJewelItem item = (PackDataViewJewelItem)tempList[i];
                ShowSingleItem(item, item.partIndex, item.gemIndex);
            }
            else
            {
                ShowSingleItem(tempList[i]);
            }
            if (curItemInfo.itemInfo.strID == tempList[i].itemInfo.strID && curItemInfo.bLock == tempList[i].bLock && (curItemInfo is PackDataViewJewelItem) == (tempList[i] is PackDataViewJewelItem))
            {
                selectItem = composeNormalItems[i];
            }
            curSelectNumDic.Add(tempList[i], composeBagList[i].FindChild<Text>("Num"));
        }

        if (selectItem != null)
        {
            ShowComposeDetail(selectItem);
        }
    }

    /// <summary>
    /// Adds one normal-mode row. The "Btn" child selects the row; position 0 shows the owned count,
    /// any other position marks a mounted gem whose mount button records curGemInfo and asks to
    /// unmount it.
    /// </summary>
    private void ShowSingleItem(PackDataViewBaseItem packDataViewItem,int position = 0,int gemIndex = 0)
    {
        GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeItem);
        obj.transform.AttachTo(composeSR.content);
        obj.SetActive(true);
        composeBagList.Add(obj);
        Transform pos = obj.FindChild<Transform>("ItemPoint");
        Text lblName = obj.FindChild<Text>("textName");
        Text lblPos = obj.FindChild<Text>("postion");
        Text lblNum = obj.FindChild<Text>("Num");
        Button btnMount = obj.FindChild<Button>("MountBtn");
        Button btnPlus = obj.FindChild<Button>("Btn");
        GameObject price = obj.FindChild("Consume");
        Button btnMinus = obj.FindChild<Button>("PlusBtn");
        price.gameObject.SetActive(false);
        btnMinus.gameObject.SetActive(false);

        NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        normalItem.Open(new NormalItem.NormalItemParam() { itemInfo = packDataViewItem.itemInfo, bTrade = packDataViewItem.bTrade});
        normalItem.transform.AttachTo(pos);
        composeNormalItems.Add(normalItem);
        BindButton(btnPlus, () => {
            curItemInfo = packDataViewItem;
            ShowComposeDetail(normalItem);
        },UIBase.ButtonAniType.shake, true, 0f, 118);
        lblName.text = ObjectManager.mRole.GetColorName(packDataViewItem.itemInfo);
        lblPos.text = UtilsProp.GetEquipPositionName(position);
        btnMount.gameObject.SetActive(position != 0);
        lblNum.gameObject.SetActive(position == 0);
        if (position == 0)
        {
            lblNum.text = string.Format(TextManager.GetUIString("ComposePanel_Own"), packDataViewItem.stackNumber);
        }
        else
        {
            BindButton(btnMount, () => {
                curGemInfo = packDataViewItem as PackDataViewJewelItem;
                MessageHandler.OnLogicExtireGem((JewelItemInfo)packDataViewItem.itemInfo, position, gemIndex);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
    }

    /// <summary>
    /// Merge key for SortOutPackItems: the item id plus "_2" for mounted gem entries or plus
    /// "_True"/"_False" from bLock, so bound and unbound stacks of one item stay separate while
    /// mounted gems of one id merge.
    /// </summary>
    string GetSelectPackKey(PackDataViewBaseItem baseItem)
    {
        string key = string.Empty;
        if (baseItem is PackDataViewJewelItem)
        {
            key = string.Format("{0}_{1}", baseItem.itemInfo.strID, 2);
        }
        else
        {
            key = string.Format("{0}_{1}", baseItem.itemInfo.strID, baseItem.bLock);
        }
        return key;
    }

    /// <summary>
    /// Merges stacks with the same key into new objects and sums their stackNumber, leaving the
    /// source items unchanged; e.g. unbound stacks of 5 and 3 become one row of 8. Dictionary value
    /// order is not guaranteed, so callers sort the result.
    /// </summary>
    List<PackDataViewBaseItem> SortOutPackItems(List<PackDataViewBaseItem> packDataViewItems)
    {
        Dictionary<string, PackDataViewBaseItem> tempDic = new Dictionary<string, PackDataViewBaseItem>();
        for (int i = 0; i < packDataViewItems.Count; i++)
        {
            string key = GetSelectPackKey(packDataViewItems[i]);
            if (tempDic.ContainsKey(key))
            {
                tempDic[key].stackNumber += packDataViewItems[i].stackNumber;
            }
            else
            {
                if (packDataViewItems[i] is PackDataViewJewelItem)
                {
                    tempDic.Add(key, new PackDataViewJewelItem()
                    {
                        itemInfo = packDataViewItems[i].itemInfo,
                        stackNumber = packDataViewItems[i].stackNumber,
                        partIndex = ((PackDataViewJewelItem)packDataViewItems[i]).partIndex,
                        gemIndex = ((PackDataViewJewelItem)packDataViewItems[i]).gemIndex
                    });
                }
                else
                {
                    tempDic.Add(key, new PackDataViewBaseItem()
                    {
                        itemInfo = packDataViewItems[i].itemInfo,
                        stackNumber = packDataViewItems[i].stackNumber,
                        bLock = packDataViewItems[i].bLock,
                        bTrade = packDataViewItems[i].bTrade
                    });
                }
            }
        }
        return tempDic.Values.ToList();
    }

    /// <summary>
    /// Ascending by iLimitLevel, then iLevel when both are gems, then iColorLevel, then bLock
    /// (unbound first), then plain pack entries before mounted gem entries.
    /// </summary>
    int SortList(PackDataViewBaseItem p1, PackDataViewBaseItem p2)
    {
        int cmpLimitLevel = p1.itemInfo.iLimitLevel.CompareTo(p2.itemInfo.iLimitLevel);
        if (cmpLimitLevel == 0 && p1.itemInfo is JewelItemInfo && p2.itemInfo is JewelItemInfo)
        {
            cmpLimitLevel = ((JewelItemInfo)p1.itemInfo).iLevel.CompareTo(((JewelItemInfo)p2.itemInfo).iLevel);
        }
        if (cmpLimitLevel == 0)
        {
            cmpLimitLevel = p1.itemInfo.iColorLevel.CompareTo(p2.itemInfo.iColorLevel);
        }
        if (cmpLimitLevel == 0)
        {
            cmpLimitLevel = p1.bLock.CompareTo(p2.bLock);
        }
        if (cmpLimitLevel == 0)
        {
            cmpLimitLevel = (p1 is PackDataViewJewelItem).CompareTo(p2 is PackDataViewJewelItem);
        }
        return cmpLimitLevel;
    }

    /// <summary>
    /// Non-gem recipes come from ItemComposeData by id. For gems the target is the next level of
    /// the same type and ConsumeNum is the target's PointValue in points, not a count; with no
    /// higher level the gem targets itself. Example: a gem worth 3 whose next level is worth 9
    /// needs 9 points, three gems.
    /// </summary>
    private ItemCompose GetComposeData(ItemInfo itemInfo)
    {
        ItemCompose composeData;
        if (itemInfo.itemType != ItemInfoType.Jewel)
        {
            composeData = TemplateManager.GetTemplateData<ItemComposeData>().GetTemplate(itemInfo.strID);
        }
        else
        {
            JewelItemInfo jewelData = itemInfo as JewelItemInfo;
            JewelItemInfo itemData = TemplateManager.GetTemplateData<JewelData>().Query(info =>
            {
                return jewelData.iItemType == info.iItemType && jewelData.iLevel + 1 == info.iLevel;
            });
            if (itemData == null)
            {
                itemData = jewelData;
            }
            composeData = new ItemCompose() { ConsumeItem = jewelData.strID, ID = itemData.strID, ConsumeNum = itemData.PointValue, ConsumeCapital = itemData.iUpMoney,FastCompose = 1};
        }
        return composeData;
    }

    private void ShowComposeDetail(NormalItem normalItem)
    {
        // The bound toggle is shown only for tradable items.
        toggle.gameObject.SetActive(ObjectManager.mRole.CheckTradable(normalItem.param.itemInfo.strID, normalItem.param.itemInfo.iColorLevel,false));
        selectNormalItem = normalItem;
        composeData = GetComposeData(normalItem.param.itemInfo);
        // The selection frame moves to the row two levels above the icon and is centered there.
        ImgSelected.transform.AttachTo(normalItem.transform.parent.parent);
        ImgSelected.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        ImgSelected.SetActive(true);
        if (composeData != null)
        {
            if (fragItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, fragItem.gameObject);
            }
            fragItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            fragItem.Open(new NormalItem.NormalItemParam() { name = ObjectManager.mRole.GetColorName(normalItem.param.itemInfo), itemInfo = normalItem.param.itemInfo, showLink = true});
            fragItem.transform.AttachTo(fragPoint);
            if (composeItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, composeItem.gameObject);
            }
            composeItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            // No result icon or no result item ends with a system text and hides the panel.
            if (composeItem == null || string.IsNullOrEmpty(composeData.ID) || UtilsProp.GetItemInfo(composeData.ID) == null)
            {
                SystemText.ShowNoneSystemText("ComposePanel_Max");
                HideSelf();
                return;
            }
            composeItem.Open(new NormalItem.NormalItemParam() { name = ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(composeData.ID)), itemInfo = UtilsProp.GetItemInfo(composeData.ID), showTip=true });
            composeItem.transform.AttachTo(composePoint);
            // Each selection starts at a count of 1 with the toggle off.
            composeNum.text = "1";
            RefreshCompose();
            toggle.isOn = false;
            lblToggle.text = curItemInfo.bLock ? TextManager.GetUIString("ComposePanel_Toggle1") : TextManager.GetUIString("ComposePanel_Toggle2");
            BindToggle(toggle,(arg0)=> {
                RefreshCompose();
            },true);
        }
    }

    /// <summary>
    /// Returns rows and their icons, paired by index, to their pools; the selection frame is moved
    /// back under composePart and hidden when the selected item is among them.
    /// </summary>
    private void RecycleBagList()
    {
        for (int i = 0; i < composeBagList.Count; i++)
        {
            if (composeBagList[i] == null)
            {
                continue;
            }
            if (selectNormalItem == composeBagList[i])
            {
                ImgSelected.transform.AttachTo(composePart.transform);
                ImgSelected.SetActive(false);
            }
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, composeNormalItems[i].gameObject);
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeItem, composeBagList[i].gameObject);
        }
        composeNormalItems.Clear();
        composeBagList.Clear();
    }
    /// <summary>
    /// Builds a new tab tree from every pack item and then every mounted gem, popping tab objects
    /// for each new type.
    /// </summary>
    private void ShowComposeList()
    {
        composeTabDic = new Dictionary<ItemInfoType, TopTabStruct>();
        Dictionary<int, PackDataViewBaseItem> items = Instance.Get<PackageDataView>().mPackItems;
        foreach (var item in items)
        {
            HandleAddPackageItem(item.Value);
        }
        List<PackDataViewBaseItem> items2 = Instance.Get<RoleEquipmentInfo>().GetAllGemsInParts();
        for (int i = 0; i < items2.Count; i++)
        {
            HandleAddPackageItem(items2[i]);
        }
    }

    /// <summary>
    /// Places every top tab in the left scroll with its "Compose_TopTab" name, highlights the tab
    /// of curItemInfo and binds expand/collapse; its sub tabs get "Compose_SubTab" names, a
    /// highlight and a button that reselects through RefreshComposeDetail.
    /// </summary>
    private void ShowTopTab()
    {
        foreach (var keyValuePair in composeTabDic)
        {
            TopTabStruct tempTabStruct = keyValuePair.Value;
            GameObject topTagObj = tempTabStruct.tabObj;
            topTagObj.transform.AttachTo(topTabSR.content);
            topTagObj.SetActive(true);
            Transform subContainerTrans = topTagObj.FindChild<Transform>("SubTipContainer");
            Text txtTopItem = topTagObj.FindChild<Text>("BG/Text");
            Text txtTopItemSelect = topTagObj.FindChild<Text>("SelectedBG/Text");
            txtTopItem.text = TextManager.GetNameString(UtilTools.StringBuilder("Compose_TopTab", (int)keyValuePair.Key));
            txtTopItemSelect.text = txtTopItem.text;
            VisibleSelected(tempTabStruct.tabObj, !string.IsNullOrEmpty(curItemInfo.itemInfo.strID) && curItemInfo.itemInfo.itemType == keyValuePair.Key);

            BindButton(topTagObj.GetComponent<Button>(),()=> {
                tempTabStruct.bPop = !tempTabStruct.bPop;
                VisibleSubTab(tempTabStruct, true);
            }, UIBase.ButtonAniType.shake,true,0f, 118);
            foreach (var item in tempTabStruct.subTabDic)
            {
                SubTabStruct subTabStruct = item.Value;
                subTabStruct.tabObj.transform.AttachTo(subContainerTrans);
                Text txtSubItem = subTabStruct.tabObj.FindChild<Text>("BG/Text");
                Text txtSubItemSelect = subTabStruct.tabObj.FindChild<Text>("SelectedBG/Text");
                txtSubItem.text = TextManager.GetNameString(UtilTools.StringBuilder("Compose_SubTab", item.Key));
                txtSubItemSelect.text = txtSubItem.text;
                VisibleSelected(subTabStruct.tabObj, !string.IsNullOrEmpty(curItemInfo.itemInfo.strID) && curItemInfo.itemInfo.iItemType == item.Key);
                BindButton(subTabStruct.tabObj.GetComponent<Button>(), () => {
                    RefreshComposeDetail(tempTabStruct.tabInfoType, subTabStruct.itemType);
                }, UIBase.ButtonAniType.shake, true, 0f, 118);
                // Applies the stored bPop without a tween so the tab snaps to its height when
                // built.
                VisibleSubTab(tempTabStruct, false);
            }
        }
    }

    /// <summary>
    /// Shows or hides the sub tabs from bPop and sizes the top tab, tweening over 0.2 s or setting
    /// the height at once.
    /// </summary>
    private void VisibleSubTab(TopTabStruct topTabStruct, bool bTween)
    {
        foreach (var item in topTabStruct.subTabDic)
        {
            item.Value.tabObj.SetActive(topTabStruct.bPop);
        }
        LayoutElement layoutElement = topTabStruct.tabObj.GetComponent<LayoutElement>();
        VerticalLayoutGroup subLayoutElement = topTabStruct.tabObj.FindChild<VerticalLayoutGroup>("SubTipContainer");
        Vector2 sizeDelt;
        if (topTabStruct.bPop)
        {
            sizeDelt = new Vector2(layoutElement.preferredWidth, TOPHEIGHT + topTabStruct.subTabDic.Count * SUBHEIGHT + (topTabStruct.subTabDic.Count - 1) * subLayoutElement.spacing);
            if (bTween)
            {
                layoutElement.DOPreferredSize(sizeDelt, 0.2f);
            }
            else
            {
                layoutElement.preferredHeight = sizeDelt.y;
            }
        }
        else
        {
            sizeDelt = new Vector2(layoutElement.preferredWidth, TOPHEIGHT);
            if (bTween)
            {
                layoutElement.DOPreferredSize(sizeDelt, 0.2f);
            }
            else
            {
                layoutElement.preferredHeight = sizeDelt.y;
            }
        }
        // Deactivating and reactivating makes Unity's layout mark the tab for rebuild, so the new
        // preferred height applies immediately.
        if (!bTween)
        {
            layoutElement.gameObject.SetActive(false);
            layoutElement.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the highlight from the last sub tab and its top tab (two levels up, where ShowTopTab
    /// attached it) to the new one, marks curItemInfo's top tab as expanded and lists the sub tab.
    /// </summary>
    private void SelectedItemCallBack(SubTabStruct subTabStruct)
    {
        if (lastSelectedObj != null)
        {
            VisibleSelected(lastSelectedObj, false);
            VisibleSelected(lastSelectedObj.transform.parent.parent.gameObject, false);
        }
        lastSelectedObj = subTabStruct.tabObj;
        VisibleSelected(subTabStruct.tabObj, true);
        VisibleSelected(subTabStruct.tabObj.transform.parent.parent.gameObject, true);
        if (curItemInfo != null)
        {
            composeTabDic[curItemInfo.itemInfo.itemType].bPop = true;
        }
        RefreshNormalPanel(subTabStruct);
    }

    private void VisibleSelected(GameObject tempObj, bool selected)
    {
        tempObj.FindChild("BG").SetActive(!selected);
        tempObj.FindChild("SelectedBG").SetActive(selected);
    }

    /// <summary>
    /// Item counts go first because RefreshComposeCnt reads composeNumLimit set by RefreshItemCnt.
    /// </summary>
    private void RefreshCompose()
    {
        RefreshItemCnt();
        RefreshComposeCnt();
    }

    /// <summary>
    /// Costs for the typed count and for composeNumLimit, white-grey when copper covers them and
    /// red otherwise; e.g. count 3 with ConsumeCapital 500 shows 1500. The input text must parse as
    /// an integer.
    /// </summary>
    void RefreshComposeCnt()
    {
        int costNum = int.Parse(composeNum.text) * composeData.ConsumeCapital;
        if (ObjectManager.mRole.moneyData.MCopper >= costNum)
        {
            costCapitalNum.text = LabelTool.WhiteGrey(costNum.ToString());
        }
        else
        {
            costCapitalNum.text = LabelTool.RedString(costNum.ToString());
        }
        int totalNum = composeNumLimit * composeData.ConsumeCapital;
        if (ObjectManager.mRole.moneyData.MCopper >= totalNum)
        {
            allCostCapitalNum.text = LabelTool.WhiteGrey(totalNum.ToString());
        }
        else
        {
            allCostCapitalNum.text = LabelTool.RedString(totalNum.ToString());
        }
    }

    /// <summary>
    /// Counts material (only bound or only unbound stacks when the toggle is on, matching
    /// curItemInfo), shows have/need in green or red, and derives composeNumLimit. For gems it
    /// converts to points: 7 gems worth 3 with ConsumeNum 9 give 21 / 9 = 2.
    /// </summary>
    void RefreshItemCnt()
    {
        if (toggle.isOn && curItemInfo.bLock)
        {
            totalCnt = Instance.Get<PackageDataView>().GetBindPackItemCountByItemId(composeData.ConsumeItem);
        }
        else if (toggle.isOn && !curItemInfo.bLock)
        {
            totalCnt = Instance.Get<PackageDataView>().GetUnBindPackItemCountByItemId(composeData.ConsumeItem);
        }
        else
        {
            totalCnt = Instance.Get<PackageDataView>().GetPackItemCountByItemId(composeData.ConsumeItem);
        }
        int needNums = GetNeedNum();
        string numStr = string.Empty;
        if (totalCnt >= needNums)
        {
            numStr = UtilTools.StringBuilder(LabelTool.GreenString(totalCnt.ToString()), "/", needNums);
        }
        else
        {
            numStr = UtilTools.StringBuilder(LabelTool.RedString(totalCnt.ToString()), "/", needNums);
        }
       
        needNum.text = string.Format(TextManager.GetUIString("Compose_Item"), numStr);
        if (fragItem != null)
        {
            fragItem.RefreshLink(totalCnt >= needNums);
        }
        if (curItemInfo.itemInfo.itemType == ItemInfoType.Jewel)
        {
            int jewelPower = ((JewelItemInfo)UtilsProp.GetItemInfo(composeData.ConsumeItem)).PointValue;
            composeNumLimit = totalCnt * jewelPower / composeData.ConsumeNum;
        }
        else
        {
            composeNumLimit = totalCnt / composeData.ConsumeNum;
        }
        if (composeNumLimit < 1)
        {
            composeNumLimit = 1;
        }
    }

    /// <summary>
    /// Spreads the needed amount over the listed rows: first the row with curItemInfo's key, then
    /// other rows of the same id (of the same bound state when the toggle is on). Example: need 8
    /// with stacks of 5 and 6 shows "5/5" and "3/6"; unrelated rows show 0.
    /// </summary>
    void RefreshUsedNum()
    {
        //消耗值
        int tempNum = GetNeedNum();
        //合成物品类型
        string tempKey = GetSelectPackKey(curItemInfo);

        foreach (var item in curSelectNumDic)
        {
            string tempPackDataViewItemKey = GetSelectPackKey(item.Key);
            if (tempPackDataViewItemKey == tempKey)
            {
                if (curItemInfo is PackDataViewJewelItem)
                {
                    item.Value.text = "0/1";
                }
                else if (tempNum > item.Key.stackNumber)
                {
                    tempNum -= item.Key.stackNumber;
                    item.Value.text = string.Format("{0}/{1}", item.Key.stackNumber, item.Key.stackNumber);
                }
                else
                {
                    item.Value.text = string.Format("{0}/{1}", tempNum, item.Key.stackNumber);
                    tempNum = 0;
                }
                break;
            }
        }
        foreach (var item in curSelectNumDic)
        {
            string tempPackDataViewItemKey = GetSelectPackKey(item.Key);
            if (tempPackDataViewItemKey == tempKey)
            {
                continue;
            }
            if (item.Key.itemInfo.strID == curItemInfo.itemInfo.strID)
            {
                if ((toggle.isOn && item.Key.bLock == curItemInfo.bLock) || !toggle.isOn)
                {
                    if (tempNum > item.Key.stackNumber)
                    {
                        tempNum -= item.Key.stackNumber;
                        item.Value.text = string.Format("{0}/{1}", item.Key.stackNumber, item.Key.stackNumber);
                    }
                    else
                    {
                        item.Value.text = string.Format("{0}/{1}", tempNum, item.Key.stackNumber);
                    }
                    continue;
                }
            }
            item.Value.text = string.Format("{0}/{1}", 0, item.Key.stackNumber);
        }
    }

    /// <summary>
    /// Material needed for the typed count. Gems: count times target points over consumed gem
    /// points, e.g. 2 * 9 / 3 = 6. Other items: count times ConsumeNum.
    /// </summary>
    int GetNeedNum()
    {
        int needNums = 0;
        if (curItemInfo.itemInfo.itemType == ItemInfoType.Jewel)
        {
            int jewelPower = ((JewelItemInfo)UtilsProp.GetItemInfo(composeData.ConsumeItem)).PointValue;
            int jewelDstPower = ((JewelItemInfo)UtilsProp.GetItemInfo(composeData.ID)).PointValue;
            needNums = int.Parse(composeNum.text) * jewelDstPower / jewelPower;
        }
        else
        {
            needNums = int.Parse(composeNum.text) * composeData.ConsumeNum;
        }
        return needNums;
    }


    /// <summary>
    /// Recolors the normal-mode costs when copper changes, once a recipe exists.
    /// </summary>
    private void OnNormalCopperCallback(long value)
    {
        if (composeData == null)
        {
            return;
        }
        RefreshComposeCnt();
    }

    #region 背包回调

    /// <summary>
    /// Adds an item to the tab tree unless GetRidOfItem excludes it, popping a new top tab and/or
    /// sub tab object when its ItemInfoType or iItemType is new.
    /// </summary>
    void HandleAddPackageItem(PackDataViewBaseItem packItem)
    {
        if (ObjectManager.mRole.GetRidOfItem(packItem))
        {
            return;
        }
        if (composeTabDic.ContainsKey(packItem.itemInfo.itemType))
        {
            if (composeTabDic[packItem.itemInfo.itemType].subTabDic.ContainsKey(packItem.itemInfo.iItemType))
            {
                composeTabDic[packItem.itemInfo.itemType].subTabDic[packItem.itemInfo.iItemType].packDataItems.Add(packItem);
            }
            else
            {
                composeTabDic[packItem.itemInfo.itemType].subTabDic.Add(packItem.itemInfo.iItemType, new SubTabStruct() { itemType = packItem.itemInfo.iItemType, packDataItems = new List<PackDataViewBaseItem>() { packItem }, tabObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeSubTip) });
            }
        }
        else
        {
            composeTabDic.Add(packItem.itemInfo.itemType, new TopTabStruct()
            {
                tabInfoType = packItem.itemInfo.itemType,
                tabObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeTopTip),
                bPop = false,
                subTabDic = new Dictionary<int, SubTabStruct>()
                {
                    { packItem.itemInfo.iItemType,new SubTabStruct() { itemType = packItem.itemInfo.iItemType, packDataItems = new List<PackDataViewBaseItem>() { packItem }, tabObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeSubTip) } }
                }
            });
        }
    }

    /// <summary>
    /// Updates the shown count on the first row icon with the same id and bTrade; the tree itself
    /// is unchanged.
    /// </summary>
    void HandleChangePackageItem(PackDataViewBaseItem packItem)
    {
        if (ObjectManager.mRole.GetRidOfItem(packItem))
        {
            return;
        }
        if (composeTabDic.ContainsKey(packItem.itemInfo.itemType) && composeTabDic[packItem.itemInfo.itemType].subTabDic.ContainsKey(packItem.itemInfo.iItemType))
        {
            for (int i = 0; i < composeNormalItems.Count; i++)
            {
                if (composeNormalItems[i].param.itemInfo.strID.Equals(packItem.itemInfo.strID)
                    	&&packItem.bTrade == composeNormalItems[i].param.bTrade
                    )
                {
                    composeNormalItems[i].SetItemNumOrLv(packItem.StackNumber);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the item with the same uniqueId from its sub tab and returns empty sub and top tab
    /// objects to their pools. When it shares the current sub type, its row is removed too and the
    /// current stack set to 0 so RefreshComposeDetail picks another item.
    /// </summary>
    void HandleDeletePackageItem(PackDataViewBaseItem packItem)
    {
        if (ObjectManager.mRole.GetRidOfItem(packItem))
        {
            return;
        }
        if (composeTabDic.ContainsKey(packItem.itemInfo.itemType) && composeTabDic[packItem.itemInfo.itemType].subTabDic.ContainsKey(packItem.itemInfo.iItemType))
        {
            List<PackDataViewBaseItem> packItems = composeTabDic[packItem.itemInfo.itemType].subTabDic[packItem.itemInfo.iItemType].packDataItems;
            for (int i = 0; i < packItems.Count; i++)
            {
                if (packItems[i].uniqueId == packItem.uniqueId)
                {
                    packItems.RemoveAt(i);
                    if (packItems.Count == 0)
                    {
                        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeSubTip, composeTabDic[packItem.itemInfo.itemType].subTabDic[packItem.itemInfo.iItemType].tabObj);
                        composeTabDic[packItem.itemInfo.itemType].subTabDic.Remove(packItem.itemInfo.iItemType);
                        if (composeTabDic[packItem.itemInfo.itemType].subTabDic.Count == 0)
                        {
                            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeTopTip, composeTabDic[packItem.itemInfo.itemType].tabObj);
                            composeTabDic.Remove(packItem.itemInfo.itemType);
                        }
                    }
                    if (packItem.itemInfo.iItemType == curItemInfo.itemInfo.iItemType)
                    {
                        int curIndex = GetCurBagIndex(packItem);
                        UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, composeNormalItems[curIndex].gameObject);
                        composeNormalItems.RemoveAt(curIndex);
                        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ComposeItem, composeBagList[curIndex].gameObject);
                        composeBagList.RemoveAt(curIndex);
                        curItemInfo.stackNumber = 0;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Index of the first row icon with the same id and bTrade, or -1 when none matches.
    /// </summary>
    int GetCurBagIndex(PackDataViewBaseItem packDataViewBaseItem)
    {
        for (int i = 0; i < composeNormalItems.Count; i++)
        {
            if (composeNormalItems[i].param.itemInfo.strID.Equals(packDataViewBaseItem.itemInfo.strID)
				&&packDataViewBaseItem.bTrade == composeNormalItems[i].param.bTrade
			)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// When the equipment position of the gem being unmounted changes, the gem is dropped from the
    /// tree as if deleted and the selection is rebuilt.
    /// </summary>
    void UpdataEquipData(RecordMode mode,int key,EquipRecordItem item)
    {
        if (curGemInfo != null && key == curGemInfo.partIndex)
        {
            HandleDeletePackageItem(curGemInfo);
            RefreshComposeDetail();
        }
    }
    #endregion

    /// <summary>
    /// The shared Prefab_ComposeItem pool is created before either part is initialized because both
    /// pop rows from it.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("backBtn");
        normalRoot = gameObject.FindChild("NormalRoot");
        fastRoot = gameObject.FindChild("FastRoot");
        GameObject poolObject = gameObject.FindChild("ComposeItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ComposeItem, poolObject);
        InitNormalPanel();
        InitFastPart();
        BindButtons();
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
    }

    /// <summary>
    /// showParams[0] may carry an item to preselect, ignored when GetRidOfItem excludes it.
    /// showParams[1] true opens fast mode only, reading the gem from showParams[0]; otherwise the
    /// normal tree is built and a selection chosen.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams.Length > 0 && showParams[0] is PackDataViewBaseItem)
        {
            mustItemInfo = (PackDataViewBaseItem)showParams[0];
            if (ObjectManager.mRole.GetRidOfItem(mustItemInfo))
            {
                mustItemInfo = null;
            }
        }
        if (showParams.Length > 1 && (bool)showParams[1])
        {
            normalRoot.SetActive(false);
            fastRoot.SetActive(true);
            bBack = false;
            bOnlyFast = true;
            var item = ((PackDataViewBaseItem)showParams[0]).itemInfo as JewelItemInfo;
            if( item != null)
            {
                composeData = GetComposeData(item);
                RefreshFastPart();
            }
        }
        else
        {
            ShowComposeList();
            RefreshComposeDetail();
        }
        ObjectManager.mRole.equipRecordData.RegistCallback(UpdataEquipData);
    }

    /// <summary>
    /// Parts return their objects to Prefab_ComposeItem before that pool is destroyed last.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        CloseNormalPart();
        CloseFastPart();
        ObjectManager.mRole.equipRecordData.UnRegistCallback(UpdataEquipData);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ComposeItem);
    }

    private void BindButtons()
    {
        // Back returns from fast to normal mode when fast mode was entered from it, otherwise
        // closes the panel.
        BindButton(closeBtn,()=> {
            if (bBack)
            {
                bBack = false;
                normalRoot.gameObject.SetActive(true);
                fastRoot.gameObject.SetActive(false);
            }
            else
            {
                HideSelf();
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindNoramlButtons();
    }

    #region 数据处理
    /// <summary>
    /// Keeps the normal-mode tree in step with pack updates and reselects after each one; skipped
    /// when the panel was opened in fast mode only.
    /// </summary>
    public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        if (bOnlyFast)
        {
            return;
        }
        PackDataViewBaseItem packItem = ObjectManager.mRole.GetItemByIndex(int.Parse(obj_index));
        switch (updataType)
        {
            case UpdataType.ADD:
                HandleAddPackageItem(packItem);
                RefreshComposeDetail();
                break;
            case UpdataType.CHANAGE:
                HandleChangePackageItem(packItem);
                RefreshComposeDetail();
                break;
            case UpdataType.REMOVE_BEFORE:
                HandleDeletePackageItem(packItem);
                RefreshComposeDetail();
                break;
        }
    }

    #endregion
}
