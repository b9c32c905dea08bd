/*
 * Stores mark appearance rows with an integer id in column 0 and skinID in column 1.
 * AddMarkAppearanceCallBack is raised after each new row has gone through the base handler. Rows
 * are keyed by column 1 read as a string, not by id.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct MarkAppearanceRecordItem
{
    public RecordItem Values;
    
    public int id 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }
    
    public int skinID 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }
    
    public static int GetFieldCount()
    {
        return 2;
    }
}

public class MarkAppearanceRecordData : RecordData<string, MarkAppearanceRecordItem>
{
    public UserDelegate AddMarkAppearanceCallBack = new UserDelegate();

    public MarkAppearanceRecordData()
    {
    }
    
    public override int GetCols()
    {
        return MarkAppearanceRecordItem.GetFieldCount();
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
        AddMarkAppearanceCallBack.ExecuteCalls();
    }

    public override string GetKey(GameTable table, int nRow)
    {
        var result = string.Empty;
        // The key comes from column 1, the column skinID reads, so entries are looked up by that
        // value rather than by the id in column 0.
        table.GetString(nRow, 1, ref result);
        return result;
    }
    
    public override bool LoadRowData(ref MarkAppearanceRecordItem item, GameTable table, int nRow)
    {
        item = new MarkAppearanceRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }
}
