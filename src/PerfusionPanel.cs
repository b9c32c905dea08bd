/*
 * Shows the soul stone fitted to one equipment slot and lets the player either feed other stones
 * into it for experience (perfusion) or, when the stone's template names an advance target,
 * upgrade it with a material and copper. OnOpen stores the slot index and calls
 * OnRefreshPerfusion, which reads the stone's template and shows either the upgrade view or the
 * perfusion view. In the perfusion view, curSelectedDic holds up to six picked stones, filled from
 * the scrolling bag list or by OnFastPerfuse. ShowSelectedPerfusion then redraws the slots, the
 * cost and a projected experience bar from it. Icons come from the NormalItem pool, are tracked in
 * fields and are recycled when replaced or on close.
 */
using Galletro.Client.Core.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PerfusionPanel : PanelLogic
{
    /// <summary>
    /// Number of perfusion slots. It also caps the size of curSelectedDic, both in the bag toggle
    /// and in OnFastPerfuse. ShowSelectedPerfusion indexes perfusionList in selection order, so the
    /// cap keeps that index inside the array.
    /// </summary>
    const int perfusionNum = 6;

    #region components

    private GameObject normalPanel;     //不可进一步强化的魂石
    private GameObject upgradePanel;    //可进一步强化的魂石

    /// <summary>
    /// Filled by FreshAllEnchanting on each perfusion refresh. Its order is both the order of rows
    /// in the bag scroll list and the order in which OnFastPerfuse takes stones.
    /// </summary>
    private List<PackDataViewBaseItem> allPerfusionBagList = null;  //所有可用于灌注的魂石
    /// <summary>
    /// Snapshot taken when the bag list opens. The back button restores curSelectedDic from it, so
    /// Back drops edits made in the list while Confirm keeps them.
    /// </summary>
    private Dictionary<string, PackDataViewBaseItem> lastSelectedDic;	//最近保存的选择列表
    /// <summary>
    /// Keyed by each bag item's uniqueId, so one stone cannot be picked twice.
    /// </summary>
    private Dictionary<string, PackDataViewBaseItem> curSelectedDic;	//正在选择的灌注魂石物品

    private List<NormalItem> curSelectedList = null;    //当前选中的魂石列表（icon信息）
    /// <summary>
    /// Indexed like allPerfusionBagList. An entry stays null until the scroll list fills that row,
    /// and the row recycle callback sets it back to null.
    /// </summary>
    private NormalItem[] bagItemList = null;    //所有魂石列表（icon信息）

    private NormalItem curNormalItem = null;    //当前魂石信息
    private NormalItem nextNormalItem = null;   //下级魂石信息

    private int selectedEquipIndex = 0; //当前装备
    private EnchantingInfo enchantingInfo = null;   //当前魂石信息
    private GameObject curItem;     //当前魂石
    private GameObject nextItem;    //下一级魂石

    private Button btnFastPerfuse;  //一键添加
    private Button btnPerfuse;      //灌注
    private Slider expSlider;       //经验
    private Text lblExp;            //经验数值
    private Text lblMoneyCost;      //灌注所需金钱数值
    private GameObject moneyPanel;  //灌注所需金钱

    private Image[] perfusionList;  //灌注列表

    #region selectPanel   //魂石升级

    private GameObject enchantObj;  //魂石界面
    private GameObject perfusionObj;    //灌注界面

    private LoopScrollRect perfusionBagRect;    //包裹里的灌注物品

    private GameObject enchantItem;     //魂石原料
    private Text lblMaterical;  //原料数值
    private Transform enchantPoint; //原料图标挂点
    private Button btnUpgrade;   //魂石升级

    private GameObject enchantCostItem;     //魂石升级原料prefab
    private GameObject enchantMax;      //最大等级提示

    #endregion

    private Button btnClosed;
    private Button btnConfirm;
    private Button btnBack;

    #endregion

    /// <summary>
    /// Level the bar animation starts from. OnPerfuse sets it to the stone's level before the
    /// request, and TweenSlider raises it one step per full sweep of the bar.
    /// </summary>
    int mLastLv = 1;
    public PerfusionPanel()
        : base("PerfusionPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Child lookups run once; every later method uses these fields without checking them.
        normalPanel = gameObject.FindChild("FirstPanel/NormalPanel");
        upgradePanel = gameObject.FindChild("FirstPanel/UpgradePanel");
        curItem = gameObject.FindChild("FirstPanel/CurItem");
        nextItem = gameObject.FindChild("FirstPanel/NextItem");

        btnFastPerfuse = gameObject.FindChild<Button>("FirstPanel/NormalPanel/fastPerfuseBtn");
        btnPerfuse = gameObject.FindChild<Button>("FirstPanel/NormalPanel/perfuseBtn");
        btnClosed = gameObject.FindChild<Button>("backBtn");
        btnConfirm = gameObject.FindChild<Button>("SelectPanel/ConfirmBtn");

        enchantObj = gameObject.FindChild("FirstPanel");
        perfusionObj = gameObject.FindChild("SelectPanel");
        perfusionBagRect = gameObject.FindChild<LoopScrollRect>("SelectPanel/Scroll View");
        expSlider = gameObject.FindChild<Slider>("FirstPanel/NormalPanel/Slider");
        lblExp = gameObject.FindChild<Text>("FirstPanel/NormalPanel/Slider/Exp");
        lblMoneyCost = gameObject.FindChild<Text>("FirstPanel/MoneyCost/Text");
        moneyPanel = gameObject.FindChild("FirstPanel/MoneyCost");
        btnBack = gameObject.FindChild<Button>("SelectPanel/backBtn");

        curSelectedList = new List<NormalItem>();
        curSelectedDic = new Dictionary<string, PackDataViewBaseItem>();
        perfusionList = new Image[perfusionNum];
        // Slots are found by the names Perfusion0 through Perfusion5. BindButtons runs after this
        // loop because it binds a button on each slot.
        for (int ii = 0; ii < perfusionNum; ++ii)
        {
            perfusionList[ii] = gameObject.FindChild<Image>(string.Format("FirstPanel/NormalPanel/Content/Perfusion{0}", ii));
        }

        lblMaterical = gameObject.FindChild<Text>("FirstPanel/UpgradePanel/MaterialItem/Text");
        enchantPoint = gameObject.FindChild<Transform>("FirstPanel/UpgradePanel/MaterialItem/ItemPoint");
        btnUpgrade = gameObject.FindChild<Button>("FirstPanel/UpgradePanel/UpgradeBtn");
        enchantItem = gameObject.FindChild("FirstPanel/UpgradePanel/MaterialItem");
        enchantMax = gameObject.FindChild("FirstPanel/MaxTip");

        //初始化兑换物品的预制体
        GameObject itemPrefab = gameObject.FindChild("SelectPanel/PerfusionItem");
        // Pool for bag rows. The loop scroll callbacks in OnClickSelect pop and push rows from it,
        // and OnClose destroys it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PerfusionItem, itemPrefab, false);

        // Keeps the upgrade cost label coloured against current copper as copper changes; see
        // OnCopperCallback.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback, true);
        BindButtons();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must be an int slot index. Every template and count lookup in the panel
        // reads this slot.
        selectedEquipIndex = (int)showParams[0];
        OnRefreshPerfusion();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // Teardown order: the bag rows are cleared before their pool is destroyed, and the pooled
        // icons go back to the NormalItem pool.
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        LoopScrollManager.Clear(perfusionBagRect);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PerfusionItem);

        //魂石主界面
        ClearBagList();
        ClearSelectedList();
        // The current, next and material icons are held in fields. Recycling them and nulling the
        // fields means the next open starts with no icon to recycle.
        if (curNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curNormalItem.gameObject);
            curNormalItem = null;
        }
        if (nextNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, nextNormalItem.gameObject);
            nextNormalItem = null;
        }
        if (enchantCostItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantCostItem);
            enchantCostItem = null;
        }

    }

    private void BindButtons()
    {
        // Every button here gets the shake animation and a 0.118 second cool time.
        BindButton(btnClosed, HideSelf, UIBase.ButtonAniType.shake, coolTime: 0.118f);
        BindButton(btnConfirm, () =>
        {
            // Confirm keeps curSelectedDic as edited in the bag list and redraws the slots from
            // it.
            enchantObj.SetActive(true);
            perfusionObj.SetActive(false);

            ShowSelectedPerfusion();
        }, UIBase.ButtonAniType.shake, coolTime: 0.118f);
        BindButton(btnFastPerfuse, OnFastPerfuse, UIBase.ButtonAniType.shake, coolTime: 0.118f);
        BindButton(btnPerfuse, OnPerfuse, UIBase.ButtonAniType.shake, coolTime: 0.118f);
        // Every slot opens the bag list in add mode; which slot was clicked does not change the
        // result.
        for (int ii = 0; ii < perfusionList.Length; ++ii)
        {
            BindButton(perfusionList[ii].transform.GetComponent<Button>(), () =>
            {
                OnClickSelect(true);
            }, UIBase.ButtonAniType.shake, coolTime: 0.118f);
        }

        BindButton(btnBack, () =>
        {
            // A copy, so edits made after Back cannot reach the snapshot.
            curSelectedDic = new Dictionary<string, PackDataViewBaseItem>(lastSelectedDic);
            enchantObj.SetActive(true);
            perfusionObj.SetActive(false);

            ShowSelectedPerfusion();

        }, UIBase.ButtonAniType.shake, coolTime: 0.118f);

        BindButton(btnUpgrade, () =>
        {
            // The upgrade request appears twice: once as the callback handed to HaveEnoughMoney,
            // and once as the direct send when that call returns true.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, enchantingInfo.iUpLevelCost, true, () =>
            {
                MessageHandler.OnLogicUpEnchant(selectedEquipIndex);
            }, true))
            {
                MessageHandler.OnLogicUpEnchant(selectedEquipIndex);
            }
        }, UIBase.ButtonAniType.shake, coolTime: 0.118f);
    }

    /// <summary>
    /// 显示当前或强化后的魂石icon和属性
    /// </summary>
    private void OnShowItem(GameObject obj, bool bNext, EnchantingInfo nextInfo = null)
    {
        // With bNext false, draws the current stone. With bNext true, takes the next stone from
        // iAdvanceSoul when it is set, otherwise from strUpItem; a non-null nextInfo overrides
        // both.
        Transform ItemPoint = obj.FindChild<Transform>("ItemPoint");
        Text textName = obj.FindChild<Text>("textName");
        Text textProperty = obj.FindChild<Text>("Prop");

        obj.SetActive(true);

        List<System.Object> enchantProps = new List<System.Object>();
        if (!bNext)
        {
            // The old icon is recycled before a new one is created, so repeated refreshes do not
            // pile up pooled items under the point.
            if (curNormalItem != null)
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curNormalItem.gameObject);
            curNormalItem = UIManager.CreateNormalItem(enchantingInfo, 1);
            curNormalItem.transform.AttachTo(ItemPoint);
            textName.text = ObjectManager.mRole.GetColorName(enchantingInfo);
            enchantProps = UtilsProp.GetEnchantBaseProperty(enchantingInfo);

        }
        else
        {
            EnchantingInfo nextEnchantInfo;
            // An advance target takes precedence over the next perfusion level.
            if (string.IsNullOrEmpty(enchantingInfo.iAdvanceSoul))
            {
                nextEnchantInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingInfo.strUpItem);
            }
            else
            {
                nextEnchantInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingInfo.iAdvanceSoul);
            }
            // ShowSelectedPerfusion passes the level that the projected experience reaches.
            if (nextInfo != null) nextEnchantInfo = nextInfo;
            if (nextEnchantInfo != null)
            {
                textName.text = ObjectManager.mRole.GetColorName(nextEnchantInfo);
                enchantProps = UtilsProp.GetEnchantBaseProperty(nextEnchantInfo);
                if (nextNormalItem != null)
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, nextNormalItem.gameObject);
                nextNormalItem = UIManager.CreateNormalItem(nextEnchantInfo, 1);
                nextNormalItem.transform.AttachTo(ItemPoint);
                enchantMax.gameObject.SetActive(false);
            }
            else
            {
                // When there is no next template and both ids are empty, the stone has no next
                // level at all: the bar is filled and labelled "max", and the perfusion panel
                // stays visible. When an id is set but its template is missing, the perfusion and
                // cost panels are hidden instead.
                if (string.IsNullOrEmpty(enchantingInfo.iAdvanceSoul)
                &&  string.IsNullOrEmpty(enchantingInfo.strUpItem))
				{
					expSlider.value = 1;
					lblExp.text = "max";
					moneyPanel.gameObject.SetActive(true);
					normalPanel.gameObject.SetActive(true);
				}
				else
                {
                    moneyPanel.gameObject.SetActive(false);
					normalPanel.gameObject.SetActive(false);
                }
				nextItem.gameObject.SetActive(false);
				enchantMax.gameObject.SetActive(true);
            }
        }
        // Only the first base property is shown.
        if (enchantProps != null && enchantProps.Count > 0)
        {
            BasePackInfo basePackInfo = enchantProps[0] as BasePackInfo;
            textProperty.text = UtilsProp.GetPropNameAndValue(basePackInfo);
        }
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    public void OnRefreshPerfusion(bool bTween = false)
    {
        // Any selection is dropped on every refresh, including refreshes that run after a
        // perfusion.
        curSelectedDic.Clear();

        // The stone's template id comes from the equipment slot index.
        string enchantingID = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(selectedEquipIndex);
        enchantingInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingID);
        OnShowItem(curItem, false);

        // A stone with an advance id gets the upgrade view, and a stone with only an up item gets
        // the perfusion view. If neither id is set, neither branch runs and both panels keep their
        // previous state.
        if (enchantingInfo != null && !string.IsNullOrEmpty(enchantingInfo.iAdvanceSoul))//可强化
        {
            upgradePanel.gameObject.SetActive(true);
            normalPanel.gameObject.SetActive(false);
            ShowUpgradeCost();
            OnShowItem(nextItem, true);
        }
        else if (!string.IsNullOrEmpty(enchantingInfo.strUpItem))  //魂石灌注
        {
            upgradePanel.gameObject.SetActive(false);
            normalPanel.gameObject.SetActive(true);

            // A null result (no enchanting items) becomes an empty list, so the Count checks in
            // OnClickSelect and OnFastPerfuse still work.
            allPerfusionBagList = FreshAllEnchanting() ?? new List<PackDataViewBaseItem>(); //获取所有可用灌注的魂石
            OnRefreshExp(bTween);   //刷新经验
            ShowSelectedPerfusion();    //显示灌注界面
        }
    }

    private void ShowUpgradeCost()
    {
        //移除原来显示
        if (enchantCostItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantCostItem);
            enchantCostItem = null;
        }
        enchantItem.SetActive(false);

        // iAdvanceItem is read as "itemId,count". Any other number of comma parts leaves the
        // material slot hidden. The label shows the owned count against the needed count.
        if (!string.IsNullOrEmpty(enchantingInfo.iAdvanceItem))
        {
            string[] strData = enchantingInfo.iAdvanceItem.Split(',');
            if (strData.Length == 2)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
                {
                    itemInfo = UtilsProp.GetItemInfo(strData[0], 0),
                    showTip = true
                };

                NormalItem tempItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                tempItem.Open(param);

                tempItem.transform.AttachTo(enchantPoint);

                enchantCostItem = tempItem.gameObject;
                lblMaterical.text = UtilTools.BuildConsumeString(ObjectManager.mRole.GetItemCountByItemId(strData[0]),
                       int.Parse(strData[1]));
                enchantItem.SetActive(true);
            }
        }
        // Ends by recolouring the cost label against current copper.
        OnCopperCallback(ObjectManager.mRole.moneyData.MCopper);
    }

    /// <summary>
    /// 刷新经验
    /// </summary>
    /// <param name="bTween">是否播放丝滑动画</param>
    private void OnRefreshExp(bool bTween = false)
    {
        // With bTween, the number is hidden and the bar animates. Otherwise the bar is count /
        // iUpAmount; for example 30 of 120 gives 0.25 and "30/120".
        int curEnchantingCount = Instance.Get<RoleEquipmentInfo>().GetEnchantingCountByIndex(selectedEquipIndex);
        if (bTween)
        {
            lblExp.gameObject.SetActive(false);
            TweenSlider();
        }
        else
        {
          if(expSlider != null)
              expSlider.value = (float)curEnchantingCount / (float)enchantingInfo.iUpAmount;
            lblExp.text = string.Format("{0}/{1}", curEnchantingCount, enchantingInfo.iUpAmount);
        }
    }

    private void TweenSlider()
    {
        //经验条的丝滑动画
        if(mLastLv < enchantingInfo.iLevel)
        {
            // While mLastLv is below the stone's level, each call fills the bar over 0.5 s, then
            // resets it to 0 and calls itself again; mLastLv rises at once. For example, mLastLv 3
            // and iLevel 5 give two full sweeps, then a final tween to count / iUpAmount.
            expSlider.DOValue(1, 0.5f).OnComplete(()=>
            {
                expSlider.value = 0;
                TweenSlider();
            });
            mLastLv++;
        }
        else
        {
            float value = (float)Instance.Get<RoleEquipmentInfo>().GetEnchantingCountByIndex(selectedEquipIndex) / (float)enchantingInfo.iUpAmount;
            expSlider.DOValue(value, 0.5f).OnComplete(() =>
            {
                lblExp.gameObject.SetActive(true);
                // After the final tween, the label comes back and the plain refresh sets the exact
                // value and text.
                OnRefreshExp();
            }) ;
        }
    }

    //点击物品选中
    private void OnClickSelect(bool bAdd)
    {
        // In add mode, the list refuses to open once the selection already covers the experience
        // needed. With bAdd false (clicking a filled slot), it always opens.
        if (!IsNeedMoreExp(curSelectedDic) && bAdd)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("EnchantPanel_Warning3"));
            return;
        }

        //左侧改为显示选择界面
        if (allPerfusionBagList.Count == 0)
        {
            // The warning is only shown; the empty list still opens.
            SystemText.ShowNoneSystemText(TextManager.GetUIString("EnchantPanel_Warning2"));
        }

        enchantObj.SetActive(false);
        perfusionObj.SetActive(true);

        LoopScrollManager.Clear(perfusionBagRect);

        lastSelectedDic = new Dictionary<string, PackDataViewBaseItem>(curSelectedDic);
        // A fresh icon array is sized to the current bag list each time the list opens.
        bagItemList = new NormalItem[allPerfusionBagList.Count];
        // Callbacks, in order: fill a row, recycle a row (its icon goes back to the NormalItem
        // pool and the row to the PerfusionItem pool), and create a row from the pool.
        LoopScrollManager.Start(perfusionBagRect, allPerfusionBagList.Count,
            FreshPerfuseBagCallBack,
            (Transform item, int index) =>
            {
                NormalItem normal_item = bagItemList[index];
                if (normal_item != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normal_item.gameObject);
                }
                bagItemList[index] = null;
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PerfusionItem, item.gameObject);
            },
            () =>
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PerfusionItem);
            });
    }

    private void FreshPerfuseBagCallBack(GameObject item, int index, bool bRefresh)
    {
        GameObject ImgSelect = item.FindChild("SelectedImage");
        Button Btn = item.FindChild<Button>("Btn");
        Text text_name = item.FindChild<Text>("textName");
        Transform itemPoint = item.FindChild<Transform>("ItemPoint");
        Text text_property = item.FindChild<Text>("Prop");

        // The row's icon is reused per index, so a row that is refreshed again does not take a
        // second icon from the pool.
        NormalItem normal_item = bagItemList[index];
        if (normal_item == null)
        {
            normal_item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);

            bagItemList[index] = normal_item;
        }

        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
        {
            itemInfo = allPerfusionBagList[index].itemInfo
        };
        normal_item.Open(param);
        normal_item.transform.AttachTo(itemPoint);
        text_name.text = ObjectManager.mRole.GetColorName(allPerfusionBagList[index].itemInfo);

        // The highlight is taken from curSelectedDic, so a row scrolled back into view shows its
        // current state.
        ImgSelect.SetActive(curSelectedDic.ContainsKey(allPerfusionBagList[index].uniqueId));

        EnchantingInfo info = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(allPerfusionBagList[index].itemInfo.strID);
        // The property line is shown only when the stone's template has a base package with at
        // least one entry.
        if (info != null && !string.IsNullOrEmpty(info.strBasePackage))
        {
            List<object> basePackList = UtilsProp.GetEnchantBaseProperty(info);
            if (basePackList != null && basePackList.Count > 0)
            {
                BasePackInfo basePackInfo = basePackList[0] as BasePackInfo;
                text_property.text = UtilsProp.GetPropNameAndValue(basePackInfo);
                text_property.gameObject.SetActive(true);
            }
            else
            {
                text_property.gameObject.SetActive(false);
            }
        }
        else
        {
            text_property.gameObject.SetActive(false);
        }
        
        BindButton(Btn, () =>
         {
             // The highlight state decides between remove and add, so the highlight and the
             // dictionary must stay in step.
             if (ImgSelect.activeSelf)
             {
                 if (curSelectedDic.ContainsKey(allPerfusionBagList[index].uniqueId))
                 {
                     curSelectedDic.Remove(allPerfusionBagList[index].uniqueId);
                 }
                 ImgSelect.SetActive(false);
             }
             else
             {
                 // A stone may be added while the total is still below the need and a slot is
                 // free. The stone that crosses the need is accepted, so the selection can overshoot it.
                 if (IsNeedMoreExp(curSelectedDic) && curSelectedDic.Count < perfusionNum)
                 {
                     curSelectedDic.Add(allPerfusionBagList[index].uniqueId, allPerfusionBagList[index]);
                     ImgSelect.SetActive(true);
                 }
                 else
                 {
                     SystemText.ShowNoneSystemText(TextManager.GetUIString("EnchantPanel_Warning3"));
                 }
             }
         }, UIBase.ButtonAniType.shake, coolTime: 0.118f);
    }

    private void OnFastPerfuse()
    {
        // Greedy fill in list order. For example, with 250 needed and stones worth 100, 100 and
        // 80, all three are taken (280) and the loop stops. It never takes more than six stones or
        // goes past the end of the list.
        curSelectedDic.Clear();
        int expNeed = GetPerfuseRefExp();
        int expAdded = 0;
        int index = 0;
        while (expAdded < expNeed)
        {
            if (index >= allPerfusionBagList.Count || curSelectedDic.Count >= perfusionNum)
                break;

            // Each bag item's itemInfo is cast to EnchantingInfo here to read its soul points.
            expAdded += ((EnchantingInfo)allPerfusionBagList[index].itemInfo).iSoulPoint;
            curSelectedDic.Add(allPerfusionBagList[index].uniqueId, allPerfusionBagList[index]);
            index++;
        }

        ShowSelectedPerfusion();
    }

    private int GetPerfuseRefExp()
    {
        // Adds the experience still missing on the current level to the full iUpAmount of each
        // following level. The walk stops at a level that has an advance id, at a missing template
        // or at the end of the chain. Example: 120 needed with 30 held gives 90; the next level
        // needs 200 and has no advance id, and the level after has one, so the result is 290.
        int nCurEnchantingCount = Instance.Get<RoleEquipmentInfo>().GetEnchantingCountByIndex(selectedEquipIndex);
        string next_id = enchantingInfo.strUpItem;

        int sum = enchantingInfo.iUpAmount - nCurEnchantingCount;

        // A stone with its own advance id counts only its current remainder.
        if (string.IsNullOrEmpty(enchantingInfo.iAdvanceSoul))
        {
            while (!string.IsNullOrEmpty(next_id))
            {
                EnchantingInfo tplNextEnchantInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(next_id);
                if (tplNextEnchantInfo == null || !string.IsNullOrEmpty(tplNextEnchantInfo.iAdvanceSoul))
                    break;
                //防死循环
                if (next_id == tplNextEnchantInfo.strUpItem)
                {
                    LogSystem.LogErrorFormat("config 'EnchantingData' dead loop(soul:{0})", next_id);
                    break;
                }
                next_id = tplNextEnchantInfo.strUpItem;
                sum += tplNextEnchantInfo.iUpAmount;
            }
        }
        return sum;
    }

    private bool IsNeedMoreExp(Dictionary<string, PackDataViewBaseItem> selectDic)
    {
        // Sums the picked stones' soul points against GetPerfuseRefExp. An empty selection sums to
        // 0, so the result is true whenever any experience is needed.
        int expSum = 0;
        foreach (var dic in selectDic)
        {
            expSum += ((EnchantingInfo)dic.Value.itemInfo).iSoulPoint;
        }
        return expSum < GetPerfuseRefExp();
    }

    private void ShowSelectedPerfusion()
    {
        // Rebuilds from curSelectedDic. Both bag-row icons and slot icons are recycled first.
        ClearBagList();
        ClearSelectedList();

        int expSum = 0;
        int nSelectedIndex = 0;
        foreach (var dic in curSelectedDic)
        {
            NormalItem normal_item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = dic.Value.itemInfo ,
                btnAction = () =>
                {
                    // Clicking a filled slot reopens the bag list without the add-mode limit.
                    OnClickSelect(false);
                }
            };

            normal_item.Open(param);
            normal_item.transform.AttachTo(perfusionList[nSelectedIndex].transform);
            // A slot's own Image is hidden under an icon; the loop below shows it again for each
            // empty slot.
            perfusionList[nSelectedIndex].enabled = false;
            curSelectedList.Add(normal_item);

            EnchantingInfo info = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(dic.Value.itemInfo.strID);
            if (info != null)
            {
                // A stone whose template is missing adds 0 to the projection.
                expSum += info.iSoulPoint;
            }
            nSelectedIndex++;
        }

        for (int ii = nSelectedIndex; ii < perfusionNum; ii++)
        {
            perfusionList[ii].enabled = true;
        }
        RefreshMoneyCost();
        // Projected total: experience already held plus the selection.
        int curExpSum = Instance.Get<RoleEquipmentInfo>().GetEnchantingCountByIndex(selectedEquipIndex) + expSum;

        EnchantingInfo enchanting = enchantingInfo;
        EnchantingInfo nextInfo = null;
        //防死循环
        while (curExpSum > enchanting.iUpAmount)
        {
            if (TemplateManager.GetTemplateData<EnchantingData>().HasTemplate(enchanting.strUpItem))
            {
                nextInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchanting.strUpItem);
                if (!string.IsNullOrEmpty(nextInfo.iAdvanceSoul) && string.IsNullOrEmpty(nextInfo.strUpItem))
                    break;
                curExpSum -= enchanting.iUpAmount;
                enchanting = nextInfo;
            }
            else
                break;
        }

        expSlider.value = (float)curExpSum / (float)enchanting.iUpAmount;
        lblExp.text = string.Format("{0}/{1}", curExpSum, enchanting.iUpAmount);
        OnShowItem(nextItem, true, nextInfo);
    }

    private void OnPerfuse()
    {
        // Stores the pre-perfusion level, so TweenSlider can sweep the bar once per level gained
        // after the refresh.
        mLastLv = enchantingInfo.iLevel;
        VarList args = VarList.GetVarList();
        if (curSelectedDic.Count > 0)
        {
            foreach (var dic in curSelectedDic)
            {
                args.AddString(dic.Value.uniqueId);
            }
            // Cost is the PerfuseCost config value (which must parse as an int) times the number
            // of stones; for example 50 × 3 = 150.
            int nCost = int.Parse(GameConfigManager.GetConfigDataById("PerfuseCost")) * curSelectedDic.Count;
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, nCost, true, () =>
            {
                MessageHandler.OnLogicPerfusion(selectedEquipIndex, args);
            }, true))
            {
                MessageHandler.OnLogicPerfusion(selectedEquipIndex, args);
            }
        }
        else
        {
            // An empty selection only shows a tip, and no request is sent.
            SystemText.ShowNoneSystemText(TextManager.GetUIString("EnchantPanel_Tip1"));
        }
    }

    public List<PackDataViewBaseItem> FreshAllEnchanting()
    {
        // Returns null when the role has no enchanting items; OnRefreshPerfusion swaps that for an
        // empty list.
        Dictionary<string, PackDataViewBaseItem> allEnchantItems = ObjectManager.mRole.GetCertainKindOfItems(ItemInfoType.Enchanting);
        if (allEnchantItems == null) return null;

        Dictionary<int, List<PackDataViewBaseItem>> mSuitEnchantDic = new Dictionary<int, List<PackDataViewBaseItem>>();
        EquipItemInfo equipItemInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(selectedEquipIndex).itemInfo as EquipItemInfo;
        foreach (var item in allEnchantItems.Values)
        {
            EnchantingInfo temp = UtilsProp.GetItemInfo(item.itemInfo.strID, 0) as EnchantingInfo;

            // Type 0 stones are kept only when they match the equipment type and their class does
            // not exceed the current stone's class. Stones of any other type are always kept.
            if (temp.strSoulType == 0 && !temp.strEquipType.Equals(equipItemInfo.strEquipType))
                continue;

            if (temp.strSoulType == 0 && temp.iSoulClass > enchantingInfo.iSoulClass)
                continue;

            if (mSuitEnchantDic.ContainsKey(temp.strSoulType))
            {
                mSuitEnchantDic[temp.strSoulType].Add(item);
            }
            else
            {
                mSuitEnchantDic[temp.strSoulType] = new List<PackDataViewBaseItem>() { item };
            }
        }

        // Each soul-type group is sorted on its own, then the groups are appended in the
        // dictionary's enumeration order.
        foreach (var item in mSuitEnchantDic)
        {
            item.Value.Sort(SortEnchantFunction);
        }

        List<PackDataViewBaseItem> sortList = new List<PackDataViewBaseItem>();
        foreach (var item in mSuitEnchantDic)
        {
            sortList.AddRange(item.Value);
        }
        return sortList;
    }

    public void RefreshMoneyCost()
    {
        // The same slot-count formula as OnPerfuse, shown in red when it exceeds current copper
        // and green otherwise. This writes the same label as OnCopperCallback, so whichever runs
        // last sets the text.
        int nCost = int.Parse(GameConfigManager.GetConfigDataById("PerfuseCost")) * curSelectedDic.Count;
        if (nCost > ObjectManager.mRole.moneyData.MCopper)
        {
            lblMoneyCost.text = LabelTool.RedString(nCost.ToString());
        }
        else
        {
            lblMoneyCost.text = LabelTool.GreenString(nCost.ToString());
        }
    }

    /// <summary>
    /// Lower class comes first. Within the same class, the higher soul point comes first. It
    /// returns 0 when either template is missing or both are equal.
    /// </summary>
    private int SortEnchantFunction(PackDataViewBaseItem enchant1, PackDataViewBaseItem enchant2)
    {
        EnchantingInfo enchantingInfo1 = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchant1.itemInfo.strID);
        EnchantingInfo enchantingInfo2 = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchant2.itemInfo.strID);
        if (enchantingInfo1 != null && enchantingInfo2 != null)
        {
            if (enchantingInfo1.iSoulClass != enchantingInfo2.iSoulClass)
                return enchantingInfo1.iSoulClass.CompareTo(enchantingInfo2.iSoulClass);
            return enchantingInfo2.iSoulPoint.CompareTo(enchantingInfo1.iSoulPoint);
        }
        return 0;
    }


    private void ClearSelectedList()
    {
        // Returns each slot icon to the NormalItem pool and empties the list, so the next redraw
        // starts from slot 0.
        for (int ii = 0; ii < curSelectedList.Count; ii++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curSelectedList[ii].gameObject);
        }
        curSelectedList.Clear();
    }

    private void ClearBagList()
    {
        // Null before the bag list has first opened; entries already recycled by the row callback
        // are skipped.
        if (bagItemList != null)
        {
            for (int ii = 0; ii < bagItemList.Length; ii++)
            {
                if (bagItemList[ii] != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, bagItemList[ii].gameObject);
                    bagItemList[ii] = null;
                }
            }
        }
    }

    private void OnCopperCallback(long value)
    {
        // enchantingInfo is null until the first refresh, so copper changes before then are
        // ignored.
        if (enchantingInfo == null) return;
        // Shows the upgrade cost in red when it exceeds copper, and uncoloured otherwise.
        if (enchantingInfo.iUpLevelCost > value)
        {
            lblMoneyCost.text = LabelTool.RedString(enchantingInfo.iUpLevelCost.ToString());
        }
        else
        {
            lblMoneyCost.text = enchantingInfo.iUpLevelCost.ToString();
        }
    }
}
