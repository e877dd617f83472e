/*
 * Holds one player's profile and acts as the front for its PlayerSettings. The first constructor
 * builds a local profile: it loads saved data through the repository, then wires up challenges and
 * the dancing avatar. The second builds a remote profile with no repository and a null challenge
 * maker. Most properties forward to PlayerSettings, and many setters also stamp a matching Version
 * field with Constants.Now(). Level marks and completed challenges go through AttemptToSaveGame,
 * which limits writes to one per LastTick. Dispose forces a final save for local profiles.
 */
using System;
using System.Globalization;

using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;
using Bellalin.Common.Models.Network.Graphics;

namespace Bellalin.Common.Models.Players.Profiles
{
	public class NetworkProfile : INetworkProfile
	{
		// Public Routines
		public NetworkProfile(PlayerId playerId, string name, IPlayerRepository playerRepository, ISettings settings, PlatformServicesType platformServicesType, EntitlementManager entitlementManager)
		{
			IsLocal = true;
			SetPlayerId(playerId, Models.Players.PlayerId.Empty);
			this.playerRepository = playerRepository;
			// LastTick starts at 0, so MaxValue here lets the first AttemptToSaveGame write
			// instead of being skipped as a same-tick save.
			tickForLastSave = uint.MaxValue;
			this.entitlementManager = entitlementManager;
			IsFreeToPlay = settings.GameServiceSettings.IsFreeToPlay;
			PlayerSettings = new PlayerSettings(settings.GameServiceSettings.IsFreeToPlay);
			Stats = new StatTracker(this);
			Challenges = new ChallengeMaker(new RandomHelper(), this, new ChallengeBucketManager());
			// Load runs after PlayerSettings, Stats and Challenges are assigned, so those members
			// are non-null when it is handed this profile; everything below reads what it loaded.
			this.playerRepository.Load(this, PlayerId);
			// When no index was loaded, a random unlocked avatar is assigned through the
			// CharacterIndex setter. If that random value is 0, it equals GetValueOrDefault() of
			// the null index, so nothing is written and the stored index stays null.
			CharacterIndex = PlayerSettings.CharacterIndex.HasValue ? PlayerSettings.CharacterIndex.Value : PlayerSettings.UnlockableSettings.GetRandomUnlockedAvatar();
			Handicap = PlayerSettings.CurrentHandicap;
			// This default is assigned straight to PlayerSettings, so unlike the
			// MultiplayerSettings setter it stamps no MultiplayerSettingsVersion.
			if (PlayerSettings.MultiplayerSettings == null)
			{
				PlayerSettings.MultiplayerSettings = new MultiplayerSettings
				{
					DefaultModeType = ModeType.PuzzleRace,
					BattleModeLastPlayed = ModeType.Elimination
				};
			}
			HistoryAckManager = new HistoryAckManager();
			IsMutingLocalMachine = true;
			MessageQueue = new MessageQueue();
			PlatformServicesType = platformServicesType;
			PlayerHistory = new PlayerHistory();
			// Only local profiles subscribe; Dispose removes the handler under the same repository
			// check.
			Challenges.ChallengeCompleted += OnChallengeCompleted;
			UpdateName(name);
			// The avatar starts disabled and takes the CharacterIndex resolved above, so it must
			// be built after Load.
			DancingAvatar = new DancingAvatar();
			DancingAvatar.IsEnabled = false;
			DancingAvatar.CharacterIndex = CharacterIndex;
			DancingAvatar.CanChangeAvatar = true;
			IsLoggedInOnPlatform = true;
		}

		/// <summary>
		/// Remote profile: with no repository, saves only run callbacks, and deletes and Dispose do
		/// nothing. DancingAvatar is not created here and stays null, and MultiplayerSettings gets
		/// no default.
		/// </summary>
		public NetworkProfile(PlayerId playerId, string name, IStatTracker stats, EntitlementManager entitlementManager)
		{
			this.entitlementManager = entitlementManager;
			IsLocal = false;
			playerRepository = null;
			IsFreeToPlay = false;
			PlayerSettings = new PlayerSettings(false);
			// A supplied stat tracker is kept; a null one is replaced by a fresh tracker bound to
			// this profile.
			Stats = stats ?? new StatTracker(this);
			Challenges = new NullChallengeMaker(new NullProfile(playerId), playerId.PlayerType);
			HistoryAckManager = new HistoryAckManager();
			MessageQueue = new MessageQueue();
			PlatformServicesType = PlatformServicesType.Other;
			PlayerHistory = new PlayerHistory();
			SetPlayerId(playerId, Models.Players.PlayerId.Empty);
			UpdateName(name);
			IsLoggedInOnPlatform = true;
		}

