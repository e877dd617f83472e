using System.Collections.Generic;

using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// The pool of challenge definitions that active challenges are drawn from: for each arcade
	/// mode, blocks smashed in one round of it (its ScoreInRound stat), in three steps.
	/// </summary>
	public class ChallengeBucketManager
	{
		private readonly List<Challenge> challenges = new List<Challenge>();

		public ChallengeBucketManager()
		{
			Add(ChallengeAndMedalId.MarathonScore50, ChallengeBucketId.MarathonBucket, StringId.Marathon, StatType.MarathonScoreInRound, 50, 0, 0);
			Add(ChallengeAndMedalId.MarathonScore100, ChallengeBucketId.MarathonBucket, StringId.Marathon, StatType.MarathonScoreInRound, 100, 1, 0);
			Add(ChallengeAndMedalId.MarathonScore150, ChallengeBucketId.MarathonBucket, StringId.Marathon, StatType.MarathonScoreInRound, 150, 2, 0);
			Add(ChallengeAndMedalId.HeartbeatScore25, ChallengeBucketId.HeartbeatBucket, StringId.Heartbeat, StatType.HeartbeatScoreInRound, 25, 0, 1);
			Add(ChallengeAndMedalId.HeartbeatScore50, ChallengeBucketId.HeartbeatBucket, StringId.Heartbeat, StatType.HeartbeatScoreInRound, 50, 1, 1);
			Add(ChallengeAndMedalId.HeartbeatScore100, ChallengeBucketId.HeartbeatBucket, StringId.Heartbeat, StatType.HeartbeatScoreInRound, 100, 2, 1);
			Add(ChallengeAndMedalId.InfinipuzzleScore25, ChallengeBucketId.InfinipuzzleBucket, StringId.Infinipuzzle, StatType.InfinipuzzleScoreInRound, 25, 0, 2);
			Add(ChallengeAndMedalId.InfinipuzzleScore50, ChallengeBucketId.InfinipuzzleBucket, StringId.Infinipuzzle, StatType.InfinipuzzleScoreInRound, 50, 1, 2);
			Add(ChallengeAndMedalId.InfinipuzzleScore75, ChallengeBucketId.InfinipuzzleBucket, StringId.Infinipuzzle, StatType.InfinipuzzleScoreInRound, 75, 2, 2);
		}

		public IList<Challenge> Challenges
		{
			get { return challenges; }
		}

		/// <summary>
		/// The definition with this id, or null.
		/// </summary>
		public Challenge Find(ChallengeAndMedalId id)
		{
			for (int i = 0; i < challenges.Count; i++)
			{
				if (challenges[i].Id == id)
				{
					return challenges[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Definitions that are neither completed nor already active.
		/// </summary>
		public List<Challenge> GetAvailable(ICollection<ChallengeAndMedalId> completed, Challenge[] active)
		{
			var available = new List<Challenge>();
			foreach (Challenge challenge in challenges)
			{
				if (completed.Contains(challenge.Id))
				{
					continue;
				}
				bool isActive = false;
				for (int i = 0; i < active.Length && !isActive; i++)
				{
					isActive = active[i] != null && active[i].Id == challenge.Id;
				}
				if (!isActive)
				{
					available.Add(challenge);
				}
			}
			return available;
		}

		/// <summary>
		/// One definition, worth its target in experience; step picks the background image and
		/// mode the icon (images 0-2 of each atlas).
		/// </summary>
		private void Add(ChallengeAndMedalId id, ChallengeBucketId bucket, StringId modeName, StatType stat, int target, int step, int mode)
		{
			challenges.Add(new Challenge
			{
				Id = id,
				Description = StringId.Challenge,
				DescriptionContent0 = modeName,
				Xp = target,
				IconBackgroundBigTexture = step,
				IconForegroudSmallTexture = 0,
				IconForegroundTexture = mode,
				StartingStat = stat,
				TargetValue = target,
				ChallengeBucketId = bucket
			});
		}
	}
}
