/*
 * Holds the player's team roster as a server record keyed by member name from column 1, and passes
 * row events out to listeners. Each row becomes a TeamMemeberRecordItem reading 23 columns of the
 * attached VarList. Listeners register and unregister through paired methods; each adds to or
 * removes from one UserDelegate list and ignores null callbacks. The hooks decide which lists
 * fire: add and remove fire membership lists, a value change fires the HP and general lists for
 * every member but the position and fight-state lists only for the leader, and a clear fires its
 * own list. Query helpers find members by name, locate the leader by teamDuty 1, sum battle power
 * and measure distance to the leader.
 */
using UnityEngine;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using Galletro.Client.DataStructs;

/// <summary>
/// A class, so QueryMemByName and GetTeamLeader can return null when nothing matches.
/// </summary>
public class TeamMemeberRecordItem
{
    public RecordItem Values;
    public string uid { get { return VarListHelper.GetString(Values.m_pValues, 0, string.Empty); } }//队友ID
    public string memName { get { return VarListHelper.GetString(Values.m_pValues, 1, string.Empty); } }//队友名字
    public int level { get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0); } }//队友等级
    public int country { get { return VarListHelper.GetInt32(Values.m_pValues, 3, 0); } }//队友国家
    public int job { get { return VarListHelper.GetInt32(Values.m_pValues, 4, 0); } }//队友职业
    public int sex { get { return VarListHelper.GetInt32(Values.m_pValues, 5, 0); } }//队友性别
    public int battleAbility { get { return VarListHelper.GetInt32(Values.m_pValues, 6, 0); } }//战力
    public long preOffLineTime { get { return VarListHelper.GetInt64(Values.m_pValues, 7, 0); } }//下线时间，最近在线时间
    public int teamDuty { get { return VarListHelper.GetInt32(Values.m_pValues, 8, 0); } }//队伍职务 0:队员 1:队伍
    public string headIconPhoto { get { return VarListHelper.GetString(Values.m_pValues, 9, string.Empty); } }//头像
    public int roleSceneId { get { return VarListHelper.GetInt32(Values.m_pValues, 10, 0); } }//该玩家所在的地图

    public string buffer { get { return VarListHelper.GetString(Values.m_pValues, 11, string.Empty); } }//组队状态

    public int curHp { get { return VarListHelper.GetInt32(Values.m_pValues, 12, 0); } }//队友当前血量
    public string guildName { get { return VarListHelper.GetString(Values.m_pValues, 13, string.Empty); } }
    public int maxHp { get { return VarListHelper.GetInt32(Values.m_pValues, 14, 0); } }//队友最大元气

    //队伍数据来源于 TeamNotify、MemberZone和 Unit（队伍中 玩家自己的属性）相关的协议
    //初始状态下，由drMemberZone初始化 ；每次值变化时，由服务器通过drMemberZone广播 值 ；
    public int followState { get { return VarListHelper.GetInt32(Values.m_pValues, 15, 0); } }//成员的追随状态 1未追随  2追随
    public int ready { get { return VarListHelper.GetInt32(Values.m_pValues, 16, 0); } }//成员的状态值（ 1 已集合 2 未集合）
    public int zoneID { get { return VarListHelper.GetInt32(Values.m_pValues, 17, 0); } }//成员的当前zoneID  zoneID = combinezoneid * 65536 + sceneid
    public int online { get { return VarListHelper.GetInt32(Values.m_pValues, 18, 0); } }//0 表示用户离线 1  表示用户在线
    /// <summary>
    /// The coordinates are read as 32-bit integers and exposed as float. GetDisBetweenLeader treats
    /// posX and posY as the ground-plane pair.
    /// </summary>
    public float posX { get { return VarListHelper.GetInt32(Values.m_pValues, 19, 1000); } }//玩家坐标
    public float posY { get { return VarListHelper.GetInt32(Values.m_pValues, 20, 1000); } }//玩家坐标
    public int kick { get { return VarListHelper.GetInt32(Values.m_pValues, 21, 0); } }//申请 0 集合 是否被踢 被踢自动退出组队
    public int fightState { get { return VarListHelper.GetInt32(Values.m_pValues, 22, 0); } }//成员的战斗状态 1 非战斗 2 战斗

    public static int GetFieldCount()
    { return 23; }
}

