/*
 * Daily wage badge, on while the role's DailyWageID property is non-zero. The property binding
 * copies the value into wageID on each change and forces a re-evaluation.
 */
using UnityEngine;
using Assets.Script.Common;
using Galletro.Client.Core;

namespace RedPoint
{
    public class RankDailyWagePiontTipper : RPTTreeNode
    {
        private int wageID;

        protected override void SetListeners()
        {
            BindPropManager.BindProp(ObjectManager.mRole, "DailyWageID", DailyWageChanged, true);
        }
        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "DailyWageID", DailyWageChanged);
        }

        private void DailyWageChanged(IGameSceneObject sceneObj)
        {
            sceneObj.QueryPropInt("DailyWageID", ref wageID);
            ForceRefresh();
        }

        protected override void OnEvaluate()
        {
            // Reads only the cached copy, so the state follows the last binding callback.
            Update(wageID != 0);
        }
    }
}
