/*
 * Typed accessors over one equipment row: slot index, strengthen level, enchanting potion ID and
 * count, then four embedded gem IDs in columns 4 to 7. Each property reads or writes the attached
 * VarList at a fixed column rather than holding its own value. GetFieldCount (8) equals the
 * highest column used plus one.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct EquipRecordItem {
    /// <summary>
    /// Must be attached to a row before any property is used, since every accessor goes through
    /// Values.m_pValues.
    /// </summary>
    public RecordItem Values;

    /// <summary>
    /// 装备格子
    /// </summary>
    public int index {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }

    /// <summary>
    /// 强化等级
    /// </summary>
    public int strengthenLv {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1); }
        set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }

    /// <summary>
    /// 附魔药水
    /// </summary>
    public string enchantingId {
        get { return VarListHelper.GetString(Values.m_pValues, 2); }
        set { VarListHelper.SetString(Values.m_pValues, 2, value); }
    }

    /// <summary>
    /// 附魔药水总次数
    /// </summary>
    public int enchantingCount {
        get { return VarListHelper.GetInt32(Values.m_pValues, 3); }
        set { VarListHelper.SetInt32(Values.m_pValues, 3, value); }
    }

    /// <summary>
    /// 内嵌宝石
    /// </summary>
    public string gemId_1 {
        // Gem slots 1 to 4 map to columns 4 to 7 in order.
        get { return VarListHelper.GetString(Values.m_pValues, 4); }
        set { VarListHelper.SetString(Values.m_pValues, 4, value); }
    }

    /// <summary>
    /// 内嵌宝石
    /// </summary>
    public string gemId_2 {
        get { return VarListHelper.GetString(Values.m_pValues, 5); }
        set { VarListHelper.SetString(Values.m_pValues, 5, value); }
    }

    /// <summary>
    /// 内嵌宝石
    /// </summary>
    public string gemId_3 {
        get { return VarListHelper.GetString(Values.m_pValues, 6); }
        set { VarListHelper.SetString(Values.m_pValues, 6, value); }
    }

    /// <summary>
    /// 内嵌宝石
    /// </summary>
    public string gemId_4 {
        get { return VarListHelper.GetString(Values.m_pValues, 7); }
        set { VarListHelper.SetString(Values.m_pValues, 7, value); }
    }
    /// <summary>
    /// 获取字段数量
    /// </summary>
    public static int GetFieldCount() {
        return 8;
    }
}
