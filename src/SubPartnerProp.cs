/*
 * Drives the partner panel's property tab for whichever partner
 * `partnerPublicData.CurSelectPartnerData` points at. It shows the first two base properties,
 * power, level, step and stars, the cost of the next level-up or step-up, and eight gift slots. It
 * also forwards button presses to level-up or step-up requests, or to the baptize and learn-gift
 * sub-panels. `OnInit` finds the child widgets once. `OnOpen` registers change callbacks on the
 * shared partner data and on the role's pack, then refreshes every section. `OnClose` recycles the
 * pooled cost widget, closes the gift slots and removes the same callbacks. Sections branch on
 * whether the record has a partner vo or on `state == 2`; most code with that state dereferences
 * the vo directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using xc;

public class SubPartnerProp : PartnerPanelLogic
{
    //mid
    GameObject levelUpGo;
    /// <summary>
    /// Holds the pooled `NormalItem` that shows the next level-up or step-up cost item.
    /// </summary>
    Transform levelNormalItemParent;
    Text textStepUpTip;
    Button btnLevelUp;
    Button btnStepUp;
    Text textPartnerConsumeName;
    Text textPartnerConsumeCount;

    //Up
    List<Text> listBasePropName;
    List<Text> listBasePropValue;

    //down
    //Prop
    Text textPartnerPower;
    Text textPartnerLevel;
    Text textPartnerStep;
    Text textPartnerName;
    Transform starParent;
    GameObject stars;
    Button btnBaptize;
    Button btnLearnGift;
    Transform giftItemParent;
    Transform giftTipPos;
    GameObject lockGiftTips;

    //data
    NormalItem levelNormalItem;
    /// <summary>
    /// Gift slot clicked last; it is deselected when a different slot is clicked, and cleared on
    /// close.
    /// </summary>
    PartnerGiftItem curGiftItem;
    /// <summary>
    /// Red point objects under the level-up and step-up buttons; they are found in `InitRedPoint`
    /// and toggled together by `SetRedPoint`.
    /// </summary>
    GameObject levelRedPoint;
    GameObject stepRedPoint;
    static Dictionary<string, int> propCache;

    protected override void OnInit()
    {
        base.OnInit();

        // Paths are relative to this panel's root. Several refresh methods use these fields
        // without null checks, so each path must exist in the prefab.
        textPartnerPower = Extensions.FindChild<Text>(gameObject, "BaseProperty/Power/PowerText");
        textPartnerLevel = Extensions.FindChild<Text>(gameObject, "BaseProperty/Level/LevelText");
        textPartnerStep = Extensions.FindChild<Text>(gameObject, "BaseProperty/Level/StepText");
        textPartnerName = Extensions.FindChild<Text>(gameObject, "BaseProperty/CurNameText");
        starParent = Extensions.FindChild<Transform>(gameObject, "BaseProperty/Stars");

        //mid
        levelUpGo = Extensions.FindChild(gameObject, "Mid");
        levelNormalItemParent = Extensions.FindChild<Transform>(levelUpGo, "LevelAndStep/ImageItem");
        textStepUpTip = Extensions.FindChild<Text>(levelUpGo, "LevelAndStep/LevelTips");
        btnLevelUp = Extensions.FindChild<Button>(levelUpGo, "LevelAndStep/BtnLevelUp");
        btnStepUp = Extensions.FindChild<Button>(levelUpGo, "LevelAndStep/BtnStepUp");
        textPartnerConsumeName = Extensions.FindChild<Text>(levelUpGo, "LevelAndStep/LevelConsumeItemName");
        textPartnerConsumeCount = Extensions.FindChild<Text>(levelUpGo, "LevelAndStep/LevelConsumeItemNum");

        btnBaptize = Extensions.FindChild<Button>(gameObject, "Down/BtnBaptize");
        btnLearnGift = Extensions.FindChild<Button>(gameObject, "Down/BtnLearn");
        giftItemParent = Extensions.FindChild<Transform>(gameObject, "Down/GiftsParent");
        giftTipPos = Extensions.FindChild<Transform>(gameObject, "GiftLocation");
        lockGiftTips = Extensions.FindChild(gameObject, "Down/LockGiftTips");

        listBasePropName = new List<Text>();
        // Names and values are collected in child order, so the i-th name Text pairs with the i-th
        // value Text; `RefreshPropertyTextList` writes into these by index.
        Transform trans = Extensions.FindChild<Transform>(gameObject, "Prop/UpProperty/PropertyNameTextList");
        for (int i = 0; i < trans.childCount; i++) listBasePropName.Add(trans.GetChild(i).GetComponent<Text>());

        listBasePropValue = new List<Text>();
        trans = Extensions.FindChild<Transform>(gameObject, "Prop/UpProperty/PropertyValueTextList");
        for (int i = 0; i < trans.childCount; i++) listBasePropValue.Add(trans.GetChild(i).GetComponent<Text>());

        // All four buttons share the same shake animation and bind arguments.
        BindButton(btnLevelUp, OnClickLevelUpBtn, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(btnStepUp, OnClickStepUpBtn, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(btnBaptize, OnClickBaptizeBtn, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(btnLearnGift, OnClickLearnBtn, UIBase.ButtonAniType.shake, true, 0, 118);

        // Must run after `btnLevelUp` and `btnStepUp` are found, because the red points are
        // searched for under those buttons.
        InitRedPoint();
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Registers callbacks before the first refresh so later data changes reach this panel.
        FirstOpenUI();

        if (partnerPublicData != null)
        {
            PartnerPanel partnerPanel = partnerPublicData.PartnerPanel;
            if (partnerPanel != null)
                partnerPanel.RefreshLevelRP();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Returns the cost widget to the pool and drops the reference, so the next
        // `UpdateLevelUpNormalItem` loads a new one.
        if (levelNormalItem != null)
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, levelNormalItem.gameObject);
        levelNormalItem = null;
        curGiftItem = null;

        if (giftItemParent != null)
        {
            int childCount = giftItemParent.childCount;
            // Gift slots are closed but stay attached to `giftItemParent`, so `RefreshGiftItems`
            // reuses them by index on the next open once eight exist.
            for (int i = childCount - 1; i >= 0; i--)
            {
                giftItemParent.GetChild(i).GetComponent<PartnerGiftItem>().Close();
            }
        }

        // Pairs with `RegistCallBack` in `FirstOpenUI`; without it, handlers on the shared partner
        // data would keep refreshing this closed panel.
        UnRegistCallBack();
    }

    /// <summary>
    /// Registration comes first; each refresh then reads the current selection and returns or skips
    /// when there is none.
    /// </summary>
    void FirstOpenUI()
    {
        RegistCallBack();
        RefreshUI();
        RefreshBaseUI();
        RefreshGiftItems();

        OnRefreshGiftPart();
    }

    /// <summary>
    /// Runs the four selection-dependent sections only when a partner is selected; also used
    /// directly when a partner record changes.
    /// </summary>
    void RefreshUI()
    {
        PartnerRecordItem data = partnerPublicData.CurSelectPartnerData;

        if (data != null)
        {
            RefreshPropPart();
            RefreshLevelUI();
            RefreshStarPart();
            RefreshLevelUpPart();
        }
    }

    void RefreshPropPart()
    {
        RefreshPropertyTextList();
    }

    /// <summary>
    /// With a vo, the level text uses the `CreateRoleLv` format and the step text key is built from
    /// the step level, e.g. step 3 looks up `RolePanel_Step_3`. Without a vo, the level is hidden
    /// and the step text shows `RolePanel_BondState_0`.
    /// </summary>
    void RefreshLevelUI()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;

        if (partnerRecordItem != null && textPartnerLevel != null)
        {
            if (partnerRecordItem.GetPartnerVo() != null)
            {
                textPartnerLevel.gameObject.SetActive(true);
                textPartnerLevel.text = string.Format(TextManager.GetUIString("CreateRoleLv"), partnerRecordItem.GetPartnerVo().level);
                textPartnerStep.text = TextManager.GetUIString("RolePanel_Step_" + partnerRecordItem.GetPartnerVo().stepLevel);
            }
            else
            {
                textPartnerStep.text = TextManager.GetUIString("RolePanel_BondState_0");
                textPartnerLevel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Chooses one of four layouts. A state-2 partner that can step up shows the step-up button
    /// with the next step's cost. Otherwise it looks up the level+1 row; a missing row means max
    /// level and hides both buttons and the cost texts. Any other state disables both buttons and
    /// previews the level-1 cost and the step-1 tip.
    /// </summary>
    void RefreshLevelUpPart()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;

        if (partnerRecordItem != null)
        {
            // State 2 is assumed to come with a partner vo, since every line below dereferences
            // `GetPartnerVo()`.
            if (partnerRecordItem.state == 2)
            {
                btnLevelUp.interactable = true;
                btnStepUp.interactable = true;

                if (partnerRecordItem.GetPartnerVo().CanStepLevelUp)   // stepLevelUp
                {
                    // Cost comes from the row for the next step, e.g. step 2 reads the step-3 row.
                    // Have 3 of a required 5 gives an unmet cost, which is passed on as `bEnough`
                    // false.
                    PartnerOrderTpl orderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerRecordItem.id, partnerRecordItem.GetPartnerVo().stepLevel + 1);
                    BindText(textPartnerConsumeName, TextManager.GetNameString(orderTpl.consumeItem));
                    int haveConsumeItem = ObjectManager.mRole.GetItemCountByItemId(orderTpl.consumeItem);
                    string nCount = UtilTools.BuildConsumeString(haveConsumeItem, orderTpl.consumeItemN);
                    BindText(textPartnerConsumeCount, nCount);
                    UpdateLevelUpNormalItem(orderTpl.consumeItem, haveConsumeItem >= orderTpl.consumeItemN);
                    BindText(textStepUpTip, string.Format(TextManager.GetUIString("RolePanel_CanStepUp")));

                    btnStepUp.gameObject.SetActive(true);
                    btnLevelUp.gameObject.SetActive(false);
                    textPartnerConsumeCount.gameObject.SetActive(true);
                }
                else          // Level up
                {
                    PartnerLevelTpl levelUpInfo = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(partnerRecordItem.id, partnerRecordItem.GetPartnerVo().level + 1);
                    // No row for level+1 is taken as the level cap.
                    if (levelUpInfo == null)
                    {
                        BindText(textStepUpTip, string.Format(TextManager.GetUIString("RolePanel_Error_RoleLevelMax")));
                        btnStepUp.gameObject.SetActive(false);
                        btnLevelUp.gameObject.SetActive(false);
                        textPartnerConsumeName.gameObject.SetActive(false);
                        textPartnerConsumeCount.gameObject.SetActive(false);
                    }
                    else
                    {
                        int haveConsumeItem = ObjectManager.mRole.GetItemCountByItemId(levelUpInfo.consumeItem);
                        string nCount = UtilTools.BuildConsumeString(haveConsumeItem, levelUpInfo.consumeItemN);
                        BindText(textPartnerConsumeName, TextManager.GetNameString(levelUpInfo.consumeItem));
                        BindText(textPartnerConsumeCount, nCount);
                        UpdateLevelUpNormalItem(levelUpInfo.consumeItem, (haveConsumeItem >= levelUpInfo.consumeItemN));

                        // The tip shows the partner level the next step requires; when no next
                        // step row exists, the tip is hidden instead.
                        PartnerOrderTpl orderInfo = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerRecordItem.id, partnerRecordItem.GetPartnerVo().stepLevel + 1);
                        if (orderInfo == null)
                        {
                            textStepUpTip.gameObject.SetActive(false);
                        }
                        else
                        {
                            BindText(textStepUpTip, string.Format(TextManager.GetUIString("PetPanel_LevelTips"), orderInfo.needPetLevel));
                        }

                        btnStepUp.gameObject.SetActive(false);
                        btnLevelUp.gameObject.SetActive(true);
                        textPartnerConsumeCount.gameObject.SetActive(true);
                        textPartnerConsumeName.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                btnLevelUp.interactable = false;
                btnStepUp.interactable = false;
                // Preview path: the level-1 and step-1 rows are read without null checks, and the
                // item is drawn as enough because the count text is hidden.
                PartnerLevelTpl levelUpInfo = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(partnerRecordItem.id, 1);
                UpdateLevelUpNormalItem(levelUpInfo.consumeItem, true);
                BindText(textPartnerConsumeName, TextManager.GetNameString(levelUpInfo.consumeItem));

                PartnerOrderTpl orderInfo = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerRecordItem.id, 1);
                BindText(textStepUpTip, string.Format(TextManager.GetUIString("PetPanel_LevelTips"), orderInfo.needPetLevel));
                textPartnerConsumeCount.gameObject.SetActive(false);
                textPartnerConsumeName.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each star child's first child is its lit icon. With star level 3 and five children, children
    /// 0–2 are lit and 3–4 are unlit; in any state other than 2, all are unlit.
    /// </summary>
    void RefreshStarPart()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem != null)
        {
            // The star prefab is popped from the pool once and kept for the life of this panel;
            // `OnClose` does not return it.
            if (stars == null)
            {
                stars = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar);
                stars.transform.AttachTo(starParent);
                stars.gameObject.SetActive(true);
            }

            for (int j = 0; j < stars.transform.childCount; j++)
            {
                if (partnerRecordItem.state == 2)
                {
                    if (j < partnerRecordItem.GetPartnerVo().starLevel) stars.transform.GetChild(j).GetChild(0).gameObject.SetActive(true);
                    else stars.transform.GetChild(j).GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    stars.transform.GetChild(j).GetChild(0).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Lazily creates the cost widget under `levelNormalItemParent`, then opens it with the item
    /// info and the enough flag that sets how it is drawn.
    /// </summary>
    void UpdateLevelUpNormalItem(string itemID, bool bEnough)
    {
        ItemInfo itemInfo = null;
        itemInfo = UtilsProp.GetItemInfo(itemID, 0);


        if (levelNormalItem == null)
        {
            levelNormalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            levelNormalItem.transform.AttachTo(levelNormalItemParent);
        }

        // The widget is created even when no item info is found, but it is not reopened then, so
        // it keeps its previous content.
        if (itemInfo == null)
        {
            return;
        }

        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
        {
            itemInfo = itemInfo,
            showLink = true,
            bEnough = bEnough
        };
        levelNormalItem.Open(param);
    }

    /// <summary>
    /// Shows the role's coloured name string for the partner, but only when the partner template
    /// exists; otherwise the name text is hidden.
    /// </summary>
    void RefreshBaseUI()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem != null)
        {
            textPartnerName.gameObject.SetActive(true);
            if (partnerRecordItem.GetTpl() != null)
            {
                BindText(textPartnerName, ObjectManager.mRole.GetPartnerColorNameStr(partnerRecordItem.id));
            }
            else
            {
                textPartnerName.gameObject.SetActive(false);
            }
        }
        else
        {
            textPartnerName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Always fills eight slots. While the parent does not hold exactly eight children, each pass
    /// pops and attaches a new slot. Starting from none, passes 0–7 create slots 1–8; later calls
    /// reuse the children by index.
    /// </summary>
    void RefreshGiftItems()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem == null)
        {
            return;
        }

        PartnerGiftItem giftItem = null;
        List<PartnerGiftRecordItem> partnerGiftItems = new List<PartnerGiftRecordItem>();
        if (partnerRecordItem.GetPartnerVo() != null)
        {
            // Only gift records with `slotState` 1 are kept, in dictionary enumeration order;
            // slots past that count are opened with no parameters.
            foreach (KeyValuePair<int, PartnerGiftRecordItem> p in partnerRecordItem.GetPartnerVo().dicGiftRecord)
            {
                if (p.Value.slotState == 1) partnerGiftItems.Add(p.Value);
            }

            // `slotActive` is always true here because the list was filtered on `slotState` 1.
            for (int i = 0; i < 8; i++)
            {
                if (giftItemParent.childCount != 8)
                {
                    giftItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem).GetComponent<PartnerGiftItem>();
                    giftItem.transform.AttachTo(giftItemParent);
                    giftItem.Init(partnerPublicData);
                }
                else
                {
                    giftItem = giftItemParent.GetChild(i).GetComponent<PartnerGiftItem>();
                }

                if (i < partnerGiftItems.Count)
                {
                    PartnerGiftItem.OpenParmas parmas = new PartnerGiftItem.OpenParmas
                    {
                        bBaptize = true,
                        callback = OnClickGiftItem,
                        slotActive = partnerGiftItems[i].slotState == 1,
                        giftID = partnerGiftItems[i].id
                    };
                    giftItem.Open(parmas);
                }
                else
                    giftItem.Open();
            }
        }
        else
        {
            // Without a vo, the gifts are previewed from the template. Each `giftArray` entry
            // contributes the text before its first colon as the gift id, e.g. "a:b" gives "a".
            PartnerGiftMainData dbData = TemplateManager.GetTemplateData<PartnerGiftMainData>();
            // When the template data is missing, no slots are created or opened; when only the
            // partner's row is missing, all eight open as empty slots.
            if (dbData != null)
            {
                PartnerGiftMainTpl tpl = dbData.GetTpl(partnerRecordItem.id);
                if (tpl != null)
                {
                    for (int j = 0; j < tpl.giftArray.Length; j++)
                    {
                        var tempRecord = new PartnerGiftRecordItem
                        {
                            giftState = 0,
                            id = tpl.giftArray[j].Split(':')[0],
                            slotState = 1,
                        };
                        partnerGiftItems.Add(tempRecord);
                    }
                }

                for (int i = 0; i < 8; i++)
                {
                    if (giftItemParent.childCount != 8)
                    {
                        giftItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem).GetComponent<PartnerGiftItem>();
                        giftItem.transform.AttachTo(giftItemParent);
                        giftItem.Init(partnerPublicData);
                    }
                    else
                    {
                        giftItem = giftItemParent.GetChild(i).GetComponent<PartnerGiftItem>();
                    }

                    PartnerGiftItem.OpenParmas param = new PartnerGiftItem.OpenParmas();

                    if (i < partnerGiftItems.Count)
                    {
                        param.bBaptize = true;
                        param.callback = OnClickGiftItem;
                        param.slotActive = true;
                        param.giftID = partnerGiftItems[i].id;
                    }
                    else
                    {
                        // Empty preview slots get no click callback and an empty gift id.
                        param.bBaptize = true;
                        param.callback = null;
                        param.slotActive = true;
                        param.giftID = string.Empty;
                    }
                    giftItem.Open(param);
                }
            }
        }
    }

    /// <summary>
    /// Having a vo shows and enables both the baptize and learn buttons and hides the lock tip;
    /// without one, the reverse.
    /// </summary>
    void OnRefreshGiftPart()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem == null)
        {
            return;
        }

        btnBaptize.interactable = (!(partnerRecordItem.GetPartnerVo() == null));
        btnLearnGift.interactable = (!(partnerRecordItem.GetPartnerVo() == null));
        btnBaptize.gameObject.SetActive(!(partnerRecordItem.GetPartnerVo() == null));
        btnLearnGift.gameObject.SetActive(!(partnerRecordItem.GetPartnerVo() == null));
        lockGiftTips.SetActive((partnerRecordItem.GetPartnerVo() == null));
    }

    /// <summary>
    /// Checks run in order: next level row exists, cost is covered, role level is high enough; only
    /// then is the request sent with the record id. A failed cost check returns with no message
    /// from this method.
    /// </summary>
    void OnClickLevelUpBtn()
    {
        PartnerRecordItem curSelectedPartnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (curSelectedPartnerRecordItem != null && curSelectedPartnerRecordItem.GetPartnerVo() != null)
        {
            // Looks up the row by the vo's `partnerID`, while the displayed cost uses the record
            // id.
            PartnerLevelTpl levelInfo = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(
                curSelectedPartnerRecordItem.GetPartnerVo().partnerID,
                curSelectedPartnerRecordItem.GetPartnerVo().level + 1);
            if (levelInfo != null)
            {
                if (!CheckLevelUpConsume(curSelectedPartnerRecordItem.GetPartnerVo()))
                {
                    return;
                }

                if (!CheckLevelUpLevel(curSelectedPartnerRecordItem.GetPartnerVo()))
                {
                    // The message shows the role's next level multiplied by
                    // `UIHelp.UIShowLevelTimes`, while the check itself reads "Level" from the
                    // role's data object.
                    SystemText.ShowNoneSystemText(System.SystemEx.FormatEx(TextManager.GetUIString("RolePanel_Error_RoleLevelMin"),
                                      (ObjectManager.mRole.mLevel + 1) * UIHelp.UIShowLevelTimes));

                    return;
                }
                MessageHandler.OnLogicRequestPartnerLevelUp(curSelectedPartnerRecordItem.id);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RolePanel_Error_RoleLevelMax"));
            }
        }
    }

    /// <summary>
    /// Same pattern as level-up, but with no role-level check; a missing next step row shows the
    /// step-max message.
    /// </summary>
    void OnClickStepUpBtn()
    {
        PartnerRecordItem curSelectedPartnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (curSelectedPartnerRecordItem != null && curSelectedPartnerRecordItem.GetPartnerVo() != null)
        {
            PartnerOrderTpl orderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(
                curSelectedPartnerRecordItem.GetPartnerVo().partnerID,
                curSelectedPartnerRecordItem.GetPartnerVo().stepLevel + 1);
            if (orderTpl != null)
            {
                if (!CheckStetUpConsume(curSelectedPartnerRecordItem.GetPartnerVo()))
                {
                    return;
                }

                MessageHandler.OnLogicRequestPartnerStepUp(curSelectedPartnerRecordItem.id);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RolePanel_Error_RoleStepMax"));
            }
        }
    }

    /// <summary>
    /// Without a vo, shows a hint and switches to the Affection tab instead of opening the
    /// sub-panel.
    /// </summary>
    void OnClickBaptizeBtn()
    {
        PartnerRecordItem curSelectedPartnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (curSelectedPartnerRecordItem != null && curSelectedPartnerRecordItem.GetPartnerVo() != null)
        {
            partnerPublicData.PartnerPanel.OpenSubPanel(PartnerPanel.SubPanelType.Baptize);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerGotoAffectionBaptize"));
            partnerPublicData.PartnerPanel.ChangeTab(PartnerPanel.SubPanelType.Affection);
        }
    }

    void OnClickLearnBtn()
    {
        PartnerRecordItem curSelectedPartnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (curSelectedPartnerRecordItem != null && curSelectedPartnerRecordItem.GetPartnerVo() != null)
        {
            partnerPublicData.PartnerPanel.OpenSubPanel(PartnerPanel.SubPanelType.LearnGift);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerGotoAffectionLearn"));
            partnerPublicData.PartnerPanel.ChangeTab(PartnerPanel.SubPanelType.Affection);
        }
    }

    /// <summary>
    /// Tips are shown on every click, including a repeat click on the current slot; only a change
    /// of slot deselects the previous one.
    /// </summary>
    void OnClickGiftItem(PartnerGiftItem item)
    {
        if (curGiftItem != item)
        {
            if (curGiftItem != null) curGiftItem.SetSeletcted(false);
            curGiftItem = item;
        }
        partnerPublicData.PartnerPanel.ShowGiftTips(giftTipPos, item.giftID, false);
    }

    /// <summary>
    /// Forwards to `OnClickLearnBtn`, so it shares its vo check and tab fallback.
    /// </summary>
    void OnClickAddGiftBtn(PartnerGiftItem item)
    {
        OnClickLearnBtn();
    }

    /// <summary>
    /// Each registration here must have a matching removal in `UnRegistCallBack`; the pack callback
    /// is on the role, not on the partner data.
    /// </summary>
    void RegistCallBack()
    {
        if (partnerPublicData != null)
        {
            partnerPublicData.RegistChoosePartnerCallBack(OnChoosePartner);
            partnerPublicData.RegistPartnerVoChangeCallBack(OnPartnerVoChange);
            partnerPublicData.RegistPartnerViewAddCallBack(OnPartnerViewAdd);
            partnerPublicData.RegistPartnerRecordChangeCallBack(OnPartnerRecord);
            partnerPublicData.RegistPartnerBondRecordChangeCallBack(OnPartnerBondRecord);
            partnerPublicData.RegistPartnerHelpRecordChangeCallBack(OnPartnerHelpRecord);
            partnerPublicData.RegistPartnerSkillViewChangeCallBack(UpdateSkillInfo);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            partnerPublicData.RegistPartnerGiftRecordAdd(OnPartnerGiftsRecordAdd);
            partnerPublicData.RegistPartnerGiftRecordRemove(OnPartnerGiftsRemoveRemove);
            partnerPublicData.RegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
        }
    }


    /// <summary>
    /// Mirrors `RegistCallBack` one for one.
    /// </summary>
    void UnRegistCallBack()
    {
        if (partnerPublicData != null)
        {
            partnerPublicData.RemoveChoosePartnerCallBack(OnChoosePartner);
            partnerPublicData.RemovePartnerVoChangeCallBack(OnPartnerVoChange);
            partnerPublicData.RemovePartnerViewAddCallBack(OnPartnerViewAdd);
            partnerPublicData.RemovePartnerRecordChangeCallBack(OnPartnerRecord);
            partnerPublicData.RemovePartnerBondRecordChangeCallBack(OnPartnerBondRecord);
            partnerPublicData.RemovePartnerHelpRecordChangeCallBack(OnPartnerHelpRecord);
            partnerPublicData.RemovePartnerSkillViewChangeCallBack(UpdateSkillInfo);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            partnerPublicData.UnRegistPartnerGiftRecordAdd(OnPartnerGiftsRecordAdd);
            partnerPublicData.UnRegistPartnerGiftRecordRemove(OnPartnerGiftsRemoveRemove);
            partnerPublicData.UnRegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
        }
    }

    /// <summary>
    /// Parses `obj_index` into a pack index. A pack change refreshes the cost section only when the
    /// changed item's id starts with `Item901`.
    /// </summary>
    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem packItem = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (packItem != null && packItem.itemInfo.strID.StartsWith("Item901"))
        {
            RefreshLevelUpPart();
        }
    }

    /// <summary>
    /// `args[0]` is compared with the selected partner template's `AwakenWeapon`; only a match
    /// refreshes the properties.
    /// </summary>
    void UpdateSkillInfo(params object[] args)
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem == null) return;

        string weaponId = args[0].ToString();
        if (weaponId == partnerRecordItem.GetTpl().AwakenWeapon)
        {
            RefreshPropPart();
        }
    }

    /// <summary>
    /// Refreshes the level red point, then every section, for the newly chosen partner.
    /// </summary>
    void OnChoosePartner(params object[] args)
    {
        if (partnerPublicData != null)
        {
            PartnerPanel partnerPanel = partnerPublicData.PartnerPanel;
            if (partnerPanel != null)
                partnerPanel.RefreshLevelRP();
        }

        RefreshBaseUI();
        RefreshUI();
        RefreshGiftItems();

        OnRefreshGiftPart();
    }

    /// <summary>
    /// Expects exactly two arguments, the first being the changed field's key. Properties always
    /// refresh; "Level" and "StepLevel" also refresh the level text and cost, "StarLevel" the
    /// stars, and any other key nothing more.
    /// </summary>
    void OnPartnerVoChange(params object[] args)
    {
        if (args.Length != 2) return;

        RefreshPropPart();

        string key = args[0].ToString();

        switch (key)
        {
            case "Level":
            case "StepLevel":
                {
                    RefreshLevelUI();
                    RefreshLevelUpPart();
                    break;
                }
            case "StarLevel":
                {
                    RefreshStarPart();
                    break;
                }
        }
    }

    void OnPartnerViewAdd(params object[] args)
    {
        OnRefreshGiftPart();
    }

    void OnPartnerRecord(params object[] args)
    {
        RefreshUI();
    }

    void OnPartnerBondRecord(params object[] args)
    {
        RefreshPropPart();
    }

    void OnPartnerHelpRecord(params object[] args)
    {
        RefreshPropPart();
    }

    /// <summary>
    /// Gift add, remove and change all rebuild all eight slots and the gift buttons.
    /// </summary>
    void OnPartnerGiftsRecordAdd(params object[] args)
    {
        RefreshGiftItems();
        OnRefreshGiftPart();
    }

    void OnPartnerGiftsRemoveRemove(params object[] args)
    {
        RefreshGiftItems();
        OnRefreshGiftPart();
    }

    void OnPartnerGiftsRecordChange(params object[] args)
    {
        RefreshGiftItems();
        OnRefreshGiftPart();
    }

    /// <summary>
    /// Builds a view item from the vo for state 2, or from defaults of level 1, step 0, star 0 and
    /// the template score otherwise. It then asks the role for the resulting property pack, with
    /// awake bonuses added.
    /// </summary>
    public void RefreshPropertyTextList()
    {
        PartnerRecordItem partnerRecordItem = partnerPublicData.CurSelectPartnerData;
        if (partnerRecordItem == null)
        {
            return;
        }

        PartnerDataViewObjectItem viewItem = new PartnerDataViewObjectItem();
        viewItem.partnerID = partnerRecordItem.id;
        if (partnerRecordItem.state == 2)
        {
            viewItem.level = partnerRecordItem.GetPartnerVo().level;
            viewItem.stepLevel = partnerRecordItem.GetPartnerVo().stepLevel;
            viewItem.starLevel = partnerRecordItem.GetPartnerVo().starLevel;
            viewItem.score = partnerRecordItem.GetPartnerVo().score;
        }
        else
        {
            viewItem.level = 1;
            viewItem.stepLevel = 0;
            viewItem.starLevel = 0;
            viewItem.score = partnerRecordItem.GetTpl().PartnerScore;
        }
        PropPackNew prop = ObjectManager.mRole.GetSelfPackageByPartnerInfo(viewItem, PartnerAwakePropAdd.Add);

        int pCount = 0;
        var props = UtilsProp.GetPropPack(prop);
        // Writes at most the first two properties: after index 1, `pCount` is 2 and the loop
        // breaks. With a single property, slot 1 keeps its old text.
        for (int i = 0; i < props.Count; i++)
        {
            var pInfo = props[i] as BasePackInfo;
            if (listBasePropName != null) listBasePropName[pCount].text = TextManager.GetUIString(pInfo.ValueName);
            if (listBasePropValue != null) listBasePropValue[pCount].text = pInfo.ValueNum.ToString();
            pCount++;
            if (pCount > 1) break;
        }

        // Power shows the view item's score, not a value derived from the property pack.
        if (textPartnerPower != null) textPartnerPower.text = viewItem.score.ToString();
    }

    /// <summary>
    /// The role's level must be at least the partner's level plus one, e.g. a level-20 partner
    /// needs role level 21; a missing vo or role gives false.
    /// </summary>
    bool CheckLevelUpLevel(PartnerDataViewObjectItem petVo)
    {
        if (petVo == null)
        {
            return false;
        }

        CGameObject mRole = ObjectManager.mRole;
        if (null == mRole)
            return false;

        int selfLevel = 0;
        mRole.mDataObject.QueryPropInt("Level", ref selfLevel);
        if (selfLevel >= petVo.level + 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cost check for the level+1 row; a missing row gives false, so the click handler returns
    /// without sending.
    /// </summary>
    bool CheckLevelUpConsume(PartnerDataViewObjectItem petVo)
    {
        if (petVo == null)
        {
            return false;
        }

        PartnerLevelTpl levelInfo = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(petVo.partnerID, petVo.level + 1);
        if (levelInfo != null)
        {
            return ObjectManager.mRole.HaveEnoughItem(levelInfo.consumeItem, levelInfo.consumeItemN);
        }

        return false;
    }

    /// <summary>
    /// Step-up counterpart of `CheckLevelUpConsume`, reading the stepLevel+1 row.
    /// </summary>
    bool CheckStetUpConsume(PartnerDataViewObjectItem petVo)
    {
        if (petVo == null)
        {
            return false;
        }

        PartnerOrderTpl orderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(petVo.partnerID, petVo.stepLevel + 1);
        if (orderTpl != null)
        {
            return ObjectManager.mRole.HaveEnoughItem(orderTpl.consumeItem, orderTpl.consumeItemN);
        }

        return false;
    }

    void InitRedPoint()
    {
        levelRedPoint = Extensions.FindChild(btnLevelUp.gameObject, "RedPoint");
        stepRedPoint = Extensions.FindChild(btnStepUp.gameObject, "RedPoint");
    }
    /// <summary>
    /// Both red points are always set to the same value; a missing red point object is skipped.
    /// </summary>
    public void SetRedPoint(bool b)
    {
        if (levelRedPoint != null)
        {
            levelRedPoint.SetActive(b);
        }
        if (stepRedPoint != null)
        {
            stepRedPoint.SetActive(b);
        }
    }

}
