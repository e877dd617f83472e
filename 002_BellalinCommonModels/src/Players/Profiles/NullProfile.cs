/*
 * Implements IPlayerProfile for a profile that carries only an id: most settings and progress
 * properties forward to a PlayerSettings made in the constructor, and the level-marking and status
 * methods pass it SelectedLevelId. Challenges, EntitlementManager and Entitlement are null,
 * IsLocal, HasNetworkProfile and IsFreeToPlay are false, CultureChanged keeps no handlers, and
 * saving, deleting and disposing do nothing beyond running a save callback. Replacing
 * PlayerSettings through its setter moves where every forwarding property reads and writes.
 */
using System;
using System.Globalization;

using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// A profile that is only an id: it is never saved, has no challenges or entitlement, and its
	/// settings live in memory. Remote profiles hand it to their null challenge maker.
	/// </summary>
	public sealed class NullProfile : IPlayerProfile
	{
		/// <summary>
		/// Every forwarding property goes through the PlayerSettings made here, so assigning null
		/// to PlayerSettings later makes those properties throw NullReferenceException.
		/// </summary>
		public NullProfile(PlayerId playerId)
		{
			PlayerId = playerId;
			Name = string.Empty;
			PlayerSettings = new PlayerSettings(false);
			Stats = new StatTracker(this);
			DancingAvatar = new DancingAvatar();
			PlatformServicesType = PlatformServicesType.Other;
		}

		/// <summary>
		/// The empty add and remove accessors drop subscribers, so changing CultureInfo here never
		/// notifies anyone.
		/// </summary>
		public event EventHandler CultureChanged
		{
			add { }
			remove { }
		}

		public PlayerId PlayerId { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// Fixed at false whatever the id holds.
		/// </summary>
		public bool IsLocal { get { return false; } }
		public bool IsMutingLocalMachine { get; set; }
		public uint GuestId { get; set; }
		public bool HasUpdated { get; set; }
		/// <summary>
		/// Null rather than an empty maker; Player.Challenges passes this straight through, so
		/// callers of either must handle null.
		/// </summary>
		public IChallengeMaker Challenges { get { return null; } }
		public IPlayerSettings PlayerSettings { get; set; }
		public IStatTracker Stats { get; set; }
		/// <summary>
		/// Gives 0 when the nullable setting is unset, so an unset character and character 0 look
		/// the same; Player.AvatarType casts this same number.
		/// </summary>
		public int CharacterIndex { get { return PlayerSettings.CharacterIndex.GetValueOrDefault(); } set { PlayerSettings.CharacterIndex = value; } }
		public PlayerType[] DefaultPlayerTypes { get { return PlayerSettings.DefaultPlayerTypes; } set { PlayerSettings.DefaultPlayerTypes = value; } }
		public int Handicap { get { return PlayerSettings.CurrentHandicap; } set { PlayerSettings.CurrentHandicap = value; } }
		public int FirstPlayedRoundId { get; set; }
		public uint LastTick { get; set; }
		public int SelectedWorld { get { return PlayerSettings.CurrentSelectedWorld.GetValueOrDefault(); } set { PlayerSettings.CurrentSelectedWorld = value; } }
		/// <summary>
		/// Also 0 when no level is selected, and that 0 then flows into the Mark methods and
		/// GetCurrentLevelStatus below.
		/// </summary>
		public int SelectedLevelId { get { return PlayerSettings.CurrentSelectedLevelId.GetValueOrDefault(); } set { PlayerSettings.CurrentSelectedLevelId = value; } }
		public UnlockableSettings UnlockableSettings { get { return PlayerSettings.UnlockableSettings; } }
		public LimitSettings TugOfWarSettings { get { return PlayerSettings.TugOfWarSettings; } set { PlayerSettings.TugOfWarSettings = value; } }
		public LimitSettings PuzzleRaceSettings { get { return PlayerSettings.PuzzleRaceSettings; } set { PlayerSettings.PuzzleRaceSettings = value; } }
		public LimitSettings EliminationSettings { get { return PlayerSettings.EliminationSettings; } set { PlayerSettings.EliminationSettings = value; } }
		public LimitSettings FreeplaySettings { get { return PlayerSettings.FreeplaySettings; } set { PlayerSettings.FreeplaySettings = value; } }
		public LimitSettings InfinipuzzleSettings { get { return PlayerSettings.InfinipuzzleSettings; } set { PlayerSettings.InfinipuzzleSettings = value; } }
		public LimitSettings PracticePuzzleSettings { get { return PlayerSettings.PracticePuzzleSettings; } set { PlayerSettings.PracticePuzzleSettings = value; } }
		public bool HasMoved { get { return PlayerSettings.HasMoved; } set { PlayerSettings.HasMoved = value; } }
		public bool HasFired { get { return PlayerSettings.HasFired; } set { PlayerSettings.HasFired = value; } }
		public bool HasSnapped { get { return PlayerSettings.HasSnapped; } set { PlayerSettings.HasSnapped = value; } }
		public bool HasRaisedMarathonGlass { get { return PlayerSettings.HasRaisedMarathonGlass; } set { PlayerSettings.HasRaisedMarathonGlass = value; } }
		public bool HasShownMatchExactlyThreeNote { get { return PlayerSettings.HasShownMatchExactlyThreeNote; } set { PlayerSettings.HasShownMatchExactlyThreeNote = value; } }
		public bool HasShownRateGamePopup { get { return PlayerSettings.HasShownRateGamePopup; } set { PlayerSettings.HasShownRateGamePopup = value; } }
		public MultiplayerSettings MultiplayerSettings { get { return PlayerSettings.MultiplayerSettings; } set { PlayerSettings.MultiplayerSettings = value; } }
		public bool InMenu { get; set; }
		public bool IsReady { get; set; }
		public int Slot { get; set; }
		public int LastRank { get; set; }
		public IPicture Picture { get; set; }
		/// <summary>
		/// Changes only through SetPlatformServicesType; the constructor starts it at Other.
		/// </summary>
		public PlatformServicesType PlatformServicesType { get; private set; }
		public DancingAvatar DancingAvatar { get; private set; }
		public EntitlementManager EntitlementManager { get { return null; } }
		public Entitlement Entitlement { get { return null; } }
		public bool IsLoggedInOnPlatform { get; set; }
		public VoiceState VoiceState { get; set; }
		public int SoundVolume { get { return PlayerSettings.SoundVolume; } set { PlayerSettings.SoundVolume = value; } }
		public int MusicVolume { get { return PlayerSettings.MusicVolume; } set { PlayerSettings.MusicVolume = value; } }
		public int VoiceVolume { get { return PlayerSettings.VoiceVolume; } set { PlayerSettings.VoiceVolume = value; } }
		public bool ShouldMute { get { return PlayerSettings.ShouldMute; } set { PlayerSettings.ShouldMute = value; } }
		public bool ShouldAnimateBlocks { get { return PlayerSettings.ShouldAnimateBlocks; } set { PlayerSettings.ShouldAnimateBlocks = value; } }
		public bool ShouldVibrate { get { return PlayerSettings.ShouldVibrate; } set { PlayerSettings.ShouldVibrate = value; } }
		public bool ShouldHoldToPause { get { return PlayerSettings.ShouldHoldToPause; } set { PlayerSettings.ShouldHoldToPause = value; } }
		public bool ShowSimulationsOnLeft { get { return PlayerSettings.ShowSimulationsOnLeft; } set { PlayerSettings.ShowSimulationsOnLeft = value; } }
		public bool HasNetworkProfile { get { return false; } }
		public CultureInfo CultureInfo { get { return PlayerSettings.CultureInfo; } set { PlayerSettings.CultureInfo = value; } }
		public ColorMode ColorMode { get { return PlayerSettings.ColorMode; } set { PlayerSettings.ColorMode = value; } }
		public int NumberOfAvailableSkips { get { return PlayerSettings.NumberOfAvailableSkips; } }
		public LivesManager LivesManager { get { return PlayerSettings.LivesManager; } }
		public bool IsFreeToPlay { get { return false; } }

		public void SetPlatformServicesType(PlatformServicesType platformServicesType)
		{
			PlatformServicesType = platformServicesType;
		}

		/// <summary>
		/// Marks whatever SelectedLevelId holds, so the level must be selected first; with none
		/// selected the call targets level 0.
		/// </summary>
		public void MarkCurrentLevelAsStarted()
		{
			PlayerSettings.MarkLevelAsStarted(SelectedLevelId);
		}

		public void MarkCurrentLevelAsSkipped()
		{
			PlayerSettings.MarkLevelAsSkipped(SelectedLevelId, true);
		}

		public void MarkCurrentLevelAsSeen()
		{
			PlayerSettings.MarkLevelAsSeen(SelectedLevelId);
		}

		/// <summary>
		/// Unlike the other Mark methods, this one takes the level id from the caller instead of
		/// SelectedLevelId, so completion is recorded against the given id even when another level
		/// is selected.
		/// </summary>
		public void MarkCurrentLevelAsCompleted(int levelId, int elapsedTime)
		{
			PlayerSettings.MarkLevelAsCompleted(levelId, elapsedTime);
		}

		public void MarkCurrentLevelAsAttempted(int elapsedTime)
		{
			PlayerSettings.MarkLevelAsAttempted(SelectedLevelId, elapsedTime);
		}

		/// <summary>
		/// Nothing is saved; a callback runs at once.
		/// </summary>
		public void AttemptToSaveGame(Action onSaveCompleted, bool forceSave)
		{
			// A null callback is allowed; a given one runs synchronously before this method
			// returns, whatever forceSave says.
			if (onSaveCompleted != null)
			{
				onSaveCompleted();
			}
		}

		/// <summary>
		/// Empty, as nothing is ever saved for this profile.
		/// </summary>
		public void DeleteSavedGame()
		{
		}

		public LevelStatus GetLevelStatus(int levelId)
		{
			return PlayerSettings.GetLevelStatus(levelId);
		}

		public LevelStatus GetCurrentLevelStatus()
		{
			return PlayerSettings.GetLevelStatus(SelectedLevelId);
		}

		/// <summary>
		/// The only place Name changes; the constructor starts it as an empty string.
		/// </summary>
		public void UpdateName(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Leaves Stats, PlayerSettings and DancingAvatar as they are.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
