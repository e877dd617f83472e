/*
 * Describes the state one profile saves: its settings, the one-time tutorial and popup flags,
 * unlocks, lives and per-level records. Settings that are synced come in pairs of a value and a
 * uint version property. The volumes, mute, culture and the Has* flags have no version. The
 * MarkLevel* methods record progress into Levels, and MarkAsLatest drains the per-level deltas
 * that those marks build up.
 */
using System.Collections.Generic;
using System.Globalization;

using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// A profile's saved settings and level progress. Each synced setting carries a version (the
	/// time it was set) so two saves can be merged field by field.
	/// </summary>
	public interface IPlayerSettings
	{
		/// <summary>
		/// This flag says a save is due. It has a public setter, so the owner can lower it once the
		/// data is written.
		/// </summary>
		bool HasChanges { get; set; }
		bool IsLegacySave { get; set; }
		/// <summary>
		/// Not versioned. In the PlayerSettings merge it is copied only from a local source.
		/// </summary>
		int NumberOfFailedNetworkReads { get; set; }

		/// <summary>
		/// Null means no choice has been made yet. Reset in PlayerSettings puts these nullable
		/// selections back to null.
		/// </summary>
		int? CharacterIndex { get; set; }
		uint CharacterIndexVersion { get; set; }
		int CurrentHandicap { get; set; }
		uint CurrentHandicapVersion { get; set; }
		PlayerType[] DefaultPlayerTypes { get; set; }
		uint DefaultPlayerTypesVersion { get; set; }
		int? CurrentSelectedWorld { get; set; }
		uint CurrentSelectedWorldVersion { get; set; }
		int? CurrentSelectedLevelId { get; set; }
		uint CurrentSelectedLevelIdVersion { get; set; }

		bool HasMoved { get; set; }
		bool HasFired { get; set; }
		bool HasSnapped { get; set; }
		bool HasRaisedMarathonGlass { get; set; }
		bool HasShownMatchExactlyThreeNote { get; set; }
		bool HasShownRateGamePopup { get; set; }

		bool ShouldAnimateBlocks { get; set; }
		uint ShouldAnimateBlocksVersion { get; set; }
		bool ShouldVibrate { get; set; }
		uint ShouldVibrateVersion { get; set; }
		bool ShouldHoldToPause { get; set; }
		uint ShouldHoldToPauseVersion { get; set; }
		bool ShowSimulationsOnLeft { get; set; }
		uint ShowSimulationsOnLeftVersion { get; set; }

		/// <summary>
		/// The volumes, mute and culture carry no version. A merge takes them whole from the local
		/// copy and ignores them from any other copy.
		/// </summary>
		int SoundVolume { get; set; }
		int MusicVolume { get; set; }
		int VoiceVolume { get; set; }
		bool ShouldMute { get; set; }

		ColorMode ColorMode { get; set; }
		uint ColorModeVersion { get; set; }
		bool UseSystemCulture { get; set; }
		CultureInfo CultureInfo { get; set; }

		LimitSettings FreeplaySettings { get; set; }
		uint FreeplaySettingsVersion { get; set; }
		LimitSettings EliminationSettings { get; set; }
		uint EliminationSettingsVersion { get; set; }
		LimitSettings TugOfWarSettings { get; set; }
		uint TugOfWarSettingsVersion { get; set; }
		LimitSettings PuzzleRaceSettings { get; set; }
		uint PuzzleRaceSettingsVersion { get; set; }
		LimitSettings InfinipuzzleSettings { get; set; }
		uint InfinipuzzleSettingsVersion { get; set; }
		LimitSettings PracticePuzzleSettings { get; set; }
		uint PracticePuzzleSettingsVersion { get; set; }
		MultiplayerSettings MultiplayerSettings { get; set; }
		uint MultiplayerSettingsVersion { get; set; }

		byte MultiplayerGamesRemaining { get; set; }
		uint MultiplayerGamesRemainingVersion { get; set; }
		int DateLastPlayed { get; set; }
		uint DateLastPlayedVersion { get; set; }

		/// <summary>
		/// These have no setter, so only the implementation replaces them, as Reset does. Merges
		/// change their contents in place.
		/// </summary>
		UnlockableSettings UnlockableSettings { get; }
		LivesManager LivesManager { get; }
		Dictionary<int, LevelStatus> Levels { get; set; }
		/// <summary>
		/// Worked out from Levels on each read, not stored.
		/// </summary>
		int NumberOfAvailableSkips { get; }

		/// <summary>
		/// In PlayerSettings, reading a status never adds a record to Levels. Only the MarkLevel*
		/// methods add records.
		/// </summary>
		LevelStatus GetLevelStatus(int levelId);
		void MarkLevelAsStarted(int levelId);
		void MarkLevelAsSeen(int levelId);
		void MarkLevelAsSkipped(int levelId, bool isSkipped);
		void MarkLevelAsAttempted(int levelId, int elapsedTime);
		void MarkLevelAsCompleted(int levelId, int elapsedTime);

		/// <summary>
		/// Takes the unsynced level deltas as rows of (level id, attempts, time spent) and clears
		/// them.
		/// </summary>
		int[,] MarkAsLatest();
		void Reset();
	}
}
