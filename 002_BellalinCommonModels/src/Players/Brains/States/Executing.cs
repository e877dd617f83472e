using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	/// <summary>
	/// Carries out one action on the brain's simulation, then waits out the delay after it
	/// </summary>
	class Executing : IState
	{
		private BasePlayerBrain brain;
		private uint tick;
		private ActionType action;
		private float delay;
		private bool hasExecuted;

		public bool IsComplete
		{
			get { return hasExecuted && delay <= 0f; }
		}

		public bool SkipFlush { get; set; }

		public void Reset(BasePlayerBrain brain, uint tick, ActionType action, float delay)
		{
			this.brain = brain;
			this.tick = tick;
			this.action = action;
			this.delay = delay;
			this.hasExecuted = false;
		}

		public void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			if (!hasExecuted)
			{
				hasExecuted = true;
				if (brain != null)
				{
					brain.ExecuteAction(action);
				}
			}

			// The delay uses up the frame's time; what is left goes to the next step.
			var used = elapsedTime < delay ? elapsedTime : delay;
			delay -= used;
			elapsedTime -= used;
		}

		public void GCFlush()
		{
			this.brain = null;
		}

		public override string ToString()
		{
			return string.Format("Executing {0} at {1}", action, tick);
		}
	}
}
