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
        /// The flag is set to true on every evaluation, so this node reports red each time it is
        /// evaluated.
        /// </summary>
        protected override void OnEvaluate()
        {
            SetFightResultTip(true);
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
            // Any change to the fight result data triggers a full re-evaluation.
            ForceRefresh();
        }

        public void SetFightResultTip(bool real)
        {
            fightResultTip = real;
        }
    }
}
