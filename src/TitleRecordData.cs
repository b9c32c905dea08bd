/*
 * Mirrors the title table: title ID (the key), new flag, expiry time and time gained. After each
 * new row, row removal or value change, TitleRecordChange runs with the affected item and a
 * RecordMode of ADD, REMOVE or UPDATE. Lookups by ID go through GetValue.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public struct TitleRecordItem
{
    public RecordItem Values;
    //称号ID
    public int titleId
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
    }
    //是否是新获得的 0：否  1：是
    public int isNew
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1); }
    }
    //到期时间 0：永久
    public long expirationTime
    {
        get { return VarListHelper.GetInt64(Values.m_pValues, 2); }
    }
    //获得时间
    public long getTime
    {
        get { return VarListHelper.GetInt64(Values.m_pValues, 3); }
    }

    public static int GetFieldCount()
    {
        return 4;
    }

}

public sealed class TitleRecordData : RecordData<int, TitleRecordItem>
{
    public UserDelegate TitleRecordChange = new UserDelegate();

    public TitleRecordData()
    {
    }

    #region 重写table方法
    public override int GetCols()
    {
        return TitleRecordItem.GetFieldCount();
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
        // The item is fetched after the base call, so it reflects the newly loaded row.
        TitleRecordItem item = GetValue(GetKey(table, nRow));
        TitleRecordChange.ExecuteCalls(item, RecordMode.ADD);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // The old item is read before the base call removes it, so listeners still get the removed
        // title.
        TitleRecordItem olItem = GetValue(GetKey(table, nRow));
        base.OnRecordRemovRow(obj, table, nRow);
        TitleRecordChange.ExecuteCalls(olItem, RecordMode.REMOVE);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // The key is read again from column 0 of the changed row to fetch the updated item.
        TitleRecordItem item = GetValue(GetKey(table, nRow));
        TitleRecordChange.ExecuteCalls(item, RecordMode.UPDATE);
    }

    public override bool LoadRowData(ref TitleRecordItem item, GameTable table, int nRow)
    {
        item = new TitleRecordItem();
        VarList readRow = table.GetRow(nRow);
        item.Values.Attach(readRow);

        // Rows with fewer than four columns are refused, though the row has already been attached
        // to the item.
        if (readRow == null || readRow.GetCount() < this.GetCols())
        {

            return false;
        }

        return true;
    }
    #endregion

    //根据ID获取称号
    public TitleRecordItem GetTitleById(int id)
    {
        return GetValue(id);
    }
}
