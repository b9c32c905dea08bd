/*
 * Decides whether one equipment box can be strengthened by one more level right now. Three things
 * must hold: the Melt function is active, the box level is below the item's maximum strengthen
 * level, and the next level's template cost is covered by the role's copper and its count of the
 * stone item. Copper changes and bag changes to that stone item trigger ForceRefresh. OnEvaluate
 * waits for ResetTarget to set a target.
 */
namespace RedPoint
{
    /// <summary>
    /// 装备强化
    /// </summary>
    public class EquipStrengthenRedPointTipper : RPTTreeNode
    {
        PackDataViewBaseItem target;
        /// <summary>
        /// Item ID of the material counted against the template's Material cost and watched in bag
        /// events.
        /// </summary>
        private const string stoneId = "Item2010001";

        protected override void OnInit()
        {
            ShowRed = false;
            funcType = CRoleObject.FuncType.Melt;
        }

        protected override void OnEvaluate()
        {
            if (target == null)
            {
                return;
            }
            // When Melt is inactive, control falls through to Update(false).
            if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Melt))
            {
                int equipStrenMaxLv = ObjectManager.mRole.GetEquipStrenMaxLv(target.itemInfo.strID, target.itemInfo.quality);
                int mineLv = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(target.index);
                // At the maximum level there is no next level to buy, so the point stays off.
                if (equipStrenMaxLv > mineLv)
                {
                    long mineMoney = ObjectManager.mRole.moneyData.MCopper;
                    int mineMaterial = ObjectManager.mRole.GetItemCountByItemId(stoneId);
                    // The template is keyed by the level being bought, that is the current box
                    // level plus one.
                    EquipStrengthen tempData = TemplateManager.GetTemplateData<EquipStrengthenData>().GetTemplate(mineLv + 1);
                    // Example: box level 3, max 10, and template 4 needs 500 copper and 2 stones.
                    // A role with 600 copper and 1 stone gets false; with 2 stones it gets true. A
                    // missing template also gives false.
                    if (tempData != null && tempData.Money <= mineMoney && tempData.Material <= mineMaterial)
                    {
                        Update(true);
                        return;
                    }
                }
            }
            Update(false);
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

        void RefreshMoneyData(RecordMode mode, int key, MoneyRecordData.MoneyRecordItem item)
        {
            // The record key is read as a capital type, and only copper changes re-evaluate.
            MoneyRecordData.CapitalType moneyType = (MoneyRecordData.CapitalType)key;
            if (moneyType == MoneyRecordData.CapitalType.CAPITAL_COPPER)
            {
                ForceRefresh();
            }
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
                // Only changes to the strengthen stone matter; other items leave the state alone.
                if (item.itemInfo.strID == stoneId)
                {
                    ForceRefresh();
                }
            }
        }
        public void ResetTarget(PackDataViewBaseItem target)
        {
            // ShowRed is cleared even when target is null. A null argument keeps the old target
            // and skips the refresh.
            ShowRed = false;
            if (target != null)
            {
                this.target = target;
                ForceRefresh();
            }
        }
    }
}
