/*
 * Fades a simulation's opacity linearly to zero over timeToFade seconds, with no delay.
 */
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// Fades a simulation out
	/// </summary>
	internal class Hide : TimedSimulationState
	{
		private ISimulation simulation;
		private readonly ISoundPlayer soundPlayer;
		private float startOpacity;

		public Hide(ISimulation simulation, float timeToFade, ISoundPlayer soundPlayer)
			: base(0f, timeToFade)
		{
			this.simulation = simulation;
			this.soundPlayer = soundPlayer;
		}

		protected override void OnStart()
		{
			// Opacity is read when the fade starts, not at construction, so the fade begins from
			// the current value; from 0.8, halfway gives 0.4.
			startOpacity = simulation.Opacity;
		}

		protected override void OnProgress(float progress)
		{
			simulation.Opacity = startOpacity * (1f - progress);
		}

		public override void GCFlush()
		{
			simulation = null;
		}
	}
}
