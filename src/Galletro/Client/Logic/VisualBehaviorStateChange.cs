/*
 * Arguments read by GameBehaviorState: flag bits, duration in milliseconds, and an elapsed-time
 * display switch.
 */
namespace Galletro.Client.Logic
{
	public class VisualBehaviorStateChange : IGameBehaviorArgs
	{
        //! 需要修改的状态标志
        public int Flag;

        //! 持续时间，为0则永久
        public int Duration;

        //! 是否显示剩余时间
        public bool ShowTime;
	}
}