/// <summary>
///  队友record管理器
/// </summary>
public class TeamMemberRecord : RecordData<string, TeamMemeberRecordItem>
{
    /// <summary>
    /// Fires with the added member after its row is added.
    /// </summary>
    private UserDelegate MemberAddCallBack = new UserDelegate();
    /// <summary>
    /// Fires with no argument on both adds and removes, for listeners that rebuild the whole list.
    /// </summary>
    private UserDelegate MemberAdd_RemoveCallBack = new UserDelegate();
    /// <summary>
    /// Fires with the member before its row is handed to base for removal.
    /// </summary>
    private UserDelegate MemberRemoveCallBack = new UserDelegate();
    /// <summary>
    /// Fires with the member on every value change, whatever column changed.
    /// </summary>
    private UserDelegate MemberHpChangeCallBack = new UserDelegate();
    /// <summary>
    /// Fires only for the leader's row, and only when column 10, 19 or 20 changes.
    /// </summary>
    private UserDelegate MemberPosChanged = new UserDelegate();
    /// <summary>
    /// Fires with the member on every value change, right after the HP list.
    /// </summary>
    private UserDelegate MemberChangeDelegate = new UserDelegate();
    /// <summary>
    /// Fires with the member's name on both add and remove.
    /// </summary>
    private UserDelegate MemberHeadNameChange = new UserDelegate();
    /// <summary>
    /// Fires with no argument after base has handled a clear of the whole record.
    /// </summary>
    private UserDelegate teamRecordClear = new UserDelegate();

    /// <summary>
    /// Fires only for the leader's row, and only when column 22 changes.
    /// </summary>
    private UserDelegate teamLeaderFightState = new UserDelegate();

    public TeamMemberRecord()
    {
    }

