/*
 * Keeps a table of activity rows keyed by the integer in column 0, and pairs each row with the
 * Activity template found through its type. Each value change passes the updated item to every
 * call registered on ActivityDelegate, while a new row runs only the base handler.
 * GetActivityListByType filters the rows against the role in ObjectManager.mRole, so what it
 * returns depends on that role's state at the moment of the call.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ActivityRecordItem
{
    public RecordItem Values;

    public Activity tplActivity;

    //ActID
    public int type
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 0, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }

    //玩法剩余参与次数
    public int times
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 1, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }

    //玩法最大参与次数
    public int maxTimes
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 2, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }

    //state
    public int state
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 3, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 3, value); }
    }

    public int value
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 4, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 4, value); }
    }

    public int limitLv
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 5, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 5, value); }
    }

    /// <summary>
    /// LoadRowData rejects any row with fewer entries than this number, so it sets the minimum row
    /// width rather than counting the properties above.
    /// </summary>
    public static int GetFieldCount()
    {
        return 7;
    }
}

public class ActivityRecordData : RecordData<int, ActivityRecordItem>
{
    /// <summary>
    /// Public, so callers register on it directly; each value change executes it with the changed
    /// item.
    /// </summary>
    public UserDelegate ActivityDelegate = new UserDelegate();

    public override int GetCols()
    {
        return ActivityRecordItem.GetFieldCount();
    }

    public override int GetKey(Galletro.Client.Core.GameTable table, int nRow)
    {
        int key = 0;
        table.GetInt(nRow, 0, ref key);
        return key;
    }

    public override void OnRecordNewRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);   
    }

    public override void OnRecordValueChanged(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);

        ActivityRecordItem item = GetValue(GetKey(table, nRow));

        ActivityDelegate.ExecuteCalls(item);
    }

    /// <summary>
    /// The checks run in this order: a missing template or a negative limitLv logs an error and
    /// returns false before the row width is checked. Otherwise the result is true only for a
    /// non-null row with at least GetCols() entries.
    /// </summary>
    public override bool LoadRowData(ref ActivityRecordItem item, Galletro.Client.Core.GameTable table, int nRow)
    {
        item = new ActivityRecordItem();

        Galletro.Client.Core.Util.VarList vList = table.GetRow(nRow);

        item.Values.Attach(vList);
        item.tplActivity = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(item.type);
        
        if (item.tplActivity == null || item.limitLv < 0)
        {
            LogSystem.LogErrorFormat("activity data not found(type:{0})", item.type);
            return false;
        }

        return vList != null && !(vList.GetCount() < GetCols());
    }

    // 根据类型获取活动列表
    public List<ActivityRecordItem> GetActivityListByType(int type)
    {
        List<ActivityRecordItem> item = new List<ActivityRecordItem>();

        foreach (var data in datas)
        {
            // Only rows whose template ActivityType equals the argument are considered, and
            // matches are added in the order datas enumerates them.
            if (data.Value.tplActivity.ActivityType == type)
            {
                // The branches form an else-if chain, so only the first that matches applies. ID
                // 23 requires a nonzero MasterAprtc, and NeedCamp 1 requires a nonzero Nation. An
                // activity whose FuncType the role contains is decided by CheckFuncActivity alone
                // and never reaches the level test. For example, a level 10 role drops an activity
                // with LimitLevel 15 unless the role contains that activity's FuncType.
                if (data.Value.tplActivity.ID == 23 && ObjectManager.mRole.MasterAprtc == 0)
                {
                    continue;
                }
                else if (data.Value.tplActivity.NeedCamp == 1 && ObjectManager.mRole.Nation == 0)
                {
                    continue;
                }
                else if (ObjectManager.mRole.IsContainFuncType(data.Value.tplActivity.FuncType))
                {
                    if (!ObjectManager.mRole.CheckFuncActivity((CRoleObject.FuncType)data.Value.tplActivity.FuncType,false))
                    {
                        continue;
                    }
                }
                else if (ObjectManager.mRole.mLevel < data.Value.tplActivity.LimitLevel)
                {
                    continue;
                }

                item.Add(data.Value);
            }
        }

        return item;
    }
}
