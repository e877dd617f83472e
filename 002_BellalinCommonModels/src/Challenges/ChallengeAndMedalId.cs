namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Identifies a challenge or a medal. Null (0) is no challenge; saves store one completion bit
	/// for each id from 1 to 1953 and active ids in 11 bits. Challenges take ids from 1, medals
	/// from 1954 (their sprite slot is the id minus 1954).
	/// </summary>
	public enum ChallengeAndMedalId
	{
		Null = 0,
		MarathonScore50 = 1,
		MarathonScore100 = 2,
		MarathonScore150 = 3,
		HeartbeatScore25 = 4,
		HeartbeatScore50 = 5,
		HeartbeatScore100 = 6,
		InfinipuzzleScore25 = 7,
		InfinipuzzleScore50 = 8,
		InfinipuzzleScore75 = 9
	}
}
