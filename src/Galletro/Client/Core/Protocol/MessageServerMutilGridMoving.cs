/*
 * Decodes server message 74, a batch of grid moves. Load reads a 32-bit count and then, for each
 * entry, the same layout as message 73: object id, destination, one-byte speed and mode. If a read
 * fails, Load returns false at once, and GridList keeps only the entries completed before the
 * failure. Release drops the list.
 */
using System.Collections.Generic;

namespace Galletro.Client.Core.Protocol {
	[ServerMessage(74, true)]
	public class MessageServerMutilGridMoving : TMessageBase<MessageServerMutilGridMoving>,IReleaseAble {
        /// <summary>
        /// One decoded move. An entry is added to the list only after all four of its reads
        /// succeed.
        /// </summary>
        public class GridInfo
        {
            public Core.Util.ObjectID ObjID = Core.Util.ObjectID.zero;
            public uint Dest = 0;
            public int MoveSpeed = 0;
            public int MoveMode = 0;
        }
        
		public List<GridInfo> GridList= null;
		
		public MessageServerMutilGridMoving() {
		}

		public override bool Load(Core.Util.LoadArchive ar) {
            uint count = 0;
            if (!ar.ReadUInt32(ref count))
                return false;
            // Each Load builds a new list, so a reused instance never keeps entries from an
            // earlier message.
            this.GridList = new List<GridInfo>();
            for (uint i = 0; i < count; ++i)
            {
                GridInfo gridObj = new GridInfo();
                if (!ar.ReadObject(ref gridObj.ObjID))
                    return false;
                if (!ar.ReadUInt32(ref gridObj.Dest))
                    return false;
                if (!ar.ReadInt8(ref gridObj.MoveSpeed))
                    return false;
                if (!ar.ReadInt32(ref gridObj.MoveMode))
                    return false;
                this.GridList.Add(gridObj);
            }
			return true;
		}
		public void Release(){
			GridList=null;
		}
	}
}
