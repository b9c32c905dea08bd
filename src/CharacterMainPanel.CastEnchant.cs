/*
 * Drives three equipment sub-views of the character panel: producing an output equipment from a
 * drawing recipe, applying or upgrading an enchant on an equipment slot, and setting up gem
 * mounting. Each show method takes the picked slot index. It switches between the content view and
 * the empty-slot view, records _mSelectedEquipIndex, and moves the shared _mEquipSelectedEff onto
 * the picked item. The cast view keeps the chosen recipe in mCastData, and its cost display is
 * redrawn from that field whenever pack contents or the MSmelt balance change. The enchant view
 * loads the slot's current enchant into enchantingInfo, which picks the upgrade or the normal
 * layout and decides whether the action button applies a bag item or opens PerfusionPanel. All
 * shown items come from pools, so every builder recycles what it held before making new ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using Logic;
using UnityEngine.EventSystems;
using static LogSystem;
using DataCenter;

public partial class CharacterMainPanel : PanelLogic
{
    void OnShowCastProp(NormalItem normalItem, int equipIndex)
    {
        // An empty slot yields null here, and only the not-cast view is shown;
        // _mSelectedEquipIndex keeps its previous value in that case.
        PackDataViewBaseItem equipInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
        if (equipInfo == null)
        {
            _mCastPart.SetActive(false);
            _mNotCastPart.SetActive(true);
            return;
        }
        _mCastPart.SetActive(true);
        _mNotCastPart.SetActive(false);
        _mSelectedEquipIndex = equipIndex;

        // Unlike OnShowEnchanting, normalItem is not null-checked here, so callers must pass the
        // clicked item.
        _mEquipSelectedEff.transform.AttachTo(normalItem.transform);
        _mEquipSelectedEff.gameObject.SetActive(true);
        RefreshDrawingList(equipIndex);
    }

    #region 装备精炼
    /// <summary>
    /// Rebuilds one pooled row per recipe for the role's job and the given slot, then selects a
    /// default recipe by role level. The rows must be cleared first because castItemList keys would
    /// otherwise collide with the previous slot's rows.
    /// </summary>
    void RefreshDrawingList(int index)
    {
        ClearEquipCastItems();
        lblCastSelect.text = TextManager.GetUIString("CastPanel_Select"); ;
        castRedPointList.Clear();

        // GetDateByPos is called with the role's job and the slot index; GetOutputEquipForging
        // repeats the same lookup to choose the default.
        var casts = TemplateManager.GetTemplateData<EquipForgingData>().GetDateByPos(ObjectManager.mRole.job, index);
        for (int i = 0; i < casts.Count; i++)
        {
            // tempForging is declared inside the loop, so each row's click handler captures its
            // own recipe rather than the last one.
            var tempForging = casts[i];
            GameObject itemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_EquipCastItem);
            Text normalText = itemObj.FindChild<Text>("Normal/Text");
            Text selectedText = itemObj.FindChild<Text>("Selected/Text");
            Button normalBtn = itemObj.FindChild<Button>("Normal");
            GameObject redPoint = itemObj.FindChild("RedPoint");
            ItemInfo drawingInfo = UtilsProp.GetItemInfo(tempForging.Drawing);
            // The output is resolved with the drawing's color level, so two recipes with the same
            // output id but different drawings can show different quality; drawingInfo is
            // dereferenced without a null check.
            ItemInfo outputItem = UtilsProp.GetItemInfo(GetOutputEquipByJob(tempForging.OutputEquip), drawingInfo.iColorLevel);
            castRedPointList.Add(redPoint);
            itemObj.transform.AttachTo(castScrollRect.content);
            itemObj.SetActive(true);
            itemObj.SetActive(true);
            if (outputItem != null)
            {
                // Both the normal and the selected label get the same limit-level text, since
                // RefreshCastInfo only toggles which of the two children is visible.
                UIHelp.ShowLimitLevel(normalText, outputItem.iLimitLevel, false, string.Format("CastPanel_Position{0}", index));
                UIHelp.ShowLimitLevel(selectedText, outputItem.iLimitLevel, false, string.Format("CastPanel_Position{0}", index));
            }
            BindButton(normalBtn, () =>
            {
                // Picking a row hides the recipe list and shows that recipe's details and costs.
                castScrollRect.gameObject.SetActive(false);
                RefreshCastInfo(tempForging);
            }, UIBase.ButtonAniType.shake, bResetScale: true);

            // castItemList is keyed by the output's limit level; a row whose output is missing or
            // whose limit level is already taken gets a negative key so it is still recycled but
            // never highlighted. RefreshCastInfo also relies on this key to find the row to mark as selected.
            castItemList.Add(outputItem != null && !castItemList.ContainsKey(outputItem.iLimitLevel) ? outputItem.iLimitLevel : -(i + 1), itemObj);
        }
        // InitCastRedPoint runs after the loop because it works on castRedPointList, which is
        // filled one entry per row above.
        InitCastRedPoint(index);
        // The default recipe is the highest-level one the role already qualifies for, as chosen by
        // GetOutputEquipForging.
        RefreshCastInfo(GetOutputEquipForging(ObjectManager.mRole.mLevel, index));
    }

    /// <summary>
    /// Sets mCastData before anything else, so a null recipe both clears the cost area and disables
    /// OnClickCast, OnUpdateSelmet and RefreshItemConsume.
    /// </summary>
    public void RefreshCastInfo(EquipForging castData)
    {
        mCastData = castData;
        if (castData == null)
        {
            ClearCasItems();
            return;
        }
        ItemInfo drawingInfo = UtilsProp.GetItemInfo(castData.Drawing);
        // The as-cast makes outputItem null when the output is not equipment; then the highlight,
        // labels and output item are left as they were, and only the costs are redrawn.
        EquipItemInfo outputItem = UtilsProp.GetItemInfo(GetOutputEquipByJob(castData.OutputEquip), drawingInfo.iColorLevel) as EquipItemInfo;
        if (outputItem != null)
        {
            foreach (var item in castItemList)
            {
                var normalBtn = item.Value.FindChild<Button>("Normal");
                var selectedBtn = item.Value.FindChild<Button>("Selected");
                // A row is shown selected when its key equals the output's limit level; rows
                // stored under negative keys are never matched by a real recipe of that key.
                if (mCastData != null && outputItem.iLimitLevel == item.Key)
                {
                    normalBtn.gameObject.SetActive(false);
                    selectedBtn.gameObject.SetActive(true);
                }
                else
                {
                    normalBtn.gameObject.SetActive(true);
                    selectedBtn.gameObject.SetActive(false);
                }
            }
            UIHelp.ShowLimitLevel(lblCastSelect, outputItem.iLimitLevel, false, string.Format("CastPanel_Position{0}", _mSelectedEquipIndex));
            // The level-limit warning appears only while the role is below the output's limit
            // level, e.g. role level 35 against limit 40.
            lblCastLvLimit.gameObject.SetActive(ObjectManager.mRole.mLevel < outputItem.iLimitLevel);

            // The previously shown output item goes back to the pool before a new one is loaded,
            // so only one output item sits under castOutputPoint.
            if (castSelectItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, castSelectItem.gameObject);
            }
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            normalItem.Open(new NormalItem.NormalItemParam() {num = 0, itemInfo = outputItem, showTip = true });
            normalItem.transform.AttachTo(castOutputPoint.transform);
            castSelectItem = normalItem;
            lblCastOutputName.text = ObjectManager.mRole.GetColorName(outputItem);
            UIHelp.ShowLimitLevel(lblCastOutputLv, outputItem.iLimitLevel, true);
        }
        // Runs even when outputItem is null, so costs always match mCastData.
        OnRefreshCastCost(castData);
    }

    /// <summary>
    /// Lays out one pooled item per cost entry in castCostDic, placing it in one of three slots by
    /// kind and marking whether the role has enough. If two entries fall in the same slot, the name
    /// and count labels end up showing the later one.
    /// </summary>
    void OnRefreshCastCost(EquipForging castData)
    {
        // Old cost items are recycled first, so repeated refreshes from pack or currency updates
        // do not stack items.
        ClearCasItems();
        foreach (var item in castData.castCostDic)
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo(item.Key);
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            bool bEnough = true;
            // Items whose type equals the configured DrawingItemType go to the left slot and are
            // counted from the pack.
            if (itemInfo.iItemType == GameConfigManager.GetIntVal("DrawingItemType"))
            {
                normalItem.transform.AttachTo(leftCastCostPoint.transform);
                int itemCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(item.Key);
                lblLeftCastCostName.text = ObjectManager.mRole.GetColorName(itemInfo);
                lblLeftCastCostNum.text = UtilTools.BuildConsumeString(itemCount, item.Value);
                bEnough = itemCount >= item.Value;
            }
            else if (itemInfo.itemType == ItemInfoType.Capital)
            {
                // Capital entries go to the right slot and are compared with the MSmelt balance
                // instead of the pack count.
                normalItem.transform.AttachTo(rightCastCostPoint.transform);
                lblRightCastCostName.text = ObjectManager.mRole.GetColorName(itemInfo);
                // MSmelt is cast to int for display, while bEnough compares the uncast value.
                lblRightCastCostNum.text = UtilTools.BuildConsumeString((int)ObjectManager.mRole.moneyData.MSmelt, item.Value);
                bEnough = ObjectManager.mRole.moneyData.MSmelt >= item.Value;
            }
            else
            {
                normalItem.transform.AttachTo(midCastCostPoint.transform);
                int itemCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(item.Key);
                lblMidCastCostName.text = ObjectManager.mRole.GetColorName(itemInfo);
                lblMidCastCostNum.text = UtilTools.BuildConsumeString(itemCount, item.Value);
                bEnough = itemCount >= item.Value;
            }
            // bEnough is passed to the item so it can reflect a shortfall, e.g. 2 in the pack
            // against a cost of 3 gives false.
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam() { num = 0, itemInfo = itemInfo, showLink = true, bEnough =bEnough };
            normalItem.Open(param);
            casNormalItems.Add(normalItem);
        }
    }

    /// <summary>
    /// Picks the output id for the role's job from a comma-separated list. With three or more
    /// parts, job n takes part n-1: for "a,b,c" and job 2 the result is "b". With fewer parts, the
    /// first part is used for every job.
    /// </summary>
    private string GetOutputEquipByJob(string outputId)
    {
        var jobIds = outputId.Split(',');
        if (jobIds.Length >= 3)
        {
            // job is used as a 1-based index, so a job above the part count or below 1 would be
            // out of range.
            return jobIds[ObjectManager.mRole.job - 1];
        }
        else
        {
            return jobIds[0];
        }
    }

    /// <summary>
    /// Walks the slot's recipes in list order and returns the last recipe whose output limit level
    /// the role meets. The first recipe that resolves is taken regardless of level, so a role below
    /// all limits still gets the lowest entry. Example: limits 10, 30, 50 and role level 35 give
    /// the 30 recipe; role level 5 gives the 10 recipe.
    /// </summary>
    public EquipForging GetOutputEquipForging(int roleLv, int equipIndex)
    {
        EquipForging equipForging = null;
        var data = TemplateManager.GetTemplateData<EquipForgingData>().GetDateByPos(ObjectManager.mRole.job, equipIndex);
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].PosLimit != equipIndex)
            {
                continue;
            }
            var equipInfo = UtilsProp.GetItemInfo(GetOutputEquipByJob(data[i].OutputEquip));
            if (equipInfo != null)
            {
                if (equipForging == null || roleLv >= equipInfo.iLimitLevel)
                {
                    equipForging = data[i];
                }
            }
            else
            {
                // The scan stops at the first output that fails to resolve, so later recipes in
                // the list are never considered.
                break;
            }
        }
        // Returns null when no entry matches the slot or the first one fails to resolve, and
        // RefreshCastInfo then clears the cost area and keeps no recipe.
        return equipForging;
    }

    /// <summary>
    /// Validates every cost before sending the cast request for the current drawing. Capital costs
    /// are checked against MSmelt and show Equip_Tip5 on shortfall. Other costs go through
    /// HaveEnoughItem, which is given a callback that sends the same request; any failed check
    /// returns without sending from here.
    /// </summary>
    private void OnClickCast()
    {
        if (mCastData == null)
        {
            return;
        }
        foreach (var item in mCastData.castCostDic)
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo(item.Key);
            if (itemInfo.itemType == ItemInfoType.Capital)
            {
                if (item.Value > ObjectManager.mRole.moneyData.MSmelt)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetString("Equip_Tip5"));
                    return;
                }
            }
            else
            {
                if (!ObjectManager.mRole.HaveEnoughItem(item.Key, item.Value, true, () =>
                {
                    MessageHandler.OnLogicCast(mCastData.Drawing);
                }))
                {
                    return;
                }
            }
        }
        // Reached only when no check returned early.
        MessageHandler.OnLogicCast(mCastData.Drawing);
    }


    /// <summary>
    /// Returns the cost items to the NormalItem pool, the same pool they were loaded from in
    /// OnRefreshCastCost.
    /// </summary>
    void ClearCasItems()
    {
        for (int i = 0; i < casNormalItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, casNormalItems[i].gameObject);
        }
        casNormalItems.Clear();
    }

    /// <summary>
    /// Recipe rows belong to a separate pool from the cost items, so each clear method pushes to
    /// its own key.
    /// </summary>
    void ClearEquipCastItems()
    {
        foreach (var item in castItemList)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_EquipCastItem, item.Value.gameObject);
        }
        castItemList.Clear();
    }

    /// <summary>
    /// The incoming value is ignored; the whole cost area is redrawn from mCastData, which also
    /// updates the capital slot's MSmelt count.
    /// </summary>
    void OnUpdateSelmet(long value)
    {
        if (mCastData == null)
        {
            return;
        }
        OnRefreshCastCost(mCastData);
    }


    /// <summary>
    /// Only add, remove and change updates redraw the costs; other update types leave the display
    /// as is.
    /// </summary>
    public void OnCastPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        switch (updataType)
        {
            case UpdataType.ADD:
            case UpdataType.REMOVE:
            case UpdataType.CHANAGE:
                RefreshItemConsume();
                break;
            default:
                break;
        }
    }

    void RefreshItemConsume()
    {
        if (mCastData != null)
        {
            OnRefreshCastCost(mCastData);
        }
    }
    #endregion

    #region 装备铭刻

    //注魂面板选中装备
    public void OnShowEnchanting(NormalItem normalItem, int equipIndex)
    {
        ClearEnchant();
        PackDataViewBaseItem equipInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
        if (equipInfo == null)
        {
            _mEnchantPart.SetActive(false);
            _mNotEnchantPart.SetActive(true);
            return;
        }
        _mEnchantPart.SetActive(true);
        _mNotEnchantPart.SetActive(false);
        _mSelectedEquipIndex = equipIndex;

        // A null normalItem is allowed here, which leaves the selection effect where it was.
        if (normalItem != null)
        {
            _mEquipSelectedEff.transform.AttachTo(normalItem.transform);
            _mEquipSelectedEff.gameObject.SetActive(true);
        }

        ShowEnchantCost();
        PackDataViewBaseItem equipData = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
        // Clicking the shown equipment item opens its info; it captures equipInfo, fetched from
        // the same slot as equipData.
        enchantingEquipItem = UIManager.CreateNormalItem(equipData.itemInfo, 1, () =>
         {
             ShowEquipInfo(equipInfo);
         });
        enchantingEquipItem.transform.AttachTo(enchantEquipPoint);
        enchantEquipName.text = ObjectManager.mRole.GetColorName(equipData.itemInfo);
        // The slot's current enchant template is kept in enchantingInfo, which ShowNormalEnchant,
        // FreshAllEnchanting, OnSelectEnchant and the upgrade code all read.
        string enchantId = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(_mSelectedEquipIndex);
        enchantingInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantId);
        // A current enchant with a non-empty iAdvanceSoul leads to the upgrade view; no enchant,
        // or one without an advance id, leads to the normal view.
        if (enchantingInfo != null && !string.IsNullOrEmpty(enchantingInfo.iAdvanceSoul))
        {
            ShowUpgradeEnchant(enchantingInfo.iAdvanceSoul);
        }
        else
        {
            ShowNormalEnchant();
        }
    }

    /// <summary>
    /// Shows the current enchant, if any, builds the filtered bag list and starts the looping
    /// scroll over it, then rebinds the action button for the remembered selection.
    /// </summary>
    void ShowNormalEnchant()
    {
        enchantNormalPanel.SetActive(true);
        enchantUpgradePanel.SetActive(false);
        if (enchantingInfo != null)
        {
            // enchantPoint is enabled only while no enchant is shown.
            enchantPoint.enabled = false;
            enchantingItem = ShowEnchantItem(enchantingInfo, lblEnchantProp, enchantPoint.transform);
            enchantPropItem.SetActive(true);
        }
        else
        {
            enchantPoint.enabled = true;
            enchantPropItem.SetActive(false);
        }

        // Depends on enchantingInfo already being set, since FreshAllEnchanting hides one soul
        // type when the slot has no enchant.
        allEnchantBagList = FreshAllEnchanting();
        LoopScrollManager.Start(enchantBagRect, allEnchantBagList.Count, FreshEnchantBagCallBack, (Transform item, int index) =>
        {
            if (index == enchantSelectedIndex)
            {
                // When the selected cell is recycled, the selection effect is moved back under the
                // panel and hidden first, so it is not pooled along with the cell.
                enchantSelectedEff.transform.AttachTo(this.transform);
                enchantSelectedEff.gameObject.SetActive(false);
            }
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }, () => { return UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject; });

        // enchantSelectedIndex is not reset here, so the previous selection index is reapplied to
        // the new list; out-of-range or padding entries fall back to the no-item branch of
        // OnSelectEnchant.
        OnSelectEnchant(enchantSelectedIndex);
    }

    /// <summary>
    /// Creates the enchant item under itemPoint and fills propText with the enchant name and only
    /// the first base property; with no base properties the property part is empty.
    /// </summary>
    NormalItem ShowEnchantItem(EnchantingInfo enchantingInfo, Text propText, Transform itemPoint)
    {
        NormalItem enchantItem = UIManager.CreateNormalItem(enchantingInfo, 1);
        enchantItem.transform.AttachTo(itemPoint);
        string propDesc = string.Empty;
        List<System.Object> baseProp = UtilsProp.GetEnchantBaseProperty(enchantingInfo);
        if (baseProp != null && baseProp.Count > 0)
        {
            BasePackInfo basePackInfo = baseProp[0] as BasePackInfo;
            propDesc = UtilsProp.GetPropNameAndValue(basePackInfo);
        }
        propText.text = string.Format(TextManager.GetUIString("EquipPanel_GemDesc"), TextManager.GetNameString(enchantingInfo.strID),
            propDesc);
        return enchantItem;
    }

    /// <summary>
    /// Shows the current enchant on the left and the advanced one on the right, or the max marker
    /// when nextEnchantId has no template.
    /// </summary>
    void ShowUpgradeEnchant(string nextEnchantId)
    {
        enchantNormalPanel.SetActive(false);
        enchantUpgradePanel.SetActive(true);

        BindButton(btnEnchantUpgrade, () =>
         {
             // The upgrade is sent only when the role has iUpLevelCost copper; the button is
             // rebound on each call, so it always acts on the current slot and enchantingInfo.
             if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, enchantingInfo.iUpLevelCost, true))
             {
                 MessageHandler.OnLogicUpEnchant(_mSelectedEquipIndex);
             }
         }, UIBase.ButtonAniType.shake, bResetScale: true);
        RefreshUpgradeCost();
        enchantingLeftItem = ShowEnchantItem(enchantingInfo, lblEnchantLeftProp, enchantLeft.transform);
        EnchantingInfo upgradeInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(nextEnchantId);
        if (upgradeInfo != null)
        {
            enchantingRightItem = ShowEnchantItem(upgradeInfo, lblEnchantRightProp, enchantRight);
            enchantRight.gameObject.SetActive(true);
            enchantMax.gameObject.SetActive(false);
        }
        else
        {
            enchantMax.gameObject.SetActive(true);
            enchantRight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the advance material when iAdvanceItem has the form "id,count", e.g. an id with count
    /// 3 shows have/3; any other part count leaves the material row hidden.
    /// </summary>
    void RefreshUpgradeCost()
    {
        if (enchantCostItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantCostItem);
        }
        enchantMatericalItem.SetActive(false);
        if (!string.IsNullOrEmpty(enchantingInfo.iAdvanceItem))
        {
            string[] itemParts = enchantingInfo.iAdvanceItem.Split(',');
            if (itemParts.Length == 2)
            {
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = UtilsProp.GetItemInfo(itemParts[0]);
                param.showTip = true;
                NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                normalItem.Open(param);
                normalItem.transform.AttachTo(enchantMatericalPoint);
                enchantCostItem = normalItem.gameObject;

                // int.Parse throws if the count part is not an integer.
                lblEnchantMaterical.text = UtilTools.BuildConsumeString(ObjectManager.mRole.GetItemCountByItemId(itemParts[0]), int.Parse(itemParts[1]));
                enchantMatericalItem.SetActive(true);
            }
        }
        ShowUpEnchantCost();
    }


    /// <summary>
    /// Colors the upgrade copper cost red when it exceeds the role's copper and white-grey
    /// otherwise; with no current enchant it leaves the label untouched.
    /// </summary>
    public void ShowUpEnchantCost()
    {
        if (enchantingInfo == null)
        {
            return;
        }
        if (enchantingInfo.iUpLevelCost > ObjectManager.mRole.moneyData.MCopper)
        {
            lblEnchantMoney.text = LabelTool.RedString(UtilsProp.GetBigNum(enchantingInfo.iUpLevelCost));
        }
        else
        {
            lblEnchantMoney.text = LabelTool.WhiteGrey(UtilsProp.GetBigNum(enchantingInfo.iUpLevelCost));
        }

    }

    /// <summary>
    /// The apply cost is read from the EnchantCost config on every call and parsed as an int, with
    /// the same red or white-grey rule as the upgrade cost.
    /// </summary>
    public void ShowEnchantCost()
    {
        int enchantCost = int.Parse(GameConfigManager.GetConfigDataById("EnchantCost"));
        if (enchantCost > ObjectManager.mRole.moneyData.MCopper)
        {
            lblCost.text = LabelTool.RedString(UtilsProp.GetBigNum(enchantCost));
        }
        else
        {
            lblCost.text = LabelTool.WhiteGrey(UtilsProp.GetBigNum(enchantCost));
        }
    }

    /// <summary>
    /// Binds the action button according to the selected bag entry and the slot's current enchant.
    /// A real bag item whose soul class is higher than the current one, or any item when the slot
    /// is empty, applies that item and shows the cost; otherwise the button opens perfusion and
    /// hides the cost. Example: current class 2 with selected class 3 applies, selected class 2
    /// opens perfusion.
    /// </summary>
    void OnSelectEnchant(int index)
    {
        if (index < allEnchantBagList.Count && allEnchantBagList[index].itemInfo != null)
        {
            var tempPackItem = allEnchantBagList[index];
            // The template is fetched by the bag item's id and its iSoulClass is read without a
            // null check.
            EnchantingInfo selectedEnchantingInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(tempPackItem.itemInfo.strID);

            if (enchantingInfo == null || selectedEnchantingInfo.iSoulClass > enchantingInfo.iSoulClass)
            {
                lblEnchant.text = TextManager.GetUIString("EnchantPanel_Enchant");
                BindButton(btnEnchant, () =>
                {
                    // The bag item's own pack index is sent, not the list position.
                    EnchantBtnCallBack(true, tempPackItem.index);
                }, UIBase.ButtonAniType.shake, bResetScale: true);
                costObj.SetActive(true);
            }
            else
            {
                lblEnchant.text = TextManager.GetUIString("EnchantPanel_Perfusion");
                BindButton(btnEnchant, () =>
                {
                    EnchantBtnCallBack(false);
                }, UIBase.ButtonAniType.shake, bResetScale: true);
                costObj.SetActive(false);
            }
        }
        else
        {
            if (enchantingInfo == null)
            {
                lblEnchant.text = TextManager.GetUIString("EnchantPanel_Enchant");
                BindButton(btnEnchant, () =>
                {
                    EnchantBtnCallBack(true);
                }, UIBase.ButtonAniType.shake, bResetScale: true);
                costObj.SetActive(true);
            }
            else
            {
                lblEnchant.text = TextManager.GetUIString("EnchantPanel_Perfusion");
                BindButton(btnEnchant, () =>
                {
                    EnchantBtnCallBack(false);
                }, UIBase.ButtonAniType.shake, bResetScale: true);
                costObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// bagIndex -1 means no real bag item was chosen, so applying stops with a warning; bEnchant
    /// false always opens PerfusionPanel for the selected slot.
    /// </summary>
    void EnchantBtnCallBack(bool bEnchant, int bagIndex = -1)
    {
        if (bEnchant)
        {
            if (bagIndex == -1)
            {
                SystemText.ShowNoneSystemText("EnchantPanel_Warning1");
                return;
            }
            // Applying proceeds once the copper cost is covered, whether or not the slot already
            // holds a lower-class enchant.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, int.Parse(GameConfigManager.GetConfigDataById("EnchantCost")), true, ()=> {
                    MessageHandler.OnLogicEnchanting(bagIndex, _mSelectedEquipIndex);
                }))
            {
                MessageHandler.OnLogicEnchanting(bagIndex, _mSelectedEquipIndex);
            }
        }
        else
        {
            UIManager.CreatePanel<PerfusionPanel>(true, _mSelectedEquipIndex);
        }


    }

    /// <summary>
    /// Turning the object off and on again reruns its enable-time playback even when it is already
    /// active.
    /// </summary>
    public void ShowEnchantEff()
    {
        enchantDoEff.SetActive(false);
        enchantDoEff.SetActive(true);
    }

    /// <summary>
    /// Fills one scroll cell: real items get a click handler that selects them, padding entries
    /// open empty, and the selected index gets the selection effect again as cells are reused.
    /// </summary>
    void FreshEnchantBagCallBack(GameObject item, int index, bool bRefresh)
    {
        NormalItem normalItem = item.GetComponent<NormalItem>();
        if (normalItem == null)
        {
            return;
        }
        var tempItem = allEnchantBagList[index];
        if (tempItem != null && tempItem.itemInfo != null && !string.IsNullOrEmpty(tempItem.itemInfo.strID))
        {
            normalItem.Open(new NormalItem.NormalItemParam {
            itemInfo=allEnchantBagList[index].itemInfo,
            btnAction=()=> {
                OnClickBagItem(normalItem, index);
            }
            });
            if (index == enchantSelectedIndex)
            {
                enchantSelectedEff.transform.AttachTo(normalItem.transform);
                enchantSelectedEff.gameObject.SetActive(true);
            }
        }
        else
        {
            normalItem.Open();
        }
    }

    /// <summary>
    /// OnSelectEnchant runs before enchantSelectedIndex is stored, so the button is rebound from
    /// the clicked entry itself.
    /// </summary>
    void OnClickBagItem(NormalItem item, int index)
    {
        OnSelectEnchant(index);
        enchantSelectedIndex = index;
        enchantSelectedEff.transform.AttachTo(item.transform);
        enchantSelectedEff.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the enchant bag list for the selected slot's equipment, grouped by soul type and
    /// sorted inside each group. Type 0 items must match the equipment's equip type, and with
    /// bCheckClass they must also be at or below soulClass. Type 1 items are left out when the slot
    /// has no enchant. Without bCheckClass the list is padded with empty entries to at least five,
    /// e.g. two items plus three blanks.
    /// </summary>
    public List<PackDataViewBaseItem> FreshAllEnchanting(bool bCheckClass = false, int soulClass = 0)
    {
        var enchantBag = ObjectManager.mRole.GetCertainKindOfItems(ItemInfoType.Enchanting);
        if (enchantBag == null)
        {
            LogSystem.Log("gem pack data is null");
            // Returns null when the role has no enchanting items, so callers that read Count must
            // handle that.
            return null;
        }

        Dictionary<int, List<PackDataViewBaseItem>> soulEnchantDic = new Dictionary<int, List<PackDataViewBaseItem>>();
        // The selected slot must hold equipment, because its itemInfo is read without a null
        // check.
        EquipItemInfo equipInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(_mSelectedEquipIndex).itemInfo as EquipItemInfo;

        foreach (var item in enchantBag.Values)
        {
            EnchantingInfo info = UtilsProp.GetItemInfo(item.itemInfo.strID) as EnchantingInfo;
            if (info.strSoulType == 0 && !info.strEquipType.Equals(equipInfo.strEquipType))
            {
                continue;
            }
            if (bCheckClass && info.strSoulType == 0 && info.iSoulClass > soulClass)
            {
                continue;
            }

            if (soulEnchantDic.ContainsKey(info.strSoulType))
            {
                soulEnchantDic[info.strSoulType].Add(item);
            }
            else
            {
                soulEnchantDic[info.strSoulType] = new List<PackDataViewBaseItem>() { item };
            }
        }
        foreach (var item in soulEnchantDic)
        {
            item.Value.Sort(SortEnchantFunction);
        }

        List<PackDataViewBaseItem> allEnchantBagList = new List<PackDataViewBaseItem>();
        // Groups are concatenated in the dictionary's enumeration order, not sorted by soul type.
        foreach (var item in soulEnchantDic)
        {
            if (enchantingInfo == null && item.Key == 1)
            {
                continue;
            }
            allEnchantBagList.AddRange(item.Value);
        }
        if (!bCheckClass)
        {
            int minNum = 5;
            int count = allEnchantBagList.Count;
            if (count < minNum)
            {
                for (int i = 0; i < minNum - count; i++)
                {
                    allEnchantBagList.Add(new PackDataViewBaseItem());
                }
            }
        }

        return allEnchantBagList;
    }

    /// <summary>
    /// Orders higher soul class first, and higher soul point first within a class; equal class and
    /// point compare as 0.
    /// </summary>
    int SortEnchantFunction(PackDataViewBaseItem enchant1, PackDataViewBaseItem enchant2)
    {
        EnchantingInfo info1 = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchant1.itemInfo.strID);
        EnchantingInfo info2 = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchant2.itemInfo.strID);
        if (info1 != null && info2 != null)
        {
            if (info1.iSoulClass != info2.iSoulClass)
            {
                return info2.iSoulClass.CompareTo(info1.iSoulClass);
            }
            else
            {
                return info2.iSoulPoint.CompareTo(info1.iSoulPoint);
            }
        }
        // Missing templates make entries compare equal, so their relative order after sorting is
        // not fixed.
        return 0;
    }

    /// <summary>
    /// Detaches the selection effect before clearing the scroll so it is not pooled with a cell,
    /// then returns every held enchant-view item to the pool and nulls its field so the next clear
    /// skips it.
    /// </summary>
    void ClearEnchant()
    {
        enchantSelectedEff.transform.AttachTo(this.transform);
        enchantSelectedEff.gameObject.SetActive(false);
        LoopScrollManager.Clear(enchantBagRect);
        if (enchantingEquipItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantingEquipItem.gameObject);
            enchantingEquipItem = null;
        }
        if (enchantingItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantingItem.gameObject);
            enchantingItem = null;
        }
        if (enchantCostItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantCostItem);
            enchantCostItem = null;
        }
        if (enchantingLeftItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantingLeftItem.gameObject);
            enchantingLeftItem = null;
        }
        if (enchantingRightItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, enchantingRightItem.gameObject);
            enchantingRightItem = null;
        }
    }
    #endregion

    #region 装备镶嵌
    /// <summary>
    /// Looks up the gem mount widgets under equipPart by fixed child paths and registers the
    /// GemItem template as the prefab for the gem item pool; it must run before OnShowGemProp uses
    /// these fields.
    /// </summary>
    private void InitGemMount()
    {
        _mGemMountPart = equipPart.FindChild("GemMountBottom/GemMountPart");
        _mNotGemMountPart = equipPart.FindChild("GemMountBottom/NotGemMountPart");
        btnCompose = equipPart.FindChild<Button>("GemMountBottom/GemMountPart/CompoundBtn");
        btnFastCompose = equipPart.FindChild<Button>("GemMountBottom/GemMountPart/Mid/Right/FastCompose");
        gemMountGrid = equipPart.FindChild<Transform>("GemMountBottom/GemMountPart/Mid/Left");
        gemName = equipPart.FindChild<Text>("GemMountBottom/GemMountPart/Top/Name");
        gemUsePos = equipPart.FindChild<Text>("GemMountBottom/GemMountPart/Top/UsePos");
        gemScrollRect = equipPart.FindChild<ScrollRect>("GemMountBottom/GemMountPart/Mid/Right/Scroll View");
        selectBg = equipPart.FindChild<Image>("GemMountBottom/GemMountPart/Mid/SelectBG");

        var gemItem = equipPart.FindChild("GemMountBottom/GemMountPart/Mid/Right/GemItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_EquipGemItem, gemItem, true);
    }

    /// <summary>
    /// Shows the gem view for a slot, resets the selected gem index to 1, and rebuilds the gem
    /// slots through the add-record handler with an empty record before refreshing the gem bag.
    /// </summary>
    void OnShowGemProp(NormalItem normalItem, int equipIndex)
    {
        PackDataViewBaseItem equipInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
        if (equipInfo == null)
        {
            _mGemMountPart.SetActive(false);
            _mNotGemMountPart.SetActive(true);
            return;
        }
        _mGemMountPart.SetActive(true);
        _mNotGemMountPart.SetActive(false);
        gemName.text = ObjectManager.mRole.GetColorName(equipInfo.itemInfo);
        // The position text is formatted from GemMount_Postion with the result of GetGemInfoByPart
        // for the slot.
        gemUsePos.text = string.Format(TextManager.GetUIString("GemMount_Postion"), GetGemInfoByPart(equipIndex));
        _mSelectedEquipIndex = equipIndex;

        _mEquipSelectedEff.transform.AttachTo(normalItem.transform);
        _mEquipSelectedEff.gameObject.SetActive(true);
        selectGemIndex = 1;
        EquipRecordItem recordItem = new EquipRecordItem();
        OnGemSlotsDataChange(RecordMode.ADD, equipIndex, recordItem);
        OnPackGemDataChange();
    }
    #endregion
}
