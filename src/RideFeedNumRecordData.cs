/*
 * Keeps feed counts per quality, keyed by the quality in column 0 with the count in column 1.
 * GetFeedNumByColor looks up the count for one quality.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct RideFeedNumItem
{
    public RecordItem Values;

    public int quality
    {
        get
        {
            return Values.m_pValues.GetInt32(0);
        }
    }

    public int num
    {
        get
        {
            return Values.m_pValues.GetInt32(1);
        }
    }

    public static int GetFieldCount()
    {
        return 2;
    }
}

public sealed class RideFeedNumRecordData : RecordData<int, RideFeedNumItem>
{
    public RideFeedNumRecordData() :
        base()
    {
    }

    /// <summary>
    /// Returns the count of the first row whose quality matches, or 0 when none does; because the
    /// key is also column 0, there is at most one row per quality.
    /// </summary>
    public int GetFeedNumByColor(int color)
    {
        foreach (var item in datas)
        {
            RideFeedNumItem obj = item.Value;
            if (obj.quality == color)
            {
                RideFeedNumItem objTmp = item.Value;
                return objTmp.num;
            }
        }
        return 0;
    }

    public override int GetKey(GameTable table, int nRow)
    {
        int nRes = 0;
        table.GetInt(nRow, 0, ref nRes);
        return nRes;
    }

    public override int GetCols()
    {
        return RideFeedNumItem.GetFieldCount();
    }

    /// <summary>
    /// Rows with fewer than two values are rejected and not stored.
    /// </summary>
    public override bool LoadRowData(ref RideFeedNumItem item, GameTable table, int nRow)
    {
        item = new RideFeedNumItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        if (row == null || row.GetCount() < GetCols())
        {
            return false;
        }
        return true;
    }
}
