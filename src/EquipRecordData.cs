/*
 * Holds equipment slot rows keyed by the integer slot index in column 0. Each row becomes an
 * EquipRecordItem attached to the row's VarList, and rows shorter than eight columns are rejected.
 */
using UnityEngine;
using Galletro.Client.Core;

public sealed class EquipRecordData : RecordData<int, EquipRecordItem> {
    public EquipRecordData() {
    }

    public override int GetCols() {
        return EquipRecordItem.GetFieldCount();
    }


    public override int GetKey(GameTable table, int nRow) {
        var ret = 0;
        table.GetInt(nRow, 0, ref ret);
        return ret;
    }

    public override bool LoadRowData(ref EquipRecordItem item, GameTable table, int nRow) {
        item = new EquipRecordItem();
        var ptr = table.GetRow(nRow);
        item.Values.Attach(ptr);
        // Requires at least EquipRecordItem.GetFieldCount columns, i.e. 8.
        if (ptr.GetCount() < GetCols()) {
            return false;
        }
        return true;
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        int ret = 0;
        table.GetInt(nRow, nCol, ref ret);
     
    }
}
