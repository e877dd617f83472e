using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	/// <summary>
	/// Waits until the ship can take the given action
	/// </summary>
	class WaitingForShip : IState
	{
		private BasePlayerBrain brain;
		private ISimulation simulation;
		private uint tick;
		private ActionType action;
		private bool isFromNetwork;

		public bool IsComplete
		{
			get
			{
				// With no simulation we are shutting down.
				if (simulation == null || simulation.Ship == null)
				{
					return true;
				}

				// Network actions already happened on the other machine, so they only wait for
				// the ship to exist.
				if (isFromNetwork)
				{
					return true;
				}

				if (!simulation.CanTakeInput)
				{
					return false;
				}

				if (action.Matches(ActionType.Fire) || action.Matches(ActionType.ForceMiss) || action.Matches(ActionType.ForceWhiff))
				{
					return simulation.Ship.CanFire;
				}

				return simulation.Ship.CanMove;
			}
		}

		public bool SkipFlush { get; set; }

		public void Reset(BasePlayerBrain brain, ISimulation simulation, uint tick, ActionType action, bool isFromNetwork)
		{
			this.brain = brain;
			this.simulation = simulation;
			this.tick = tick;
			this.action = action;
			this.isFromNetwork = isFromNetwork;
		}

		public void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			if (!IsComplete)
			{
				elapsedTime = 0.0f;
			}
		}

		public void GCFlush()
		{
			this.brain = null;
			this.simulation = null;
		}

		public override string ToString()
		{
			return string.Format("WaitingForShip {0} at {1}", action, tick);
		}
	}
}