		/// <summary>
		/// Raised only by the CultureInfo setter, with null event args.
		/// </summary>
		public event EventHandler CultureChanged;

		public bool IsLocal { get; private set; }
		public bool IsMutingLocalMachine { get; set; }
		public string Name { get; protected set; }
		public uint GuestId { get; set; }
		public IChallengeMaker Challenges { get; private set; }
		public IPlayerSettings PlayerSettings { get; set; }
		public IStatTracker Stats { get; set; }
		public bool HasUpdated { get; set; }

		/// <summary>
		/// Reads 0 when no index is stored; the setter writes and stamps the version only when the
		/// value differs from that reading.
		/// </summary>
		public int CharacterIndex { 
			get 
			{ 
				return PlayerSettings.CharacterIndex.GetValueOrDefault();
			} 
			
			set 
			{
				if (PlayerSettings.CharacterIndex.GetValueOrDefault() != value)
				{
					PlayerSettings.CharacterIndex = value;
					PlayerSettings.CharacterIndexVersion = Constants.Now();
				}
			}
		}

		/// <summary>
		/// Unlike CharacterIndex and Handicap, this setter and the world, level and LimitSettings
		/// setters below stamp the version on every set, even when the value is unchanged.
		/// </summary>
		public PlayerType[] DefaultPlayerTypes
		{
			get
			{
				return PlayerSettings.DefaultPlayerTypes;
			}
			set
			{
				PlayerSettings.DefaultPlayerTypes = value;
				PlayerSettings.DefaultPlayerTypesVersion = Constants.Now();
			}
		}

		/// <summary>
		/// Stamps CurrentHandicapVersion only on an actual change.
		/// </summary>
		public int Handicap {
			get
			{
				return PlayerSettings.CurrentHandicap;
			}

			set
			{
				if (PlayerSettings.CurrentHandicap != value)
				{
					PlayerSettings.CurrentHandicap = value;
					PlayerSettings.CurrentHandicapVersion = Constants.Now();
				}
			}
		}

		public int FirstPlayedRoundId { get; set; }
		public uint LastTick { get; set; }
		
		public int SelectedWorld
		{
			get
			{
				return PlayerSettings.CurrentSelectedWorld.GetValueOrDefault();
			}
			set
			{
				PlayerSettings.CurrentSelectedWorld = value;
				PlayerSettings.CurrentSelectedWorldVersion = Constants.Now();
			}
		}
		
		public int SelectedLevelId { 
			get 
			{ 
				return PlayerSettings.CurrentSelectedLevelId.GetValueOrDefault();
			} 
			
			set 
			{ 
				PlayerSettings.CurrentSelectedLevelId = value;
				PlayerSettings.CurrentSelectedLevelIdVersion = Constants.Now();
			}
		}

		public UnlockableSettings UnlockableSettings
		{
			get
			{
				return PlayerSettings.UnlockableSettings;
			}
		}

		public LimitSettings TugOfWarSettings
		{
			get
			{
				return PlayerSettings.TugOfWarSettings;
			}
			set
			{
				PlayerSettings.TugOfWarSettings = value;
				PlayerSettings.TugOfWarSettingsVersion = Constants.Now();
			}
		}

		public LimitSettings PuzzleRaceSettings
		{
			get
			{
				return PlayerSettings.PuzzleRaceSettings;
			}
			set
			{
				PlayerSettings.PuzzleRaceSettings = value;
				PlayerSettings.PuzzleRaceSettingsVersion = Constants.Now();
			}
		}

		public LimitSettings EliminationSettings
		{
			get
			{
				return PlayerSettings.EliminationSettings;
			}
			set
			{
				PlayerSettings.EliminationSettings = value;
				PlayerSettings.EliminationSettingsVersion = Constants.Now();
			}
		}

		public LimitSettings FreeplaySettings
		{
			get
			{
				return PlayerSettings.FreeplaySettings;
			}
			set
			{
				PlayerSettings.FreeplaySettings = value;
				PlayerSettings.FreeplaySettingsVersion = Constants.Now();
			}
		}

		public LimitSettings InfinipuzzleSettings
		{
			get
			{
				return PlayerSettings.InfinipuzzleSettings;
			}
			set
			{
				PlayerSettings.InfinipuzzleSettings = value;
				PlayerSettings.InfinipuzzleSettingsVersion = Constants.Now();
			}
		}

		public LimitSettings PracticePuzzleSettings
		{
			get
			{
				return PlayerSettings.PracticePuzzleSettings;
			}
			set
			{
				PlayerSettings.PracticePuzzleSettings = value;
				PlayerSettings.PracticePuzzleSettingsVersion = Constants.Now();
			}
		}

