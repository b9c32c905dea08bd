/*
 * Base stage whose lifecycle hooks (Init, Enter, Exit, Cleanup and per-tick Update) do nothing
 * until a subclass overrides them.
 */
using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
	public class LogicStage : IUpdater
	{
		public LogicStage ()
		{
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public virtual void Cleanup()
		{
		}

		public virtual void Update (int nTick)
		{
		}
    }
}
