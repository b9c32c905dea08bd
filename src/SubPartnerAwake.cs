/*
 * Drives a partner sub-panel that shows the partner's awaken-weapon skill, what it costs to awaken
 * or upgrade, and its attack and crit values at the current and next level, and sends awaken or
 * skill-up requests. Opening registers callbacks on partnerPublicData and on the role's pack.
 * Reset then draws the locked layout, and RefreshUI switches to the awakened layout when the skill
 * level is not -1. The awakeItems and awakeItemsCount arrays are shared state. RefreshCostumeItems
 * fills them from the partner template, RefreshItemCount overwrites them with per-level upgrade
 * costs once awakened, and the three raise and awaken handlers check the role's stock against
 * them. OnClose unregisters the callbacks, returns the pooled item widgets and clears the arrays.
 */
using System;
using DG.Tweening;
using LOE.FrameWork.ResManager;
using pbdtcmessage_proto;
using UnityEngine;
using UnityEngine.UI;


public class SubPartnerAwake : PartnerPanelLogic
{
    /// <summary>
    /// Weapon panel whose x is set to midWeaponPosX in the locked layout and to 12 when awakened.
    /// Its Button component toggles the skill description.
    /// </summary>
    private RectTransform weapon;
    private Image imageWeapon;
    private GameObject baseInfoGo;
    private Text textName;
    private Text textLevel;
    private Text textBelong;
    private GameObject descGo;
    private Text textDesc;
    private Button btnDescClose;

    private GameObject lockPartGo;
    private GameObject awakePartGo;
    private Text textCurReinForce;
    private Text textNextReinForce;
    private Text textCurAttack;
    private Text textCurCrit;
    private GameObject nextPropGo;
    private Text textNextAttack;
    private Text textNextCrit;

    private RectTransform leftItem;
    private Transform leftItemParent;
    private Text textLeftItemCount;
    private Text textRightItemCount;
    private RectTransform rightItem;
    private Transform rightItemParent;
    private Button btnAwake;

    private GameObject awakeBtnsPart;
    private Button btnLeftAdd;
    private Button btnRightAdd;
    private Text textTips;

    /// <summary>
    /// Pooled item widgets for the two cost slots. RefreshCostumeItems creates them the first time
    /// a slot has an id, and OnClose returns them to the pool and nulls them so the next open loads
    /// fresh ones.
    /// </summary>
    private NormalItem leftNormalItem;
    private NormalItem rightNormalItem;

    /// <summary>
    /// Whether the description panel is expanded. Each ShowAwakeSkillDesc call flips it, and
    /// OnClose sets it back to false.
    /// </summary>
    private bool bShowDesc = false;

    /// <summary>
    /// Reset uses midWeaponPosX and locklItemPosX for the locked layout, and RefreshUI uses
    /// awakeItemPosX when awakened. The left item goes to the negative offset and the right item to
    /// the positive one, for example -80 and 80 when awakened.
    /// </summary>
    private float midWeaponPosX = 200, awakeItemPosX = 80, locklItemPosX = 160;
    /// <summary>
    /// Slot 0 feeds the left widget and count text, and slot 1 feeds the right ones.
    /// awakeItemsCount holds the required amount for the same index.
    /// </summary>
    private string[] awakeItems = new string[2];
    private int[] awakeItemsCount = new int[2];

    /// <summary>
    /// Resolves every child reference by its hierarchy path, then binds the buttons. The two add
    /// buttons pass the slot index that OnClickGetItemBtn uses to index awakeItems.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        weapon = gameObject.FindChild<RectTransform>("Weapon/WeaponBG");
        imageWeapon = gameObject.FindChild<Image>("Weapon/WeaponBG/Icon");
        baseInfoGo = gameObject.FindChild("Weapon/WeaponBG/BaseInfo");
        textName = baseInfoGo.FindChild<Text>("ItemName");
        // The level label is a child of the name text, not of BaseInfo.
        textLevel = textName.gameObject.FindChild<Text>("Level");
        textBelong = baseInfoGo.FindChild<Text>("ItemBelong");
        descGo = gameObject.FindChild("Weapon/WeaponBG/Desc");
        textDesc = descGo.FindChild<Text>("DescValue");
        btnDescClose = descGo.FindChild<Button>("BtnDescClose");

