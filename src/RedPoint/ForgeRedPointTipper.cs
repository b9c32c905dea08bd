/*
 * Forge badge that turns on when the bag is nearly full of equipment. Any bag update forces a
 * re-evaluation, and OnRefreshPanel passes ShowRed to the callback set through SetPanelAction. The
 * bag badge holds this node as its child 0 and copies its state.
 */
using UnityEngine;
using Assets.Script.Common;

namespace RedPoint
{
    /// <summary>
    /// 装备强化（合成）红点
    /// </summary>
    public class ForgeRedPointTipper : RPTTreeNode
    {
        public System.Action<bool> minePanelAction = null;

        protected override void OnInit()
        {
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ForgeRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ForgeRedPointTipper);
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnFastUseCallBack);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnFastUseCallBack);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction(ShowRed);
            }
        }

        #region refresh state
        protected override void OnEvaluate()
        {
            // All five conditions must hold: the main panel is open, a role exists, the forge
            // function is unlocked, at most 2 bag slots are free, and the role has at least 30
            // equipment items. For example, 2 free slots and 30 items turn the badge on, while 3
            // free slots turn it off.
            if (UIManager.HasPanel<PlayerMainPanel>() == true
                && ObjectManager.mRole != null
                && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge, false) == true
                && Instance.Get<PackageDataView>().packageViewProp.FreePackBoxCount <= 2
                && ObjectManager.mRole.GetCertainKindOfItems(ItemInfoType.Equip).Count >= 30)
            {
                Update(true);
            }
            else
            {
                Update(false);
            }
        }
        #endregion

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        /// <summary>
        /// Every update type forces a refresh, with no filter on the item.
        /// </summary>
        public void OnFastUseCallBack(UpdataType updataType, string obj_index = null, string name = null)
        {
            ForceRefresh();
        }

        public void SetPanelAction(System.Action<bool> panelAction)
        {
            minePanelAction = panelAction;
        }

        public void GetRedPointsState()
        {
            Action();
        }
    }
}