		/// <summary>
		/// These tutorial flags and the volume and mute settings below forward without any version
		/// stamp.
		/// </summary>
		public bool HasMoved
		{
			get
			{
				return PlayerSettings.HasMoved;
			}
			set
			{
				PlayerSettings.HasMoved = value;
			}
		}

		public bool HasFired
		{
			get
			{
				return PlayerSettings.HasFired;
			}
			set
			{
				PlayerSettings.HasFired = value;
			}
		}

		public bool HasSnapped
		{
			get
			{
				return PlayerSettings.HasSnapped;
			}
			set
			{
				PlayerSettings.HasSnapped = value;
			}
		}

		public bool HasRaisedMarathonGlass
		{
			get
			{
				return PlayerSettings.HasRaisedMarathonGlass;
			}
			set
			{
				PlayerSettings.HasRaisedMarathonGlass = value;
			}
		}

		public bool HasShownMatchExactlyThreeNote
		{
			get
			{
				return PlayerSettings.HasShownMatchExactlyThreeNote;
			}
			set
			{
				PlayerSettings.HasShownMatchExactlyThreeNote = value;
			}
		}

		public MultiplayerSettings MultiplayerSettings
		{
			get
			{
				return PlayerSettings.MultiplayerSettings;
			}
			set
			{
				PlayerSettings.MultiplayerSettings = value;
				PlayerSettings.MultiplayerSettingsVersion = Constants.Now();
			}
		}

		public PlayerId PlayerId { get; private set; }
		public MultiplayerProfileState MultiplayerProfileState { get; set; }

		public bool InMenu { get; set; }
		public bool IsReady { get; set; }
		public int Slot { get; set; }
		public uint IntroductionTick { get; set; }
		public int LastRank { get; set; }
		public uint LocalStateHistoryTick { get; set; }
		public ulong MachineId { get; set; }
		public PlayerId MachineParentId { get; set; }
		public IHistoryAckManager HistoryAckManager { get; private set; }
		public IPicture Picture { get; set; }
		public PlatformServicesType PlatformServicesType { get; private set; }
		public IPlayerHistory PlayerHistory { get; private set; }
		public MessageQueue MessageQueue { get; private set; }
		public IVoiceChannel VoiceChannel { get; set; }
		public DancingAvatar DancingAvatar { get; private set; }

		public EntitlementManager EntitlementManager
		{
			get
			{
				return entitlementManager;
			}
		}
		/// <summary>
		/// Looked up on each read by the current PlayerId, so the result follows later SetPlayerId
		/// calls.
		/// </summary>
		public Entitlement Entitlement
		{
			get
			{ 
				return entitlementManager.GetEntitlementFor(PlayerId);
			}
		}
		public bool IsLoggedInOnPlatform { get; set; }

		public bool HasShownRateGamePopup
		{
			get
			{
				return PlayerSettings.HasShownRateGamePopup;
			}

			set
			{
				PlayerSettings.HasShownRateGamePopup = value;
			}
		}

		/// <summary>
		/// Talking decays to Quiet when no Talking set arrived in the last 300 ms. For example, set
		/// at t and read at t+200 ms gives Talking; read at t+350 ms gives Quiet, and
		/// NetworkVoiceState is reset as well. The check uses the local DateTime.Now clock.
		/// </summary>
		public VoiceState VoiceState 
		{ 
			get
			{
				if (voiceState == VoiceState.Talking)
				{
					// Append one moment of talking so we don't get invalid quiet states while we are just blocked in a drop or something
					var now = DateTime.Now;
					if ((now - lastTalkTime).TotalMilliseconds > 300)
					{
						voiceState = VoiceState.Quiet;
						NetworkVoiceState = VoiceState.Quiet;
					}
				}

				return voiceState;
			} 
			 
			// Only a Talking value refreshes lastTalkTime; any other value is stored as given.
			set 
			{
				voiceState = value;
				if (value == VoiceState.Talking)
				{
					lastTalkTime = DateTime.Now;
				}
			}
		}

		public VoiceState NetworkVoiceState { get; set; }

		/// <summary>
		/// Any non-null value makes HasNetworkProfile true for local player types.
		/// </summary>
		public byte[] AdditionalData { get; set; }

		public int SoundVolume
		{
			get
			{
				return PlayerSettings.SoundVolume;
			}

			set
			{
				PlayerSettings.SoundVolume = value;
			}
		}

		public int MusicVolume
		{
			get
			{
				return PlayerSettings.MusicVolume;
			}

			set
			{
				PlayerSettings.MusicVolume = value;
			}
		}

