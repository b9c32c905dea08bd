/*
 * Defines SysEventPing, an event carrying a ping id and its starting tick count.
 */
using Galletro.Client;
using Galletro.Client.Protocol;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Protocol;

namespace Galletro.Client.Core
{
	#region 自定义事件
	public class SysEventPing: BaseEvent
    {
		public uint PingId;
		public long BeginTick;
    }

	#endregion
}
