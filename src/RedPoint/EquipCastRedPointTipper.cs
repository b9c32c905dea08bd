/*
 * Forging badge for the equipment currently shown in the bag, set through ResetTarget. OnEvaluate
 * looks up the forging recipes for the role's job and the target's slot and checks each recipe's
 * cost. It sends the per-recipe results and the target to the panel callback, and turns the badge
 * on when any recipe is affordable. Smelt currency changes and bag changes to drawing-type items
 * or the listed stones force a re-evaluation; nothing is evaluated until a target is set.
 */
using UnityEngine;
using Assets.Script.Common;
using System.Collections.Generic;

namespace RedPoint
{
    /// <summary>
    /// 锻造红点
    /// </summary>
    public class EquipCastRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Matched with string.Contains, so an item id counts when it occurs anywhere inside this
        /// comma-separated text.
        /// </summary>
        const string stoneId = "Item2020001, Item2020002";
        //当前展示的装备（在Bag面板中）
        PackDataViewBaseItem target = null;

        public System.Action<List<bool>, PackDataViewBaseItem> minePanelAction = null;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Cast;
        }

        protected override void OnRelease()
        {
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.moneyData.RegistCallback(RefreshMoneyData);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.moneyData.UnRegistCallback(RefreshMoneyData);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        }

        #region refresh state
        protected override void OnEvaluate()
        {
            // With no target, the badge state and the panel are left untouched.
            if (target == null)
            {
                return;
            }

            bool showRedPoint = false;
            // Parallel to equipForgingArr, so entry i tells whether recipe i is affordable. For
            // example, false, true turns the badge on.
            List<bool> costState = new List<bool>();
            List<EquipForging> equipForgingArr = TemplateManager.GetTemplateData<EquipForgingData>().GetDateByPos(ObjectManager.mRole.job, target.index);
            for (int i = 0; i < equipForgingArr.Count; i++)
            {
                bool canAfford = ObjectManager.mRole.CheckCastCost(equipForgingArr[i]);
                costState.Add(canAfford);
                if (canAfford)
                {
                    showRedPoint = true;
                }
            }
            // The panel receives the list before Update runs.
            if (minePanelAction != null)
            {
                minePanelAction(costState, target);
            }

            Update(showRedPoint);
        }
        #endregion


        #region Refresh State Data
        private void RefreshMoneyData(RecordMode mode, int key, MoneyRecordData.MoneyRecordItem item)
        {
            MoneyRecordData.CapitalType type = (MoneyRecordData.CapitalType)key;
            // Only a change to the smelt currency forces a refresh; every other money type is
            // ignored.
            if (type == MoneyRecordData.CapitalType.CAPITAL_SMELT)
            {
                ForceRefresh();
            }
        }
        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            // Additions, changes and REMOVE_BEFORE events are handled, and other update types are
            // ignored.
            if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem itemBase = Instance.Get<PackageDataView>().GetPackItemByIndex(obj_index.IntParse());
                if (itemBase.itemInfo.iItemType == GameConfigManager.GetIntVal("DrawingItemType") || stoneId.Contains(itemBase.itemInfo.strID))
                {
                    ForceRefresh();
                }
            }
        }
        #endregion

        #region

        public void ResetTarget(PackDataViewBaseItem target)
        {
            // The badge is cleared even when target is null. A null target keeps the previous
            // target and skips the refresh.
            ShowRed = false;
            if (target != null)
            {
                this.target = target;
                ForceRefresh();
            }
        }
        public void SetPanelAction(System.Action<List<bool>, PackDataViewBaseItem> action)
        {
            minePanelAction = action;
        }
        #endregion
    }
}
