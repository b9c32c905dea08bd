/*
 * Defines the shared friend row object and the base table class from which the friend, enemy and
 * blacklist tables derive. FriendRecordItem is a plain class filled column by column, so the
 * instance stored in datas is updated in place. FriendBaseRecordData keys rows by the name in
 * column 1 and builds each item by calling the virtual ReadItemData for every column below
 * GetCols. On a value change it re-reads only that column and then notifies listeners.
 */
using Galletro.Client.Core;

public class FriendRecordItem {
    public string id;
    public string name = string.Empty;
    public int level = 0;
    public int country = 0;
    public int job = 0;
    public int sex = 0;
    public int power = 0;
    public int type = 0;

    public string guildname = string.Empty;
    /// <summary>在线状态</summary>
    public int online = 0;
    /// <summary>
    /// Read from column 9 by FriendRecordData; layouts that do not read it leave it at 0.
    /// </summary>
    public long lastTime = 0;

    /// <summary>最后一次真爱的时间</summary>
    public long sowrnAisTime = 0;
    public int intimacyLevel = 0;
    public int intimacyExp = 0;

    public int sumFlower = 0;

    public int weekFlower = 0;

    public int sendFlower = 0;

    public int receiveFlower = 0;

    public int teamID = 0;

    /// <summary>对方和自己的关系状态 0没有关系，1师徒，2夫妻 , 3  师徒 + 夫妻,4 对方是学员</summary>
    public int relation = 0;
    /// <summary>称谓</summary>
    public string appellation;
    /// <summary>仇视值</summary>
    public int hatred = 0;
    /// <summary>时间</summary>
    public long time = 0;



    public FriendRecordItem() {
    }
}

public class FriendBaseRecordData : RecordData<string, FriendRecordItem> {
    /// <summary>
    /// Fired without arguments after every add, remove and value change.
    /// </summary>
    public UserDelegate FriendRecordchange = new UserDelegate();
    /// <summary>
    /// Fired with the updated FriendRecordItem when column 8 changes. In FriendRecordData that
    /// column is the online flag; in this base layout it is teamID.
    /// </summary>
    public UserDelegate OnlineChange = new UserDelegate();
    public FriendBaseRecordData() {
    }

    public override int GetCols() {
        return 9;
    }

    public override string GetKey(GameTable table, int nRow) {
        string key = string.Empty;
        // Column 1 is the name, so the table is keyed by player name rather than id.
        table.GetWideStr(nRow, 1, ref key);
        return key;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordNewRow(obj, table, nRow);
        FriendRecordchange.ExecuteCalls();
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordRemovRow(obj, table, nRow);
        FriendRecordchange.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // The stored item is a reference, so ReadItemData writes the changed column straight into
        // it. Nothing is read if the key is not stored.
        FriendRecordItem fri = null;
        //更新数据项.
        if (this.datas.TryGetValue(GetKey(table, nRow), out fri)) {
            ReadItemData(fri, table, nRow, nCol);
        }
        if (nCol == 8) {
            // GetValue looks up the same key again and passes the refreshed item.
            OnlineChange.ExecuteCalls(GetValue(GetKey(table, nRow)));
        }
        FriendRecordchange.ExecuteCalls();
    }

    public override bool LoadRowData(ref FriendRecordItem item, GameTable table, int nRow) {
        item = new FriendRecordItem();
        // Per-column success is ignored and true is always returned, so a row is stored even if
        // some reads fail.
        for (int i = 0; i < GetCols(); ++i) {
            ReadItemData(item, table, nRow, i);
        }

        return true;
    }

    /// <summary>
    /// Overridden by subclasses to match their column layouts. The default maps columns 0 to 8 and
    /// returns false for any other column.
    /// </summary>
    protected virtual bool ReadItemData(FriendRecordItem row, GameTable table, int nRow, int nCol) {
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
                bSuccess = table.GetInt(nRow, nCol, ref row.country);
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
                bSuccess = table.GetInt(nRow, nCol, ref row.teamID);
                break;
        }
        return bSuccess;
    }

}