    /// <summary>
    /// Every register and unregister pair below follows this pattern. A null callback is ignored;
    /// anything else is appended to, or removed from, that pair's own list.
    /// </summary>
    public void RegistTeamLeaderFightStateCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            teamLeaderFightState.AppendCalls(callBack);
        }
    }
    public void UnRegistTeamLeaderFightStateCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            teamLeaderFightState.RemoveCalls(callBack);
        }
    }
    public void RegistTeamRecordClearCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            teamRecordClear.AppendCalls(callBack);
        }
    }
    public void UnRegistTeamRecordClearCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            teamRecordClear.RemoveCalls(callBack);
        }
    }
    public void RegistMemberAdd_RemoveCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberAdd_RemoveCallBack.AppendCalls(callBack);
        }
    }
    public void UnMemberAdd_RemoveCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberAdd_RemoveCallBack.RemoveCalls(callBack);
        }
    }
    public void RegistMemberHeadNameChangeCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberHeadNameChange.AppendCalls(callBack);
        }
    }
    public void UnMemberHeadNameChangeCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberHeadNameChange.RemoveCalls(callBack);
        }
    }
    public void RegistMemberChangeDelegateCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberChangeDelegate.AppendCalls(callBack);
        }
    }
    public void UnRegistMemberChangeDelegateCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberChangeDelegate.RemoveCalls(callBack);
        }
    }
    public void RegistMemberPosChangedCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberPosChanged.AppendCalls(callBack);
        }
    }
    public void UnRegistMemberPosChangedCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberPosChanged.RemoveCalls(callBack);
        }
    }
    public void RegistAddMemberCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberAddCallBack.AppendCalls(callBack);
        }
    }
    public void UnRegistAddMemberCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberAddCallBack.RemoveCalls(callBack);
        }
    }

    public void RegistRemoveMemberCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberRemoveCallBack.AppendCalls(callBack);
        }
    }
    public void UnRegistRemoveMemberCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberRemoveCallBack.RemoveCalls(callBack);
        }
    }

    public void RegistMemberHPChangedCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberHpChangeCallBack.AppendCalls(callBack);
        }
    }
    public void UnRegistMemberHPChangedCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            MemberHpChangeCallBack.RemoveCalls(callBack);
        }
    }


    #region 重载
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        // Base runs first so that QueryMemByName finds the new row. Listeners then fire in a fixed
        // order: the no-argument add/remove list, the add list with the item, then the name list.
        base.OnRecordNewRow(obj, table, nRow);
        var item = QueryMemByName(GetKey(table, nRow));
        if (item != null)
        {
            MemberAdd_RemoveCallBack.ExecuteCalls();
            MemberAddCallBack.ExecuteCalls(item);
            MemberHeadNameChange.ExecuteCalls(item.memName);
        }
    }
    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        base.OnRecordClear(obj, table);
        teamRecordClear.ExecuteCalls();
    }
    public override void OnRecordRemoved(CGameObject obj, string strName)
    {
        base.OnRecordRemoved(obj, strName);
    }
    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // The lookup happens before base handles the removal, so the departing member's data
        // reaches listeners. The no-argument list fires only after base returns.
        var item = QueryMemByName(GetKey(table, nRow));
        if (item != null)
        {
            MemberRemoveCallBack.ExecuteCalls(item);
            MemberHeadNameChange.ExecuteCalls(item.memName);
        }
        base.OnRecordRemovRow(obj, table, nRow);
        MemberAdd_RemoveCallBack.ExecuteCalls();
    }
    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        TeamMemeberRecordItem item;
        // Only members already stored are reported; a key with no stored row fires nothing.
        if (datas.TryGetValue(GetKey(table, nRow), out item))
        {
            MemberHpChangeCallBack.ExecuteCalls(item);
            MemberChangeDelegate.ExecuteCalls(item);
            // Rows whose teamDuty is not 1 stop here, so the position and fight-state lists fire
            // for the leader only.
            if (item.teamDuty != 1) return; //成员位置只发给队长
            // Column 10 is roleSceneId, and columns 19 and 20 are posX and posY, matching the
            // item's accessors.
            if (nCol == 19 || nCol == 20 || nCol == 10)//队长坐标、dr改变
            {
                MemberPosChanged.ExecuteCalls(item);
            }

            if (nCol == 22)
            {
                teamLeaderFightState.ExecuteCalls(item);
            }
        }
    }

    #endregion
    /// <summary>
    /// 根据名字查找
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public TeamMemeberRecordItem QueryMemByName(string name)
    {
        TeamMemeberRecordItem result;
        // The name is the column 1 key. No match returns null rather than a default item.
        if (datas.TryGetValue(name, out result))
        {
            return result;
        }
        return null;
    }


    /// <summary>
    /// 获取队长
    /// </summary>
    /// <returns></returns>
    public TeamMemeberRecordItem GetTeamLeader()
    {
        // If several rows had teamDuty 1, the first one enumerated wins; if none does, the result
        // is null.
        var iter = datas.GetEnumerator();
        while (iter.MoveNext())
        {
            if (iter.Current.Value.teamDuty == 1)
                return iter.Current.Value;
        }
        return null;
    }
    /// <summary>
    /// 队长离自己距离
    /// </summary>
    /// <returns></returns>
    public float GetDisBetweenLeader()
    {
        TeamMemeberRecordItem leaderItem = GetTeamLeader();
        if (leaderItem != null)
        {
            // The player's x and z are compared with the leader's posX and posY, so height is
            // ignored. For example, a player at x 3, z 4 and a leader at 0, 0 give 5. With no
            // leader the result is 0.
            return Vector3.Distance(new Vector3(ObjectManager.mRole.Position.x, 0, ObjectManager.mRole.Position.z), new Vector3(leaderItem.posX, 0, leaderItem.posY));
        }
        return 0;
    }
    /// <summary>
    /// 小队整体战力
    /// </summary>
    /// <returns></returns>
    public int GetTeamTotalPower()
    {
        // An empty roster gives 0.
        int power = 0;
        var iter = datas.GetEnumerator();
        while (iter.MoveNext())
        {
            power += iter.Current.Value.battleAbility;
        }
        return power;
    }


    public override int GetCols()
    {
        return TeamMemeberRecordItem.GetFieldCount();
    }
    /// <summary>
    /// The key is column 1, the member name, not the uid in column 0, so rows are told apart by
    /// name.
    /// </summary>
    public override string GetKey(GameTable table, int nRow)
    {
        string name = string.Empty;
        table.GetString(nRow, 1, ref name);
        return name;
    }
    /// <summary>
    /// Accepts a row only when all 23 columns are present.
    /// </summary>
    public override bool LoadRowData(ref TeamMemeberRecordItem item, GameTable table, int nRow)
    {
        item = new TeamMemeberRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols());
    }
}
