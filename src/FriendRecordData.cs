/*
 * Holds the friend list. It extends FriendBaseRecordData with a 20-column layout that adds online
 * state, last time, intimacy, flower counts, team, relation, appellation and the time of the last
 * true-love action. The base loads rows and applies single-column updates through this class's
 * ReadItemData. The base's column 8 check lines up here with the online flag, so online toggles
 * raise OnlineChange. Name and online queries scan every stored item.
 */
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;




public sealed class FriendRecordData : FriendBaseRecordData {
    public FriendRecordData() {
    }

    public override int GetCols() {
        return 20;
    }

    /// <summary>
    /// Each case reads one column into the matching field by type: wide strings, ints, or 64-bit
    /// times for columns 9 and 19.
    /// </summary>
    protected override bool ReadItemData(FriendRecordItem row, GameTable table, int nRow, int nCol) {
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
                bSuccess = table.GetInt(nRow, nCol, ref row.online);
                break;
            case 9:
                bSuccess = table.GetInt64(nRow, nCol, ref row.lastTime);
                break;

            case 10:
                bSuccess = table.GetInt(nRow, nCol, ref row.intimacyLevel);
                break;
            case 11:
                bSuccess = table.GetInt(nRow, nCol, ref row.intimacyExp);
                break;
            case 12:
                bSuccess = table.GetInt(nRow, nCol, ref row.sumFlower);
                break;
            case 13:
                bSuccess = table.GetInt(nRow, nCol, ref row.weekFlower);
                break;
            case 14:
                bSuccess = table.GetInt(nRow, nCol, ref row.sendFlower);
                break;
            case 15:
                bSuccess = table.GetInt(nRow, nCol, ref row.receiveFlower);
                break;
            case 16:
                bSuccess = table.GetInt(nRow, nCol, ref row.teamID);
                break;
            case 17:
                bSuccess = table.GetInt(nRow, nCol, ref row.relation);
                break;
            case 18:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.appellation);
                break;
            case 19:
                bSuccess = table.GetInt64(nRow, nCol, ref row.sowrnAisTime);
                break;
        }
        return bSuccess;
    }

    /// <summary>
    /// 根据玩家名称判断好友中是否存在此玩家
    /// </summary>
    /// <returns><c>true</c>, if name in friend list was ised, <c>false</c> otherwise.</returns>
    /// <param name="name">Name.</param>
    public bool IsInFriendList(string name)
    {
        // Linear scan with an exact, case-sensitive name match; false for an empty list.
        var allDatas = datas.Values.ToList();
        for (int i = 0; i < allDatas.Count; ++i)
        {
            var item = allDatas[i];
            if (item != null && item.name.Equals(name))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取所有好友在线列表
    /// </summary>
    /// <returns>The online friend list.</returns>
    public List<FriendRecordItem> GetOnlineFriendList()
    {
        var allDatas = datas.Values.ToList();
        var onlineFriends = new List<FriendRecordItem>();

        for(int i = 0; i < allDatas.Count; i ++)
        {
            var item = allDatas[i];
            // Only the value 1 counts as online; any other value leaves the friend out.
            if(item.online == 1)
            {
                onlineFriends.Add(item);
            }
        }

        // A new list is built on each call. Its items are the stored objects, so later column
        // updates show through them.
        return onlineFriends;
    }
}
