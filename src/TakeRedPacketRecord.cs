/*
 * Keeps the set of red packet uids the player has already taken, keyed by the string in column 0.
 * Each row is a one-column TakeRedPacketRecordItem. CheckTakeRP answers whether a given uid is
 * present.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;


public struct TakeRedPacketRecordItem
{//领取红包的数据
    public RecordItem Values;
    public string uid { get { return VarListHelper.GetString(Values.m_pValues, 0, string.Empty); } }//红包的uid   

    public static int GetFieldCount()
    {
        return 1;
    }
}
//领取红包记录    每次切换场景增加 否则太大
public class TakeRedPacketRecord : RecordData<string, TakeRedPacketRecordItem>
{
    public TakeRedPacketRecord()
    {

    }

    public override int GetCols()
    {
        return TakeRedPacketRecordItem.GetFieldCount();
    }

    /// <summary>
    /// Column 0 holds the uid, so the key and the item's uid are the same string.
    /// </summary>
    public override string GetKey(GameTable table, int nRow)
    {
        string key = string.Empty;
        table.GetString(nRow, 0, ref key);
        return key;//红包的uid
    }

    /// <summary>
    /// Accepts a row only when it exists and has its single column.
    /// </summary>
    public override bool LoadRowData(ref TakeRedPacketRecordItem item, GameTable table, int nRow)
    {
        item = new TakeRedPacketRecordItem();
        Galletro.Client.Core.Util.VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols());
    }

    /// <summary>
    /// Only the presence of the key counts; the row's contents are not read. For example, after a
    /// row with uid "a1" arrives, CheckTakeRP("a1") is true and any other uid gives false.
    /// </summary>
    public bool CheckTakeRP(string uid)
    {
        if (datas.ContainsKey(uid))
        {//已领取
            return true;

        }
        else
        {//未领取
            return false;
        }
    }
}
