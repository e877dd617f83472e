/*
 * Holds one profile's settings in private fields behind setters that go through Change, so only a
 * real change raises HasChanges. The setters never touch the matching version property, so callers
 * set versions themselves. The constructor calls Reset, so a new instance starts with defaults and
 * with HasChanges already true. The MarkLevel* methods create level records on demand, grow Type
 * and add to the unsynced deltas, which MarkAsLatest later drains into rows. The static Merge
 * folds one IPlayerSettings into another through the interface alone, apart from the unlock and
 * lives objects it reaches through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// A profile's saved settings and level progress. Every change sets HasChanges so the profile
	/// is saved; synced settings carry a version (the time they were set) and Merge keeps the newer
	/// of two copies field by field.
	/// </summary>
	public class PlayerSettings : IPlayerSettings
	{
		/// <summary>
		/// The levels that grant a skip token when first cleared (UnlockableSettings' schedule).
		/// </summary>
		private static readonly int[] SkipTokenLevels = new[] { 114, 214, 314, 414, 514, 614, 714, 814, 914, 1014, 1114, 1214 };

		/// <summary>
		/// Backing fields. Writing them directly, as Reset does, skips Change and so leaves
		/// HasChanges alone.
		/// </summary>
		private int? characterIndex;
		private uint characterIndexVersion;
		private int currentHandicap;
		private uint currentHandicapVersion;
		private PlayerType[] defaultPlayerTypes;
		private uint defaultPlayerTypesVersion;
		private int? currentSelectedWorld;
		private uint currentSelectedWorldVersion;
		private int? currentSelectedLevelId;
		private uint currentSelectedLevelIdVersion;
		private bool hasMoved;
		private bool hasFired;
		private bool hasSnapped;
		private bool hasRaisedMarathonGlass;
		private bool hasShownMatchExactlyThreeNote;
		private bool hasShownRateGamePopup;
		private bool shouldAnimateBlocks;
		private uint shouldAnimateBlocksVersion;
		private bool shouldVibrate;
		private uint shouldVibrateVersion;
		private bool shouldHoldToPause;
		private uint shouldHoldToPauseVersion;
		private bool showSimulationsOnLeft;
		private uint showSimulationsOnLeftVersion;
		private int soundVolume;
		private int musicVolume;
		private int voiceVolume;
		private bool shouldMute;
		private ColorMode colorMode;
		private uint colorModeVersion;
		private bool useSystemCulture;
		private CultureInfo cultureInfo;
		private LimitSettings freeplaySettings;
		private uint freeplaySettingsVersion;
		private LimitSettings eliminationSettings;
		private uint eliminationSettingsVersion;
		private LimitSettings tugOfWarSettings;
		private uint tugOfWarSettingsVersion;
		private LimitSettings puzzleRaceSettings;
		private uint puzzleRaceSettingsVersion;
		private LimitSettings infinipuzzleSettings;
		private uint infinipuzzleSettingsVersion;
		private LimitSettings practicePuzzleSettings;
		private uint practicePuzzleSettingsVersion;
		private MultiplayerSettings multiplayerSettings;
		private uint multiplayerSettingsVersion;
		private byte multiplayerGamesRemaining;
		private uint multiplayerGamesRemainingVersion;
		private int dateLastPlayed;
		private uint dateLastPlayedVersion;

		/// <summary>
		/// Kept only so that each Reset can build a new LivesManager with it.
		/// </summary>
		private readonly bool isFreeToPlay;

		public PlayerSettings(bool isFreeToPlay)
		{
			this.isFreeToPlay = isFreeToPlay;
			Reset();
		}

		/// <summary>
		/// Plain auto-properties that do not go through Change, so setting them does not raise
		/// HasChanges.
		/// </summary>
		public bool HasChanges { get; set; }
		public bool IsLegacySave { get; set; }
		public int NumberOfFailedNetworkReads { get; set; }

		/// <summary>
		/// Setting a value leaves its version as it was. Merge moves a value only when its version
		/// is higher, so a change left at the old version loses to any copy whose version is
		/// higher.
		/// </summary>
		public int? CharacterIndex
		{
			get { return characterIndex; }
			set { Change(ref characterIndex, value); }
		}

		public uint CharacterIndexVersion
		{
			get { return characterIndexVersion; }
			set { Change(ref characterIndexVersion, value); }
		}

		public int CurrentHandicap
		{
			get { return currentHandicap; }
			set { Change(ref currentHandicap, value); }
		}

		public uint CurrentHandicapVersion
		{
			get { return currentHandicapVersion; }
			set { Change(ref currentHandicapVersion, value); }
		}

		/// <summary>
		/// Change compares arrays by reference. Editing elements of the returned array in place
		/// raises no flag; assign a new array to record a change.
		/// </summary>
		public PlayerType[] DefaultPlayerTypes
		{
			get { return defaultPlayerTypes; }
			set { Change(ref defaultPlayerTypes, value); }
		}

		public uint DefaultPlayerTypesVersion
		{
			get { return defaultPlayerTypesVersion; }
			set { Change(ref defaultPlayerTypesVersion, value); }
		}

		public int? CurrentSelectedWorld
		{
			get { return currentSelectedWorld; }
			set { Change(ref currentSelectedWorld, value); }
		}

		public uint CurrentSelectedWorldVersion
		{
			get { return currentSelectedWorldVersion; }
			set { Change(ref currentSelectedWorldVersion, value); }
		}

		public int? CurrentSelectedLevelId
		{
			get { return currentSelectedLevelId; }
			set { Change(ref currentSelectedLevelId, value); }
		}

		public uint CurrentSelectedLevelIdVersion
		{
			get { return currentSelectedLevelIdVersion; }
			set { Change(ref currentSelectedLevelIdVersion, value); }
		}

		public bool HasMoved
		{
			get { return hasMoved; }
			set { Change(ref hasMoved, value); }
		}

		public bool HasFired
		{
			get { return hasFired; }
			set { Change(ref hasFired, value); }
		}

		public bool HasSnapped
		{
			get { return hasSnapped; }
			set { Change(ref hasSnapped, value); }
		}

		public bool HasRaisedMarathonGlass
		{
			get { return hasRaisedMarathonGlass; }
			set { Change(ref hasRaisedMarathonGlass, value); }
		}

		public bool HasShownMatchExactlyThreeNote
		{
			get { return hasShownMatchExactlyThreeNote; }
			set { Change(ref hasShownMatchExactlyThreeNote, value); }
		}

		public bool HasShownRateGamePopup
		{
			get { return hasShownRateGamePopup; }
			set { Change(ref hasShownRateGamePopup, value); }
		}

		public bool ShouldAnimateBlocks
		{
			get { return shouldAnimateBlocks; }
			set { Change(ref shouldAnimateBlocks, value); }
		}

		public uint ShouldAnimateBlocksVersion
		{
			get { return shouldAnimateBlocksVersion; }
			set { Change(ref shouldAnimateBlocksVersion, value); }
		}

		public bool ShouldVibrate
		{
			get { return shouldVibrate; }
			set { Change(ref shouldVibrate, value); }
		}

		public uint ShouldVibrateVersion
		{
			get { return shouldVibrateVersion; }
			set { Change(ref shouldVibrateVersion, value); }
		}

		public bool ShouldHoldToPause
		{
			get { return shouldHoldToPause; }
			set { Change(ref shouldHoldToPause, value); }
		}

		public uint ShouldHoldToPauseVersion
		{
			get { return shouldHoldToPauseVersion; }
			set { Change(ref shouldHoldToPauseVersion, value); }
		}

		public bool ShowSimulationsOnLeft
		{
			get { return showSimulationsOnLeft; }
			set { Change(ref showSimulationsOnLeft, value); }
		}

		public uint ShowSimulationsOnLeftVersion
		{
			get { return showSimulationsOnLeftVersion; }
			set { Change(ref showSimulationsOnLeftVersion, value); }
		}

		public int SoundVolume
		{
			get { return soundVolume; }
			set { Change(ref soundVolume, value); }
		}

		public int MusicVolume
		{
			get { return musicVolume; }
			set { Change(ref musicVolume, value); }
		}

		public int VoiceVolume
		{
			get { return voiceVolume; }
			set { Change(ref voiceVolume, value); }
		}

		public bool ShouldMute
		{
			get { return shouldMute; }
			set { Change(ref shouldMute, value); }
		}

		public ColorMode ColorMode
		{
			get { return colorMode; }
			set { Change(ref colorMode, value); }
		}

		public uint ColorModeVersion
		{
			get { return colorModeVersion; }
			set { Change(ref colorModeVersion, value); }
		}

		public bool UseSystemCulture
		{
			get { return useSystemCulture; }
			set { Change(ref useSystemCulture, value); }
		}

		public CultureInfo CultureInfo
		{
			get { return cultureInfo; }
			set { Change(ref cultureInfo, value); }
		}

		public LimitSettings FreeplaySettings
		{
			get { return freeplaySettings; }
			set { Change(ref freeplaySettings, value); }
		}

		public uint FreeplaySettingsVersion
		{
			get { return freeplaySettingsVersion; }
			set { Change(ref freeplaySettingsVersion, value); }
		}

		public LimitSettings EliminationSettings
		{
			get { return eliminationSettings; }
			set { Change(ref eliminationSettings, value); }
		}

		public uint EliminationSettingsVersion
		{
			get { return eliminationSettingsVersion; }
			set { Change(ref eliminationSettingsVersion, value); }
		}

		public LimitSettings TugOfWarSettings
		{
			get { return tugOfWarSettings; }
			set { Change(ref tugOfWarSettings, value); }
		}

		public uint TugOfWarSettingsVersion
		{
			get { return tugOfWarSettingsVersion; }
			set { Change(ref tugOfWarSettingsVersion, value); }
		}

		public LimitSettings PuzzleRaceSettings
		{
			get { return puzzleRaceSettings; }
			set { Change(ref puzzleRaceSettings, value); }
		}

		public uint PuzzleRaceSettingsVersion
		{
			get { return puzzleRaceSettingsVersion; }
			set { Change(ref puzzleRaceSettingsVersion, value); }
		}

		public LimitSettings InfinipuzzleSettings
		{
			get { return infinipuzzleSettings; }
			set { Change(ref infinipuzzleSettings, value); }
		}

		public uint InfinipuzzleSettingsVersion
		{
			get { return infinipuzzleSettingsVersion; }
			set { Change(ref infinipuzzleSettingsVersion, value); }
		}

		public LimitSettings PracticePuzzleSettings
		{
			get { return practicePuzzleSettings; }
			set { Change(ref practicePuzzleSettings, value); }
		}

		public uint PracticePuzzleSettingsVersion
		{
			get { return practicePuzzleSettingsVersion; }
			set { Change(ref practicePuzzleSettingsVersion, value); }
		}

		public MultiplayerSettings MultiplayerSettings
		{
			get { return multiplayerSettings; }
			set { Change(ref multiplayerSettings, value); }
		}

		public uint MultiplayerSettingsVersion
		{
			get { return multiplayerSettingsVersion; }
			set { Change(ref multiplayerSettingsVersion, value); }
		}

		public byte MultiplayerGamesRemaining
		{
			get { return multiplayerGamesRemaining; }
			set { Change(ref multiplayerGamesRemaining, value); }
		}

		public uint MultiplayerGamesRemainingVersion
		{
			get { return multiplayerGamesRemainingVersion; }
			set { Change(ref multiplayerGamesRemainingVersion, value); }
		}

		public int DateLastPlayed
		{
			get { return dateLastPlayed; }
			set { Change(ref dateLastPlayed, value); }
		}

		public uint DateLastPlayedVersion
		{
			get { return dateLastPlayedVersion; }
			set { Change(ref dateLastPlayedVersion, value); }
		}

		public UnlockableSettings UnlockableSettings { get; private set; }
		public LivesManager LivesManager { get; private set; }
		public Dictionary<int, LevelStatus> Levels { get; set; }

		/// <summary>
		/// Tokens earned by clearing the skip-token levels, less the levels skipped with them. Clearing
		/// a skipped level clears its skip flag, which gives the token back.
		/// </summary>
		public int NumberOfAvailableSkips
		{
			// Example: levels 114 and 214 are cleared, giving 2 tokens, and one other level is
			// still flagged as skipped, leaving 1. Any skipped level counts against the tokens,
			// not only the skip-token levels.
			get
			{
				int skips = 0;
				for (int i = 0; i < SkipTokenLevels.Length; i++)
				{
					LevelStatus status;
					// TryGetValue reads without adding records for levels never played. A token
					// level counts only once it is cleared.
					if (Levels.TryGetValue(SkipTokenLevels[i], out status) && status.IsCleared())
					{
						skips++;
					}
				}
				foreach (LevelStatus status in Levels.Values)
				{
					if (status.IsSkipped)
					{
						skips--;
					}
				}
				// Floored at 0, so more skip flags than earned tokens reads as none left, never as
				// a negative count.
				return Math.Max(0, skips);
			}
		}

		/// <summary>
		/// Copies the newer of each versioned setting from source into target. Progress only grows:
		/// unlocks are combined and each level keeps the furthest state of the two. With isLocal the
		/// source is this machine's own save, whose legacy flag carries over.
		/// </summary>
		public static void Merge(IPlayerSettings source, IPlayerSettings target, bool isLocal)
		{
			// If either side is missing, there is nothing to merge, and the target is not marked
			// as changed.
			if (source == null || target == null)
			{
				return;
			}

			// The test is strictly greater, so on equal versions the target keeps its own value.
			// Example: source version 12 against target version 9 copies the source value and
			// version 12. Version 9 against 9 leaves the target as it is.
			if (source.CharacterIndexVersion > target.CharacterIndexVersion)
			{
				target.CharacterIndex = source.CharacterIndex;
				target.CharacterIndexVersion = source.CharacterIndexVersion;
			}
			if (source.CurrentHandicapVersion > target.CurrentHandicapVersion)
			{
				target.CurrentHandicap = source.CurrentHandicap;
				target.CurrentHandicapVersion = source.CurrentHandicapVersion;
			}
			if (source.DefaultPlayerTypesVersion > target.DefaultPlayerTypesVersion)
			{
				target.DefaultPlayerTypes = source.DefaultPlayerTypes;
				target.DefaultPlayerTypesVersion = source.DefaultPlayerTypesVersion;
			}
			if (source.CurrentSelectedWorldVersion > target.CurrentSelectedWorldVersion)
			{
				target.CurrentSelectedWorld = source.CurrentSelectedWorld;
				target.CurrentSelectedWorldVersion = source.CurrentSelectedWorldVersion;
			}
			if (source.CurrentSelectedLevelIdVersion > target.CurrentSelectedLevelIdVersion)
			{
				target.CurrentSelectedLevelId = source.CurrentSelectedLevelId;
				target.CurrentSelectedLevelIdVersion = source.CurrentSelectedLevelIdVersion;
			}
			if (source.ShouldAnimateBlocksVersion > target.ShouldAnimateBlocksVersion)
			{
				target.ShouldAnimateBlocks = source.ShouldAnimateBlocks;
				target.ShouldAnimateBlocksVersion = source.ShouldAnimateBlocksVersion;
			}
			if (source.ShouldVibrateVersion > target.ShouldVibrateVersion)
			{
				target.ShouldVibrate = source.ShouldVibrate;
				target.ShouldVibrateVersion = source.ShouldVibrateVersion;
			}
			if (source.ShouldHoldToPauseVersion > target.ShouldHoldToPauseVersion)
			{
				target.ShouldHoldToPause = source.ShouldHoldToPause;
				target.ShouldHoldToPauseVersion = source.ShouldHoldToPauseVersion;
			}
			if (source.ShowSimulationsOnLeftVersion > target.ShowSimulationsOnLeftVersion)
			{
				target.ShowSimulationsOnLeft = source.ShowSimulationsOnLeft;
				target.ShowSimulationsOnLeftVersion = source.ShowSimulationsOnLeftVersion;
			}
			if (source.ColorModeVersion > target.ColorModeVersion)
			{
				target.ColorMode = source.ColorMode;
				target.ColorModeVersion = source.ColorModeVersion;
			}
			if (source.FreeplaySettingsVersion > target.FreeplaySettingsVersion)
			{
				target.FreeplaySettings = source.FreeplaySettings;
				target.FreeplaySettingsVersion = source.FreeplaySettingsVersion;
			}
			if (source.EliminationSettingsVersion > target.EliminationSettingsVersion)
			{
				target.EliminationSettings = source.EliminationSettings;
				target.EliminationSettingsVersion = source.EliminationSettingsVersion;
			}
			if (source.TugOfWarSettingsVersion > target.TugOfWarSettingsVersion)
			{
				target.TugOfWarSettings = source.TugOfWarSettings;
				target.TugOfWarSettingsVersion = source.TugOfWarSettingsVersion;
			}
			if (source.PuzzleRaceSettingsVersion > target.PuzzleRaceSettingsVersion)
			{
				target.PuzzleRaceSettings = source.PuzzleRaceSettings;
				target.PuzzleRaceSettingsVersion = source.PuzzleRaceSettingsVersion;
			}
			if (source.InfinipuzzleSettingsVersion > target.InfinipuzzleSettingsVersion)
			{
				target.InfinipuzzleSettings = source.InfinipuzzleSettings;
				target.InfinipuzzleSettingsVersion = source.InfinipuzzleSettingsVersion;
			}
			if (source.PracticePuzzleSettingsVersion > target.PracticePuzzleSettingsVersion)
			{
				target.PracticePuzzleSettings = source.PracticePuzzleSettings;
				target.PracticePuzzleSettingsVersion = source.PracticePuzzleSettingsVersion;
			}
			if (source.MultiplayerSettingsVersion > target.MultiplayerSettingsVersion)
			{
				target.MultiplayerSettings = source.MultiplayerSettings;
				target.MultiplayerSettingsVersion = source.MultiplayerSettingsVersion;
			}
			if (source.MultiplayerGamesRemainingVersion > target.MultiplayerGamesRemainingVersion)
			{
				target.MultiplayerGamesRemaining = source.MultiplayerGamesRemaining;
				target.MultiplayerGamesRemainingVersion = source.MultiplayerGamesRemainingVersion;
			}
			if (source.DateLastPlayedVersion > target.DateLastPlayedVersion)
			{
				target.DateLastPlayed = source.DateLastPlayed;
				target.DateLastPlayedVersion = source.DateLastPlayedVersion;
			}

			// These one-time flags only go from false to true. Once either copy has one set, the
			// merged result keeps it set.
			target.HasMoved = target.HasMoved || source.HasMoved;
			target.HasFired = target.HasFired || source.HasFired;
			target.HasSnapped = target.HasSnapped || source.HasSnapped;
			target.HasRaisedMarathonGlass = target.HasRaisedMarathonGlass || source.HasRaisedMarathonGlass;
			target.HasShownMatchExactlyThreeNote = target.HasShownMatchExactlyThreeNote || source.HasShownMatchExactlyThreeNote;
			target.HasShownRateGamePopup = target.HasShownRateGamePopup || source.HasShownRateGamePopup;

			// Volumes, mute, culture, the legacy flag and the failed-read count come whole from a
			// local source and are ignored from any other. A network copy therefore never changes
			// them through Merge.
			if (isLocal)
			{
				target.SoundVolume = source.SoundVolume;
				target.MusicVolume = source.MusicVolume;
				target.VoiceVolume = source.VoiceVolume;
				target.ShouldMute = source.ShouldMute;
				target.UseSystemCulture = source.UseSystemCulture;
				target.CultureInfo = source.CultureInfo;
				target.IsLegacySave = source.IsLegacySave;
				target.NumberOfFailedNetworkReads = source.NumberOfFailedNetworkReads;
			}

			// The unlock values are combined with OR and the modifier limit takes the larger of
			// the two, so merging never removes an unlock or lowers the limit.
			target.UnlockableSettings.UnlockedAvatars |= source.UnlockableSettings.UnlockedAvatars;
			target.UnlockableSettings.UnlockedModifiersForPersistance |= source.UnlockableSettings.UnlockedModifiersForPersistance;
			target.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence = Math.Max(target.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence, source.UnlockableSettings.MaxNumberOfConcurrentModifiersForPersistence);
			target.LivesManager.MergeFrom(source.LivesManager);

			// A level found only in source is added as the same LevelStatus object, not a copy.
			// Later marks on the target therefore also change the source's record.
			foreach (LevelStatus sourceStatus in source.Levels.Values)
			{
				LevelStatus targetStatus;
				if (!target.Levels.TryGetValue(sourceStatus.Id, out targetStatus))
				{
					target.Levels[sourceStatus.Id] = sourceStatus;
					continue;
				}
				// Example: target Type 105 (started, 5 attempts) and source 1000103 (cleared, 3
				// attempts). The remainders 105 and 103 give 105, and Cleared is added because the
				// source is cleared, giving 1000105.
				bool isCleared = targetStatus.IsCleared() || sourceStatus.IsCleared();
				targetStatus.Type = Math.Max(targetStatus.Type % LevelStatus.Cleared, sourceStatus.Type % LevelStatus.Cleared) + (isCleared ? LevelStatus.Cleared : 0);
				// Skip flags are combined with OR unless the merged level is cleared, in which
				// case the flag drops to false.
				targetStatus.IsSkipped = !isCleared && (targetStatus.IsSkipped || sourceStatus.IsSkipped);
				targetStatus.HasSeenCutscene = targetStatus.HasSeenCutscene || sourceStatus.HasSeenCutscene;
				// Times and the replay date take the larger value, not the sum. Merging the same
				// copy twice therefore leaves them unchanged.
				targetStatus.TimeSpent = Math.Max(targetStatus.TimeSpent, sourceStatus.TimeSpent);
				targetStatus.ReplayStartDate = Math.Max(targetStatus.ReplayStartDate, sourceStatus.ReplayStartDate);
				// Pending deltas come only from a local source. With a network source, the target
				// keeps its own pending deltas.
				if (isLocal)
				{
					targetStatus.DeltaAttempts = sourceStatus.DeltaAttempts;
					targetStatus.DeltaTimeSpent = sourceStatus.DeltaTimeSpent;
				}
			}
			// Set even when no field differed, so the target always counts as changed after a
			// merge.
			target.HasChanges = true;
		}

		/// <summary>
		/// A missing level reads as a fresh, untouched record (not stored until marked).
		/// </summary>
		public LevelStatus GetLevelStatus(int levelId)
		{
			// When the record is present, this returns the stored object itself, so edits to it
			// change the saved record directly.
			LevelStatus status;
			if (!Levels.TryGetValue(levelId, out status))
			{
				status = new LevelStatus { Id = levelId };
			}
			return status;
		}

		/// <summary>
		/// Each start of a level counts as an attempt.
		/// </summary>
		public void MarkLevelAsStarted(int levelId)
		{
			LevelStatus status = GetOrAddLevelStatus(levelId);
			// Lifts an untouched level up to Started without touching its Cleared part. Example:
			// Type 0 becomes 100, and a cleared level at 1000000 becomes 1000100.
			if (status.Type % LevelStatus.Cleared < LevelStatus.Started)
			{
				status.Type += LevelStatus.Started - status.Type % LevelStatus.Cleared;
			}
			// Attempts stop counting at MaxAttempts (1023 - 100 = 923), but the start still raises
			// HasChanges. Example: Type 100 becomes 101, which is one attempt, and DeltaAttempts
			// goes from null to 1.
			if (status.NumberOfAttempts() < MaxAttempts)
			{
				status.Type += 1;
				status.DeltaAttempts = status.DeltaAttempts.GetValueOrDefault() + 1;
			}
			HasChanges = true;
		}

		public void MarkLevelAsSeen(int levelId)
		{
			GetOrAddLevelStatus(levelId).HasSeenCutscene = true;
			HasChanges = true;
		}

		public void MarkLevelAsSkipped(int levelId, bool isSkipped)
		{
			// Passing false takes the skip off, which frees a token in NumberOfAvailableSkips.
			GetOrAddLevelStatus(levelId).IsSkipped = isSkipped;
			HasChanges = true;
		}

		public void MarkLevelAsAttempted(int levelId, int elapsedTime)
		{
			// Adds time only. Attempts are counted when the level starts, not here.
			AddTimeSpent(GetOrAddLevelStatus(levelId), elapsedTime);
			HasChanges = true;
		}

		public void MarkLevelAsCompleted(int levelId, int elapsedTime)
		{
			LevelStatus status = GetOrAddLevelStatus(levelId);
			// Cleared is added only once. Replaying a cleared level neither pushes Type past that
			// range nor moves ReplayStartDate, but its time is still added.
			if (!status.IsCleared())
			{
				status.Type += LevelStatus.Cleared;
				status.ReplayStartDate = Constants.Now();
			}
			AddTimeSpent(status, elapsedTime);
			HasChanges = true;
		}

		/// <summary>
		/// Works in two passes: first it collects the records with a nonzero delta, then it sizes
		/// the array to that count. Example: level 105 with 2 attempts and 30 time yields the row
		/// {105, 2, 30}. With nothing pending, the result is a 0-by-3 array.
		/// </summary>
		public int[,] MarkAsLatest()
		{
			var changed = new List<LevelStatus>();
			foreach (LevelStatus status in Levels.Values)
			{
				if (status.DeltaAttempts.GetValueOrDefault() != 0 || status.DeltaTimeSpent.GetValueOrDefault() != 0)
				{
					changed.Add(status);
				}
			}
			var deltas = new int[changed.Count, 3];
			for (int i = 0; i < changed.Count; i++)
			{
				deltas[i, 0] = changed[i].Id;
				deltas[i, 1] = changed[i].DeltaAttempts.GetValueOrDefault();
				deltas[i, 2] = changed[i].DeltaTimeSpent.GetValueOrDefault();
				// Setting the deltas back to null means each delta is handed out by exactly one
				// call.
				changed[i].DeltaAttempts = null;
				changed[i].DeltaTimeSpent = null;
			}
			return deltas;
		}

		/// <summary>
		/// Back to a new player's settings: default robots, volumes 7, animations and vibration on,
		/// the system language, the starting avatars and no level progress.
		/// </summary>
		public void Reset()
		{
			// Fields are written directly, bypassing Change, and HasChanges is raised once at the
			// end.
			characterIndex = null;
			currentHandicap = 0;
			// Cloned so that edits to this profile's array never reach the shared default array.
			defaultPlayerTypes = (PlayerType[])PlayerRepositorySharedUtilities.DefaultPlayerTypes.Clone();
			currentSelectedWorld = null;
			currentSelectedLevelId = null;
			hasMoved = false;
			hasFired = false;
			hasSnapped = false;
			hasRaisedMarathonGlass = false;
			hasShownMatchExactlyThreeNote = false;
			hasShownRateGamePopup = false;
			shouldAnimateBlocks = true;
			shouldVibrate = true;
			shouldHoldToPause = false;
			showSimulationsOnLeft = false;
			soundVolume = 7;
			musicVolume = 7;
			voiceVolume = 7;
			shouldMute = false;
			colorMode = default(ColorMode);
			useSystemCulture = true;
			// Falls back to the current culture when Constants.DefaultCulture is null.
			cultureInfo = Constants.DefaultCulture ?? CultureInfo.CurrentCulture;
			freeplaySettings = null;
			eliminationSettings = null;
			tugOfWarSettings = null;
			puzzleRaceSettings = null;
			infinipuzzleSettings = null;
			practicePuzzleSettings = null;
			multiplayerSettings = null;
			multiplayerGamesRemaining = 5;
			dateLastPlayed = 0;
			// Versions go to 0, so any copy that has a version set wins a later Merge over these
			// defaults.
			characterIndexVersion = 0;
			currentHandicapVersion = 0;
			defaultPlayerTypesVersion = 0;
			currentSelectedWorldVersion = 0;
			currentSelectedLevelIdVersion = 0;
			shouldAnimateBlocksVersion = 0;
			shouldVibrateVersion = 0;
			shouldHoldToPauseVersion = 0;
			showSimulationsOnLeftVersion = 0;
			colorModeVersion = 0;
			freeplaySettingsVersion = 0;
			eliminationSettingsVersion = 0;
			tugOfWarSettingsVersion = 0;
			puzzleRaceSettingsVersion = 0;
			infinipuzzleSettingsVersion = 0;
			practicePuzzleSettingsVersion = 0;
			multiplayerSettingsVersion = 0;
			multiplayerGamesRemainingVersion = 0;
			dateLastPlayedVersion = 0;
			IsLegacySave = false;
			NumberOfFailedNetworkReads = 0;
			// New objects replace the old ones, so references taken before Reset keep pointing at
			// the old state.
			UnlockableSettings = new UnlockableSettings(PlayerRepositorySharedUtilities.DefaultUnlockedAvatars, PlayerRepositorySharedUtilities.DefaultUnlockedModifiers, this);
			LivesManager = new LivesManager(isFreeToPlay);
			Levels = new Dictionary<int, LevelStatus>();
			HasChanges = true;
		}

		/// <summary>
		/// The save keeps Type below Cleared in 10 bits, so Started plus the attempts stays under 1024.
		/// </summary>
		private const int MaxAttempts = 1023 - LevelStatus.Started;

		/// <summary>
		/// Unlike GetLevelStatus, this adds a missing record to Levels, so the caller's edits are
		/// kept.
		/// </summary>
		private LevelStatus GetOrAddLevelStatus(int levelId)
		{
			LevelStatus status;
			if (!Levels.TryGetValue(levelId, out status))
			{
				status = new LevelStatus { Id = levelId };
				Levels[levelId] = status;
			}
			return status;
		}

		private static void AddTimeSpent(LevelStatus status, int elapsedTime)
		{
			// Zero or negative times are ignored, so TimeSpent and DeltaTimeSpent never go down
			// here.
			if (elapsedTime > 0)
			{
				status.TimeSpent += elapsedTime;
				status.DeltaTimeSpent = status.DeltaTimeSpent.GetValueOrDefault() + elapsedTime;
			}
		}

		/// <summary>
		/// Uses the type's default equality. Value types and strings compare by value; arrays, and
		/// classes that do not override Equals, compare by reference. Setting an equal value
		/// changes nothing and leaves HasChanges as it was.
		/// </summary>
		private void Change<T>(ref T field, T value)
		{
			if (!EqualityComparer<T>.Default.Equals(field, value))
			{
				field = value;
				HasChanges = true;
			}
		}
	}
}
