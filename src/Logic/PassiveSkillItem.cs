/*
 * Draws one node of the passive skill tree. OnRefresh finds the skill by row and index, then uses
 * the player's record and the level-1 upgrade template to decide whether the node is lit, greyed,
 * or waiting on a prerequisite skill. A met prerequisite fills the connecting arrow with a tween
 * before lighting the node, and for an unlearned node it also spawns a glow effect. Selection is
 * shared by all nodes through the static selectObj and onSelectedEvent, and the glow is destroyed
 * on selection and on close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Logic
{
    public class PassiveSkillItem : SubPanelLogic
    {
        PassiveSkillInfo passiveSkillInfo;
        PassiveSkill passiveSkill;

        /// <summary>
        /// 被选中的对象
        /// </summary>
        public static PassiveSkillItem selectObj;
        /// <summary>
        /// Also static: one handler serves every node, and assigning it replaces the previous one.
        /// </summary>
        public static System.Action<PassiveSkill> onSelectedEvent;

        Image nextArrow;
        UGUISprite icon;
        Image active;
        /// <summary>
        /// Glow spawned when a prerequisite is met on an unlearned node. LoadEffectCallBack fills
        /// it.
        /// </summary>
        GameObject effect;
        GameObject normalEffect;
        Button passiveBtn;

        public override void Init()
        {
            icon = gameObject.FindChild<UGUISprite>("skillIcon");
            nextArrow = gameObject.FindChild<Image>("next");
            active = gameObject.FindChild<Image>("active");
            passiveBtn = gameObject.FindChild<Button>("inactive");
            BindButton(passiveBtn, () => OnClickPassiveSkill(), UIBase.ButtonAniType.none);
        }

        public override void Open(params object[] args)
        {
            Refresh(args);
        }

        protected override void OnRefresh(params object[] args)
        {
            // Anything other than exactly two args, skill row then index, leaves the node
            // unchanged.
            if (args != null && args.Length == 2)
            {
                int skillRow = (int)args[0];
                int skillIndex = (int)args[1];
                passiveSkill = ObjectManager.mRole.GetPassivitySkill(skillRow, skillIndex);
                if (passiveSkill == null)
                {
                    LogSystem.LogError("不存在此被动技能");
                    return;
                }
                //强化被动技能是显示强化技能的图标
                if (skillIndex % 3 == 0 && icon != null)
                {
                    icon.spriteName = passiveSkill.spriteName;
                    icon.setSpriteGrey(true);
                }
                passiveSkillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(passiveSkill.id);

                if (passiveSkillInfo == null)
                {
                    //没有客户端对应数据的时候。首先判断激活条件中的前置技能是否激活了
                    active.gameObject.SetActive(false);
                    // Prerequisites live on the level-1 row, keyed by the id plus "001".
                    PassiveSkillLvUpTemplate skillLvUpInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkill.id + "001");
                    if (skillLvUpInfo == null)
                    {
                        LogSystem.LogError("此被动技能不存在升级数据");
                        return;
                    }
                    // A preSkillId of 0 or below means no prerequisite, so the node is lit at
                    // once.
                    if (skillLvUpInfo.preSkillId > 0)
                    {
                        int preSkillLv = 0;
                        PassiveSkillInfo preSkillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(skillLvUpInfo.preSkillId);
                        // A prerequisite with no record counts as level 0.
                        if (preSkillInfo == null)
                        {
                            preSkillLv = 0;
                        }
                        else
                        {
                            preSkillLv = preSkillInfo.level;
                        }
                        if (skillLvUpInfo.preSkillLv <= preSkillLv)
                        {
                            if (nextArrow != null)
                            {
                                // The node lights only after the 0.5 second fill finishes. With no
                                // arrow object it stays unlit in this branch.
                                nextArrow.DOFillAmount(1f, 0.5f).SetEase(Ease.InQuint).OnComplete(() =>
                                {
                                    active.gameObject.SetActive(true);
                                    if (icon != null)
                                    {
                                        icon.setSpriteGrey(false);
                                    }
                                });
                            }
                        }
                        else
                        {
                            if (nextArrow != null)
                            {
                                // Unmet prerequisite with no record: the arrow empties at once,
                                // with no animation.
                                nextArrow.fillAmount = 0;
                            }
                            if (effect != null)
                            {
                                DestroyUtils.GameDestory(effect);
                            }
                        }
                    }
                    else
                    {
                        active.gameObject.SetActive(true);
                        if (icon != null)
                        {
                            icon.setSpriteGrey(false);
                        }
                    }
                }
                else
                {
                    // A learned node is shown lit with a full arrow at once, skipping the tween.
                    if (passiveSkillInfo.level > 0)
                    {
                        //有客户端数据的情况，进一步判断当前等级是否已经激活
                        active.gameObject.SetActive(true);
                        if (icon != null)
                        {
                            icon.setSpriteGrey(false);
                        }
                        if (nextArrow != null)
                        {
                            nextArrow.fillAmount = 1;
                        }
                    }
                    else if (passiveSkillInfo.level == 0)
                    {
                        // A record at level 0 repeats the prerequisite check, but first drops
                        // normalEffect and spawns the glow once the arrow fills. A negative level
                        // matches neither branch and changes nothing.
                        if (normalEffect != null)
                        {
                            DestroyUtils.GameDestory(normalEffect);
                        }
                        PassiveSkillLvUpTemplate skillLvUpInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkill.id + "001");
                        if (skillLvUpInfo == null)
                        {
                            LogSystem.LogError("此被动技能不存在升级数据");
                            return;
                        }
                        if (skillLvUpInfo.preSkillId > 0)
                        {
                            int preSkillLv = 0;
                            PassiveSkillInfo preSkillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(skillLvUpInfo.preSkillId);
                            if (preSkillInfo == null)
                            {
                                preSkillLv = 0;
                            }
                            else
                            {
                                preSkillLv = preSkillInfo.level;
                            }
                            if (skillLvUpInfo.preSkillLv <= preSkillLv)
                            {
                                if (nextArrow != null)
                                {
                                    nextArrow.DOFillAmount(1f, 0.5f).SetEase(Ease.InQuint).OnComplete(() =>
                                    {
                                        active.gameObject.SetActive(true);
                                        if (icon != null)
                                        {
                                            icon.setSpriteGrey(false);
                                        }
                                        if (effect == null)
                                        {
                                            // The effect name depends on the skill template's
                                            // index: multiples of 3 use EUI_Meridians05 and others
                                            // use EUI_Meridians04, so index 6 gets 05. The null
                                            // check, made when the tween ends, keeps a second glow
                                            // from being requested while one is stored.
                                            UtilTools.InstantiateUIEffect(transform, passiveSkill.index % 3 == 0 ? "EUI_Meridians05" : "EUI_Meridians04", Vector3.one, Vector3.zero, UIManager.GetPanelScript<SkillPanel>().UIFlag, LoadEffectCallBack);
                                        }
                                    });
                                }
                            }
                            else
                            {
                                // An unmet prerequisite here animates the arrow back to empty and
                                // then hides the active marker.
                                nextArrow.DOFillAmount(0, 0.5f).SetEase(Ease.InQuint).OnComplete(() =>
                                {
                                    active.gameObject.SetActive(false);
                                });
                                if (effect != null)
                                {
                                    DestroyUtils.GameDestory(effect);
                                }
                            }
                            // A prerequisite still at level 0 removes both effects, whatever the
                            // branches above did.
                            if (preSkillLv == 0)
                            {
                                if (effect != null)
                                {
                                    DestroyUtils.GameDestory(effect);
                                }
                                if (normalEffect != null)
                                {
                                    DestroyUtils.GameDestory(normalEffect);
                                }
                            }
                        }
                        else
                        {
                            active.gameObject.SetActive(true);
                            if (icon != null)
                            {
                                icon.setSpriteGrey(false);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Both effects are destroyed on close. The fields still hold the references
            // afterwards.
            if (effect != null)
            {
                DestroyUtils.GameDestory(effect);
            }
            if (normalEffect != null)
            {
                DestroyUtils.GameDestory(normalEffect);
            }
        }

        public void OnClickPassiveSkill()
        {
            OnSelected();
        }

        public void OnSelected()
        {
            if (onSelectedEvent != null)
            {
                onSelectedEvent(passiveSkill);
            }
            // The handler runs before selectObj is updated, so inside it selectObj still names the
            // previously selected node.
            selectObj = this;
            // Selecting a node removes its glow.
            if (effect != null)
            {
                DestroyUtils.GameDestory(effect);
            }
        }

        void LoadNormalEffect(GameObject go)
        {
            normalEffect = go;
        }

        /// <summary>
        /// Load callback passed to InstantiateUIEffect. It stores the spawned object so later
        /// refreshes, OnSelected and OnClose can destroy it.
        /// </summary>
        void LoadEffectCallBack(GameObject go)
        {
            effect = go;
        }
    }
}
