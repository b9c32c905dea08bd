using UnityEngine;
using Assets.Script.Common;

namespace RedPoint
{
    /// <summary>
    /// 竞技场红点
    /// </summary>
    public class ArenaRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Arena badge driven by fight result changes.
        /// </summary>
        bool fightResultTip = false;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Arena;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ArenaRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ArenaRedPointTipper);
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.arenaFightResultDataChangeCallback.AppendCalls(ArenaFightResultChange);
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.arenaFightResultDataChangeCallback.RemoveCalls(ArenaFightResultChange);
        }

        /// <summary>
        /// Reports the current fight result flag.
        /// </summary>
        protected override void OnEvaluate()
        {
            Update(fightResultTip);
        }

        public void RefreshRedPoint()
        {
            // Passes index 0 and the current flag to panelRefreshAction when it is set.
            if (panelRefreshAction != null)
                panelRefreshAction(0, fightResultTip);
        }

        void ArenaFightResultChange(params object[] args)
        {
            // A change to the fight result data sets the flag and triggers a re-evaluation.
            SetFightResultTip(true);
            ForceRefresh();
        }

        public void SetFightResultTip(bool real)
        {
            fightResultTip = real;
        }
    }
}
