/*
 * Holds master–apprentice fight rows keyed by the wide string in column 0, with a long testEndTime
 * and an int bGetAward beside it. Because the item is a class, a lookup by name returns null when
 * nothing matches. GetValueList hands out a fresh list of the stored item references on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;


public class MAFightRecordItem
{
    public RecordItem Values;

    public string apprenticeName
    {
        get { return VarListHelper.GetString(Values.m_pValues, 0, string.Empty); }
        set { VarListHelper.SetString(Values.m_pValues, 0, value); }
    }

    public long testEndTime
    {
        get { return VarListHelper.GetInt64(Values.m_pValues, 1, 0); }
        set { VarListHelper.SetInt64(Values.m_pValues, 1, value); }
    }

    public int bGetAward
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }
    public static int GetFieldCount()
    {
        return 3;
    }
}
public class MasterApprenticeFightReccord : RecordData<string, MAFightRecordItem>
{
    public MasterApprenticeFightReccord()
    {
    }

    public override int GetCols()
    {
        return MAFightRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow)
    {
        var result = string.Empty;
        table.GetWideStr(nRow, 0, ref result);
        return result;
    }

    public override bool LoadRowData(ref MAFightRecordItem item, GameTable table, int nRow)
    {
        item = new MAFightRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }
    /// <summary>
    /// TryGetValue leaves value null on a miss, so both paths give null for an unknown name; the
    /// match is an exact key comparison.
    /// </summary>
    public MAFightRecordItem GetFightRecordItemByName(string name)
    {
        MAFightRecordItem value = null;
        if (this.datas.TryGetValue(name,out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// ToList builds a new list on every call. Adding or removing entries in it leaves datas
    /// unchanged, but editing an item in it edits the stored object.
    /// </summary>
    public List<MAFightRecordItem> GetValueList()
    {
        return this.datas.Values.ToList();
    }
}
