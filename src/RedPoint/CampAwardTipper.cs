/*
 * Camp-battle award badge, on while the stored award state is 0 and off for any other value.
 * RefreshData stores the new state and forces a re-evaluation.
 */
using UnityEngine;
using Assets.Script.Common;

namespace RedPoint
{
    public class CampAwardTipper : RPTTreeNode
    {
        int awardState = 0;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.CampBattleInfo;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.CampAwardTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.CampAwardTipper);
        }

        protected override void OnEvaluate()
        {
            // For example, state 0 shows the badge, while state 1 or -1 hides it.
            Update(awardState == 0 ? true : false);
        }

        public void RefreshData(int state)
        {
            awardState = state;
            ForceRefresh();
        }
    }
}
