/*
 * Shows the selected partner's two skills: the first skillArray entry, which is the active skill,
 * and AwakenSkill. For each it shows icons, level labels, current and next-level descriptions,
 * upgrade cost and buttons, plus the skill-point count with its regeneration countdown. Opening
 * registers the skill-view and choose-partner callbacks, draws the UI with skill 0 selected, and
 * reads the point interval for the role's VIP level. The public StartSkillPointTimer stores the
 * elapsed time and binds the role's point and bought-count properties, and point changes drive the
 * named timer "RolePointTimer". Level updates come in through UpdateSkillInfo. Closing unbinds
 * everything, destroys the timer and resets every counter field to its initial value.
 */
using Galletro.PropDefine;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Com.Game.Manager;

public class SubPartnerSkill : PartnerPanelLogic
{
    GameObject activePart;
    Image imageSkill1;
    Image imageSkill2;

    Text textSkill1Level;
    Text textSkill2Level;
    Text textSkillName;
    Text textSkillDesc;
    Text textSkillNextDesc;

    Text textSkillNextRequire;

    Text textSkillPoint;
    Text textConsume;
    Button btnSkillUpgrade;
    Button btnAwake;


    GameObject costumePartGo;

    /// <summary>
    /// Seconds between point gains, from the VIP template's timeInterval in milliseconds; integer
    /// division truncates, so 90500 ms becomes 90 s.
    /// </summary>
    int pointGetInterval;
    /// <summary>
    /// Last value read from the role property "PetSkillPoint"; upgrades are refused while it is
    /// zero or below.
    /// </summary>
    int skillPoints;
    /// <summary>
    /// Point cap used by the display and the timer comparisons; only set here and reset to 10 on
    /// close.
    /// </summary>
    int curVipMaxPoint = 10;
    /// <summary>
    /// True until the first AddPointTimer, which derives the first countdown from lastGetTime;
    /// later timers run a full interval.
    /// </summary>
    bool newSetTimer = true;

    int pointGetTimeLeft;
    /// <summary>
    /// Elapsed time since the last point gain, given to StartSkillPointTimer and compared with
    /// pointGetInterval in seconds.
    /// </summary>
    long lastGetTime;

    //buy skillPoint
    int buyPointTime;

    /// <summary>
    /// Dim tint for icons of skills the partner does not have.
    /// </summary>
    readonly Color grayColor = new Color(1, 1, 1, 0.2f);
    /// <summary>
    /// 0 is the active skill, 1 the awaken skill, -1 none; OnClickSkillBtn redraws only when this
    /// changes or a redraw is forced.
    /// </summary>
    int curSelectSkillIndex = -1;

    protected override void OnInit()
    {
        base.OnInit();

        activePart = gameObject.FindChild("Bottom");
        imageSkill1 = gameObject.FindChild<Image>("Top/ShowSkill1/SkillBtn1BG/SkillBtn1");
        imageSkill2 = gameObject.FindChild<Image>("Top/ShowSkill2/SkillBtn2BG/SkillBtn2");

        textSkill1Level = gameObject.FindChild<Text>("Top/ShowSkill1/SkillLevelText");
        textSkill2Level = gameObject.FindChild<Text>("Top/ShowSkill2/SkillLevelText");

        textSkillName = gameObject.FindChild<Text>("Mid/SkillIntroduce/Content/SkilllDescription1/SkilllName");
        textSkillDesc = gameObject.FindChild<Text>("Mid/SkillIntroduce/Content/SkilllDescription1/SkilllDescriptionInfo");
        textSkillNextDesc = gameObject.FindChild<Text>("Mid/SkillIntroduce/Content/SkilllDescription2/SkilllDescriptionInfo");

        {
            costumePartGo = gameObject.FindChild("Bottom/CostumePart");

            textConsume = costumePartGo.FindChild<Text>("SkillConsumeNum");
            textSkillPoint = costumePartGo.FindChild<Text>("SkillPoint");

            btnSkillUpgrade = gameObject.FindChild<Button>("BtnSkillLevelUp");
        }

        textSkillNextRequire = gameObject.FindChild<Text>("Mid/SkillIntroduce/Content/SkilllDescription2/SkillRequire");

        btnAwake = gameObject.FindChild<Button>("Bottom/BtnAwake");

        // Icon clicks pass change=false, so clicking skill 0 also calls the panel's
        // PlaySkillAniamtion.
        BindButton(imageSkill1.GetComponent<Button>(), delegate
        {
            OnClickSkillBtn(0, false);
        });

        BindButton(imageSkill2.GetComponent<Button>(), delegate
        {
            OnClickSkillBtn(1, false);
        });

        BindButton(btnSkillUpgrade, OnClickSkillUpBtn, UIBase.ButtonAniType.none, true, 0.5f);

        // Switches the parent panel to the Awake tab; this button is shown only when the selected
        // skill is at level 0 and a level-1 entry exists.
        BindButton(btnAwake, delegate
        {
            partnerPublicData.PartnerPanel.ChangeTab(PartnerPanel.SubPanelType.Awake);
        });
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        FirstOpenUI();
    }

