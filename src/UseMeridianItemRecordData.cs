/*
 * Mirrors a two-column table of item IDs and how many times each has been used, keyed by the ID
 * string in column 0. GetUseNumById returns the stored use count, or 0 for an ID with no row. Rows
 * shorter than two columns are refused when loaded.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
public struct MeridianUseItem
{
    public RecordItem Values;

    public string itemId
    {
        get { return VarListHelper.GetString(Values.m_pValues, 0); }
    }

    public int useNum
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1); }
    }

    public static int GetFieldCount()
    {
        return 2;
    }
}
public class UseMeridianItemRecordData : RecordData<string, MeridianUseItem>
{
    public UseMeridianItemRecordData() { }
    #region  重写父类的方法----------------------------------------
    public override int GetCols()
    {
        return MeridianUseItem.GetFieldCount();
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }
    public override string GetKey(GameTable table, int nRow)
    {
        string key = string.Empty;
        // The key is the item ID string, the same column the itemId property reads.
        table.GetString(nRow, 0, ref key);
        return key;
    }
    public override bool LoadRowData(ref MeridianUseItem item, GameTable table, int nRow)
    {
        item = new MeridianUseItem();
        VarList readRow = table.GetRow(nRow);
        item.Values.Attach(readRow);

        if (readRow == null || readRow.GetCount() < this.GetCols())
        {

            return false;
        }
        return true;
    }
    #endregion
    /// <summary>
    /// An ID with no loaded row counts as zero uses.
    /// </summary>
    public int GetUseNumById(string id)
    {
        MeridianUseItem data = new MeridianUseItem();
        if (datas.TryGetValue(id, out data))
            return data.useNum;
        return 0;
    }
}
