/*
 * Keeps a one-column table of scene ids keyed by the integer in column 0; LoadRowData accepts a
 * row only when it exists and has at least one entry.
 */
using Galletro.Client.Core;
public sealed class CGRecordData : RecordData<int, CGRecordData.CGRecordItem>
{
    public override int GetCols()
    {
        return 1;
    }

    public override int GetKey(GameTable table, int nRow)
    {
        int key = 0;
        table.GetInt(nRow, 0, ref key);
        return key;
    }

    public override bool LoadRowData(ref CGRecordItem item, GameTable table, int nRow)
    {
        item = new CGRecordItem();

        Galletro.Client.Core.Util.VarList vList = table.GetRow(nRow);
        item.Values.Attach(vList);

        return vList != null && !(vList.GetCount() < GetCols());
    }

    public struct CGRecordItem
    {
        public RecordItem Values;

        public int sceneId
        {
            // Unlike the other row readers in these files, this one falls back to -1 rather than
            // 0.
            get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 0, -1); }
            set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 0, value); }
        }
    }
}