		public int VoiceVolume
		{
			get
			{
				return PlayerSettings.VoiceVolume;
			}

			set
			{
				PlayerSettings.VoiceVolume = value;
			}
		}

		public bool ShouldMute
		{
			get
			{
				return PlayerSettings.ShouldMute;
			}

			set
			{
				PlayerSettings.ShouldMute = value;
			}
		}

		/// <summary>
		/// These display and input preferences stamp their version on every set.
		/// </summary>
		public bool ShouldAnimateBlocks
		{
			get
			{
				return PlayerSettings.ShouldAnimateBlocks;
			}

			set
			{
				PlayerSettings.ShouldAnimateBlocks = value;
				PlayerSettings.ShouldAnimateBlocksVersion = Constants.Now();
			}
		}

		public bool ShouldVibrate
		{
			get
			{
				return PlayerSettings.ShouldVibrate;
			}

			set
			{
				PlayerSettings.ShouldVibrate = value;
				PlayerSettings.ShouldVibrateVersion = Constants.Now();
			}
		}

		public bool ShouldHoldToPause
		{
			get
			{
				return PlayerSettings.ShouldHoldToPause;
			}

			set
			{
				PlayerSettings.ShouldHoldToPause = value;
				PlayerSettings.ShouldHoldToPauseVersion = Constants.Now();
			}
		}

		public bool ShowSimulationsOnLeft
		{
			get
			{
				return PlayerSettings.ShowSimulationsOnLeft;
			}

			set
			{
				PlayerSettings.ShowSimulationsOnLeft = value;
				PlayerSettings.ShowSimulationsOnLeftVersion = Constants.Now();
			}
		}

		/// <summary>
		/// Network players and signed-in Play Games players always count. Local ones count only
		/// once AdditionalData has been attached.
		/// </summary>
		public bool HasNetworkProfile { get { return PlayerId.PlayerType == PlayerType.Network || PlayerId.PlayerType == PlayerType.ANDROID_USER || AdditionalData != null; } }

		/// <summary>
		/// A real change also turns off UseSystemCulture before listeners are told, so a handler
		/// sees the explicit culture in effect.
		/// </summary>
		public CultureInfo CultureInfo
		{
			get
			{
				return PlayerSettings.CultureInfo;
			}
			set
			{
				if (PlayerSettings.CultureInfo != value)
				{
					PlayerSettings.CultureInfo = value;
					PlayerSettings.UseSystemCulture = false;
					if (CultureChanged != null)
					{
						CultureChanged(this, null);
					}
				}
			}
		}

		public ColorMode ColorMode
		{
			get
			{
				return PlayerSettings.ColorMode;
			}

			set
			{
				PlayerSettings.ColorMode = value;
				PlayerSettings.ColorModeVersion = Constants.Now();
			}
		}

		public int NumberOfAvailableSkips { get { return PlayerSettings.NumberOfAvailableSkips; } }
		public LivesManager LivesManager { get { return PlayerSettings.LivesManager; } }

		public bool IsFreeToPlay { get; private set; }

		/// <summary>
		/// The one way to change PlatformServicesType after construction.
		/// </summary>
		public void SetPlatformServicesType(PlatformServicesType platformServicesType)
		{
			PlatformServicesType = platformServicesType;
		}

		/// <summary>
		/// The mark methods act on SelectedLevelId, then request a save that is throttled per tick.
		/// </summary>
		public void MarkCurrentLevelAsStarted()
		{
			PlayerSettings.MarkLevelAsStarted(SelectedLevelId);
			AttemptToSaveGame(null, false);
		}
		
		public void MarkCurrentLevelAsSkipped()
		{
			PlayerSettings.MarkLevelAsSkipped(SelectedLevelId, true);
			AttemptToSaveGame(null, false);
		}
		
		public void MarkCurrentLevelAsSeen()
		{
			PlayerSettings.MarkLevelAsSeen(SelectedLevelId);
			AttemptToSaveGame(null, false);
		}

