namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Identifies a challenge or a medal. Null (0) is no challenge; saves store one completion bit
	/// for each id from 1 to 1953 and active ids in 11 bits.
	/// </summary>
	public enum ChallengeAndMedalId
	{
		Null = 0
	}
}