    protected override void OnClose()
    {
        base.OnClose();

        UnRegistCallBack();

        // The countdown is destroyed by name so it stops while the panel is hidden.
        TimerManager.Destroy("RolePointTimer");

        pointGetInterval = 0;

        skillPoints = 0;

        curVipMaxPoint = 10;

        newSetTimer = true;

        pointGetTimeLeft = 0;

        lastGetTime = 0;

        buyPointTime = 0;

        curSelectSkillIndex = -1;
    }

    void FirstOpenUI()
    {
        RegistCallBack();

        RefreshUI();

        // use only once.
        {
            PartnerSkillPointTpl pspt = TemplateManager.GetTemplateData<PartnerSkillPointData>().GetSkillPointInfoByVipLevel(ObjectManager.mRole.VipLevel);
            pointGetInterval = pspt.timeInterval / 1000;
        }
    }

    void RefreshUI(params object[] args)
    {
        PartnerRecordItem pri = partnerPublicData.CurSelectPartnerData;

        if (null != pri && null != pri.GetTpl())
        {
            PartnerSkillInfoTpl pst = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(pri.GetTpl().skillArray[0]);
            BindImage(imageSkill1, ResourceDefine.PetSkillIconPath + pst.Icon, null);

            pst = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(pri.GetTpl().AwakenSkill);
            // The delegate given for the awaken icon requests a skill-point query and redraws both
            // skill icons.
            BindImage(imageSkill2, ResourceDefine.PetSkillIconPath + pst.Icon, delegate
            {
                MessageHandler.OnLogicQueryPartnerSkillPoint();
                RefreshSkillIcon();
            });
            
            // Level labels and the bottom part appear only while the partner's state is
            // STATE_WORK.
            if (pri.state == (int)ObjectDataState.STATE_WORK)
            {
                activePart.SetActive(true);
                textSkill1Level.gameObject.SetActive(true);
                textSkill2Level.gameObject.SetActive(true);
            }
            else
            {
                activePart.SetActive(false);
                textSkill1Level.gameObject.SetActive(false);
                textSkill2Level.gameObject.SetActive(false);
            }

            // Forces selection of skill 0 with change=true, so the description redraws even when
            // index 0 is already selected, and the animation call is skipped.
            OnClickSkillBtn(0, true);
        }
    }

    /// <summary>
    /// args[0] is a skill id and args[1] a boxed int level, where -1 means read it from
    /// PartnerSkillDataView. It routes to the active or awaken refresh with bSelect true, and
    /// ignores a skill matching neither.
    /// </summary>
    void UpdateSkillInfo(params object[] args)
    {
        string skill = args[0].ToString();
        int level = (int)args[1];

        PartnerRecordItem pri = partnerPublicData.CurSelectPartnerData;

        if (null != pri)
        {
            if (pri.GetTpl().skillArray[0] == skill)
            {
                RefreshActiveSkill(skill, level, true);
            }
            else if (pri.GetTpl().AwakenSkill == skill)
            {
                RefreshAwakeSkill(skill, level, true);
            }
        }
    }

    void RefreshSkillIcon()
    {
        PartnerRecordItem pr = partnerPublicData.CurSelectPartnerData;
        RefreshActiveSkill(pr.GetTpl().skillArray[0]);
        RefreshAwakeSkill(pr.GetTpl().AwakenSkill);
    }

