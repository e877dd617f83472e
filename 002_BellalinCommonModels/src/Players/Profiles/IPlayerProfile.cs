/*
 * Declares everything the game reads and writes about one player: identity, saved settings and
 * level progress, audio and display options, stats, challenges and entitlement. NullProfile
 * implements it for profiles that are only an id, forwarding most settings to an in-memory
 * PlayerSettings, while Player reads its name, stats, challenges, character and vibration choice
 * through it.
 */
using System;
using System.Globalization;

using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// A player's identity, saved settings, stats, challenges and entitlement.
	/// </summary>
	public interface IPlayerProfile : IDisposable
	{
		event EventHandler CultureChanged;

		/// <summary>
		/// Player and PlayerProfileFactory read PlayerId.PlayerType to tell what seat a profile
		/// belongs to; a network seat whose profile id holds a robot type is shown as that robot.
		/// </summary>
		PlayerId PlayerId { get; }
		string Name { get; }
		bool IsLocal { get; }
		bool IsMutingLocalMachine { get; set; }
		uint GuestId { get; set; }
		bool HasUpdated { get; set; }
		IChallengeMaker Challenges { get; }
		IPlayerSettings PlayerSettings { get; set; }
		IStatTracker Stats { get; set; }
		/// <summary>
		/// Player copies this from the old profile into a new seat profile when the seat changes
		/// type, so the character survives the change; Player.AvatarType is this number cast.
		/// </summary>
		int CharacterIndex { get; set; }
		PlayerType[] DefaultPlayerTypes { get; set; }
		int Handicap { get; set; }
		int FirstPlayedRoundId { get; set; }
		uint LastTick { get; set; }
		int SelectedWorld { get; set; }
		int SelectedLevelId { get; set; }
		UnlockableSettings UnlockableSettings { get; }
		LimitSettings TugOfWarSettings { get; set; }
		LimitSettings PuzzleRaceSettings { get; set; }
		LimitSettings EliminationSettings { get; set; }
		LimitSettings FreeplaySettings { get; set; }
		LimitSettings InfinipuzzleSettings { get; set; }
		LimitSettings PracticePuzzleSettings { get; set; }
		bool HasMoved { get; set; }
		bool HasFired { get; set; }
		bool HasSnapped { get; set; }
		bool HasRaisedMarathonGlass { get; set; }
		bool HasShownMatchExactlyThreeNote { get; set; }
		bool HasShownRateGamePopup { get; set; }
		MultiplayerSettings MultiplayerSettings { get; set; }
		bool InMenu { get; set; }
		bool IsReady { get; set; }
		int Slot { get; set; }
		int LastRank { get; set; }
		IPicture Picture { get; set; }
		PlatformServicesType PlatformServicesType { get; }
		DancingAvatar DancingAvatar { get; }
		EntitlementManager EntitlementManager { get; }
		Entitlement Entitlement { get; }
		bool IsLoggedInOnPlatform { get; set; }
		VoiceState VoiceState { get; set; }
		int SoundVolume { get; set; }
		int MusicVolume { get; set; }
		int VoiceVolume { get; set; }
		bool ShouldMute { get; set; }
		bool ShouldAnimateBlocks { get; set; }
		/// <summary>
		/// Player.Rumble checks this before shaking the controller.
		/// </summary>
		bool ShouldVibrate { get; set; }
		bool ShouldHoldToPause { get; set; }
		bool ShowSimulationsOnLeft { get; set; }
		bool HasNetworkProfile { get; }
		CultureInfo CultureInfo { get; set; }
		ColorMode ColorMode { get; set; }
		int NumberOfAvailableSkips { get; }
		/// <summary>
		/// PlayerProfileFactory sets its EventTracker without a null check when the profile becomes
		/// primary.
		/// </summary>
		LivesManager LivesManager { get; }
		bool IsFreeToPlay { get; }

		void SetPlatformServicesType(PlatformServicesType platformServicesType);
		void MarkCurrentLevelAsStarted();
		void MarkCurrentLevelAsSkipped();
		void MarkCurrentLevelAsSeen();
		void MarkCurrentLevelAsCompleted(int levelId, int elapsedTime);
		void MarkCurrentLevelAsAttempted(int elapsedTime);
		/// <summary>
		/// NullProfile runs onSaveCompleted at once without saving, so the callback firing doesn't
		/// prove anything was stored.
		/// </summary>
		void AttemptToSaveGame(Action onSaveCompleted, bool forceSave);
		void DeleteSavedGame();
		LevelStatus GetLevelStatus(int levelId);
		LevelStatus GetCurrentLevelStatus();
		void UpdateName(string name);
	}
}
