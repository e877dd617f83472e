using System;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Raised when a challenge has been completed.
	/// </summary>
	public sealed class ChallengeEventArgs : EventArgs
	{
		public ChallengeEventArgs(Challenge challenge)
		{
			Challenge = challenge;
		}

		public Challenge Challenge { get; private set; }
	}
}
