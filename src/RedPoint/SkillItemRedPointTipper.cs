/*
 * One active skill slot. It lights when the skill at this node's Index is below the role's level
 * and the role has enough copper for the next upgrade. Role level and copper changes force a
 * re-evaluation.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 主动技能某个技能
    /// </summary>
    public class SkillItemRedPointTipper : RPTTreeNode
    {
        public SkillItemRedPointTipper()
        {

        }
        /// <summary>
        /// Replaced on every evaluation by a lookup on Index, so the value from SetSkillInfo only
        /// matters until the first evaluation.
        /// </summary>
        SkillDataViewObjectItem skill = null;
        #region RPTTreeNode

        protected override void OnInit()
        {
            this.funcType = CRoleObject.FuncType.Skill;
        }

        private void RefreshMoneyData(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
        {
            MoneyRecordData.CapitalType capitalType = (MoneyRecordData.CapitalType)itemKey;
            if (capitalType == MoneyRecordData.CapitalType.CAPITAL_COPPER)
            {
                this.ForceRefresh();
            }
        }
        private void PlayerLevelChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            this.ForceRefresh();
        }

        protected override void SetListeners()
        {
            BindPropManager.BindProp(ObjectManager.mRole, "Level", this.PlayerLevelChanged);
            ObjectManager.mRole.moneyData.RegistCallback(RefreshMoneyData);
        }

        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", this.PlayerLevelChanged);
            ObjectManager.mRole.moneyData.UnRegistCallback(RefreshMoneyData);
        }

        protected override void OnEvaluate()
        {
            // Index is the skill's template index, set by ActiveSkillRedPointTipper.
            skill = Instance.Get<SkillDataView>().GetSkillByIndex(this.Index);
            SkillLvUpTemplate tpl = ObjectManager.mRole.GetSkillUpGradeInfo(skill);
            // With no skill or no upgrade row, Update is not called and the previous state stays.
            if (skill == null || tpl == null)
                return;
            // Skill level must be strictly below role level. For example, skill 9 with role 10 can
            // light, but skill 10 with role 10 cannot.
            if (skill.level < ObjectManager.mRole.mLevel && tpl.capitalAmount <= ObjectManager.mRole.moneyData.MCopper)
                this.Update(true);
            else
                this.Update(false);
        }
        #endregion
        public void SetSkillInfo(SkillDataViewObjectItem info)
        {
            this.skill = info;
            this.ForceRefresh();
        }
    }
}
