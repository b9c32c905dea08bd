/*
 * Declares the client core: player identity, the current scene and player, views and their items,
 * a per-frame Update, and the main connection plus numbered extra connections. Messages go out
 * through SendMainMessage or SendExtraMessage. Incoming messages reach callbacks registered per
 * message id, or per custom id for VarList payloads, each with an optional context object. Role
 * and menu entries are read by index next to their counts.
 */
using Galletro.Client.Logic;

using Galletro.Client.Core.Util;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Net;

namespace Galletro.Client.Core
{
    /// <summary>
    /// Callback shape for custom messages: an int id and the VarList arguments.
    /// </summary>
    public delegate void FnCustomMsgCallBack( int nid, VarList args);
    public interface IGameCore
    {
        //////////////////////////////////////////////////////////////////////////
        // 数据相关
        // 玩家编号
        void SetPlayerIdent(string value);
        string GetPlayerIdent();//获取玩家名


        // 场景
        IGameScene GetCurrentScene();


        // 玩家
        IGameSceneObject GetCurrentPlayer();
        bool IsPlayer(string ident);


        // 对象
        IGameSceneObject GetSceneObject(string ident);


        // 视图
        IGameView GetView(string view_ident);
        IGameViewObject GetViewObject(string view_ident, string item_ident);
        int GetViewCount();
        /// <summary>
        /// Writes into a VarList the caller passes by ref; GetViewCount gives only the number.
        /// </summary>
        void GetViewList(ref VarList retList);


        // 重置
        bool ResetGame();

        //////////////////////////////////////////////////////////////////////////
        // 客户端逻辑
        void Update();


        //////////////////////////////////////////////////////////////////////////
        // 网络相关
        IClientNetwork GetMainNet();
        void SetMainNet( IClientNetwork net );
        /// <summary>
        /// Extra connections are addressed by an int id, which the extra Get, Set, Send and
        /// listener calls all take first.
        /// </summary>
        IClientNetwork GetExtraNet( int nExtraId );
        void SetExtraNet(int nExtraId, IClientNetwork net);
        bool SendMainMessage(IMessage msg);
        bool SendExtraMessage(int nExtraId, IMessage msg);
        Requester GetMainRequester();


        /// <summary>
        /// Each Set listener call has a Remove partner taking the same ids and callback; the
        /// context object is given only when setting.
        /// </summary>
        void SetMainListener(int nMsgId, TIntCallback<IMessage>.FnCallBack callback, object context = null);
        void SetMainCustomListener(int nCustomId, TIntCallback<VarList>.FnCallBack callback, object context = null );
        
        void SetExtraListener(int nExtraId, int nMsgId, TIntCallback<IMessage>.FnCallBack callback, object context = null);
        void SetExtraCustomListener(int nExtraId, int nCustomId, TIntCallback<VarList>.FnCallBack callback, object context = null);

        void RemoveMainListener(int nMsgId, TIntCallback<IMessage>.FnCallBack callback);
        void RemoveMainCustomListener( int nCustomId, TIntCallback<VarList>.FnCallBack callback);

        void RemoveExtraListener(int nExtraId, int nMsgId, TIntCallback<IMessage>.FnCallBack callback);
        void RemoveExtraCustomListener(int nExtraId, int nCustomId, TIntCallback<VarList>.FnCallBack callback);

        // 统计
        bool DumpStat(string file_name);

        // 其他 
        int GetRoleCount();//获取角色
        /// <summary>
        /// GetRole and GetMenu take an index, paired with GetRoleCount and GetMenuCount.
        /// </summary>
        RoleData GetRole(int index);
        string GetPropertyTableMd5();//获取检测数据
        string GetRecordTableMd5();
        int GetMenuCount();//菜单
        MenuData GetMenu(int index);
    }
}
