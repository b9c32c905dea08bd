/*
 * Lights when a meridian-raising item can be used. The meridian feature must be active and the
 * meridian level below the configured maximum. Then either one of three items with a VIP-based use
 * limit is in the bag with uses left, or the fourth, unlimited item is in the bag. VIP level,
 * meridian level, bag and item-use record changes force a re-evaluation.
 */
using UnityEngine;

namespace RedPoint
{
    public class UseMeridianItemRedPointTipper : RPTTreeNode
    {
        #region RPTTreeNode
        protected override void SetListeners()
        {
            BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", this.VipChangedCallBack);
            BindPropManager.BindProp(ObjectManager.mRole, "MeridianLevel", this.MeridianLevelChangedCallBack);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
            ObjectManager.mRole.useMeridianItem.RegistCallback(this.UseItemChangedCallBack);
        }

        void UseItemChangedCallBack(RecordMode mode, string itemKey, MeridianUseItem ItemData)
        {
            this.ForceRefresh();
        }

        private void MeridianLevelChangedCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            this.ForceRefresh();
        }

        private void VipChangedCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            this.ForceRefresh();
        }
        protected override void OnEvaluate()
        {
            // With no role these gates are skipped.
            if (ObjectManager.mRole != null)
            {
                if (!ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Meridian, false) ||
                    ObjectManager.mRole.meridianLevel >= GameConfigManager.GetIntVal("MeridianMaxLevel"))
                {
                    this.Update(false);
                    return;
                }
            }
            base.OnEvaluate();
            int bagID = Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item2090001");
            // Uses left equal the VIP limit minus recorded uses. For example, a limit of 5 with 5
            // used gives 0, so that item cannot light the point even if the bag holds it.
            int vipID = GetVipNumStringByItemID("Item2090001") - ObjectManager.mRole.useMeridianItem.GetUseNumById("Item2090001");
            int bagID2 = Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item2090002");
            int vipID2 = GetVipNumStringByItemID("Item2090002") - ObjectManager.mRole.useMeridianItem.GetUseNumById("Item2090002");
            int bagID3 = Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item2090003");
            int vipID3 = GetVipNumStringByItemID("Item2090003") - ObjectManager.mRole.useMeridianItem.GetUseNumById("Item2090003");
            // This item has no VIP limit, so having it in the bag is enough.
            int bagID4 = Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item2090005");
            if ((bagID > 0 && vipID > 0) || (bagID2 > 0 && vipID2 > 0) || (bagID3 > 0 && vipID3 > 0) || bagID4 > 0)
            {
                this.Update(true);
                return;
            }
            else
            {
                this.Update(false);
                return;
            }
        }

        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianLevel", this.MeridianLevelChangedCallBack);
            BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", this.VipChangedCallBack);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);

            ObjectManager.mRole.useMeridianItem.UnRegistCallback(this.UseItemChangedCallBack);
        }

        public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
        {
            if (string.IsNullOrEmpty(obj_index)) return;
            PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex((int.Parse(obj_index)));
            if (item != null)
            {
                // Only bag changes to the four watched items trigger a refresh.
                if (item.itemInfo.strID == "Item2090001" ||
                    item.itemInfo.strID == "Item2090002" ||
                    item.itemInfo.strID == "Item2090003"
                    || item.itemInfo.strID == "Item2090005")
                {
                    this.ForceRefresh();
                }
            }
        }
        #endregion

        /// <summary>
        /// 由ID获取当前玩家使用 限定道具的
        /// </summary>
        /// <returns>The vip number string by item I.</returns>
        /// <param name="id">Identifier.</param>
        private int GetVipNumStringByItemID(string id)
        {
            if (id.Equals("Item2090001"))
            {
                // The limit is read from the VIP right row for this item at the role's current VIP
                // level.
                return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num1", ObjectManager.mRole.VipLevel);
            }
            if (id.Equals("Item2090002"))
            {
                return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num2", ObjectManager.mRole.VipLevel);

            }
            if (id.Equals("Item2090003"))
            {
                return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num3", ObjectManager.mRole.VipLevel);

            }
            // Unlisted IDs get a limit of 0.
            return 0;
        }
    }
}
