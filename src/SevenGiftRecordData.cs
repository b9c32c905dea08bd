/*
 * Stores gift rows keyed by gift level from column 0, with the gift count in column 1.
 * SevenGiftRecordChange fires with the item and the mode after each add, remove and value change.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct SevenGiftRecordItem
{
    public RecordItem Values;

    /// <summary>
    /// 礼包档次 1 2 3
    /// </summary>
    public int giftLv
    {
        get
        {
            return Values.m_pValues.GetInt32(0);
        }
    }

    /// <summary>
    /// 礼包数
    /// </summary>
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

public sealed class SevenGiftRecordData : RecordData<int, SevenGiftRecordItem>
{
    public UserDelegate SevenGiftRecordChange = new UserDelegate();

    public override int GetCols()
    {
        return SevenGiftRecordItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow)
    {
        int key = 0;
        table.GetInt(nRow, 0, ref key);
        return key;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
        // Read after the base call so a newly stored row is found; when the base skipped the row,
        // this gets whatever was already stored or an empty item.
        SevenGiftRecordItem item = GetValue(GetKey(table, nRow));
        SevenGiftRecordChange.ExecuteCalls(item, RecordMode.ADD);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // Read before the base removes the row, because GetValue afterwards would return an empty
        // item.
        SevenGiftRecordItem item = GetValue(GetKey(table, nRow));
        base.OnRecordRemovRow(obj, table, nRow);
        SevenGiftRecordChange.ExecuteCalls(item, RecordMode.REMOVE);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        SevenGiftRecordItem item = GetValue(GetKey(table, nRow));
        SevenGiftRecordChange.ExecuteCalls(item, RecordMode.UPDATE);
    }

    public override bool LoadRowData(ref SevenGiftRecordItem item, GameTable table, int nRow)
    {
        item = new SevenGiftRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        if (row == null || row.GetCount() < GetCols())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Looks the row up by gift level directly, since that level is the key; a missing level gives
    /// an empty item with no row attached.
    /// </summary>
    public int GetGiftCountByLv(int giftLv)
    {
        SevenGiftRecordItem item = GetValue(giftLv);
        return item.count;
    }
}
