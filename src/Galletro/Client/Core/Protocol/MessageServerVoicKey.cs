/*
 * Server message 78 has no payload. Load reads nothing and always succeeds.
 */
namespace Galletro.Client.Core.Protocol {
	[ServerMessage(78, true)]
	public class MessageServerVoicKey : TMessageBase<MessageServerVoicKey> {
		public MessageServerVoicKey() {
		}

		public override bool Load(Core.Util.LoadArchive ar) {
			return true;
		}
	}
}
