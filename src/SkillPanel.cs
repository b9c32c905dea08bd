/*
 * Drives the skill screen, a panel with two pages. The active page shows four skill slots, the
 * passive skills linked to the selected slot, a rendered role model and upgrade buttons. The
 * passive page shows three meridian containers whose acupoints hold stones, which can be mounted,
 * forged or fused. OnInit finds and wires every widget once through InitInitiativeSkill and
 * InitPassiveSkillPanel; OnOpen registers money, red-point, property and data-view callbacks and
 * shows the page chosen through OnTouchSingle; OnHide and OnClose unregister them again. Fields
 * carry the shared state: meridian and item hold the acupoint and the stone mounted there,
 * curSelectTab picks the stone tab, and normalItemList, posItemDic and posNormalItemList track
 * which pooled stone icons sit in the bag list, the five forge slots or the fuse slot. Requests go
 * out through GameCommand.SendCustom, and results come back through ForgeSuccessCallBack and the
 * data-view callbacks, which redraw the affected widgets.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using Galletro.Client.Logic;
using Logic;

public class SkillPanel:PanelLogic
{

    /// <summary>
    /// Four active-skill slot components, indexed 0 to 3, while the skill data is 1-based: slot i
    /// shows skill index i + 1, so skill index 3 lives in skillUIItems[2].
    /// </summary>
    private SkillItem[] skillUIItems = new SkillItem[4];
    /// <summary>
    /// Three passive-skill slots shown beside the selected active skill; SelectSkillCallBack hides
    /// any slot past the length of that skill's passive list.
    /// </summary>
    private CurrentPassiveSkill[] passiveSkills = new CurrentPassiveSkill[3];

    /// <summary>
    /// The name argument is not used; the base panel is always created under the fixed name
    /// SkillPanel.
    /// </summary>
    public SkillPanel(string name)
        : base("SkillPanel")
    {
    }
    #region 主动技能

    private Button upGradeBtn;
    private Button oneKeyUpgadeBtn;
    private Text upgradeBtnText;
    private Text oneKeyText;
    private Image selectImage;

    /// <summary>
    /// 1-based index of the active skill currently shown, set to 1 on open and replaced by each
    /// SelectSkillCallBack.
    /// </summary>
    private int currentIndex;
    private Text limitLv;
    private RawImage roleModel;
    private GameObject roleModelParent;
    /// <summary>
    /// Role model rendered into roleModel. It stays null until ModelUIFactory runs the creation
    /// callback in InitModelLoader, and it is destroyed and reset to null when the page is hidden
    /// or closed.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel = null;

    private GameObject passiveSkillSelected;
    //技能描述面板
    private Text skillDes;
    //技能名称
    private Text skillName;
    //花费铜钱
    private Text skillCoin;
    //升级按钮文本
    private Text upGradeBtnText;
    //被动技能描述面板
    private Text passiveSkillDes;
    private Text passiveSkillName;

    private Button showPassiveSkillBtn;
    private PassiveSkill currentSelectPassiveSkill;
    private Text curSelectPassiveSkillName;

    /// <summary>
    /// One red-point marker per active skill slot, indexed 0 to 3 like skillUIItems and switched by
    /// the tipper through UpdateRedPoints.
    /// </summary>
    private GameObject[] redPoints;

    private RedPoint.ActiveSkillRedPointTipper tipper;

    /// <summary>
    /// Animation wrapper added to the model in the creation callback; ShowSkillAction does nothing
    /// while it is still null.
    /// </summary>
    private AnimatorProxy anim = null;

    /// <summary>
    /// Upgrade template for the selected skill at its current level, set by RefreshSkillDes. Its
    /// capitalAmount is the copper cost read by ShowCoinChanged and by both upgrade paths in
    /// SendToCustom.
    /// </summary>
    private SkillLvUpTemplate skillLv = null;

    /// <summary>
    /// Component looked up or added only for a role whose job is 3; ShowSkillAction calls its
    /// Destroy before playing an action.
    /// </summary>
    private FarSkillAttack fsa = null;

    /// <summary>
    /// Limits the one-key upgrade pass to a single failure tip. SendToCustom resets it at the start
    /// of each pass and sets it when the first skill fails to upgrade.
    /// </summary>
    private bool isShowTip = false;

    /// <summary>
    /// Finds the active page's widgets under "initiative", attaches SkillItem and
    /// CurrentPassiveSkill components to the slot objects and binds the three buttons. It runs once
    /// from OnInit; the per-open work lives in OpenInitiativeSkill and OpenInitiativeSkillPanel.
    /// </summary>
    public void InitInitiativeSkill()
    {
        // The arrays are recreated here, so any component references held from an earlier call are
        // dropped before the slots are filled again.
        skillUIItems = new SkillItem[4];
        passiveSkills = new CurrentPassiveSkill[3];
        redPoints = new GameObject[4];
        // Each of the four slots is looked up by its fixed path, and its red-point child is stored
        // at the same index so that red point k belongs to skill slot k.
        GameObject item = Extensions.FindChild(this.gameObject, "initiative/LeftCenter/SkillObject01");
        if (item != null)
        {
            skillUIItems[0] = item.AddComponent<SkillItem>();
            redPoints[0] = Extensions.FindChild(item, "redPoint");
        }

        GameObject item1 = Extensions.FindChild(this.gameObject, "initiative/LeftCenter/SkillObject02");
        if (item1 != null)
        {
            skillUIItems[1] = item1.AddComponent<SkillItem>();
            redPoints[1] = Extensions.FindChild(item1, "redPoint");
        }

        GameObject item2 = Extensions.FindChild(this.gameObject, "initiative/LeftCenter/SkillObject03");
        if (item2 != null)
        {
            skillUIItems[2] = item2.AddComponent<SkillItem>();
            redPoints[2] = Extensions.FindChild(item2, "redPoint");
        }

        GameObject item3 = Extensions.FindChild(this.gameObject, "initiative/LeftCenter/SkillObject04");
        if (item3 != null)
        {
            skillUIItems[3] = item3.AddComponent<SkillItem>();
            redPoints[3] = Extensions.FindChild(item3, "redPoint");
        }

        // Text that LevelChangedCallBack fills through UIHelp.ShowLevel whenever the role's Level
        // property changes.
        limitLv = Extensions.FindChild<Text>(this.gameObject, "initiative/Center/limitLevel");

        // The three passive slot objects get CurrentPassiveSkill components in the same 0 to 2
        // order that passive skill lists are read in.
        GameObject passiveItem1 = Extensions.FindChild(this.gameObject, "initiative/RightCenter/PassiveSkillContainer/PassivitySkill1");
        if (passiveItem1 != null)
        {
            passiveSkills[0] = passiveItem1.AddComponent<CurrentPassiveSkill>();
        }
        GameObject passiveItem2 = Extensions.FindChild(this.gameObject, "initiative/RightCenter/PassiveSkillContainer/PassivitySkill2");
        if (passiveItem2 != null)
        {
            passiveSkills[1] = passiveItem2.AddComponent<CurrentPassiveSkill>();
        }
        GameObject passiveItem3 = Extensions.FindChild(this.gameObject, "initiative/RightCenter/PassiveSkillContainer/PassivitySkill3");
        if (passiveItem3 != null)
        {
            passiveSkills[2] = passiveItem3.AddComponent<CurrentPassiveSkill>();
        }

        selectImage = Extensions.FindChild<Image>(this.gameObject, "initiative/RightCenter/SelectImage");
        upGradeBtn = Extensions.FindChild<Button>(this.gameObject, "initiative/Center/UpGradeBtn");
        oneKeyUpgadeBtn = Extensions.FindChild<Button>(this.gameObject, "initiative/Center/OneKeyUpGradeBtn");
        roleModel = Extensions.FindChild<RawImage>(this.gameObject, "initiative/ImageRoleShow");
        roleModelParent = Extensions.FindChild(this.gameObject, "initiative");
        passiveSkillSelected = Extensions.FindChild(this.gameObject, "initiative/RightCenter/passiveSkillSelected");
        //技能描述面板
        skillDes = Extensions.FindChild<Text>(this.gameObject, "initiative/Center/SelectSkillObj/SkillDes");
        //技能名称
        skillName = Extensions.FindChild<Text>(this.gameObject, "initiative/Center/SelectSkillObj/SkillName");
        //花费铜钱
        skillCoin = Extensions.FindChild<Text>(this.gameObject, "initiative/Center/SelectSkillObj/SkillCoin");

        // Shows which meridian the selected passive skill belongs to; ShowPassiveSkillDes writes
        // it from the meridian name.
        curSelectPassiveSkillName = Extensions.FindChild<Text>(this.gameObject, "initiative/RightCenter/CurrentPassiveSkill/passiveSkillName02");

        passiveSkillName = Extensions.FindChild<Text>(this.gameObject, "initiative/RightCenter/CurrentPassiveSkill/passiveSkillName");
        //被动技能
        passiveSkillDes = Extensions.FindChild<Text>(this.gameObject, "initiative/RightCenter/CurrentPassiveSkill/passiveSkillDes");
        //show被动按钮
        showPassiveSkillBtn = Extensions.FindChild<Button>(this.gameObject, "initiative/Center/showPassiveBtn");
        //升级按钮文本
        upGradeBtnText = Extensions.FindChild<Text>(upGradeBtn.gameObject, "Text");
        // Both Init loops dereference every array entry, so the prefab must contain all four skill
        // objects and all three passive objects; a lookup that returned null above would leave a
        // null entry that fails here.
        for (int i = 0; i < skillUIItems.Length; i++)
        {
            skillUIItems[i].Init();
        }
        for (int i = 0; i < passiveSkills.Length; i++)
        {
            passiveSkills[i].Init();
        }

        // Opens the passive page focused on the passive skill last picked here. When the role has
        // not opened the Meridian function, a text is shown and nothing switches.
        BindButton(showPassiveSkillBtn, () =>
        {
            if (!ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Meridian,false))
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianUnOpen"));
                return;
            }
            OnTouchSingle(1, currentSelectPassiveSkill);
        });

        // Single upgrade of the selected skill, with a shake animation and the extra arguments 0.5
        // passed on to BindButton.
        BindButton(upGradeBtn, () =>
        {
            SendToCustom(upGradeBtn,false);
        }, UIBase.ButtonAniType.shake, true, 0.5f);

        // One-key upgrade of every skill at once; SendToCustom takes the isMax branch.
        BindButton(oneKeyUpgadeBtn, () =>
        {
            SendToCustom(oneKeyUpgadeBtn,true);
        });
    }

    /// <summary>
    /// 显示技能面板
    /// </summary>
    private void OpenInitiativeSkillPanel()
    {
        InitRedPoint();
        LoaderModel();
        // The model root is activated only when uiModel already holds a model at this point;
        // otherwise it is shown once the creation callback in InitModelLoader assigns it.
        if (uiModel != null)
        {
            uiModel.oRoot.SetActive(true);
        }
        BindPropManager.BindProp(ObjectManager.mRole, "Level", LevelChangedCallBack);
        Instance.Get<SkillDataView>().RegistSkillModifyCallBack(OnSkillPropUpdate);
        // Both selection events are static fields, so only the most recently opened panel receives
        // slot clicks; they are cleared to null on hide and close.
        SkillItem.onSelectedEvent = SelectSkillCallBack;
        CurrentPassiveSkill.onSelectEvent = SelectPassiveSkillCallBack;
    }

    /// <summary>
    /// Teardown for the active page when the panel is hidden: unbinds the property and skill
    /// callbacks, clears the static events, unselects the current slot and destroys the role model.
    /// </summary>
    public void HideInitiativeSkill()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", LevelChangedCallBack);
        Instance.Get<SkillDataView>().UnRegistSkillModifyCallBack(OnSkillPropUpdate);
        SkillItem.onSelectedEvent = null;
        CurrentPassiveSkill.onSelectEvent = null;
        // The static currentSkill is unselected and cleared so that the next open starts from a
        // clean selection, since OpenInitiativeSkill assigns it again.
        if (SkillItem.currentSkill != null)
        {
            SkillItem.currentSkill.OnUnSelected();
            SkillItem.currentSkill = null;
        }

        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        // Turns back on the distortion shaders that OnOpen switched off at high image quality.
        if (SystemSetting.ImageQuality == GameQuality.HIGH)
        {
            SystemSetting.ToggleDistortionShaders(true);
        }

        // Detaches this panel's red-point handler so the tipper no longer writes to widgets of a
        // hidden panel.
        if (tipper != null)
        {
            tipper.SetPanelAction(null);
        }
    }

    /// <summary>
    /// Recolours the cost of the selected skill after copper changes. The cost is black only when
    /// copper is strictly greater than it: with 500 copper and a cost of 500 it turns red.
    /// </summary>
    void ShowCoinChanged()
    {
        if (skillLv == null || skillCoin == null)
        {
            return;
        }
        if (ObjectManager.mRole.moneyData.MCopper > skillLv.capitalAmount)
        {
            skillCoin.text = LabelTool.BlackString(skillLv.capitalAmount.ToString());
        }
        else
        {
            skillCoin.text = LabelTool.RedString(skillLv.capitalAmount.ToString());
        }
    }

    /// <summary>
    /// Gets the active-skill red-point tipper, hands it UpdateRedPoints and forces a full refresh
    /// so every slot marker is correct as the page opens.
    /// </summary>
    private void InitRedPoint()
    {
        tipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.ActiveSkillRedPointTipper) as RedPoint.ActiveSkillRedPointTipper;
        if (tipper != null)
        {
            tipper.SetPanelAction(UpdateRedPoints);
            tipper.ForceRefreshAllChild();
        }
    }

    /// <summary>
    /// Called by the tipper with a slot index 0 to 3; indexes outside redPoints would throw.
    /// </summary>
    private void UpdateRedPoints(int index, bool isActive)
    {
        redPoints[index].SetActive(isActive);
    }

    /// <summary>
    /// 打开主动被动技能界面
    /// </summary>
    /// <param name="args"></param>
    public void OpenInitiativeSkill(params object[] args)
    {
        //初始化主动技能
        currentIndex = 1;
        // The first slot becomes the current selection each time the page opens, whatever was
        // selected before.
        SkillItem.currentSkill = skillUIItems[currentIndex - 1];
        for (int i = 0; i < skillUIItems.Length; i++)
        {
            // Slots are opened with 1-based skill indexes 1 to 4.
            skillUIItems[i].Open(i + 1);
        }
        // The passive list of skill 1 is read directly from info, so skill index 1 must have data
        // in SkillDataView.
        SkillDataViewObjectItem info = Instance.Get<SkillDataView>().GetSkillByIndex(currentIndex);
        //初始化被动技能
        for (int i = 0; i < info.skillTpl.passiveSkillList.Length; i++)
        {
            passiveSkills[i].Open(info.skillTpl.passiveSkillList[i]);
        }
        // Redraws everything for skill 1 without playing the skill animation.
        SelectSkillCallBack(1, false);
    }

    /// <summary>
    /// 加载技能模型
    /// </summary>
    private void LoaderModel()
    {
        // The model is placed under the "initiative" object and rendered into the roleModel raw
        // image.
        InitModelLoader(roleModelParent, roleModel);
    }

    /// <summary>
    /// Builds a RoleModel description from the role's gender, model id, cloth and weapon, and asks
    /// ModelUIFactory to create it; all the component setup happens in the creation callback.
    /// Nothing is built when there is no role.
    /// </summary>
    private void InitModelLoader(GameObject mModelParent, RawImage mRoleImage)
    {
        CRoleObject oMRole = ObjectManager.mRole;
        if (oMRole != null)
        {
            RoleModel mRoleMode = new RoleModel();
            mRoleMode.gender = oMRole.sex;
            mRoleMode.modelId = oMRole.mstrModel;
            mRoleMode.path = ResourceDefine.ObjectPath;
            oMRole.mDataObject.QueryPropString("Cloth", ref mRoleMode.clothModel);
            oMRole.mDataObject.QueryPropString("Weapon", ref mRoleMode.weapenModel);
            int appearanceidx = 0;
            oMRole.mDataObject.QueryPropInt("Appearance", ref appearanceidx);
            // Only with the soul appearance are the soul weapon and soul cloth effects added to
            // the description.
            if (appearanceidx == (int)CRoleObject.Appearance.SoulAppearance)
            {
                oMRole.mDataObject.QueryPropString("SoulWeapon", ref mRoleMode.weapenEff);
                oMRole.mDataObject.QueryPropString("SoulCloth", ref mRoleMode.clothEff);
            }
            // The current uiModel is passed in next to the new description. The callback stores
            // the created model, so anim, fsa and uiModel are usable only after it has run.
            ModelUIFactory.CreateUIModel("RenderTextureModel_skillPanel", mRoleImage.gameObject, mModelParent, mRoleMode, false, uiModel, (modelinfo) =>
            {
                uiModel = modelinfo;
                anim = uiModel.oModel.AddComponent<AnimatorProxy>();
                uiModel.oModel.AddComponent<UIModelFrameEvent>();
                // Animator events must fire for the UIModelFrameEvent component added above to
                // receive frame events.
                uiModel.oModel.GetComponent<Animator>().fireEvents = true;
                // After a 0.2 second timer named "DelayInit", the animator is set to animate even
                // when culled.
                TimerManager.AddDelayTimer("DelayInit", 0.2f, (param) =>
                {
                    uiModel.oModel.GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                });
                // Role job 3 needs a FarSkillAttack component; an existing one is reused, so
                // repeated model creation does not stack components.
                if (ObjectManager.mRole.job == 3)
                {
                    fsa = uiModel.oModel.GetComponent<FarSkillAttack>();
                    if (fsa == null)
                    {
                        fsa = uiModel.oModel.AddComponent<FarSkillAttack>();
                    }
                }
                // Weapon and body model names are handed to the loader so their effects are
                // applied to the UI model.
                Dictionary<RehandlePart, string> loadResDic = new Dictionary<RehandlePart, string>();
                loadResDic.Add(RehandlePart.Weapon, mRoleMode.weapenModel);
                loadResDic.Add(RehandlePart.Body, mRoleMode.clothModel);
                ModelLoader.LoadModelEffForUI(loadResDic, uiModel);
            });

        }
    }

    /// <summary>
    /// Bound to the role's Level property; redraws the level-limit text from the object passed in.
    /// </summary>
    private void LevelChangedCallBack(IGameSceneObject sceneObj)
    {
        UIHelp.ShowLevel(limitLv, sceneObj, true, "levelLimit");
    }

    /// <summary>
    /// Shows the skill at a 1-based index: upgrade button state, passive slots, the first passive's
    /// description and the skill text, optionally followed by the skill animation.
    /// </summary>
    private void SelectSkillCallBack(int index, bool playAnim)
    {
        currentIndex = index;
        SkillDataViewObjectItem info = Instance.Get<SkillDataView>().GetSkillByIndex(index);
        // A skill with no SkillDataView entry is shown from the role's own skill list as a level-1
        // placeholder, and the upgrade button is disabled and labelled as locked.
        if (info == null)
        {
            info = new SkillDataViewObjectItem();
            // GetSkillInfo is 0-based, so index 2 reads entry 1.
            Skill s = ObjectManager.mRole.GetSkillInfo(index - 1);
            info.level = 1;
            info.skillID = s.oldSkillID;
            info.skillTpl = s;
            upGradeBtn.interactable = false;
            upGradeBtnText.text = TextManager.GetString("SkillLocked");
        }
        else
        {
            upGradeBtn.interactable = true;
            upGradeBtnText.text = TextManager.GetString("LevelUp");
        }
        // Shows one passive slot per passive id of the skill and hides the rest: with two ids,
        // slots 0 and 1 open and slot 2 is hidden.
        int count = 0;
        for (int i = 0; i < info.skillTpl.passiveSkillList.Length; i++)
        {
            count++;
            passiveSkills[i].gameObject.SetActive(true);
            passiveSkills[i].Open(info.skillTpl.passiveSkillList[i]);
        }
        for (int i = count; i < passiveSkills.Length; i++)
        {
            passiveSkills[i].gameObject.SetActive(false);
        }
        // The passive ids are strings; the first one is parsed and selected, which moves the
        // marker and fills the passive description.
        SelectPassiveSkillCallBack(int.Parse(info.skillTpl.passiveSkillList[0]));
        RefreshSkillDes(info);

        if (playAnim)
        {
            ShowSkillAction(info.skillID);
        }
    }

    /// <summary>
    /// Plays the animation of the skill's effect on the UI model. The effect info is looked up
    /// before the anim check, and the call returns early while the model is not ready or while the
    /// current state carries the "SpeAttackTag" tag, so a running special attack is not cut off.
    /// </summary>
    void ShowSkillAction(string id)
    {
        SkillInfo skillInfo = Instance.Get<SkillControl>().GetSkillInfo(id);
        PlayEffectInfo effectInfo = Instance.Get<PlayEffectContorl>().GetEffectInfo(skillInfo.Effect);
        if (anim == null)
        {
            return;
        }

        if (anim.GetAnimator().GetCurrentAnimatorStateInfo(0).IsTag("SpeAttackTag"))
        {
            return;
        }

        // For job 3, the FarSkillAttack component's Destroy is called before the trigger fires.
        if (ObjectManager.mRole.job == 3 && fsa != null)
        {
            fsa.Destroy();
        }

        // The effect's animation hash is fired as a trigger parameter.
        anim.PlayAnim(effectInfo.AnimHash, AnimatorControllerParameterType.Trigger);
    }

    /// <summary>
    /// Fills the skill name, the copper cost and the level description. tempLv treats level 0 as 1
    /// for the description keys, so skill 1001 at level 0 reads packs "1001_1" and "1001_2", and at
    /// level 2 reads "1001_2" and "1001_3".
    /// </summary>
    private void RefreshSkillDes(SkillDataViewObjectItem info)
    {
        skillName.text = TextManager.GetNameString(info.skillTpl.skillName) + ":";
        int tempLv = info.level <= 0 ? 1 : info.level;
        // The cost lookup uses info.level as it is, not tempLv, and the result is kept in skillLv
        // for later money updates.
        skillLv = ObjectManager.mRole.GetSkillUpGradeInfo(info.skillTpl.index, info.level);
        // The same colour rule as ShowCoinChanged: black when copper exceeds the cost, red
        // otherwise.
        if (ObjectManager.mRole.moneyData.MCopper > skillLv.capitalAmount)
        {
            skillCoin.text = LabelTool.BlackString(skillLv.capitalAmount.ToString());
        }
        else
        {
            skillCoin.text = LabelTool.RedString(skillLv.capitalAmount.ToString());
        }
        string si = UtilTools.StringBuilder(SkillDesc(info.skillTpl.des, info.skillTpl.oldSkillID + "_" + tempLv, info.skillTpl.oldSkillID + "_" + (tempLv + 1)));
        skillDes.text = si;
    }

    /// <summary>
    /// Formats a description template with the values of the current property pack and, when
    /// available, the next level's values. Both pack ids are template keys; an empty string comes
    /// back when the current pack is missing or has no properties.
    /// </summary>
    string SkillDesc(string descID, string curPorpPackID, string nextPorpPackID)
    {
        string strDesc = string.Empty;
        SkillDescPack curPack = TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(curPorpPackID);

        SkillDescPack nextPack = TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(nextPorpPackID);
        PropPack curDescPack = null;
        if (curPack != null)
        {
            curDescPack = new PropPack(curPack);
        }
        PropPack nextDescPack = null;
        if (nextPack != null)
        {
            nextDescPack = new PropPack(nextPack);
        }

        // Example: a current pack with values 10 and 5 and a next pack with 12 and 6 give the
        // arguments "10(12)" and "5(6)", the first part green and the bracketed part red, which
        // fill {0} and {1} of the template.
        if (curDescPack != null && curDescPack.mProps != null)
        {
            // Sorting both packs puts their values in the same order, so the i-th next value pairs
            // with the i-th current value.
            curDescPack.Sort();
            int propCount = curDescPack.mProps.Count;
            string[] args = new string[propCount];
            int i = 0;
            foreach (var item in curDescPack.mProps.Values)
            {
                args[i] = LabelTool.GreenString(item.ToString());
                i++;
            }
            // Next-level values are added only when the next pack has at least as many properties;
            // at the top level there is no next pack and only the green current values appear.
            if (nextDescPack != null && nextDescPack.mProps != null && nextDescPack.mProps.Count >= curDescPack.mProps.Count)
            {
                nextDescPack.Sort();
                i = 0;
                foreach (var item in nextDescPack.mProps.Values)
                {
                    args[i] = UtilTools.StringBuilder(args[i], LabelTool.RedString(UtilTools.StringBuilder("(", item, ")")));
                    i++;
                    // Stops after propCount values, since args has no room for the extra values a
                    // larger next pack might hold.
                    if (i >= propCount)
                    {
                        break;
                    }
                }
            }
            // The cast passes args as the params array, so each string fills its own placeholder
            // instead of the whole array filling {0}.
            strDesc = string.Format(TextManager.GetString(descID), (object[])args);
        }
        return strDesc;
    }

    /// <summary>
    /// Finds the passive slot showing this id and moves both selection markers onto it, then shows
    /// its description. Only the first matching slot is used; when no slot matches, nothing
    /// changes, including currentSelectPassiveSkill.
    /// </summary>
    private void SelectPassiveSkillCallBack(int id)
    {
        for (int i = 0; i < passiveSkills.Length; i++)
        {
            if (passiveSkills[i].passiveSkillId == id)
            {
                selectImage.transform.AttachTo(passiveSkills[i].transform);
                //显示被动技能的描述
                ShowPassiveSkillDes(id);

                currentSelectPassiveSkill = passiveSkills[i].passiveSkill;
                passiveSkillSelected.transform.AttachTo(passiveSkills[i].transform);
                // The second marker sits 20 units above the slot's anchor.
                passiveSkillSelected.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20);
                break;
            }
        }
    }

    /// <summary>
    /// 显示被动技能信息
    /// </summary>
    /// <param name="passiveSkillID"></param>
    private void ShowPassiveSkillDes(int passiveSkillID)
    {

        int type = ObjectManager.mRole.GetTypeByPassiveSkillID(passiveSkillID);
        // Looks up which meridian type the passive belongs to and writes its name into the
        // "LinkMeridian" text.
        curSelectPassiveSkillName.text = string.Format(TextManager.GetUIString("LinkMeridian"), ObjectManager.mRole.GetMaiName(type));
        PassiveSkillInfo passiveSkill = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(passiveSkillID);
        if (passiveSkill == null)
        {
            PassiveSkill info = ObjectManager.mRole.GetPassivitySkill(passiveSkillID);
            if (passiveSkillDes != null)
            {
                passiveSkillDes.color = ColorDefine.Grey;
                passiveSkillDes.text = SkillDesc(info.des, info.id + "_" + 1, info.id + "_" + 2);
                // When SkillDesc returns an empty string because no pack exists, a fixed
                // placeholder text is used.
                if (string.IsNullOrEmpty(passiveSkillDes.text))
                {
                    passiveSkillDes.text = TextManager.GetUIString("Activity_Des_1");
                }
            }

            if (passiveSkillName != null)
            {
                passiveSkillName.color = ColorDefine.Grey;
                string name = info.name;
                name = UtilTools.StringBuilder(name, " : ");
                passiveSkillName.text = name;
            }
        }
        else
        {
            if (passiveSkillDes != null)
            {
                passiveSkillDes.color = ColorDefine.White;
                passiveSkillDes.text = SkillDesc(passiveSkill.passiveSkill.des, passiveSkill.passiveSkill.id + "_" + passiveSkill.level, passiveSkill.passiveSkill.id + "_" + (passiveSkill.level + 1));
                if (string.IsNullOrEmpty(passiveSkillDes.text))
                {
                    passiveSkillDes.text = TextManager.GetUIString("Activity_Des_1");
                }
            }
            if (passiveSkillName != null)
            {
                passiveSkillName.color = ColorDefine.Orange;
                string name = passiveSkill.passiveSkill.name;
                // The " : " separator is added only for levels above 0.
                if (passiveSkill.level > 0)
                {
                    name = UtilTools.StringBuilder(name, " : ");
                }
                passiveSkillName.text = name;
            }

            // The final colours depend only on the level: level 0 is grey even though the role has
            // a record for the skill, and any level above 0 is white and orange.
            if (passiveSkill.level == 0)
            {
                passiveSkillDes.color = ColorDefine.Grey;
                passiveSkillName.color = ColorDefine.Grey;
            }
            else {
                passiveSkillDes.color = ColorDefine.White;
                passiveSkillName.color = ColorDefine.Orange;
            }
        }
    }

    /// <summary>
    /// Skill-modify callback from SkillDataView. args[0] must be the skill id as a string; null
    /// args or an empty id are ignored.
    /// </summary>
    private void OnSkillPropUpdate(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        string id = (string)args[0];
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        SkillDataViewObjectItem si = Instance.Get<SkillDataView>().GetSkillById(id);
        // skillTpl.index is 1-based, so a skill with index 3 redraws skillUIItems[2]. The
        // description is redrawn too, even when the changed skill is not the one selected.
        skillUIItems[si.skillTpl.index - 1].Refresh(si);
        RefreshSkillDes(si);
    }

    /// <summary>
    /// Close-time teardown for the active page, with the same steps as HideInitiativeSkill; OnClose
    /// calls it together with ClosePassiveSkillPanel.
    /// </summary>
    public void CloseInitiativeSkill()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", LevelChangedCallBack);
        Instance.Get<SkillDataView>().UnRegistSkillModifyCallBack(OnSkillPropUpdate);
        SkillItem.onSelectedEvent = null;
        CurrentPassiveSkill.onSelectEvent = null;
        if (SkillItem.currentSkill != null)
        {
            SkillItem.currentSkill.OnUnSelected();
            SkillItem.currentSkill = null;
        }

        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        if (SystemSetting.ImageQuality == GameQuality.HIGH)
        {
            SystemSetting.ToggleDistortionShaders(true);
        }

        if (tipper != null)
        {
            tipper.SetPanelAction(null);
        }
    }

    /// <summary>
    /// 获取顶级升级消费
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private int GetMaxLevelCost(SkillDataViewObjectItem data)
    {

        int result = 0;
        // Example: skill level 3 and role level 5 add the costs read for levels 3, 4 and 5.
        for (int i = data.level; i <= ObjectManager.mRole.mLevel; i++)
        {
            result += ObjectManager.mRole.GetSkillUpGradeInfo(data.skillTpl.index, i).capitalAmount;
        }
        return result;
    }

    /// <summary>
    /// Sends skill upgrade requests. With isMax true, every skill with a template is asked to
    /// upgrade up to the role level; otherwise only the selected skill is upgraded by one step
    /// after the button cool-down and checks pass.
    /// </summary>
    private void SendToCustom(Button btn, bool isMax)
    {
        if (isMax)
        {
            isShowTip = false;
            foreach (var kvp in Instance.Get<SkillDataView>().skillInfoDic)
            {
                if (kvp.Value.skillTpl != null)
                {
                    // Upgrade returning false marks a skill that cannot go further; only the first
                    // such skill in this pass shows the tip.
                    if (!kvp.Value.Upgrade(ObjectManager.mRole.mLevel) && !isShowTip)
                    {
                        isShowTip = true;
                        // The level in the tip is (mLevel + 1) multiplied by
                        // UIHelp.UIShowLevelTimes.
                        SystemText.ShowMsgTips(string.Format(TextManager.GetString("sys_info_citta_001"), (ObjectManager.mRole.mLevel + 1) * UIHelp.UIShowLevelTimes), PromptType.Style.FAILED);
                    }
                    // The cost is read for the skill's current level, and skills without a
                    // template at that level are skipped.
                    SkillLvUpTemplate s = (ObjectManager.mRole.GetSkillUpGradeInfo(kvp.Value.skillTpl.index, kvp.Value.level));
                    if (s != null)
                    {
                        // When HaveEnoughMoney returns true the request is sent right away; the
                        // callback handed to it also sends the request, after recolouring the cost
                        // of the selected skill.
                        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, s.capitalAmount,
                            true, () =>
                            {
                                if (ObjectManager.mRole.moneyData.MCopper > skillLv.capitalAmount)
                                {
                                    skillCoin.text = LabelTool.BlackString(skillLv.capitalAmount.ToString());
                                }
                                else
                                {
                                    skillCoin.text = LabelTool.RedString(skillLv.capitalAmount.ToString());
                                }
                                MessageHandler.OnLogicSkillUpgradeMax(kvp.Value.skillTpl.oldSkillID);
                            }, false
                        ))
                        { MessageHandler.OnLogicSkillUpgradeMax(kvp.Value.skillTpl.oldSkillID); }
                    }
                }
            }
        }
        else
        {
            // Conditions are checked left to right: the 0.3 second button cool-down, a current
            // slot, and that slot's own upgrade check, which gets true as its argument.
            if (Instance.Get<ButtonCoolTimerManager>().Click(btn, 0.3f) && SkillItem.currentSkill != null && SkillItem.currentSkill.BUpgrade(true))
            {
                SkillDataViewObjectItem info = SkillItem.currentSkill.info;
                // Locked skills, whose level is 0 or whose info is null, send nothing.
                if (info != null && info.level > 0)
                {
                    // Uses skillLv, the cost stored by RefreshSkillDes for the selected skill;
                    // both the true result and the callback send the same upgrade request.
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, skillLv.capitalAmount, true, () =>
                    {
                        if (ObjectManager.mRole.moneyData.MCopper > skillLv.capitalAmount)
                        {
                            skillCoin.text = LabelTool.BlackString(skillLv.capitalAmount.ToString());
                        }
                        else
                        {
                            skillCoin.text = LabelTool.RedString(skillLv.capitalAmount.ToString());
                        }
                        MessageHandler.OnLogicSkillUpgrade(info.skillTpl.oldSkillID);
                    }, true))
                    {
                        MessageHandler.OnLogicSkillUpgrade(info.skillTpl.oldSkillID);
                    }
                }
            }
        }
    }
    #endregion

    #region 宝石炼制

    private Button helpForgeBtn;

    private Button oneKeyBtn;
    private Button normalBtn;

    private Slider expSlider;
    private Text expProgress;
    /// <summary>
    /// 当前选择的切割石
    /// </summary>
    private Dictionary<int, PackDataViewBaseItem> posItemDic;

    /// <summary>
    /// Transforms of the five slot holders, keyed 1 to 5 like posItemDic; their anchored positions
    /// place the icons moved into the slots.
    /// </summary>
    private Dictionary<int, Transform> posItemContainerDic;

    /// <summary>
    /// Icons currently sitting in forge slots, kept apart from normalItemList so they can be
    /// recycled together when the slots are cleared.
    /// </summary>
    private List<NormalItem> posNormalItemList;
    //包裹中当前选中的切割石的图标
    private Image selectNormalPic;
    //包裹中当前选中的切割石的品级
    private UGUISprite selectNormalFrame;
    //展示当前选择的炼化宝石
    private Image showNormalPic;
    //当前切割石等级
    private Text bianStoneLv;

    private Button showTipBtn;

    private GameObject forgeEffect;
    /// <summary>
    /// Stone mounted at the acupoint shown on the forge tab, set by InitForgeInfo and read by the
    /// tip button.
    /// </summary>
    private MeridianItem posItem;
    private Text oneKeyForgeText;
    /// <summary>
    /// Full-size blocker shown while one-key forging runs; clicking it stops the repeating forge
    /// timer.
    /// </summary>
    private Button oneKeyForgeMask;

    private GameObject noHaveForgeBianStone;

    /// <summary>
    /// Preview bar showing the mounted stone's experience plus all experience from the slotted
    /// stones; FreshDevourInfo fills it and FreshBianStoneExp resets it to 0.
    /// </summary>
    private Slider showProgress;
    /// <summary>
    /// Finds the forge tab's widgets, binds its five buttons and maps the five slot holders, then
    /// clears the slots. It runs once from InitPassiveSkillPanel.
    /// </summary>
    private void InitForgePanel()
    {
        posNormalItemList = new List<NormalItem>();
        posItemDic = new Dictionary<int, PackDataViewBaseItem>();
        posItemContainerDic = new Dictionary<int, Transform>();
        forgeEffect = this.gameObject.FindChild("EUI_Devour01");
        bianStoneLv = Extensions.FindChild<Text>(this.gameObject, "NormalItemContainer0/BianStoneLv");
        selectNormalPic = Extensions.FindChild<Image>(this.gameObject, "selectNormalPic");
        selectNormalFrame = Extensions.FindChild<UGUISprite>(this.gameObject, "selectNormalFrame");
        expSlider = Extensions.FindChild<Slider>(this.gameObject, "FeedSlider");
        expProgress = Extensions.FindChild<Text>(this.gameObject, "FeedValue");
        helpForgeBtn = Extensions.FindChild<Button>(this.gameObject, "StoneHelpBtn");
        oneKeyBtn = Extensions.FindChild<Button>(this.gameObject, "OnekeyBtn");
        normalBtn = Extensions.FindChild<Button>(this.gameObject, "NormalBtn");
        showTipBtn = Extensions.FindChild<Button>(this.gameObject, "showNormalPic");
        oneKeyForgeText = Extensions.FindChild<Text>(oneKeyBtn.gameObject, "Text");
        oneKeyForgeMask = Extensions.FindChild<Button>(this.gameObject, "oneKeyForgeMask");
        noHaveForgeBianStone = Extensions.FindChild(this.gameObject, "noHaveForgeBianStone");
        showProgress = Extensions.FindChild<Slider>(this.gameObject, "FeedShowSlider");
        BindButton(helpForgeBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, new object[] { "StoneForgeHelp" });
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // One-key forge: fills empty slots automatically, sends a forge request, then repeats
        // every 3 seconds with a fresh selection until no stone is left. The mask and the
        // "StopeForge" label stay up while it runs.
        BindButton(oneKeyBtn, () =>
        {
            oneKeyForgeMask.gameObject.SetActive(true);
            // Auto selection runs only when no slot is filled yet, so stones placed by hand are
            // forged first.
            if (GetPosItemCount() <= 0)
            {
                AutoSelectBianStone();
            }
            if (GetPosItemCount() <= 0)
            {
                ShowNoHaveBianStoneForge();
                return;
            }
            SendToServer();
            // Each tick of the repeating "OneKeyForge" timer selects again and sends again, or
            // stops everything through ShowNoHaveBianStoneForge when nothing could be slotted.
            TimerManager.AddTimerRepeat("OneKeyForge", 3f, (data) =>
            {
                AutoSelectBianStone();
                if (GetPosItemCount() > 0)
                {
                    SendToServer();
                }
                else
                {
                    ShowNoHaveBianStoneForge();
                }
            });
            oneKeyForgeText.text = TextManager.GetUIString("StopeForge");
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        BindButton(normalBtn, () =>
        {
            SendToServer();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // Stops the repeating timer if it exists and restores the normal button label.
        BindButton(oneKeyForgeMask, () =>
        {
            if (TimerManager.IsHaveTimer("OneKeyForge"))
            {
                TimerManager.Destroy("OneKeyForge");
            }
            oneKeyForgeMask.gameObject.SetActive(false);
            oneKeyForgeText.text = TextManager.GetUIString("OneKeyForge");
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // Builds a bag-style item from the mounted stone's id, colour, uid, packages, level and
        // experience so the shared tip panel can show it.
        BindButton(showTipBtn, () =>
        {
            PackDataViewBaseItem itme = new PackDataViewBaseItem();
            itme.itemInfo = UtilsProp.GetItemInfo(posItem.itemID, posItem.color);
            itme.uniqueId = posItem.itemUID;
            itme.packageDic = posItem.packageDic;
            itme.level = posItem.totalLevel;
            itme.bianStoneExp = posItem.curExp;
            OpenTipPanel(itme);
        });
        // Slot holders are named NormalItemContainer1 to NormalItemContainer5 and stored under
        // keys 1 to 5.
        for (int i = 1; i <= 5; i++)
        {
            posItemContainerDic[i] = Extensions.FindChild<Transform>(this.gameObject, "NormalItemContainer" + i);
        }
        // Starts with all five slots empty.
        InitPosItemDic();
    }

    /// <summary>
    /// Ends one-key forging: hides the mask, destroys the timer when present, restores the label
    /// and tells the player no forge stone is left.
    /// </summary>
    private void ShowNoHaveBianStoneForge()
    {
        oneKeyForgeMask.gameObject.SetActive(false);
        if (TimerManager.IsHaveTimer("OneKeyForge"))
        {
            TimerManager.Destroy("OneKeyForge");
        }
        oneKeyForgeText.text = TextManager.GetUIString("OneKeyForge");
        SystemText.ShowNoneSystemText(TextManager.GetUIString("HaveNoForgeBianStone"));
    }

    /// <summary>
    /// Result codes of the meridian server message: 0 for a stone level-up result, 1 for an
    /// extraction result.
    /// </summary>
    enum MeridianS2CMsg
    {
        MERIDIAN_S2C_BIANSTONE_LEVEL_UP_SUC = 0,
        MERIDIAN_S2C_BIANSTONE_EXTRACT_SUC = 1
    };

    /// <summary>
    /// Main listener for the meridian server message, registered in OpenPassiveSkillPanel. The
    /// first value selects between forge success and fuse success; other values are ignored.
    /// </summary>
    private void ForgeSuccessCallBack(int nid, VarList args, object context)
    {
        // MixSuccess reads its values after a one second timer, so it gets args1, the clone taken
        // before any read, together with the read position.
        VarList args1 = args.Clone();
        int readIndex = 0;
        // The first value is the result type. readIndex is left at 1, so MixSuccess starts reading the
        // attribute list from the second value.
        MeridianS2CMsg retType = (MeridianS2CMsg)args.GetInt32(readIndex++);

        switch (retType)
        {
            case MeridianS2CMsg.MERIDIAN_S2C_BIANSTONE_LEVEL_UP_SUC:
                // Forge success: every slotted icon slides up to (0, 105) over one second, and
                // when its tween completes it goes back to the pool, the forge effect plays and
                // the icon leaves normalItemList.
                for (int i = 0; i < posNormalItemList.Count; i++)
                {
                    // ii keeps this iteration's index for the completion callback, which runs
                    // after the loop has finished.
                    int ii = i;
                    GameObject go = posNormalItemList[i].gameObject;
                    go.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 105), 1).OnComplete(() =>
                    {
                        UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, go);
                        forgeEffect.SetActive(true);
                        normalItemList.Remove(posNormalItemList[ii]);
                        // When the callback for the last slotted icon completes, InitPosItemDic
                        // empties every slot and recycles what is left.
                        if (ii == posNormalItemList.Count - 1)
                        {
                            InitPosItemDic();
                        }
                    });
                }
                break;
            // Fuse success: MixSuccess shows the new attributes and the tip panel is closed.
            case MeridianS2CMsg.MERIDIAN_S2C_BIANSTONE_EXTRACT_SUC:
                MixSuccess(args1, readIndex);
                CloseTipPanel();
                break;
            default:
                break;

        }

    }

    /// <summary>
    /// Updates the preview bar with the mounted stone's experience plus the total experience of
    /// every slotted stone. It does nothing when no stone is mounted or when no next-level template
    /// exists.
    /// </summary>
    private void FreshDevourInfo()
    {
        int addExp = 0;
        foreach (var posItem in posItemDic)
        {
            if (posItem.Value != null)
            {
                addExp += posItem.Value.totalExp;
            }
        }
        // item is the shared field filled by the last TryGetValue in InitForgeInfo,
        // FreshBianStoneExp, InitMixInfo or InitMountInfo.
        if (item == null)
        {
            return;
        }
        TplBainStoneLevel nextLevel = TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(item.totalLevel + 1);
        if (nextLevel == null)
        {
            return;
        }
        // Example: 40 current experience, 30 added from slots and 100 needed for the next level
        // give a bar at 0.7 and the text "70/100"; the bar value can pass 1 when slots hold more
        // than is needed.
        showProgress.value = (float)(item.curExp + addExp) / (float)nextLevel.NeedExp;
        expProgress.text = UtilTools.StringBuilder(item.curExp + addExp, "/", nextLevel.NeedExp);
    }

    /// <summary>
    /// Sends a forge request with the uid of every slotted stone. When any slotted stone has an
    /// extraction library above 0, the player must confirm first; with no slotted stone, a text is
    /// shown instead.
    /// </summary>
    private void SendToServer()
    {
        if (GetPosItemUID().Count > 0)
        {
            bool showTip = false;
            VarList systemChat = new VarList();
            // GetPosItemUID builds a new list on each call; the uids come in slot order 1 to 5.
            for (int i = 0; i < GetPosItemUID().Count; i++)
            {
                systemChat.AddString(GetPosItemUID()[i]);
                PackDataViewBaseItem info = Instance.Get<PackageDataView>().GetPackItemByUID(GetPosItemUID()[i]);
                if (info != null)
                {
                    // The stone template key is the item's string id followed by its colour level.
                    TplBianStoneMain tempMain = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(UtilTools.StringBuilder(info.itemInfo.strID, info.itemInfo.iColorLevel));
                    if (tempMain.ExtractionLib > 0)
                    {
                        showTip = true;
                    }
                }
            }
            if (showTip)
            {
                // The request is sent only from the OK callback, so cancelling leaves the slots as
                // they are.
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("HaveSpecialStone"), PromptType.Style.CANCEL_OK, type =>
                {
                    // Arguments: sub-command 1, the acupoint position of the shown meridian, the
                    // stone count and the uid list built above.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 1, meridian.pos, GetPosItemUID().Count, systemChat);
                });
            }

            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 1, meridian.pos, GetPosItemUID().Count, systemChat);
            }
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("NoBianstoneToForge"));
        }
    }

    /// <summary>
    /// Lists the uids of filled slots in key order 1 to 5, skipping empty ones: stones in slots 2
    /// and 4 give a two-element list. Every key from 1 to 5 must exist in posItemDic, which
    /// InitPosItemDic ensures.
    /// </summary>
    private List<string> GetPosItemUID()
    {
        List<string> uniqueIds = new List<string>();
        for (int i = 1; i <= 5; i++)
        {
            if (posItemDic[i] != null)
            {
                uniqueIds.Add(posItemDic[i].itemInfo.uniqueId);
            }
        }
        return uniqueIds;
    }

    /// <summary>
    /// Returns the lowest empty slot key from 1 to 5, or 0 when all five are filled; with slots 1
    /// and 2 filled it returns 3.
    /// </summary>
    private int GetFreePos()
    {
        for (int i = 1; i <= 5; i++)
        {
            if (posItemDic[i] == null)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Empties all five forge slots, returns their icons to the pool and redraws the preview. It
    /// also creates keys 1 to 5, which GetPosItemUID and GetFreePos index directly.
    /// </summary>
    private void InitPosItemDic()
    {
        for (int i = 0; i < 5; i++)
        {
            posItemDic[i + 1] = null;
        }
        for (int i = 0; i < posNormalItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, posNormalItemList[i].gameObject);
        }
        posNormalItemList.Clear();

        FreshDevourInfo();
    }

    /// <summary>
    /// Shows the stone mounted at the given acupoint on the forge tab: icon, quality frame and
    /// level badge, which is hidden at level 0. It also redraws the experience bar and empties the
    /// slots.
    /// </summary>
    private void InitForgeInfo(Meridian merdian)
    {
        // Sets the shared item field that FreshDevourInfo and the forge tip read later.
        if (Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(merdian.pos, out item))
        {
            posItem = item;
            BianstoneInfo stoneInfo = TemplateManager.GetTemplateData<BianstoneData>().GetTemplate(item.itemID);
            BindImage(selectNormalPic, UtilTools.StringBuilder(ResourceDefine.IconItemPath, stoneInfo.strPhoto));
            selectNormalFrame.spriteName = item.color.ToString();
            bianStoneLv.gameObject.SetActive(item.totalLevel > 0);
            bianStoneLv.text = UtilTools.StringBuilder("Lv.", item.totalLevel);

        }
        // The experience bar is redrawn from the meridian field.
        FreshBianStoneExp(meridian);
        InitPosItemDic();
    }

    /// <summary>
    /// 刷新经验条
    /// </summary>
    private void FreshBianStoneExp(Meridian merdian)
    {
        if (Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(merdian.pos, out item))
        {
            TplBainStoneLevel lvData = TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(item.totalLevel + 1);
            // No template for the next level means the stone is at its top level: the bar is full
            // and a max-level text is shown.
            if (lvData == null)
            {
                expSlider.value = 1;
                expProgress.text = TextManager.GetUIString("BianStoneMaxLevel");
            }
            else
            {
                // Example: 25 of 100 experience gives a bar at 0.25 and the text "25/100".
                expSlider.value = (float)item.curExp / (float)lvData.NeedExp;
                expProgress.text = UtilTools.StringBuilder(item.curExp, "/", lvData.NeedExp);
            }
            bianStoneLv.gameObject.SetActive(item.totalLevel > 0);
            bianStoneLv.text = UtilTools.StringBuilder("Lv.", item.totalLevel);
            showProgress.value = 0;
        }
    }

    /// <summary>
    /// Fills empty forge slots with bag stones that have no extraction library and a colour level
    /// of at most 1, moving their icons from the bag list into the slot positions. Stones of higher
    /// colour, or stones with a library, are never picked automatically.
    /// </summary>
    private void AutoSelectBianStone()
    {
        // Iterates a separate list because matching icons are removed from normalItemList inside
        // the loop.
        List<NormalItem> seconedForgeItem = new List<NormalItem>();
        for (int i = 0; i < normalItemList.Count; i++)
        {
            seconedForgeItem.Add(normalItemList[i]);
        }
        for (int i = 0; i < seconedForgeItem.Count; i++)
        {

            if (seconedForgeItem[i].param.itemInfo is BianstoneInfo)
            {
                TplBianStoneMain stoneMain =
                    TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(UtilTools.StringBuilder(seconedForgeItem[i].param.itemInfo.strID, seconedForgeItem[i].param.itemInfo.iColorLevel));
                // A stone without a main template ends the whole scan, and the empty-bag marker at
                // the end is not updated in that case.
                if (stoneMain == null)
                {
                    return;
                }
                if (stoneMain.ExtractionLib <= 0 && seconedForgeItem[i].param.itemInfo.iColorLevel <= 1)
                {
                    int freepos = GetFreePos();
                    // All five slots are full, so the scan stops.
                    if (freepos == 0)
                    {
                        return;
                    }
                    // The icon is re-parented under the StoneDevour page, centred on its anchors,
                    // scaled to 0.7 and placed on the free slot's position.
                    seconedForgeItem[i].transform.AttachTo(this.gameObject.FindChild("StoneDevour").transform);
                    seconedForgeItem[i].transform.GetComponent<RectTransform>().anchorMax = Vector2.one * 0.5f;
                    seconedForgeItem[i].transform.GetComponent<RectTransform>().anchorMin = Vector2.one * 0.5f;
                    seconedForgeItem[i].transform.localScale = Vector3.one * 0.7f;
                    normalItemList.Remove(seconedForgeItem[i]);
                    seconedForgeItem[i].transform.GetComponent<RectTransform>().anchoredPosition = posItemContainerDic[freepos].GetComponent<RectTransform>().anchoredPosition;
                    // The slot stores the bag item looked up by uid, so it is the same object that
                    // posItemDic.ContainsValue checks in the bag click handlers.
                    posItemDic[freepos] = Instance.Get<PackageDataView>().GetPackItemByUID(seconedForgeItem[i].param.itemInfo.uniqueId);
                    FreshDevourInfo();
                    posNormalItemList.Add(seconedForgeItem[i]);
                }
            }
        }

        // Shows the no-stone marker once the bag list is empty.
        noHaveForgeBianStone.SetActive(normalItemList.Count <= 0);
    }

    /// <summary>
    /// Counts the filled forge slots, from 0 to 5.
    /// </summary>
    public int GetPosItemCount()
    {
        int filledCount = 0;
        foreach (var item in posItemDic)
        {
            if (item.Value != null)
            {
                filledCount += 1;
            }
        }
        return filledCount;
    }

    /// <summary>
    /// Returns the slotted icons to the pool and empties the icon list. posItemDic keeps its
    /// entries; callers that need empty slots call InitPosItemDic.
    /// </summary>
    private void CloseForgePanel()
    {
        for (int i = 0; i < posNormalItemList.Count; i++)
        {
            if (posNormalItemList[i] == null)
            {
                continue;
            }
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, posNormalItemList[i].gameObject);
        }
        posNormalItemList.Clear();
    }
    #endregion

    #region 宝石融合
    private Button mixBtn;
    private Text mixCostMoney;
    private Transform extraContainer;
    private UGUISprite sourceItemFrame;
    private Image sourcePic;
    private Text sourceItemLv;
    //当前放入融合位的宝石
    private NormalItem extraItem;
    private Button saveBtn;
    private Button cancleBtn;
    private Transform oldAttrContainer;
    private Transform newAttrContainer;
    private List<GameObject> mixAttrList;
    private List<GameObject> mixNewAttrList;
    private GameObject mixAttrPrefab;
    private GameObject noHaveFuseBian;
    private GameObject noHaveBianstoneMix;
    /// <summary>
    /// Main template of the stone mounted at the shown acupoint, set by InitMixInfo. Its extraction
    /// library sets the maximum value used by the attribute sliders.
    /// </summary>
    private TplBianStoneMain bianstoneMain;
    private GameObject EUI_StoneFuse03;
    private GameObject EUI_StoneFuse04;
    private GameObject EUI_StoneFuse02;
    private GameObject EUI_StoneFuse05;
    private GameObject powerCompareUp;
    private GameObject powerCompareDown;
    /// <summary>
    /// Five effect objects, one for each old attribute row; MixSuccess turns on as many as there
    /// are rows in mixAttrList.
    /// </summary>
    private GameObject[] stoneFuseEffects;

    /// <summary>
    /// Finds the fuse tab's widgets and effects, binds the fuse, save and cancel buttons and shows
    /// the fixed fuse cost. It runs once from InitPassiveSkillPanel.
    /// </summary>
    private void InitMixPanel()
    {
        mixNewAttrList = new List<GameObject>();
        mixAttrList = new List<GameObject>();
        sourceItemFrame = Extensions.FindChild<UGUISprite>(this.gameObject, "sourceFrame");
        sourcePic = Extensions.FindChild<Image>(this.gameObject, "sourcePic");
        sourceItemLv = Extensions.FindChild<Text>(this.gameObject, "sourceItemLv");
        mixBtn = Extensions.FindChild<Button>(this.gameObject, "mixBtn");
        mixCostMoney = Extensions.FindChild<Text>(this.gameObject, "mixCostMoney");
        extraContainer = Extensions.FindChild<Transform>(this.gameObject, "ItemPoint2");
        mixAttrPrefab = Extensions.FindChild(this.gameObject, "mixAttrPrefab");
        saveBtn = Extensions.FindChild<Button>(this.gameObject, "saveBtn");
        cancleBtn = Extensions.FindChild<Button>(this.gameObject, "cancleBtn");
        oldAttrContainer = Extensions.FindChild<Transform>(this.gameObject, "oldAttrContainer");
        newAttrContainer = Extensions.FindChild<Transform>(this.gameObject, "newAttrContainer");
        noHaveFuseBian = Extensions.FindChild(this.gameObject, "noHaveFuseBianStone");
        noHaveBianstoneMix = Extensions.FindChild(this.gameObject, "NoHaveBianstoneMix");
        EUI_StoneFuse03 = Extensions.FindChild(this.gameObject, "EUI_StoneFuse03");
        EUI_StoneFuse04 = Extensions.FindChild(this.gameObject, "EUI_StoneFuse04");
        EUI_StoneFuse02 = Extensions.FindChild(this.gameObject, "EUI_StoneFuse02");
        EUI_StoneFuse05 = Extensions.FindChild(this.gameObject, "EUI_StoneFuse05");
        powerCompareUp = Extensions.FindChild(this.gameObject, "PowerCompareUp");
        powerCompareDown = Extensions.FindChild(this.gameObject, "PowerCompareDown");
        stoneFuseEffects = new GameObject[]
        {
            Extensions.FindChild(this.gameObject, "EUI_StoneFuse001"),
            Extensions.FindChild(this.gameObject, "EUI_StoneFuse002"),
            Extensions.FindChild(this.gameObject, "EUI_StoneFuse003"),
            Extensions.FindChild(this.gameObject, "EUI_StoneFuse004"),
            Extensions.FindChild(this.gameObject, "EUI_StoneFuse005")
        };

        // Fuse: requires a stone in the fuse slot and the "StoneExtra" amount of copper, then asks
        // for confirmation before sending.
        BindButton(mixBtn, () =>
        {
            if (extraItem == null)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("NoBianstoneToMix"));
                return;
            }
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, GameConfigManager.GetIntVal("StoneExtra"), true, null, true) && extraItem != null)
            {
                SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetUIString("MixConfirm"), ObjectManager.mRole.GetColorName(extraItem.param.itemInfo)), PromptType.Style.CANCEL_OK, type =>
                {
                    // Arguments: sub-command 2, the acupoint position and the uid of the stone
                    // placed in the fuse slot.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 2, meridian.pos, extraItem.param.itemInfo.uniqueId);
                });
            }
        }, UIBase.ButtonAniType.shake, true, 1f);

        //保存融合结果
        BindButton(saveBtn, () =>
        {
            // Keeps the fused result: returns the buttons to the fuse state, hides the power
            // arrows, restarts the save effect and removes the new attribute rows before sending
            // sub-command 3 with 1.
            mixBtn.gameObject.SetActive(true);
            saveBtn.gameObject.SetActive(false);
            cancleBtn.gameObject.SetActive(false);
            powerCompareUp.SetActive(false);
            powerCompareDown.SetActive(false);
            // Switching the effect off and on again restarts it even when it is still active.
            EUI_StoneFuse02.SetActive(false);
            EUI_StoneFuse02.SetActive(true);
            RecycleNewMixAttr();
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 3, 1);
        }, UIBase.ButtonAniType.shake, true, 1f);

        //放弃融合结果
        BindButton(cancleBtn, () =>
        {
            // Discards the fused result: the same UI reset as saving, without the effect, followed
            // by sub-command 3 with 0.
            mixBtn.gameObject.SetActive(true);
            saveBtn.gameObject.SetActive(false);
            cancleBtn.gameObject.SetActive(false);
            powerCompareUp.SetActive(false);
            powerCompareDown.SetActive(false);
            RecycleNewMixAttr();
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 3, 0);
        }, UIBase.ButtonAniType.shake, true, 1f);

        // The fuse cost comes from the "StoneExtra" game setting.
        mixCostMoney.text = GameConfigManager.GetIntVal("StoneExtra").ToString();
    }

    /// <summary>
    /// Called after a mounted stone changes; redraws the fuse tab only when it is the tab in use.
    /// </summary>
    private void MeridianChangeCallBack(params object[] args)
    {
        if (curSelectTab == PassiveSkillTab.Mix)
        {
            InitMixInfo(meridian);
        }
    }

    /// <summary>
    /// Shows a fuse result. After a one second timer it recycles the stone used, plays two effects,
    /// switches to the save and cancel buttons, draws one row per new attribute and compares the
    /// new attributes' power with the old special attributes.
    /// </summary>
    private void MixSuccess(VarList args, int index)
    {
        EUI_StoneFuse03.SetActive(false);
        EUI_StoneFuse03.SetActive(true);
        TimerManager.AddDelayTimer("EUI_StoneFuse03", 1f, (data) =>
        {
            if (extraItem != null)
            {
                // The fused stone's icon is removed from the bag list when it is still there and
                // then returned to the pool.
                if (normalItemList.Contains(extraItem))
                {
                    normalItemList.Remove(extraItem);
                }
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, extraItem.gameObject);
                extraItem = null;
            }
            EUI_StoneFuse04.SetActive(false);
            EUI_StoneFuse04.SetActive(true);
            EUI_StoneFuse05.SetActive(false);
            EUI_StoneFuse05.SetActive(true);
            RecycleNewMixAttr();
            mixBtn.gameObject.SetActive(false);
            saveBtn.gameObject.SetActive(true);
            cancleBtn.gameObject.SetActive(true);
            noHaveBianstoneMix.SetActive(false);

            // The new attributes arrive as one comma-separated string of attribute ids at the
            // given read position; "101,205" gives two new rows.
            string attrs = args.GetString(index++, string.Empty);
            string[] attrIds = attrs.Split(',');
            float oldPower = 0f;
            float newPower = 0f;
            for (int i = 0; i < attrIds.Length; i++)
            {
                BasePackInfo info = PropManager.GetBaseInfo(int.Parse(attrIds[i]));
                newPower += UtilsProp.BaseCalcPower(info.ValueName, UtilTools.FloatParse(info.ValueNum, 0f));
                List<object> proList = new List<object>();
                proList.Add(info);
                ShowMixNewProp(proList, newAttrContainer);
            }
            // Old power counts only package key 1, the special attributes, and skips ids of 0 or
            // less.
            foreach (var package in item.packageDic)
            {
                if (package.Key == 1)
                {
                    for (int i = 0; i < package.Value.Count; i++)
                    {
                        if (package.Value[i] > 0)
                        {
                            BasePackInfo oldInfo = PropManager.GetBaseInfo(package.Value[i]);
                            oldPower += UtilsProp.BaseCalcPower(oldInfo.ValueName, UtilTools.FloatParse(oldInfo.ValueNum, 0f));
                        }
                    }
                }
            }
            // Only one arrow is shown: down when the new power is lower, up when it is higher, and
            // neither when they are equal.
            powerCompareDown.SetActive(oldPower > newPower);
            powerCompareUp.SetActive(oldPower < newPower);
            for (int i = 0; i < stoneFuseEffects.Length; i++)
            {
                stoneFuseEffects[i].SetActive(false);
            }
            // Example: three old attribute rows turn on the first three of the five effects.
            for (int i = 0; i < mixAttrList.Count; i++)
            {
                stoneFuseEffects[i].SetActive(true);
            }
        });
    }

    /// <summary>
    /// Adds one attribute row per entry under the given container and tracks it in mixNewAttrList.
    /// The slider shows the value as a share of the maximum for that attribute under the mounted
    /// stone's extraction library.
    /// </summary>
    private void ShowMixNewProp(List<object> propList, Transform container)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            GameObject go = CacheObjects.Instantiate(mixAttrPrefab) as GameObject;
            go.SetActive(true);
            go.transform.AttachTo(container);
            Text val = Extensions.FindChild<Text>(go, "attrValue");
            BasePackInfo prop = propList[i] as BasePackInfo;
            val.text = UtilTools.StringBuilder(TextManager.GetUIString(prop.ValueName), ":+", prop.ValueNum);
            Slider slider = Extensions.FindChild<Slider>(go, "progressSlider");
            // Example: a value of 30 with a maximum of 120 gives a slider at 0.25. bianstoneMain
            // must have been set by InitMixInfo first.
            slider.value = float.Parse(prop.ValueNum) / UtilsProp.GetMaxAttrValue(prop.ValueName, bianstoneMain.ExtractionLib, 0);
            mixNewAttrList.Add(go);
        }
    }

    /// <summary>
    /// Removes the new attribute rows and shows the empty marker again, so the new side looks empty
    /// until the next fuse result.
    /// </summary>
    private void RecycleNewMixAttr()
    {
        for (int i = 0; i < mixNewAttrList.Count; i++)
        {
            mixNewAttrList[i].GameDestory();
        }
        mixNewAttrList.Clear();
        noHaveBianstoneMix.SetActive(true);
    }

    /// <summary>
    /// The same row building as ShowMixNewProp, except that rows are tracked in mixAttrList, whose
    /// count MixSuccess uses for the effects.
    /// </summary>
    private void ShowMixProp(List<object> propList, Transform container)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            GameObject go = CacheObjects.Instantiate(mixAttrPrefab) as GameObject;
            go.SetActive(true);
            go.transform.AttachTo(container);
            Text val = Extensions.FindChild<Text>(go, "attrValue");
            BasePackInfo prop = propList[i] as BasePackInfo;
            val.text = UtilTools.StringBuilder(TextManager.GetUIString(prop.ValueName), ":+", prop.ValueNum);
            Slider slider = Extensions.FindChild<Slider>(go, "progressSlider");
            slider.value = float.Parse(prop.ValueNum) / UtilsProp.GetMaxAttrValue(prop.ValueName, bianstoneMain.ExtractionLib, 0);
            mixAttrList.Add(go);
        }
    }

    /// <summary>
    /// Removes all current attribute rows.
    /// </summary>
    private void RecycleMixAttr()
    {
        for (int i = 0; i < mixAttrList.Count; i++)
        {
            mixAttrList[i].GameDestory();
        }
        mixAttrList.Clear();
    }

    /// <summary>
    /// Shows the stone mounted at the given acupoint on the fuse tab: template, level badge, icon,
    /// frame, the fuse button state and one row per special attribute. Nothing changes when the
    /// position has no stone.
    /// </summary>
    private void InitMixInfo(Meridian merdian)
    {
        if (Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(merdian.pos, out item))
        {
            bianstoneMain = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(UtilTools.StringBuilder(item.itemID, item.color));
            sourceItemLv.gameObject.SetActive(item.totalLevel > 0);
            sourceItemLv.text = UtilTools.StringBuilder("Lv.", item.totalLevel);
            BianstoneInfo stoneInfo = TemplateManager.GetTemplateData<BianstoneData>().GetTemplate(item.itemID);
            BindImage(sourcePic, UtilTools.StringBuilder(ResourceDefine.IconItemPath, stoneInfo.strPhoto));
            sourceItemFrame.spriteName = item.color.ToString();
            mixBtn.gameObject.SetActive(true);
            saveBtn.gameObject.SetActive(false);
            cancleBtn.gameObject.SetActive(false);
            RecycleMixAttr();
            RecycleNewMixAttr();
            // Reads package key 1 directly, so the mounted stone must have an entry for key 1.
            for (int i = 0; i < item.packageDic[1].Count; i++)
            {
                BasePackInfo info = PropManager.GetBaseInfo(item.packageDic[1][i]);
                List<object> proList = new List<object>();
                proList.Add(info);
                ShowMixProp(proList, oldAttrContainer);
            }
        }
    }

    /// <summary>
    /// Turns off all fuse effects, including the five per-row ones, when the fuse tab is opened.
    /// </summary>
    private void InActiveEffect()
    {
        EUI_StoneFuse02.SetActive(false);
        EUI_StoneFuse03.SetActive(false);
        EUI_StoneFuse04.SetActive(false);
        EUI_StoneFuse05.SetActive(false);
        for (int i = 0; i < stoneFuseEffects.Length; i++)
        {
            stoneFuseEffects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Returns the icon in the fuse slot to the pool and empties the slot.
    /// </summary>
    private void CloseMixPanel()
    {
        if (extraItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, extraItem.gameObject);
            extraItem = null;
        }
    }
    #endregion

    #region 宝石镶嵌
    private Text firstText;
    private Text secondText;
    private Transform attrContainer;
    private GameObject attrPrefab;
    private Button mountLinkBtn;
    private Button amountBtn;
    private Button removeBtn;
    private AcupointTemplate acuTemp;
    private Transform randomContainer;
    private Transform specialContainer;
    private NormalItem curSelectItem;
    private Text thirdText;
    //前置技能状态 0:未学习 1:等级不足 2:满足
    private int result;
    private GameObject noHaveMountBianStone;
    private GameObject EUI_Meridians06;
    private Transform normaItemPoint;
    /// <summary>
    /// Icon of the stone mounted at the shown acupoint, created in InitMountInfo and returned to
    /// the pool before a new one is made.
    /// </summary>
    private NormalItem mountNormalItem;

    /// <summary>
    /// Finds the mount tab's widgets and binds mount, remove and the item link. It also creates
    /// objList and propList, which InitMountInfo and ShowBianStoneProp use.
    /// </summary>
    private void InitMountPanel()
    {
        objList = new List<GameObject>();
        propList = new List<object>();
        randomContainer = Extensions.FindChild<Transform>(this.gameObject, "randomContainer");
        specialContainer = Extensions.FindChild<Transform>(this.gameObject, "specialContainer");
        noAttrObj = Extensions.FindChild(this.gameObject, "noAttrObj");
        amountBtn = Extensions.FindChild<Button>(this.gameObject, "mountBtn");
        firstText = Extensions.FindChild<Text>(this.gameObject, "mountPreSkill");
        secondText = Extensions.FindChild<Text>(this.gameObject, "mountNeedGem");
        attrContainer = Extensions.FindChild<Transform>(this.gameObject, "baseAttrContainer");
        attrPrefab = Extensions.FindChild(this.gameObject, "attrPrefab");
        mountLinkBtn = Extensions.FindChild<Button>(this.gameObject, "mountLinkBtn");
        removeBtn = Extensions.FindChild<Button>(this.gameObject, "removeBtn");
        thirdText = Extensions.FindChild<Text>(this.gameObject, "HaveMountGem");
        noHaveMountBianStone = Extensions.FindChild(this.gameObject, "noHaveMountBianStone");
        normaItemPoint = Extensions.FindChild<Transform>(this.gameObject, "mountNormalItemPoint");
        EUI_Meridians06 = Extensions.FindChild(this.gameObject, "EUI_Meridians06");
        BindButton(amountBtn, MountGem);
        BindButton(removeBtn, RemoveGem);
        BindButton(mountLinkBtn, () =>
        {
            // Opens the tip of the item that this acupoint consumes, with colour 0.
            UIManager.CreatePanel<ItemTipPanel>(true, UtilsProp.GetItemInfo(acuTemp.consumeItem, 0), true);
        });
    }

    /// <summary>
    /// After a stone is mounted while the mount tab is shown, the icon of the used stone is
    /// recycled and removed from the bag list, and the selection moves to the first remaining icon
    /// or is hidden when none is left.
    /// </summary>
    private void MeridianAddCallBack(params object[] args)
    {
        if (curSelectTab == PassiveSkillTab.Mount && curSelectItem != null)
        {
            selectNormalItem.AttachTo(this.gameObject.transform);
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curSelectItem.gameObject);
            normalItemList.Remove(curSelectItem);
            noHaveMountBianStone.SetActive(normalItemList.Count <= 0);
            if (normalItemList.Count > 0)
            {
                selectNormalItem.gameObject.SetActive(true);
                selectNormalItem.AttachTo(normalItemList[0].transform);
                curSelectItemId = normalItemList[0].param.itemInfo.uniqueId;
                curSelectItem = normalItemList[0];
            }
            else
            {
                selectNormalItem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills the mount tab for an acupoint passed as args[0]. It sets the shared meridian and item
    /// fields, the prerequisite state in result, both button states and the attribute rows of the
    /// stone mounted there.
    /// </summary>
    private void InitMountInfo(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        meridian = args[0] as Meridian;
        acuTemp = TemplateManager.GetTemplateData<AcupointData>().GetAcupointInfoById(meridian.ID);
        PassiveSkill prevSkill = ObjectManager.mRole.GetPassivitySkill(acuTemp.prevSkillId);
        PassiveSkillInfo prevSkillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(acuTemp.prevSkillId);
        // result starts at 2, prerequisite met, and is lowered below only when the acupoint is
        // empty.
        result = 2;
        // Leaves item null when the position has no mounted stone.
        Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(meridian.pos, out item);
        RecycleObj();
        noAttrObj.SetActive(item == null);
        if (item == null)
        {
            if (mountNormalItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, mountNormalItem.gameObject);
                mountNormalItem = null;
            }
            amountBtn.interactable = true;
            removeBtn.interactable = false;
            propList.Clear();
            ShowBianStoneProp(propList, 0);
            // With an empty acupoint, the prerequisite passive decides what can be done: not
            // learned sets result 0, a level below acuTemp.prevSkillLv sets result 1, and both
            // disable mounting and show the requirement in red.
            if (prevSkillInfo == null)
            {
                amountBtn.interactable = false;
                removeBtn.interactable = false;
                result = 0;
                firstText.text = string.Format(TextManager.GetUIString("prevLvText"), LabelTool.RedString(UtilTools.StringBuilder(TextManager.GetNameString(prevSkill.name), " Lv.", acuTemp.prevSkillLv)));
            }
            else if (prevSkillInfo.level < acuTemp.prevSkillLv)
            {
                amountBtn.interactable = false;
                removeBtn.interactable = false;
                result = 1;
                firstText.text = string.Format(TextManager.GetUIString("prevLvText"), LabelTool.RedString(UtilTools.StringBuilder(TextManager.GetNameString(prevSkill.name), " Lv.", acuTemp.prevSkillLv)));
            }
            else
            {
                firstText.text = string.Format(TextManager.GetUIString("prevLvText"), UtilTools.StringBuilder(TextManager.GetNameString(prevSkill.name), " Lv.", acuTemp.prevSkillLv));
            }
            thirdText.text = TextManager.GetUIString("HaveNoMountGem");
            secondText.text = string.Format(TextManager.GetUIString("needGem"), TextManager.GetNameString(acuTemp.consumeItem));
        }
        else
        {
            if (mountNormalItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, mountNormalItem.gameObject);
                mountNormalItem = null;
            }
            // A mounted stone gets a fresh icon and both buttons are enabled; the prerequisite is
            // not checked in this branch.
            mountNormalItem = UIManager.CreateNormalItem(UtilsProp.GetItemInfo(item.itemID, item.color), 1, null, 0, string.Empty, false);
            mountNormalItem.transform.AttachTo(normaItemPoint);
            TplBainStoneLevel nextLevel = TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(item.totalLevel + 1);
            // At the top level, where no next template exists, the experience is shown against the
            // current level's requirement.
            if (nextLevel == null)
            {
                thirdText.text = string.Format(TextManager.GetUIString("BianstonePanel_Exp"), UtilTools.StringBuilder(item.curExp, "/", TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(item.totalLevel).NeedExp));
            }
            else
            {
                thirdText.text = string.Format(TextManager.GetUIString("BianstonePanel_Exp"), UtilTools.StringBuilder(item.curExp, "/", nextLevel.NeedExp));
            }
            firstText.text = string.Format(TextManager.GetUIString("HaveMountGem"), LabelTool.Quality(TextManager.GetNameString(item.itemID), item.color));
            secondText.text = string.Format(TextManager.GetUIString("BianstonePanel_BianLv"), UtilTools.StringBuilder("Lv.", item.totalLevel));
            amountBtn.interactable = true;
            removeBtn.interactable = true;
            propList.Clear();
            // Base attributes come from the pack with id basePackage + totalLevel, so a stone with
            // base package 5000 at level 3 reads pack 5003.
            if (item.basePackage > 0)
            {
                PropPackNew pack = PropManager.GetMeridianPack(item.basePackage + item.totalLevel);
                ShowBianStoneProp(UtilsProp.GetPropList(pack), 0);
            }
            // Package key 0 holds random attributes, drawn green; any other key holds special
            // attributes, drawn yellow. Ids of 0 or less are skipped.
            foreach (var info in item.packageDic)
            {
                if (info.Key == 0)
                {
                    for (int i = 0; i < info.Value.Count; i++)
                    {
                        if (info.Value[i] > 0)
                        {
                            BasePackInfo bp = PropManager.GetBaseInfo(info.Value[i]);
                            List<object> proList = new List<object>();
                            proList.Add(bp);
                            ShowBianStoneProp(proList, 1);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < info.Value.Count; i++)
                    {
                        if (info.Value[i] > 0)
                        {
                            BasePackInfo bp = PropManager.GetBaseInfo(info.Value[i]);
                            List<object> proList = new List<object>();
                            proList.Add(bp);
                            ShowBianStoneProp(proList, 2);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one text row per property. Type 0 puts white text in the base container, type 1 green
    /// in the random container and type 2 yellow in the special container; names containing "Rate"
    /// get a percent sign, so a value of 5 shows as ":+5%".
    /// </summary>
    private void ShowBianStoneProp(List<object> propList, int type)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            GameObject go = CacheObjects.Instantiate(attrPrefab) as GameObject;
            go.SetActive(true);
            Text val = go.GetComponent<Text>();
            BasePackInfo prop = propList[i] as BasePackInfo;
            val.text = UtilTools.StringBuilder(TextManager.GetUIString(prop.ValueName), ":+", prop.ValueName.Contains("Rate") ? UtilTools.StringBuilder(prop.ValueNum, "%") : prop.ValueNum);
            switch (type)
            {
                case 0:
                    val.text = LabelTool.WhiteString(val.text);
                    go.transform.AttachTo(attrContainer);
                    break;
                case 1:
                    val.text = LabelTool.GreenString(val.text);
                    go.transform.AttachTo(randomContainer);
                    break;
                case 2:
                    val.text = LabelTool.YellowString(val.text);
                    go.transform.AttachTo(specialContainer);
                    break;
            }
            // Every row goes into objList so RecycleObj can remove it on the next redraw.
            objList.Add(go);
        }
    }

    private void RecycleObj()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].GameDestory();
        }
        objList.Clear();
    }

    /// <summary>
    /// Mounts the selected bag stone on the shown acupoint after checks in order: a selected stone,
    /// a non-empty stone list, the prerequisite state, the bag item still existing and the meridian
    /// level against the stone's limit level.
    /// </summary>
    private void MountGem()
    {
        if (string.IsNullOrEmpty(curSelectItemId))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("SkillPanel_MountNoGem"));
            return;
        }
        if (bianStoneList.Count <= 0)
        {
            string tip = string.Format(TextManager.GetUIString("noGemToAmount"));
            SystemText.ShowNoneSystemText(tip);
            return;
        }
        if (result == 0 || result == 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PreSkillNotOpen"));
            return;
        }
        PackDataViewBaseItem info = Instance.Get<PackageDataView>().GetPackItemByUID(curSelectItemId);
        if (info == null)
        {
            return;
        }
        if (ObjectManager.mRole.meridianLevel < info.itemInfo.iLimitLevel)
        {
            // The message gets the limit level divided by 10 as a number word, so limit level 30
            // shows the word for 3.
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("SkillPanel_MountLevel"), UtilTools.ConvertNumToChar(info.itemInfo.iLimitLevel / 10)));
            return;
        }
        // Stones whose bTrade flag is set need confirmation first.
        if (info.bTrade)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("BindBianstoneHint"), PromptType.Style.CANCEL_OK, type =>
            {
                // Arguments: container sub-command 5, then 17 with the stone's bag index, then 15
                // with the acupoint position.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER, 5, 17, mCurrentPackageData.GetPackItemByUID(curSelectItemId).index, 15, meridian.pos);
            });
        }
        else
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER, 5, 17, mCurrentPackageData.GetPackItemByUID(curSelectItemId).index, 15, meridian.pos);
        }
    }

    /// <summary>
    /// Unmounts the stone at the shown acupoint into the first free bag slot; the two value pairs
    /// come in the opposite order to MountGem's.
    /// </summary>
    private void RemoveGem()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER, 5, 15, meridian.pos, 17, Instance.Get<PackageDataView>().GetFreeBagPos());
    }
    #endregion

    #region 被动页面
    #region 通用
    /// <summary>
    /// Stone mounted at the acupoint in view, shared by the forge, fuse and mount tabs and
    /// reassigned by each TryGetValue on meridianPosItemDic.
    /// </summary>
    private MeridianItem item;

    /// <summary>
    /// Reusable list cleared before empty or base attribute rows are shown on the mount tab.
    /// </summary>
    private List<object> propList;
    /// <summary>
    /// Acupoint in view, set by InitMountInfo and used as the position for every forge, fuse, mount
    /// and remove request.
    /// </summary>
    public Meridian meridian;
    private List<GameObject> objList;

    //被动技能选中的ID
    public int selectedSkillId;
    private GameObject noAttrObj;
    /// <summary>
    /// 键位名称
    /// </summary>
    private Text meridianName;

    private Button renToggle;
    private Button duToggle;
    private Button daiToggle;

    //全局升级按钮
    private Button upgradeBtn;
    private Button resetBtn;

    private GameObject selectPassiveEffect;
    private GameObject selectAcupointEffect;

    /// <summary>
    /// 当前技能点
    /// </summary>
    private Text skillPoint;

    /// <summary>
    /// Red points indexed 0 to 2 for the three meridian buttons and 3 for the add button, switched
    /// by UpdateMeridianRedPoints.
    /// </summary>
    private GameObject[] meridianRedPoints;

    private RedPoint.PassiveSkillRedPointTipper passiveTipper;
    public PackageDataView mCurrentPackageData;

    private GameObject[] activeTab;
    private GameObject acupointDes;
    private GameObject passiveDes;
    private GameObject renContainer;
    private GameObject duContainer;
    private GameObject daiContainer;
    private Button openPropPanelBtn;
    /// <summary>
    /// Meridian tab currently shown, 0 to 2, set by OnToggleTab and passed to the property panel.
    /// </summary>
    public int type;
    private GameObject skillPointDesObj;
    private Text skillPointDes;

    private Button helpbtn;
    private Button skillPointClose;

    private GameObject acupointTab;

    private ScrollRect skillScrollView;

    private Text passiveName;
    private Text passiveLv;
    private Text curLvDes;

    private Text upgradeConditionText;
    private Text roleLvText;

    //条件2
    private Text prevLvText;
    private Text prevLv;
    //条件3
    private Text costCoinText;
    private Text costCoin;
    /// <summary>
    /// Reason the passive upgrade cannot proceed, set by ShowPassiveSkillDes: 0 allowed, 1 too few
    /// skill points, 2 too little copper, 5 prerequisite level too low, 7 too little gold. Later
    /// checks overwrite earlier ones, so a low prerequisite combined with too little copper ends as
    /// 2.
    /// </summary>
    public int upFlag = 0;
    private Text maxlv;
    private GameObject unMaxLv;
    private Button pasiveUpgradeBtn;
    private Text btnText;
    private Text costCoinType;
    private Text costSkillPointText;
    private Text costSkillPoint;
    /// <summary>
    /// Record of the shown passive skill, null when the role has not learned it.
    /// </summary>
    public PassiveSkillInfo skill;
    public PassiveSkill passiveSkill;

    /// <summary>
    /// Bag stones listed on the current stone tab, in the same order as the icons in
    /// normalItemList, so click handlers can use the same index.
    /// </summary>
    private List<PackDataViewBaseItem> bianStoneList;

    /// <summary>
    /// Stone tab in use; it decides what ShowBianStoneItemList lists and what
    /// MeridianChangeCallBack and the add or remove callbacks redraw.
    /// </summary>
    private PassiveSkillTab curSelectTab;
    /// <summary>
    /// Pooled stone icons currently shown in the bag list; icons moved into forge or fuse slots are
    /// taken out of it.
    /// </summary>
    private List<NormalItem> normalItemList;
    private Transform bianStoneContainer;
    /// <summary>
    /// Selection frame moved onto the clicked icon; it is parked under the panel and hidden
    /// whenever the list is rebuilt.
    /// </summary>
    private Transform selectNormalItem;

    /// <summary>
    /// Uid of the bag stone selected for mounting.
    /// </summary>
    private string curSelectItemId;
    private GameObject meridianTab;
    /// <summary>
    /// Actions returned by BindTab for the three stone tabs, in PassiveSkillTab order.
    /// </summary>
    private List<Action> tabAction;

    private Button skillHelpBtn;

    private Text meridianTotalPower;
    private Button soulAttrBtn;

    private GameObject acupointPanel;
    private Text renPoint;
    private Text duPoint;
    private Text daiPoint;
    private PassiveSkillLvUpTemplate passiveSkillLvUp;
    /// <summary>
    /// Sibling index an icon had in the bag list before it moved into a slot, used to put it back
    /// in the same place.
    /// </summary>
    private int tempSlibIndex;
    private JingMaiContainer[] jingMaiContainer = new JingMaiContainer[3];
    #endregion

    #region 经脉页签
    /// <summary>
    /// Finds and wires the passive page once from OnInit: meridian buttons, the three meridian
    /// containers, upgrade, reset, soul and property buttons. It then sets up the stone tabs, the
    /// forge, mount, use, fuse and tip parts, and the point counts.
    /// </summary>
    public void InitPassiveSkillPanel()
    {
        normalItemList = new List<NormalItem>();
        activeTab = new GameObject[3];
        jingMaiContainer = new JingMaiContainer[3];
        meridianRedPoints = new GameObject[4];
        meridianTab = Extensions.FindChild(this.gameObject, "Tab");
        acupointPanel = Extensions.FindChild(this.gameObject, "AcupointPanel");
        soulAttrBtn = Extensions.FindChild<Button>(this.gameObject, "soulAttrBtn");
        meridianTotalPower = Extensions.FindChild<Text>(this.gameObject, "meridianTotalPower");
        selectNormalItem = Extensions.FindChild<Transform>(this.gameObject, "selectNormalItem");
        bianStoneContainer = Extensions.FindChild<Transform>(this.gameObject, "BianStoneContainer");
        acupointTab = Extensions.FindChild(this.gameObject, "AcupointTab");
        helpbtn = Extensions.FindChild<Button>(this.gameObject, "helpBtn");
        skillPointDesObj = Extensions.FindChild(this.gameObject, "HelpBg");
        skillPointDes = Extensions.FindChild<Text>(this.gameObject, "monsterDes");
        skillPointClose = Extensions.FindChild<Button>(this.gameObject, "BtnClose");
        meridianName = Extensions.FindChild<Text>(this.gameObject, "passivePanelSkill");
        openPropPanelBtn = Extensions.FindChild<Button>(this.gameObject, "DetailedBtn");
        acupointDes = Extensions.FindChild(this.gameObject, "AcupointDes");
        passiveDes = Extensions.FindChild(this.gameObject, "JingMaiDes");

        renToggle = Extensions.FindChild<Button>(this.gameObject, "RenBtn");
        duToggle = Extensions.FindChild<Button>(this.gameObject, "DuBtn");
        daiToggle = Extensions.FindChild<Button>(this.gameObject, "DaiBtn");
        upgradeBtn = Extensions.FindChild<Button>(this.gameObject, "JingMaiDes/UnMaxLevelContainer/upGradeBtn");
        resetBtn = Extensions.FindChild<Button>(this.gameObject, "ResetActive");
        selectPassiveEffect = Extensions.FindChild(this.gameObject, "EUI_Meridians01");
        skillPoint = Extensions.FindChild<Text>(this.gameObject, "SkillPoint");
        selectAcupointEffect = Extensions.FindChild(this.gameObject, "EUI_Meridians02");
        meridianRedPoints[0] = Extensions.FindChild(renToggle.gameObject, "redPoint");
        meridianRedPoints[1] = Extensions.FindChild(duToggle.gameObject, "redPoint");
        meridianRedPoints[2] = Extensions.FindChild(daiToggle.gameObject, "redPoint");
        meridianRedPoints[3] = Extensions.FindChild(this.gameObject, "addBtn/redPoint");
        passiveName = Extensions.FindChild<Text>(this.gameObject, "passivePanelSkillName");
        passiveLv = Extensions.FindChild<Text>(this.gameObject, "passivePanelSkillLv");
        curLvDes = Extensions.FindChild<Text>(this.gameObject, "passivePanelCurLvDes");
        unMaxLv = Extensions.FindChild(this.gameObject, "UnMaxLevelContainer");
        maxlv = Extensions.FindChild<Text>(this.gameObject, "MaxLevel");
        prevLv = Extensions.FindChild<Text>(this.gameObject, "passivePanelprevLv");
        costCoin = Extensions.FindChild<Text>(this.gameObject, "passivePanelcostCoin");
        // This lookup replaces the one made a few lines above, so the button bound below is
        // "passivePanelupGradeBtn".
        upgradeBtn = Extensions.FindChild<Button>(this.gameObject, "passivePanelupGradeBtn");
        btnText = Extensions.FindChild<UIText>(this.gameObject, "passivePanelupgradeBtnText");
        costSkillPoint = Extensions.FindChild<Text>(this.gameObject, "passivePanelcostSkillPoint");

        skillHelpBtn = Extensions.FindChild<Button>(this.gameObject, "SkillHelpBtn");
        renContainer = Extensions.FindChild(this.gameObject, "RenContainer");
        jingMaiContainer[0] = renContainer.AddComponent<JingMaiContainer>();
        duContainer = Extensions.FindChild(this.gameObject, "DuContainer");
        jingMaiContainer[1] = duContainer.AddComponent<JingMaiContainer>();
        daiContainer = Extensions.FindChild(this.gameObject, "DaiContainer");
        jingMaiContainer[2] = daiContainer.AddComponent<JingMaiContainer>();
        skillScrollView = Extensions.FindChild<ScrollRect>(this.gameObject, "SkillScrollView");

        activeTab[0] = Extensions.FindChild(this.gameObject, "renActive");
        activeTab[1] = Extensions.FindChild(this.gameObject, "duActive");
        activeTab[2] = Extensions.FindChild(this.gameObject, "daiActive");
        renPoint = Extensions.FindChild<Text>(renToggle.gameObject, "renPoint");
        duPoint = Extensions.FindChild<Text>(duToggle.gameObject, "duPoint");
        daiPoint = Extensions.FindChild<Text>(daiToggle.gameObject, "daiPoint");
        // Each container must exist, since AddComponent above and Init here dereference them.
        for (int i = 0; i < jingMaiContainer.Length; i++)
        {
            jingMaiContainer[i].Init();
        }
        // Each meridian button opens its container on the skill that GetCanUpgradePassiveSkill
        // returns for that meridian type.
        BindButton(renToggle, () =>
        {
            int index = ObjectManager.mRole.GetCanUpgradePassiveSkill(0).index;
            OnToggleTab(0, index);
        });

        BindButton(skillPointClose, () =>
        {
            skillPointDesObj.SetActive(false);
        });

        BindButton(helpbtn, () =>
        {
            skillPointDes.text = TextManager.GetUIString("SkillPanel_SkillPointDes");
            skillPointDesObj.SetActive(true);
        });

        BindButton(duToggle, () =>
        {
            int index = ObjectManager.mRole.GetCanUpgradePassiveSkill(1).index;
            OnToggleTab(1, index);
        });

        BindButton(daiToggle, () =>
        {
            int index = ObjectManager.mRole.GetCanUpgradePassiveSkill(2).index;
            OnToggleTab(2, index);
        });

        BindButton(skillHelpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, new object[] { "SkillPassiveHelp" });
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        // Acts on upFlag as last set by ShowPassiveSkillDes, after a 0.3 second button cool-down.
        BindButton(upgradeBtn, () =>
        {
            if (!Instance.Get<ButtonCoolTimerManager>().Click(upgradeBtn.gameObject, 0.3f))
            {
                return;
            }
            if (upFlag == 0)
            {
                MessageHandler.OnLogicPassiveSkillUpgrade(selectedSkillId);
            }
            else if (upFlag == 1)
            {
                // Too few skill points: offers to open SkillUsePanel, unless the meridian level is
                // already 100 or more, in which case a max-level text is shown.
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("SkillPanel_MixFail01"), PromptType.Style.CANCEL_OK, type =>
                {
                    if (ObjectManager.mRole.meridianLevel >= 100)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianLevelMax"));
                        return;
                    }
                    UIManager.CreatePanel<SkillUsePanel>(true);
                }, null, null, null, TextManager.GetUIString("SkillPanel_PromtLevel"), string.Empty, true);
            }
            else if (upFlag == 2)
            {
                if (passiveSkillLvUp != null)
                {
                    // Too little copper: only the money check runs, with an empty callback, so no
                    // upgrade request is sent from this branch.
                    ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, passiveSkillLvUp.capitalAmount, true, () =>
                    {

                    }, true);
                }

            }
            else if (upFlag == 4)
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_ps_upgrade_failed4"));
            }
            else if (upFlag == 5)
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_ps_upgrade_failed5"));
            }
            else if (upFlag == 7)
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_ps_upgrade_failed7"));
            }
        }, UIBase.ButtonAniType.shake, true, 0f);

        // Creates the system prompt when none is open, then fills it through
        // Onclick_resetBtn_CallSystemText.
        BindButton(resetBtn, () =>
        {
            if (!UIManager.HasPanel<SystemPrompt>())
            {
                UIManager.CreatePanel<SystemPrompt>(true);
            }
            UIManager.CallPanelFunc<SystemPrompt>(Onclick_resetBtn_CallSystemText);
        });

        BindButton(soulAttrBtn, () =>
        {
            // The soul attribute panel opens only when MeridianDataView lists at least one soul
            // entry.
            if (Instance.Get<MeridianDataView>().InitSoulMeridainDic().Count <= 0)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("HaveNoSoulType"));
                return;
            }
            UIManager.CreatePanel<MerdianSoulPanel>(true);
        });
        //打开技能属性面板
        BindButton(openPropPanelBtn, () =>
        {
            UIManager.CreatePanel<MeridianPropPanel>(true, type);
        });

        // Bag data of the role, used for stone lists and bag indexes throughout the stone tabs.
        mCurrentPackageData = ObjectManager.mRole.GetPackageItemData();
        bianStoneList = new List<PackDataViewBaseItem>();
        // The tab actions are built before the tab panels are initialised.
        tabAction = InitPassiveTabDic();
        InitForgePanel();
        InitMountPanel();
        InitUsePanel();
        InitMixPanel();
        InitTipPanel();
        InitSkillPoint();
        // Puts the tip panel's canvas one order above this panel's UIFlag so it draws on top.
        this.tipPanel.transform.parent.GetComponent<Canvas>().sortingOrder = UIFlag + 1;
    }

    /// <summary>
    /// Registers the passive page's callbacks for passive skills, bag updates, mounted stones,
    /// selection events, role properties and the meridian server message, then shows the total
    /// meridian power. HidePassiveSkillPanel removes the same set.
    /// </summary>
    private void OpenPassiveSkillPanel()
    {
        InitMeridianRedPoint();
        ObjectManager.mRole.passiveSkillRecordData.RegistPassiveSkillUnLockCallBack(OnPassivitySkillUnLock);
        ObjectManager.mRole.passiveSkillRecordData.RegistPassiveSkillModifyCallBack(OnPassivitySkillModify);
        ObjectManager.mRole.AddPackDataUpdataCallBack(PackDataUpdateCallBack);
        Instance.Get<MeridianDataView>().RegistmeridianItemAdd(MeridianItemAddCallBack);
        Instance.Get<MeridianDataView>().RegistmeridianItemRemove(MeridianItemRemoveCallBack);
        Instance.Get<MeridianDataView>().RegistMeridianItemChanged(MeridianItemChangedCallBack);
        PassiveSkillItem.onSelectedEvent = SelectPassiveSkillItemCallBack;
        AcupointItem.onSelectedEvent = SelectAcupointCallBack;
        // The extra false argument goes to BindPropManager for the Level binding only.
        BindPropManager.BindProp(ObjectManager.mRole, "Level", OnLevelChanged, false);
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_MERIDIAN, ForgeSuccessCallBack);
        // MeridianLevel and MeridianExp are also bound in InitUsePanel. MeridianExpChanged divides
        // by data.NeedExp, and data is set only in MeridianLevelChanged, so the level binding
        // comes first.
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "SkillPoint", SkillPointChangeCallBack);
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// 隐藏的时候需要做的数据处理
    /// </summary>
    private void HidePassiveSkillPanel()
    {
        HideJingmai();
        if (passiveTipper != null)
        {
            passiveTipper.SetPanelAction(null);
        }
        ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillUnLockCallBack(OnPassivitySkillUnLock);
        ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillModifyCallBack(OnPassivitySkillModify);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(PackDataUpdateCallBack);
        Instance.Get<MeridianDataView>().UnRegistmeridianItemAdd(MeridianItemAddCallBack);
        Instance.Get<MeridianDataView>().UnRegistmeridianItemRemove(MeridianItemRemoveCallBack);
        Instance.Get<MeridianDataView>().UnRegistMeridianItemChanged(MeridianItemChangedCallBack);
        PassiveSkillItem.onSelectedEvent = null;
        AcupointItem.onSelectedEvent = null;
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnLevelChanged);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_MERIDIAN, ForgeSuccessCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SkillPoint", SkillPointChangeCallBack);
    }

    /// <summary>
    /// Hides the meridians of all three containers.
    /// </summary>
    private void HideJingmai()
    {
        for (int i = 0; i < jingMaiContainer.Length; i++)
        {
            jingMaiContainer[i].HideJingmai();
        }
    }

    /// <summary>
    /// Shows each meridian's point count in brackets: 64 or more in yellow, below 64 in blue.
    /// </summary>
    private void InitSkillPoint()
    {
        int renMaxPoint = ObjectManager.mRole.passiveSkillRecordData.GetMeridianPoint(0);
        int duMaxPoint = ObjectManager.mRole.passiveSkillRecordData.GetMeridianPoint(1);
        int daiMaxPoint = ObjectManager.mRole.passiveSkillRecordData.GetMeridianPoint(2);
        renPoint.text = renMaxPoint >= 64 ? LabelTool.YellowString("(" + renMaxPoint + ")") : LabelTool.BlueString("(" + renMaxPoint + ")");
        duPoint.text = duMaxPoint >= 64 ? LabelTool.YellowString("(" + duMaxPoint + ")") : LabelTool.BlueString("(" + duMaxPoint + ")");
        daiPoint.text = daiMaxPoint >= 64 ? LabelTool.YellowString("(" + daiMaxPoint + ")") : LabelTool.BlueString("(" + daiMaxPoint + ")");

    }

    /// <summary>
    /// Computes the total meridian power: each passive skill's formula value plus the power of its
    /// level attributes, the meridian level's property pack, and the power stored on every mounted
    /// stone. Null input leaves the text unchanged.
    /// </summary>
    private void MeridianBAChanged(List<PassiveSkillInfo> skillList)
    {
        if (skillList == null)
        {
            return;
        }
        // This local result hides the mount prerequisite field of the same name, which this method
        // does not change.
        int result = 0;
        for (int i = 0; i < skillList.Count; i++)
        {
            result += UtilsProp.GetSkillBattleAbilityFormula(skillList[i].passiveSkill.id.ToString(), skillList[i].level);
            PassiveSkillLvUpTemplate pt = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skillList[i].passiveSkill.id, skillList[i].level);
            Dictionary<string, int> list = new Dictionary<string, int>();
            if (pt != null)
            {
                // attrNames and attrValues are parallel lists read by the same index; a repeated
                // name would make Add throw.
                for (int j = 0; j < pt.attrNames.Count; j++)
                {
                    list.Add(pt.attrNames[j], pt.attrValues[j]);
                }
            }
            result += UtilsProp.CalcBattleAbility(list);
        }
        // meridianLevel is the field that MeridianLevelChanged keeps up to date.
        TplMeridianLevel mLevel = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(meridianLevel);
        if (mLevel != null)
        {
            PropPackNew p = PropManager.GetMeridianPack(mLevel.PropertyPak);
            result += UtilsProp.GetBattleAbility(p, 1);
        }
        var dic = Instance.Get<MeridianDataView>().meridianPosItemDic;
        foreach (var item in dic)
        {
            result += item.Value.BattleAbility;
        }
        meridianTotalPower.text = string.Format(TextManager.GetUIString("MeridianTotalPower"), result);
    }

    /// <summary>
    /// A stone was removed: the acupoint's position is turned into a meridian and slot, that
    /// acupoint is redrawn, the mount tab refilled and the power total recomputed.
    /// </summary>
    private void MeridianItemRemoveCallBack(params object[] args)
    {
        MeridianItem item = args[0] as MeridianItem;
        int jingMaiType = 0;
        // Positions run from 1, six per meridian: position 6 maps to meridian 0, slot 6, position
        // 7 to meridian 1, slot 1, and position 18 to meridian 2, slot 6.
        if (item.pos % 6 == 0)
        {
            jingMaiType = item.pos / 6 - 1;
        }
        else
        {
            jingMaiType = item.pos / 6;
        }
        int acupointIndex = item.pos % 6;
        if (acupointIndex == 0)
        {
            acupointIndex = 6;
        }
        jingMaiContainer[jingMaiType].acupointItems[acupointIndex - 1].Refresh(item.pos);
        InitMountInfo(ObjectManager.mRole.GetAcupointInfo(jingMaiType, acupointIndex - 1));
        if (curSelectTab == PassiveSkillTab.Mount)
        {
            SetBattleCompare();
        }
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// A stone was mounted: the same position mapping as removal, plus the mount effect on that
    /// acupoint and the bag list update in MeridianAddCallBack.
    /// </summary>
    private void MeridianItemAddCallBack(params object[] args)
    {
        MeridianItem item = args[0] as MeridianItem;
        int jingMaiType = 0;
        if (item.pos % 6 == 0)
        {
            jingMaiType = item.pos / 6 - 1;
        }
        else
        {
            jingMaiType = item.pos / 6;
        }
        int acupointIndex = item.pos % 6;
        if (acupointIndex == 0)
        {
            acupointIndex = 6;
        }
        jingMaiContainer[jingMaiType].acupointItems[acupointIndex - 1].Refresh(item.pos);
        EUI_Meridians06.transform.AttachTo(jingMaiContainer[jingMaiType].acupointItems[acupointIndex - 1].transform);
        // Switching the effect off first restarts it on the new acupoint.
        EUI_Meridians06.SetActive(false);
        EUI_Meridians06.SetActive(true);
        InitMountInfo(ObjectManager.mRole.GetAcupointInfo(jingMaiType, acupointIndex - 1));
        MeridianAddCallBack();
        if (curSelectTab == PassiveSkillTab.Mount)
        {
            SetBattleCompare();
        }
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// Has each bag icon redraw its power comparison after the mounted stone changed.
    /// </summary>
    public void SetBattleCompare()
    {
        for (int i = 0; i < normalItemList.Count; i++)
        {
            if (normalItemList[i] != null)
            {
                normalItemList[i].SetBattleCompare();
            }
        }
    }

    /// <summary>
    /// A mounted stone changed: redraws the acupoint, the mount tab, the forge experience bar and,
    /// on the fuse tab, the fuse view.
    /// </summary>
    private void MeridianItemChangedCallBack(params object[] args)
    {
        MeridianItem item = args[0] as MeridianItem;
        int jingMaiType = 0;
        if (item.pos % 6 == 0)
        {
            jingMaiType = item.pos / 6 - 1;
        }
        else
        {
            jingMaiType = item.pos / 6;
        }
        int acupointIndex = item.pos % 6;
        if (acupointIndex == 0)
        {
            acupointIndex = 6;
        }
        jingMaiContainer[jingMaiType].acupointItems[acupointIndex - 1].Refresh(item.pos);
        InitMountInfo(ObjectManager.mRole.GetAcupointInfo(jingMaiType, acupointIndex - 1));
        FreshBianStoneExp(ObjectManager.mRole.GetAcupointInfo(jingMaiType, acupointIndex - 1));
        MeridianChangeCallBack();
        if (curSelectTab == PassiveSkillTab.Mount)
        {
            SetBattleCompare();
        }
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    #region 经脉红点相关
    /// <summary>
    /// Gets the passive-skill tipper, gives it UpdateMeridianRedPoints and forces a refresh so the
    /// meridian red points are right as the page opens.
    /// </summary>
    private void InitMeridianRedPoint()
    {
        passiveTipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PassiveSkillRedPointTipper) as RedPoint.PassiveSkillRedPointTipper;
        if (passiveTipper != null)
        {
            passiveTipper.SetPanelAction(UpdateMeridianRedPoints);
            passiveTipper.ForceRefreshAllChild();
        }
    }

    private void UpdateMeridianRedPoints(int index, bool isActive)
    {
        meridianRedPoints[index].SetActive(isActive);
    }
    #endregion

    #region 被动技能
    /// <summary>
    /// Shows one meridian container with the passive at the given index selected. It makes that
    /// container the static current one, points the scroll view at it and hides the other two.
    /// </summary>
    private void OnToggleTab(int type, int index)
    {
        CloseTipPanel();
        this.type = type;
        JingMaiContainer.currentJingMaiContainer = jingMaiContainer[type];
        JingMaiContainer.currentJingMaiContainer.Open(type, index);
        JingMaiContainer.currentJingMaiContainer.callBack = PassiveSkillModify;
        // Index 0 and indexes not divisible by 3 get the passive-skill effect; 3, 6 and other
        // multiples of 3 get the acupoint-style effect and open the acupoint panel.
        if (index == 0 || index % 3 != 0)
        {
            selectPassiveEffect.SetActive(true);
            selectAcupointEffect.SetActive(false);
            selectPassiveEffect.transform.AttachTo(JingMaiContainer.currentJingMaiContainer.passiveSkillItems[index].transform);
        }
        else
        {
            selectPassiveEffect.SetActive(false);
            selectAcupointEffect.SetActive(true);
            selectAcupointEffect.transform.AttachTo(JingMaiContainer.currentJingMaiContainer.passiveSkillItems[index].transform);
            acupointPanel.SetActive(true);
        }
        // The acupoint effect's first child draws at this panel's UIFlag order.
        selectAcupointEffect.transform.GetChild(0).GetComponent<UIDepth>().order = this.UIFlag;

        ShowPassiveSkillDes(type, index);
        activeTab[0].SetActive(type == 0);
        activeTab[1].SetActive(type == 1);
        activeTab[2].SetActive(type == 2);
        jingMaiContainer[0].gameObject.SetActive(type == 0);
        jingMaiContainer[1].gameObject.SetActive(type == 1);
        jingMaiContainer[2].gameObject.SetActive(type == 2);
        skillScrollView.content = jingMaiContainer[type].GetComponent<RectTransform>();
    }

    /// <summary>
    /// 显示被动技能面板
    /// </summary>
    /// <param name="args"></param>
    public void OpenPassiveSkillPanel(params object[] args)
    {
        if (args[0] == null)
        {
            int max = ObjectManager.mRole.passiveSkillRecordData.GetMaxMerdianPoint();
            int index = ObjectManager.mRole.GetCanUpgradePassiveSkill(max).index;
            OnToggleTab(max, index);
        }
        else
        {
            PassiveSkill skill = args[0] as PassiveSkill;
            OnToggleTab(skill.type, skill.index);
        }
    }

    /// <summary>
    /// 监听升级变化
    /// </summary>
    private void OnLevelChanged(IGameSceneObject sceneObj)
    {
        if (passiveSkill == null)
        {
            return;
        }
        ShowPassiveSkillDes(passiveSkill.type, passiveSkill.index);
    }

    //监听铜钱变化
    private void OnCopperChanged()
    {
        if (passiveSkill == null || passiveSkillLvUp == null || passiveSkillLvUp.capitalType != 0)
        {
            return;
        }
        if (ObjectManager.mRole.moneyData.MCopper < passiveSkillLvUp.capitalAmount)
        {
            upFlag = 2;
            costCoin.text = LabelTool.RedString(passiveSkillLvUp.capitalAmount.ToString());
        }
        else
        {
            costCoin.text = LabelTool.WhiteGrey(passiveSkillLvUp.capitalAmount.ToString());
        }
    }

    /// <summary>
    /// Shows the new skill point total, then redraws the shown passive and the point counts when a
    /// passive is shown.
    /// </summary>
    private void SkillPointChangeCallBack(IGameSceneObject sceneObj)
    {
        int points = 0;
        sceneObj.QueryPropInt("SkillPoint", ref points);
        skillPoint.text = points.ToString();
        if (passiveSkill == null)
        {
            return;
        }
        ShowPassiveSkillDes(passiveSkill.type, passiveSkill.index);
        InitSkillPoint();
    }

    /// <summary>
    /// Container callback: redraws the description only when the changed skill is the one shown.
    /// </summary>
    private void PassiveSkillModify(PassiveSkillInfo skill)
    {
        if (skill.passiveSkill.id == selectedSkillId)
        {
            ShowPassiveSkillDes(skill.passiveSkill.type, skill.passiveSkill.index);
        }
    }


    /// <summary>
    /// Handles a click on a passive item, placing the effect with the same multiple-of-3 rule as
    /// OnToggleTab, but on the container of the skill's own type.
    /// </summary>
    private void SelectPassiveSkillItemCallBack(PassiveSkill skill)
    {
        if (skill.index != 0 && skill.index % 3 == 0)
        {
            selectPassiveEffect.SetActive(false);
            selectAcupointEffect.SetActive(true);
            selectAcupointEffect.transform.AttachTo(jingMaiContainer[skill.type].passiveSkillItems[skill.index].transform);
        }
        else
        {
            selectPassiveEffect.SetActive(true);
            selectAcupointEffect.SetActive(false);
            selectPassiveEffect.transform.AttachTo(jingMaiContainer[skill.type].passiveSkillItems[skill.index].transform);
        }
        ShowPassiveSkillDes(skill.type, skill.index);
    }
    #endregion

    #region 经脉
    /// <summary>
    /// Handles a click on an acupoint: switches the right side to the acupoint view, moves the
    /// effect onto it, fills the mount tab and runs the first tab action so the mount tab is
    /// active.
    /// </summary>
    private void SelectAcupointCallBack(Meridian meridian)
    {
        acupointTab.SetActive(true);
        acupointDes.SetActive(true);
        passiveDes.SetActive(false);
        selectPassiveEffect.SetActive(false);
        selectAcupointEffect.SetActive(true);
        // Clears the static passive selection so no passive item stays marked as selected.
        PassiveSkillItem.selectObj = null;
        selectAcupointEffect.transform.AttachTo(jingMaiContainer[meridian.type].acupointItems[meridian.index].transform);
        InitMountInfo(meridian);
        tabAction[0]();
        meridianTab.SetActive(true);
        bianStoneContainer.gameObject.SetActive(true);
        acupointPanel.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Close-time teardown for the passive page, which also closes the active skill slots. It
    /// unbinds the use-panel properties through CloseUsePanel and clears the static current
    /// container along with its callback.
    /// </summary>
    public void ClosePassiveSkillPanel()
    {
        CloseUsePanel();
        CloseForgePanel();
        CloseMixPanel();
        HideJingmai();
        Instance.Get<MeridianDataView>().UnRegistmeridianItemAdd(MeridianItemAddCallBack);
        Instance.Get<MeridianDataView>().UnRegistmeridianItemRemove(MeridianItemRemoveCallBack);
        Instance.Get<MeridianDataView>().UnRegistMeridianItemChanged(MeridianItemChangedCallBack);
        ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillUnLockCallBack(OnPassivitySkillUnLock);
        ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillModifyCallBack(OnPassivitySkillModify);

        ObjectManager.mRole.RemovePackDataUpdataCallBack(this.PackDataUpdateCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SkillPoint", SkillPointChangeCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnLevelChanged);
        PassiveSkillItem.onSelectedEvent = null;
        AcupointItem.onSelectedEvent = null;
        if (JingMaiContainer.currentJingMaiContainer != null)
        {
            JingMaiContainer.currentJingMaiContainer.callBack = null;
            JingMaiContainer.currentJingMaiContainer = null;
        }
        if (passiveTipper != null)
        {
            passiveTipper.SetPanelAction(null);
        }
        if (jingMaiContainer != null && jingMaiContainer.Length > 0)
        {
            for (int i = 0; i < jingMaiContainer.Length; i++)
            {
                if (jingMaiContainer[i] != null)
                {
                    jingMaiContainer[i].Close();
                }
            }
        }
        if (skillUIItems != null && skillUIItems.Length > 0)
        {
            for (int i = 0; i < skillUIItems.Length; i++)
            {
                if (skillUIItems[i] != null)
                {
                    skillUIItems[i].Close();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// 开启按钮回调
    /// </summary>
    /// <param name="view"></param>
    /// <param name="args"></param>
    private void Onclick_resetBtn_CallSystemText(PanelLogic view, params object[] args)
    {
        if (null == view)
        {
            return;
        }
        var sys = view as SystemPrompt;
        if (null != sys)
        {
            PromptType info = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            info.layer = 3;
            info.title = TextManager.GetUIString("SystemPrompt_UI00031");
            info.content = TextManager.GetString("sys_info_ps_reset_success1").Replace("\\n", "\n");
            info.style = PromptType.Style.CANCEL_OK;
            info.callback_ok = (type) =>
            {
                // Example: three mounted stones and two free boxes stop the reset with a text.
                if (mCurrentPackageData.packageViewProp.FreePackBoxCount < Instance.Get<MeridianDataView>().meridianPosItemDic.Count)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("BagFunn_CantReset"));
                    return;
                }
                if (ObjectManager.mRole.HaveEnoughItem("Item2090004", 1, true, null))
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RESET_PASSIVE_SKILL);
                }
            };
            sys.UpdateContent(info);
        }
    }

    /// <summary>
    /// Refreshes after a passive skill unlocks or changes: its item and the next item in the
    /// current container, the shown description when it is selected, the acupoint that has it as a
    /// prerequisite, and the power total. A sound plays only when args has exactly one element.
    /// </summary>
    private void OnPassivitySkillUnLock(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        if (args.Length == 1)
        {
            SoundControl.PlayUIAudio(128);
        }
        PassiveSkillInfo info = args[0] as PassiveSkillInfo;
        // The bounds checks keep the refresh inside the current container's item array.
        if (JingMaiContainer.currentJingMaiContainer.passiveSkillItems.Length > info.passiveSkill.index)
        {
            JingMaiContainer.currentJingMaiContainer.passiveSkillItems[info.passiveSkill.index].Refresh(info.passiveSkill.type, info.passiveSkill.index);
        }
        //当前精脉的下一个技能
        if (JingMaiContainer.currentJingMaiContainer.passiveSkillItems.Length > info.passiveSkill.index + 1)
        {
            // The next item is redrawn from its record when the role has one, and otherwise from
            // its type and index.
            PassiveSkillInfo tempInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByTypeAndIndex(info.passiveSkill.type, info.passiveSkill.index + 1);
            if (tempInfo != null)
            {
                JingMaiContainer.currentJingMaiContainer.passiveSkillItems[info.passiveSkill.index + 1].Refresh(tempInfo.passiveSkill.type, tempInfo.passiveSkill.index);
            }
            else
            {
                JingMaiContainer.currentJingMaiContainer.passiveSkillItems[info.passiveSkill.index + 1].Refresh(info.passiveSkill.type, info.passiveSkill.index + 1);
            }
        }
        if (selectedSkillId == passiveSkill.id && JingMaiContainer.currentJingMaiContainer.callBack != null)
        {
            JingMaiContainer.currentJingMaiContainer.callBack(info);
        }
        // The acupoint whose prerequisite is this skill may become mountable, so its item is
        // redrawn.
        AcupointTemplate nextAcupoint = TemplateManager.GetTemplateData<AcupointData>().GetAcupointByPrevId(info.passiveSkill.id);
        if (nextAcupoint != null)
        {
            Meridian merdian = ObjectManager.mRole.GetMeridianInfo(nextAcupoint.id);
            jingMaiContainer[merdian.type].acupointItems[merdian.index].Refresh(merdian.pos);
        }
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// Passive modify callback carrying the skill id. It passes a second argument to
    /// OnPassivitySkillUnLock, so args.Length is 2 there and no sound plays.
    /// </summary>
    private void OnPassivitySkillModify(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        int skillId = (int)args[0];
        PassiveSkillInfo skill = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(skillId);
        OnPassivitySkillUnLock(skill, false);
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// Builds the three stone tabs in PassiveSkillTab order (mount, forge, fuse) and binds them
    /// with BindTab. Forge and fuse have enable checks that can refuse the switch with a text; the
    /// method leaves curSelectTab at Mount.
    /// </summary>
    private List<Action> InitPassiveTabDic()
    {
        ToggleTab[] tabs = new ToggleTab[3];
        int index = 0;
        ToggleTab toggleTab = new ToggleTab();
        toggleTab.m_TabBtn = Extensions.FindChild<Button>(this.gameObject, "Tab01");
        toggleTab.m_ActiveObj = toggleTab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        toggleTab.m_TabPanel = Extensions.FindChild(this.gameObject, "AcupointDes");
        toggleTab.m_ToggleAction = () =>
        {
            // The mount tab empties the forge slots, lists the stones that fit this acupoint and
            // closes the forge slots, the fuse slot and the tip.
            InitPosItemDic();
            curSelectTab = PassiveSkillTab.Mount;
            ShowBianStoneItemList();
            CloseForgePanel();
            CloseMixPanel();
            CloseTipPanel();
        };
        tabs[index] = toggleTab;
        index = 1;
        toggleTab = new ToggleTab();
        toggleTab.m_TabBtn = Extensions.FindChild<Button>(this.gameObject, "Tab02");
        toggleTab.m_TabPanel = Extensions.FindChild(this.gameObject, "StoneDevour");
        toggleTab.m_ActiveObj = toggleTab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        toggleTab.m_ToggleAction = () =>
        {
            // The forge tab lists all bag stones, shows the mounted stone, empties the slots
            // through InitForgeInfo and then fills them automatically.
            curSelectTab = PassiveSkillTab.Forge;
            ShowBianStoneItemList();
            InitForgeInfo(meridian);
            AutoSelectBianStone();
            CloseMixPanel();
            CloseTipPanel();
        };
        toggleTab.m_ToggleEnableAction = () =>
        {
            // Forge needs a stone mounted at the acupoint in view.
            if (Instance.Get<MeridianDataView>().meridianPosItemDic.ContainsKey(meridian.pos))
            {
                return true;
            }
            else
            {

                SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianHaveNoBianStone"));
                return false;
            }
        };
        tabs[index] = toggleTab;
        index = 2;
        toggleTab = new ToggleTab();
        toggleTab.m_TabBtn = Extensions.FindChild<Button>(this.gameObject, "Tab03");
        toggleTab.m_TabPanel = Extensions.FindChild(this.gameObject, "StoneFuse");
        toggleTab.m_ActiveObj = toggleTab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        toggleTab.m_ToggleAction = () =>
        {
            // The fuse tab clears the fuse slot reference before listing special stones and
            // drawing the mounted stone's attributes.
            InitPosItemDic();
            curSelectTab = PassiveSkillTab.Mix;
            extraItem = null;
            ShowBianStoneItemList();
            InitMixInfo(meridian);
            InActiveEffect();
            CloseForgePanel();
            CloseTipPanel();
        };
        toggleTab.m_ToggleEnableAction = () =>
        {
            if (Instance.Get<MeridianDataView>().meridianPosItemDic.ContainsKey(meridian.pos))
            {
                MeridianItem mItem = Instance.Get<MeridianDataView>().meridianPosItemDic[meridian.pos];
                string itemIndex = UtilTools.StringBuilder(mItem.itemID, mItem.color);
                TplBianStoneMain stoneMain = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(itemIndex);
                // Fuse needs a mounted stone whose template has an extraction library above 0 and
                // whose colour is at least 4; a colour 3 stone is refused.
                if (stoneMain.ExtractionLib <= 0 || mItem.color < 4)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianHaveNoSoulBianStone"));
                    return false;
                }
                return true;
            }
            else
            {

                SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianHaveNoBianStone"));
                return false;
            }

        };
        tabs[index] = toggleTab;
        curSelectTab = PassiveSkillTab.Mount;
        return BindTab(tabs);
    }

    /// <summary>
    /// Shows a passive skill on the right side: name, level, current description, and for non-max
    /// levels the prerequisite, skill point and money costs with their colours. It also sets
    /// selectedSkillId, passiveSkill, skill and upFlag, which the upgrade button reads.
    /// </summary>
    private void ShowPassiveSkillDes(int type, int index)
    {
        acupointTab.SetActive(false);
        acupointDes.SetActive(false);
        passiveDes.SetActive(true);
        meridianTab.SetActive(false);
        bianStoneContainer.gameObject.SetActive(false);
        acupointPanel.SetActive(false);
        meridianName.text = ObjectManager.mRole.GetMaiName(type);
        skill = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByTypeAndIndex(type, index);
        int level = 0;
        if (skill == null)
        {
            // Skills the role has not learned are looked up by type and index and treated as level
            // 0.
            passiveSkill = ObjectManager.mRole.GetPassivitySkill(type, index);
            level = 0;
        }
        else
        {
            passiveSkill = skill.passiveSkill;
            level = skill.level;
        }
        selectedSkillId = passiveSkill.id;
        // upFlag starts at 0 and is raised by each requirement that fails below, the last failing
        // one winning.
        upFlag = 0;
        if (passiveSkillName != null)
        {
            passiveName.text = TextManager.GetNameString(passiveSkill.name);
        }
        if (passiveLv != null)
        {
            if (level == 0)
            {
                passiveLv.text = TextManager.GetUIString("SkillPanel_NotActive");
            }
            else
            {
                passiveLv.text = UtilTools.StringBuilder("Lv ", level);
            }
        }
        if (curLvDes != null)
        {
            if (level < 1)
            {
                // Level 0 shows the level 1 description in grey; learned skills show current and
                // next level values.
                curLvDes.text = LabelTool.GreyString(UtilTools.PassiveSkillDesc(passiveSkill.des, UtilTools.StringBuilder(passiveSkill.id, "_", 1), string.Empty, false));
            }
            else
            {
                curLvDes.text = LabelTool.WhiteGrey(UtilTools.PassiveSkillDesc(passiveSkill.des, UtilTools.StringBuilder(passiveSkill.id, "_", level), UtilTools.StringBuilder(passiveSkill.id, "_", level + 1), true));
            }
        }
        // At or past maxLv there is no next level; the max text replaces the requirement block.
        if (level >= passiveSkill.maxLv)
        {
            passiveSkillLvUp = null;
            maxlv.gameObject.SetActive(true);
            unMaxLv.SetActive(false);
        }
        else
        {
            // Level-up templates are keyed as skill ID + the target level in three digits, for example
            // ID 1201 going to level 3 reads "1201003", and going to level 10 reads "1201010".
            passiveSkillLvUp = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkill.id,
                level + 1);
            // A missing template for the next level is also shown as max, and the method returns
            // before the button state is set.
            if (passiveSkillLvUp == null)
            {
                maxlv.gameObject.SetActive(true);
                unMaxLv.SetActive(false);
                return;
            }
            maxlv.gameObject.SetActive(false);
            unMaxLv.SetActive(true);
            if (prevLv != null)
            {
                PassiveSkillInfo pInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(passiveSkillLvUp.preSkillId);
                PassiveSkill info = ObjectManager.mRole.GetPassivitySkill(passiveSkillLvUp.preSkillId);
                // Without a record of the prerequisite skill, the requirement is drawn red when a
                // template exists for the prerequisite at level + 1, and with the "null" text
                // otherwise; upFlag is not changed in this case.
                if (pInfo == null)
                {
                    PassiveSkillLvUpTemplate tempTemp = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkillLvUp.preSkillId,
                    level + 1);
                    if (tempTemp == null)
                    {
                        prevLv.text = TextManager.GetUIString("null");
                    }
                    else
                    {
                        prevLv.text = LabelTool.RedString(UtilTools.StringBuilder(info.name, " Lv", passiveSkillLvUp.preSkillLv));
                    }
                }
                else
                {
                    // A prerequisite below the required level sets upFlag to 5; skill point and
                    // money checks below can still overwrite it.
                    if (passiveSkillLvUp.preSkillLv > pInfo.level)
                    {
                        upFlag = 5;
                        prevLv.text = LabelTool.RedString(UtilTools.StringBuilder(pInfo.passiveSkill.name, " Lv", passiveSkillLvUp.preSkillLv));
                    }
                    else
                    {
                        prevLv.text = LabelTool.WhiteGrey(UtilTools.StringBuilder(pInfo.passiveSkill.name, " Lv", passiveSkillLvUp.preSkillLv));
                    }
                }
            }
            if (costSkillPoint != null)
            {
                if (ObjectManager.mRole != null)
                {
                    // Too few skill points sets upFlag to 1.
                    if (ObjectManager.mRole.SkillPoint >= passiveSkillLvUp.costSkillPoint)
                    {
                        costSkillPoint.text = LabelTool.WhiteGrey(passiveSkillLvUp.costSkillPoint.ToString());
                    }
                    else
                    {
                        upFlag = 1;
                        costSkillPoint.text = LabelTool.RedString(passiveSkillLvUp.costSkillPoint.ToString());
                    }
                }
            }
            if (costCoin != null)
            {
                // Capital type 0 is priced in copper and sets upFlag 2 when short; type 1 is
                // priced in gold and sets upFlag 7 when short.
                if (passiveSkillLvUp.capitalType == 0)
                {
                    if (ObjectManager.mRole.moneyData.MCopper < passiveSkillLvUp.capitalAmount)
                    {
                        upFlag = 2;
                        costCoin.text = LabelTool.RedString(passiveSkillLvUp.capitalAmount.ToString());
                    }
                    else
                    {
                        costCoin.text = LabelTool.WhiteGrey(passiveSkillLvUp.capitalAmount.ToString());
                    }
                }
                else if (passiveSkillLvUp.capitalType == 1)
                {
                    if (ObjectManager.mRole.moneyData.MGold < passiveSkillLvUp.capitalAmount)
                    {
                        upFlag = 7;
                        costCoin.text = LabelTool.RedString(passiveSkillLvUp.capitalAmount.ToString());
                    }
                    else
                    {
                        costCoin.text = LabelTool.WhiteGrey(passiveSkillLvUp.capitalAmount.ToString());
                    }
                }
            }
        }
        // Only state 3 enables the upgrade button; every other state disables it with the
        // not-active label.
        if (upgradeBtn != null)
        {
            int state = GetUpGradeBtnStateByPassivitySkill(passiveSkill, level);
            if (btnText == null)
            {
                return;
            }
            if (state == 3)
            {
                upgradeBtn.interactable = true;
                btnText.text = TextManager.GetUIString("LevelUp02");
            }
            else
            {
                upgradeBtn.interactable = false;
                btnText.text = TextManager.GetUIString("SkillPanel_NotActive");
            }
        }
    }

    /// <summary>
    /// Returns a button state for a skill at a level: 0 for no skill, no role, no next template or
    /// an unlearned prerequisite; 4 when lv is above maxLv; 1 when the prerequisite level is too
    /// low; 3 otherwise.
    /// </summary>
    private int GetUpGradeBtnStateByPassivitySkill(PassiveSkill skill, int lv)
    {
        if (skill == null)
        {
            return 0;
        }
        if (lv > skill.maxLv)
        {
            return 4;
        }
        if (ObjectManager.mRole == null)
        {
            return 0;
        }
        PassiveSkillLvUpTemplate tt = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skill.id, lv + 1);
        if (tt == null)
        {
            return 0;
        }
        if (tt.preSkillId > 0)
        {
            PassiveSkillInfo psk = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(tt.preSkillId);
            if (psk == null)
            {
                return 0;
            }
            // Example: a template that needs its prerequisite at level 5 while that skill is at
            // level 3 returns 1.
            if (tt.preSkillLv > psk.level)
            {
                return 1;
            }
            return 3;
        }
        else if (tt.preSkillId == 0)
        {
            return 3;
        }
        return 3;
    }

    /// <summary>
    /// Bag update callback. Only ADD of a stone not already in a forge slot rebuilds the stone
    /// list; every other update type is ignored.
    /// </summary>
    private void PackDataUpdateCallBack(UpdataType updataType, string obj_index = null, string name = null)
    {

        switch (updataType)
        {
            case UpdataType.CREATE:
                break;
            case UpdataType.DELETE:
                break;
            case UpdataType.ADD:
                PackDataViewBaseItem item;
                // obj_index is parsed as the bag key, so an ADD without a numeric index would
                // throw.
                if (mCurrentPackageData.mPackItems.TryGetValue(int.Parse(obj_index), out item))
                {
                    if (item.itemInfo.itemType == ItemInfoType.BianStone)
                    {
                        if (!posItemDic.ContainsValue(item))
                        {
                            this.ShowBianStoneItemList();
                        }
                    }
                }
                break;
            case UpdataType.REMOVE:
                break;
            case UpdataType.REMOVE_BEFORE:
                break;
            case UpdataType.PROPERTY:
                break;
            case UpdataType.CHANAGE:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 显示切割石列表
    /// </summary>
    private void ShowBianStoneItemList()
    {
        selectNormalItem.gameObject.SetActive(false);
        selectNormalItem.AttachTo(this.transform);
        bianStoneList.Clear();
        RecycleNormalItem();
        if (curSelectTab == PassiveSkillTab.Mount)
        {
            // The mount tab needs acuTemp from InitMountInfo and lists nothing before it is set.
            if (acuTemp == null)
            {
                return;
            }

            foreach (var item in mCurrentPackageData.GetCertainKindOfItems(ItemInfoType.BianStone))
            {
                string itemIndex = UtilTools.StringBuilder(item.Value.itemInfo.strID, item.Value.itemInfo.iColorLevel);
                TplBianStoneMain stoneMain =
                    TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(itemIndex);
                // Only stones whose template lists this acupoint's position can be mounted here.
                if (stoneMain.posList.Contains(meridian.pos))
                {
                    bianStoneList.Add(item.Value);
                }
            }
            noHaveMountBianStone.SetActive(bianStoneList.Count <= 0);
            // Colour-sorted before icons are made, so icon i matches bianStoneList[i].
            bianStoneList.Sort(SortBianstoneByColor);
            for (int i = 0; i < bianStoneList.Count; i++)
            {
                NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = bianStoneList[i].itemInfo;
                param.battleAbility = bianStoneList[i].battleAbility;
                // index holds this iteration's value for the click handler.
                int index = i;
                param.btnAction = () =>
                {
                    curSelectItemId = param.itemInfo.uniqueId;
                    selectNormalItem.AttachTo(item.transform);
                    curSelectItem = item;
                    OpenTipPanel(Instance.Get<PackageDataView>().GetPackItemByUID(bianStoneList[index].uniqueId));
                };
                item.Open(param);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(bianStoneContainer.transform);
                normalItemList.Add(item);
            }
            // The first icon is selected automatically, so mounting works without a click.
            if (normalItemList.Count > 0)
            {
                selectNormalItem.gameObject.SetActive(true);
                selectNormalItem.AttachTo(normalItemList[0].transform);
                curSelectItemId = bianStoneList[0].itemInfo.uniqueId;
                curSelectItem = normalItemList[0];
                noHaveMountBianStone.SetActive(false);
            }
        }
        else if (curSelectTab == PassiveSkillTab.Mix)
        {
            // The fuse tab lists the stones returned by GetBianStoneWithSpecial. A click always
            // opens the tip; it moves the stone into the fuse slot when the slot is empty, takes
            // it back to its old list position when it is the stone in the slot, and otherwise
            // only moves the selection frame.
            bianStoneList = mCurrentPackageData.GetBianStoneWithSpecial().Values.ToList();
            noHaveFuseBian.SetActive(bianStoneList.Count <= 0);
            bianStoneList.Sort(SortBianstoneByColor);
            for (int i = 0; i < bianStoneList.Count; i++)
            {
                NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                int index = i;
                param.itemInfo = bianStoneList[i].itemInfo;
                param.btnAction = () =>
                {
                    OpenTipPanel(Instance.Get<PackageDataView>().GetPackItemByUID(bianStoneList[index].uniqueId));
                    if (extraItem != null)
                    {
                        if (extraItem == item)
                        {
                            item.transform.AttachTo(bianStoneContainer.transform);
                            item.transform.SetSiblingIndex(tempSlibIndex);
                            extraItem = null;
                            selectNormalItem.gameObject.SetActive(true);
                            selectNormalItem.AttachTo(item.transform);
                            normalItemList.Add(item);
                            noHaveFuseBian.SetActive(false);
                        }
                        else
                        {
                            selectNormalItem.gameObject.SetActive(true);
                            selectNormalItem.AttachTo(item.transform);
                        }
                    }
                    else
                    {
                        // The old sibling index is saved so the stone can return to the same
                        // place.
                        tempSlibIndex = item.transform.GetSiblingIndex();
                        curSelectItemId = param.itemInfo.uniqueId;
                        item.transform.AttachTo(extraContainer.transform);
                        extraItem = item;
                        selectNormalItem.gameObject.SetActive(false);
                        selectNormalItem.AttachTo(gameObject.transform);
                        normalItemList.Remove(item);

                        noHaveFuseBian.SetActive(normalItemList.Count <= 0);
                    }
                };
                normalItemList.Add(item);
                item.Open(param);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(bianStoneContainer.transform);
            }
        }
        else if (curSelectTab == PassiveSkillTab.Forge)
        {
            // The forge tab lists every bag stone. A click toggles the stone between the list and
            // the lowest free forge slot; with all five slots full it only moves the selection
            // frame.
            bianStoneList = mCurrentPackageData.GetCertainKindOfItems(ItemInfoType.BianStone).Values.ToList();
            noHaveForgeBianStone.SetActive(bianStoneList.Count <= 0);
            bianStoneList.Sort(SortBianstoneByColor);
            for (int i = 0; i < bianStoneList.Count; i++)
            {
                int temp = i;
                NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = bianStoneList[i].itemInfo;
                param.btnAction = () =>
                {
                    OpenTipPanel(Instance.Get<PackageDataView>().GetPackItemByUID(bianStoneList[temp].uniqueId));
                    // A stone already in a slot goes back to the list: its slot is emptied and the
                    // preview redrawn.
                    if (posItemDic.ContainsValue(bianStoneList[temp]))
                    {
                        item.transform.AttachTo(bianStoneContainer.transform);
                        posItemDic[GetPosByItem(bianStoneList[temp])] = null;
                        posNormalItemList.Remove(item);
                        FreshDevourInfo();
                        normalItemList.Add(item);
                        item.transform.SetSiblingIndex(tempSlibIndex);
                        noHaveForgeBianStone.SetActive(false);

                        selectNormalItem.gameObject.SetActive(true);
                        selectNormalItem.AttachTo(item.transform);
                        return;
                    }
                    curSelectItemId = param.itemInfo.uniqueId;

                    int freepos = GetFreePos();
                    if (freepos == 0)
                    {
                        selectNormalItem.gameObject.SetActive(true);
                        selectNormalItem.AttachTo(item.gameObject.transform);
                        return;
                    }
                    // Icons moved into a slot get the same placement as in AutoSelectBianStone:
                    // centred anchors, 0.7 scale and the slot holder's position.
                    tempSlibIndex = item.transform.GetSiblingIndex();
                    item.transform.AttachTo(this.gameObject.FindChild("StoneDevour").transform);
                    item.transform.GetComponent<RectTransform>().anchorMax = Vector2.one * 0.5f;
                    item.transform.GetComponent<RectTransform>().anchorMin = Vector2.one * 0.5f;
                    item.transform.localScale = Vector3.one * 0.7f;
                    item.transform.GetComponent<RectTransform>().anchoredPosition = posItemContainerDic[freepos].GetComponent<RectTransform>().anchoredPosition;
                    posItemDic[freepos] = bianStoneList[temp];
                    FreshDevourInfo();
                    posNormalItemList.Add(item);
                    normalItemList.Remove(item);

                    selectNormalItem.gameObject.SetActive(false);
                    selectNormalItem.AttachTo(gameObject.transform);
                    noHaveForgeBianStone.SetActive(normalItemList.Count <= 0);
                };
                normalItemList.Add(item);
                item.Open(param);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(bianStoneContainer.transform);
            }
        }
    }

    /// <summary>
    /// Returns the slot key 1 to 5 holding a bag item with the same uid, or 0 when no slot holds
    /// it.
    /// </summary>
    private int GetPosByItem(PackDataViewBaseItem item)
    {
        foreach (var info in posItemDic)
        {
            if (info.Value == null)
            {
                continue;
            }
            if (info.Value.uniqueId == item.uniqueId)
            {
                return info.Key;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns every bag-list icon to the pool and empties the list.
    /// </summary>
    private void RecycleNormalItem()
    {
        for (int i = 0; i < normalItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItemList[i].gameObject);
        }
        normalItemList.Clear();
    }

    /// <summary>
    /// Comparison for List.Sort that puts higher colour levels first: colour 5 comes before colour
    /// 3.
    /// </summary>
    private int SortBianstoneByColor(PackDataViewBaseItem item01, PackDataViewBaseItem item02)
    {
        if (item01.itemInfo.iColorLevel > item02.itemInfo.iColorLevel)
        {
            return -1;
        }
        return 1;
    }
    #endregion

    #region 弹出框
    private Text itemName;
    private Text itemLv;
    private Text bianstoneLv;
    private Text bianstoneExp;
    private GameObject randomPackageObj;
    private GameObject specialPackageObj;
    private Transform basePackageContainer;
    private Transform randomPackageContainer;
    private Transform specialPackageContainer;
    private GameObject tipAttrPrefab;
    private GameObject tipPanel;
    private List<GameObject> tipAttrList;
    private Button closeTipBtn;
    private Button closeBgBtn;
    public List<GameObject> effectDepth;
    private Transform starContainer;
    private GameObject starPrefab;

    /// <summary>
    /// Finds the stone tip panel's widgets and binds both close buttons; it runs once from
    /// InitPassiveSkillPanel.
    /// </summary>
    void InitTipPanel()
    {
        effectDepth = new List<GameObject>();
        tipAttrList = new List<GameObject>();
        closeTipBtn = Extensions.FindChild<Button>(this.gameObject, "BG/closeBgBtn");
        tipPanel = Extensions.FindChild(this.gameObject, "passive/TipBG/BG");
        itemName = Extensions.FindChild<Text>(this.gameObject, "tipTitle");
        itemLv = Extensions.FindChild<Text>(this.gameObject, "UseLv");
        bianstoneLv = Extensions.FindChild<Text>(this.gameObject, "BG/BianstoneLv");
        bianstoneExp = Extensions.FindChild<Text>(this.gameObject, "BianstoneExp");
        randomPackageObj = Extensions.FindChild(this.gameObject, "randomPackage");
        specialPackageObj = Extensions.FindChild(this.gameObject, "spcialPackage");
        basePackageContainer = Extensions.FindChild<Transform>(this.gameObject, "basePackageContainer");
        randomPackageContainer = Extensions.FindChild<Transform>(this.gameObject, "randomPackageContainer");
        specialPackageContainer = Extensions.FindChild<Transform>(this.gameObject, "spcialPackageContainer");
        tipAttrPrefab = Extensions.FindChild(this.gameObject, "TipBG/BG/attrPrefab");
        closeBgBtn = Extensions.FindChild<Button>(this.gameObject, "bgClose");
        BindButton(closeTipBtn, CloseTipPanel);
        BindButton(closeBgBtn, CloseTipPanel);
    }

    /// <summary>
    /// Shows the stone tip for a bag item: level, experience, limit level as a number word with a
    /// fixed suffix, coloured name and attribute rows. A null item leaves the tip unchanged.
    /// </summary>
    private void OpenTipPanel(PackDataViewBaseItem item)
    {
        if (item != null)
        {
            tipPanel.SetActive(true);
            // Each tracked effect object has its UIDepth reset as the tip opens.
            for (int i = 0; i < effectDepth.Count; i++)
            {
                if (effectDepth[i] != null)
                {
                    effectDepth[i].GetComponentInChildren<UIDepth>().Reset();
                }
            }
            bianstoneLv.text = string.Format(TextManager.GetUIString("BianstonePanel_BianLv"), UtilTools.StringBuilder("Lv.", item.level));
            bianstoneExp.text = string.Format(TextManager.GetUIString("BianstonePanel_Exp"), UtilTools.StringBuilder(item.bianStoneExp, "/", item.NeedExp));
            // The limit level is divided by 10 before conversion, so 40 becomes the word for 4.
            itemLv.text = string.Format(TextManager.GetUIString("BianstonePanel_Level"), UtilTools.StringBuilder(UtilTools.ConvertNumToChar(item.itemInfo.iLimitLevel / 10), "重"));
            itemName.text = ObjectManager.mRole.GetColorName(item.itemInfo);
            ShowBianstonePackage(item);
        }
    }

    /// <summary>
    /// Hides the tip and removes its attribute rows.
    /// </summary>
    private void CloseTipPanel()
    {
        tipPanel.SetActive(false);
        RecycleAttr();
    }

    private void RecycleAttr()
    {
        for (int i = 0; i < tipAttrList.Count; i++)
        {
            tipAttrList[i].GameDestory();
        }
        tipAttrList.Clear();
    }

    /// <summary>
    /// Fills the tip's base, random and special attribute sections. The random section shows only
    /// when package key 0 exists and the special one only when key 1 exists; the base pack id is
    /// basePackage + level.
    /// </summary>
    private void ShowBianstonePackage(PackDataViewBaseItem item)
    {
        RecycleAttr();
        randomPackageObj.SetActive(item.packageDic.ContainsKey(0));
        specialPackageObj.SetActive(item.packageDic.ContainsKey(1));
        PropPackNew pack = PropManager.GetMeridianPack(item.basePackage + item.level);

        ShowBianStoneTipProp(UtilsProp.GetPropList(pack), 0);
        foreach (var info in item.packageDic)
        {
            if (info.Key == 0)
            {
                for (int i = 0; i < info.Value.Count; i++)
                {
                    if (info.Value[i] > 0)
                    {
                        BasePackInfo bp = PropManager.GetBaseInfo(info.Value[i]);
                        if (bp == null)
                        {
                            // An attribute id with no local definition is logged together with the
                            // id; the null entry is still passed on to ShowBianStoneTipProp.
                            LogSystem.LogError("客户端与服务器的属性包ID不一致:" + info.Value[i]);
                        }
                        System.Collections.Generic.List<object> proList = new System.Collections.Generic.List<object>();
                        proList.Add(bp);
                        ShowBianStoneTipProp(proList, 1);
                    }
                }
            }
            else
            {
                for (int i = 0; i < info.Value.Count; i++)
                {
                    if (info.Value[i] > 0)
                    {
                        BasePackInfo bp = PropManager.GetBaseInfo(info.Value[i]);
                        if (bp == null)
                        {
                            LogSystem.LogError("客户端与服务器的属性包ID不一致:" + info.Value[i]);
                        }
                        System.Collections.Generic.List<object> proList = new System.Collections.Generic.List<object>();
                        proList.Add(bp);
                        ShowBianStoneTipProp(proList, 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The same row building as ShowBianStoneProp, placed in the tip's containers and tracked in
    /// tipAttrList for RecycleAttr.
    /// </summary>
    private void ShowBianStoneTipProp(System.Collections.Generic.List<object> propList, int type)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            GameObject go = CacheObjects.Instantiate(tipAttrPrefab) as GameObject;
            go.SetActive(true);
            Text val = go.GetComponent<Text>();
            BasePackInfo prop = propList[i] as BasePackInfo;
            val.text = UtilTools.StringBuilder(TextManager.GetUIString(prop.ValueName), ":+", prop.ValueName.Contains("Rate") ? UtilTools.StringBuilder(prop.ValueNum, "%") : prop.ValueNum);
            switch (type)
            {
                case 0:
                    val.text = LabelTool.WhiteString(val.text);
                    go.transform.AttachTo(basePackageContainer.transform);
                    break;
                case 1:
                    val.text = LabelTool.GreenString(val.text);

                    go.transform.AttachTo(randomPackageContainer.transform);
                    break;
                case 2:
                    val.text = LabelTool.YellowString(val.text);
                    go.transform.AttachTo(specialPackageContainer.transform);
                    break;
            }
            tipAttrList.Add(go);
        }
    }
    #endregion

    #region 镶嵌界面
    private Slider progressSlider;
    private Text progress;
    private Button addBtn;

    /// <summary>
    /// Current meridian level, read from the role's MeridianLevel property; MeridianBAChanged also
    /// reads it.
    /// </summary>
    private int meridianLevel;

    private int meridianExp;

    /// <summary>
    /// Meridian level template used for the experience bar: the next level's template, or the
    /// current one at the last level.
    /// </summary>
    private TplMeridianLevel data;

    private List<GameObject> starList;

    private Text meridianLevelText;
    private GameObject meridianMax;
    private GameObject meridianNotMax;
    /// <summary>
    /// Finds the meridian level widgets, binds the level and experience properties and the add
    /// button; it runs once from InitPassiveSkillPanel.
    /// </summary>
    public void InitUsePanel()
    {
        starList = new List<GameObject>();
        meridianMax = Extensions.FindChild(this.gameObject, "MeridianMax");
        meridianNotMax = Extensions.FindChild(this.gameObject, "MeridianNotMax");
        meridianLevelText = Extensions.FindChild<Text>(this.gameObject, "meridianLevelText");
        starContainer = Extensions.FindChild<Transform>(this.gameObject, "activeStarContainer");
        starPrefab = Extensions.FindChild(this.gameObject, "starPrefab");
        progressSlider = Extensions.FindChild<Slider>(this.gameObject, "MeridianNotMax/progressSlider");
        progress = Extensions.FindChild<Text>(this.gameObject, "MeridianNotMax/progress");
        addBtn = Extensions.FindChild<Button>(this.gameObject, "addBtn");
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
        BindButton(addBtn, () =>
        {
            UIManager.CreatePanel<SkillUsePanel>(true);
        });
    }

    /// <summary>
    /// Reads the new meridian level, switches between the max and non-max views, picks the template
    /// whose NeedExp the experience bar uses, redraws the stars and recomputes the power total.
    /// </summary>
    private void MeridianLevelChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("MeridianLevel", ref meridianLevel);
        meridianMax.SetActive(meridianLevel >= GameConfigManager.GetIntVal("MeridianMaxLevel"));
        meridianNotMax.SetActive(meridianLevel < GameConfigManager.GetIntVal("MeridianMaxLevel"));
        // Example: with 50 templates, level 49 reads template 50, while level 50 reads template 50
        // itself.
        if (meridianLevel < TemplateManager.GetTemplateData<MeridianLevelData>().GetAll().Length)
        {
            data = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(meridianLevel + 1);
        }
        else {
            data = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(meridianLevel);
        }
        ShowStarInfo(meridianLevel);
        MeridianBAChanged(ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoList());
    }

    /// <summary>
    /// Example: 300 experience with a NeedExp of 1200 shows "300/1200" and a bar at 0.25.
    /// </summary>
    private void MeridianExpChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("MeridianExp", ref meridianExp);
        int needExp = data.NeedExp;
        progress.text = UtilTools.StringBuilder(meridianExp, "/", needExp);
        progressSlider.value = (float)meridianExp / (float)needExp;
    }

    /// <summary>
    /// Splits the level into tens and ones: level 37 shows the number word for 3 with the level
    /// label and draws seven stars, while level 40 draws none.
    /// </summary>
    private void ShowStarInfo(int level)
    {
        meridianLevelText.text = UtilTools.StringBuilder(UtilTools.ConvertNumToChar(level / 10), TextManager.GetUIString("SkillPanel_Level"));
        RecycleStar();
        if (level % 10 > 0)
        {
            for (int i = 0; i < (level % 10); i++)
            {
                GameObject go = CacheObjects.Instantiate(starPrefab) as GameObject;
                go.SetActive(true);
                go.transform.AttachTo(starContainer.transform);
                starList.Add(go);
            }
        }
    }

    private void RecycleStar()
    {
        for (int i = 0; i < starList.Count; i++)
        {
            starList[i].GameDestory();
        }
        starList.Clear();
    }

    /// <summary>
    /// Unbinds the meridian level and experience properties; ClosePassiveSkillPanel calls it on
    /// close.
    /// </summary>
    public void CloseUsePanel()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
    }
    #endregion

    private Button backBtn;
    private Button skillActiveBtn;
    private Button skillInActiveBtn;
    private Button passiveActiveBtn;
    private Button passiveInActiveBtn;
    private GameObject initiativeSkillPanel;
    private GameObject passiveSkillPanel;
    private GameObject[] skillRedPoint;
    private Text copper;
    private Text silver;
    private Text gold;
    private Button addCopper;
    private Button addSilver;
    private Button addGold;
    private RectTransform leftRoot;

    /// <summary>
    /// One-time panel setup: finds the header, page switch buttons and money texts, binds their
    /// buttons, then initialises both pages and the special screen fit.
    /// </summary>
    protected override void OnInit()
    {
        skillRedPoint = new GameObject[2];
        backBtn = Extensions.FindChild<Button>(this.gameObject, "BGItem1/BGTitle/backBtn");
        skillActiveBtn = Extensions.FindChild<Button>(this.gameObject, "RightTop/SkillActiveBtn");
        skillInActiveBtn = Extensions.FindChild<Button>(this.gameObject, "RightTop/SkillInActiveBtn");
        passiveActiveBtn = Extensions.FindChild<Button>(this.gameObject, "RightTop/PassiveActiveBtn");
        passiveInActiveBtn = Extensions.FindChild<Button>(this.gameObject, "RightTop/PassiveInActiveBtn");

        initiativeSkillPanel = Extensions.FindChild(this.gameObject, "initiative");
        skillRedPoint[0] = Extensions.FindChild(this.gameObject, "RightTop/redPoint0");
        skillRedPoint[1] = Extensions.FindChild(this.gameObject, "RightTop/redPoint1");
        passiveSkillPanel = Extensions.FindChild(this.gameObject, "passive");
        copper = Extensions.FindChild<Text>(this.gameObject, "BGItem1/BGTitle/Coin/copper");
        silver = Extensions.FindChild<Text>(this.gameObject, "BGItem1/BGTitle/Silver/silver");
        gold = Extensions.FindChild<Text>(this.gameObject, "BGItem1/BGTitle/Money/gold");
        addCopper = Extensions.FindChild<Button>(this.gameObject, "BGItem1/BGTitle/Coin/btnAddCount");
        addSilver = Extensions.FindChild<Button>(this.gameObject, "BGItem1/BGTitle/Silver/btnAddSilver");
        addGold = Extensions.FindChild<Button>(this.gameObject, "BGItem1/BGTitle/Money/btnAddGold");

        leftRoot = Extensions.FindChild<RectTransform>(this.gameObject, "passive/TabNode");

        BindButton(addCopper, () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        });

        BindButton(addSilver, () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        });

        BindButton(addGold, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });

        BindButton(backBtn, () =>
        {
            UIManager.HidePanel(this, true);
        }, UIBase.ButtonAniType.shake, true);

        // The inactive-looking buttons switch pages: 0 for active skills, 1 for passive skills.
        BindButton(skillInActiveBtn, () =>
        {
            OnTouchSingle(0, null);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 120);

        BindButton(passiveInActiveBtn, () =>
        {
            // The passive page opens only when the role exists and has the Meridian function open;
            // the check itself may show a tip because its second argument is true.
            if (ObjectManager.mRole != null && !ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Meridian, true))
            {
                return;
            }
            OnTouchSingle(1, null);
        }, UIBase.ButtonAniType.shake, true, 0.5f, 120);
        // InitPassiveSkillPanel runs after InitInitiativeSkill, and the screen fit runs once both
        // pages exist.
        InitInitiativeSkill();
        InitPassiveSkillPanel();

        StartSpecialScreenFit();
    }

    /// <summary>
    /// Money record callback that updates the header amount for copper, gold or trade silver. A
    /// copper change also recolours both the active and the passive copper costs.
    /// </summary>
    private void MoneyChangedCallBack(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
    {
        MoneyRecordData.CapitalType capitalType = ((MoneyRecordData.CapitalType)ItemData.m_flag);

        switch (capitalType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                copper.text = ItemData.DataValue.ToString();
                ShowCoinChanged();
                OnCopperChanged();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                gold.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                silver.text = ItemData.DataValue.ToString();
                break;
            default:
                break;
        }
    }

    private RedPoint.SkillRedPointTipper skillTipper;

    /// <summary>
    /// Gets the tipper for the two page buttons' red points and forces a refresh for this open.
    /// </summary>
    private void InitSkillRedPoint()
    {
        skillTipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.SkillRedPointTipper) as RedPoint.SkillRedPointTipper;
        if (skillTipper != null)
        {
            skillTipper.SetPanelAction(UpdateSkillPanelRedPoint);
            skillTipper.ForceRefreshAllChild();
        }
    }

    /// <summary>
    /// Index 0 marks the active page button and 1 the passive page button.
    /// </summary>
    private void UpdateSkillPanelRedPoint(int index, bool isActive)
    {
        skillRedPoint[index].SetActive(isActive);
    }

    /// <summary>
    /// Per-open setup: turns off distortion shaders at high image quality, registers red points and
    /// money, and picks the starting page. showParams[0] is the page index, and a second value of 1
    /// also opens SkillUsePanel.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        if (SystemSetting.ImageQuality == GameQuality.HIGH)
        {
            SystemSetting.ToggleDistortionShaders(false);
        }
        InitSkillRedPoint();
        ObjectManager.mRole.moneyData.RegistCallback(MoneyChangedCallBack);
        if (showParams != null && showParams.Length > 0)
        {
            // Both show parameters are unboxed as int, so they must be boxed int values.
            OnTouchSingle((int)showParams[0], null);
            if (showParams.Length > 1 && (int)showParams[1] == 1)
            {
                UIManager.CreatePanel<SkillUsePanel>(true);
            }
        }
        else
        {
            OnTouchSingle(0, null);
        }
        copper.text = ObjectManager.mRole.moneyData.MCopper.ToString();
        silver.text = ObjectManager.mRole.moneyData.MCTradeSilver.ToString();
        gold.text = ObjectManager.mRole.moneyData.MGold.ToString();
        // The parameterless OpenPassiveSkillPanel overload runs here, registering callbacks; the
        // params overload is the one OnTouchSingle calls.
        OpenInitiativeSkillPanel();
        OpenPassiveSkillPanel();
    }

    /// <summary>
    /// Per-hide teardown: detaches the page red points, removes both pages' registrations and the
    /// money callback.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        if (skillTipper != null)
        {
            skillTipper.SetPanelAction(null);
        }
        HideInitiativeSkill();
        HidePassiveSkillPanel();
        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyChangedCallBack);
    }

    /// <summary>
    /// Switches the visible page and swaps the paired page buttons. Page 1 closes the stone tip and
    /// opens the passive page on arg, which is the PassiveSkill to show or null for the default.
    /// </summary>
    private void OnTouchSingle(int index, object arg)
    {
        if (index == 0)
        {
            skillInActiveBtn.gameObject.SetActive(false);
            skillActiveBtn.gameObject.SetActive(true);
            passiveInActiveBtn.gameObject.SetActive(true);
            passiveActiveBtn.gameObject.SetActive(false);
            OpenInitiativeSkill();
            initiativeSkillPanel.SetActive(true);
            passiveSkillPanel.SetActive(false);
        }
        else if (index == 1)
        {
            skillInActiveBtn.gameObject.SetActive(true);
            skillActiveBtn.gameObject.SetActive(false);
            passiveInActiveBtn.gameObject.SetActive(false);
            passiveActiveBtn.gameObject.SetActive(true);
            CloseTipPanel();
            // arg is typed as object, so the call expands to a one-element array and a null arg
            // arrives as args[0] == null.
            OpenPassiveSkillPanel(arg);

            initiativeSkillPanel.SetActive(false);
            passiveSkillPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Close-time teardown of both pages, red points, the money callback and the special screen
    /// fit.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        CloseInitiativeSkill();
        ClosePassiveSkillPanel();
        if (skillTipper != null)
        {
            skillTipper.SetPanelAction(null);
        }
        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyChangedCallBack);
        EndSpecialScreenFit();
    }
    #region  屏幕适配
    /// <summary>
    /// On the PSP device type, registers the passive tab node as the left root of this panel's
    /// screen fit and applies the current rotation at once.
    /// </summary>
    private void StartSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.PSP)
        {
            var leftRoots = new RectTransform[1] { leftRoot };
            Instance.Get<SpecialScreen>().AddToScreenFitDic("SkillPanel", leftRoots, new RectTransform[0]);
            Instance.Get<SpecialScreen>().OnScreenRotate();
        }
    }

    /// <summary>
    /// Removes this panel's screen fit entry on the same device type.
    /// </summary>
    private void EndSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.PSP)
        {
            Instance.Get<SpecialScreen>().ClearScreenFitDic("SkillPanel");
        }
    }
    #endregion

    /// <summary>
    /// Stone tab ids. Their values match the order of the tabs built in InitPassiveTabDic, so
    /// tabAction[0] is the mount tab.
    /// </summary>
    private enum PassiveSkillTab
    {
        Mount = 0,
        Forge = 1,
        Mix = 2
    }

}
