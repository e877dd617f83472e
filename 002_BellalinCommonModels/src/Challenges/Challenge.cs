using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// One challenge: reach a target on a stat, counted from the stat's value when the challenge
	/// became active (StartingValue), for Xp experience.
	/// </summary>
	public class Challenge
	{
		public ChallengeAndMedalId Id { get; set; }
		public StringId Description { get; set; }
		public StringId? DescriptionContent0 { get; set; }
		public StringId? DescriptionContent1 { get; set; }
		public StringId? DescriptionContent2 { get; set; }
		public StringId? DescriptionContent3 { get; set; }
		public StringId? DescriptionContent4 { get; set; }
		public int Xp { get; set; }
		/// <summary>
		/// The challenge's images, by number (see ChallengeFactory).
		/// </summary>
		public int IconBackgroundBigTexture { get; set; }
		public int IconForegroudSmallTexture { get; set; }
		public int IconForegroundTexture { get; set; }

		/// <summary>
		/// The stat the challenge counts; StatType.Invalid when it counts none.
		/// </summary>
		public StatType StartingStat { get; set; }
		public int StartingValue { get; set; }
		public int TargetValue { get; set; }
		public bool HasBeenCompleted { get; set; }

		public ChallengeBucketId ChallengeBucketId { get; set; }

		/// <summary>
		/// The gameplay aid the challenge switches on while it is active; null for none.
		/// </summary>
		public ChallengeGameplayEnhancer Enhancer { get; set; }

		/// <summary>
		/// Takes the profile's current value of the counted stat as the new baseline.
		/// </summary>
		public void CalculateStartingValue(Challenge challenge, IPlayerProfile profile)
		{
			challenge.StartingValue = challenge.StartingStat == StatType.Invalid ? 0 : profile.Stats.Get(challenge.StartingStat);
		}

		/// <summary>
		/// Progress made since activation, from the profile's stats.
		/// </summary>
		public int GetProgress(IStatTracker stats)
		{
			return StartingStat == StatType.Invalid ? 0 : stats.Get(StartingStat) - StartingValue;
		}
	}
}
