/*
 * Shows red when the role's active mark can be levelled. If CanBreak is true for the current
 * level, the role needs enough copper and items for lvUpCoin and lvUpNum; otherwise it needs
 * enough for onceCost and batisNum. The mark is reloaded from template data whenever the
 * ActiveMarker property changes. Copper changes, pack changes to the tracked item and both mark
 * modify callbacks force a refresh. SetListeners and UnsetListeners add and remove these listeners
 * in matching pairs.
 */
using Galletro.Client.Core;

namespace RedPoint
{
    public class MarkGrowRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Null until ActiveMarker is first read, and while it is null OnEvaluate leaves the state
        /// unchanged.
        /// </summary>
        private Mark mark;
        /// <summary>
        /// Item id counted as the material for both the normal cost and the breakthrough cost.
        /// </summary>
        private string itemID = "Item2210001";

        protected override void SetListeners()
        {
            BindPropManager.BindProp(ObjectManager.mRole, "ActiveMarker", ActiveMarkChangedCallBack, true);
            ObjectManager.mRole.moneyData.RegistCallback(RefreshMoneyData);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            Instance.Get<MarkDataView>().RegistMarkModifyCallback(ModifyMarkLevel);
            Instance.Get<MarkDataView>().RegistMarkModifyCallback(MarkModifyCallBack);
        }

        void ActiveMarkChangedCallBack(IGameSceneObject sceneObj)
        {
            string id = string.Empty;
            sceneObj.QueryPropString("ActiveMarker", ref id);
            mark = TemplateManager.GetTemplateData<MarkData>().GetTemplate(id);
            ForceRefresh();
        }

        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "ActiveMarker", ActiveMarkChangedCallBack);
            ObjectManager.mRole.moneyData.UnRegistCallback(RefreshMoneyData);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            Instance.Get<MarkDataView>().UnRegistMarkModifyCallback(ModifyMarkLevel);
            Instance.Get<MarkDataView>().UnRegistMarkModifyCallback(MarkModifyCallBack);
        }

        void MarkModifyCallBack(params object[] args)
        {
            ForceRefresh();
        }

        void ModifyMarkLevel(params object[] args)
        {
            ForceRefresh();
        }

        void RefreshMoneyData(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
        {
            MoneyRecordData.CapitalType type = (MoneyRecordData.CapitalType)itemKey;
            // Only copper changes trigger a refresh, since copper is the only currency that
            // OnEvaluate reads.
            if (type == MoneyRecordData.CapitalType.CAPITAL_COPPER)
            {
                ForceRefresh();
            }
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            // For add, change and remove-before updates, the item at obj_index is looked up; a
            // missing item is ignored, and only the tracked material id triggers a refresh.
            if (updataType == UpdataType.ADD 
                || updataType == UpdataType.CHANAGE 
                || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
                if (item == null)
                    return;
                if (item.itemInfo.strID == itemID)
                {
                    ForceRefresh();
                }
            }
        }

        protected override void OnEvaluate()
        {
            if (mark == null)
                return;

            MarkLevelUp info = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(mark.id, mark.level);
            MarkLevelUp nextInfo = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(mark.id, mark.level + 1);
            MarkPropGrowInfo growInfo = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(mark.id);
            // 满级不需要提示
            if (nextInfo == null)
            {
                // No next-level entry means the mark is already at its top level, so the point is
                // turned off.
                Update(false);
                return;
            }

            // 精华消耗是否满足
            bool costIsEnough = ObjectManager.mRole.moneyData.MCopper >= info.onceCost;
            // 材料是否满足
            int item_count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemID);
            // Example: with info.batisNum = 5 and 3 items in the pack, materIsEnough is false, so
            // on a non-break level the point is off even when there is enough copper.
            bool materIsEnough = item_count >= info.batisNum;

            // 进阶消耗是否满足
            bool upCoinCostIsEnough = ObjectManager.mRole.moneyData.MCopper >= info.lvUpCoin;
            bool upMaterIsEnough = item_count >= info.lvUpNum;

            // Without grow data the method returns before calling Update, which keeps the previous
            // state.
            if (growInfo == null)
            {
                return;
            }

            // CanBreak decides which pair of costs applies, and both the coin condition and the
            // item condition of that pair must hold.
            if (growInfo.CanBreak(mark.level))
            {
                if (upCoinCostIsEnough && upMaterIsEnough)
                {
                    Update(true);
                }
                else
                {
                    Update(false);
                }
            }
            else
            {
                if (costIsEnough && materIsEnough)
                {
                    Update(true);
                }
                else
                {
                    Update(false);
                }
            }
        }
    }
}
