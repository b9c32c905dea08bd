/*
 * Typed view over a dynamic activity row's VarList: activity ID and award ID in columns 0 and 1,
 * state in column 2, and an end time as a 64-bit value in column 3. Setters write back into the
 * same attached VarList. GetFieldCount gives the 4 columns that LoadRowData requires.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct DynamicActivityRecordItem
{
    public RecordItem Values;

    /// <summary>
    /// 活动ID
    /// </summary>
    public int ID
    {
        get
        {
            return VarListHelper.GetInt32(Values.m_pValues, 0);
        }
        set
        {
            VarListHelper.SetInt32(Values.m_pValues, 0, value);
        }
    }
    /// <summary>
    /// 奖励ID
    /// </summary>
    public int awardID
    {
        get
        {
            return VarListHelper.GetInt32(Values.m_pValues, 1);
        }
        set
        {
            VarListHelper.SetInt32(Values.m_pValues, 1, value);
        }

    }
    /// <summary>
    /// 状态
    /// </summary>
    public int state
    {
        get
        {
            // Values follow DynamicActivityRecordData.ActivityState: 1, 2 or 3.
            return VarListHelper.GetInt32(Values.m_pValues, 2);
        }
        set
        {
            VarListHelper.SetInt32(Values.m_pValues, 2, value);
        }
    }
    /// <summary>
    /// 活动结束时间
    /// </summary>
    public long ticks
    {
        get
        {
            return VarListHelper.GetInt64(Values.m_pValues, 3);
        }

        set
        {
            VarListHelper.SetInt64(Values.m_pValues, 3, value);
        }
    }

    public static int GetFieldCount()
    {
        return 4;
    }
}
