/*
 * Holds a server record of nearby teams keyed by the string in column 0, exposing each row through
 * a TeamNearByRecordItem with nine read-write properties. Any change to the record fires one
 * no-argument callback list after base has handled it, whether a row is added, removed or changed
 * or the whole table is cleared. Listeners learn nothing about what changed, so they re-read the
 * record. Register and unregister ignore null callbacks.
 */
using UnityEngine;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
public struct TeamNearByRecordItem
{
    public RecordItem Values;
    /// <summary>
    /// Each setter writes into the attached VarList at the same index its getter reads.
    /// </summary>
    public int teamID { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 0, value); } }//组队id
    public string name { get { return VarListHelper.GetString(Values.m_pValues, 1, string.Empty); } set { VarListHelper.SetString(Values.m_pValues, 1, value); } }//队长名字
    public int level { get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 2, value); } }
    public int nation { get { return VarListHelper.GetInt32(Values.m_pValues, 3, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 3, value); } }//队长国家
    public int job { get { return VarListHelper.GetInt32(Values.m_pValues, 4, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 4, value); } }//队伍职业
    public int sex { get { return VarListHelper.GetInt32(Values.m_pValues, 5, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 5, value); } }//队伍性别
    public int power { get { return VarListHelper.GetInt32(Values.m_pValues, 6, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 6, value); } }
    public int teamTarget { get { return VarListHelper.GetInt32(Values.m_pValues, 7, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 7, value); } }
    public int memNum { get { return VarListHelper.GetInt32(Values.m_pValues, 8, 0); } set { VarListHelper.SetInt32(Values.m_pValues, 8, value); } }


    public static int GetFieldCount()
    { return 9; } //数据列个数
}


/// <summary>
///  附近队伍record管理器
/// </summary>
public class TeamNearByRecord : RecordData<string, TeamNearByRecordItem>
{
    /// <summary>
    /// One list serves all four hooks, so a listener cannot tell an add from a remove, change or
    /// clear.
    /// </summary>
    private UserDelegate nearTeamCallBack = new UserDelegate();

    public TeamNearByRecord()
    {

    }
    /// <summary>
    /// A null callback is ignored; anything else is appended to the shared list.
    /// </summary>
    public void RegistNearTeamCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            nearTeamCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistNearTeamCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            nearTeamCallBack.RemoveCalls(callBack);
        }
    }

    #region 重载

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        // Called before the callbacks, so listeners that re-read the record see the new row.
        base.OnRecordNewRow(obj, table, nRow);

        nearTeamCallBack.ExecuteCalls();

    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // Uses the same base-then-notify order as the add hook.
        base.OnRecordRemovRow(obj, table, nRow);

        nearTeamCallBack.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);

        nearTeamCallBack.ExecuteCalls();
    }

    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        // Listeners are told after base has handled the clear, the same as for single-row changes.
        base.OnRecordClear(obj, table);
        nearTeamCallBack.ExecuteCalls();

    }


    #endregion

    /// <summary>
    /// 根据id查找
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public TeamNearByRecordItem QueryMemByName(string id)
    {
        // The argument is the column 0 key. A missing key returns default(TeamNearByRecordItem),
        // not null, so callers must test the item's Values.
        TeamNearByRecordItem result;
        if (datas.TryGetValue(id, out result))
        {
            return result;
        }
        return default(TeamNearByRecordItem);
    }
    public override int GetCols()
    {
        return TeamNearByRecordItem.GetFieldCount();
    }
    public override string GetKey(GameTable table, int nRow)
    {
        // The key is column 0 read as text.
        string teamid = string.Empty;
        table.GetString(nRow, 0, ref teamid);
        return teamid;
    }
    /// <summary>
    /// Accepts a row only when all nine columns are present.
    /// </summary>
    public override bool LoadRowData(ref TeamNearByRecordItem item, GameTable table, int nRow)
    {
        item = new TeamNearByRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols());
    }
}
