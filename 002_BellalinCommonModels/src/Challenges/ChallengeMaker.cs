using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// A profile's challenges: four active slots drawn from the bucket manager, checked whenever
	/// the profile's stats count up. A completed challenge stays in its slot (counted by
	/// NumberOfCompletedChallenges) until the next recalculation, and gives its experience.
	/// </summary>
	public class ChallengeMaker : IChallengeMaker
	{
		public const int NumberOfActiveChallenges = 4;

		private readonly IRandomHelper random;
		private readonly IPlayerProfile profile;
		private readonly ChallengeBucketManager bucketManager;
		private readonly Progress progress;
		private bool hasChanges;

		public ChallengeMaker(IRandomHelper random, IPlayerProfile profile, ChallengeBucketManager bucketManager)
		{
			this.random = random;
			this.profile = profile;
			this.bucketManager = bucketManager;
			progress = new Progress(profile);
			ActiveChallenges = new Challenge[NumberOfActiveChallenges];
			CompletedChallengeIds = new List<ChallengeAndMedalId>();
			profile.Stats.StatIncremented += OnStatIncremented;
		}

		public event EventHandler<ChallengeEventArgs> ChallengeCompleted;

		public Challenge[] ActiveChallenges { get; private set; }
		public List<ChallengeAndMedalId> CompletedChallengeIds { get; private set; }

		public IProgress Progress
		{
			get { return progress; }
		}

		public bool HasChanges
		{
			get { return hasChanges || progress.HasChanges; }
			set
			{
				hasChanges = value;
				progress.HasChanges = value;
			}
		}

		/// <summary>
		/// The active challenges already completed, still shown in their slots.
		/// </summary>
		public IEnumerable<Challenge> CompletedChallenges
		{
			get
			{
				foreach (Challenge challenge in ActiveChallenges)
				{
					if (challenge != null && challenge.HasBeenCompleted)
					{
						yield return challenge;
					}
				}
			}
		}

		public int NumberOfCompletedChallenges
		{
			get
			{
				int count = 0;
				foreach (Challenge challenge in CompletedChallenges)
				{
					count++;
				}
				return count;
			}
		}

		/// <summary>
		/// All challenges this profile has ever completed.
		/// </summary>
		public int TotalChallengeCount
		{
			get { return CompletedChallengeIds.Count; }
		}

		/// <summary>
		/// Applies saved challenge data: completed ids are added, empty slots take the saved active
		/// challenges with their starting values, and the saved experience is kept if higher.
		/// </summary>
		public static void Merge(ChallengeData data, IChallengeMaker target)
		{
			var maker = target as ChallengeMaker;
			if (data == null || maker == null)
			{
				return;
			}
			foreach (ChallengeAndMedalId id in ReadIds(data.CompletedChallengeIds, data.CompletedChallenges))
			{
				if (id != ChallengeAndMedalId.Null && !maker.CompletedChallengeIds.Contains(id))
				{
					maker.CompletedChallengeIds.Add(id);
				}
			}
			List<ChallengeAndMedalId> activeIds = ReadIds(data.ActiveChallengeIds, data.ActiveChallenges);
			for (int i = 0; i < activeIds.Count && i < maker.ActiveChallenges.Length; i++)
			{
				Challenge definition = maker.bucketManager.Find(activeIds[i]);
				if (maker.ActiveChallenges[i] == null && definition != null)
				{
					Challenge challenge = Copy(definition);
					challenge.StartingValue = data.ActiveChallengeStartingValues != null && i < data.ActiveChallengeStartingValues.Length ? data.ActiveChallengeStartingValues[i] : 0;
					challenge.HasBeenCompleted = maker.CompletedChallengeIds.Contains(challenge.Id);
					maker.ActiveChallenges[i] = challenge;
				}
			}
			if (data.Experience > maker.progress.ExperienceImmediate)
			{
				maker.progress.SetExperienceAuthority(data.Experience);
			}
		}

		public void Reset()
		{
			ActiveChallenges = new Challenge[NumberOfActiveChallenges];
			CompletedChallengeIds.Clear();
			progress.SetExperienceAuthority(0);
			HasChanges = true;
		}

		/// <summary>
		/// Fills every empty or completed slot with a random challenge not yet completed, counted
		/// from the profile's current stats.
		/// </summary>
		public void RecalculateActiveChallenges()
		{
			for (int i = 0; i < ActiveChallenges.Length; i++)
			{
				if (ActiveChallenges[i] != null && !ActiveChallenges[i].HasBeenCompleted)
				{
					continue;
				}
				List<Challenge> available = bucketManager.GetAvailable(CompletedChallengeIds, ActiveChallenges);
				if (available.Count == 0)
				{
					ActiveChallenges[i] = null;
					continue;
				}
				Challenge challenge = Copy(available[random.Next(available.Count)]);
				challenge.CalculateStartingValue(challenge, profile);
				ActiveChallenges[i] = challenge;
			}
			HasChanges = true;
		}

		/// <summary>
		/// The strongest aid of this kind that an active, unfinished challenge switches on for this
		/// level (or for any level, with no level set); -1 when none does, which callers take as no aid.
		/// </summary>
		public int GetGameplayEnhancerValue(ChallengeGameplayEnhancerType enhancerType, ModeType modeType, int levelId, bool hasMadeMistake, bool isRubberBandingEnabled, ConfigurationModifierSettings configurationModifierSettings, IPlayer player, List<IPlayer> allPlayersInMatch)
		{
			int value = -1;
			foreach (Challenge challenge in ActiveChallenges)
			{
				if (challenge != null && !challenge.HasBeenCompleted && challenge.Enhancer != null && challenge.Enhancer.Type == enhancerType &&
					(challenge.Enhancer.StoryLevelId == 0 || challenge.Enhancer.StoryLevelId == levelId))
				{
					value = Math.Max(value, challenge.Enhancer.Value);
				}
			}
			return value;
		}

		private static List<ChallengeAndMedalId> ReadIds(ChallengeAndMedalId[] ids, string[] names)
		{
			var result = new List<ChallengeAndMedalId>();
			if (ids != null)
			{
				result.AddRange(ids);
			}
			else if (names != null)
			{
				foreach (string name in names)
				{
					ChallengeAndMedalId id;
					result.Add(Enum.TryParse(name, out id) ? id : ChallengeAndMedalId.Null);
				}
			}
			return result;
		}

		private static Challenge Copy(Challenge definition)
		{
			return new Challenge
			{
				Id = definition.Id,
				Description = definition.Description,
				DescriptionContent0 = definition.DescriptionContent0,
				DescriptionContent1 = definition.DescriptionContent1,
				DescriptionContent2 = definition.DescriptionContent2,
				DescriptionContent3 = definition.DescriptionContent3,
				DescriptionContent4 = definition.DescriptionContent4,
				Xp = definition.Xp,
				IconBackgroundBigTexture = definition.IconBackgroundBigTexture,
				IconForegroudSmallTexture = definition.IconForegroudSmallTexture,
				IconForegroundTexture = definition.IconForegroundTexture,
				StartingStat = definition.StartingStat,
				TargetValue = definition.TargetValue,
				ChallengeBucketId = definition.ChallengeBucketId,
				Enhancer = definition.Enhancer
			};
		}

		private void OnStatIncremented(object sender, StatEvent e)
		{
			foreach (Challenge challenge in ActiveChallenges)
			{
				if (challenge == null || challenge.HasBeenCompleted || challenge.StartingStat != e.Stat || challenge.GetProgress(profile.Stats) < challenge.TargetValue)
				{
					continue;
				}
				challenge.HasBeenCompleted = true;
				if (!CompletedChallengeIds.Contains(challenge.Id))
				{
					CompletedChallengeIds.Add(challenge.Id);
				}
				progress.AddExperience(challenge.Id, challenge.Xp);
				HasChanges = true;
				if (ChallengeCompleted != null)
				{
					ChallengeCompleted(this, new ChallengeEventArgs(challenge));
				}
			}
		}
	}
}
