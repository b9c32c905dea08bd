/*
 * Records unlocked game functions as single-column rows, keyed by the integer in column 0, which
 * is also the item's value. Contains answers whether a given ID is unlocked by scanning the stored
 * values.
 */
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;




public struct FunctionUnLockRecordItem {
    public RecordItem Values;

    /// <summary>
    /// 功能开启
    /// </summary>
    public int value {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }

    /// <summary>
    /// 获取字段数量
    /// </summary>
    public static int GetFieldCount() {
        return 1;
    }
}

public sealed class FunctionUnLockRecordData : RecordData<int, FunctionUnLockRecordItem> {
    public FunctionUnLockRecordData() {
    }

    public override int GetCols() {
        return FunctionUnLockRecordItem.GetFieldCount();
    }


    public override int GetKey(GameTable table, int nRow) {
        int ret = 0;
        table.GetInt(nRow, 0, ref ret);
        return ret;
    }

    public override bool LoadRowData(ref FunctionUnLockRecordItem item, GameTable table, int nRow) {
        item = new FunctionUnLockRecordItem();
        VarList pDatas = table.GetRow(nRow);
        item.Values.Attach(pDatas);
        // Fails on a missing row or on one shorter than the single required column.
        return pDatas != null && !(pDatas.GetCount() < GetCols());
    }

    public bool Contains(int guide)
    {
        var allDatas = datas.Values.ToList();
        // Returns early for an empty table; the loop below would also return false.
        if (allDatas.Count == 0)
        {
            return false;
        }
        int length = allDatas.Count;
        for (int i = 0; i < length; ++i)
        {
            // Compares each stored value with the requested ID, and the first match returns true.
            if(allDatas[i].value == guide)
            {
                return true;
            }
        }

        return false;
    }
}
