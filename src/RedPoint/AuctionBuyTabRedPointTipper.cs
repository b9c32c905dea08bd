/*
 * Drives the trading-center buy tab badge, which is on when any favourited auction item has
 * reached its buy time. A repeating 5-second timer is started in SetListeners and destroyed by
 * name in UnsetListeners. On each tick it rechecks the favourites and forces a refresh only when
 * the result differs from the shown state. OnEvaluate then recomputes the state and passes ShowRed
 * to the panel callback set through SetPanelAction.
 */
using UnityEngine;
using Assets.Script.Common;
using System;

namespace RedPoint
{
    public class AuctionBuyTabRedPointTipper : RPTTreeNode
    {
        public System.Action<bool> minePanelAction = null;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.TradingCenter;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionBuyRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.AuctionBuyRedPointTipper);
        }

        protected override void SetListeners()
        {
            // The timer name is the key UnsetListeners uses to destroy it, so both strings must
            // stay equal.
            TimerManager.AddTimerRepeat("AuctionBuyTabRedPointTipper", 5f, RequestRedPointState);
        }

        protected override void UnsetListeners()
        {
            TimerManager.Destroy("AuctionBuyTabRedPointTipper");
        }

        protected override void OnEvaluate()
        {
            bool bRedPoint = false;
            if (null != ObjectManager.mRole.favAuctionItems)
            {
                foreach (var item in ObjectManager.mRole.favAuctionItems)
                {
                    // An item whose canBuyTime equals the current UTC time already counts, and the
                    // first match ends the search.
                    if (item.Value.canBuyTime <= UtilTools.GetUTCTime())
                    {
                        bRedPoint = true;
                        break;
                    }
                }
            }
            Update(bRedPoint);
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

        public void RequestRedPointState(object[] args)
        {
            bool bRedPoint = false;
            if (null != ObjectManager.mRole.favAuctionItems)
            {
                var recordData = ObjectManager.mRole.favAuctionItems;
                for (int idx = 0; idx < recordData.mList.Count; idx++)
                {
                    AuctionItem item = recordData[recordData.mList[idx]];
                    if (item.canBuyTime <= UtilTools.GetUTCTime())
                    {
                        bRedPoint = true;
                        break;
                    }
                }
            }
            // Refreshes only on a mismatch: computed true with ShowRed false, or computed false
            // with ShowRed true. When they agree nothing happens, so the 5-second poll does no
            // work while the state is steady.
            if ((bRedPoint && !ShowRed) || (!bRedPoint && ShowRed))
            {
                ForceRefresh();
            }
        }
    }
}
