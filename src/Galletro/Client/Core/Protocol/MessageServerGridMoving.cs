/*
 * Decodes server message 73 into an object id, a destination grid value, a speed and a mode. Load
 * reads them in that fixed order and returns false at the first failed read, so fields read before
 * the failure keep their new values. The speed is read with the 8-bit reader, although it is
 * stored in an int.
 */
namespace Galletro.Client.Core.Protocol {
	[ServerMessage(73, true)]
	public class MessageServerGridMoving : TMessageBase<MessageServerGridMoving> {
		public Core.Util.ObjectID ObjID= Core.Util.ObjectID.zero;
		public uint DestGridInfo= 0;
		public int MoveSpeed= 0;
		public int MoveMode= 0;

		public MessageServerGridMoving() {
		}

		public override bool Load(Core.Util.LoadArchive ar) {
			if (!ar.ReadObject(ref this.ObjID))
				return false;
			if (!ar.ReadUInt32(ref this.DestGridInfo))
				return false;
			if (!ar.ReadInt8(ref this.MoveSpeed))
				return false;
			if (!ar.ReadInt32(ref this.MoveMode))
				return false;
			return true;
		}
	}
}
