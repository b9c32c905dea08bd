/*
 * Stores daily drop counts keyed by the item id string in column 0, with the count in column 1.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct SecretDailyDropRecordItem
{
    public RecordItem Values;

    public string itemID
    {
        get
        {
            return Values.m_pValues.GetString(0);
        }
    }

    public int count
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

public class SecretDailyDropRecordData : RecordData<string, SecretDailyDropRecordItem>
{
    public override int GetCols()
    {
        return SecretDailyDropRecordItem.GetFieldCount();
    }

    /// <summary>
    /// The key comes from the same column that itemID reads, so lookups by item id match the stored
    /// key.
    /// </summary>
    public override string GetKey(GameTable table, int nRow)
    {
        string nRes = string.Empty;
        table.GetString(nRow, 0, ref nRes);
        return nRes;
    }

    /// <summary>
    /// A missing row or one shorter than two values is rejected and not stored.
    /// </summary>
    public override bool LoadRowData(ref SecretDailyDropRecordItem item, GameTable table, int nRow)
    {
        item = new SecretDailyDropRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        if (row == null || row.GetCount() < GetCols())
        {
            return false;
        }
        return true;
    }
}
