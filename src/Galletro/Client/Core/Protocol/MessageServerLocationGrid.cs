/*
 * Decodes server message 72. Load reads an object id and then a 32-bit grid value, and returns
 * false at the first failed read.
 */
namespace Galletro.Client.Core.Protocol {
	[ServerMessage(72, true)]
	public class MessageServerLocationGrid : TMessageBase<MessageServerLocationGrid> {
		public Core.Util.ObjectID ObjID= Core.Util.ObjectID.zero;
		public uint GridInfo= 0;

		public MessageServerLocationGrid() {
		}

		public override bool Load(Core.Util.LoadArchive ar) {
			if (!ar.ReadObject(ref this.ObjID))
				return false;
			if (!ar.ReadUInt32(ref this.GridInfo))
				return false;
			return true;
		}
	}
}
