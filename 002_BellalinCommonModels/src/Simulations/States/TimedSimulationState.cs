/*
 * Base for states that first wait out a delay. After that, OnStart runs once, OnProgress runs on
 * each update, and OnFinish runs once when Elapsed reaches Duration. Update takes its time from
 * the ref argument, so a StateManager can pass what is left to the next state.
 */
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// A simulation state that runs for a fixed time, after an optional delay
	/// </summary>
	internal abstract class TimedSimulationState : IState
	{
		protected float Delay;
		protected float Duration;
		protected float Elapsed;
		private bool hasStarted;
		private bool hasFinished;

		protected TimedSimulationState(float delay, float duration)
		{
			Delay = delay;
			Duration = duration;
		}

		public virtual bool IsComplete
		{
			get { return hasFinished; }
		}

		public bool SkipFlush { get; set; }

		/// <summary>
		/// Gets how far through its duration the state is, 0 to 1
		/// </summary>
		protected float Progress
		{
			// A zero or negative duration counts as done, so the state finishes on its first
			// update after the delay.
			get { return Duration > 0f ? System.Math.Min(1f, Elapsed / Duration) : 1f; }
		}

		public virtual void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			if (hasFinished)
				return;

			if (Delay > 0f)
			{
				// With a 0.3 s delay and a 0.5 s frame, 0.2 s is left for the state's own run in
				// the same update.
				var used = elapsedTime < Delay ? elapsedTime : Delay;
				Delay -= used;
				elapsedTime -= used;
				if (Delay > 0f)
					return;
			}

			if (!hasStarted)
			{
				hasStarted = true;
				OnStart();
			}

			var step = System.Math.Min(elapsedTime, Duration - Elapsed);
			if (step < 0f)
				step = 0f;
			Elapsed += step;
			elapsedTime -= step;
			OnProgress(Progress);

			if (Elapsed >= Duration)
			{
				hasFinished = true;
				OnFinish();
			}
		}

		public virtual void GCFlush()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected abstract void OnProgress(float progress);

		protected virtual void OnFinish()
		{
		}
	}
}
