/*
 * Holds guild rows that carry a single integer column, used both as the index property and,
 * through GetKey, as the dictionary key. Everything else is left to the RecordData base.
 * LoadRowData accepts a row only when it exists and has at least one value.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct GuildMutualRecordItem
{
    public RecordItem Values;
    
    public int index 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }
    
    public static int GetFieldCount()
    {
        return 1;
    }
}

public class GuildMutualRecordData : RecordData<int, GuildMutualRecordItem>
{
    public GuildMutualRecordData()
    {
    }
    
    public override int GetCols()
    {
        return GuildMutualRecordItem.GetFieldCount();
    }
    
    public override int GetKey(GameTable table, int nRow)
    {
        var result = 0;
        table.GetInt(nRow, 0, ref result);
        return result;
    }
    
    public override bool LoadRowData(ref GuildMutualRecordItem item, GameTable table, int nRow)
    {
        item = new GuildMutualRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }
}
