/*
 * Tracks kill-count rows keyed by the type in column 0, with killMonsterNum in column 1 and
 * killBossNum in column 2. A change to column 2 raises killMonsterNumChanged with the new column-2
 * value. Clearing or removing the table raises it with 0 so listeners can reset. GetKillMonsterNum
 * reads the same column-2 value from the first stored entry.
 */
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct TplKillMonsterNumItem
{
    public RecordItem Values;
    
    public int type 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }
    
    public int killMonsterNum 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }
    
    public int killBossNum 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }

    public static int GetFieldCount()
    {
        return 3;
    }
}

public class KillMonsterNumRecordData : RecordData<int, TplKillMonsterNumItem>
{
    public UserDelegate killMonsterNumChanged = new UserDelegate();

    public KillMonsterNumRecordData()
    {
    }

    public override int GetCols()
    {
        return TplKillMonsterNumItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow)
    {
        var result = 0;
        table.GetInt(nRow, 0, ref result);
        return result;
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // Only column 2 is reported; a change to column 1 goes through the base handler without
        // raising the event. The value passed is read straight from the table, not from the stored
        // item.
        if (nCol == 2)
        {
            var value = 0;
            table.GetInt(nRow, nCol, ref value);
            killMonsterNumChanged.ExecuteCalls(value);
        }
    }

    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        base.OnRecordClear(obj, table);
        killMonsterNumChanged.ExecuteCalls(0);
    }

    public override void OnRecordRemoved(CGameObject obj, string strName)
    {
        base.OnRecordRemoved(obj, strName);
        killMonsterNumChanged.ExecuteCalls(0);
    }
    
    public override bool LoadRowData(ref TplKillMonsterNumItem item, GameTable table, int nRow)
    {
        item = new TplKillMonsterNumItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }

    public int GetKillMonsterNum()
    {
        // Takes the first entry in the enumeration order of datas and returns its killBossNum, the
        // column-2 value, or 0 when there are no entries. For example, a single row (1, 30, 4)
        // yields 4.
        if(this.datas.Count > 0)
            return this.datas.Values.ToList()[0].killBossNum;
        else
            return 0;
    }

}
