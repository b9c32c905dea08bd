/*
 * Keeps the equipped fashion for each type, keyed by the integer type in column 0, with each item
 * attached to its row's VarList. GetInfoByType returns the item for a FashionType, or a default
 * item with no attached row when that type has no entry.
 */
using UnityEngine;
using Galletro.Client.Core;

public class FashionRecordData : RecordData<int, FashionRecordItem> {
    public FashionRecordData() {
    }

    public override int GetCols() {
        return FashionRecordItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow) {
        var ret = 0;
        table.GetInt(nRow, 0, ref ret);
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
    /// 根据类型获取时装信息
    /// </summary>
    /// <param name="type">Type.</param>
    public FashionRecordItem GetInfoByType(FashionType type)
    {
        FashionRecordItem item;
        // The enum is cast to its integer value to match the column 0 key.
        if (datas.TryGetValue((int)type,out item))
        {
            return item;
        }
        return default(FashionRecordItem);
    }
}
