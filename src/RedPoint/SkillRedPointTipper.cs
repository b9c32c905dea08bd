/*
 * Skill panel under the role panel, with active skills at child 0 and passive skills at child 1.
 * Its own evaluation is false, and a change in either child refreshes it and both children.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 角色面板->技能面板
    /// </summary>
    public class SkillRedPointTipper : RPTTreeNode
    {
        #region RPTTreeNode

        protected override void OnInit()
        {
            this.funcType = CRoleObject.FuncType.Skill;
            this.InitChildList(2);

            // 主动技能
            {
                var child = new ActiveSkillRedPointTipper();
                child.Init(this, 0);
                this.AddChild(child, 0);
            }

            // 被动技能
            {
                var child = new PassiveSkillRedPointTipper();
                child.Init(this, 1);
                this.AddChild(child, 1);
            }
            // Evaluated once both children exist, before registering with the manager.
            this.ForceRefresh();

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SkillRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SkillRedPointTipper);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            this.ForceRefresh();
            this.ForceRefreshAllChild();
        }

        protected override void OnEvaluate()
        {
            this.Update(false);
        }
        #endregion
    }
}
