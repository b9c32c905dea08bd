/*
 * Tracks partner rows keyed by the string id in column 0. Every add, remove or value change clears
 * datas and rebuilds it from the whole table through ReloadData, and only then sends a callback
 * with the mode and the item read from the changed row. CheckPartnerInArray and CheckHasEmptySlot
 * answer membership and capacity from the rebuilt datas.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class PartnerArrayRecordData : RecordData<string, PartnerBaseRecordItem>
{
    public PartnerArrayRecordData()
    {

    }

    public override int GetCols()
    {
        return PartnerBaseRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow)
    {
        string id = string.Empty;
        table.GetString(nRow, 0, ref id);
        return id;
    }

    public override bool LoadRowData(ref PartnerBaseRecordItem item, GameTable table, int nRow)
    {
        item = new PartnerBaseRecordItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        ReloadData(obj, table, nRow, true);
        PartnerBaseRecordItem item = null;
        if (this.LoadRowData(ref item, table, nRow))
        {
            this.SendCallBack(RecordMode.ADD, item.id, item);
        }
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // The rebuild leaves out the row at nRow, so datas no longer holds the removed partner,
        // while the callback item is still read from that table row.
        ReloadData(obj, table, nRow, false);
        PartnerBaseRecordItem item = null;
        if (this.LoadRowData(ref item, table, nRow))
        {
            this.SendCallBack(RecordMode.REMOVE, item.id, item);
        }
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        ReloadData(obj, table, nRow, true);
        PartnerBaseRecordItem item = null;
        if (this.LoadRowData(ref item, table, nRow))
        {
            this.SendCallBack(RecordMode.UPDATE, item.id, item);
        }
    }

    /// <summary>
    /// Clears datas and reloads every row; rows failing LoadRowData are skipped, and for a
    /// duplicate key the first row is kept. When bAdd is false, the row at nRow is also skipped.
    /// Example: three rows with nRow 1 keep rows 0 and 2.
    /// </summary>
    void ReloadData(CGameObject obj, GameTable table, int nRow, bool bAdd)
    {
        datas.Clear();
        int tableRowCount = table.GetRowCount();

        if (bAdd)
        {
            for (int i = 0; i < tableRowCount; ++i)
            {
                PartnerBaseRecordItem item = null;
                if (!this.LoadRowData(ref item, table, i))
                {
                    continue;
                }

                string key = this.GetKey(table, i);
                if (!this.datas.ContainsKey(key))
                {
                    this.datas.Add(key, item);
                }
            }
        }
        else
        {
            for (int i = 0; i < tableRowCount; ++i)
            {
                PartnerBaseRecordItem item = null;
                if (!this.LoadRowData(ref item, table, i))
                {
                    continue;
                }

                string key = this.GetKey(table, i);
                if ((!this.datas.ContainsKey(key)) && (i != nRow))
                {
                    this.datas.Add(key, item);
                }
            }
        }
    }

    /// <summary>
    /// Linear scan over values comparing each item's id from column 0.
    /// </summary>
    public bool CheckPartnerInArray(string partnerID)
    {
        foreach (var item in this.datas)
        {
            if (item.Value.id == partnerID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True while the number of partners in datas is below the "PartnerArrayMaxCount" config value.
    /// </summary>
    public bool CheckHasEmptySlot()
    {
        return this.datas.Count < GameConfigManager.GetIntVal("PartnerArrayMaxCount");
    }
}
