/*
 * Groups the active skill item nodes under the skill panel. Each main skill whose template index
 * is below 5 gets a SkillItemRedPointTipper child at slot index-1. Skills that already exist are
 * replayed through the same add path at init, and later ones arrive through the skill-add
 * callback. The node's own evaluation is always false, and a change in any child refreshes this
 * node and all its children.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 主动技能栏红点。
    /// </summary>
    public class ActiveSkillRedPointTipper : RPTTreeNode
    {
        #region RPTTreeNode

        protected override void OnInit()
        {
            this.funcType = CRoleObject.FuncType.Skill;
            // Four slots, filled from template indices 1–4.
            this.InitChildList(4);
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ActiveSkillRedPointTipper, this);
            CheckSkillDatas();
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ActiveSkillRedPointTipper);
        }

        private void SkillAddCallBack(params object[] args)
        {
            SkillDataViewObjectItem info = args[0] as SkillDataViewObjectItem;
            if (!ObjectManager.mRole.IsMainSkill(info.skillID))
                return;
            // Template index 5 or higher has no slot in the four-child list. Index 4 maps to slot
            // 3.
            if (info.skillTpl.index >= 5)
                return;

            SkillItemRedPointTipper actveSkillItem = new SkillItemRedPointTipper();
            // The child keeps the template index as its Index, because its evaluation looks the
            // skill up by that index. Only its slot in this list is shifted down by one.
            actveSkillItem.Init(this, info.skillTpl.index);
            actveSkillItem.SetSkillInfo(info);
            this.AddChild(actveSkillItem, info.skillTpl.index - 1);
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

        protected override void SetListeners()
        {
            Instance.Get<SkillDataView>().RegistSkillAddCallBack(this.SkillAddCallBack);
        }

        protected override void UnsetListeners()
        {
            Instance.Get<SkillDataView>().UnRegistSkillAddCallBack(this.SkillAddCallBack);
        }

        private void CheckSkillDatas()
        {
            var skillList = Instance.Get<SkillDataView>().skillInfoDic;
            if (skillList != null && skillList.Count > 0)
            {
                foreach (var key in skillList)
                {
                    // Reuses the callback, so existing skills pass the same main-skill and index
                    // filters as new ones.
                    SkillAddCallBack(key.Value);
                }
            }
        }
        #endregion
    }
}
