namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// The gameplay aids an active challenge can switch on for a round.
	/// </summary>
	public enum ChallengeGameplayEnhancerType
	{
		CountdownTimer,
		HorizontalMovesCounter
	}
}
