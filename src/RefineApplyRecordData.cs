/*
 * Mirrors equipment refine rows keyed by the equipment index in column 0. Each row holds four
 * refine values in columns 1 to 4 and four lock values in columns 5 to 8. Data hands out a copy of
 * the stored items, and the overridden table handlers simply call the base.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct RefineApplyRecordItem
{
    public RecordItem Values;

    public int equIndex
    {
        get
        {
            return Values.m_pValues.GetInt32(0);
        }
    }

    public int refineData1
    {
        get
        {
            return Values.m_pValues.GetInt32(1);
        }
    }

    public int refineData2
    {
        get
        {
            return Values.m_pValues.GetInt32(2);
        }
    }

    public int refineData3
    {
        get
        {
            return Values.m_pValues.GetInt32(3);
        }
    }

    public int refineData4
    {
        get
        {
            return Values.m_pValues.GetInt32(4);
        }
    }
    public int lockData1
    {
        get
        {
            return Values.m_pValues.GetInt32(5);
        }
    }

    public int lockData2
    {
        get
        {
            return Values.m_pValues.GetInt32(6);
        }
    }

    public int lockData3
    {
        get
        {
            return Values.m_pValues.GetInt32(7);
        }
    }

    public int lockData4
    {
        get
        {
            return Values.m_pValues.GetInt32(8);
        }
    }
    /// <summary>
    /// 根据下标返回字段
    /// </summary>
    public int GetRefine(int nIndex)
    {
        switch (nIndex)
        {
            case 0:
                return refineData1;
            case 1:
                return refineData2;
            case 2:
                return refineData3;
            case 3:
                return refineData4;

        }
        return 0;
    }
    /// <summary>
    /// Nine columns, 0 through 8, which LoadRowData needs before it accepts a row.
    /// </summary>
    public static int GetFieldCount()
    {
        return 9;
    }

}

public sealed class RefineApplyRecordData : RecordData<int, RefineApplyRecordItem>
{
    /// <summary>
    /// Builds a new list on each read, so changing the list leaves datas untouched.
    /// </summary>
    public List<RefineApplyRecordItem> Data
    {
        get
        {
            List<RefineApplyRecordItem> data = new List<RefineApplyRecordItem>(datas.Values.ToArray());
            return data;
        }
    }

    /// <summary>
    /// The key is the int in column 0, the same value that equIndex reads.
    /// </summary>
    public override int GetKey(GameTable table, int nRow)
    {
        int nRes = 0;
        table.GetInt(nRow, 0, ref nRes);
        return nRes;
    }

    public override int GetCols()
    {
        return RefineApplyRecordItem.GetFieldCount();
    }

    public override bool LoadRowData(ref RefineApplyRecordItem item, GameTable table, int nRow)
    {
        item = new RefineApplyRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        if (row == null || row.GetCount() < GetCols())
        {
            return false;
        }
        return true;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordRemovRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }

}
