/*
 * Mirrors the team request table: nine columns per row, keyed by the name in column 1. A new row
 * sends the loaded item to the change callbacks. A removed row sends them null and then runs the
 * remove callbacks. A clear runs both callback sets with no arguments, so change listeners must
 * handle an item, null, or nothing. GetRequestListByType filters the loaded requests by their type
 * column.
 */
using System.Collections.Generic;
using System.Linq;

public struct TeamRequestRecordItem
{
    public RecordItem Values;

    public int index
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 0); }
    }

    public string name
    {
        // Column 1 is read as a wide string here, while GetKey reads the same column with
        // GetString.
        get { return Galletro.Client.Core.Util.VarListHelper.GetWideStr(Values.m_pValues, 1); }

    }

    public int type
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 2); }
    }

    public int time
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 3); }
    }

    public int state
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 4); }
    }

    public int job
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 5); }
    }

    public int power
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 6); }
    }

    public int sex
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 7); }
    }
    public int level
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 8); }
    }

    public static int GetFieldCount()
    {
        return 9;
    }
}

public class TeamRequestRecordData : RecordData<string, TeamRequestRecordItem>
{
    private Galletro.Client.Core.UserDelegate RequestChangeCallBack = new Galletro.Client.Core.UserDelegate();
    private Galletro.Client.Core.UserDelegate RequestRemoveCallBack = new Galletro.Client.Core.UserDelegate();
    public TeamRequestRecordData()
    {

    }

    /// <summary>
    /// Removes from the change delegate, the one fired on new rows, removals and clears.
    /// </summary>
    public void UnRegistAddMemberCallBack(Galletro.Client.Core.UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            RequestChangeCallBack.RemoveCalls(callBack);
        }
    }

    public void RegistRemoveCallBack(Galletro.Client.Core.UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            RequestRemoveCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistRemoveCallBack(Galletro.Client.Core.UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            RequestRemoveCallBack.RemoveCalls(callBack);
        }
    }

    public override void OnRecordNewRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);

        TeamRequestRecordItem atm;
        // The change callbacks run only if the base handling stored the row under its name key; a
        // row refused by LoadRowData fires nothing.
        if (this.datas.TryGetValue(GetKey(table, nRow), out atm))
        {
            RequestChangeCallBack.ExecuteCalls(atm);
        }
    }

    public override void OnRecordRemovRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
    {
        base.OnRecordRemovRow(obj, table, nRow);

        // The change callbacks get null here because the removed row's item is no longer looked
        // up.
        this.RequestChangeCallBack.ExecuteCalls(null);
        this.RequestRemoveCallBack.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }

    public override void OnRecordClear(CGameObject obj, Galletro.Client.Core.GameTable table)
    {
        base.OnRecordClear(obj, table);
        RequestChangeCallBack.ExecuteCalls();
        RequestRemoveCallBack.ExecuteCalls();
    }

    /// <summary>
    /// Walks every loaded request and keeps those whose type column equals the argument, in
    /// dictionary order.
    /// </summary>
    public List<TeamRequestRecordItem> GetRequestListByType(int type)
    {
        List<TeamRequestRecordItem> getAllList = datas.Values.ToList();
        List<TeamRequestRecordItem> getList = new List<TeamRequestRecordItem>();
        foreach (KeyValuePair<string, TeamRequestRecordItem> pair in datas)
        {
            if (pair.Value.type == type)
            {
                getList.Add(pair.Value);
            }
        }
        return getList;
    }

    /// <summary>
    /// An unknown name gives a default item with no row attached.
    /// </summary>
    public TeamRequestRecordItem QueryMemByName(string name)
    {
        TeamRequestRecordItem memInfo = new TeamRequestRecordItem();
        if (this.datas.TryGetValue(name, out memInfo))
        {
            return memInfo;
        }
        return memInfo;
    }

    #region 重写table方法
    public override int GetCols()
    {
        return TeamRequestRecordItem.GetFieldCount();
    }

    /// <summary>
    /// The key is the name in column 1, so two requests with the same name share one key.
    /// </summary>
    public override string GetKey(Galletro.Client.Core.GameTable table, int nRow)
    {
        string key = string.Empty;
        table.GetString(nRow, 1, ref key);
        return key;
    }

    public override bool LoadRowData(ref TeamRequestRecordItem item, Galletro.Client.Core.GameTable table, int nRow)
    {
        item = new TeamRequestRecordItem();
        Galletro.Client.Core.Util.VarList readRow = table.GetRow(nRow);
        item.Values.Attach(readRow);

        if (readRow == null || readRow.GetCount() < this.GetCols())
        {

            return false;
        }
        return true;
    }
    #endregion
}
