/*
 * Decodes server message 66. Load reads five single-byte settings in order (protocol flag, beat
 * interval, check interval, encoder and beat type) and then two strings. It returns false at the
 * first failed read, and any string not yet reached stays empty.
 */
namespace Galletro.Client.Core.Protocol {
	[ServerMessage(66, true)]
	public class MessageServerMsgVersion : TMessageBase<MessageServerMsgVersion> {
		public uint UseSimpleProtocal= 0;
		public uint BeatInterval= 0;
		public uint CheckInterval= 0;
		public uint MsgEncoder= 0;
		public uint BeatType= 0;
		public string VoiceAddr= string.Empty;
		public string RankAddr= string.Empty;

		public MessageServerMsgVersion() {
		}

		public override bool Load(Core.Util.LoadArchive ar) {
			if (!ar.ReadUInt8(ref this.UseSimpleProtocal))
				return false;
			if (!ar.ReadUInt8(ref this.BeatInterval))
				return false;
			if (!ar.ReadUInt8(ref this.CheckInterval))
				return false;
			if (!ar.ReadUInt8(ref this.MsgEncoder))
				return false;
			if (!ar.ReadUInt8(ref this.BeatType))
				return false;
			if (!ar.ReadString(ref this.VoiceAddr))
				return false;
			if (!ar.ReadString(ref this.RankAddr))
				return false;
			return true;
		}
	}
}
