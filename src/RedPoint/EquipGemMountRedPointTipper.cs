/*
 * Decides whether one equipment box should show the gem red point. It lights when two things hold:
 * the box's gem list, keyed by item type, has fewer than 4 entries, and the bag holds a gem whose
 * type is not in that list and whose level limit does not exceed the role level. Bag changes that
 * touch a gem item and changes to the role's Level both call ForceRefresh. OnEvaluate does nothing
 * until ResetTarget has supplied a target.
 */
using System.Collections.Generic;
using System.Linq;


namespace RedPoint
{
    /// <summary>
    /// 装备宝石
    /// </summary>
    public class EquipGemMountRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Equipment item whose box index keys both the box gem list and the bag gem query; it
        /// stays null until ResetTarget gets a non-null item.
        /// </summary>
        PackDataViewBaseItem target;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.GemMount;
        }



        protected override void SetListeners()
        {
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.BindProp(ObjectManager.mRole, "Level", OnLevelChange);
        }


        protected override void UnsetListeners()
        {
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnLevelChange);
        }

        protected override void OnEvaluate()
        {
            if (target == null)
            {
                return;
            }
            Dictionary<int, JewelItemInfo> gemIdList = Instance.Get<RoleEquipmentInfo>().GetBoxGemTypeList(target.index);
            Dictionary<string, PackDataViewBaseItem> certainJewel = ObjectManager.mRole.GetCertainJewel(target.index);
            // Example: the box list holds types A and B (Count 2). A bag gem of type C with
            // iLimitLevel 30 lights the point at role level 30 but not at 29. A bag gem of type A
            // never lights it, because A is already a key.
            if (gemIdList.Count < 4 && certainJewel.Any(gemItem => !gemIdList.ContainsKey(gemItem.Value.itemInfo.iItemType) && !(gemItem.Value.itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)))
            {
                Update(true);
                return;
            }

            Update(false);
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            // Other update types are ignored. The item is looked up by the parsed bag index, and
            // only Jewel items cause a re-evaluation.
            if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
                if (item.itemInfo.itemType == ItemInfoType.Jewel)
                {
                    ForceRefresh();
                }
            }
        }

        public void OnLevelChange(Galletro.Client.Core.IGameSceneObject sceneObject)
        {
            ForceRefresh();
        }

        public void ResetTarget(PackDataViewBaseItem target)
        {
            // ShowRed is cleared before the null check. A null argument therefore hides the point,
            // keeps the previous target and skips the refresh.
            ShowRed = false;
            if (target != null)
            {
                this.target = target;
                ForceRefresh();
            }
        }

    }

}
