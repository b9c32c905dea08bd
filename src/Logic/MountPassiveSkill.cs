/*
 * Shows one mount passive skill slot. Open takes the skill, its slot index and its level, draws
 * the level label and a grey or coloured icon, and works out the red point from the active mount,
 * item counts and templates. A click shows the selection frame and reports skill, level and index
 * through onSelectEvent. The frame stays on until the owner calls ClickFocusOut.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Logic
{
    public class MountPassiveSkill : SubPanelLogic
    {
        int skillIndex;
        bool showRed;
        /// <summary>
        /// Holds the red-point result from the last Open. It is only recomputed when the RedPoint
        /// child exists, so otherwise it keeps its previous value.
        /// </summary>
        public bool ShowRed { get { return showRed; } }
        Image passiveSkillIcon;
        Button passiveBtn;
        Text passiveSkillLv;

        /// <summary>
        /// Receives the skill, its level and its slot index. A click does nothing at all while this
        /// has no subscriber.
        /// </summary>
        public Action<MountSkill, int, int> onSelectEvent;

        public string passiveSkillId;
        int lv;
        Image skillSelectedImg;
        Image redPointImg;

        MountSkill passiveSkill;

        public override void Init()
        {
            passiveSkillIcon = gameObject.FindChild<Image>("SkillIcon");
            passiveBtn = gameObject.FindChild<Button>("SkillIconBG");
            passiveSkillLv = gameObject.FindChild<Text>("SkillLevelText");
            redPointImg = gameObject.FindChild<Image>("RedPoint");
            skillSelectedImg = gameObject.FindChild<Image>("SkillSelected");

            BindButton(passiveBtn, () => OnClickPassiveSkill(), UIBase.ButtonAniType.shake);
        }

        public override void Open(params object[] args)
        {
            // Null args leave every field as it was. Otherwise args must hold a MountSkill, the
            // slot index and the level, in that order, or the casts throw.
            if (args == null)
            {
                return;
            }
            passiveSkill = (MountSkill)args[0];
            skillIndex = (int)args[1];
            lv = (int)args[2];
            passiveSkillId = passiveSkill.SkillId;
            // Level 0 means not learned, which gives no label and a grey icon; level 3 shows
            // "LV.3".
            passiveSkillLv.text = lv == 0 ? string.Empty : "LV." + lv;

            if (lv > 0)
            {
                passiveSkillIcon.Grey(false);
            }
            else
            {
                passiveSkillIcon.Grey(true);
            }

            if (redPointImg != null)
            {
                showRed = ShowRedPointTipper(passiveSkillId, lv);
                redPointImg.gameObject.SetActive(showRed);
            }
        }

        public void OnClickPassiveSkill()
        {
            if (onSelectEvent != null)
            {
                if (lv <= 0)
                {
                    // A locked skill also pops up its description, looked up under the skill id
                    // plus "_Des", before the selection is reported.
                    SystemText.ShowNoneSystemText(TextManager.GetUIString(passiveSkill.SkillId + "_Des"), true);
                }
                if (skillSelectedImg != null)
                {
                    skillSelectedImg.gameObject.SetActive(true);
                }

                onSelectEvent(passiveSkill, lv, skillIndex);
            }
        }

        public void ClickFocusOut()
        {
            if (skillSelectedImg != null)
            {
                skillSelectedImg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 红点显示条件
        /// </summary>
        public bool ShowRedPointTipper(string passiveSkillId, int lv)
        {
            MountDataViewObjectItem remoteMount = Instance.Get<MountDataView>().GetActiveRemoteMount();

            // Without an active mount no red point is shown at any level.
            if (remoteMount == null) { return false; }

            if (lv == 0)
            {
                MountSkillUnlock unLockSkillConfig = TemplateManager.GetTemplateData<MountSkillUnlockData>().GetMountSkillUnlockConfig(passiveSkillId);
                int needNum = unLockSkillConfig.needNum;
                string needItemId = unLockSkillConfig.itemId;
                int bookNum = ObjectManager.mRole.GetItemCountByItemId(needItemId);
                // Unlock hint: the player has enough of the required item and the mount's step
                // level is at least the unlock step.
                return (bookNum >= needNum && !(remoteMount.stepLevel < unLockSkillConfig.unlockStep));
            }
            else
            {
                // The upgrade hint reads the next level's config, keyed by the id plus lv+1 as
                // text, so id "X" at level 2 looks up "X3". A missing config, as past the top
                // level, gives false.
                MountSkillConfig mountSkillLvupData = TemplateManager.GetTemplateData<MountSkillConfigData>().GetMountSkillConfig(passiveSkillId + (lv+1));
                if (mountSkillLvupData != null)
                {
                    int needCopper = mountSkillLvupData.needGoldCoin;
                    int needPageNum = mountSkillLvupData.needNum;
                    int havePageNum = ObjectManager.mRole.GetItemCountByItemId(mountSkillLvupData.itemId);
                    // All four must hold: enough pages, enough copper, role level divided by 10
                    // (integer division) at least lv, and mount step level above lv. For example,
                    // role level 29 allows up to lv 2.
                    return (
                        havePageNum >= needPageNum &&
                        ObjectManager.mRole.moneyData.MCopper >= needCopper &&
                         (ObjectManager.mRole.mLevel / 10 >= lv) &&
                         remoteMount.stepLevel>lv
                        );
                }
                else { return false; }
            }
        }


    }
}
