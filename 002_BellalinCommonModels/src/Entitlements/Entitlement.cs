using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Entitlements
{
	/// <summary>
	/// What a player's licence (SKU) allows. A new entitlement is the trial: paid features are
	/// trial-only or unavailable until a platform entitlement says otherwise.
	/// </summary>
	public class Entitlement
	{
		/// <summary>
		/// The free mobile edition, given to every Android player. Nothing in it is purchased: the
		/// story is free to play (the free-to-play build leads a new player into level 100 and
		/// limits the story by lives), so only arcade, trial-only, is left to upgrade; hosting is
		/// not available.
		/// </summary>
		public static readonly Entitlement MobileEntitlement = new Entitlement
		{
			Name = StringId.MobileSku,
			Level = 10,
			CanPlayStory = FeatureAvailability.Unlocked,
			CanUpgradeForStory = false,
			ShouldAskToRateGame = true
		};

		public Entitlement()
		{
			CanPlayStory = FeatureAvailability.TrialOnly;
			CanPlayArcade = FeatureAvailability.TrialOnly;
			CanHostMultiplayer = FeatureAvailability.NotAvailable;
			CanViewLeaderboards = FeatureAvailability.Unlocked;
			CanViewStats = FeatureAvailability.Unlocked;
			CanViewQuests = FeatureAvailability.Unlocked;
			CanGiveSteamKeys = FeatureAvailability.NotAvailable;
			CanChangeCharacter = FeatureAvailability.Unlocked;
			CanAwardStoryAchievements = FeatureAvailability.TrialOnly;
			CanAwardArcadeAchievements = FeatureAvailability.TrialOnly;
			CanAwardMultiplayerAchievements = FeatureAvailability.TrialOnly;
			CanAwardGeneralAchievements = FeatureAvailability.TrialOnly;
			CanUpgradeForStory = true;
			CanUpgradeForArcade = true;
		}

		public StringId Name { get; set; }

		/// <summary>
		/// Rank of the SKU; a higher level is an upgrade.
		/// </summary>
		public int Level { get; set; }

		public FeatureAvailability CanPlayStory { get; set; }
		public FeatureAvailability CanPlayArcade { get; set; }
		public FeatureAvailability CanHostMultiplayer { get; set; }
		public FeatureAvailability CanViewLeaderboards { get; set; }
		public FeatureAvailability CanViewStats { get; set; }
		public FeatureAvailability CanViewQuests { get; set; }
		public FeatureAvailability CanGiveSteamKeys { get; set; }
		public FeatureAvailability CanChangeCharacter { get; set; }
		public FeatureAvailability CanAwardStoryAchievements { get; set; }
		public FeatureAvailability CanAwardArcadeAchievements { get; set; }
		public FeatureAvailability CanAwardMultiplayerAchievements { get; set; }
		public FeatureAvailability CanAwardGeneralAchievements { get; set; }
		public bool CanJoinInProgress { get; set; }
		public bool CanHostOnlineMatches { get; set; }
		public bool CanUseInfinipuzzleModifiers { get; set; }
		public bool CanEnablePartyMode { get; set; }
		public bool CanUpgradeForStory { get; set; }
		public bool CanUpgradeForArcade { get; set; }
		public bool CanUpgradeToStarterPack { get; set; }
		public bool ShouldAskToRateGame { get; set; }
	}
}
