/*
 * Tracks free-award rows keyed by the integer in column 0. FreeAwardChange fires with no arguments
 * whenever a row is added or a value changes. Lookups return null for a missing key, and
 * GetRecordItems copies every stored item into a new array.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;

public class FreeAwardRecordItem {
    /// <summary>
    /// 用于和客户端数据统一
    /// </summary>
    public RecordItem Values;
    public FreeAwardRecordItem() {
    }

    public int key {
        get {
            return 0;
        }
    }

    public int state {
        get {
            return 0;
        }
    }
    public static int GetFieldCount() {
        return 2;
    }
}

public class FreeAwardRecordData : RecordData<int, FreeAwardRecordItem> {
    /// <summary>
    /// Listeners are called without arguments and must query the data themselves; row removals do
    /// not fire it.
    /// </summary>
    public UserDelegate FreeAwardChange = new UserDelegate();
    public FreeAwardRecordData() {
    }

    public override int GetCols() {
        return FreeAwardRecordItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow) {
        var ret = 0;
        table.GetInt(nRow, 0, ref ret);
        return ret;
    }

    public override bool LoadRowData(ref FreeAwardRecordItem item, GameTable table, int nRow) {
        item = new FreeAwardRecordItem();

        return false;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordNewRow(obj, table, nRow);
        FreeAwardChange.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        FreeAwardChange.ExecuteCalls();

    }
    /// <summary>
    /// 获取免费奖励情况
    /// </summary>
    /// <param name="key">key</param>
    public FreeAwardRecordItem GetRecordItem(int key)
    {
        FreeAwardRecordItem item;
        if (datas.TryGetValue(key,out item))
        {
            return item;
        }
        return null;
    }
    /// <summary>
    /// 获取免费奖励集合
    /// </summary>
    public FreeAwardRecordItem[] GetRecordItems()
    {
        // The array is a snapshot, so later changes to datas do not alter it. The items themselves
        // are shared references, since FreeAwardRecordItem is a class.
        return new List<FreeAwardRecordItem>(datas.Values).ToArray();
    }

}
