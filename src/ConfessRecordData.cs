/*
 * Mirrors a server table of confession rows keyed by the string in column 0. Each add, remove or
 * value change is announced to subscribers of confessRecordChange with a RecordMode and the
 * affected item. Row items attach the table's VarList for their row, and GetConfesserById is a
 * plain key lookup.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public sealed class ConfessRecordData : RecordData<string, ConfessRecordItem> {

    /// <summary>
    /// Listeners get two arguments: the RecordMode (ADD, REMOVE or UPDATE) and the
    /// ConfessRecordItem involved.
    /// </summary>
    public UserDelegate confessRecordChange = new UserDelegate();

    public ConfessRecordData() {
    }

    public override int GetCols() {
        return ConfessRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow) {
        string key = string.Empty;
        table.GetString(nRow, 0, ref key);
        return key;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordNewRow(obj, table, nRow);
        // Looked up after the base handler, so it sees whatever the base stored for the new row.
        var tempItem = GetValue(GetKey(table, nRow));
        confessRecordChange.ExecuteCalls(RecordMode.ADD,tempItem);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow) {
        // Fetched before the base handler runs, so listeners receive the item as it stood before
        // removal.
        var tempItem = GetValue(GetKey(table, nRow));
        base.OnRecordRemovRow(obj, table, nRow);
        confessRecordChange.ExecuteCalls(RecordMode.REMOVE,tempItem);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        var tempItem = GetValue(GetKey(table, nRow));
        confessRecordChange.ExecuteCalls(RecordMode.UPDATE, tempItem);

    }

    public override bool LoadRowData(ref ConfessRecordItem item, GameTable table, int nRow) {
        item = new ConfessRecordItem();
        VarList ptr = table.GetRow(nRow);
        item.Values.Attach(ptr);
        // The VarList is attached before this check, so a rejected row still leaves item pointing
        // at it. False means there is no row, or it has fewer than GetFieldCount columns.
        if (ptr == null || ptr.GetCount() < GetCols()) {
            return false;
        }
        return true;
    }

    public ConfessRecordItem GetConfesserById(string playerId)
    {
        return GetValue(playerId);
    }
}
