/*
 * Typed view over a fashion row: type in column 0, fashion id in column 1 and star in column 2,
 * all read and written through the attached VarList.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// 时装数据结构
/// </summary>
public struct FashionRecordItem {
    public RecordItem Values;

    /// <summary>
    /// id
    /// </summary>
    public string id {
        // Column 1 is also the key used by FashionUnLockRecordData.
        get { return VarListHelper.GetString(Values.m_pValues, 1); }
        set { VarListHelper.SetString(Values.m_pValues, 1, value); }
    }

    public int type
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }

    /// <summary>
    /// star
    /// </summary>
    public int star {
        get { return VarListHelper.GetInt32(Values.m_pValues, 2); }
        set { VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }
    /// <summary>
    /// 获取字段数量
    /// </summary>
    public static int GetFieldCount() {
        return 2;
    }
}
