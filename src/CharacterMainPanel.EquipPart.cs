/*
 * Drives the equipment area of the character panel, which has strengthen, cast, refine, enchant
 * and gem-mount tabs. InitEquipPart runs once: it looks up every widget by path, builds the tab
 * action table, binds buttons and toggles, and creates the item pools. OpenEquipPart then
 * refreshes red points and runs a tab's action, sometimes also selecting a slot. HideEquipPart
 * recycles pooled items, clears every tab's content and stops listening for refine results.
 * CloseEquipPart runs HideEquipPart first and then destroys the pools.
 */
using Galletro.Client.Tables;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.GameData;

public partial class CharacterMainPanel : PanelLogic
{
    /// <summary>
    /// showParams picks the case: two or more entries give a tab and a slot to select, and exactly
    /// one entry gives only a tab. With no entries, or when bInEquipPart is false, the current tab
    /// is simply redrawn.
    /// </summary>
    private void OpenEquipPart(object[] showParams)
    {
        // Red points are refreshed before any tab action runs, so that tab's drawing sees current
        // red-point state.
        InitRedPoint();

        // Example: with showParams = {2, 5} while in the equip part, the action stored under 2
        // runs, then slot 5 is clicked as if the player had tapped it.
        if (showParams.Length > 1 && this.bInEquipPart)
        {
            // The tab action runs before TriggerClick, so the tab's widgets are ready before the
            // slot click fills them.
            m_equipAction[(int)showParams[0]]();

            TriggerClick((int)showParams[1]);
        }
        //点击装备界面 默认选中队伍中的第一个装备
        else if (showParams.Length == 1 && this.bInEquipPart)
        {
            m_equipAction[(int)showParams[0]]();

            // When nothing is equipped, this may return null; the null check below then skips
            // auto-selection and leaves the tab with no slot chosen.
            var firstEquip = Instance.Get<RoleEquipmentInfo>().GetFisrtEquipData();

            // Tab values 1 and 4 only switch the tab here and never auto-select the first equipped
            // item.
            if (firstEquip != null && (int)showParams[0] != 1 && (int)showParams[0] != 4)
            {
                TriggerClick(firstEquip.index);
            }
        }
        else//从打开tab跳转(选中tab后，清选中格子的内容)
        {
            // curEquipTab is cast to the same integer key that the other cases read from
            // showParams[0].
            m_equipAction[(int)curEquipTab]();
        }
    }

    /// <summary>
    /// HideEquipPart must run before the pools are destroyed, because it returns pooled items to
    /// their pools first.
    /// </summary>
    private void CloseEquipPart()
    {
        //移除点击事件
        HideEquipPart();

        // The refine-prop and cast-item pools are the ones InitEquipPart creates. Once they are
        // destroyed, these items cannot be spawned again unless those pools are created again.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_RefinePropItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_EquipCastItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_EquipGemItem);
    }

    /// <summary>
    /// Clears every tab's spawned content without destroying pools. Each pooled field is set to
    /// null after recycling, so calling this a second time skips those fields.
    /// </summary>
    private void HideEquipPart()
    {
        // The selection highlight is moved back under the panel root before it is hidden, so it is
        // not left under an item that is about to be recycled.
        _mEquipSelectedEff.transform.AttachTo(transform);
        _mEquipSelectedEff.gameObject.SetActive(false);
        if (strEquipItem1 != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                strEquipItem1.gameObject);
            strEquipItem1 = null;
        }

