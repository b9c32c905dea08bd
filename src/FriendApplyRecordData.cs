/*
 * Holds pending friend applications keyed by the applicant string in column 0. It fills a
 * FriendRecordItem from columns 0 to 8 through its own private ReadItemData. Every add, remove and
 * value change fires FriendApplyRecordChange with no arguments, so listeners must re-read whatever
 * they need from the table.
 */
using UnityEngine;
using Galletro.Client.Core;

public sealed class FriendApplyRecordData : RecordData<string, FriendRecordItem> {

    public UserDelegate FriendApplyRecordChange = new UserDelegate();

    public FriendApplyRecordData() {
    }

    public override int GetCols() {
        return 9;
    }

    public override string GetKey(GameTable table, int nRow) {
        // Column 0, the applicant id, is the key.
        string key = string.Empty;
        table.GetString(nRow, 0, ref key);
        return key;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordNewRow(obj, table, nRow);
        FriendApplyRecordChange.ExecuteCalls();
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordRemovRow(obj, table, nRow);
        FriendApplyRecordChange.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        FriendApplyRecordChange.ExecuteCalls();
    }

    public override bool LoadRowData(ref FriendRecordItem item, GameTable table, int nRow) {
        item = new FriendRecordItem();
        // Reads all nine columns and ignores the per-column results, so the row is accepted even
        // if some reads fail.
        for (int i = 0; i < GetCols(); ++i) {
            ReadItemData(item, table, nRow, i);
        }

        return true;
    }

    /// <summary>
    /// Column 3 (country) and column 8 are skipped and return false, leaving those fields at their
    /// defaults.
    /// </summary>
    private bool ReadItemData(FriendRecordItem row, GameTable table, int nRow, int nCol) {
        bool bSuccess = false;
        switch (nCol) {
                
            case 0:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.id);
                break;
            case 1:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.name);
                break;
            case 2:
                bSuccess = table.GetInt(nRow, nCol, ref row.level);
                break;
            case 3:
                //忽略国家
                break;
            case 4:
                bSuccess = table.GetInt(nRow, nCol, ref row.job);
                break;
            case 5:
                bSuccess = table.GetInt(nRow, nCol, ref row.sex);
                break;
            case 6:
                bSuccess = table.GetInt(nRow, nCol, ref row.power);
                break;
            case 7:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.guildname);
                break;
            case 8:
                break;
        }
        return bSuccess;
    }
}