    /// <summary>
    /// Owned skill: colored icon with a level label, the level read from the view when -1 is
    /// passed. Unowned: gray icon, hidden label, and level 1 for the description.
    /// </summary>
    void RefreshActiveSkill(string skill, int level = -1, bool bSelect = false)
    {
        PartnerRecordItem pri = partnerPublicData.CurSelectPartnerData;

        if (null != pri && null != pri.GetTpl())
        {
            if (null != Instance.Get<PartnerSkillDataView>().partnerSkills
                && Instance.Get<PartnerSkillDataView>().partnerSkills.ContainsKey(skill))
            {
                if (level == -1)
                {
                    level = Instance.Get<PartnerSkillDataView>().partnerSkills[skill];
                }

                textSkill1Level.gameObject.SetActive(true);
                BindText(textSkill1Level, string.Format(TextManager.GetUIString("CreateRoleLv"), level));
                imageSkill1.color = Color.white;
            }
            else
            {
                level = 1;

                textSkill1Level.gameObject.SetActive(false);
                imageSkill1.color = grayColor;
                imageSkill1.SetMaterialDirty();
            }

            // Turning the Image off and on makes Unity UI rebuild the graphic so the new color
            // shows.
            imageSkill1.enabled = false;
            imageSkill1.enabled = true;

            if (bSelect && curSelectSkillIndex == 0)
            {
                RefreshSkillDescPart(skill, level);
            }
        }
    }

    void RefreshAwakeSkill(string skill, int level = -1, bool bSelect = false)
    {
        PartnerRecordItem pri = partnerPublicData.CurSelectPartnerData;

        if (null != pri && null != pri.GetTpl())
        {
            if (null != Instance.Get<PartnerSkillDataView>().partnerSkills
                && Instance.Get<PartnerSkillDataView>().partnerSkills.ContainsKey(skill))
            {
                if (level == -1)
                {
                    level = Instance.Get<PartnerSkillDataView>().partnerSkills[skill];
                }

                textSkill2Level.gameObject.SetActive(true);
                BindText(textSkill2Level, string.Format(TextManager.GetUIString("CreateRoleLv"), level));
                imageSkill2.color = Color.white;
            }
            else
            {
                // An unowned awaken skill counts as level 0, which makes RefreshSkillDescPart show
                // the "_0Desc" text and the Awake button.
                level = 0;

                imageSkill2.color = grayColor;
                textSkill2Level.gameObject.SetActive(false);
            }

            imageSkill2.enabled = false;
            imageSkill2.enabled = true;

            if (bSelect && curSelectSkillIndex == 1)
            {
                RefreshSkillDescPart(skill, level);
            }
        }
    }

