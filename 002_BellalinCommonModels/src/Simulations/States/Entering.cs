using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// Raises a simulation from below the screen up to the ground line
	/// </summary>
	internal class Entering : TimedSimulationState
	{
		private const float EnterTime = 0.5f;
		private ISimulation simulation;
		private readonly float groundY;
		private readonly ISoundPlayer soundPlayer;
		private float startY;

		public Entering(ISimulation simulation, float groundY, float delay, ISoundPlayer soundPlayer)
			: base(delay, EnterTime)
		{
			this.simulation = simulation;
			this.groundY = groundY;
			this.soundPlayer = soundPlayer;
		}

		protected override void OnStart()
		{
			startY = simulation.Y;
			soundPlayer.Play(SoundEffect.EnteringRound);
		}

		protected override void OnProgress(float progress)
		{
			// Eases out so the board slows as it reaches the ground.
			var eased = 1f - (1f - progress) * (1f - progress);
			simulation.Y = startY + (groundY - startY) * eased;
		}

		public override void GCFlush()
		{
			simulation = null;
		}
	}
}
