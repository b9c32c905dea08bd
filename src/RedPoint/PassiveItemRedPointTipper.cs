/*
 * Lights a passive skill node when its next level can be bought. The role level, copper and skill
 * points must all be enough, plus a prerequisite skill level when the level row names one. Level,
 * skill point, copper and passive reset events each force a re-evaluation. SetSkillInfo must
 * supply the skill, otherwise evaluation does nothing.
 */
using UnityEngine;
using Logic;

namespace RedPoint
{
    public class PassiveItemRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Null until SetSkillInfo runs.
        /// </summary>
        private PassiveSkill skill;
        #region RPTTreeNode
        private void SkillPointChangeCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
        {
            this.ForceRefresh();
        }

        private void PassiveSkillResetCallBack(params object[] args)
        {
            this.ForceRefresh();
        }
        private void RefreshMoneyData(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
        {
            // Only copper changes matter, since copper is the one currency the upgrade check
            // reads.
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

        protected override void OnEvaluate()
        {
            // Below the meridian unlock level no upgrade is offered, whatever the skill's state.
            if (ObjectManager.mRole != null && ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("MeridianLevel"))
            {

                this.Update(false);
                return;
            }

            // With no skill assigned, Update is not called, so the previous state stays.
            if (skill == null)
                return;
            PassiveSkillInfo info = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(skill.id);
            if (info == null)
            {
                // An unlearned skill counts as level 0, so the row for level 1 decides.
                RefreshUpgradeRedPoint(skill, 0);
            }
            else
            {
                // Uses the skill object held by the record rather than the one passed to
                // SetSkillInfo.
                RefreshUpgradeRedPoint(info.passiveSkill, info.level);
            }
        }
        /// <summary>
        /// 能否升级
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="level"></param>
        private void RefreshUpgradeRedPoint(PassiveSkill skill, int level)
        {
            // Key is skill ID + the next level in three digits, e.g. skill 5 at level 2 looks up "5003"
            // and at level 9 "5010"; a missing row means the skill is at its maximum level.
            PassiveSkillLvUpTemplate tpl = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skill.id, level + 1);
            if (tpl != null)
            {
                // A preSkillId of 0 means the level has no prerequisite skill.
                if (tpl.preSkillId == 0)
                {
                    if (ObjectManager.mRole.mLevel >= tpl.roleLimitLv && ObjectManager.mRole.moneyData.MCopper >= tpl.capitalAmount &&
                        ObjectManager.mRole.SkillPoint >= tpl.costSkillPoint)
                        this.Update(true);
                    else
                        this.Update(false);
                }
                else
                {
                    int passiveSkillLevel = 0;
                    PassiveSkillInfo info = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(tpl.preSkillId);
                    // A missing record for the prerequisite counts as level 0, so any preSkillLv
                    // above 0 fails.
                    if (info == null)
                        passiveSkillLevel = 0;
                    else
                        passiveSkillLevel = info.level;

                    if (ObjectManager.mRole.mLevel >= tpl.roleLimitLv &&
                        ObjectManager.mRole.moneyData.MCopper >= tpl.capitalAmount &&
                        passiveSkillLevel >= tpl.preSkillLv &&
                        ObjectManager.mRole.SkillPoint >= tpl.costSkillPoint)
                        this.Update(true);
                    else
                        this.Update(false);
                }
            }
                //大于经脉 等级上限
            else
                this.Update(false);

        }

        protected override void SetListeners()
        {
            // Role level and skill points are bound as properties. Copper and resets come through
            // record callbacks.
            BindPropManager.BindProp(ObjectManager.mRole, "Level", this.PlayerLevelChanged);
            BindPropManager.BindProp(ObjectManager.mRole, "SkillPoint", this.SkillPointChangeCallBack);
            ObjectManager.mRole.moneyData.RegistCallback(RefreshMoneyData);
            ObjectManager.mRole.passiveSkillRecordData.RegistPassiveSkillResetCallBack(this.PassiveSkillResetCallBack);
        }

        protected override void UnsetListeners()
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "SkillPoint", this.SkillPointChangeCallBack);
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", this.PlayerLevelChanged);
            ObjectManager.mRole.moneyData.UnRegistCallback(RefreshMoneyData);
            ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillResetCallBack(this.PassiveSkillResetCallBack);
        }
        public void SetSkillInfo(PassiveSkill info)
        {
            this.skill = info;
            // Evaluates right away so the point is correct as soon as the skill is known.
            this.ForceRefresh();
        }
        #endregion
    }
}