    /// <summary>
    /// Templates are looked up by skill and level, e.g. skill "S" at level 2 reads pack "S_2" for
    /// the current text and "S_3" plus level 3 for the next. With no next-level template the
    /// max-level text shows and every button is hidden.
    /// </summary>
    void RefreshSkillDescPart(string skill, int level)
    {
        PropPack pp = new PropPack();
        PartnerSkillTpl skillInfoTpl = null;

        string textDesc = string.Empty;

        PartnerSkillInfoTpl pst = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(skill);

        BindText(textSkillName, TextManager.GetNameString(pst.skillName));

        if (level > 0)
        {
            pp = new PropPack(TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(skill + "_" + level));
            skillInfoTpl = TemplateManager.GetTemplateData<PartnerSkillData>().GetSkillUpInfoByIDAndLevel(skill, level);
            textDesc = ObjectManager.mRole.ShowSkillDes(TextManager.GetString(skillInfoTpl.skillDes), pp);
            BindText(textSkillDesc, textDesc);
        }
        else
        {
            // Level 0 has no skill template, so a system string keyed by skill id plus "_0Desc"
            // describes it.
            BindText(textSkillDesc, TextManager.GetSysString("" + pst.skillID + "_0Desc"));
        }

        pp = new PropPack(TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(skill + "_" + (level + 1)));
        skillInfoTpl = TemplateManager.GetTemplateData<PartnerSkillData>().GetSkillUpInfoByIDAndLevel(skill, level + 1);

        if (null != skillInfoTpl)
        {
            textDesc = ObjectManager.mRole.ShowSkillDes(TextManager.GetString(skillInfoTpl.skillDes), pp);
            BindText(textSkillNextDesc, textDesc);

            textConsume.gameObject.SetActive(true);
            textSkillNextDesc.gameObject.SetActive(true);

            // The cost shows red when the copper is not above it, so an exact match is red too;
            // otherwise it is green.
            if (ObjectManager.mRole.moneyData.MCopper <= skillInfoTpl.consumeMN)
            {
                BindText(textConsume, LabelTool.RedString(skillInfoTpl.consumeMN.ToString()));
            }
            else
            {
                BindText(textConsume, LabelTool.GreenString(skillInfoTpl.consumeMN.ToString()));
            }

            // Level 0 offers only the Awake button; higher levels show the upgrade button, cost
            // and the needed step level.
            if (0 == level)
            {
                btnAwake.gameObject.SetActive(true);
                btnSkillUpgrade.gameObject.SetActive(false);
                costumePartGo.SetActive(false);

                textSkillNextRequire.gameObject.SetActive(false);
            }
            else
            {
                costumePartGo.SetActive(true);

                btnAwake.gameObject.SetActive(false);
                btnSkillUpgrade.gameObject.SetActive(true);

                textSkillNextRequire.gameObject.SetActive(true);
                BindText(textSkillNextRequire, string.Format(TextManager.GetUIString("RolePanel_SkillNeedStep"), skillInfoTpl.needStepLevel));
            }
        }
        else
        {
            textSkillNextRequire.gameObject.SetActive(true);
            BindText(textSkillNextRequire, TextManager.GetUIString("RolePanel_Error_RoleStepMax"));

            btnSkillUpgrade.gameObject.SetActive(false);
            btnAwake.gameObject.SetActive(false);
            costumePartGo.SetActive(false);

            textSkillNextDesc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any index other than 0, including -1, yields AwakenSkill.
    /// </summary>
    string GetCurSkillID()
    {
        string id = string.Empty;
        PartnerRecordItem pri = partnerPublicData.CurSelectPartnerData;

        if (curSelectSkillIndex == 0)
        {
            id = pri.GetTpl().skillArray[0];
        }
        else
        {
            id = pri.GetTpl().AwakenSkill;
        }

        return id;
    }

    /// <summary>
    /// Checks run in order: points above zero, a next-level template, the partner's stepLevel at
    /// least needStepLevel, then money. Each failure shows its own message and stops.
    /// </summary>
    void OnClickSkillUpBtn()
    {
        PartnerRecordItem pr = partnerPublicData.CurSelectPartnerData;

        if (null != pr && null != pr.GetTpl() && null != pr.GetPartnerVo())
        {
            string id = GetCurSkillID();

            if (skillPoints <= 0)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RolePanel_Error_SkillPoints"));
                return;
            }

            // The current level is read straight from partnerSkills for the selected id.
            int level = Instance.Get<PartnerSkillDataView>().partnerSkills[id];
            PartnerSkillTpl pst = TemplateManager.GetTemplateData<PartnerSkillData>().GetSkillUpInfoByIDAndLevel(id, level + 1);

            if (null != pst)
            {
                if (pr.GetPartnerVo().stepLevel < pst.needStepLevel)
                {
                    SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("RolePanel_Error_RoleStepMin"), pst.needStepLevel));
                    return;
                }
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RolePanel_Error_SkillMax"));
                return;
            }

            // The rise request is sent at once when HaveEnoughMoney returns true; the same request
            // is also handed to it as a delegate.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, pst.consumeMN, true, delegate
            {
                MessageHandler.OnLogicRequestRisePartnerSkill(pr.id, id);
            }))
            {
                MessageHandler.OnLogicRequestRisePartnerSkill(pr.id, id);
            }
        }
    }

    void OnClickSkillBtn(short index, bool change = false)
    {
        // 刷新左边技能描述部分
        PartnerRecordItem pr = partnerPublicData.CurSelectPartnerData;

        // Each icon's "Selected" child marks the chosen index.
        imageSkill1.gameObject.FindChild("Selected").SetActive(index == 0);
        imageSkill2.gameObject.FindChild("Selected").SetActive(index == 1);

        if (!change && index == 0)
        {
            // 除了切换伙伴，都需要停止技能图标的动画
            partnerPublicData.PartnerPanel.PlaySkillAniamtion();
        }

        if (null != pr && null != pr.GetTpl())
        {
            // A repeat click on the already selected skill does nothing unless change forces a
            // redraw.
            if (curSelectSkillIndex != index || change)
            { 
                curSelectSkillIndex = index;

                if (curSelectSkillIndex == 0)
                {
                    // Level -1 makes the refresh read the owned level from PartnerSkillDataView.
                    UpdateSkillInfo(pr.GetTpl().skillArray[curSelectSkillIndex], -1);
                }
                else
                {
                    UpdateSkillInfo(pr.GetTpl().AwakenSkill, -1);
                }
            }
        }
    }

    void RegistCallBack()
    {
        // Registration needs PartnerPanel, while removal in UnRegistCallBack checks only
        // partnerPublicData.
        if (null != partnerPublicData && null != partnerPublicData.PartnerPanel)
        {
            partnerPublicData.RegistPartnerSkillViewChangeCallBack(UpdateSkillInfo);
            partnerPublicData.RegistChoosePartnerCallBack(OnChoosePartner);
        }
    }

    void UnRegistCallBack()
    {
        // Without a role it returns before removing the partner callbacks as well.
        if (null == ObjectManager.mRole)
        {
            return;
        }

        BindPropManager.UnBindProp(ObjectManager.mRole, "PetSkillPoint", OnSkillPointChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "buySkillPointBout", OnBuyCountChanged);

        if (null != partnerPublicData)
        {
            partnerPublicData.RemovePartnerSkillViewChangeCallBack(UpdateSkillInfo);
            partnerPublicData.RemoveChoosePartnerCallBack(OnChoosePartner);
        }
    }

    void OnChoosePartner(params object[] args)
    {
        RefreshUI();
        RefreshSkillIcon();
    }

    void OnSkillPointChanged(Galletro.Client.Core.IGameSceneObject obj)
    {
        // A previous count of 0, which includes the first read after opening, is treated as -1, so
        // any new value below the cap counts as a gain and starts the timer.
        int oldPoint = skillPoints;

        if (0 == skillPoints)
        {
            oldPoint = -1;
        }

        ObjectManager.mRole.mDataObject.QueryPropInt("PetSkillPoint", ref skillPoints);

        // With cap 10: 3 to 4 is a gain, so the timer restarts. 10 to 9 drops from the cap, so a
        // full interval starts. 5 to 4 leaves the running timer alone. Reaching 10 or more stops
        // the timer and shows the plain count against the cap.
        if (skillPoints < curVipMaxPoint)
        {
            // level up or get point
            if (oldPoint < skillPoints)
            {
                AddPointTimer();
            }
            // lose point
            else if (oldPoint >= curVipMaxPoint)
            {
                newSetTimer = false;
                AddPointTimer();
            }
        }
        else
        {
            if (TimerManager.IsHaveTimer("RolePointTimer"))
            {
                TimerManager.Destroy("RolePointTimer");
            }

            textSkillPoint.text = UtilTools.StringBuilder(
                UtilTools.BuildConsumeStringTwo(skillPoints, curVipMaxPoint)
                );
        }
    }

    /// <summary>
    /// First run after open: interval 300 with lastGetTime 700 gives 300 - 700 % 300 = 200 s;
    /// lastGetTime 120 gives 180 s; exactly 300 gives 0. Later runs use the full interval.
    /// </summary>
    void AddPointTimer()
    {
        if (TimerManager.IsHaveTimer("RolePointTimer"))
        {
            TimerManager.Destroy("RolePointTimer");
        }

        // get point
        if (newSetTimer)
        {
            pointGetTimeLeft = (int)lastGetTime;
            if (pointGetTimeLeft > pointGetInterval)
            {
                pointGetTimeLeft = pointGetInterval - (pointGetTimeLeft % pointGetInterval);
            }
            else
            {
                pointGetTimeLeft = pointGetInterval - pointGetTimeLeft;
            }
            newSetTimer = false;
        }
        // level up
        else
        {
            pointGetTimeLeft = pointGetInterval;
        }

        // Replaces any earlier timer of the same name; PointGetTimer receives the remaining count,
        // which is shown as minutes and seconds.
        TimerManager.AddTimerCount("RolePointTimer", pointGetTimeLeft, PointGetTimer);
    }

    void PointGetTimer(int count, params object[] args)
    {
        string textTime = UtilTools.ConvertSecsToMinute(count);

        // The format receives the point count, the cap and the remaining time.
        textSkillPoint.text = string.Format(TextManager.GetString("RolePanel_SkillPoint_Time"), skillPoints, curVipMaxPoint, textTime);
    }

    void OnBuyCountChanged(Galletro.Client.Core.IGameSceneObject obj)
    {
        // Stores the role's bought-point count from "buySkillPointBout".
        obj.QueryPropInt("buySkillPointBout", ref buyPointTime);
    }

    /// <summary>
    /// Starts point tracking: both property bindings made here are removed by UnRegistCallBack when
    /// the panel closes.
    /// </summary>
    public void StartSkillPointTimer(long lassPassTime)
    {
        lastGetTime = lassPassTime;

        BindPropManager.BindProp(ObjectManager.mRole, "PetSkillPoint", OnSkillPointChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "buySkillPointBout", OnBuyCountChanged);

        textSkillPoint.gameObject.SetActive(true);
    }
}
