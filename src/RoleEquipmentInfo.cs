/*
 * Caches the extra data of each equipment slot (strengthen level, up to four gems, enchant id and
 * count) and its refine records. The data arrives through the role's record callbacks, which Init
 * registers and ClearData removes. Lookups by slot go through GetExtraPropByIndex, which returns
 * an empty record for a missing slot, so the readers test Values.IsValid() and return 0, -1, an
 * empty string or an empty list. The worn equipment itself is read from RoleEquipDataView by its
 * index field, and the power helpers walk slots 1 to 8. Add and remove events from the equipment
 * view are forwarded to two optional delegates.
 */
using Galletro.Client.Core;
using UnityEngine;
using System.Collections.Generic;

public class RoleEquipmentInfo 
{
    public delegate void OnAddEquipment(int index);
    public delegate void OnRemoveEquipment(int index);

    public IGameView mRoleView;
    public OnAddEquipment m_OnAddEquipment;
    public OnRemoveEquipment m_OnRemoveEquipment;

    int iMaxRows = 0;
    int iMaxCols = 0;

    //装备扩展属性:强化等级，部品
    Dictionary<int, EquipRecordItem> m_ItemExtraPropDatas = new Dictionary<int, EquipRecordItem>();

    //装备精炼数据 key为装备包裹索引(0-7)
    public Dictionary<int, RefineApplyRecordItem> m_EquipRefineDatas = new Dictionary<int, RefineApplyRecordItem>();

    public void Init()
    {
        // Both dictionaries are recreated here because ClearData sets the extra-data dictionary to
        // null; Init must run again before any lookup that follows ClearData.
        m_ItemExtraPropDatas = new Dictionary<int, EquipRecordItem>();
        m_EquipRefineDatas = new Dictionary<int, RefineApplyRecordItem>();

        ObjectManager.mRole.refineApplyRecordData.RegistCallback(UpdataRefinData);
        ObjectManager.mRole.equipRecordData.RegistCallback(UpdataEquipData);
    }