        if (strEquipItem2 != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                strEquipItem2.gameObject);
            strEquipItem2 = null;
        }

        ClearPropSlotContent(true);

        if (strCostItem != null)
        {
            // strCostItem is passed to the recycler directly, not through .gameObject like the
            // fields around it.
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, strCostItem);
            strCostItem = null;
        }

        ClearRefineCostItems();
        ClearRefinePropItems();
        ClearCasItems();

        if (castSelectItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                castSelectItem.gameObject);
            castSelectItem = null;
        }

        ClearEquipCastItems();
        ClearGemSlot();
        ClearPackGem();

        if (_mMidEquipItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                _mMidEquipItem.gameObject);
            _mMidEquipItem = null;
        }

        // From here on, OnTempRefineData no longer receives refine (baptise) results while the
        // equip part is hidden.
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_BAPTISE_RESULT, OnTempRefineData);

        ClearEnchant();
        ClearRedPoint();
    }

    /// <summary>
    /// Must run before any other method in this file. Every field these methods read is set here,
    /// and the paths must match the prefab hierarchy exactly or the lookup finds nothing.
    /// </summary>
    private void InitEquipPart()
    {
        //全局控件
        closedBtn = equipPart.FindChild<Button>("Closed");
        // This has to be found before enchantSelectedEff is cloned from it further down.
        _mEquipSelectedEff = equipPart.FindChild<Image>("SelectedImage");

        //强化界面
        strPoint = equipPart.FindChild<Transform>("StrengthenBottom/StrengthenPart/Top/ItemPoint");
        _mStrengthenPart = equipPart.FindChild("StrengthenBottom/StrengthenPart");
        _mNotStrengthenPart = equipPart.FindChild("StrengthenBottom/NotStrengthenPart");

        m_lblEquipName = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Top/ItemName");
        m_lblStrengthenLimitLv = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Top/LimitLv");

        moneyItemObj = equipPart.FindChild("StrengthenBottom/StrengthenPart/Bottom/MoneyItem");
        stoneItemObj = equipPart.FindChild("StrengthenBottom/StrengthenPart/Bottom/StoneItem");

        m_lblStrengthenCost = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Bottom/MoneyItem/Text");
        m_lblStrengthenStone = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Bottom/StoneItem/Text");
        lblStrProp = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Grid/PropertyItem/PropLabel");
        lblStrPropNum = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Grid/PropertyItem/PropNum");
        lblPropAddNum = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Grid/PropertyItem/PropAddNum");
        m_strengthenFive = equipPart.FindChild<Button>("StrengthenBottom/StrengthenPart/Bottom/StrengthenFive");
        m_strengthenOne = equipPart.FindChild<Button>("StrengthenBottom/StrengthenPart/Bottom/StrengthenOne");
        m_strengehArrow = equipPart.FindChild("StrengthenBottom/StrengthenPart/Mid/Arrow");
        lblStrLvMax = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Max");
        strItemPoint = equipPart.FindChild<Transform>("StrengthenBottom/StrengthenPart/Bottom/StoneItem/ItemPoint");
        lblStrItemLv = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Top/Lv");

        strNextLv = equipPart.FindChild("StrengthenBottom/StrengthenPart/Mid/Title/PropNextLabel");
        lblStrCurLv = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Title/PropCurLabel/PropNum");
        lblStrNextLv = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Mid/Title/PropNextLabel/PropNum");
        lblTopStrLv = equipPart.FindChild<Text>("StrengthenBottom/StrengthenPart/Top/ItemName/PropNum");

        btnSuit = equipPart.FindChild<Button>("SuitBtn");
        suitPanel = equipPart.FindChild("SuitPanel");
        curSuit = equipPart.FindChild("SuitPanel/TipObject/BG/CurSuit");
        nextSuit = equipPart.FindChild("SuitPanel/TipObject/BG/NextSuit");
        lblSuitProp = equipPart.FindChild<Text>("SuitPanel/TipObject/BG/lblProp");

        // m_equipAction is built here and indexed by tab number in OpenEquipPart, so tab values
        // passed there must be keys of this table.
        m_equipAction = InitEquipTabDic();

        //投射界面
        _mCastPart = equipPart.FindChild("CastBottom/CastPart");
        _mNotCastPart = equipPart.FindChild("CastBottom/NotCastPart");

        _mbtnCast = equipPart.FindChild<Button>("CastBottom/CastPart/Bottom/Cast");

        castOutputPoint = equipPart.FindChild("CastBottom/CastPart/Top/Top/ItemPoint");
        lblCastOutputName = equipPart.FindChild<Text>("CastBottom/CastPart/Top/Top/ItemName");
        lblCastOutputLv = equipPart.FindChild<Text>("CastBottom/CastPart/Top/Top/ItemLv");
        btnCastSelect = equipPart.FindChild<Button>("CastBottom/CastPart/Left/SelectBtn");
        castSelectRedPoint = equipPart.FindChild("CastBottom/CastPart/Left/SelectBtn/RedPoint");
        castEquipItem = equipPart.FindChild("CastBottom/CastPart/Left/CastItem");
        lblCastSelect = equipPart.FindChild<Text>("CastBottom/CastPart/Left/SelectBtn/Text");
        lblCastLvLimit = equipPart.FindChild<Text>("CastBottom/CastPart/Left/Max");
        castScrollRect = equipPart.FindChild<ScrollRect>("CastBottom/CastPart/Left/Scroll View");

        // The three cost columns share the same child names (ItemPoint, ItemName, ItemCount), so
        // each one is searched under its own parent transform.
        Transform leftCost = equipPart.FindChild <Transform>( "CastBottom/CastPart/Top/Left");
        Transform rightCost = equipPart.FindChild<Transform>("CastBottom/CastPart/Top/Right");
        Transform midCost = equipPart.FindChild<Transform>("CastBottom/CastPart/Top/Mid");

        leftCastCostPoint = leftCost.gameObject.FindChild("ItemPoint");
        lblLeftCastCostName = leftCost.gameObject.FindChild<Text>("ItemName");
        lblLeftCastCostNum = leftCost.gameObject.FindChild<Text>("ItemCount");

        midCastCostPoint = midCost.gameObject.FindChild("ItemPoint");
        lblMidCastCostName = midCost.gameObject.FindChild<Text>("ItemName");
        lblMidCastCostNum = midCost.gameObject.FindChild<Text>("ItemCount");

        rightCastCostPoint = rightCost.gameObject.FindChild("ItemPoint");
        lblRightCastCostName = rightCost.gameObject.FindChild<Text>("ItemName");
        lblRightCastCostNum = rightCost.gameObject.FindChild<Text>("ItemCount");

        //精炼界面
        _mRefinePropItem = equipPart.FindChild("RefineBottom/RefinePart/Mid/PropItem");
        _mRefinePropGrid = equipPart.FindChild<Transform>("RefineBottom/RefinePart/Mid/PropPanel");
        _mRefinePart = equipPart.FindChild("RefineBottom/RefinePart");
        _mNotRefinePart = equipPart.FindChild("RefineBottom/NotRefinePart");
        _mRefineBtn = equipPart.FindChild<Button>("RefineBottom/RefinePart/Top/Refine");
        _mRefineSaveBtn = equipPart.FindChild<Button>("RefineBottom/RefinePart/Save");
        _mRefineCancalBtn = equipPart.FindChild<Button>("RefineBottom/RefinePart/Cancel");
        _mlblRefineCastLv = equipPart.FindChild<Text>("RefineBottom/RefinePart/Top/CastLv");
        _mRefineLeftCost = equipPart.FindChild<Transform>("RefineBottom/RefinePart/Top/Left/LeftGrid");
        _mRefineLeftItemCost2 = equipPart.FindChild < Transform>("RefineBottom/RefinePart/Top/Left/LeftGrid/CoinItem");
        _mRefineRightCost = equipPart.FindChild < Transform>("RefineBottom/RefinePart/Top/Right/RightGrid/MoneyItem");
        refineNormalCostToggle = equipPart.FindChild<Toggle>("RefineBottom/RefinePart/Top/Left/Toggle");
        refineSpecialCostToggle = equipPart.FindChild<Toggle>("RefineBottom/RefinePart/Top/Right/Toggle");
        strRefinePoint = equipPart.FindChild<Transform>("RefineBottom/RefinePart/Mid/ItemPoint");
        lblRefineItemLv = equipPart.FindChild<Text>("RefineBottom/RefinePart/Mid/Lv");
        textRefineItemName = equipPart.FindChild<Text>("RefineBottom/RefinePart/Mid/ItemName");
        refineNum = equipPart.FindChild<Text>("RefineBottom/RefinePart/Top/Right/RightGrid/MoneyItem/Num");

        //附魔界面
        _mEnchantPart = equipPart.FindChild("EnchantingBottom/EnchantingPart");
        _mNotEnchantPart = equipPart.FindChild("EnchantingBottom/NoEnchantingPart");
        enchantBagRect = equipPart.FindChild<LoopScrollRect>("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/BG/Scroll View");
        enchantEquipPoint = equipPart.FindChild<Transform>("EnchantingBottom/EnchantingPart/EquipPoint");
        enchantPoint = equipPart.FindChild<Image>("EnchantingBottom/EnchantingPart/NormalPanel/EnchantPoint");
        enchantEquipName = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/ItemName");
        enchantPropItem = equipPart.FindChild("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/PropItem");
        lblEnchantProp = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/PropItem/lblProp");
        btnEnchant = equipPart.FindChild<Button>("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/EnchantBtn");
        lblEnchant = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/EnchantBtn/Text");
        costObj = equipPart.FindChild("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/Cost");
        lblCost = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/NormalPanel/Bottom/Cost/Cost");
        enchantDoEff = equipPart.FindChild("EnchantingBottom/EnchantingPart/NormalPanel/EnchantPoint/EUI_Enchant01");
        // The enchant tab gets its own copy of the selection highlight, parented to the panel
        // root. This lets it be shown apart from the equip-slot highlight.
        enchantSelectedEff = Instantiate(_mEquipSelectedEff);
        enchantSelectedEff.transform.AttachTo(this.transform);

        enchantMatericalItem = equipPart.FindChild("EnchantingBottom/EnchantingPart/UpgradePanel/MaterialItem");
        lblEnchantMoney = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/UpgradePanel/MoneyItem/Text");
        lblEnchantMaterical = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/UpgradePanel/MaterialItem/Text");
        enchantMatericalPoint = equipPart.FindChild<Transform>("EnchantingBottom/EnchantingPart/UpgradePanel/MaterialItem/ItemPoint");
        enchantLeft = equipPart.FindChild<Transform>("EnchantingBottom/EnchantingPart/UpgradePanel/LeftItem");
        enchantRight = equipPart.FindChild<Transform>("EnchantingBottom/EnchantingPart/UpgradePanel/RightItem");
        lblEnchantLeftProp = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/UpgradePanel/LeftItem/ItemProp");
        lblEnchantRightProp = equipPart.FindChild<Text>("EnchantingBottom/EnchantingPart/UpgradePanel/RightItem/ItemProp");
        btnEnchantUpgrade = equipPart.FindChild<Button>("EnchantingBottom/EnchantingPart/UpgradePanel/UpgradeBtn");
        enchantMax = equipPart.FindChild<Transform>("EnchantingBottom/EnchantingPart/UpgradePanel/Max");
        enchantNormalPanel = equipPart.FindChild("EnchantingBottom/EnchantingPart/NormalPanel");
        enchantUpgradePanel = equipPart.FindChild("EnchantingBottom/EnchantingPart/UpgradePanel");

        //镶嵌界面
        InitGemMount();

        //需要持续引用的按钮
        BindAllBtns();

        // _mRefinePropItem and castEquipItem are the scene templates the pools clone, so both must
        // be found before this point.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_RefinePropItem, _mRefinePropItem);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_EquipCastItem, castEquipItem);

        // The refine record dictionary starts empty each time the part is initialised.
        oldDataDict = new Dictionary<int, RefineApplyRecordItem>();
        InitLocks();

        // Five red points in a fixed order: strengthen, gem mount, cast, refine, enchant. They are
        // searched from the panel's own root, not from equipPart.
        funcRedPoints = new GameObject[5] {
            gameObject.FindChild("Bottom/EquipBottom/Strengthen/RedPoint"),
            gameObject.FindChild("Bottom/EquipBottom/GemMount/RedPoint"),
            gameObject.FindChild("Bottom/EquipBottom/Cast/RedPoint"),
            gameObject.FindChild("Bottom/EquipBottom/Refine/RedPoint"),
            gameObject.FindChild("Bottom/EquipBottom/Enchant/RedPoint")
        };
    }
    /// <summary>
    /// All handlers are bound once from InitEquipPart. The final true argument is passed to every
    /// BindButton and BindToggle call here.
    /// </summary>
    void BindAllBtns()
    {
        BindButton(closedBtn, () =>
        {
            // The close button leaves the equip part through SwitchPart instead of hiding the
            // panel.
            SwitchPart();
        }, UIBase.ButtonAniType.shake, true);
        // Showing the suit tip also shows btnAll, whose click hides both again.
        BindButton(btnSuit, () =>
        {
            suitPanel.SetActive(true);
            btnAll.gameObject.SetActive(true);
            // btnAll is bound again on every suit-button click. Each time, its handler hides the
            // suit panel and btnAll itself.
            BindButton(btnAll, () =>
            {
                suitPanel.SetActive(false);
                btnAll.gameObject.SetActive(false);
            }, UIBase.ButtonAniType.shake, true);
        }, UIBase.ButtonAniType.shake, true);

        BindButton(btnCastSelect, () =>
        {
            // The select button flips the cast scroll list between shown and hidden on each press.
            castScrollRect.gameObject.SetActive(!castScrollRect.gameObject.activeSelf);
        }, UIBase.ButtonAniType.shake, true);

        BindButton(_mbtnCast, OnClickCast, UIBase.ButtonAniType.shake, true);
        BindToggle(refineNormalCostToggle, (bool isOn) =>
        {
            // The left (normal) cost toggle selects the GaoJi refine type and the right (special)
            // toggle selects ZhiZun. Each forwards its on/off state.
            OnSelectedCost(isOn, ChooseRefineType.GaoJi);
        }, true);
        BindToggle(refineSpecialCostToggle, (bool isOn) =>
        {
            OnSelectedCost(isOn, ChooseRefineType.ZhiZun);
        }, true);
        BindButton(_mRefineBtn, () =>
        {
            // isFinished stays true unless some refine property slider is below its maximum. An
            // empty list, or items with no ExpSlider child, also leave it true and so bring up the
            // confirmation.
            bool isFinished = true;
            for (int i = 0; i < _mRefinePropItems.Count; i++)
            {
                // Example: sliders at 100/100 and 60/100. The second is below max, so the loop
                // breaks and OnRefine runs without a prompt.
                Slider ll = _mRefinePropItems[i].FindChild<Slider>("ExpSlider");
                if (ll != null && ll.value < ll.maxValue)
                {
                    isFinished = false;
                    break;
                }
            }
            if (isFinished)
            {
                // When every slider is full, the player must confirm through the message box, and
                // OnRefine runs only from its callback.
                SystemPrompt.ShowMsgBox(TextManager.GetUIString("SystemPrompt_UI00031"), TextManager.GetUIString("SystemPrompt_RefineMax"), PromptType.Style.CANCEL_OK, (PromptType data) =>
                {
                    OnRefine();
                });
            }
            else
            {
                OnRefine();
            }
        }, UIBase.ButtonAniType.shake, true,1);

        // Save and cancel act on the temporary refine result, which arrives through
        // OnTempRefineData.
        BindButton(_mRefineSaveBtn, OnSaveRefine, UIBase.ButtonAniType.shake, true);
        BindButton(_mRefineCancalBtn, OnCanelRefine, UIBase.ButtonAniType.shake, true);
    }

    /// <summary>
    /// Opens an EquipTipPanel for the given item. It passes the character-panel open type and false
    /// as its remaining arguments.
    /// </summary>
    private void ShowEquipInfo(PackDataViewBaseItem itemInfo)
    {
        //已放置的装备信息
        UIManager.CreatePanel<EquipTipPanel>(true, new object[] {
            itemInfo,
            EquipTipPanel.OPENTYPE.CHARACTERPANEL,
            false
        });
    }
}
