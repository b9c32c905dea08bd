/*
 * Mall red point parent with a VIP item child at index 0 and a card child at index 1. Its own
 * evaluation passes false, and OnUpdate ORs that value with the ShowRed of each child whose
 * function is open for the role. As a result the mall shows red when any eligible child does. On
 * action it also forces every child to refresh, and the panel callback receives the children's
 * flags in index order.
 */
using System;
using System.Collections.Generic;

namespace RedPoint
{
    public class MallRedPointTipper : RPTTreeNode
    {
        public Action<List<bool>> minePanelAction;

        protected override void OnInit()
        {
            InitChildList(2);

            VipItemRedPointTipper vipItemTipper = new VipItemRedPointTipper();
            vipItemTipper.Init(this, 0);
            this.AddChild(vipItemTipper, 0);

            CardRedPointTipper cardTipper = new CardRedPointTipper();
            cardTipper.Init(this, 1);
            this.AddChild(cardTipper, 1);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MallRedPointTipper, this, 0);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MallRedPointTipper, 0);
        }

        protected override void OnEvaluate()
        {
            Update(false);
        }

        protected override void OnUpdate(bool real)
        {
            bool result = real;

            for (int i = 0; i < GetChildCount(); ++i)
            {
                RPTTreeNode child = GetChild<RPTTreeNode>(i);
                if (child == null)
                    continue;

                // A child with a funcType other than None counts only if CheckFuncActivity reports
                // its function open, while None children always count. Example: a child showing
                // red whose function is closed leaves the result false.
                if (child.funcType != CRoleObject.FuncType.None)
                {
                    if (!ObjectManager.mRole.CheckFuncActivity(child.funcType, false))
                        continue;
                }

                result |= child.ShowRed;
                // Stops at the first true, since further ORs cannot change the result.
                if (result)
                    break;
            }

            ShowRed = result;
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        protected override void OnAction()
        {
            base.OnAction();
            ForceRefreshAllChild();
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
                minePanelAction(GetStateArray());
        }

        /// <summary>
        /// Replaces any earlier callback, so unlike the card node only one panel callback is kept.
        /// </summary>
        public void SetPanelAction(Action<List<bool>> action)
        {
            minePanelAction = action;
        }

        public List<bool> GetStateArray()
        {
            List<bool> boolean = new List<bool>();
            for (int i = 0; i < GetChildCount(); ++i)
            {
                RPTTreeNode child = GetChild<RPTTreeNode>(i);
                if (child != null)
                {
                    boolean.Add(child.ShowRed);
                }
                else
                {
                    boolean.Add(false);
                }
            }

            return boolean;
        }
        
        public void GetRedPointsState()
        {
            base.Action();
        }
    }
}