		/// <summary>
		/// Status is read for SelectedLevelId before marking, while the completion is recorded for
		/// levelId. Story counts when the type is PuzzleMode or falls in [100, 1000000): 100
		/// counts, 1000000 does not. Unlocks are skipped when the story entitlement is TrialOnly.
		/// </summary>
		public void MarkCurrentLevelAsCompleted(int levelId, int elapsedTime)
		{
			LevelStatus status = GetCurrentLevelStatus();
			var storyModeOrCampaignMode = status.Type == (int)ModeType.PuzzleMode || ((int)status.Type >= FirstCustomModeType && (int)status.Type < FirstPatchModeType);
			
			PlayerSettings.MarkLevelAsCompleted(levelId, elapsedTime);

			if (storyModeOrCampaignMode && Entitlement.CanPlayStory != FeatureAvailability.TrialOnly) 
			{
				PlayerSettings.UnlockableSettings.UnlockSettingsForLevelCompletion(levelId);
			}
			
			// Re-reads SelectedLevelId's status after completion; if it is flagged skipped, the
			// skip flag is cleared for levelId.
			if (GetCurrentLevelStatus().IsSkipped)
			{
				PlayerSettings.MarkLevelAsSkipped(levelId, false);
			}

			AttemptToSaveGame(null, false);
		}

		public void MarkCurrentLevelAsAttempted(int elapsedTIme)
		{
			PlayerSettings.MarkLevelAsAttempted(SelectedLevelId, elapsedTIme);
			AttemptToSaveGame(null, false);
		}

		/// <summary>
		/// Saves at most once per LastTick, so several marks in the same tick produce a single
		/// write. A callback or forceSave always forces a save attempt. Without a repository, the
		/// callback runs at once.
		/// </summary>
		public void AttemptToSaveGame(Action onSaveCompleted, bool forceSave)
		{
			// With LastTick 5 and tickForLastSave 5, a call with no callback and no force writes
			// nothing. A callback or forceSave writes anyway. The stamp is updated after handing
			// off to the repository.
			if (playerRepository != null && (LastTick != tickForLastSave || onSaveCompleted != null || forceSave))
			{
				SaveProfile(onSaveCompleted, forceSave);
				tickForLastSave = LastTick;
			}
			else if (onSaveCompleted != null)
			{
				onSaveCompleted();
			}
		}

		public void DeleteSavedGame()
		{
			if (playerRepository != null)
			{
				playerRepository.Delete(this, PlayerId);
			}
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
		/// Only local profiles save here. The forced save calls SaveProfile directly, so
		/// tickForLastSave is left unchanged.
		/// </summary>
		public void Dispose()
		{
			if (playerRepository != null)
			{
				Challenges.ChallengeCompleted -= OnChallengeCompleted;
				SaveProfile(null, true);
			}
		}

		public void UpdateName(string name)
		{
			// HasUpdated is raised only on a real change and is never cleared here.
			if (name != Name)
			{
				Name = name;
				HasUpdated = true;
			}
		}

		public void SetPlayerId(PlayerId playerId, PlayerId machineParentId)
		{
			// Computed from the old id before it is overwritten. Machine ids are recomputed when
			// the old id was Empty or fake, or when an explicit parent is given. Replacing a real
			// id with an Empty parent keeps the old MachineParentId.
			var idHasChanged = PlayerId == Models.Players.PlayerId.Empty || PlayerId.IsFake || machineParentId != Players.PlayerId.Empty;
			PlayerId = playerId;

			if (idHasChanged)
			{
				// The parent is taken in this order: the explicit parent, then playerId's
				// ParentPlayer if it has one, else playerId itself. MachineId is that parent's
				// NetworkId.
				MachineParentId = machineParentId != Players.PlayerId.Empty? machineParentId: playerId.HasParent ? playerId.ParentPlayer : playerId;
				MachineId = MachineParentId.NetworkId;
			}
		}

		// Private Routines
		private void SaveProfile(Action onSaveCompleted, bool forceSave)
		{
			// Needs a non-null repository; every caller checks this first.
			playerRepository.Save(this, PlayerId, onSaveCompleted, forceSave);
		}

		private void OnChallengeCompleted(object sender, ChallengeEventArgs e)
		{
			// The save stays throttled, so several completions in one tick write once.
			AttemptToSaveGame(null, false);

			// Since challenge machinery stats on # of challenges this check needs to live here
			AchievementTracker.Instance.UpdateAchievementProgress(this, AchievementId.Complete25Challenges, Challenges.TotalChallengeCount);
		}

		// Private Member Variables
		private const int FirstCustomModeType = 100;
		/// <summary>
		/// Together with FirstCustomModeType, this bounds the half-open range of custom mode types
		/// that MarkCurrentLevelAsCompleted treats as campaign play.
		/// </summary>
		private const int FirstPatchModeType = 1000000;

		/// <summary>
		/// Null exactly for remote profiles; every save and delete path checks it.
		/// </summary>
		private readonly IPlayerRepository playerRepository;
		private VoiceState voiceState;
		private DateTime lastTalkTime;
		/// <summary>
		/// The LastTick of the most recent throttled save.
		/// </summary>
		private uint tickForLastSave;
		private EntitlementManager entitlementManager;
	}
}
