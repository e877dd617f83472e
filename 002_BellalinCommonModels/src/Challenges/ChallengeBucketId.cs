namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// The group (bucket) a challenge is drawn from; it tells which mode the challenge is for.
	/// </summary>
	public enum ChallengeBucketId
	{
		HeartbeatBucket,
		InfinipuzzleBucket,
		MarathonBucket,
		MinimumMovementsBucket,
		PracticePuzzlesBucket
	}
}
