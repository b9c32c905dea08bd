/*
 * Keeps a table of rows with an integer value and a state, keyed by the integer in column 0. Each
 * new row and each value change reruns the red-point check, which reports through
 * ShowRedPointCallback whether any row has state 1. A value change also passes the changed item to
 * every callback registered on the box-state delegate. LoadRowData binds each item to its row and
 * looks up an ActivityDegree template from the row's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Both properties read and write the attached row list directly, with value in slot 0 and state in
/// slot 1; each passes 0 as the fallback when reading.
/// </summary>
public struct ActivityDegreeRecordItem
{
    public RecordItem Values;

    public ActivityDegree activityDegree;

    public int value
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 0, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }

    public int state
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 1, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }

    public static int GetFieldCount()
    {
        return 2;
    }
}

public class ActivityDegreeRecordData : RecordData<int, ActivityDegreeRecordItem>
{
    public Action<bool> ShowRedPointCallback;

    UserDelegate boxStateChangeCallBack = new UserDelegate();

    /// <summary>
    /// A null callback is ignored, so registering or unregistering null does nothing; to detach a
    /// callback, pass the same callback that was registered.
    /// </summary>
    public void RegistBoxStateChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
            boxStateChangeCallBack.AppendCalls(callback);
    }

    public void UnRegistBoxStateChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
            boxStateChangeCallBack.RemoveCalls(callback);
    }

    /// <summary>
    /// Starts from 0 and keeps the largest value seen, so an empty table, or one whose values are
    /// all zero or negative, gives 0; for example, values 3, 7 and 5 give 7.
    /// </summary>
    public int GetMaxValue()
    {
        int result = 0;

        foreach (var item in datas)
        {
            if (item.Value.value > result)
            {
                result = item.Value.value;
            }
        }
        return result;
    }

    public override int GetCols()
    {
        return ActivityDegreeRecordItem.GetFieldCount();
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

        ShowPlayerMainPanelRedPoint();
    }

    public override void OnRecordValueChanged(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);

        // The item is fetched by this row's key after the base handler has run, and that copy is
        // what the box-state listeners receive.
        ActivityDegreeRecordItem item = GetValue(GetKey(table, nRow));

        boxStateChangeCallBack.ExecuteCalls(item);

        ShowPlayerMainPanelRedPoint();
    }

    /// <summary>
    /// The template lookup reads value, so it must come after Attach. The result is true only for a
    /// non-null row with at least GetCols() entries.
    /// </summary>
    public override bool LoadRowData(ref ActivityDegreeRecordItem item, Galletro.Client.Core.GameTable table, int nRow)
    {
        item = new ActivityDegreeRecordItem();

        Galletro.Client.Core.Util.VarList vList = table.GetRow(nRow);
        item.Values.Attach(vList);
        item.activityDegree = TemplateManager.GetTemplateData<ActivityDegreeData>().GetTemplate(item.value);
        return vList != null && !(vList.GetCount() < GetCols());
    }

    /// <summary>
    /// Stops at the first row with state 1, and an empty table gives false. When the callback is
    /// set, it is called with every result, false as well as true.
    /// </summary>
    public bool ShowPlayerMainPanelRedPoint()
    {
        List<ActivityDegreeRecordItem> listState = datas.Values.ToList();

        bool canClaim = false;

        for (int i = 0; i < listState.Count; i++)
        {
            // State  1：可领取
            if (listState[i].state == 1)
            {
                canClaim = true;
                break;
            }
            else
            {
                canClaim = false;
            }
        }
        if (ShowRedPointCallback != null)
        {
            ShowRedPointCallback(canClaim);
        }

        return canClaim;
    }
}
