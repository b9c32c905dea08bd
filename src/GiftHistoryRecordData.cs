/*
 * Mirrors a table of gift-history rows into a client-side list and announces each change through
 * two UserDelegate events. Row callbacks from the table drive everything. A new row is read
 * through LoadRowData and appended to listData. A removed row deletes the list entry at the same
 * index, and clearing or removing the table empties the list. These handlers keep their own list
 * rather than calling the base handlers, so listData order must stay in step with the table's row
 * order.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Typed view over one row, where each property reads or writes a fixed column index: 0 is id, 1
/// name, 2 count, 3 job and 4 sex.
/// </summary>
public struct GiftHistoryRecordItem
{
    public RecordItem Values;
    
    public string id 
    {
        get { return VarListHelper.GetString(Values.m_pValues, 0, string.Empty) ; }
        set { VarListHelper.SetString(Values.m_pValues, 0, value); }
    }
    
    public string name 
    {
        get { return VarListHelper.GetWideStr(Values.m_pValues, 1, string.Empty) ; }
        set { VarListHelper.SetWideStr(Values.m_pValues, 1, value); }
    }
    
    public int count 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }
    
    public int job 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 3, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 3, value); }
    }
    
    public int sex 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 4, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 4, value); }
    }
    
    public static int GetFieldCount()
    {
        return 5;
    }
}

public class GiftHistoryRecordData : RecordData<string, GiftHistoryRecordItem>
{
    public UserDelegate OnRecordChange = new UserDelegate();
    public UserDelegate onRecordAdd = new UserDelegate();

    public bool hasRead = true;
    public GiftHistoryRecordData()
    {
    }

    public override int GetCols()
    {
        return GiftHistoryRecordItem.GetFieldCount();
    }
    
    /// <summary>
    /// The key comes from column 0 as a string, the same column the id property reads.
    /// </summary>
    public override string GetKey(GameTable table, int nRow)
    {
        var result = string.Empty;
        table.GetString(nRow, 0, ref result);
        return result;
    }
    
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow )
    {
        GiftHistoryRecordItem data = new GiftHistoryRecordItem();
        LoadRowData(ref data, table, nRow);
        listData.Add(data);
        // Both events fire after the append, OnRecordChange first, so listeners already find the
        // new item through GetListData.
        OnRecordChange.ExecuteCalls();
        onRecordAdd.ExecuteCalls();
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // Removes by position, so this stays correct only while listData holds one entry per table
        // row in the same order; an index past the end makes List.RemoveAt throw
        // ArgumentOutOfRangeException.
        listData.RemoveAt(nRow);
        OnRecordChange.ExecuteCalls();
    }

    public override void OnRecordValueChanged( CGameObject obj, GameTable table, int nRow, int nCol )
    {
        // listData is left as it is here; only OnRecordChange is raised.
        OnRecordChange.ExecuteCalls();
    }

    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        listData.Clear();
        OnRecordChange.ExecuteCalls();
    }

    public override void OnRecordRemoved(CGameObject obj, string strName)
    {
        listData.Clear();
        OnRecordChange.ExecuteCalls();
    }
    
    /// <summary>
    /// Returns true only when the row exists and has at least GetCols() values. For example, a
    /// 4-value row fails the 5-column check, though item is still attached to it.
    /// </summary>
    public override bool LoadRowData(ref GiftHistoryRecordItem item, GameTable table, int nRow)
    {
        item = new GiftHistoryRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }
    
    public List<GiftHistoryRecordItem> GetListData()
    {
        // Returns the list itself, not a copy, so a caller that modifies it changes this record's
        // state.
        return listData;
    }
    
    List<GiftHistoryRecordItem> listData = new List<GiftHistoryRecordItem>();
}
