using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
	/// <summary>
	/// 游戏日志事件
	/// </summary>
	public class SysEventLog : BaseEvent
	{
		/// <summary>
		/// 日志类型
		/// </summary>
		public int LogType;

		/// <summary>
		/// 日志内容
		/// </summary>
		public string LogString;
	}
	
	/// <summary>
	/// 未知消息事件
	/// </summary>
	public class SysEventUnHandleMsg : BaseEvent
	{
		/// <summary>
		/// 网络ID
		/// </summary>
		public int NetId;
		
		/// <summary>
		/// 消息ID
		/// </summary>
		public int MsgId;
		
		/// <summary>
		/// 消息数据
		/// </summary>
		public Protocol.IMessage Msg;
	}

	/// <summary>
	/// 网络层错误信息
	/// </summary>
	public class SysEventNetErrMessage : BaseEvent
	{
		public string Msg;
	}
	
	/// <summary>
	/// 登陆返回服务器错误码
	/// </summary>
	public class SysEventServerErrorCode : BaseEvent
	{
		/// <summary>
		/// 错误码信息
		/// </summary>
		public int ErrorCode;
	}

	/// <summary>
	/// 设置包处理方式，通过反射解决
	/// </summary>
	public class SysEventServerSetEncode : BaseEvent { }
	
	/// <summary>
	/// 登陆成功返回事件
	/// </summary>
	public class SysEventServerLoginSucceed : BaseEvent
	{
		/// <summary>
		/// 是否免费玩家
		/// </summary>
		public int  IsFree;
		/// <summary>
		/// 如果是付费玩家，该字段表示点数
		/// </summary>
		public int  Points;
		/// <summary>
		/// 服务器时间年
		/// </summary>
		public int  Year;
		/// <summary>
		/// 服务器时间月
		/// </summary>
		public int  Month;
		/// <summary>
		/// 服务器时间日
		/// </summary>
		public int  Day;
		/// <summary>
		/// 服务器时间时
		/// </summary>
		public int  Hour;
		/// <summary>
		/// 服务器时间分
		/// </summary>
		public int  Minute;
		/// <summary>
		/// 服务器时间秒
		/// </summary>
		public int  Second;
		/// <summary>
		/// 与动态秘钥相关的值
		/// </summary>
		public int  DynamicKey;
		/// <summary>
		/// 账号下的角色总数
		/// </summary>
		public int  RoleNum;
	}

	/// <summary>
	/// 排队信息
	/// </summary>
	public class SysEventServerQueue : BaseEvent
	{
		/// <summary>
		/// 排队ID
		/// </summary>
		public int QueueId;

		/// <summary>
		/// 包含自己在内的队列总人数
		/// </summary>
		public int Position;
		/// <summary>
		/// 插队人数
		/// </summary>
		public int PriorCount;
	}
	
	/// <summary>
	///终止消息
	/// </summary>
	public class SysEventServerTerinate : BaseEvent
	{
		public int Result;					//返回值    0：请求(断开)成功  1：非法请求   2：其它
	}

	/// <summary>
	/// 进入场景消息
	/// </summary>
	public class SysEventServerEntryScene : BaseEvent
	{

		/// <summary>
		/// id为自己的对象destid和src相同
		/// </summary>
		public ObjectID PlayerID = ObjectID.zero;
	}
	
	//通知玩家退出场景
	public class SysEventServerExitScene : BaseEvent
	{

	}
	
	//通知玩家添加一个对象
	public class SysEventServerAddObject : BaseEvent
	{
		/// <summary>
		/// Defaults to ObjectID.zero, so an event whose ID was never assigned carries that value.
		/// </summary>
		public ObjectID  ObjID = ObjectID.zero;           //对象编号
	}
	
	//延迟删除某个对象
	public class SysEventServerRemoveObjectBefore : BaseEvent
	{
		/// <summary>
		/// Carries no delay value; only the event type sets it apart from the immediate removal
		/// below.
		/// </summary>
		public ObjectID ObjID = ObjectID.zero;                                   //对象编号
	}
	//立即删除某个对象
	public class SysEventServerRemoveObject : BaseEvent
	{
		public ObjectID ObjID = ObjectID.zero;                                   //对象编号
	}
	
	
	//生成一个view
	public class SysEventServerCreateView : BaseEvent
	{
		public uint ViewId;                                //视野编号
		public int Capacity;                               //视野可容纳的大小
	}
	
	//删除一个view
	public class SysEventServerDelView : BaseEvent
	{
		public uint ViewId;                                //视野编号
	}

	//添加一个监听对象到当前view
	public class SysEventServerViewAddObject : BaseEvent
	{
		public uint ViewId;                                //视野编号
		public int ItemIndex;                              //在objects数组中的下标
	}

	//从当前view删除一个监听对象
	public class SysEventServerViewRemoveObject : BaseEvent
	{
		public uint ViewId;                                //视野编号
		public int ItemIndex;                              //在objects数组中的下标
	}
	
	//收取聊天消息
	public class SysEventServerSpeech : BaseEvent
	{
		public ObjectID Speecher = ObjectID.zero;			//谁说的话
		/// <summary>
		/// Starts as an empty string, so handlers can read Content without a null check unless a
		/// sender assigns null.
		/// </summary>
		public string Content = string.Empty;					//说话的内容
	}
	
	//接收系统信息消息
	public class SysEventServerSysInfo : BaseEvent
	{
		public int InfoType;			//系统消息的类型
		public string Content = string.Empty;				//信息内容
	}
	
	//服务器外界菜单
	public class SysEventServerMenu : BaseEvent
	{
		public ObjectID ObjId = ObjectID.zero;          				//对应的NPCid
		/// <summary>
		/// The list is per instance, so each menu event owns its own list.
		/// </summary>
		public List<MenuData> Menus = new List<MenuData>();                    	//外界菜单
	}
	
	//服务器关闭外界菜单
	public class SysEventServerMenuClear : BaseEvent
	{
	}
	
	//服务器位置通知
	public class SysEventServerLocation : BaseEvent
	{
		public ObjectID ObjID = ObjectID.zero;                                    //角色的object
	}
	
	//服务器立即移动
	public class SysEventServerMoving : BaseEvent
	{
		public ObjectID ObjID = ObjectID.zero;					//对应对象
	}
	
	//服务器警示消息
	public class SysEventServerWarning : BaseEvent
	{
		public int WarningType;											//警示消息的类型
		public string WarningInfo = string.Empty;									//警示信息
	}
	
	//服务器GM请求见面消息
	public class SysEventServerGMCC : BaseEvent
	{
		public int Id;               //GM的唯一ID
		public string Name = string.Empty;    //GM的角色姓名
		public string Info = string.Empty;    //见面的信息内容
	}
	
	//外形传送，当客户端收到场景服位置变动消息时，发送给自己
	public class SysEventServerLinkTo : BaseEvent
	{
		public OuterPost Postion;                                                  //链接点位置
		public ObjectID Self = ObjectID.zero;									//链接点的对象
		public ObjectID Target = ObjectID.zero;								//对应人物对象
	}
	
	//拆分链接
	public class SysEventServerUnLink : BaseEvent
	{
		public ObjectID ObjID = ObjectID.zero;                                    //要去拆分的链接点ID
	}
	
	//链接点移动
	public class SysEventServerLinkMove : BaseEvent
	{
		/// <summary>
		/// Same fields as SysEventServerLinkTo, so only the event type tells a handler whether a
		/// link point is new or moving.
		/// </summary>
		public OuterPost Postion;                                                  //链接点位置
		public ObjectID Self = ObjectID.zero;									//链接点的对象
		public ObjectID Target = ObjectID.zero;								//对应人物对象
	}
	
	//服务器改变list地址
	public class SysEventServerViewObjectChangePos : BaseEvent
	{
		/// <summary>
		/// ViewId is int here, while the other view events carry it as uint, so comparing them
		/// needs a cast.
		/// </summary>
		public int ViewId;                                                   //视野编号
		public int Index;                                                    //在objects数组中的下标
		/// <summary>
		/// Slot in the objects array the entry moves to; Index is where it was.
		/// </summary>
		public int NewIndex;
	}
	
	//服务器有效字符消息
	public class SysEventServerChargeValidString : BaseEvent
	{
		public string ValidString= string.Empty;
	}

	public class SysEventServerMsgVersion : BaseEvent
	{
		public uint UseSimpleProtocal;
		public uint BeatInterval;
		public uint CheckInterval;
		public uint MsgEncoder;
		public uint BeatType;
		public string VoiceAddr = string.Empty;
		public string RankAddr = string.Empty;
	}
	
	public class SysEventServerMsgTracert : BaseEvent
	{
		public uint Timestamp;        //调试跟踪时间戳
		public uint Type;       /* 跟踪类型 */
		public uint Serial;       //序列标识
		/// <summary>
		/// Signed 64-bit, so a negative difference fits, unlike the uint fields beside it.
		/// </summary>
		public long CostTime;     //如果跟踪返回消息，那么补偿时间与实际消耗时长的差
		/// <summary>
		/// Each event gets its own list, so filling a reused instance appends to the earlier
		/// entries unless it is cleared first.
		/// </summary>
		public List<TracertInfo> TraceList = new List<TracertInfo>();   //跟踪消息列表
	}

	public class SysEventServerLocationGrid : BaseEvent
	{
		public ObjectID ObjID = ObjectID.zero;                             //当前角色的object
		public uint GridIndex;              //最后所在的格子ID
		/// <summary>
		/// Radians counterclockwise from east, so west is PI and south is 3*PI/2.
		/// </summary>
		public float Orient;                //当前方向（正东为0，正北为PI/2）
		public float Speed;                 //当前速度
		public int Mode;                    //当前状态
		/// <summary>
		/// A separate flag; nothing here ties it to Speed.
		/// </summary>
		public bool IsMoving;                      //当前是否处在移动状态
	}

	public class SysEventNetHeartbeat : BaseEvent
	{
		public uint HeartType;
		public int NetId;
	}
}
