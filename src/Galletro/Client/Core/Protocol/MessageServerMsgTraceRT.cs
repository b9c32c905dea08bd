/*
 * Decodes server message 68, a trace reply made of a timestamp, a one-byte type, a serial and a
 * list of hops, each hop having a type and a timestamp. Load also sets CostTime from the current
 * clock. Release sets every field back to zero or null.
 */
using System;
using Galletro.Client.Core.Net;
using System.Collections.Generic;

using Galletro.Client.Core.Util;

namespace Galletro.Client.Core.Protocol
{
	[ServerMessage(68, true)]
	public class MessageServerMsgTraceRT : TMessageBase<MessageServerMsgTraceRT>, IReleaseAble
	{
		public uint Timestamp = 0;
		public uint Type = 0;
		public uint Serial = 0;
		public long CostTime = 0;
		public List<TracertInfo> TraceList;
		public MessageServerMsgTraceRT() { }
		
		public override bool Load(LoadArchive ar)
		{
			if (!ar.ReadUInt32(ref this.Timestamp)) { return false; }
			if (!ar.ReadUInt8(ref this.Type)) { return false; }
			if (!ar.ReadUInt32(ref this.Serial)) { return false; }
			uint hopCount = 0;
			if (!ar.ReadUInt16(ref hopCount)) { return false; }

			// This uses the same masked millisecond clock as the Timestamp that
			// Requester.OnTracert sends. If the 28-bit counter wraps between the two readings,
			// CostTime comes out negative.
			long now = (DateTime.Now.Ticks / 10000) & 0xFFFFFFF;
			CostTime = now - Timestamp;
			

			uint nHopType = 0;
			uint nHopTimestamp = 0;
			TraceList = new List<TracertInfo>();
			for (int i = 0; i < hopCount; ++i)
			{
				// A hop whose reads fail is skipped without aborting the load, so TraceList can
				// end up shorter than hopCount while Load still returns true.
				if (ar.ReadUInt8(ref nHopType) && ar.ReadUInt32(ref nHopTimestamp))
				{
					TracertInfo inf = new TracertInfo();
					inf.Hoptypen = nHopType;
					inf.Hopstampn = nHopTimestamp;
					TraceList.Add(inf);
				}
			}
			return true;
		}
		
		public void Release()
		{
			Timestamp = 0;
			Type = 0;
			Serial = 0;
			CostTime = 0;
			TraceList = null;
			
		}
	}
}
