/*
 * Groups the trading-center badges under one parent, with the buy tab as child 0 and the sell tab
 * as child 1, each created and attached in OnInit. The parent's own evaluation is always false,
 * and any child report just forces the parent to refresh.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 交易所红点（包括购买与出售）
    /// </summary>
    public class AuctionRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.TradingCenter;
            // Two slots must be reserved before AddChild fills indices 0 and 1.
            InitChildList(2);

            AuctionBuyTabRedPointTipper auctionBuyRedPointTipper = new AuctionBuyTabRedPointTipper();
            auctionBuyRedPointTipper.Init(this, 0);
            AddChild(auctionBuyRedPointTipper, 0);


            AuctionSellTabRedPointTipper auctionSellRedPointTipper = new AuctionSellTabRedPointTipper();
            auctionSellRedPointTipper.Init(this, 1);
            AddChild(auctionSellRedPointTipper, 1);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionRedPointTipper);
        }

        protected override void OnEvaluate()
        {
            Update(false);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

    }

}
