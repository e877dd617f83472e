using System.Collections.Generic;

using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Achievements
{
	/// <summary>
	/// Awards achievements through the platform, each once per player. The player's entitlement
	/// decides per category: unlocked awards at once; trial-only keeps the achievement pending
	/// (and asks the lobby to show the upsell) until an upgrade unlocks the category; not
	/// available drops it. Progress achievements complete once their goal is reached.
	/// </summary>
	public class AchievementTracker
	{
		/// <summary>
		/// Earned by trial players, awarded once their entitlement allows it.
		/// </summary>
		public static readonly List<KeyValuePair<PlayerId, AchievementId>> PendingAchievements = new List<KeyValuePair<PlayerId, AchievementId>>();

		/// <summary>
		/// Pending achievements the lobby has not yet told their player about.
		/// </summary>
		public static readonly List<KeyValuePair<PlayerId, AchievementId>> PendingAlertAchievements = new List<KeyValuePair<PlayerId, AchievementId>>();

		/// <summary>
		/// The progress needed for achievements that count up to a goal.
		/// </summary>
		private static readonly Dictionary<AchievementId, int> Goals = new Dictionary<AchievementId, int>
		{
			{ AchievementId.Complete25Challenges, 25 }
		};

		private readonly IPlatformServices platformServices;
		private readonly HashSet<KeyValuePair<PlayerId, AchievementId>> awarded = new HashSet<KeyValuePair<PlayerId, AchievementId>>();

		public AchievementTracker(IPlatformServices platformServices)
		{
			this.platformServices = platformServices;
		}

		public static AchievementTracker Instance { get; set; }

		public static bool ContainsPlayerId(List<KeyValuePair<PlayerId, AchievementId>> achievements, PlayerId playerId)
		{
			foreach (KeyValuePair<PlayerId, AchievementId> achievement in achievements)
			{
				if (achievement.Key == playerId)
				{
					return true;
				}
			}
			return false;
		}

		public static void RemovePlayerId(List<KeyValuePair<PlayerId, AchievementId>> achievements, PlayerId playerId)
		{
			achievements.RemoveAll(achievement => achievement.Key == playerId);
		}

		/// <summary>
		/// Awards the player's pending achievements whose category the entitlement now unlocks and
		/// drops the rest of theirs.
		/// </summary>
		public static void ClearPendingAchievements(IPlayerProfile profile, Entitlement entitlement)
		{
			var pending = PendingAchievements.FindAll(achievement => achievement.Key == profile.PlayerId);
			RemovePlayerId(PendingAchievements, profile.PlayerId);
			RemovePlayerId(PendingAlertAchievements, profile.PlayerId);
			foreach (KeyValuePair<PlayerId, AchievementId> achievement in pending)
			{
				if (Instance != null && GetAvailability(entitlement, achievement.Value) == FeatureAvailability.Unlocked)
				{
					Instance.Award(profile.PlayerId, achievement.Value);
				}
			}
		}

		public void CompleteAchievementDirect(IPlayerProfile profile, AchievementId achievementId)
		{
			if (profile == null)
			{
				return;
			}
			var achievement = new KeyValuePair<PlayerId, AchievementId>(profile.PlayerId, achievementId);
			switch (GetAvailability(profile.Entitlement, achievementId))
			{
				case FeatureAvailability.Unlocked:
					Award(profile.PlayerId, achievementId);
					break;
				case FeatureAvailability.TrialOnly:
					if (!awarded.Contains(achievement) && !PendingAchievements.Contains(achievement))
					{
						PendingAchievements.Add(achievement);
						PendingAlertAchievements.Add(achievement);
					}
					break;
			}
		}

		public void UpdateAchievementProgress(IPlayerProfile profile, AchievementId achievementId, int progress)
		{
			int goal;
			if (Goals.TryGetValue(achievementId, out goal) && progress >= goal)
			{
				CompleteAchievementDirect(profile, achievementId);
			}
		}

		/// <summary>
		/// Story achievements follow the story entitlement, the arcade modes' the arcade one, and
		/// the rest the general one. A profile with no entitlement awards nothing.
		/// </summary>
		private static FeatureAvailability GetAvailability(Entitlement entitlement, AchievementId achievementId)
		{
			if (entitlement == null)
			{
				return FeatureAvailability.NotAvailable;
			}
			string name = achievementId.ToString();
			if (name.StartsWith("CompleteWorld") || name.StartsWith("CompleteStory") || name.StartsWith("Act") || achievementId == AchievementId.Complete3StarPuzzle || achievementId == AchievementId.MinimumMovesPuzzle)
			{
				return entitlement.CanAwardStoryAchievements;
			}
			if (name.StartsWith("Heartbeat") || name.StartsWith("Marathon") || name.StartsWith("Infinipuzzle"))
			{
				return entitlement.CanAwardArcadeAchievements;
			}
			return entitlement.CanAwardGeneralAchievements;
		}

		private void Award(PlayerId playerId, AchievementId achievementId)
		{
			if (awarded.Add(new KeyValuePair<PlayerId, AchievementId>(playerId, achievementId)))
			{
				platformServices.MarkAchievementAsComplete(playerId, achievementId);
			}
		}
	}
}
