using System;

using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Experience and rank. Experience earned during a match is pending until the lobby flushes
	/// it; ExperienceImmediate already counts it. Each rank costs 100 experience more than the one
	/// before (rank 2 at 100, rank 3 at 300, rank 4 at 600, ...).
	/// </summary>
	public class Progress : IProgress
	{
		private const int ExperiencePerRankStep = 100;

		private readonly IPlayerProfile profile;
		private int experience;
		private int pendingExperience;
		private IScoreboardSetResult leaderboardResult;
		private IScoreboardSetResult questsResult;

		public Progress(IPlayerProfile profile)
		{
			this.profile = profile;
			LevelAtStartOfMatch = Level;
		}

		/// <summary>
		/// Where leaderboard experience goes; without one nothing is recorded.
		/// </summary>
		public static IScoreboardService ScoreboardService { get; set; }

		public int ExperienceImmediate
		{
			get { return experience + pendingExperience; }
		}

		/// <summary>
		/// The experience shown so far while earned experience is being animated in.
		/// </summary>
		public int DisplayedExperience { get; private set; }

		public int Level
		{
			get { return CalculateLevelForExperience(ExperienceImmediate); }
		}

		public int LevelAtStartOfMatch { get; private set; }

		public bool HasChanges { get; set; }

		public static int CalculateLevelForExperience(int experience)
		{
			int level = 1;
			int needed = ExperiencePerRankStep;
			while (experience >= needed)
			{
				experience -= needed;
				level++;
				needed += ExperiencePerRankStep;
			}
			return level;
		}

		public void AddExperience(ChallengeAndMedalId source, int experience)
		{
			if (experience > 0)
			{
				pendingExperience += experience;
				HasChanges = true;
			}
		}

		/// <summary>
		/// Commits the match's experience; the rank reached is the one the next match starts from.
		/// </summary>
		public void FlushPendingExperience()
		{
			experience += pendingExperience;
			pendingExperience = 0;
			DisplayedExperience = experience;
			LevelAtStartOfMatch = Level;
		}

		public void AnimateExperience(int experience)
		{
			DisplayedExperience = Math.Min(ExperienceImmediate, DisplayedExperience + experience);
		}

		/// <summary>
		/// The host's (or the save's) value replaces this one.
		/// </summary>
		public void SetExperienceAuthority(int experience)
		{
			this.experience = experience;
			pendingExperience = 0;
			DisplayedExperience = experience;
		}

		public void RecordToLeaderboard()
		{
			if (ScoreboardService != null && profile != null)
			{
				var score = new Score(ScoreboardId.OverallXp, null, 0, profile.CharacterIndex, ExperienceImmediate, profile.PlatformServicesType, profile);
				// The previous submission is let go; SaveHighScore may return null.
				if (leaderboardResult != null)
				{
					leaderboardResult.Dispose();
				}
				leaderboardResult = ScoreboardService.SaveHighScore(ScoreboardId.OverallXp, score);
				// The quests board counts the quests completed, for profiles that keep quests.
				if (profile.Challenges != null)
				{
					var quests = new Score(ScoreboardId.Quests, null, 0, profile.CharacterIndex, profile.Challenges.TotalChallengeCount, profile.PlatformServicesType, profile);
					if (questsResult != null)
					{
						questsResult.Dispose();
					}
					questsResult = ScoreboardService.SaveHighScore(ScoreboardId.Quests, quests);
				}
			}
		}
	}
}
