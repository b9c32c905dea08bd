/*
 * Enchant badge for the equipment currently shown in the bag, set through ResetTarget. OnEvaluate
 * returns early without a target and then checks that the enchant function is unlocked. It walks
 * the bag's enchanting items that the role's level allows, and the target's current enchant info
 * decides whether a first enchant, an advance or an upgrade can be paid for. Bag changes to
 * enchanting items, level changes and copper changes above the configured enchant cost each force
 * a re-evaluation.
 */
using UnityEngine;
using Assets.Script.Common;
using Galletro.Client.Core;

namespace RedPoint
{
    /// <summary>
    /// 装备附魔红点
    /// </summary>
    public class EquipEnchantRedPointTipper : RPTTreeNode
    {
        //当前展示的装备（在Bag面板中）
        PackDataViewBaseItem target = null;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Enchant;
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.BindProp(ObjectManager.mRole, "Level", OnLevelChange, true);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback, true);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnLevelChange);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        }

        #region refresh state
        protected override void OnEvaluate()
        {
            if (target == null)
            {
                return;
            }

            // The unlock checked here is Enchant, the same as set in OnInit.
            if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Enchant, false) == true)
            {
                // Null when the target slot has no enchant yet, which selects the first-enchant
                // branch below.
                EnchantingInfo target_enchant_info = Instance.Get<RoleEquipmentInfo>().GetEnchantInfo(target.index);
                // PerfuseCost is the copper threshold for the first-enchant and upgrade branches;
                // the advance branch uses iUpLevelCost instead.
                int perfuseCost = GameConfigManager.GetIntVal("PerfuseCost");
                foreach (var item in Instance.Get<PackageDataView>().mPackItems)
                {
                    // Items without item info, of another type, or with a level limit above the
                    // role's level are skipped; a limit equal to the level is accepted.
                    if (item.Value.itemInfo != null && item.Value.itemInfo.itemType == ItemInfoType.Enchanting &&
                        item.Value.itemInfo.iLimitLevel <= ObjectManager.mRole.mLevel)
                    {
                        EnchantingInfo sin_enchant_info = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(item.Value.itemInfo.strID);
                        
                        if (target_enchant_info == null)
                        {
                            // First enchant turns the badge on at the first bag item whose equip
                            // type equals the target's, provided copper is at least PerfuseCost.
                            if ((target.itemInfo as EquipItemInfo).strEquipType.Equals(
                            sin_enchant_info.strEquipType) == true && ObjectManager.mRole.moneyData.MCopper >= perfuseCost)
                            {
                                Update(true);
                                return;
                            }
                        }
                        else
                        {

                            // The advance check does not depend on the bag item, so it runs once,
                            // and break then leaves the loop whether it passed or not.
                            if (string.IsNullOrEmpty(target_enchant_info.iAdvanceSoul) == false)
                            {
                                //必须判断金币
                                if (string.IsNullOrEmpty(target_enchant_info.iAdvanceItem) == false)
                                {
                                    // iAdvanceItem is read as an item id and a count separated by
                                    // a comma. For "A,3" the role needs at least 3 of item A and
                                    // enough copper for iUpLevelCost; any other number of parts
                                    // skips the check.
                                    string[] costArr = target_enchant_info.iAdvanceItem.Split(',');
                                    if (costArr.Length == 2)
                                    {
                                        // int.Parse throws if the count part is not a whole
                                        // number.
                                        if (ObjectManager.mRole.GetItemCountByItemId(costArr[0]) >= int.Parse(costArr[1]) &&
                                            ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, target_enchant_info.iUpLevelCost, false))
                                        {
                                            Update(true);
                                            return;
                                        }
                                    }
                                }
                                break;
                            }
                            else
                            {
                                // For an upgrade, a bag item matches when its soul type is 1 or
                                // its equip type equals the target's, and copper is at least
                                // PerfuseCost. With no strUpItem the loop ends at once.
                                if (string.IsNullOrEmpty(target_enchant_info.strUpItem) == false)
                                {
                                    if ((sin_enchant_info.strSoulType == 1 || (target.itemInfo as EquipItemInfo).strEquipType.Equals(
                                    sin_enchant_info.strEquipType) == true) && ObjectManager.mRole.moneyData.MCopper >= perfuseCost)
                                    {
                                        Update(true);
                                        return;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }                   
                    }
                }
            }
            // Reached when the function is locked, no item matched, or a break ended the loop.
            Update(false);
        }
        #endregion
        
        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem itemBase = Instance.Get<PackageDataView>().GetPackItemByIndex(obj_index.IntParse());
                // Only enchanting items force a refresh.
                if (itemBase.itemInfo.itemType == ItemInfoType.Enchanting)
                {
                    ForceRefresh();
                }
            }
        }
        #region Refresh State Data
        public void OnLevelChange(IGameSceneObject sceneObject)
        {
            ForceRefresh();
        }

        private void OnCopperCallback(long value)
        {
            // int.Parse throws if the EnchantCost config value is not a whole number.
            int cost = int.Parse(GameConfigManager.GetConfigDataById("EnchantCost"));
            // The comparison is strict: with a cost of 1000, a copper value of 1000 does not
            // refresh but 1001 does.
            if (value > cost)
            {
                ForceRefresh();
            }
        }
        #endregion

        #region

        public void ResetTarget(PackDataViewBaseItem target)
        {
            // Clears the badge first. A null target keeps the previous one and skips the refresh.
            ShowRed = false;
            if (target != null)
            {
                this.target = target;
                ForceRefresh();
            }
        }
        #endregion
    }
}
