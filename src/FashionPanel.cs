/*
 * Drives a wardrobe screen where the player browses weapon and cloth fashions, previews them on a
 * rendered role model, and unlocks, equips, unloads or star-upgrades them. On open it builds item
 * pools, hooks red points and role-data callbacks, then selects the weapon tab.
 * RefreshFashionItems groups template config IDs by their seven-character base ID, with the eighth
 * character as a color digit. Selection then flows from OnSelectFashion to RefreshColorItems to
 * OnSelectColor, which calls RefreshModel and RefreshBaseInfoPart. Button handlers only send
 * requests through MessageHandler; the screen updates when the fashion record, unlock record, role
 * property, money or bag callbacks fire. curSelectType, curSelectBaseID and curSelectColor hold
 * the shared selection, and OnHide resets them along with pools, effects, callbacks and the UI
 * model.
 */
using System;
using System.Collections.Generic;
using static Config;
using UnityEngine;
using UnityEngine.UI;
using LM.Config;
using Common;
using Galletro.Client.Core;


public class FashionPanel : PanelLogic
{
    /// <summary>
    /// Red point source. Its minePanelAction points at UpdateRedPoints while the panel is shown and
    /// is cleared on hide.
    /// </summary>
    RedPoint.FashionRedPointTipper fashionRedpoint;
    /// <summary>
    /// IDs that currently carry a red point, as pushed by the tipper. RefreshDicItemRPState matches
    /// their first seven characters against base IDs, and CheckShowRedpoint matches them whole.
    /// </summary>
    List<string> statesList;
    /// <summary>
    /// Active tab. It is reset to NONE on hide, so the OnClickSlot call in OnOpen always passes its
    /// change check and rebuilds the list.
    /// </summary>
    FashionType curSelectType = FashionType.FASHION_TYPE_NONE;

