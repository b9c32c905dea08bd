/*
 * Sends ranking queries and routes their replies back to callers. Local-server boards go out as a
 * game custom message, and the reply arrives through on_rank, which finds the callback stored
 * under the reply's customID and board name, calls it once and removes it. Cross-server boards are
 * posted over HTTP to simple_url plus a path. Every such reply comes back through OnGlobaRank,
 * which fires the UserDelegate registered for the request kind read from the reply. Init empties
 * both callback tables, so any pending local callbacks are forgotten.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Utility;

public class RankManager
{
    // customID of QueryRankProp: 1 the server list, 2 the querying player's own row
    public enum RankType { Server = 1, Self = 2 }
    
    // 排行榜人数上限
    public const int GLOBALRANK_MAX_SHOW_ROWS = 50;
    /// <summary>
    /// Receives the reply VarList, the table's row and column counts, and the position in args
    /// where the table cells begin. The last slot, named startIndex, is filled with the query count
    /// echoed in the reply.
    /// </summary>
    public delegate void OnRank(VarList args, int row, int col, int index, int startIndex);

    // The cross-server rank server's base URL (ending in "/") is the "RankUrl" entry of the http
    // settings (Config.SetHttpInfo); global_rank_addr, when set, overrides it.
    static string rank_url;
    static string simple_url { get { return rank_url ?? Config.GetStringHttpVal("RankUrl"); } }
    public static string global_rank_addr { set { rank_url = "http://"+value+"/"; }}        // 排行榜地址注入
    
	// 排行榜回调缓存
    static Dictionary<int,Dictionary<string,OnRank>> on_rank_callbacks = new Dictionary<int, Dictionary<string, OnRank>>();

    /// <summary>
    /// Listeners for cross-server replies, one UserDelegate per request kind; OnGlobaRank invokes
    /// them with the reply VarList.
    /// </summary>
    static DictionaryEx<GlobalRankREQ,UserDelegate> global_rank_callbacks = new DictionaryEx<GlobalRankREQ, UserDelegate>();

    public static void Init(){
        on_rank_callbacks.Clear();
        // Each stored delegate has its registered calls cleared before the table itself is
        // emptied; mList supplies the keys in index order.
        for(int i=0,imax=global_rank_callbacks.Count;i<imax;++i){
            if(global_rank_callbacks[global_rank_callbacks.mList[i]]!=null){
                global_rank_callbacks[global_rank_callbacks.mList[i]].ClearCalls();
            }
        }
        global_rank_callbacks.Clear();
    }

    //查询自己段位
    public static bool QuerySelfRankNum(string rankName,string roleName){
        return false; 
    }
    /// <summary>
    /// 查询本服排行榜
    /// </summary>
    /// <returns><c>true</c>, if query rank prop was successed, <c>false</c> otherwise.</returns>
    /// <param name="customID">游戏系统编号</param>
    /// <param name="rankName">排行榜名称          </param>
    /// <param name="startIndex">开始下标、从0开始		</param>
    /// <param name="count">查询数量</param>
    /// <param name="callback">查询回调</param>
    public static bool QueryRankProp(int customID,string rankName,int startIndex,int count, OnRank callback)
    {
        // The payload is 1, customID, rankName, startIndex, count and a query count of 0. The
        // callback is stored only when the send succeeds, so a failed send leaves no pending
        // entry.
        if (GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RANKING, new object[] { 1, customID,rankName, startIndex, count ,0}))
        {
            if (!on_rank_callbacks.ContainsKey(customID))
                on_rank_callbacks[customID] = new Dictionary<string, OnRank>();

            on_rank_callbacks[customID][rankName] = callback;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 查询本服排行榜(额外添加定制数据）
    /// </summary>
    /// <returns><c>true</c>, if query rank prop was successed, <c>false</c> otherwise.</returns>
    /// <param name="customID">自定义Id</param>
    /// <param name="rankName">排行榜名称          </param>
    /// <param name="startIndex">开始下标、从0开始		</param>
    /// <param name="count">查询数量</param>
    /// <param name="callback">查询回调</param>
    /// <param name="queryCount">指定查询次数 &lt;=0 则一直查询排行榜数据 &gt;0则额外添加request</param>
    /// <param name="objects">customDatas</param>
    public static bool QueryRankProp(int customID ,string rankName, int startIndex, int count, OnRank callback, int queryCount, params object[] objects)
    {
        // The pooled list gathers the extra custom values. It is returned with Collect on both the
        // success and failure paths, and only after SendCustom has used it.
        VarList vl = VarList.GetVarList();
        for (int i = 0; i < objects.Length; i++) 
            GameCommand.AddObjectArgs(ref vl, ref objects[i]);

        // Same payload as the simpler overload, except that queryCount replaces the 0 and the
        // packed custom values follow as the last element.
        bool ret = GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RANKING, new object[] { 1, customID, rankName, startIndex, count, queryCount, vl });
        if (ret)
        {
            // recycle
            vl.Collect();

            if (!on_rank_callbacks.ContainsKey(customID))
                on_rank_callbacks[customID] = new Dictionary<string, OnRank>();

            on_rank_callbacks[customID][rankName] = callback;
            return true;
        }

        // recyle
        vl.Collect();
		return false;
    }
	
    /// <summary>
    /// The reply is laid out as: index 0 message id, 1 customID, 2 board name, 3 query count, 4 a
    /// custom value that is skipped, 5 row count, 6 column count. The cells therefore start at
    /// index 7, which is what the callback receives as index.
    /// </summary>
    public static void on_rank(VarList args)
    {
        // index-0 MSG_CS_CUSTOMMSG_RANKING
        int index = 1;
        int id = args.GetInt32(index++);
        string name = args.GetString(index++);
        int query_count = args.GetInt32(index++);
        ++index;//custom
        int row = args.GetInt32(index++);
        int col = args.GetInt32(index++);
        
        if (on_rank_callbacks.ContainsKey(id))
        {
            if (on_rank_callbacks[id].ContainsKey(name))
            {
                // A null callback is skipped, but its entry is still removed, so every matching
                // reply clears its pending slot. Replies with no matching entry are dropped.
                if (on_rank_callbacks[id][name] != null)
                {
                    on_rank_callbacks[id][name](args,row,col,index,query_count);
                }
                on_rank_callbacks[id].Remove(name);
            }
        }	
    }

    /// <summary>
    /// 获取全服排行榜信息
    /// </summary>
    /// <param name="rankName">排行榜名称</param>
    /// <param name="rank_start">从第几名开始获取，从第一名开始，</param>
    /// <param name="rows">获取信息数量</param>
	public static bool GetGlobalRank(string rankName, int rank_start, int rows = GLOBALRANK_MAX_SHOW_ROWS)
    {
        if(string.IsNullOrEmpty(rankName)){
            return false;
        }
		// rows is clamped to 0..GLOBALRANK_MAX_SHOW_ROWS, so asking for 80 rows requests 50.
		if(rows < 0)
			rows = 0;

		if(rows > GLOBALRANK_MAX_SHOW_ROWS)
			rows = GLOBALRANK_MAX_SHOW_ROWS;

        VarList var = new VarList();
        var.AddInt((int)GlobalRankREQ.GRR_FUNC);
        var.AddInt((int)CS_GLOBALRANK_FUNCTION.GET_GLOBALRANK);
        var.AddString(rankName);
        // The posted range is 1-based and inclusive. For example, rank_start 0 with rows 50 sends
        // start 1 and end 50, and rank_start 20 with rows 10 sends 21 to 30.
        var.AddInt(rank_start + 1);                 // start
        var.AddInt(rank_start + rows);              // end
        // Board requests go to simple_url, followed by the board name and a slash.
        string url = string.Concat(simple_url,rankName,"/");
        return GlobalRankQuery.PostRequest(url, var, OnGlobaRank);
    }
    /// <summary>
    /// 获取全服查询信息
    /// </summary>
    /// <param name="uid">角色编号</param>
    public static bool GetGlobalData(string uid){
        
        VarList var = new VarList();
        var.AddInt((int)GlobalRankREQ.GRR_FUNC);
        var.AddInt((int)CS_GLOBALRANK_FUNCTION.GET_USERINFO);
        var.AddString(uid);
        // Unlike the board queries, this request goes to the fixed Global/ path and carries only
        // the uid.
        string url = string.Concat(simple_url,"Global/");
        return GlobalRankQuery.PostRequest(url, var, OnGlobaRank);
    }

    /// <summary>
    /// 获取全服查询信息
    /// </summary>
    /// <param name="rankName">排行榜名称</param>
    /// <param name="uid">角色编号</param>
    public static bool GetGlobalRank(string rankName,string uid){

        if(string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid)){
            return false;
        }

        VarList var = new VarList();
        var.AddInt((int)GlobalRankREQ.GRR_FUNC);
        // GET_ROLERANK sends both the board name and the uid; empty values are rejected above
        // without posting.
        var.AddInt((int)CS_GLOBALRANK_FUNCTION.GET_ROLERANK);
        var.AddString(rankName);
        var.AddString(uid);
        string url = string.Concat(simple_url,rankName,"/");
        return GlobalRankQuery.PostRequest(url, var, OnGlobaRank);
    }

    /// <summary>
    /// Reads the role's entry on the board (the GET_ROLERANK read with the board name and uid);
    /// nothing is written.
    /// </summary>
    public static bool GetGlobalScore(string rankName, string uid)
    {
        if (string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid))
            return false;

        VarList var = new VarList();
        var.AddInt((int)GlobalRankREQ.GRR_FUNC);
        var.AddInt((int)CS_GLOBALRANK_FUNCTION.GET_ROLERANK);
        var.AddString(rankName);
        var.AddString(uid);
        string url = string.Concat(simple_url, rankName, "/");
        return GlobalRankQuery.PostRequest(url, var, OnGlobaRank);
    }

    /// <summary>
    /// 获取全服查询信息
    /// </summary>
    /// <param name="rankName">排行榜名称</param>
    /// <param name="uid">角色编号</param>
    public static bool GetGlobalExtra(string rankName,string uid){
        if(string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid)){
            return false;
        }

        VarList var = new VarList();
        var.AddInt((int)GlobalRankREQ.GRR_FUNC);
        // Same request shape as the role-rank query, but asks for GET_EXTRA.
        var.AddInt((int)CS_GLOBALRANK_FUNCTION.GET_EXTRA);
        var.AddString(rankName);
        var.AddString(uid);
        string url = string.Concat(simple_url,rankName,"/");
        return GlobalRankQuery.PostRequest(url, var, OnGlobaRank);
    }

    /// <summary>
    /// Only successful loads are dispatched. For any other WebLoadStatus nothing is called, so
    /// listeners get no failure notice.
    /// </summary>
    public static void OnGlobaRank(VarList args,WebLoadStatus state){
        if(state == WebLoadStatus.WLS_SUCCESS){
            
            // The request kind is read from index 1 of the reply; if no delegate is registered for
            // that kind, the reply is ignored.
            GlobalRankREQ req = (GlobalRankREQ)args.GetInt32(1);
            if(global_rank_callbacks.ContainsKey(req)){
                global_rank_callbacks[req].ExecuteCalls(new object[]{
                        args
                    });
            }
        }
    }
}
