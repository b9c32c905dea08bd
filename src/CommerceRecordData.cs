/*
 * Keeps a three-column table keyed by the string item id in column 0, with the buy count in slot 1
 * and the sell count in slot 2. LoadRowData binds a new item to its row and accepts it only when
 * the row exists and has at least the three entries that GetCols reports.
 */
using Galletro.Client.Core;

public struct CommerceRecordItem
{
    public RecordItem Values;

    /// <summary>
    /// The setters write straight into the attached row list, so a change is visible through that
    /// list.
    /// </summary>
    public string itemId
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 0, string.Empty); }
        set { Galletro.Client.Core.Util.VarListHelper.SetString(Values.m_pValues, 0, value); }
    }

    public int buyCount
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 1, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }
    public int sellCount
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 2, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }
}

public sealed class CommerceRecordData : RecordData<string, CommerceRecordItem>
{
    public override int GetCols()
    {
        return 3;
    }

    public override string GetKey(GameTable table, int nRow)
    {
        string key = string.Empty;
        table.GetString(nRow, 0, ref key);
        return key;
    }

    public override bool LoadRowData(ref CommerceRecordItem item, GameTable table, int nRow)
    {
        item = new CommerceRecordItem();

        Galletro.Client.Core.Util.VarList vList = table.GetRow(nRow);
        item.Values.Attach(vList);

        return vList != null && !(vList.GetCount() < GetCols());
    }
}