    /// <summary>
    /// Previewed model strings indexed by (int)curSelectType. When the UI model is first built,
    /// RefreshModel reads slot 0 as the weapon and slot 1 as the cloth, and falls back to the
    /// role's equipped value when a slot is empty. Not cleared on hide.
    /// </summary>
    string[] selectIDs = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };

    GameObject weaponRedpoint;
    GameObject clothRedpoint;

    /// <summary>
    /// 当前选中的 时装的基础ID
    /// </summary>
    string curSelectBaseID = string.Empty;
    /// <summary>
    /// 当前选中的 颜色ID
    /// </summary>
    int curSelectColor = -1;

    /// <summary>
    /// Target that the UI model is rendered into; its GameObject is passed to ModelUIFactory as the
    /// display.
    /// </summary>
    RawImage imageModelShow;

    Text textDesc;
    Text textName;
    Transform fashionItemParent;
    Transform colorItemParent;
    Transform costItemParent;

    // 解锁部分
    GameObject UnLockPart;
    Text textUnLockDesc1;
    Text textUnLockDesc2;

    /// <summary>
    /// btnFunc is shared by several states. Its label and click handler are rebound in
    /// RefreshBaseInfoPart for unload, activate, VIP or weekly, depending on the selection.
    /// </summary>
    Text textFuncBtn;
    Button btnFunc;
    Button btnEquip;
    Button btnUnLock;
    Button btnUpgradeStar;

    // 左侧Tab
    Button btnCloth;
    Button btnWeapon;
    /// <summary>
    /// Selection marker that OnClickSlot reparents under the active tab button.
    /// </summary>
    Transform selectGo;

    /// <summary>
    /// Currency labels: textMoney shows CAPITAL_Gold, textCoin shows copper and textSliver shows
    /// trade silver, each written by its money callback.
    /// </summary>
    Text textMoney;
    Text textCoin;
    Text textSliver;

    /// <summary>
    /// Template objects for the two prefab pools. They live under the panel and are parked back
    /// there, hidden, by DestroyPools.
    /// </summary>
    GameObject fashionItem;
    GameObject fashionColorItem;

    /// <summary>
    /// Side roots handed to the special-screen fitter on NORMAL_IPHONE devices.
    /// </summary>
    RectTransform leftRoot;
    RectTransform rightRoot;

    /// <summary>
    /// Maps a base ID to its list entry. There is one entry per base ID, even when several config
    /// IDs share it.
    /// </summary>
    Dictionary<string, FashionItem> dicFashionItems;
    /// <summary>
    /// Maps a base ID to its color digits, in template order. The color button at index i selects
    /// the i-th value in this list.
    /// </summary>
    Dictionary<string, List<int>> dicFashionItemColors;

    /// <summary>
    /// Callback lists that other code adds to and removes from through the public Regist/UnRegist
    /// methods further down.
    /// </summary>
    UserDelegate fashionRecordCallBack = new UserDelegate();
    UserDelegate fashionUnLockRecordCallBack = new UserDelegate();

    /// <summary>
    /// Enchant effect objects keyed by (int)AttachmentPoint.Slot: the two shoulder slots hold the
    /// cloth enchant, and Foot holds the weapon enchant. A new dictionary is made on open and the
    /// field is nulled on hide, and the model-load callback uses that to detect a load that
    /// outlived its open.
    /// </summary>
    public Dictionary<int, GameObject> enchantEffDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// True while the first UI model load is in flight, so repeated RefreshModel calls do not start
    /// a second load. It is cleared in a kept load's callback and on hide.
    /// </summary>
    bool bClick = false;
    /// <summary>
    /// Unlock and equip effects are each created once and then reattached to whichever list entry
    /// needs them.
    /// </summary>
    GameObject unLockEff;
    GameObject equipEff;
    /// <summary>
    /// Pooled NormalItem for the unlock or upgrade cost. It is created lazily in RefreshCostItem
    /// and recycled in OnClose.
    /// </summary>
    NormalItem costItem;
    GameObject starObj;
    GameObject maxStarObj;

    /// <summary>
    /// Reused assembly descriptor for RefreshPartModel. Its part IDs are only re-read from the role
    /// when showing the equipped look, so during a preview the untouched parts keep whatever the
    /// last call left in them.
    /// </summary>
    ModelLoader.AssembleRoleForUI assem;
    public ModelUIFactory.UIModelInfo uiModel;
    /// <summary>
    /// Buy sub-panel, added to the GetPanel child on first OpenSubUI and closed on hide.
    /// </summary>
    SubFashionBuy subFashionBuy;
    public FashionPanel()
        : base("FashionPanel")
    {
    }

    /// <summary>
    /// Finds the tab red point markers, resets statesList and subscribes UpdateRedPoints, then
    /// forces a refresh so the markers reflect the current state right away. It needs btnWeapon and
    /// btnCloth, which OnInit assigns.
    /// </summary>
    void InitFashionRedpoint()
    {
        weaponRedpoint = btnWeapon.gameObject.FindChild("RedPoint");
        clothRedpoint = btnCloth.gameObject.FindChild("RedPoint");
        statesList = new List<string>();
        this.fashionRedpoint = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.FashionRedPointTipper) as RedPoint.FashionRedPointTipper;
        if (this.fashionRedpoint != null)
        {
            fashionRedpoint.minePanelAction = UpdateRedPoints;
        }
        fashionRedpoint.ForceRefresh();
    }

    /// <summary>
    /// Unsubscribes so the tipper stops calling into the panel after it is hidden.
    /// </summary>
    void ClearFashionRedpoint()
    {
        fashionRedpoint.minePanelAction = null;
    }

    /// <summary>
    /// Exact match against full IDs. RefreshColorItems uses it with curSelectBaseID plus a button
    /// index.
    /// </summary>
    public bool CheckShowRedpoint(string id)
    {
        return statesList.Contains(id);
    }

    /// <summary>
    /// Tipper callback: list holds the red-point IDs, arr[0] flags the weapon tab and arr[1] the
    /// cloth tab, and each marker shows only when its flag equals 1.
    /// </summary>
    void UpdateRedPoints(List<string> list, int[] arr)
    {
        statesList = list;
        RefreshDicItemRPState();
        weaponRedpoint.SetActive(arr[0] == 1 ? true : false);
        clothRedpoint.SetActive(arr[1] == 1 ? true : false);
    }

    /// <summary>
    /// Lights each built list entry whose base ID is the seven-character prefix of any red-point ID
    /// and clears the rest. It does nothing before OnOpen creates the dictionary.
    /// </summary>
    void RefreshDicItemRPState()
    {
        if (dicFashionItems != null)
        {
            List<string> fashionList = new List<string>();
            for (int i = 0; i < statesList.Count; i++)
            {
                // Substring(0, 7) needs every red-point ID to have at least seven characters; a
                // shorter one throws.
                fashionList.Add(statesList[i].Substring(0, 7));
            }
            var dicEnumerator = dicFashionItems.GetEnumerator();
            while (dicEnumerator.MoveNext())
            {
                var item = dicEnumerator.Current;
                if (fashionList.Contains(item.Key))
                {
                    item.Value.RefreshRedpoint(true);
                }
                else
                {
                    item.Value.RefreshRedpoint(false);
                }
            }
        }
    }

    /// <summary>
    /// Caches widgets by hierarchy path and binds the buttons whose action never changes.
    /// Per-selection bindings such as btnFunc are made later in RefreshBaseInfoPart.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        textDesc = gameObject.FindChild<Text>("Root/Left/Desc/Value");
        textName = gameObject.FindChild<Text>("Root/Left/Desc/Name");
        imageModelShow = gameObject.FindChild<RawImage>("Root/ModelShow");
        fashionItemParent = gameObject.FindChild<Transform>("Root/Right/Scroll View/Viewport/Content");
        colorItemParent = gameObject.FindChild<Transform>("Root/Right/DetailPart/Color");

        UnLockPart = gameObject.FindChild("Root/Right/DetailPart/UnLockPart");
        textUnLockDesc1 = UnLockPart.FindChild<Text>("UnLockDes1");
        textUnLockDesc2 = UnLockPart.FindChild<Text>("UnLockDes2");

        textFuncBtn = gameObject.FindChild<Text>("Root/Right/DetailPart/Button/FuncBtn/Text");
        btnFunc = gameObject.FindChild<Button>("Root/Right/DetailPart/Button/FuncBtn");
        btnEquip = gameObject.FindChild<Button>("Root/Right/DetailPart/Button/EquipBtn");
        btnUnLock = gameObject.FindChild<Button>("Root/Right/DetailPart/Button/UnLockBtn");

        btnCloth = gameObject.FindChild<Button>("Root/Left/FuncBtns/ClothBtn");
        BindButton(btnCloth, () => { OnClickSlot(FashionType.FASHION_TYPE_CLOTH); }, UIBase.ButtonAniType.shake);
        btnWeapon = gameObject.FindChild<Button>("Root/Left/FuncBtns/WeaponBtn");
        BindButton(btnWeapon, () => { OnClickSlot(FashionType.FASHION_TYPE_WEAPON); }, UIBase.ButtonAniType.shake);

        costItemParent = UnLockPart.FindChild<Transform>("CostItem");

        BindButton(gameObject.FindChild<Button>("Root/ClosedBtn"), HideSelf);

        selectGo = gameObject.FindChild<Transform>("Root/Left/FuncBtns/Selected");

        textMoney = gameObject.FindChild<Text>("Root/Money/Text");
        textCoin = gameObject.FindChild<Text>("Root/Coin/Text");
        textSliver = gameObject.FindChild<Text>("Root/Silver/Text");

        btnUpgradeStar = gameObject.FindChild<Button>("UpgradeStarBtn");
        // The star upgrade button starts hidden. RefreshBaseInfoPart shows it only for an active
        // fashion below five stars.
        btnUpgradeStar.gameObject.SetActive(false);
        starObj = gameObject.FindChild("Stars");
        maxStarObj = gameObject.FindChild("maxStarTipTxt");

        leftRoot = gameObject.FindChild<RectTransform>("Root/Left");
        rightRoot = gameObject.FindChild<RectTransform>("Root/Right");
        // The currency plus buttons open the exchange panel for copper or for trade silver, or the
        // Charge tab of the shop.
        BindButton(gameObject.FindChild<Button>("Root/Coin/btnAddCount"), () => { UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_COPPER }); }, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("Root/Money/btnAddCount"), () => { UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { ShopPanelTab.Charge }); }, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("Root/Silver/btnAddCount"), () => { UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER }); }, UIBase.ButtonAniType.shake);
        // Revert puts the model back to the role's equipped weapon, cloth and head, dropping any
        // preview.
        BindButton(gameObject.FindChild<Button>("Root/ModelShow/RevertBtn"), () =>
        {
            RefreshAllPartModel();
        }, UIBase.ButtonAniType.shake);

        BindButton(btnEquip, OnClickEquipBtn, UIBase.ButtonAniType.shake, true, 1);
        BindButton(btnUnLock, OnClickGetBtn, UIBase.ButtonAniType.shake, true, 1);
        BindButton(btnUpgradeStar, OnClickUpgradeStar, UIBase.ButtonAniType.shake);

        // These must be found before CreatePools, which OnOpen calls.
        fashionItem = gameObject.FindChild("FashionItem");
        fashionColorItem = gameObject.FindChild("ColorItem");

        // Registered once here and removed in OnClose through EndSpecialScreenFit.
        StartSpecialScreenFit();
    }

    /// <summary>
    /// Order matters here. The dictionaries and enchantEffDic must exist before OnClickSlot builds
    /// items, the pools before items are popped, and the red point list before
    /// RefreshDicItemRPState reads it.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        dicFashionItems = new Dictionary<string, FashionItem>();
        dicFashionItemColors = new Dictionary<string, List<int>>();
        enchantEffDic = new Dictionary<int, GameObject>();
        CreatePools();
        InitFashionRedpoint();
        RegistCallBack();
        // Always opens on the weapon tab. curSelectType is NONE at this point, so the tab switch
        // runs.
        OnClickSlot(FashionType.FASHION_TYPE_WEAPON);
    }

    /// <summary>
    /// Calls Hide, then destroys the two reusable effects and returns the cost icon to the common
    /// UI pool, and finally removes the screen-fit entry.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        Hide();
        if (unLockEff != null)
        {
            DestroyUtils.GameDestory(unLockEff);
            unLockEff = null;
        }
        if (equipEff != null)
        {
            DestroyUtils.GameDestory(equipEff);
            equipEff = null;
        }
        if (costItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, costItem.gameObject);
            costItem = null;
        }
        EndSpecialScreenFit();
    }

    /// <summary>
    /// Undoes what OnOpen built and resets the selection, so the next open starts from an empty
    /// list and no selected fashion.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        DestroyPools();
        ResetEff();
        UnRegistCallBack();
        ClearFashionRedpoint();
        // The model is destroyed here. A load still in flight is discarded by its own callback,
        // because enchantEffDic is nulled below.
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        if (subFashionBuy != null)
        {
            subFashionBuy.Close();
        }
        subFashionBuy = null;
        curSelectType = FashionType.FASHION_TYPE_NONE;
        dicFashionItems.Clear();
        dicFashionItemColors.Clear();
        bClick = false;
        curSelectBaseID = string.Empty;
        curSelectColor = -1;
        if (enchantEffDic != null)
        {
            // Each enchant effect object is destroyed before the dictionary is dropped.
            foreach (var item in enchantEffDic)
            {
                EffectControl.DestroyEffect(item.Value);
            }
        }
        // Nulling the dictionary marks any pending model load as outdated; OnOpen creates a new
        // one.
        enchantEffDic = null;
    }

    /// <summary>
    /// Makes sure the list template carries a FashionItem before it is pooled, so every popped copy
    /// has the component.
    /// </summary>
    void CreatePools()
    {
        if (fashionItem.GetComponent<FashionItem>() == null)
        {
            fashionItem.AddComponent<FashionItem>();
        }
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FashionItem, fashionItem, false);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FashionColorItem, fashionColorItem, false);
    }

    /// <summary>
    /// Parks the templates back under the panel, hidden, before destroying the pools so they are
    /// not destroyed with them.
    /// </summary>
    void DestroyPools()
    {
        if (fashionItem != null)
        {
            fashionItem.SetActive(false);
            fashionItem.transform.AttachTo(base.transform);
        }
        if (fashionColorItem != null)
        {
            fashionColorItem.SetActive(false);
            fashionColorItem.transform.AttachTo(base.transform);
        }
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_FashionItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_FashionColorItem);
    }

    /// <summary>
    /// Rebuilds the right-hand list for one tab. It keeps templates whose sex, class and camp
    /// limits suit the role and whose Type equals the tab, groups them by base ID, then selects an
    /// entry. The panel hides itself when the template table is absent or nothing matches.
    /// </summary>
    void RefreshFashionItems(FashionType type)
    {
        // ClearItems also parks the effects, so they are not pooled along with the old entries.
        ClearItems();

        FashionMainTpl[] allDatas = TemplateManager.GetTemplateData<FashionMainData>().data;
        if (allDatas == null)
        {
            LogSystem.LogError("FashionMain.xml Or FashionMain.Asset is Missing");
            HideSelf();
            return;
        }
        List<string> fashionItemIDs = new List<string>();
        for (int i = 0; i < allDatas.Length; i++)
        {
            if (ObjectManager.mRole.CheckFashionIsSuit(allDatas[i].SexLimit, allDatas[i].ClassLimit, allDatas[i].CampLimit)
                && allDatas[i].Type == (int)type)
            {
                fashionItemIDs.Add(allDatas[i].ConfigID);
            }
        }
        // The grid constraint is ceil(count / 3) capped at 3: 2 fashions give 1, 4 give 2, 7 give
        // 3, and 10 also give 3.
        int colCount = Mathf.CeilToInt(fashionItemIDs.Count / 3.0f);
        colCount = colCount > 2 ? 3 : colCount;
        fashionItemParent.GetComponent<GridLayoutGroup>().constraintCount = colCount;
        for (int i = 0; i < fashionItemIDs.Count; i++)
        {
            // Config ID layout: the first seven characters are the base ID and the eighth is the
            // color digit, parsed with 0 as the fallback. Two IDs that differ only in the last
            // character share one entry and add a color to it.
            string itemId = fashionItemIDs[i].Substring(0, 7);
            int itemColor = UtilTools.IntParse(fashionItemIDs[i].Substring(7, 1), 0);
            if (!dicFashionItems.ContainsKey(itemId))
            {
                FashionItem item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FashionItem).GetComponent<FashionItem>();
                // Each new entry gets a back reference to the panel and is opened with its base ID
                // and the first color digit seen for it.
                item.fashionPanel = this;
                item.Init();
                item.Open(new FashionInfo(itemId, itemColor));
                item.transform.AttachTo(fashionItemParent);
                dicFashionItems.Add(itemId, item);
                dicFashionItemColors.Add(itemId, new List<int>() { itemColor });
            }
            else
            {
                // Later IDs with the same base only append their color digit, in template order.
                dicFashionItemColors[itemId].Add(itemColor);
            }
        }
        // Checked after the loop, so with no matches the panel hides with the list left empty by
        // ClearItems.
        if (fashionItemIDs.Count <= 0)
        {
            HideSelf();
            return;
        }
        string startSelectBaseID = string.Empty;

        // On a tab switch, OnClickSlot has already cleared curSelectBaseID, so the first matching
        // fashion gets selected.
        if (string.IsNullOrEmpty(curSelectBaseID))
        {
            startSelectBaseID = fashionItemIDs[0].Substring(0, 7);
        }
        else
        {
            startSelectBaseID = curSelectBaseID;
        }
        // Forced, so the selection is reapplied even when the base ID did not change.
        OnSelectFashion(startSelectBaseID, true);
    }

    /// <summary>
    /// Fills the detail area for curSelectBaseID plus curSelectColor: properties for the current
    /// star, the star row, the cost icon, and which of the equip, unload, unlock, upgrade and
    /// function buttons show. Nothing changes when no template matches the pair.
    /// </summary>
    void RefreshBaseInfoPart()
    {
        FashionMainTpl data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
        if (data != null)
        {
            // fashionData is the role's currently worn fashion of this type. fashionUnLockData is
            // this config's unlock record and carries its star count.
            FashionRecordItem fashionData = ObjectManager.mRole.fashionRecordData.GetInfoByType((FashionType)data.Type);
            FashionRecordItem fashionUnLockData = ObjectManager.mRole.fashionUnLockRecordData.GetInfoByType(data.ConfigID);
            // Templates for the current star and for star + 1. When no template exists for the
            // next star, the property gain and the upgrade cost text are skipped.
            FashionStarTpl fashionStarData = TemplateManager.GetTemplateData<FashionStarData>().GetFashionTpl(data.ConfigID, fashionUnLockData.star);
            FashionStarTpl fashionNextStarData = TemplateManager.GetTemplateData<FashionStarData>().GetFashionTpl(data.ConfigID, fashionUnLockData.star + 1);

            // Blanks all six property rows first, so rows from a fashion with more properties do
            // not linger.
            for (int i = 0; i < 6; i++)
            {
                Text propDescText = gameObject.FindChild<Text>("PropLine" + (i + 1));
                Text propValueText = gameObject.FindChild<Text>("CurProp" + (i + 1));
                if (propDescText != null)
                {
                    propDescText.text = string.Empty;
                }
                if (propValueText != null)
                {
                    propValueText.text = string.Empty;
                }
            }

            // Active means the config is unlocked in the role's unlock record. This decides
            // between the upgrade/equip layout and the unlock layout.
            bool active = ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(data.ConfigID);
            if (fashionStarData != null)
            {
                PropPackNew fashionPack = PropManager.GetFashionPropPack(int.Parse(fashionStarData.Package));
                Dictionary<string, float> guessDict = fashionPack.GetPropsList();
                PropPackNew fashionNextPack = null;
                Dictionary<string, float> guessNextDict = null;
                if (fashionNextStarData != null)
                {
                    fashionNextPack = PropManager.GetFashionPropPack(int.Parse(fashionNextStarData.Package));
                    guessNextDict = fashionNextPack.GetPropsList();
                }

                // Zero-valued properties are skipped and do not use up a row, and at most six rows
                // are filled.
                int count = 0;
                foreach (KeyValuePair<string, float> item in guessDict)
                {
                    if (count >= 6)
                    {
                        break;
                    }
                    if (item.Value == 0)
                    {
                        continue;
                    }
                    Text propDescText = gameObject.FindChild<Text>("PropLine" + (count + 1));
                    Text propValueText = gameObject.FindChild<Text>("CurProp" + (count + 1));
                    propDescText.text = string.Empty;
                    propValueText.text = string.Empty;
                    if (propDescText != null)
                    {
                        propDescText.text = TextManager.GetString(item.Key);
                    }
                    if (propValueText != null)
                    {
                        // Keys containing Rate get a percent sign. For an active fashion with a
                        // next star, a row shows the current value plus the gain in green; for
                        // example, 10 now and 15 next shows 10 (+5).
                        bool bSpecial = item.Key.LastIndexOf("Rate") > -1;
                        string strSpecial = bSpecial ? "%" : string.Empty;
                        if (guessNextDict != null && guessNextDict.ContainsKey(item.Key) && active)
                        {
                            propValueText.text = string.Format(item.Value.ToString() + "{0} (+<color=green>{1}{2}</color>)", strSpecial, guessNextDict[item.Key] - item.Value, strSpecial);
                        }
                        else
                        {
                            propValueText.text = string.Format(item.Value.ToString() + "{0}", strSpecial);
                        }
                    }
                    count++;
                }
            }
            if (active)
            {
                starObj.SetActive(true);
                // Objects star0 to star4 are lit for indices below the star count, so 3 stars
                // lights star0, star1 and star2.
                for (int i = 0; i < 5; i++)
                {
                    GameObject starItem = gameObject.FindChild("star" + i);
                    if (starItem != null)
                    {
                        starItem.SetActive(i < fashionUnLockData.star ? true : false);
                    }
                }

                string needUpgradeItems = string.Empty;
                if (fashionNextStarData != null)
                {
                    // UpgradeItems is a single itemId:count pair. With exactly two parts the loop
                    // body runs once, comparing the bag count of the item with the required count.
                    string[] consIds = fashionNextStarData.UpgradeItems.Split(new char[] { ':' });
                    if (consIds != null && consIds.Length == 2)
                    {
                        for (int i = 0; i < consIds.Length; i += 2)
                        {
                            int consCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(consIds[0]);
                            ItemInfo itemInfo = UtilsProp.GetItemInfo(consIds[0], 0);
                            needUpgradeItems += string.Format(TextManager.GetUIString("FashionPanel_UnLockTip1"),
                                ObjectManager.mRole.GetColorName(itemInfo),
                                UtilTools.BuildConsumeString(consCount, UtilTools.IntParse(consIds[1], 0))) + "\n";
                                needUpgradeItems.Replace("\n", "\\n");
                        }
                    }
                }

                BindText(textUnLockDesc2, needUpgradeItems);
                btnUnLock.gameObject.SetActive(false);

                // Below five stars the upgrade tip, button and next-star cost show. At five stars
                // the max-star tip replaces them and the cost icon is hidden.
                if (fashionUnLockData.star < 5)
                {
                    BindText(textUnLockDesc1, string.Format(TextManager.GetUIString("FashionPanel_UpgradeStarTip2"), TextManager.GetNameString(data.ConfigID)));
                    btnUpgradeStar.gameObject.SetActive(true);
                    maxStarObj.SetActive(false);
                    RefreshCostItem(false, fashionNextStarData);
                }
                else
                {
                    maxStarObj.SetActive(true);
                    BindText(textUnLockDesc1, string.Empty);
                    btnUpgradeStar.gameObject.SetActive(false);
                    RefreshCostItem(true);
                }
                // The worn record ID is compared with the base ID plus the color digit. Only on a
                // match does btnFunc become an unload button in place of equip.
                if (fashionData.Values.IsValid() && !string.IsNullOrEmpty(fashionData.id)
                    && fashionData.id == curSelectBaseID + curSelectColor)
                {
                    btnEquip.gameObject.SetActive(false);
                    btnFunc.gameObject.SetActive(true);
                    BindText(textFuncBtn, TextManager.GetUIString("FashionPanel_UnLoad"));
                    BindButton(btnFunc, OnClickUnloadBtn, UIBase.ButtonAniType.shake, true, 1);
                }
                else
                {
                    btnEquip.gameObject.SetActive(true);
                    btnFunc.gameObject.SetActive(false);
                }
            }
            else
            {
                // Locked fashion: the stars and the upgrade button are hidden, and the unlock
                // section explains how to get it.
                maxStarObj.SetActive(false);
                btnUpgradeStar.gameObject.SetActive(false);
                starObj.SetActive(false);
                UnLockPart.SetActive(true);
                btnEquip.gameObject.SetActive(false);
                BindText(textUnLockDesc1, string.Format(TextManager.GetUIString("FashionPanel_UnLockTip2"), TextManager.GetNameString(data.ConfigID)));
                RefreshCostItem(false);
                string getWayDesc = string.Empty;
                // UnlockItems is a comma-separated list of itemId:count pairs.
                string[] consIds = data.UnlockItems.Split(new char[] { ',' });
                // Without an OutputDesc, every required item is listed with its owned and needed
                // counts, and the unlock button opens the buy sub-panel.
                if (string.IsNullOrEmpty(data.OutputDesc))
                {
                    for (int i = 0; i < consIds.Length; i++)
                    {
                        string[] item = consIds[i].Split(new char[] { ':' });
                        int consCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(item[0]);
                        ItemInfo itemInfo = UtilsProp.GetItemInfo(item[0], 0);
                        getWayDesc += string.Format(TextManager.GetUIString("FashionPanel_UnLockTip1"),
                            ObjectManager.mRole.GetColorName(itemInfo),
                            UtilTools.BuildConsumeString(consCount, UtilTools.IntParse(item[1], 0))) + "\n";
                            getWayDesc.Replace("\n", "\\n");
                    }
                    btnUnLock.gameObject.SetActive(true);
                    btnFunc.gameObject.SetActive(false);
                }
                else
                {
                    bool showOutPut = false;
                    btnUnLock.gameObject.SetActive(false);
                    btnFunc.gameObject.SetActive(true);
                    // With an OutputDesc, only the first required item is checked. Owning enough
                    // turns btnFunc into an activate button; otherwise, or when UnlockItems is
                    // empty, the output description is shown.
                    if (!string.IsNullOrEmpty(consIds[0]))
                    {
                        string[] item = consIds[0].Split(new char[] { ':' });
                        int consCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(item[0]);
                        ItemInfo itemInfo = UtilsProp.GetItemInfo(item[0], 0);
                        if (consCount >= UtilTools.IntParse(item[1], 0))
                        {
                            getWayDesc = string.Format(TextManager.GetUIString("FashionPanel_UnLockTip4"), ObjectManager.mRole.GetColorName(itemInfo));
                            BindText(textFuncBtn, TextManager.GetUIString("FashionPanel_Acitive"));
                            BindButton(btnFunc, () =>
                            {
                                // The second colon-separated part of UnlockFee is the copper
                                // amount. The unlock request is sent only when HaveEnoughMoney
                                // passes, or when there is no fee.
                                if (!string.IsNullOrEmpty(data.UnlockFee))
                                {
                                    string[] unlockMoneyItem = data.UnlockFee.Split(new char[] { ':' });
                                    if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, UtilTools.IntParse(unlockMoneyItem[1], 0), true))
                                    {
                                        return;
                                    }
                                }
                                MessageHandler.OnLogicUnLockFashion(data.ConfigID);
                            }, UIBase.ButtonAniType.shake);
                            showOutPut = false;
                        }
                        else
                        {
                            showOutPut = true;
                        }
                    }
                    else
                    {
                        showOutPut = true;
                    }

                    if (showOutPut)
                    {
                        // OutputDesc is kind:text. Kind 0 links to the VIP shop tab, kind 1 opens
                        // the weekly cycle award panel and hides this one, and kind 2 only shows
                        // the text with btnFunc hidden. An unparseable kind parses as 0, and any
                        // other kind leaves getWayDesc empty.
                        string[] outputDesc = data.OutputDesc.Split(new char[] { ':' });
                        switch (UtilTools.IntParse(outputDesc[0], 0))
                        {
                            case 0:
                                {
                                    btnFunc.gameObject.SetActive(true);
                                    getWayDesc = string.Format(TextManager.GetUIString("FashionPanel_GetWay0"), outputDesc[1]);
                                    BindText(textFuncBtn, TextManager.GetUIString("FashionPanel_VIP"));
                                    BindButton(btnFunc, () =>
                                    {
                                        UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { ShopPanelTab.VIP });
                                    }, UIBase.ButtonAniType.shake);
                                }
                                break;
                            case 1:
                                {
                                    btnFunc.gameObject.SetActive(true);
                                    getWayDesc = string.Format(TextManager.GetUIString("FashionPanel_GetWay1"), outputDesc[1]);
                                    BindText(textFuncBtn, TextManager.GetUIString("FashionPanel_Weekly"));
                                    BindButton(btnFunc, () =>
                                    {
                                        UIManager.CreatePanel<SevenDayAwardPanel>(true, new object[] { SevenDayAwardPanel.SubPanelType.CycleAward });
                                        HideSelf(true);
                                    }, UIBase.ButtonAniType.shake);
                                }
                                break;
                            case 2:
                                {
                                    getWayDesc = string.Format(TextManager.GetUIString("FashionPanel_GetWay2"), outputDesc[1]);
                                    btnFunc.gameObject.SetActive(false);
                                }
                                break;
                        }
                    }
                }

                BindText(textUnLockDesc2, getWayDesc);
            }
            // Name and description come from the config ID; the description key is the ID followed
            // by Desc.
            BindText(textDesc, TextManager.GetUIString(data.ConfigID + "Desc"));
            BindText(textName, TextManager.GetNameString(data.ConfigID));
        }
    }

    /// <summary>
    /// Makes the color row hold one button per color, then sets each button's lock marker, tint,
    /// red point and click handler for curSelectBaseID. Extra buttons are popped from the pool, and
    /// surplus ones are pushed back.
    /// </summary>
    void RefreshColorItems(List<int> colors)
    {
        GameObject obj = null;
        // For example, 1 child and 3 colors gives diff 2, so two buttons are popped; 3 children
        // and 1 color gives diff -2.
        int diff = colors.Count - colorItemParent.childCount;
        if (diff > 0)
        {
            for (int i = 0; i < diff; ++i)
            {
                obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FashionColorItem);
                obj.transform.AttachTo(colorItemParent);
                obj.SetActive(false);
            }
        }
        else if (diff < 0)
        {
            // Surplus buttons are taken from the front of the row, from index |diff| - 1 down to
            // 0.
            for (int i = Mathf.Abs(diff) - 1; i >= 0; --i)
            {
                obj = colorItemParent.GetChild(i).gameObject;
                obj.SetActive(false);
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FashionColorItem, obj);
            }
        }

        // colors[i] is read for each child, so after the adjustment above the row is expected to
        // match the list length.
        for (int i = 0; i < colorItemParent.childCount; ++i)
        {
            int index = i;
            // The lock marker shows when the base ID plus that color digit is not yet active.
            colorItemParent.GetChild(i).FindChild("Lock").gameObject.SetActive(!ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(curSelectBaseID + colors[i]));
            colorItemParent.GetChild(i).GetComponent<Image>().color = ObjectManager.mRole.GetFashionColor(colors[i]);
            colorItemParent.GetChild(i).FindChild("RedPoint").gameObject.SetActive(CheckShowRedpoint(curSelectBaseID + index));

            // index is a per-iteration copy, so each handler selects its own position rather than
            // the loop's final value.
            BindButton(colorItemParent.GetChild(i).GetComponent<Button>(), () => OnSelectColor(index), UIBase.ButtonAniType.shake);
        }
    }

    /// <summary>
    /// Parks the effects on the panel first, so they are not pushed into the pool along with the
    /// entries they were attached to. It then returns every entry and empties both dictionaries.
    /// </summary>
    void ClearItems()
    {
        ResetEff();
        if (dicFashionItems != null)
        {
            var itemEnum = dicFashionItems.GetEnumerator();
            while (itemEnum.MoveNext())
            {
                var item = itemEnum.Current;
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FashionItem, item.Value.gameObject);
            }
            dicFashionItems.Clear();
        }
        if (dicFashionItemColors != null)
        {
            dicFashionItemColors.Clear();
        }
    }

    /// <summary>
    /// Type 0 is the unlock effect and any other value is the equip effect. Each is instantiated
    /// once through a load callback; after that it is reattached to the target, with its depth set
    /// one above UIFlag so it draws over the entry.
    /// </summary>
    void ShowEff(Transform trans, int type)
    {
        if (type == 0)
        {
            if (unLockEff == null)
            {
                UtilTools.InstantiateUIEffect(trans, "EUI_Fashion01", Vector3.one, Vector3.zero, UIFlag + 1, (go) =>
                {
                    if (go != null)
                    {
                        unLockEff = go;
                        unLockEff.SetActive(true);
                    }
                });
            }
            else
            {
                unLockEff.transform.AttachTo(trans);
                unLockEff.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag + 1;
                unLockEff.SetActive(true);
            }
        }
        else
        {
            if (equipEff == null)
            {
                UtilTools.InstantiateUIEffect(trans, "EUI_Fashion02", Vector3.one, Vector3.zero, UIFlag + 1, (go) =>
                {
                    if (go != null)
                    {
                        equipEff = go;
                        equipEff.SetActive(true);
                    }
                });
            }
            else
            {
                equipEff.transform.AttachTo(trans);
                equipEff.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag + 1;
                equipEff.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Moves both effects back under the panel and hides them. It runs before list entries are
    /// pooled and on hide.
    /// </summary>
    void ResetEff()
    {
        if (equipEff != null)
        {
            equipEff.transform.AttachTo(base.transform);
            equipEff.gameObject.SetActive(false);
        }
        if (unLockEff != null)
        {
            unLockEff.transform.AttachTo(base.transform);
            unLockEff.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With active set to true this only hides the icon. Otherwise it shows the first unlock item
    /// of the selected template, or the upgrade item of starDataTpl when one is given, and marks it
    /// enough when the bag count reaches the required count.
    /// </summary>
    void RefreshCostItem(bool active, FashionStarTpl starDataTpl = null)
    {
        if (active)
        {
            if (costItem != null)
            {
                costItem.gameObject.SetActive(false);
            }
        }
        else
        {
            FashionMainTpl data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
            if (data == null || string.IsNullOrEmpty(data.UnlockItems))
            {
                if (costItem != null)
                {
                    costItem.gameObject.SetActive(false);
                }
                return;
            }
            // The icon shows the first "itemId:count" pair of the comma-separated list.
            string[] consIds = data.UnlockItems.Split(new char[] { ',' })[0].Split(new char[] { ':' });
            // An upgrade template replaces the unlock cost; its UpgradeItems is a single
            // itemId:count pair.
            if (starDataTpl != null)
            {
                consIds = starDataTpl.UpgradeItems.Split(new char[] { ':' });
            }
            ItemInfo itemInfo = UtilsProp.GetItemInfo(consIds[0], 0);
            // Created on first use at 70% scale and reused after that; OnClose recycles it.
            if (costItem == null)
            {
                costItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                costItem.transform.AttachTo(costItemParent);
                costItem.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
            // Without item info the icon keeps its previous content.
            if (itemInfo == null)
            {
                return;
            }
            // For example, 3 owned and 5 required gives bEnough false.
            int consCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(consIds[0]);
            NormalItem.NormalItemParam costParam = new NormalItem.NormalItemParam()
            {
                itemInfo = itemInfo,
                showLink=true,
                bEnough = consCount >= UtilTools.IntParse(consIds[1], 0)
            };
            costItem.Open(costParam);
        }
    }

    /// <summary>
    /// Weapon fashions need a weapon to be equipped. The request carries the base ID plus the color
    /// digit, which rebuilds the full config ID.
    /// </summary>
    void OnClickEquipBtn()
    {
        if (curSelectType == FashionType.FASHION_TYPE_WEAPON)
        {
            string weaponId = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("Weapon", ref weaponId);
            if (string.IsNullOrEmpty(weaponId))
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("FashionPanel_UnLockTipNoWeapon"));
                return;
            }
        }
        if (!string.IsNullOrEmpty(curSelectBaseID))
        {
            MessageHandler.OnLogicEquipFashion(curSelectBaseID + curSelectColor);
        }
        else
        {
            SystemText.ShowNoneSystemText("FashionPanel_Tip2");
        }
    }

    /// <summary>
    /// Sends the unload request for the selected config; the panel updates when the fashion record
    /// callback fires.
    /// </summary>
    void OnClickUnloadBtn()
    {
        if (!string.IsNullOrEmpty(curSelectBaseID))
        {
            MessageHandler.OnLogicUnloadFashion(curSelectBaseID + curSelectColor);
        }
    }

    /// <summary>
    /// Opens the buy sub-panel for the selected fashion.
    /// </summary>
    void OnClickGetBtn()
    {
        OpenSubUI();
    }

    /// <summary>
    /// Sends the star upgrade request. The unlock record's UPDATE callback then refreshes the
    /// details and plays the equip effect.
    /// </summary>
    void OnClickUpgradeStar()
    {
        if (!string.IsNullOrEmpty(curSelectBaseID))
        {
            MessageHandler.OnLogicFashionUpgradeStar(curSelectBaseID + curSelectColor);
        }
    }

    /// <summary>
    /// Switches tabs only when the type changes. It deselects the old entry, moves the selection
    /// marker under the chosen button, clears the selection, rebuilds the list, and then reapplies
    /// red points to the new entries.
    /// </summary>
    void OnClickSlot(FashionType type)
    {
        if (curSelectType != type)
        {
            if (dicFashionItems.ContainsKey(curSelectBaseID))
            {
                dicFashionItems[curSelectBaseID].SetSelected(false);
            }
            switch (type)
            {
                case FashionType.FASHION_TYPE_WEAPON:
                    {
                        selectGo.AttachTo(btnWeapon.transform);
                    }
                    break;
                case FashionType.FASHION_TYPE_CLOTH:
                    {
                        selectGo.AttachTo(btnCloth.transform);
                    }
                    break;
            }
            // First sibling, so the marker draws behind the button's other children.
            selectGo.SetAsFirstSibling();
            // Must be cleared before RefreshFashionItems, which then picks the first fashion of
            // the new tab.
            curSelectBaseID = string.Empty;
            curSelectType = type;
            RefreshFashionItems(type);
            RefreshDicItemRPState();
        }
    }

    /// <summary>
    /// index is a position in the color list, not the color digit. The guard compares digits, so
    /// clicking the already selected color does nothing unless bRefresh is set. On a change it
    /// moves the Selected marker, previews the model and refreshes the details.
    /// </summary>
    void OnSelectColor(int index, bool bRefresh = false)
    {
        // CheckDicNull returns true when the selection exists, so this returns early when nothing
        // valid is selected.
        if (!CheckDicNull(curSelectBaseID))
        {
            return;
        }
        if (curSelectColor != dicFashionItemColors[curSelectBaseID][index] || bRefresh)
        {
            for (int i = 0; i < colorItemParent.childCount; i++)
            {
                colorItemParent.GetChild(i).FindChild("Selected").gameObject.SetActive(i == index);
            }
            curSelectColor = dicFashionItemColors[curSelectBaseID][index];
            RefreshModel(true);
            RefreshBaseInfoPart();
        }
    }

    /// <summary>
    /// Public entry for selecting a list entry by base ID. It swaps the highlighted entry, rebuilds
    /// the color row and force-selects index 0, so a newly chosen fashion always starts on its
    /// first color.
    /// </summary>
    public void OnSelectFashion(string baseID, bool bRefresh = false)
    {
        if (curSelectBaseID != baseID || bRefresh)
        {
            // Unknown base IDs are ignored and leave the current selection as it was.
            if (!CheckDicNull(baseID))
            {
                return;
            }
            if (dicFashionItems.ContainsKey(curSelectBaseID))
            {
                dicFashionItems[curSelectBaseID].SetSelected(false);
            }
            dicFashionItems[baseID].SetSelected(true);
            curSelectBaseID = baseID;
            RefreshColorItems(dicFashionItemColors[curSelectBaseID]);
            OnSelectColor(0, true);
        }
    }


    /// <summary>
    /// Returns true when both dictionaries exist and contain the ID, or curSelectBaseID when the
    /// argument is null or empty. False means the selection cannot be used.
    /// </summary>
    bool CheckDicNull(string baseID)
    {
        string checkBaseID = string.IsNullOrEmpty(baseID) ? curSelectBaseID : baseID;

        if (dicFashionItems == null || dicFashionItemColors == null
            || !dicFashionItemColors.ContainsKey(checkBaseID) || !dicFashionItems.ContainsKey(checkBaseID))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// When no UI model exists, it builds one showing the selected template over the role's
    /// equipped parts. Later calls only reassemble parts: btnClick true previews the selection, and
    /// false shows what the role wears.
    /// </summary>
    void RefreshModel(bool btnClick)
    {
        if (uiModel == null)
        {
            CRoleObject role = ObjectManager.mRole;
            FashionMainTpl data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
            // bClick blocks a second load while the first is pending, so clicks during loading do
            // not create duplicate models.
            if (role != null && data != null && !bClick)
            {
                string charSet = GetModelStr(data);
                bClick = true;
                RoleModel roleModel = new RoleModel();
                roleModel.gender = role.sex;
                roleModel.modelId = role.mstrModel;
                roleModel.path = ResourceDefine.ObjectPath;

                // Stores this tab's preview. Non-empty slots 0 and 1 then override the role's
                // equipped weapon and cloth for the new model.
                selectIDs[(int)curSelectType] = charSet;
                if (string.IsNullOrEmpty(selectIDs[0]))
                {
                    role.mDataObject.QueryPropString("Weapon", ref roleModel.weapenModel);
                }
                else
                {
                    roleModel.weapenModel = selectIDs[0];
                }
                if (string.IsNullOrEmpty(selectIDs[1]))
                {
                    role.mDataObject.QueryPropString("Cloth", ref roleModel.clothModel);
                }
                else
                {
                    roleModel.clothModel = selectIDs[1];
                }
                // Captures the dictionary of this open. If the panel was hidden (null) or reopened
                // (new dictionary) by the time the model arrives, the model is destroyed instead
                // of used.
                Dictionary<int, GameObject> openEffDic = enchantEffDic;
                ModelUIFactory.CreateUIModel("RenderTextureModel", imageModelShow.gameObject, imageModelShow.gameObject,
                    roleModel, false, uiModel, (uInfo) =>
                    {
                        if (openEffDic == null || openEffDic != enchantEffDic)
                        {
                            ModelUIFactory.DestroryUIModel(uInfo);
                            return;
                        }
                        // bClick is cleared only for a kept load; for a discarded one it stays set
                        // until OnHide resets it.
                        bClick = false;
                        uiModel = uInfo;
                        // 附魔特效
                        string soulCloth = string.Empty;
                        // Enchant effects are applied from the role's SoulCloth and SoulWeapon
                        // values, and then the selected part is previewed on the new model.
                        role.mDataObject.QueryPropString("SoulCloth", ref soulCloth);
                        string soulWeapon = string.Empty;
                        role.mDataObject.QueryPropString("SoulWeapon", ref soulWeapon);
                        ShowSingleEnchantEff(soulCloth);
                        ShowEquipEnchantEff(soulWeapon);
                        RefreshPartModel(true);
                    });
            }
        }
        else
        {
            RefreshPartModel(btnClick);
        }
    }

    /// <summary>
    /// The parameter shadows the field. When it is true, the current tab's part is swapped to the
    /// selected template's model string. When it is false, data stays null, so charSet is empty and
    /// the parts come from the role's equipped properties. Head is assembled only when the tab is
    /// the head type.
    /// </summary>
    void RefreshPartModel(bool bClick)
    {
        FashionMainTpl data = null;
        if (bClick)
        {
            data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
            if (data == null)
            {
                return;
            }
        }
        string charSet = GetModelStr(data);
        // No model yet means the preview is dropped; the load callback in RefreshModel calls back
        // here once the model exists.
        if (uiModel == null || ObjectManager.mRole == null)
        {
            return;
        }
        // The descriptor is reused, so during a preview the parts not on the current tab keep
        // their last assembled IDs.
        if (assem == null)
        {
            assem = new ModelLoader.AssembleRoleForUI();
        }
        assem.sex = (EnumSex)ObjectManager.mRole.sex;
        assem.fbxObj = uiModel.oModel;
        ObjectManager.mRole.mDataObject.QueryPropString("Resource", ref assem.strModel);
        if (!bClick)
        {
            ObjectManager.mRole.mDataObject.QueryPropString("Weapon", ref assem.weaponId);
            ObjectManager.mRole.mDataObject.QueryPropString("Cloth", ref assem.clothId);
            ObjectManager.mRole.mDataObject.QueryPropString("Head", ref assem.headId);
        }
        switch (curSelectType)
        {
            case FashionType.FASHION_TYPE_WEAPON:
                {
                    if (bClick)
                    {
                        assem.weaponId = charSet;
                    }
                    else
                    {
                        ObjectManager.mRole.mDataObject.QueryPropString("Weapon", ref assem.weaponId);
                    }
                    ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Weapon);
                }
                break;
            case FashionType.FASHION_TYPE_CLOTH:
                {
                    if (bClick)
                    {
                        assem.clothId = charSet;
                    }
                    else
                    {
                        ObjectManager.mRole.mDataObject.QueryPropString("Cloth", ref assem.clothId);
                    }
                    ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Body);
                }
                break;
            case FashionType.FASHION_TYPE_HEAD:
                {
                    if (bClick)
                    {
                        assem.headId = charSet;
                    }
                    else
                    {
                        ObjectManager.mRole.mDataObject.QueryPropString("Head", ref assem.headId);
                    }
                    ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Head);
                }
                break;
        }
        // Effects are reloaded for weapon and body only.
        Dictionary<RehandlePart, string> roleModelDict = new Dictionary<RehandlePart, string>();
        roleModelDict.Add(RehandlePart.Weapon, assem.weaponId);
        roleModelDict.Add(RehandlePart.Body, assem.clothId);
        ModelLoader.LoadModelEffForUI(roleModelDict, uiModel);
    }

    /// <summary>
    /// Revert handler. It uses a fresh local descriptor, shadowing the field, filled entirely from
    /// the role's equipped parts, and reassembles weapon, body and head in that order.
    /// </summary>
    void RefreshAllPartModel()
    {
        CRoleObject mRole = ObjectManager.mRole;
        ModelLoader.AssembleRoleForUI assem = new ModelLoader.AssembleRoleForUI();
        assem.sex = (EnumSex)ObjectManager.mRole.sex;
        assem.fbxObj = uiModel.oModel;
        mRole.mDataObject.QueryPropString("Resource", ref assem.strModel);
        mRole.mDataObject.QueryPropString("Weapon", ref assem.weaponId);
        mRole.mDataObject.QueryPropString("Cloth", ref assem.clothId);
        mRole.mDataObject.QueryPropString("Head", ref assem.headId);
        ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Weapon);
        ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Body);
        ModelLoader.AssembleFashionModelForUI(assem, RehandlePart.Head);
    }


    /// <summary>
    /// Cloth enchant effect on both shoulder slots. It hides all non-Foot entries first, then
    /// reactivates a cached shoulder effect or starts a load whose callback stores the result in
    /// enchantEffDic. An empty effId or no model does nothing.
    /// </summary>
    public void ShowSingleEnchantEff(string effId)
    {
        if (uiModel == null || uiModel.oModel == null || string.IsNullOrEmpty(effId))
        {
            return;
        }
        CloseClothEnchantEff();
        bool loadByModel = false;
        if (enchantEffDic.ContainsKey((int)AttachmentPoint.Slot.LeftShoulders))
        {
            enchantEffDic[(int)AttachmentPoint.Slot.LeftShoulders].SetActive(true);
        }
        else
        {
            loadByModel = true;
            Instance.Get<EffectControl>().PlayAttachPointEffect(effId, uiModel.oModel.transform, AttachmentPoint.Slot.LeftShoulders, (o) =>
            {
                enchantEffDic[(int)AttachmentPoint.Slot.LeftShoulders] = o;
            });
        }

        if (enchantEffDic.ContainsKey((int)AttachmentPoint.Slot.RightShoulders))
        {
            enchantEffDic[(int)AttachmentPoint.Slot.RightShoulders].SetActive(true);
        }
        else
        {
            loadByModel = true;
            Instance.Get<EffectControl>().PlayAttachPointEffect(effId, uiModel.oModel.transform, AttachmentPoint.Slot.RightShoulders, (o) =>
            {
                enchantEffDic[(int)AttachmentPoint.Slot.RightShoulders] = o;
            });
        }
        // After a load has been started, the billboard components under the model are pointed at
        // the UI model's camera.
        if (loadByModel)
        {
            NcBillboard[] comp = uiModel.oModel.GetComponentsInChildren<NcBillboard>();
            for (int i = 0; i < comp.Length; i++)
            {
                comp[i].ResetCamera(uiModel.camera);
            }
        }
    }

    /// <summary>
    /// Runs when SoulCloth changes. It destroys and forgets every non-Foot effect, which belong to
    /// the old cloth enchant, then shows the new one. Keys are collected first because a Dictionary
    /// cannot be modified while it is being enumerated.
    /// </summary>
    void EnchantClothEffCallBack(IGameSceneObject sceneObject)
    {
        string soulCloth = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("SoulCloth", ref soulCloth);
        List<int> removeIndex = new List<int>();
        foreach (var item in enchantEffDic)
        {
            if (item.Key != (int)AttachmentPoint.Slot.Foot)
            {
                EffectControl.DestroyEffect(item.Value);
                removeIndex.Add(item.Key);
            }
        }
        for (int i = 0; i < removeIndex.Count; i++)
        {
            enchantEffDic.Remove(removeIndex[i]);
        }
        ShowSingleEnchantEff(soulCloth);
    }

    /// <summary>
    /// The weapon enchant lives in the Foot slot. It is played at Vector3.zero with the model
    /// transform passed, reusing a cached object when one exists.
    /// </summary>
    public void ShowEquipEnchantEff(string effId)
    {
        if (uiModel == null || uiModel.oModel == null || string.IsNullOrEmpty(effId))
        {
            return;
        }
        CloseEquipEnchantEff();
        bool loadByModel = false;
        if (enchantEffDic.ContainsKey((int)AttachmentPoint.Slot.Foot))
        {
            enchantEffDic[(int)AttachmentPoint.Slot.Foot].SetActive(true);
        }
        else
        {
            loadByModel = true;
            Instance.Get<EffectControl>().PlayPosEffect(effId, Vector3.zero, -1, (o) =>
            {
                enchantEffDic[(int)AttachmentPoint.Slot.Foot] = o;
            }, uiModel.oModel.transform);
        }
        if (loadByModel)
        {
            NcBillboard[] comp = uiModel.oModel.GetComponentsInChildren<NcBillboard>();
            for (int i = 0; i < comp.Length; i++)
            {
                comp[i].ResetCamera(uiModel.camera);
            }
        }
    }

    /// <summary>
    /// Hides every non-Foot entry, which are the cloth enchant effects; the weapon enchant in Foot
    /// is left alone.
    /// </summary>
    public void CloseClothEnchantEff()
    {
        foreach (var item in enchantEffDic)
        {
            if (item.Key != (int)AttachmentPoint.Slot.Foot)
            {
                item.Value.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides only the Foot entry; it stays cached so ShowEquipEnchantEff can reactivate it.
    /// </summary>
    public void CloseEquipEnchantEff()
    {
        if (enchantEffDic.ContainsKey((int)AttachmentPoint.Slot.Foot))
        {
            enchantEffDic[(int)AttachmentPoint.Slot.Foot].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when SoulWeapon changes. It destroys and removes the old Foot effect, so the new effId
    /// is loaded rather than the cached object being reactivated.
    /// </summary>
    void EnchantWeaponEffCallBack(IGameSceneObject sceneObject)
    {
        string soulWeapon = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("SoulWeapon", ref soulWeapon);

        if (enchantEffDic.ContainsKey((int)AttachmentPoint.Slot.Foot))
        {
            EffectControl.DestroyEffect(enchantEffDic[(int)AttachmentPoint.Slot.Foot]);
            enchantEffDic.Remove((int)AttachmentPoint.Slot.Foot);
        }
        ShowEquipEnchantEff(soulWeapon);
    }

    /// <summary>
    /// Keeps the UI model root active in step with this object's enable state.
    /// </summary>
    void OnEnable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the Win animator state on the model. OnFashionChange calls it when the worn cloth or
    /// weapon changes.
    /// </summary>
    void PlayRoleShow()
    {
        if (uiModel != null)
        {
            var anim = uiModel.oModel.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play("Win");
            }
        }

    }
    /// <summary>
    /// Appends to the fashion record callback list; the null check guards the list, not the
    /// callback.
    /// </summary>
    public void RegistFashionRecordCB(UserDelegate.OnCallBack callback)
    {
        if (fashionRecordCallBack != null)
        {
            fashionRecordCallBack.AppendCalls(callback);
        }
    }

    public void UnRegistFashionRecordCB(UserDelegate.OnCallBack callback)
    {
        if (fashionRecordCallBack != null)
        {
            fashionRecordCallBack.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// Same pattern as above, for the unlock record callback list.
    /// </summary>
    public void RegistFashionUnLockRecordCB(UserDelegate.OnCallBack callback)
    {
        if (fashionUnLockRecordCallBack != null)
        {
            fashionUnLockRecordCallBack.AppendCalls(callback);
        }
    }

    public void UnRegistFashionUnLockRecordCB(UserDelegate.OnCallBack callback)
    {
        if (fashionUnLockRecordCallBack != null)
        {
            fashionUnLockRecordCallBack.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// Subscribes to the role: enchant properties, fashion and unlock records, worn cloth and
    /// weapon, three currencies and bag changes. Each subscription has a matching removal in
    /// UnRegistCallBack, which OnHide calls. Nothing is subscribed when there is no role.
    /// </summary>
    void RegistCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        BindPropManager.BindProp(ObjectManager.mRole, "SoulCloth", EnchantClothEffCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "SoulWeapon", EnchantWeaponEffCallBack);
        ObjectManager.mRole.fashionRecordData.RegistCallback(OnFashionRecordChange);
        ObjectManager.mRole.fashionUnLockRecordData.RegistCallback(OnFashionUnLockRecordChange);
        BindPropManager.BindProp(ObjectManager.mRole, "Cloth", OnFashionChange, false);
        BindPropManager.BindProp(ObjectManager.mRole, "Weapon", OnFashionChange, false);
        // 注册金币回调
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback, true);
        // CAPITAL_Gold is routed to OnSilverCallback, which writes textMoney; CAPITAL_TRADE_SILVER
        // writes textSliver.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback, true);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }

    /// <summary>
    /// The worn cloth or weapon changed: plays the win pose and shows the equipped look through
    /// RefreshModel(false).
    /// </summary>
    void OnFashionChange(IGameSceneObject obj)
    {
        PlayRoleShow();
        RefreshModel(false);
    }

    /// <summary>
    /// Mirrors RegistCallBack, one removal per subscription, so callbacks stop reaching the panel
    /// once it is hidden.
    /// </summary>
    void UnRegistCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        BindPropManager.UnBindProp(ObjectManager.mRole, "SoulCloth", EnchantClothEffCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SoulWeapon", EnchantWeaponEffCallBack);
        ObjectManager.mRole.fashionRecordData.UnRegistCallback(OnFashionRecordChange);
        ObjectManager.mRole.fashionUnLockRecordData.UnRegistCallback(OnFashionUnLockRecordChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Cloth", OnFashionChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Weapon", OnFashionChange);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }

    /// <summary>
    /// Reacts only when the changed record is the selected config or has an empty ID. It refreshes
    /// the details and every list entry, plays the equip effect on the selected entry when that
    /// entry was just worn, and rebuilds the color row. An empty ID also clears the selection and
    /// all color markers.
    /// </summary>
    void OnFashionRecordChange(RecordMode mode, int key, FashionRecordItem item)
    {
        if (item.id == curSelectBaseID + curSelectColor || string.IsNullOrEmpty(item.id))
        {
            RefreshBaseInfoPart();
            var enumerator = dicFashionItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var info = enumerator.Current;
                info.Value.Refresh();
            }
            if (item.id == curSelectBaseID + curSelectColor)
            {
                ShowEff(dicFashionItems[curSelectBaseID].transform, 1);
            }
            // Skipped when nothing is selected when the record changes.
            if (CheckDicNull(curSelectBaseID))
            {
                RefreshColorItems(dicFashionItemColors[curSelectBaseID]);
            }

            if (string.IsNullOrEmpty(item.id))
            {
                if (dicFashionItems.ContainsKey(curSelectBaseID))
                {
                    dicFashionItems[curSelectBaseID].SetSelected(false);
                }
                // A color of -1 matches no color digit, so the next OnSelectColor call for any
                // index counts as a change.
                curSelectBaseID = string.Empty;
                curSelectColor = -1;
                for (int i = 0; i < colorItemParent.childCount; ++i)
                {
                    colorItemParent.GetChild(i).FindChild("Selected").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// key is a config ID, and its first seven characters find the list entry. INSERT means a new
    /// unlock: it hides the buy sub-panel, plays the unlock effect on that entry and shows a
    /// success message with the fashion's name. UPDATE plays the equip effect on the selected
    /// entry.
    /// </summary>
    void OnFashionUnLockRecordChange(RecordMode mode, string key, FashionRecordItem item)
    {
        string itemId = key.Substring(0, 7);
        if (dicFashionItems.ContainsKey(itemId))
        {
            dicFashionItems[itemId].Refresh();
            if (curSelectBaseID == itemId)
            {
                RefreshColorItems(dicFashionItemColors[itemId]);
            }
        }
        // The details are refreshed whichever fashion changed.
        RefreshBaseInfoPart();
        if (mode == RecordMode.INSERT)
        {
            if (subFashionBuy != null && subFashionBuy.gameObject.activeSelf)
            {
                subFashionBuy.Hide();
            }
            ShowEff(dicFashionItems[itemId].transform, 0);
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("FashionPanel_UnLockSuccess"), TextManager.GetNameString(key)));
        }
        else if (mode == RecordMode.UPDATE)
        {
            ShowEff(dicFashionItems[curSelectBaseID].transform, 1);
        }
    }

    /// <summary>
    /// The three money callbacks write the raw value into their label with no formatting.
    /// </summary>
    void OnCopperCallback(long value)
    {
        textCoin.text = value.ToString();
    }

    void OnSilverCallback(long value)
    {
        textMoney.text = value.ToString();
    }

    void OnTradeSilverCallback(long value)
    {
        textSliver.text = value.ToString();
    }

    /// <summary>
    /// Only bag items whose ID starts with Item701 matter, and only while the selected fashion is
    /// still locked. In that case the cost icon and the owned counts in the details are refreshed.
    /// </summary>
    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        // The index is parsed with 0 as the fallback; a null result skips the refresh.
        PackDataViewBaseItem itme = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index, 0));
        if (itme != null && itme.itemInfo.strID.StartsWith("Item701"))
        {
            FashionMainTpl data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
            if (data != null && !ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(data.ConfigID))
            {
                RefreshCostItem(false);
                RefreshBaseInfoPart();
            }
        }
    }

    /// <summary>
    /// Adds SubFashionBuy to the GetPanel child on first use and reuses it afterwards. It opens the
    /// sub-panel with the selected template when one exists.
    /// </summary>
    public void OpenSubUI()
    {
        if (subFashionBuy == null)
        {
			subFashionBuy = gameObject.FindChild("GetPanel").AddComponent<SubFashionBuy>();
			subFashionBuy.fashionPanel = this;
			subFashionBuy.Init();
        }
        FashionMainTpl data = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curSelectBaseID, curSelectColor);
        if (data != null)
        {
            subFashionBuy.Open(data);
        }
    }

    /// <summary>
    /// Returns the template's model string. For templates with SexLimit 12, the sixth character is
    /// set to '1' when the role's sex is 1 and to '2' otherwise. Null data gives an empty string,
    /// which RefreshPartModel relies on when showing the equipped look.
    /// </summary>
    string GetModelStr(FashionMainTpl data)
    {
        if (data == null)
        {
            return string.Empty;
        }
        char[] charSet = data.Model.ToCharArray();
        if (data.SexLimit == 12)
        {
            charSet[5] = ObjectManager.mRole.sex == 1 ? '1' : '2';
        }
        return new string(charSet);
    }

    /// <summary>
    /// On devices of type NORMAL_IPHONE, registers both side roots under the key FashionPanel and
    /// applies the current rotation right away.
    /// </summary>
    void StartSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.NORMAL_IPHONE)
        {
            RectTransform[] left = new RectTransform[] { leftRoot };
            RectTransform[] right = new RectTransform[] { rightRoot };
            Instance.Get<SpecialScreen>().AddToScreenFitDic("FashionPanel", left, right);
            Instance.Get<SpecialScreen>().OnScreenRotate();
        }
    }

    /// <summary>
    /// Removes the FashionPanel entry on the same device type that added it.
    /// </summary>
    void EndSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.NORMAL_IPHONE)
        {
            Instance.Get<SpecialScreen>().ClearScreenFitDic("FashionPanel");
        }
    }
}
