/*
 * Parent red point for the equipment screen. For each equipped item it keeps a fixed block of
 * child slots, one slot per EquipBtnType below End, holding strengthen, gem, cast, refine and
 * enchant tippers. Children are created when first needed and retargeted on later calls. Children
 * come from the current equipment at init, and the equipment add and remove events add or retarget
 * them later. Any child change forces this node to refresh. On a panel refresh, the ShowRed values
 * of the children are copied by slot into a 40-entry array and passed to the registered panel
 * callback.
 */
using System.Collections.Generic;

namespace RedPoint
{
    public class EquipRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Indexed by child slot, the same slot numbers AddChildrenTipper computes, so the panel
        /// reads block (index - 1) for equipment index.
        /// </summary>
        private bool[] stateBools = new bool[40];
        public System.Action<bool[]> minePanelAction;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Melt;
            // Slot capacity matches the length of stateBools. GetStateArray writes one entry per
            // child slot into that array.
            InitChildList(40);
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.EquipRedPointTipper, this);
            // Runs during OnInit, so children exist for equipment already present before the add
            // and remove events are subscribed.
            CheckEquipData();
        }

        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.EquipRedPointTipper);
        }

        protected override void SetListeners()
        {
            Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment += RefreshEquipData;
            Instance.Get<RoleEquipmentInfo>().m_OnRemoveEquipment += RefreshEquipData;
        }

        protected override void UnsetListeners()
        {
            Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment -= RefreshEquipData;
            Instance.Get<RoleEquipmentInfo>().m_OnRemoveEquipment -= RefreshEquipData;
        }

        protected override void OnEvaluate()
        {
            // The node's own evaluation always reports false. Child changes reach it through
            // OnEffectByChild instead.
            Update(false);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                // The state array is rebuilt only when a callback is set, so without a panel it
                // can be stale.
                GetStateArray();
                minePanelAction.Invoke(stateBools);
            }
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        /// <summary>
        /// 检测装备数据
        /// </summary>
        void CheckEquipData()
        {
            Dictionary<string, PackDataViewEquipmentItem> curEquipInfos = Instance.Get<RoleEquipDataView>().m_EquipDatas;
            if (curEquipInfos != null && curEquipInfos.Count > 0)
            {
                foreach (var item in curEquipInfos)
                {
                    AddChildrenTipper(item.Value, item.Value.index);
                    // ForceRefresh runs once per equipped item inside the loop, not once after it.
                    ForceRefresh();
                }
            }
        }
        /// <summary>
        /// 刷新装备数据
        /// </summary>
        /// <param name="index"></param>
        void RefreshEquipData(int index)
        {
            // The same call handles add and remove. Whatever item is found at the index becomes
            // the target of the existing or new children.
            PackDataViewBaseItem equipData = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(index);
            AddChildrenTipper(equipData, index);
            ForceRefresh();
        }
        /// <summary>
        /// 添加子节点
        /// </summary>
        /// <param name="info"> 装备信息 </param>
        /// <param name="index"> 装备Key值 </param>
        void AddChildrenTipper(PackDataViewBaseItem info, int index)
        {
            // Slot blocks are laid out by equipment index starting at 1. Index 1 uses slots 0 to
            // End-1, index 2 uses End to 2*End-1, and so on.
            int origin = (index - 1) * (int)CRoleObject.EquipBtnType.End;
            for (int i = 0; i < (int)CRoleObject.EquipBtnType.End; i++)
            {
                int curValue = i + origin;
                // If the slot is empty a new child of the case's type is created; otherwise the
                // existing one is reused.
                RPTTreeNode node = GetChild<RPTTreeNode>(curValue);
                switch (i)
                {
                    case (int)CRoleObject.EquipBtnType.Streng:  //- 强化
                        if (node == null)
                        {
                            EquipStrengthenRedPointTipper equipStrengthenRedPointTipper = new EquipStrengthenRedPointTipper();
                            equipStrengthenRedPointTipper.Init(this, curValue);
                            equipStrengthenRedPointTipper.ResetTarget(info);
                            AddChild(equipStrengthenRedPointTipper, curValue);
                        }
                        else
                        {
                            // This cast assumes the slot was filled by this same case earlier. A
                            // different node type there would throw InvalidCastException.
                            EquipStrengthenRedPointTipper equipStrengthenRedPointTipper = (EquipStrengthenRedPointTipper)node;
                            equipStrengthenRedPointTipper.ResetTarget(info);
                        }
                        break;

                    case (int)CRoleObject.EquipBtnType.Gem:     //- 宝石
                        if (node == null)
                        {
                            EquipGemMountRedPointTipper gemMountTipper = new EquipGemMountRedPointTipper();
                            gemMountTipper.Init(this, curValue);
                            gemMountTipper.ResetTarget(info);
                            AddChild(gemMountTipper, curValue);
                        }
                        else
                        {
                            EquipGemMountRedPointTipper gemMountTipper = (EquipGemMountRedPointTipper)node;
                            gemMountTipper.ResetTarget(info);
                        }
                        break;

                    case (int)CRoleObject.EquipBtnType.Cast:    //- 铸魂
                        if (node == null)
                        {
                            EquipCastRedPointTipper equipCastRedPointTipper = new EquipCastRedPointTipper();
                            equipCastRedPointTipper.Init(this, curValue);
                            equipCastRedPointTipper.ResetTarget(info);
                            AddChild(equipCastRedPointTipper, curValue);
                        }
                        else
                        {
                            EquipCastRedPointTipper equipCastRedPointTipper = (EquipCastRedPointTipper)node;
                            equipCastRedPointTipper.ResetTarget(info);
                        }
                        break;

                    case (int)CRoleObject.EquipBtnType.Refine:  //- 精炼
                        // The refine child is only created, never retargeted, because its
                        // evaluation uses no target.
                        if (node == null)
                        {
                            EquipRefineRedPointTipper equipRefineRedPointTipper = new EquipRefineRedPointTipper();
                            equipRefineRedPointTipper.Init(this, curValue);
                            AddChild(equipRefineRedPointTipper, curValue);
                        }
                        break;

                    case (int)CRoleObject.EquipBtnType.Elf: //- 附灵
                        if (node == null)
                        {
                            EquipEnchantRedPointTipper equipEnchantRedPointTipper = new EquipEnchantRedPointTipper();
                            equipEnchantRedPointTipper.Init(this, curValue);
                            equipEnchantRedPointTipper.ResetTarget(info);
                            AddChild(equipEnchantRedPointTipper, curValue);
                        }
                        else
                        {
                            EquipEnchantRedPointTipper equipEnchantRedPointTipper = (EquipEnchantRedPointTipper)node;
                            equipEnchantRedPointTipper.ResetTarget(info);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 获得 装备状态数组
        /// </summary>
        void GetStateArray()
        {
            // Empty slots are written as false so a slot from a removed child does not keep an old
            // true.
            for (int i = 0; i < GetChildCount(); i++)
            {
                RPTTreeNode targetNode = GetChild<RPTTreeNode>(i);
                if (targetNode != null)
                {
                    stateBools[i] = targetNode.ShowRed;
                }
                else
                {
                    stateBools[i] = false;
                }
            }
        }

        /// <summary>
        /// 设置 回调
        /// </summary>
        /// <param name="panelAction"></param>
        public void SetPanelAction(System.Action<bool[]> panelAction)
        {
            minePanelAction = panelAction;
        }


        public void GetRedPointsState()
        {
            // Action comes from the base node.
            Action();
        }
    }
}
