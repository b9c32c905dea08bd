using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    /// <summary>
    /// 切换到其他玩家事件
    /// </summary>
    public class GameEventSwitchMember : BaseEvent
    {
        //! 进入的是区服，还是应用
        public int SrvType;
    }


    /// <summary>
    /// 角色登录数据接收完毕;
    /// </summary>
    public class GameEventLoginSucceed : BaseEvent
    {
        /// <summary>
        /// When true, GameUnity ignores the login and keeps the current flow.
        /// </summary>
        public bool IsAutoChooseRole = false;
        /// <summary>
        /// Zero or less sends the player to role creation; otherwise to role choice.
        /// </summary>
        public int RoleCount = 0;
    }

    //连接中(断线重连 和 中间代理服)
    public class GameEventLoginContinuing : BaseEvent
    {
    }

   
}
