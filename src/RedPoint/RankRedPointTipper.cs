/*
 * Rank parent badge with three children: role rank at index 0, daily wage at 1 and weekly camp
 * tasks at 2. When a child reports, the parent copies that child's ShowRed into its own state and
 * forces a refresh of itself and of that child.
 */
using UnityEngine;

namespace RedPoint
{
    public class RankRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            InitChildList(3);
            funcType = CRoleObject.FuncType.CampInfo;

            RoleRankRedPointTipper roleRankTipper = new RoleRankRedPointTipper();
            roleRankTipper.Init(this, 0);
            AddChild(roleRankTipper, 0);

            RankDailyWagePiontTipper dailyWageTipper = new RankDailyWagePiontTipper();
            dailyWageTipper.Init(this, 1);
            AddChild(dailyWageTipper, 1);

            WeekTaskRedPointTipper weekTaskRedPointTipper = new WeekTaskRedPointTipper();
            weekTaskRedPointTipper.Init(this, 2);
            AddChild(weekTaskRedPointTipper, 2);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.RankRedPointTipper, this);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            RPTTreeNode node = GetChild<RPTTreeNode>(childIndex);
            if (node != null)
            {
                // The parent takes the state of the child that reported last, not a combination of
                // all three. For example, if child 0 is on and child 1 then reports off, the
                // parent goes off.
                Update(node.ShowRed);
            }
            ForceRefresh();
            ForceRefreshChild(childIndex);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.RankRedPointTipper);
        }
    }
}