        lockPartGo = gameObject.FindChild("LockPart");
        awakePartGo = gameObject.FindChild("AwakePart");
        textCurReinForce = awakePartGo.FindChild<Text>("CurReinForce");
        textNextReinForce = awakePartGo.FindChild<Text>("NextReinForce");
        textCurAttack = awakePartGo.FindChild<Text>("CurPorps/AttackValue");
        textCurCrit = awakePartGo.FindChild<Text>("CurPorps/CritValue");
        nextPropGo = awakePartGo.FindChild("NextProps");
        // The next-level values use the same child names as the current ones, under NextProps
        // instead of CurPorps.
        textNextAttack = awakePartGo.FindChild<Text>("NextProps/AttackValue");
        textNextCrit = awakePartGo.FindChild<Text>("NextProps/CritValue");

        leftItem = gameObject.FindChild<RectTransform>("Bottom/Left");
        leftItemParent = gameObject.FindChild<Transform>("Bottom/Left/ItemPoint");
        textLeftItemCount = gameObject.FindChild<Text>("Bottom/Left/ItemCount");

        rightItem = gameObject.FindChild<RectTransform>("Bottom/Right");
        rightItemParent = gameObject.FindChild<Transform>("Bottom/Right/ItemPoint");
        textRightItemCount = gameObject.FindChild<Text>("Bottom/Right/ItemCount");
        btnAwake = gameObject.FindChild<Button>("Bottom/AwakeBtn");

        awakeBtnsPart = gameObject.FindChild("Bottom/AwakePart");
        btnLeftAdd = gameObject.FindChild<Button>("Bottom/Left/Link");
        btnRightAdd = gameObject.FindChild<Button>("Bottom/Right/Link");
        textTips = gameObject.FindChild<Text>("Bottom/Tips/Value");

        BindButton(weapon.GetComponent<Button>(), OnClickWeaponBtn, ButtonAniType.none, true, 0.2f);
        BindButton(btnLeftAdd, () => OnClickGetItemBtn(0));
        BindButton(btnRightAdd, () => OnClickGetItemBtn(1));