    public void ClearData()
    {
        if (m_ItemExtraPropDatas != null)
        {
            m_ItemExtraPropDatas.Clear();
            // Only this dictionary is set to null; the refine dictionary is cleared and kept.
            m_ItemExtraPropDatas = null;
        }

        if (m_EquipRefineDatas != null)
        { m_EquipRefineDatas.Clear(); }

        m_OnAddEquipment = null;
        m_OnRemoveEquipment = null;

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.equipRecordData.UnRegistCallback(UpdataEquipData);
            ObjectManager.mRole.refineApplyRecordData.UnRegistCallback(UpdataRefinData);
        }
    }
    
    /// <summary>
    /// 获得装备信息
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public PackDataViewEquipmentItem GetEquipDataByIndex(int index)
    {
        // Scans every entry and compares the item's own index field rather than the dictionary
        // key; returns null when no slot matches.
        foreach (var it in Instance.Get<RoleEquipDataView>().m_EquipDatas)
        {
            if(it.Value.index == index)
            {
                return it.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得橙装数量
    /// </summary>
    /// <returns></returns>
    public int GetOrangeEquipCnt()
    {
        int cnt = 0;
        // Slots 1 to 8 are counted as worn slots; an item counts when its iColorLevel is 4.
        for (int index = 1; index <= 8; ++index)
        {
            //穿戴项
            PackDataViewEquipmentItem equipItem = GetEquipDataByIndex(index);
            if (equipItem != null && equipItem.itemInfo.iColorLevel == 4)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// 获得第一件装备
    /// </summary>
    /// <returns></returns>
    public PackDataViewEquipmentItem GetFisrtEquipData()
    {
        PackDataViewEquipmentItem FirstItem = null;

        foreach (var it in Instance.Get<RoleEquipDataView>().m_EquipDatas)
        {
            // Picks the entry with the lowest index; it returns null when nothing is equipped.
            if (FirstItem == null || it.Value.index < FirstItem.index)
                FirstItem = it.Value;
        }

        return FirstItem;
    }

    /// <summary>
    /// 获得装备的强化等级
    /// </summary>
    /// <returns></returns>
    public int GetEquipBoxLvByIndex(int index)
    {
        EquipRecordItem propItem = GetExtraPropByIndex(index);
        if (propItem.Values.IsValid())
        {
            return propItem.strengthenLv;
        }
        return 0;
    }

    /// <summary>
    /// 获得装配附魔魔石ID
    /// </summary>
    /// <param name="index">装备位置索引</param>
    /// <returns>value:魔石ID</returns>
    public string GetEnchantingIdByIndex(int index)
    {
        EquipRecordItem propItem = GetExtraPropByIndex(index);
        if (propItem.Values.IsValid())
        {
            return propItem.enchantingId;
        }

        return string.Empty;
    }

    //附魔信息
    public EnchantingInfo GetEnchantInfo(int index)
    {
        // Gets the enchant id through the shared RoleEquipmentInfo instance and then looks up its
        // template; a slot with no record passes an empty id.
        string enchantingId = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(index);
        EnchantingInfo info = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingId);
        return info;
    }

    /// <summary>
    /// 获得装配附魔魔石数量
    /// </summary>
    /// <param name="index">装备位置索引</param>
    /// <returns>value:魔石数量; -1:非法值</returns>
    public int GetEnchantingCountByIndex(int index)
    {
        EquipRecordItem propItem = GetExtraPropByIndex(index);
        if (propItem.Values.IsValid())
        {
            return propItem.enchantingCount;
        }

        return -1;
    }

    /// <summary>
    /// 玩家所有镶嵌的魔石
    /// </summary>
    /// <returns></returns>
    public List<PackDataViewBaseItem> GetAllGemsInParts()
    {
        List<PackDataViewBaseItem> jewelItems = new List<PackDataViewBaseItem>();
        // Each non-empty gem position becomes one entry with stack 1, the slot key as partIndex
        // and the position 1 to 4 as gemIndex; a slot with gems in positions 1 and 4 gives two
        // entries.
        foreach (KeyValuePair<int, EquipRecordItem> item in m_ItemExtraPropDatas)
        {
            EquipRecordItem equip = item.Value;
            //第一个
            if (!string.IsNullOrEmpty(equip.gemId_1))
            {
                jewelItems.Add(new PackDataViewJewelItem
                {
                    stackNumber = 1,
                    partIndex = item.Key,
                    gemIndex = 1,
                    itemInfo = UtilsProp.GetItemInfo(item.Value.gemId_1),
                });
            }

            //第2个
            if (!string.IsNullOrEmpty(item.Value.gemId_2))
            {
                jewelItems.Add(new PackDataViewJewelItem
                {
                    stackNumber = 1,
                    partIndex = item.Key,
                    gemIndex = 2,
                    itemInfo = UtilsProp.GetItemInfo(item.Value.gemId_2),
                });
            }

            //第3个
            if (!string.IsNullOrEmpty(item.Value.gemId_3))
            {
                jewelItems.Add(new PackDataViewJewelItem
                {
                    stackNumber = 1,
                    partIndex = item.Key,
                    gemIndex = 3,
                    itemInfo = UtilsProp.GetItemInfo(item.Value.gemId_3),
                });
            }

            //第4个
            if (!string.IsNullOrEmpty(item.Value.gemId_4))
            {
                jewelItems.Add(new PackDataViewJewelItem
                {
                    stackNumber = 1,
                    partIndex = item.Key,
                    gemIndex = 4,
                    itemInfo = UtilsProp.GetItemInfo(item.Value.gemId_4),
                });
            }
        }
        return jewelItems;
    }

    /// <summary>
    /// Maps each slot to the position of a gem whose item type matches the given item. A later
    /// position overwrites an earlier one, so the highest match wins: gems of that type in
    /// positions 1 and 3 of slot 2 give {2: 3}. Slots with no match are left out.
    /// </summary>
    public Dictionary<int, int> GetGemInParts(string strId)
    {
        Dictionary<int, int> partsIndex = new Dictionary<int, int>();

        ItemInfo item = UtilsProp.GetItemInfo(strId);
        int gemType = item.iItemType;

        foreach (KeyValuePair<int, EquipRecordItem> kyv in m_ItemExtraPropDatas)
        {
            if (!string.IsNullOrEmpty(kyv.Value.gemId_1))
            {
                if (UtilsProp.GetItemInfo(kyv.Value.gemId_1).iItemType.Equals(gemType))
                {
                    partsIndex[kyv.Key] = 1;
                }
            }

            if (!string.IsNullOrEmpty(kyv.Value.gemId_2))
            {
                if (UtilsProp.GetItemInfo(kyv.Value.gemId_2).iItemType.Equals(gemType))
                {
                    partsIndex[kyv.Key] = 2;
                }
            }

            if (!string.IsNullOrEmpty(kyv.Value.gemId_3))
            {
                if (UtilsProp.GetItemInfo(kyv.Value.gemId_3).iItemType.Equals(gemType))
                {
                    partsIndex[kyv.Key] = 3;
                }
            }

            if (!string.IsNullOrEmpty(kyv.Value.gemId_4))
            {
                if (UtilsProp.GetItemInfo(kyv.Value.gemId_4).iItemType.Equals(gemType))
                {
                    partsIndex[kyv.Key] = 4;
                }
            }
        }
        return partsIndex;
    }

    /// <summary>
    /// 获得某一部品镶嵌宝石  1-4范围内
    /// </summary>
    /// <param name="boxIndex"></param>
    /// <param name="slotIndex"></param>
    /// <returns></returns>
    public string GetBoxGemItemId(int boxIndex, int slotIndex)
    {
        EquipRecordItem propItem = GetExtraPropByIndex(boxIndex);
        if (!propItem.Values.IsValid())
        {
            return string.Empty;
        }

        // The range check runs before the switch, so the default branch is not reached for
        // out-of-range slots.
        if (slotIndex < (int)DataRecord.GemCount.FIRST || slotIndex > (int)DataRecord.GemCount.FOURTH)
        {
            LogSystem.Log("gem index should be in range(1-4),your index:", slotIndex);
            return string.Empty;
        }

        switch (slotIndex)
        {
            case (int)DataRecord.GemCount.FIRST:
                return propItem.gemId_1;
            case (int)DataRecord.GemCount.SECOND:
                return propItem.gemId_2;
            case (int)DataRecord.GemCount.THIRD:
                return propItem.gemId_3;
            case (int)DataRecord.GemCount.FOURTH:
                return propItem.gemId_4;
            default:
                return string.Empty;
        }
    }

    public List<string> GetBoxGemList(int index)
    {
        // The result is either empty, when there is no record, or exactly four ids in position
        // order, empty strings included.
        List<string> gemList = new List<string>();
        EquipRecordItem item = GetExtraPropByIndex(index);
        if (item.Values.IsValid())
        {
            gemList.Add(item.gemId_1);
            gemList.Add(item.gemId_2);
            gemList.Add(item.gemId_3);
            gemList.Add(item.gemId_4);
        }
        return gemList;
    }

    public Dictionary<int, JewelItemInfo> GetBoxGemTypeList(int index)
    {
        // Keyed by jewel item type, so two gems of the same type give one entry, and the first
        // position wins.
        Dictionary<int, JewelItemInfo> gemTypeList = new Dictionary<int, JewelItemInfo>();
        EquipRecordItem item = GetExtraPropByIndex(index);
        if (item.Values.IsValid())
        {
            GetGemType(item.gemId_1, gemTypeList);
            GetGemType(item.gemId_2, gemTypeList);
            GetGemType(item.gemId_3, gemTypeList);
            GetGemType(item.gemId_4, gemTypeList);
        }
        return gemTypeList;
    }

    void GetGemType(string gemId, Dictionary<int, JewelItemInfo> gemTypeList)
    {
        JewelItemInfo info = TemplateManager.GetTemplateData<JewelData>().GetTemplate(gemId);
        // Ids with no jewel template, including empty positions, are skipped.
        if (info != null && gemTypeList!=null && !gemTypeList.ContainsKey(info.iItemType))
        {
            gemTypeList.Add(info.iItemType, info);
        }
    }

    /// <summary>
    /// Adds up the battle ability of every mounted gem over 8 slots and 4 positions. Each gem's
    /// strBasePackage is parsed as an int to find its base pack, and gems with no pack template add
    /// nothing.
    /// </summary>
    public int GetGemPower()
    {
        int Power = 0;

        for (int index = 1; index <= 8; ++index)
        {
            for (int i = 1; i <= 4; ++i)
            {
                if (string.IsNullOrEmpty(GetBoxGemItemId(index, i)))
                    continue;

                JewelItemInfo iteminfo = UtilsProp.GetItemInfo(GetBoxGemItemId(index, i)) as JewelItemInfo;
                PropPackNew propPack = TemplateManager.GetTemplateData<JewelBasePackData>().GetTemplate(int.Parse(iteminfo.strBasePackage));
                if (propPack != null)
                    Power += UtilsProp.GetBattleAbility(propPack);
            }
        }
        return Power;
    }

    public int GetTotalEquipEnhanceLv()
    {
        int lvSum = 0;
        for (int index = 1; index <= 8; ++index)
        {
            lvSum += GetEquipBoxLvByIndex(index);
        }
        return lvSum;
    }

    /// <summary>
    /// For each worn slot, the comma-separated strModifyPackage ids are paired by position with
    /// that slot's refine values. Slot n reads refineApplyRecordData.Data[n - 1], and GetRefine(i)
    /// is the value for the i-th pack. A pack is skipped when its ValueName is empty or Data has
    /// too few entries. The float total is floored once at the end, so 12.6 + 7.7 gives 20.
    /// </summary>
    public int GetRefinePower()
    {
        float Power = 0;
        for (int index = 1; index <= 8; ++index)
        {
            PackDataViewEquipmentItem equipItem = GetEquipDataByIndex(index);
            if (equipItem == null)
                continue;
            EquipItemInfo item = (EquipItemInfo)equipItem.itemInfo;
            if (item.strModifyPackage != null)
            {
                string[] basePacks = item.strModifyPackage.Split(",".ToCharArray());
                int packCount = basePacks.Length;
                for (int i = 0; i < packCount; ++i)
                {
                    BasePackInfo basePack = PropManager.GetBaseInfo(int.Parse(basePacks[i]));
                    if (!string.IsNullOrEmpty(basePack.ValueName) && index - 1 < ObjectManager.mRole.refineApplyRecordData.Data.Count)
                        Power += UtilsProp.BaseCalcPower(basePack.ValueName, ObjectManager.mRole.refineApplyRecordData.Data[index - 1].GetRefine(i));
                }
            }
        }
        return Mathf.FloorToInt(Power);
    }


    /// <summary>
    /// Returns a new empty record instead of null, which is why callers check Values.IsValid().
    /// </summary>
    EquipRecordItem GetExtraPropByIndex(int index)
    {
        if (m_ItemExtraPropDatas.ContainsKey(index))
        {
            return m_ItemExtraPropDatas[index];
        }
        return new EquipRecordItem();
    }

    /// <summary>
    /// The record's own index is the storage key; the mode and key arguments are not used, and a
    /// record that is not valid leaves the cache unchanged.
    /// </summary>
    void UpdataEquipData(RecordMode mode, int key, EquipRecordItem item)
    {
        if (item.Values.IsValid())
        {
            int index = item.index;
            m_ItemExtraPropDatas[index] = item;
        }
    }

    void UpdataRefinData(RecordMode mode, int key, RefineApplyRecordItem item)
    {
        if (item.Values.IsValid())
        {
            int index = item.equIndex;
            if (m_EquipRefineDatas.ContainsKey(index))
            { m_EquipRefineDatas[index] = item; }
            else
            { m_EquipRefineDatas.Add(index, item); }

            // Mirrors the four refine values into the worn item's refineData list, replacing the
            // old values, when that slot has an item.
            PackDataViewEquipmentItem equipItem = GetEquipDataByIndex(index);
            if (equipItem != null)
            {
                equipItem.refineData.Clear();
                equipItem.refineData.Add(item.refineData1);
                equipItem.refineData.Add(item.refineData2);
                equipItem.refineData.Add(item.refineData3);
                equipItem.refineData.Add(item.refineData4);
            }
        }
    }

    public void OnRoleEquipViewAddObject(string view_id, string obj_index)
    {
        // The index string is parsed to an int before forwarding; nothing happens when no handler
        // is set.
        if (m_OnAddEquipment != null)
            m_OnAddEquipment(int.Parse(obj_index));
    }

    public void OnRoleEquipViewRemoveObject(string view_id, string obj_index)
    {
        if (m_OnRemoveEquipment != null)
            m_OnRemoveEquipment(int.Parse(obj_index));
    }
}
