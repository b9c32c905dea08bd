/*
 * Represents one meridian whose type equals this node's Index. Its 19 child slots hold passive
 * skill nodes at each skill's own index in 0–12 and acupoint nodes at 13–18. OnInit fills both
 * ranges. A child's change refreshes this node and only that child.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 经脉红点。
    /// </summary>
    public class MeridianRedPointTipper : RPTTreeNode
    {
        #region RPTTreeNode

        protected override void OnInit()
        {
            this.InitChildList(19);
            for (int i = 0; i < 13; i++)
            {
                // Empty skill positions are skipped, so their slots stay unfilled.
                PassiveSkill skill = ObjectManager.mRole.GetPassivitySkill(this.Index, i);
                if (skill == null)
                    continue;
                this.SkillAddCallBack(skill);
            }
            for (int i = 13; i < 19; i++)
            {
                AcupointRedPointTipper acupoint = new AcupointRedPointTipper();
                // Set before Init because AcupointRedPointTipper.OnInit reads type.
                acupoint.type = Index;
                acupoint.Init(this, i);
                this.AddChild(acupoint, i);
            }
        }

        /// <summary>
        /// 更新技能的入口函数
        /// </summary>
        /// <param name="info"></param>
        private void SkillAddCallBack(PassiveSkill info)
        {
            // Skills belonging to another meridian type are rejected here, even when passed in
            // directly.
            if (info.type != Index)
                return;
            PassiveItemRedPointTipper pasitem = new PassiveItemRedPointTipper();
            pasitem.Init(this, info.index);
            pasitem.SetSkillInfo(info);
            this.AddChild(pasitem, info.index);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            this.ForceRefresh();
            this.ForceRefreshChild(childIndex);
        }

        protected override void OnEvaluate()
        {
            this.Update(false);
        }
        #endregion
    }
}