        // Both raise buttons sit under NoMax, which RefreshUI hides once no next level exists.
        BindButton(gameObject.FindChild<Button>("Bottom/AwakePart/NoMax/5Btn"), OnClickFiveRaiseBtn);
        BindButton(gameObject.FindChild<Button>("Bottom/AwakePart/NoMax/1Btn"), OnClickOneRaiseBtn);
        BindButton(btnDescClose, ShowAwakeSkillDesc);
        BindButton(btnAwake, OnClickAwakeBtn, ButtonAniType.none, true, 1f);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        FristOpen();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Callbacks are removed before the widgets are recycled, pairing with RegistCallBack in
        // FristOpen, so later skill, partner or pack events no longer reach this panel.
        UnRegistCallBack();
        if (leftNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, leftNormalItem.gameObject);
        }
        leftNormalItem = null;

        if (rightNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, rightNormalItem.gameObject);
        }
        rightNormalItem = null;

        // Fresh arrays are made here so the next open does not start from this partner's costs.
        // RefreshItemCount then writes per-level costs into whichever arrays the
        // fields hold.
        awakeItems = new string[2];
        awakeItemsCount = new int[2];

        bShowDesc = false;
    }

    /// <summary>
    /// The order matters. Callbacks are registered first, then Reset forces the locked layout and
    /// loads base info, widgets and counts, and RefreshUI last overrides that layout if the skill
    /// is already awakened.
    /// </summary>
    private void FristOpen()
    {
        RegistCallBack();
        Reset();
        RefreshUI();
    }

    /// <summary>
    /// Puts the panel into the locked layout unconditionally. RefreshUI is expected to run
    /// afterwards to switch it to the awakened layout when needed.
    /// </summary>
    private void Reset()
    {
        RefreshBaseInfo();

        awakePartGo.SetActive(false);
        lockPartGo.SetActive(true);
        awakeBtnsPart.SetActive(false);
        btnAwake.gameObject.SetActive(true);

        weapon.anchoredPosition = new Vector2(midWeaponPosX, weapon.anchoredPosition.y);
        leftItem.anchoredPosition = new Vector2(-locklItemPosX, leftItem.anchoredPosition.y);
        rightItem.anchoredPosition = new Vector2(locklItemPosX, leftItem.anchoredPosition.y);
        textLevel.gameObject.SetActive(false);

        // Locked-state tip. RefreshUI replaces it with the max or step-level tip when the skill
        // has a level.
        BindText(textTips, TextManager.GetUIString("PartnerAwakeLockTips"));

        RefreshItemCount();
    }

    /// <summary>
    /// A level of -1 is treated as not awakened and leaves Reset's layout untouched. For example,
    /// at level 3 the label reads "+3", the current values come from grade 3 and the next values
    /// from grade 4. If grade 4 is missing, the max tip shows and NoMax, NextProps and the next
    /// level text are hidden.
    /// </summary>
    private void RefreshUI()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }

        // Recounted here because the per-level costs in RefreshItemCount depend on the skill
        // level, which may have changed.
        RefreshItemCount();

        var level = Instance.Get<PartnerSkillDataView>().GetPartnerSkillLevel(data.GetTpl().AwakenWeapon);
        textLevel.gameObject.SetActive(level != -1);
        if (level != -1)
        {
            awakePartGo.SetActive(true);
            lockPartGo.SetActive(false);
            awakeBtnsPart.SetActive(true);
            btnAwake.gameObject.SetActive(false);

            weapon.anchoredPosition = new Vector2(12, weapon.anchoredPosition.y);
            leftItem.anchoredPosition = new Vector2(-awakeItemPosX, leftItem.anchoredPosition.y);
            rightItem.anchoredPosition = new Vector2(awakeItemPosX, leftItem.anchoredPosition.y);
            BindText(textLevel, ("+" + level));

            BindText(textCurReinForce, string.Format(TextManager.GetUIString("RefinePanel_CastLv"), level));
            var skillInfoID = UtilTools.IntParse(data.GetTpl().AwakenWeapon);
            var nextLevelInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skillInfoID, level);
            // Current values are written only when exactly two attribute values exist. Otherwise
            // the texts keep whatever they showed before.
            if (nextLevelInfo != null && nextLevelInfo.attrValues.Count == 2)
            {
                textCurAttack.text = nextLevelInfo.attrValues[0].ToString();
                textCurCrit.text = nextLevelInfo.attrValues[1].ToString();
            }
            // The variable is reused for level + 1. A null result here is what marks the skill as
            // at max level for every check below.
            nextLevelInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skillInfoID, level + 1);
            if (nextLevelInfo == null)
            {
                BindText(textTips, TextManager.GetUIString("PartnerAwakeAwakeMaxTips"));
            }
            else
            {
                // When a next level exists, the tip shows the step level needed to reach it, taken
                // from the skill-up entry for level + 1.
                var skillUpInfo = TemplateManager.GetTemplateData<PartnerSkillData>().GetSkillUpInfoByIDAndLevel(skillInfoID.ToString(), level + 1);
                BindText(textTips, string.Format(TextManager.GetUIString("RolePanel_AwakeNeedStep"), skillUpInfo.needStepLevel));
            }

            awakeBtnsPart.FindChild("NoMax").SetActive(nextLevelInfo != null);
            nextPropGo.SetActive(nextLevelInfo != null);
            textNextReinForce.gameObject.SetActive(nextLevelInfo != null);
            if (nextLevelInfo != null)
            {
                // The count check only logs. The lines after it still read attrValues[0] and
                // attrValues[1].
                if (nextLevelInfo.attrValues.Count != 2 || nextLevelInfo.attrNames.Count != 2)
                {
                    LogSystem.Log("Partner PassiveSkillLvUpData Error");
                }
                BindText(textNextReinForce, string.Format(TextManager.GetUIString("RefinePanel_CastLv"), level + 1));
                textNextAttack.text = nextLevelInfo.attrValues[0].ToString();
                textNextCrit.text = nextLevelInfo.attrValues[1].ToString();
            }
        }
    }

    /// <summary>
    /// Fills the name, owner, description and icon from the skill info found by the partner's
    /// AwakenWeapon id. The description text key is the skill name with "Desc" appended. It ends by
    /// loading the cost widgets.
    /// </summary>
    private void RefreshBaseInfo()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        var tpl = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(data.GetTpl().AwakenWeapon);

        BindText(textName, TextManager.GetNameString(tpl.skillName));
        BindText(textBelong, string.Format(TextManager.GetUIString("PartnerBelong"), TextManager.GetNameString(data.GetTpl().partnerName)));
        BindText(textDesc, TextManager.GetUIString(tpl.skillName + "Desc"));
        BindImage(imageWeapon, ResourceDefine.IconItemPath + tpl.Icon);

        RefreshCostumeItems();
    }

    /// <summary>
    /// Copies the template's awaken item ids and counts into the shared arrays. Clone keeps later
    /// writes from RefreshItemCount out of the template arrays. A widget is loaded and attached
    /// only when its slot is still empty. An existing widget is reopened only when its item id
    /// differs from the new one, so an unchanged id skips Open. A slot with an empty id is skipped
    /// entirely.
    /// </summary>
    private void RefreshCostumeItems()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }

        if (data.GetTpl().awakeItemIDs == null || data.GetTpl().awakeItemCounts == null)
        {
            return;
        }

        awakeItems = (string[])data.GetTpl().awakeItemIDs.Clone();
        awakeItemsCount = (int[])data.GetTpl().awakeItemCounts.Clone();

        ItemInfo item = null;
        if (!string.IsNullOrEmpty(awakeItems[0]))
        {
            if (leftNormalItem == null)
            {
                item = UtilsProp.GetItemInfo(awakeItems[0]);
                leftNormalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                leftNormalItem.transform.AttachTo(leftItemParent);
            }
            else if (leftNormalItem.param.itemInfo.strID != awakeItems[0])
            {
                item = UtilsProp.GetItemInfo(awakeItems[0]);
            }
            if (item != null)
            {
                var param = new NormalItem.NormalItemParam { itemInfo = item, showTip = true };
                leftNormalItem.Open(param);
            }
        }

        if (!string.IsNullOrEmpty(awakeItems[1]))
        {
            // Cleared again because the left-slot branch may have left the previous item in this
            // variable.
            item = null;
            if (rightNormalItem == null)
            {
                item = UtilsProp.GetItemInfo(awakeItems[1]);
                rightNormalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                rightNormalItem.transform.AttachTo(rightItemParent);
            }
            else if (rightNormalItem.param.itemInfo.strID != awakeItems[1])
            {
                item = UtilsProp.GetItemInfo(awakeItems[1]);
            }
            if (item != null)
            {
                var param = new NormalItem.NormalItemParam { itemInfo = item, showTip = true };
                rightNormalItem.Open(param);
            }
        }
    }

    /// <summary>
    /// Once awakened, the upgrade cost for the current level replaces the template costs. Each
    /// upgradeItemArr entry is split on ':' into id and amount, so "A:5" sets slot i to "A" with a
    /// count of 5. Then the owned amounts are shown against the required ones.
    /// </summary>
    private void RefreshItemCount()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }

        if (data.GetPartnerVo() != null)
        {
            var level = Instance.Get<PartnerSkillDataView>().GetPartnerSkillLevel(data.GetTpl().AwakenWeapon);
            if (level != -1)
            {
                var skillUpInfo = TemplateManager.GetTemplateData<PartnerSkillData>()
                    .GetSkillUpInfoByIDAndLevel(data.GetTpl().AwakenWeapon, level);
                if (skillUpInfo != null)
                {
                    for (var i = 0; i < skillUpInfo.upgradeItemArr.Length; ++i)
                    {
                        var itemInfo = skillUpInfo.upgradeItemArr[i].Split(':');
                        awakeItems[i] = itemInfo[0];
                        awakeItemsCount[i] = UtilTools.IntParse(itemInfo[1]);
                    }
                }
            }
        }

        // An add button is shown only when the role owns fewer than required. For example, owning
        // 3 of 5 shows it, and owning 5 of 5 hides it.
        var leftItemCount = ObjectManager.mRole.GetItemCountByItemId(awakeItems[0]);

        BindText(textLeftItemCount, UtilTools.BuildConsumeString(leftItemCount, awakeItemsCount[0]));
        btnLeftAdd.gameObject.SetActive(leftItemCount < awakeItemsCount[0]);

        var rightItemCount = ObjectManager.mRole.GetItemCountByItemId(awakeItems[1]);
        BindText(textRightItemCount, UtilTools.BuildConsumeString(rightItemCount, awakeItemsCount[1]));
        btnRightAdd.gameObject.SetActive(rightItemCount < awakeItemsCount[1]);
    }

    /// <summary>
    /// Hides the text and close button at once, then tweens the panel width to 350 (open) or 0
    /// (closed) over 0.2 seconds. The completion callback reads bShowDesc at that moment, so a
    /// second toggle during the tween leaves the contents matching the latest state.
    /// </summary>
    private void ShowAwakeSkillDesc()
    {
        bShowDesc = !bShowDesc;
        var width = bShowDesc ? 350 : 0;

        textDesc.gameObject.SetActive(false);
        btnDescClose.gameObject.SetActive(false);

        var rect = descGo.GetComponent<RectTransform>();
        rect.DOSizeDelta(new Vector2(width, rect.sizeDelta.y), 0.2f).OnComplete(() =>
        {
            textDesc.gameObject.SetActive(bShowDesc);
            btnDescClose.gameObject.SetActive(bShowDesc);
        });
    }

    private void OnClickWeaponBtn()
    {
        ShowAwakeSkillDesc();
    }

    /// <summary>
    /// Opens the item tip panel for the item in the given cost slot.
    /// </summary>
    private void OnClickGetItemBtn(int index)
    {
        var itemInfo = UtilsProp.GetItemInfo(awakeItems[index]);
        UIManager.CreatePanel<ItemTipPanel>(true, itemInfo, true);
    }

    /// <summary>
    /// Sends a request only for a linked partner whose role holds both costs per HaveEnoughItem. It
    /// passes 5 as the extra argument, where the one-step button relies on the default.
    /// </summary>
    private void OnClickFiveRaiseBtn()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data != null && data.state == (int)EPartnerState.PartnerStateLinked)
        {
            if (ObjectManager.mRole.HaveEnoughItem(awakeItems[0], awakeItemsCount[0], true)
                && ObjectManager.mRole.HaveEnoughItem(awakeItems[1], awakeItemsCount[1], true))
            {
                MessageHandler.OnLogicRequestPartnerAwakeSkilUp(data.id, data.GetTpl().AwakenWeapon, 5);
            }
        }
    }

    private void OnClickOneRaiseBtn()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data != null && data.state == (int)EPartnerState.PartnerStateLinked)
        {
            if (ObjectManager.mRole.HaveEnoughItem(awakeItems[0], awakeItemsCount[0], true)
                && ObjectManager.mRole.HaveEnoughItem(awakeItems[1], awakeItemsCount[1], true))
            {
                MessageHandler.OnLogicRequestPartnerAwakeSkilUp(data.id, data.GetTpl().AwakenWeapon);
            }
        }
    }

    /// <summary>
    /// Same linked-state and cost checks as the raise buttons, but sends the awaken request with
    /// only the partner id.
    /// </summary>
    private void OnClickAwakeBtn()
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data != null && data.state == (int)EPartnerState.PartnerStateLinked)
        {
            if (ObjectManager.mRole.HaveEnoughItem(awakeItems[0], awakeItemsCount[0], true)
                && ObjectManager.mRole.HaveEnoughItem(awakeItems[1], awakeItemsCount[1], true))
            {
                MessageHandler.OnLogicRequestPartnerAwake(data.id);
            }
        }
    }

    #region registcallback

    /// <summary>
    /// Each registration here is paired with a removal in UnRegistCallBack, which OnClose calls.
    /// </summary>
    private void RegistCallBack()
    {
        partnerPublicData.RegistPartnerSkillViewChangeCallBack(UpdateSkillInfo);
        partnerPublicData.RegistPartnerViewAddCallBack(OnPartnerViewAdd);
        partnerPublicData.RegistChoosePartnerCallBack(OnChoosePartner);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }

    private void UnRegistCallBack()
    {
        partnerPublicData.RemovePartnerSkillViewChangeCallBack(UpdateSkillInfo);
        partnerPublicData.RemovePartnerViewAddCallBack(OnPartnerViewAdd);
        partnerPublicData.RemoveChoosePartnerCallBack(OnChoosePartner);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }

    /// <summary>
    /// args[0] carries a skill id. The panel redraws only when it matches the selected partner's
    /// AwakenWeapon, so changes to other skills are ignored.
    /// </summary>
    private void UpdateSkillInfo(params object[] args)
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }
        var skillID = args[0].ToString();
        if (skillID == data.GetTpl().AwakenWeapon)
        {
            RefreshUI();
        }
    }

    /// <summary>
    /// A newly selected partner gets the same Reset then RefreshUI pass as opening. A partner that
    /// is not linked has the parent panel switched to the Affection tab.
    /// </summary>
    private void OnChoosePartner(params object[] args)
    {
        var data = partnerPublicData.CurSelectPartnerData;
        Reset();
        RefreshUI();
        if (data.state != (int) EPartnerState.PartnerStateLinked)
        {
            partnerPublicData.PartnerPanel.ChangeTab(PartnerPanel.SubPanelType.Affection);
        }
    }

    /// <summary>
    /// Asks the server for the selected partner's skill data. This handler does no redraw itself.
    /// </summary>
    private void OnPartnerViewAdd(params object[] args)
    {
        var data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }
        MessageHandler.OnLogicQueryPartnerSkill(data.id);
    }

    /// <summary>
    /// Looks up the changed pack slot by its index string. Only changes to items whose id starts
    /// with "Item883" trigger a recount.
    /// </summary>
    private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        var data = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (data != null && data.itemInfo.strID.StartsWith("Item883"))
        {
            RefreshItemCount();
        }
    }

    #endregion
}
