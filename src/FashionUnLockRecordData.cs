/*
 * Records which fashions the player has unlocked, keyed by the string id in column 1, and shares
 * FashionRecordItem with FashionRecordData. CheckFashionActive answers ownership by key presence
 * alone. GetInfoByType looks up by id and returns a default item when the id is absent.
 */
using UnityEngine;
using Galletro.Client.Core;

/// <summary>
/// Unlocked fashion keyed by the fashion id read from column 1.
/// </summary>
public class FashionUnLockRecordData : RecordData<string, FashionRecordItem> {
    public FashionUnLockRecordData() {
    }

    public override int GetCols() {
        return FashionRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow) {
        var ret = string.Empty;
        table.GetString(nRow, 1, ref ret);
        return ret;
    }

    public override bool LoadRowData(ref FashionRecordItem item, GameTable table, int nRow) {
        item = new FashionRecordItem();
        var ptr = table.GetRow(nRow);
        item.Values.Attach(ptr);
        if (ptr == null || ptr.GetCount() < GetCols()) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否已经获取此时装
    /// </summary>
    public bool CheckFashionActive(string id)
    {
        // Presence of the key is the only test; the item's contents are not examined.
        return datas.ContainsKey(id);
    }
    /// <summary>
    /// 按ID获取时装信息
    /// </summary>
    public FashionRecordItem GetInfoByType(string id)
    {
        FashionRecordItem item;
        if (datas.TryGetValue(id, out item))
        {
            return item;
        }
        return default(FashionRecordItem);
    }
}
