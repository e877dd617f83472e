/*
 * Fades a leaving simulation linearly to zero opacity. It then moves the simulation to
 * WaitingToLeave, raises defeat unless it was already Defeated, and marks it as removed.
 */
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// Fades a leaving simulation out, then marks it as gone
	/// </summary>
	internal class ShuttingDown : TimedSimulationState
	{
		private ISimulation simulation;
		private readonly ISoundPlayer soundPlayer;
		private float startOpacity;

		public ShuttingDown(ISimulation simulation, float timeToFade, ISoundPlayer soundPlayer)
			: base(0f, timeToFade)
		{
			this.simulation = simulation;
			this.soundPlayer = soundPlayer;
		}

		protected override void OnStart()
		{
			startOpacity = simulation.Opacity;
		}

		protected override void OnProgress(float progress)
		{
			simulation.Opacity = startOpacity * (1f - progress);
		}

		protected override void OnFinish()
		{
			// The old state is read before it is overwritten, so a simulation that was already
			// Defeated does not raise defeat a second time.
			var oldSimulationState = simulation.SimulationState;
			simulation.SimulationState = SimulationState.WaitingToLeave;
			if (oldSimulationState != SimulationState.Defeated)
			{
				simulation.RaiseDefeated();
			}

			simulation.MarkAsRemoved();
		}

		public override void GCFlush()
		{
			simulation = null;
		}
	}
}
