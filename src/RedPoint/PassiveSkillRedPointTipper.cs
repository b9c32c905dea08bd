/*
 * Root of the passive skill branch. It fills its four child slots with meridian nodes, each using
 * its slot index as its meridian type, and then puts the meridian item use node at index 3. It
 * registers itself with the red point manager under its kind and unregisters on release. Its own
 * evaluation is false, and any child change refreshes this node and every child.
 */
using UnityEngine;

namespace RedPoint
{
    public class PassiveSkillRedPointTipper : RPTTreeNode
    {
        public PassiveSkillRedPointTipper()
        {

        }
        protected override void OnInit()
        {
            this.funcType = CRoleObject.FuncType.Skill;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PassiveSkillRedPointTipper, this);
            AddMeridian();
        }

        private void AddMeridian()
        {
            this.InitChildList(4);
            for (int i = 0; i < this.GetChildCount(); i++)
            {
                MeridianRedPointTipper meridian = new MeridianRedPointTipper();
                // The slot index becomes the meridian type that MeridianRedPointTipper filters
                // skills by.
                meridian.Init(this, i);
                this.AddChild(meridian, i);
            }
            UseMeridianItemRedPointTipper useitem = new UseMeridianItemRedPointTipper();
            useitem.Init(this, 3);
            this.AddChild(useitem, 3);
            this.ForceRefresh();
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

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PassiveSkillRedPointTipper);
        }
    }
}
