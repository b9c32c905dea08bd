/*
 * Shows the trading-center sell tab badge when the role's AuctionProfit property is non-zero. The
 * property binding set in SetListeners forces a refresh on each change. OnEvaluate then reads the
 * value, updates the badge and hands ShowRed to the panel callback set through SetPanelAction.
 */
using UnityEngine;
using Assets.Script.Common;
using Galletro.Client.Core;

namespace RedPoint
{
    public class AuctionSellTabRedPointTipper : RPTTreeNode
    {
        public System.Action<bool> minePanelAction = null;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.TradingCenter;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionSellRedPointTipper, this);
        }

        protected override void SetListeners()
        {
            BindPropManager.BindProp(ObjectManager.mRole, "AuctionProfit", RefreshData, true);
        }
        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "AuctionProfit", RefreshData);
        }

        protected override void OnRelease()
        {
            // Clears the panel callback so later evaluations call nothing.
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionSellRedPointTipper);
        }

        protected override void OnEvaluate()
        {
            // Stays 0 if the query does not fill it, which leaves the badge off; any non-zero
            // value, such as 150, turns it on.
            int iSoldByrCopper = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("AuctionProfit", ref iSoldByrCopper);
            Update(iSoldByrCopper != 0);
            if (minePanelAction != null)
            {
                minePanelAction(ShowRed);
            }
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        public void SetPanelAction(System.Action<bool> panelAction)
        {
            minePanelAction = panelAction;
        }

        void RefreshData(IGameSceneObject sceneObj)
        {
            ForceRefresh();
        }
    }
}
