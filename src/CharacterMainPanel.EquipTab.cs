/*
 * Builds the five equipment tabs of the character panel: strengthen, cast, gem mount, enchant and
 * refine. Each tab is a ToggleTab holding its button, its selected and unselected markers, its
 * bottom panel, an optional enable check and a toggle action. Every toggle action sets
 * curEquipTab, registers that tab's slot-click handler and replays a click on the selected
 * equipment slot. It then adds UpdateFuncRedPoints and sets the title. GetCanEquipData lets the
 * cast and refine tabs move the selection to a usable slot first. The package-update callback uses
 * curEquipTab to decide whether a stone or gem change should refresh the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public partial class CharacterMainPanel : PanelLogic
{
    private enum EQUIP_STRENGTHEN_TYPE
    {
        EQUIP_STRENGTHEN_ONCE,
        EQUIP_STRENGTHEN_AUTO,
    }

    /// <summary>
    /// These values are the positions each tab takes in the array built by InitEquipTabDic, which
    /// is not their declaration order; Max shares the value 4 with Refine.
    /// </summary>
    public enum EquipPanelTab
    {
        Strengthen = 0, //强化
        GemMount = 2,   //镶嵌
        Cast = 1,       //铸造
        Refine = 4,     //精练
        Enchant = 3,    //附魔
        Max = 4,
    }


    //精练方式
    public enum ChooseRefineType
    {
        GaoJi = 1,
        ZhiZun,
    }

    private struct SlotInfo
    {
        public NormalItem item;
        public PackDataViewBaseItem itemInfo;
    }

    public delegate void OnCallBack(NormalItem normalItem, int index);

    //精练消耗方式
    public enum RefineConsumeType
    {
        GaoJiStone = 1,
        GaoJiCopper,
        ZhiZunYuanBao,
    }

    //格子精炼数据
    public class TempRefineData
    {
        public int index;
        /// <summary>
        /// Always four entries, one for each refine value of a slot.
        /// </summary>
        public int[] refineData = new int[4];
    }

    //创建装备页签
    List<Action> InitEquipTabDic()
    {
        int index;
        // Five entries, one for each EquipPanelTab position from 0 to 4; each block below writes
        // at its tab's enum value.
        ToggleTab[] tab_array = new ToggleTab[5];
        ToggleTab tempTab = new ToggleTab();

        // Strengthen;
        index = 0;
        {
            tempTab.m_TabBtn = FindChild<Button>(gameObject, "AllPanel/Right/Bottom/EquipBottom/Strengthen");
            tempTab.m_ActiveObj = FindChild(gameObject,
                "AllPanel/Right/Bottom/EquipBottom/Strengthen/Selected");
            tempTab.m_NoActiveObj = FindChild(gameObject,
                "AllPanel/Right/Bottom/EquipBottom/Strengthen/NoSelect");
            tempTab.m_TabPanel = FindChild(equipPart, "StrengthenBottom");
            // Strengthen sets no m_ToggleEnableAction, while the other four tabs require an active
            // role whose function check passes.
            tempTab.m_ToggleAction = () =>
            {
                curEquipTab = EquipPanelTab.Strengthen;
                // Every tab follows the same order: register its own handler with true, replay the
                // click on the current slot, then register the red-point update with false.
                RegistClickEvent(OnShowStrengthenProp, true);
                TriggerClick(_mSelectedEquipIndex);
                RegistClickEvent(UpdateFuncRedPoints, false);
                // The title only changes while the equipment part is the one shown.
                if (bInEquipPart)
                    title.text = TextManager.GetUIString("StrengthenPanel_Title");
            };
            tab_array[index] = tempTab;
        }


        //mount
        index = 2;
        {
            // Each later block assigns a freshly constructed ToggleTab to tempTab before storing
            // it.
            tempTab = new ToggleTab
            {
                m_TabBtn = FindChild<Button>(gameObject, "AllPanel/Right/Bottom/EquipBottom/GemMount"),
                m_ActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/GemMount/Selected"),
                m_NoActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/GemMount/NoSelect"),
                m_TabPanel = FindChild(equipPart, "GemMountBottom"),
                m_ToggleEnableAction = () =>
                {
                    if (ObjectManager.mRole != null)
                        return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.GemMount);
                    return false;
                },
                m_ToggleAction = () =>
                {
                    curEquipTab = EquipPanelTab.GemMount;
                    RegistClickEvent(OnShowGemProp, true);
                    TriggerClick(_mSelectedEquipIndex);
                    RegistClickEvent(UpdateFuncRedPoints, false);
                    if (bInEquipPart)
                        title.text = TextManager.GetUIString("GemMount_Compound");
                },
            };
            tab_array[index] = tempTab;
        }

        //cast
        index = 1;
        {
            tempTab = new ToggleTab
            {
                m_TabBtn = FindChild<Button>(gameObject, "AllPanel/Right/Bottom/EquipBottom/Cast"),
                m_ActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Cast/Selected"),
                m_NoActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Cast/NoSelect"),
                m_TabPanel = FindChild(equipPart, "CastBottom"),
                m_ToggleEnableAction = () =>
                {
                    if (ObjectManager.mRole != null)
                        return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Cast);
                    return false;
                },
                m_ToggleAction = () =>
                {
                    curEquipTab = EquipPanelTab.Cast;
                    //check resource valitity;
                    int resIndex = GetCanEquipData();
                    if (resIndex != -1)
                    {
                        _mSelectedEquipIndex = resIndex;
                    }

                    RegistClickEvent(OnShowCastProp, true);
                    TriggerClick(_mSelectedEquipIndex);
                    RegistClickEvent(UpdateFuncRedPoints, false);
                    if (bInEquipPart)
                        title.text = TextManager.GetUIString("CastPanel_Des");
                },
            };
            tab_array[index] = tempTab;
        }

        //refine
        index = 4;
        {
            tempTab = new ToggleTab
            {
                m_TabBtn = FindChild<Button>(gameObject, "AllPanel/Right/Bottom/EquipBottom/Refine"),
                m_ActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Refine/Selected"),
                m_NoActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Refine/NoSelect"),
                m_TabPanel = FindChild(equipPart, "RefineBottom"),
                m_ToggleEnableAction = () =>
                {
                    if (ObjectManager.mRole != null)
                        return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Refine);
                    return false;
                },
                m_ToggleAction = () =>
                {
                    curEquipTab = EquipPanelTab.Refine;
                    //check resource valitity;
                    int resIndex = GetCanEquipData();
                    if (resIndex != -1)
                    {
                        _mSelectedEquipIndex = resIndex;
                    }

                    // Each click on the refine tab resets the cost choice to the normal option
                    // (GaoJi) before it shows the slot's refine data.
                    RegistClickEvent((normalItem, equipIndex) => { refineNormalCostToggle.isOn = true; OnSelectedCost(true, CharacterMainPanel.ChooseRefineType.GaoJi); OnShowRefineProp(normalItem, equipIndex); }, true);
                    TriggerClick(_mSelectedEquipIndex);
                    RegistClickEvent(UpdateFuncRedPoints, false);
                    if (bInEquipPart)
                        title.text = TextManager.GetUIString("RefinePanel_Title");
                },
            };
            tab_array[index] = tempTab;
        }

        //enchanting
        index = 3;
        {
            tempTab = new ToggleTab
            {
                m_TabBtn = FindChild<Button>(gameObject, "AllPanel/Right/Bottom/EquipBottom/Enchant"),
                m_ActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Enchant/Selected"),
                m_NoActiveObj = FindChild(gameObject, "AllPanel/Right/Bottom/EquipBottom/Enchant/NoSelect"),
                m_TabPanel = FindChild(equipPart, "EnchantingBottom"),
                m_ToggleEnableAction = () =>
                {
                    if (ObjectManager.mRole != null)
                        return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Enchant);
                    return false;
                },
                m_ToggleAction = () =>
                {
                    curEquipTab = EquipPanelTab.Enchant;
                    RegistClickEvent(OnShowEnchanting, true);
                    TriggerClick(_mSelectedEquipIndex);
                    RegistClickEvent(UpdateFuncRedPoints, false);
                    if (bInEquipPart)
                        title.text = TextManager.GetUIString("EnchantPanel_Title");
                },
            };
            tab_array[index] = tempTab;
        }
        // BindTab turns the array into the actions that the rest of the panel uses.
        return BindTab(tab_array);
    }

    /// <summary>
    /// Returns a replacement slot index, or -1 when the current slot is fine for the active tab or
    /// no slot qualifies. Cast only needs an item in the slot. Refine needs an orange item with a
    /// strengthen level of at least stengthRefineLvMin. Example for refine with a minimum of 10:
    /// slot 2 is orange at level 20 and slot 5 is orange at level 5, so the result is 2.
    /// </summary>
    public int GetCanEquipData()
    {
        var equipData = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(_mSelectedEquipIndex);

        //cast;
        if (curEquipTab == EquipPanelTab.Cast)
        {
            if (equipData == null)
            {
                PackDataViewEquipmentItem FirstItem = null;
                foreach (var v in Instance.Get<RoleEquipDataView>().m_EquipDatas)
                {
                    // Keeps the equipped item with the lowest index; an empty collection leaves
                    // FirstItem null and the method falls through to -1.
                    if (FirstItem == null || v.Value.index < FirstItem.index)
                        FirstItem = v.Value;
                }
                if (FirstItem != null)
                    return FirstItem.index;
            }
        }

        //refine;
        if (curEquipTab == EquipPanelTab.Refine)
        {
            if (equipData == null || equipData.itemInfo.quality != ItemQuality.Orange || Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(_mSelectedEquipIndex) < stengthRefineLvMin)
            {
                PackDataViewEquipmentItem FirstItem = null;
                foreach (var v in Instance.Get<RoleEquipDataView>().m_EquipDatas)
                {
                    // Only qualifying items are ever assigned, so the index comparison ends with
                    // the lowest qualifying slot.
                    if (FirstItem == null || v.Value.index < FirstItem.index)
                    {
                        if (v.Value.itemInfo.quality == ItemQuality.Orange && Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(v.Value.index) >= stengthRefineLvMin)
                            FirstItem = v.Value;
                    }
                }
                if (FirstItem != null)
                    return FirstItem.index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Only the Strengthen and GemMount tabs react to package updates; other tabs and the REMOVE
    /// and SORT cases do nothing here.
    /// </summary>
    public void OnEquipPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        if (curEquipTab == EquipPanelTab.Strengthen)
        {
            switch (updataType)
            {
                case UpdataType.ADD:
                case UpdataType.CHANAGE:
                    {
                        PackDataViewBaseItem dataItemInfo = Instance.Get<PackageDataView>().GetPackItemByIndex(int.Parse(obj_index));
                        // The stone cost is refreshed only when the added or changed package item
                        // is the strengthen stone.
                        if (dataItemInfo != null && dataItemInfo.itemInfo.strID == StrengthenStone)
                        {
                            RefreshStoneCost();
                        }
                    }
                    break;
                case UpdataType.REMOVE:
                    break;
                case UpdataType.SORT:
                    break;
            }
        }

        if (curEquipTab == EquipPanelTab.GemMount)
        {
            switch (updataType)
            {
                case UpdataType.ADD:
                case UpdataType.REMOVE:
                case UpdataType.CHANAGE:
                    {
                        OnGemCallBack(obj_index, updataType);
                    }
                    break;
                case UpdataType.SORT:
                    break;
            }
        }
        return;
    }

    public void OnGemCallBack(string index, UpdataType updataType)
    {
        PackDataViewBaseItem dataItemInfo = ObjectManager.mRole.GetItemByIndex(int.Parse(index));
        // A removed item may no longer be found, so REMOVE skips the null and jewel-type checks
        // and always refreshes; ADD and CHANAGE refresh only for jewel items.
        if (updataType != UpdataType.REMOVE)
        {
            if (dataItemInfo == null)
                return;

            if (dataItemInfo.itemInfo.itemType != ItemInfoType.Jewel)
                return;
        }
        OnPackGemDataChange();
    }
}
