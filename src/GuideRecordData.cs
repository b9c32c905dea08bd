/*
 * Keeps guide progress rows keyed by the integer in column 0, the guideID column, with guideStep
 * in column 1. Clearing, removal and unregistration each run the base removal or clear handling
 * first and then raise onGuideRecordDataClear. Listeners therefore run after the base handling has
 * finished.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct GuideRecordItem
{
    public RecordItem Values;
    
    public int guideID 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }
    
    public int guideStep 
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0) ; }
        set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }
    
    public static int GetFieldCount()
    {
        return 2;
    }
}

public sealed class GuideRecordData : RecordData<int, GuideRecordItem>
{
    public UserDelegate onGuideRecordDataClear = new UserDelegate();

    public GuideRecordData()
    {
    }
    
    public override int GetCols()
    {
        return GuideRecordItem.GetFieldCount();
    }
    
    public override int GetKey(GameTable table, int nRow)
    {
        var result = 0;
        table.GetInt(nRow, 0, ref result);
        return result;
    }

    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        base.OnRecordClear(obj, table);
        this.onGuideRecordDataClear.ExecuteCalls();
    }

    public override void OnRecordRemoved(CGameObject obj, string strName)
    {
        base.OnRecordRemoved(obj, strName);
        this.onGuideRecordDataClear.ExecuteCalls();
    }

    public override void OnUnRegist(CGameObject obj, string strName)
    {
        // Unregistration reuses the base removal handler, not a base unregister handler, and then
        // raises the same clear event as the other two paths.
        base.OnRecordRemoved(obj, strName);
        this.onGuideRecordDataClear.ExecuteCalls();
    }

    public override bool LoadRowData(ref GuideRecordItem item, GameTable table, int nRow)
    {
        item = new GuideRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        // True only for a non-null row holding at least two values, matching GetFieldCount.
        return null != row && !(row.GetCount() < GetCols());
    }
}
