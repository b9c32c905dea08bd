/*
 * Event with no data of its own; its class alone tells it apart from other BaseEvent events.
 */
namespace Galletro.Client.Core {
	public class ClientEventConnectBegin : BaseEvent {
		public ClientEventConnectBegin() {
		}
	}
}
