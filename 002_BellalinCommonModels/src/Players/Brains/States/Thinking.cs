/*
 * Counts down the pause set by Reset, taking from each frame only the time still owed and leaving
 * the rest for the next state.
 */
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	/// <summary>
	/// A robot's pause before its next plan
	/// </summary>
	class Thinking : IState
	{
		private float timeLeft;

		public bool IsComplete
		{
			get { return timeLeft <= 0f; }
		}

		public bool SkipFlush { get; set; }

		public void Reset(float thinkTime)
		{
			this.timeLeft = thinkTime;
		}

		public void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			// With 0.3 left and a 0.5 frame, 0.3 is used, the pause ends, and 0.2 stays in
			// elapsedTime.
			var used = elapsedTime < timeLeft ? elapsedTime : timeLeft;
			timeLeft -= used;
			elapsedTime -= used;
		}

		public void GCFlush()
		{
		}

		public override string ToString()
		{
			return string.Format("Thinking {0}", timeLeft);
		}
	}
}
