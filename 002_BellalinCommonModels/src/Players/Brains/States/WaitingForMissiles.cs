/*
 * Holds the brain's queue until the board has no missiles in flight; with no simulation, as after
 * GCFlush, it counts as done at once.
 */
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	/// <summary>
	/// Waits until every missile fired on the board has landed
	/// </summary>
	class WaitingForMissiles : IState
	{
		private ISimulation simulation;

		public bool IsComplete
		{
			get { return simulation == null || !simulation.Board.HasMissiles; }
		}

		public bool SkipFlush { get; set; }

		public void Reset(ISimulation simulation)
		{
			this.simulation = simulation;
		}

		public void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			if (!IsComplete)
			{
				// Zeroing elapsedTime spends the whole frame here, so no time passes on to the
				// states queued after this one.
				elapsedTime = 0.0f;
			}
		}

		public void GCFlush()
		{
			this.simulation = null;
		}

		public override string ToString()
		{
			return "WaitingForMissiles";
		}
	}
}
