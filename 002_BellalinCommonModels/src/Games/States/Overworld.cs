/*
 * Runs the story-mode map. It is a game state that keeps the profile's selected world and level in
 * step with CurrentLevel, moves the player avatar between level tiles on menu input or taps, and
 * launches the chosen level as a match, a practice puzzle, a cutscene or an upsell screen. Level
 * ids follow 100 × (world index + 1) + level index, and 99 in the low two digits marks a world's
 * practice puzzle, so CurrentLevel holds 0–29 or 99. Input goes from OnInput to OnInputInternal
 * and then to Move, Bump or TakeActionOnLevel. Each of these queues avatar states such as
 * ChangingLevel, StartLevel, Hopping or Bumping, which get this Overworld to act on. World objects
 * live in a static cache that every instance shares, and ChangeLevel and ChangeWorld rewrite the
 * profile's SelectedLevelId after every step.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.PuzzleMode.Worlds;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.States
{
    public class Overworld : GameStateBase
    {
        /// <summary>
        /// World-space size of one map tile. ConvertColumnAndRowToVector2 scales column and row by
        /// it, and the world-change code offsets by 9 tiles vertically or 16 tiles horizontally.
        /// </summary>
        public const float TileSize = 1.2f;
        public const int NumberOfWorlds = 12;
        /// <summary>
        /// Distance in levels at which TakeActionOnLevelInternal sets IsMovingQuickly. One extra
        /// level is counted when the practice puzzle is at either end of the trip.
        /// </summary>
        private const int LevelsToMoveQuickly = 4;
        /// <summary>
        /// Static cache that GetWorld fills lazily and every Overworld instance shares. The first
        /// request for index 0 decides whether that slot holds the trial world or the full first
        /// world, and later calls return that same instance whatever isTrial says.
        /// </summary>
        private static World[] worlds = new World[NumberOfWorlds];
        private readonly IVersus versus;
        private readonly IController hostController;
        private readonly ISoundPlayer soundPlayer;
        private readonly IPlayerProfile profile;
        private readonly PuzzleAvatarSelector avatarSelector;
        private readonly PuzzleSettings puzzleSettings;
        private readonly MatchModeSettings matchModeSettings;
        private readonly List<OverworldAvatar> avatars;
        private readonly EntitlementManager entitlementManager;
        /// <summary>
        /// Set by StartLevel and cleared on Enter. While it is true, OnInput drops all input, and
        /// TryStartGame is allowed to launch the level.
        /// </summary>
        private bool isLevelSelected;
        /// <summary>
        /// Index the player is heading toward, or 99 for the practice puzzle. It can run ahead of
        /// CurrentLevel while ChangingLevel states are still queued, and MoveToNextLevel and
        /// MoveToPreviousLevel step from it rather than from CurrentLevel.
        /// </summary>
        private int targetLevel;
        /// <summary>
        /// Defaults to CrossFade and is reset to it on Enter. ChangeWorld replaces it with a
        /// world's slide type, and the TransitionType property returns it unless TransitionOverride
        /// is set.
        /// </summary>
        private TransitionType transitionType;
        private Queue<ActionType> queuedActions;
        private ISettings settings;
        private IRandomHelper random;
        /// <summary>
        /// Set by ChangeWorld and cleared by TransitionFinished and Exit. While it is set, input is
        /// ignored and MoveToNextWorld and MoveToPreviousWorld refuse a second change.
        /// </summary>
        private bool isChangingWorlds;
        private uint tick;
        /// <summary>
        /// Set to 0.5 seconds on Enter and counted down in OnUpdate. OnInput accepts nothing until
        /// it reaches zero or below.
        /// </summary>
        private float lockInputTimer;
        /// <summary>
        /// Collects time spent on the map while the entitlement is ViralSku. The upsell opens once
        /// it passes 1.4 seconds, and Enter resets it so the count restarts on each return.
        /// </summary>
        private float trialTimer;
        /// <summary>
        /// Counts OnUpdate calls. Enter and Exit copy it into LastEnterOrExitUpdateTick.
        /// </summary>
        private int updateTick;
        /// <summary>
        /// Static, so the timed ViralSku upsell in OnUpdate opens at most once across all Overworld
        /// instances in the process.
        /// </summary>
        private static bool hasShownTrialMenu = false;

        /// <summary>
        /// Static. While it is true, IsCleared reports every level as cleared, which unlocks all
        /// movement and practice puzzles. The constructor can switch it on from ExpoSettings, and
        /// nothing here switches it off.
        /// </summary>
        public static bool UnlockEverythingHack { get; set; }
        /// <summary>
        /// Static. When set, it replaces transitionType for the next transition, and
        /// TransitionFinished clears it so it applies only once.
        /// </summary>
        public static TransitionType? TransitionOverride { get; set; }

        /// <summary>
        /// Restores CurrentLevel from the profile first. It then applies the trial rules or moves
        /// the selection back to the first uncleared level, and only after that builds the avatars,
        /// because their positions depend on the final CurrentLevel.
        /// </summary>
        public Overworld(
            IVersus versus,
            IController hostController,
            ISoundPlayer soundPlayer,
            IPlayerProfile profile,
            PuzzleAvatarSelector avatarSelector,
            PuzzleSettings puzzleSettings,
            MatchModeSettings matchModeSettings,
            ISettings settings,
            IRandomHelper random,
            EntitlementManager entitlementManager) : base(GameStateType.Overworld)
        {
            this.versus = versus;
            this.hostController = hostController;
            this.soundPlayer = soundPlayer;
            this.profile = profile;
            this.avatarSelector = avatarSelector;
            this.puzzleSettings = puzzleSettings;
            this.matchModeSettings = matchModeSettings;
            this.transitionType = TransitionType.CrossFade;
            this.queuedActions = new Queue<ActionType>();
            this.Particles = new BoardParticleContainer();
            this.settings = settings;
            this.random = random;
            this.avatars = new List<OverworldAvatar>();
            this.entitlementManager = entitlementManager;

            updateTick = 0;
            LastEnterOrExitUpdateTick = 0;

            // Low two digits of 99 mean the practice puzzle, so a saved id of 399 gives
            // CurrentLevel 99. Otherwise the index comes from matching LevelIdWithOverride in the
            // selected world. If nothing matches, CurrentLevel keeps its default of 0.
            if (this.profile.SelectedLevelId % 100 == 99)
            {
                CurrentLevel = 99;
            }
            else
            {
                for (int i = 0; i < SelectedWorld.Levels.Length; i++)
                {
                    Level level = SelectedWorld.Levels[i];

                    if (level.LevelIdWithOverride == this.profile.SelectedLevelId)
                    {
                        CurrentLevel = i;
                        break;
                    }
                }
            }

            // Trial players cannot stay beyond the first world. Any later selection is reset to
            // world 0, level id 100, index 0.
            if (this.profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly &&
                this.profile.SelectedWorld > 0)
            {
                this.profile.SelectedWorld = 0;
                this.profile.SelectedLevelId = 100;
                CurrentLevel = 0;
            }
            else if (this.profile.Entitlement.CanPlayStory != FeatureAvailability.TrialOnly)
            {
                // Walks level ids in order from 100 up to the saved selection and stops at the
                // first uncleared one, moving the selection there. For example, if the saved id is
                // 305 and 104 is not cleared, the selection becomes world 0, id 104, index 4. If
                // every level up to the saved id is cleared, the loop stops once levelId passes
                // the saved id and the selection stays where it was.
                bool isUntapped = false;
                bool shouldUnlockWorld2 = false;
                bool shouldUnlockBonusWorld = false;

                for (int i = 0; i < NumberOfWorlds && !isUntapped; i++)
                {
                    if (this.profile.SelectedWorld < i)
                    {
                        break;
                    }

                    // Each world is scanned as 30 level indices, with id 100 × (i + 1) + j. For
                    // example, i = 1 and j = 9 give 209.
                    for (int j = 0; j < 30 && !isUntapped; j++)
                    {
                        int levelId = 100 * (i + 1) + j;

                        if (this.profile.SelectedLevelId < levelId)
                        {
                            isUntapped = true;
                            break;
                        }
                        else if (!IsCleared(levelId))
                        {
                            this.profile.SelectedWorld = i;
                            this.profile.SelectedLevelId = levelId;
                            CurrentLevel = j;
                            isUntapped = true;
                            break;
                        }
                        else if (i == 0 && j == 29)
                        {
                            shouldUnlockWorld2 = true;
                        }
                        else if (i == 1 && j == 9)
                        {
                            shouldUnlockBonusWorld = true;
                        }
                    }
                }

                if (shouldUnlockWorld2)
                {
                    this.profile.PlayerSettings.UnlockableSettings.UnlockSettingsForLevelCompletion(129);
                }

                if (shouldUnlockBonusWorld)
                {
                    this.profile.PlayerSettings.UnlockableSettings.UnlockSettingsForLevelCompletion(209);
                }
            }
            
            // Writes back the id that CurrentLevel now resolves to. UpdatePuzzleSettings then
            // prepares the puzzle for that same level.
            this.profile.SelectedLevelId = SelectedLevelId;
            UpdatePuzzleSettings();

            // Once ExpoSettings turns the static flag on, it stays on for every later Overworld in
            // the process.
            if (!UnlockEverythingHack)
            {
                bool unlockAllLevels = this.settings.ExpoSettings.AlwaysUnlockAllLevels;
                if (unlockAllLevels)
                {
                    UnlockEverythingHack = true;
                }
            }

            targetLevel = CurrentLevel;
            this.random = random;
            // Rebuilding the avatar list creates a new player avatar, so ActivelyMovingAvatar has
            // to be taken from the rebuilt list afterwards.
            ResetAvatars(true, true);
            ActivelyMovingAvatar = PlayerAvatar;
        }

        public override System.Nullable<Music> Music
        {
            get { return new Nullable<Music>(SelectedWorld.Music); }
        }

        /// <summary>
        /// Resolved through the static cache on every read. For index 0, the trial entitlement
        /// picks WorldTrial, unless the cache slot was already filled.
        /// </summary>
        public World SelectedWorld
        {
            get 
            {
                return GetWorld(settings.GameServiceSettings, profile.SelectedWorld, profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly);
            }
        }

        public int SelectedWorldIndex
        {
            get { return profile.SelectedWorld; }
        }

        /// <summary>
        /// Returns the practice puzzle's id when CurrentLevel is 99, and otherwise the id of the
        /// level at CurrentLevel, which must be a valid index into Levels.
        /// </summary>
        public int SelectedLevelId
        {
            get
            {
                if (CurrentLevel == 99)
                {
                    return SelectedWorld.PracticePuzzleInfo.Level.Id;
                }
                else
                {
                    return SelectedWorld.Levels[CurrentLevel].LevelIdWithOverride;
                }
            }
        }

        public int CurrentLevel { get; private set; }

        public override bool IsTouch
        {
            // Keyboard input is grouped with touch here.
            get { return hostController.PlatformInputType == PlatformType.Touch || hostController.PlatformInputType == PlatformType.Keyboard; }
        }

        public override Nullable<BackgroundType> BackgroundType
        {
            get { return new Nullable<BackgroundType>(SelectedWorld.Background); }
        }

        public override Nullable<ForegroundType> ForegroundType
        {
            get { return new Nullable<ForegroundType>(Bellalin.Common.Models.Games.ForegroundType.None); }
        }

        public override TransitionType TransitionType
        {
            get 
            {
                // A set TransitionOverride wins over the transition type chosen by this state.
                var o = TransitionOverride;
                if (o == null)
                {
                    return this.transitionType;
                }
                else
                {
                    return TransitionOverride.Value;
                }
            }
        }

        public List<OverworldAvatar> Avatars
        {
            get { return this.avatars; }
        }

        public bool IsMovingQuickly { get; set; }
        public bool ShouldHighlightLevel { get; set; }
        public IBoardParticleContainer Particles { get; private set; }

        public OverworldAvatar PlayerAvatar
        {
            get 
            {
                // Returns the first avatar flagged IsPlayer, or null when the list is empty or has
                // none.
                for (int i = 0; i < avatars.Count; i++)
                {
                    if (avatars[i].IsPlayer)
                    {
                        return avatars[i];
                    }
                }

                return null;
            }
        }

        public OverworldAvatar MainBossAvatar
        {
            get
            {
                // Returns the first non-player avatar flagged IsMainBoss. ChangeWorld reads it
                // before the avatar list is rebuilt.
                for (int i = 0; i < avatars.Count; i++)
                {
                    if (!avatars[i].IsPlayer && avatars[i].IsMainBoss)
                    {
                        return avatars[i];
                    }
                }

                return null;
            }
        }

        public OverworldAvatar ActivelyMovingAvatar { get; set; }
        public bool IsTransitioning { get; set; }

        public bool ShowSilhouette { get; set; }
        public bool SilhouetteStarting { get; set; }
        public bool StartLevelScheduled { get; set; }
        public bool ShouldShowPracticePuzzle { get; set; }

        public bool ShouldWaitToAutoMove { get; set; }

        public float ShakeTimer { get; set; }

        /// <summary>
        /// Records updateTick at the latest Enter or Exit, so other code can compare it against the
        /// current update count.
        /// </summary>
        public int LastEnterOrExitUpdateTick { get; private set; }

        public override bool IsStory { get { return true; } }

        public bool SupportsCutscenes { get { return settings.GameServiceSettings.SupportsCutscenes; } }

        public PlatformType PlatformInputType { get { return hostController.PlatformInputType; } }
        public PlatformServicesType PlatformSystemType { get { return settings.GameServiceSettings.PlatformServicesType; } }
        public Level SelectedLevel { get { return (CurrentLevel == 99) ? this.SelectedWorld.PracticePuzzleInfo.Level : this.SelectedWorld.Levels[CurrentLevel]; } }
        public Level PracticePuzzleLevel { get { return this.SelectedWorld.PracticePuzzleInfo.Level; } }
        public bool ShouldShowHome
        {
            get
            {
                // Free-to-play builds hide home until at least one story-level match has been won.
                // OnInputInternal applies the same test to the back action.
                var totalVictories = profile.Stats.Get(Stats.StatType.TotalMatchVictoriesStoryLevel);
                return !this.settings.GameServiceSettings.IsFreeToPlay || totalVictories > 0;
            }
        }

        /// <summary>
        /// Converts column and row to Vector2.
        /// </summary>
        public static Vector2 GetPositionFor(Level level)
        {
            // Maps a level's grid cell to world space. See ConvertColumnAndRowToVector2 for the
            // origin and scale.
            return ConvertColumnAndRowToVector2(level.Column, level.Row);
        }

        public static Vector2 GetPositionFor(WorldTransitionArrow worldTransitionArrow)
        {
            return ConvertColumnAndRowToVector2(worldTransitionArrow.Column, worldTransitionArrow.Row);
        }

        private static Vector2 ConvertColumnAndRowToVector2(float column, float row)
        {
            // Grid cell (0, 0) sits at (-6, -4.2), and each cell adds TileSize. For example,
            // column 5, row 2 gives (-6 + 6, -4.2 + 2.4) = (0, -1.8).
            return new Vector2(-6f + Overworld.TileSize * column, -4.2f + Overworld.TileSize * row);
        }

        public static AvatarType? ToAvatar(GameServiceSettings gameServiceSettings, int selectedWorld, bool isTrial)
        {
            // Indices of 12 or more give null instead of reaching GetWorld. Smaller indices are
            // passed on unchanged.
            if (selectedWorld >= NumberOfWorlds)
            {
                return null;
            }

            return GetWorld(gameServiceSettings, selectedWorld, isTrial).Player;
        }

        public static World GetWorld(GameServiceSettings gameServiceSettings, int i, bool isTrial)
        {
            // Creates each world the first time its index is asked for and keeps it in the static
            // array. Only World12 takes the game service settings.
            if (worlds[i] == null)
            {
                World world;
                switch (i)
                {
                    case 0:
                        if (isTrial)
                        {
                            world = new WorldTrial();
                        }
                        else
                        {
                            world = new World1();
                        }
                        break;
                    case 1:
                        world = new World2();
                        break;
                    case 2:
                        world = new World3();
                        break;
                    case 3:
                        world = new World4();
                        break;
                    case 4:
                        world = new World5();
                        break;
                    case 5:
                        world = new World6();
                        break;
                    case 6:
                        world = new World7();
                        break;
                    case 7:
                        world = new World8();
                        break;
                    case 8:
                        world = new World9();
                        break;
                    case 9:
                        world = new World10();
                        break;
                    case 10:
                        world = new World11();
                        break;
                    case 11:
                        world = new World12(gameServiceSettings);
                        break;
                    default:
                        throw new ArgumentException("Cannot create world for index: " + i);
                }

                worlds[i] = world;
            }

            return worlds[i];
        }

        public static void SetDifficultyBoundsBasedOnPracticePuzzleDifficultyIndex(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings, int difficultyIndex)
        {
            // Index 0 asks for easy multiplayer-format puzzles in the 0–0.3 difficulty band with
            // no rubber banding. Index 1 asks for the 0.8–1.0 band. Any other value, negative ones
            // included, switches to the difficult-practice format across the full range. The
            // DoubleShot modifier changes which rubber-banding type the harder two choices use.
            if (difficultyIndex == 0)
            {
                puzzleSettings.PuzzleFormat = PuzzleFormat.Multiplayer;
                puzzleSettings.MinimumPuzzleDifficulty = 0.0f;
                puzzleSettings.MaximumPuzzleDifficulty = 0.3f;
                puzzleSettings.RubberBandingOverrideForPracticePuzzles = RubberBandingType.None;
            }
            else if (difficultyIndex == 1)
            {
                puzzleSettings.PuzzleFormat = PuzzleFormat.Multiplayer;
                puzzleSettings.MinimumPuzzleDifficulty = 0.8f;
                puzzleSettings.MaximumPuzzleDifficulty = 1.0f;
                puzzleSettings.RubberBandingOverrideForPracticePuzzles = configurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) ? RubberBandingType.AdjacentPieceOnly : RubberBandingType.PuzzleAndAnswerPairs;
            }
            else
            {
                puzzleSettings.PuzzleFormat = PuzzleFormat.DifficultPracticePuzzles;
                puzzleSettings.MinimumPuzzleDifficulty = 0.0f;
                puzzleSettings.MaximumPuzzleDifficulty = 1.0f;
                puzzleSettings.RubberBandingOverrideForPracticePuzzles = configurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) ? RubberBandingType.PuzzleAndAnswerPairs: RubberBandingType.SingleCell;
            }
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            this.updateTick += 1;

            // This runs before anything else updates. The flag is cleared before navigating so the
            // difficulty menu is pushed only once, and returning skips the rest of this frame.
            if (versus.AutomaticallyLaunchDifficultySelectionMenu)
            {
                versus.AutomaticallyLaunchDifficultySelectionMenu = false;
                NavigateTo(versus.CreateGameState(GameStateType.PracticePuzzlesDifficultySelectionMenu, hostController), GameStateChangeType.Push);
                return;
            }

            // Enter sets this countdown. OnInput stays closed until it reaches zero or below.
            if (this.lockInputTimer > 0)
            {
                this.lockInputTimer -= elapsedTime;
            }

            this.tick++;

            DrainActionQueue();

            Particles.Update(elapsedTime);

            // Avatars advance their queued states here, so Hopping, ChangingLevel and StartLevel
            // progress only while this state updates.
            for (int i = 0; i < this.avatars.Count; i++)
            {
                avatars[i].Update(elapsedTime);
            }

            // The ViralSku upsell opens after 1.4 seconds on the map, and only once per process
            // because the flag is static.
            if (!hasShownTrialMenu && this.profile.Entitlement.Name == StringId.ViralSku)
            {
                trialTimer += elapsedTime; 
                if (trialTimer > 1.4f)
                {
                    hasShownTrialMenu = true;
                    // Dismissing the upsell pops back to the Overworld. The predicate accepts any
                    // entitlement other than ViralSku as an upgrade.
                    GameStateChangeRequest confirmRequest = new GameStateChangeRequest(GameStateType.Overworld, GameStateChangeType.Pop);

                    NavigateTo(new TrialExpired(
                        soundPlayer,
                        versus,
                        profile,
                        hostController,
                        e => e.Name != StringId.ViralSku,
                        /*result*/ null,
                        /*exitRequest*/ confirmRequest,
                        entitlementManager,
                        /*headerId*/ StringId.DeluxePackUpgrade,
                        /*description*/ StringId.StarterPackUpgradeDescription,
                        StringId.AvatarsUpgrade,
                        StringId.TrialArcadeUpgrade,
                        StringId.StarterPackerUpgradeBullet1,
                        StringId.StarterPackerUpgradeBullet2,
                        StringId.StarterPackerUpgradeBullet3,
                        StringId.ViralPackUpgradeBullet2,
                        new IconId[]
                        {
                            IconId.UpsellNoLimit,
                            IconId.UpsellCharacters,
                            IconId.UpsellExtras,
                            IconId.UpsellStory,
                            IconId.UpsellArcade,
                            IconId.UpsellModifiers
                        },
                        new StringId[]
                        {
                            StringId.TrialNoLimitsBlurb,
                            StringId.TrialCharactersBlurb,
                            StringId.TrialExtrasBlurb,
                            StringId.TrialStoryBlurb,
                            StringId.TrialArcadeBlurb,
                            StringId.TrialModifiersBlurb
                        },
                        /*isRootState*/ true,
                        /*reason*/ TrialExpired.UpsellReason.ViralPackStarted), GameStateChangeType.Push);
                }
            }
        }

        public override void UpdateAfterTransition(ref float elapsedTime)
        {
            // Runs the full update during the transition as well, so timers, particles and avatar
            // states keep moving.
            this.OnUpdate(ref elapsedTime);
        }

        public void ResetAvatars(bool showPlayer, bool showBoss)
        {
            // The list is replaced, so any avatar references held elsewhere, such as
            // ActivelyMovingAvatar, must be set again afterwards.
            avatars.Clear();
            avatars.Add(new OverworldAvatar(this, this.SelectedWorld.Player) { IsPlayer = true, AvatarPosition = GetPositionForCurrentLevel() });

            // Non-player avatars are placed on their boss level's tile, shifted by MakingSpace.
            // They take the target offset once the player has reached or passed that boss level,
            // and the start offset otherwise.
            for (int i = 0; i < avatars.Count; i++)
            {
                if (!avatars[i].IsPlayer)
                {
                    var boss = avatars[i];
                    boss.AvatarPosition = GetPositionFor(SelectedWorld.Levels[boss.BossLevelIndex]);

                    int numberOfBossesSameLevel = MakingSpace.GetNumberOfBossAvatarsAtLevelIndex(avatars, boss.BossLevelIndex);

                    if (CurrentLevel >= boss.BossLevelIndex)
                    {
                        Vector2 xy = MakingSpace.GetTargetPositionFor(boss, numberOfBossesSameLevel, ((BossBattleSettings)(SelectedWorld.LevelSpecificMatchModeSettings[boss.BossLevelIndex])).BossOrientation);
                        boss.AvatarXOffset = xy.X;
                        boss.AvatarYOffset = xy.Y;
                    }
                    else
                    {
                        Vector2 xy = MakingSpace.GetStartPositionFor(boss, numberOfBossesSameLevel, ((BossBattleSettings)(SelectedWorld.LevelSpecificMatchModeSettings[boss.BossLevelIndex])).BossOrientation);
                        boss.AvatarXOffset = xy.X;
                        boss.AvatarYOffset = xy.Y;
                    }
                }
            }
        }

        public override void Enter(IGameState previousGameState)
        {
            // Recorded before base.Enter runs, so the tick of this Enter is what gets kept.
            this.LastEnterOrExitUpdateTick = updateTick;

            base.Enter(previousGameState);

            MenuGameStateBase.PortraitGlobalButtonsShouldBeVertical = true;
            // Input stays locked for half a second after arriving, so a press carried over from
            // the previous screen does not act on the map.
            lockInputTimer = 0.5f;
            ShakeTimer = 0;
            ShouldWaitToAutoMove = false;

            // Coming back from a cutscene starts the silhouette display. OnInput ignores input
            // while ShowSilhouette is true.
            if (previousGameState.GameStateType == GameStateType.CutscenePlayer)
            {
                ShowSilhouette = true;
                SilhouetteStarting = true;
            }

            if (versus.Match != null)
            {
                versus.ClearMatch();
            }

            avatarSelector.CurrentWorld = SelectedWorld;
            // On the map the story mode is in force again; the practice puzzle plays with it.
            settings.MatchModeSettings = matchModeSettings;
            // A level chosen before leaving must not carry over. TryStartGame only acts while
            // isLevelSelected is true.
            isLevelSelected = false;
            StartLevelScheduled = false;
            ShouldHighlightLevel = false;
            this.transitionType = TransitionType.CrossFade;

            // The Versus flags are consumed in priority order: the difficulty menu, then moving to
            // the next puzzle, then starting the next match, then the hop after a clear.
            if (versus.AutomaticallyLaunchDifficultySelectionMenu)
            {
                // Returning here leaves the flags below uncleared and the player unmoved. OnUpdate
                // sees the difficulty flag on the next frame and pushes the menu.
                return;
            }
            else if (versus.AutomaticallyMoveToNextPuzzle)
            {
                // After a clear the player hops first, and Hopping is told whether to start the
                // next match. Without a clear, the player waits and then moves on.
                if (versus.LevelJustCleared)
                {
                    PlayerAvatar.Enqueue(new Hopping(PlayerAvatar, this, versus.AutomaticallyStartNextMatch, soundPlayer));
                }
                else
                {
                    PlayerAvatar.Enqueue(new WaitAndMoveToNextLevel(this, versus.AutomaticallyStartNextMatch));
                }
            }
            else if (versus.AutomaticallyStartNextMatch)
            {
                PlayerAvatar.Enqueue(new StartLevel(this));
            }
            else if (versus.LevelJustCleared && SelectedLevel.LevelType != LevelType.PracticePuzzle)
            {
                PlayerAvatar.Enqueue(new Hopping(PlayerAvatar, this, false, soundPlayer));
            }

            Versus.CanShowFireworks = false;
            Versus.HideAvatars();

            if (LivesManager.Instance != null)
            {
                LivesManager.Instance.HideFromScreenIndefinitely();
            }

            // Cleared here so each request acts only once.
            versus.AutomaticallyMoveToNextPuzzle = false;
            versus.AutomaticallyStartNextMatch = false;
            versus.LevelJustCleared = false;

            // A level index past the end of the world, other than the practice puzzle, sends the
            // player on to the next world. MoveToNextWorld only accepts the index directly after
            // the current one.
            if (CurrentLevel >= SelectedWorld.Levels.Length && CurrentLevel != 99)
            {
                MoveToNextWorld(this.SelectedWorldIndex + 1);
            }

            // On a boss level, every boss avatar is unlocked exactly when the level is cleared,
            // ignoring any pending hop.
            if (SelectedLevel.LevelType == LevelType.BossBattle)
            {
                var x = (BossBattleSettings)SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel];
                for (int i = 0; i < avatars.Count; i++)
                {
                    if (!avatars[i].IsPlayer)
                    {
                        avatars[i].IsUnlocked = IsCleared(SelectedLevelId, true);
                    }
                }
            }

            // The practice puzzle appears once level index 19 of the world is cleared. For world
            // index 2, that is id 319.
            int lastLevelInWorld = (this.SelectedWorld.Index + 1) * 100 + 19;
            ShouldShowPracticePuzzle = IsCleared(lastLevelInWorld);

            // Re-placed last, because a world change above may have moved CurrentLevel.
            PlayerAvatar.AvatarPosition = GetPositionForCurrentLevel();
            trialTimer = 0f;
        }

        public void AutomaticallyMoveToNextLevel(bool automaticallyStartNextMatch)
        {
            // Only acts when the next match should start automatically. StartLevel is queued only
            // if MoveToNextLevel actually queued a move. It does not when the player is on the
            // practice puzzle or on the last level, where it tries the next world instead.
            if (automaticallyStartNextMatch)
            {
                var moved = MoveToNextLevel();
                if (moved)
                {
                    PlayerAvatar.Enqueue(new StartLevel(this));
                }
            }
        }

        public override void Exit(IGameState nextGameState)
        {
            // Exit clears the transition flags and the player's queue, so states queued before
            // leaving do not run when the map comes back.
            this.LastEnterOrExitUpdateTick = updateTick;
            IsTransitioning = false;
            this.isChangingWorlds = false;
            queuedActions.Clear();
            PlayerAvatar.ClearQueue();
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Only the host, or a controller linked to the host, may drive the map. Any other
            // controller gets false.
            if (!controller.IsHost)
            {
                if (controller.LinkedController == null ||
                    !controller.LinkedController.IsHost)
                {
                    return false;
                }
            }

            // An accepted controller gets true even when its input is dropped by one of these
            // gates. OnInputInternal checks several of the same gates again.
            if (!this.IsComplete && !this.IsTransitioning && ActivelyMovingAvatar.CanAct &&
                !this.isChangingWorlds && !this.isLevelSelected && !StartLevelScheduled &&
                !this.ShowSilhouette && lockInputTimer <= 0)
            {
                OnInputInternal(inputType);
            }

            return true;
        }

        public override void TransitionStarted()
        {
            this.IsTransitioning = true;
        }

        public override void TransitionFinished()
        {
            // Ending a transition reopens input and world changes. It also discards a one-off
            // TransitionOverride.
            IsTransitioning = false;
            this.isChangingWorlds = false;
            Overworld.TransitionOverride = null;
        }

        public Level GetLevelFor(int levelId)
        {
            // Searches only the selected world's Levels and returns null for anything else. The
            // practice puzzle is never found here because it is not in Levels.
            for (int i = 0; i < this.SelectedWorld.Levels.Length; i++)
            {
                if (this.SelectedWorld.Levels[i].LevelIdWithOverride == levelId)
                {
                    return this.SelectedWorld.Levels[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Only marks the level as chosen and plays the feedback. TryStartGame does the actual
        /// launch once isLevelSelected is true.
        /// </summary>
        public void StartLevel()
        {
            soundPlayer.Play(SoundEffect.SelectLevel);

            Versus.CanShowFireworks = true;

            PlayerAvatar.AnimationState = CharacterAnimationState.JustShot;
            this.isLevelSelected = true;

            profile.MarkCurrentLevelAsStarted();
        }

        public void TryStartGame()
        {
            // Does nothing unless StartLevel ran first.
            if (this.isLevelSelected)
            {
                puzzleSettings.SelectedLevelIndex = CurrentLevel;
                puzzleSettings.SelectedWorld = SelectedWorld;

                // CurrentLevel 99 is excluded here as long as Levels has fewer than 100 entries,
                // so the practice puzzle keeps the match mode settings restored on Enter.
                if (CurrentLevel < SelectedWorld.Levels.Length)
                {
                    // The level plays with its own settings; what they leave unset comes from the
                    // story mode of their type. A boss battle gives each slot its own avatar.
                    MatchModeSettings levelSettings = SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel];
                    BossBattleSettings bossBattleSettings = levelSettings as BossBattleSettings;
                    levelSettings.AvatarSelector = bossBattleSettings != null ? new HardCodedAvatarSelector(bossBattleSettings.Avatars, bossBattleSettings.SlotOffset) : (IAvatarSelector)avatarSelector;
                    levelSettings.TakeUnsetValuesFrom(settings.MatchModesAvailable[(int)levelSettings.ModeType]);
                    settings.MatchModeSettings = levelSettings;

                    // Infinipuzzle levels pick their segment option by index: three segments use
                    // 0, four use 1 and twelve use 2.
                    if (SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleThreeSegment)
                    {   
                        SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].MatchLimitSetting.SelectedOptionIndex = 0;
                    }
                    else if (SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleFourSegment)
                    {   
                        SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].MatchLimitSetting.SelectedOptionIndex = 1;
                    }
                    else if (SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleTwelveSegments)
                    {
                        SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].MatchLimitSetting.SelectedOptionIndex = 2;
                    }
                }

                versus.SessionManager.CreateLocalSession(hostController);

                // A practice puzzle opens a session but no match. A match is created and started
                // only for a real level.
                if (CurrentLevel != 99)
                {
                    versus.CreateMatch();
                    versus.SessionManager.CurrentSession.StartGame();
                }

                // Marks the queued StartLevel state done, so the avatar does not wait on it after
                // play begins.
                if (PlayerAvatar.CurrentState != null && PlayerAvatar.CurrentState.Id == OverworldState.StartLevel)
                {
                    PlayerAvatar.CurrentState.IsComplete = true;
                }

                if (CurrentLevel < SelectedWorld.Levels.Length)
                {
                    // Boss battles and infinipuzzles choose a fresh puzzle id from the factory
                    // each time they start. The factory reads puzzleSettings, and the id it
                    // returns is written to settings.PuzzleSettings.
                    if (SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.BossBattle || 
                        SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleThreeSegment || 
                        SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleFourSegment ||
                        SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.InfinipuzzleTwelveSegments)
                    {
                        UpdatePuzzleSettings();
                        settings.PuzzleSettings.PuzzleId = versus.PuzzleFactory.GetNextPuzzleID(random, puzzleSettings, SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].MatchLimitSetting.ConfigurationModifierSettings);
                    }
                }

                // Practice puzzles get the world's configuration modifiers. They then open either
                // the modifier selection or the hint practice state, and never the Playing state
                // pushed below.
                if (CurrentLevel == 99)
                {
                    this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings = this.SelectedWorld.PracticePuzzleInfo.ConfigurationModifierSettings;
                    this.NavigateTo(this.versus.CreateGameState((SelectedWorld.PracticePuzzleInfo.ShowModifierSelectionBeforStarting) ? GameStateType.PracticeMatchModifierSelection : GameStateType.HintPracticePuzzle, this.hostController), GameStateChangeType.Push);
                    return;
                }

                bool shouldCancelMatchBecauseCutscene = false;
                // The first cutscene marked PlayBeforeLevel is played if the player has not seen
                // it or ExpoSettings forces cutscenes. Its confirm request replaces the
                // non-overlay states with Playing once it ends.
                if (SupportsCutscenes && SelectedLevel.Cutscenes.Length > 0)
                {
                    for (int i = 0; i < SelectedLevel.Cutscenes.Length; i++)
                    {
                        if (SelectedLevel.Cutscenes[i].PlayBeforeLevel)
                        {
                            if (!profile.GetCurrentLevelStatus().HasSeenCutscene || settings.ExpoSettings.AlwaysPlayCutScenes)
                            {
                                shouldCancelMatchBecauseCutscene = true;

                                GameStateChangeRequest confirmRequest = new GameStateChangeRequest(GameStateType.Playing, GameStateChangeType.ReplaceNonOverlay);

                                this.NavigateTo(new CutscenePlayer(hostController, this.versus, this.soundPlayer, this.profile, SelectedLevel.Cutscenes[i], confirmRequest, settings), GameStateChangeType.Push);
                                break;
                            }
                        }
                    }
                }

                // In the trial, a level without a puzzle id override opens the upsell instead of a
                // match. The same flag is reused to stop Playing from being pushed.
                if (this.profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly && this.SelectedLevel != null &&
                    this.SelectedLevel.PuzzleIdOverride == -1)
                {
                    ShowTrialExpired();
                    shouldCancelMatchBecauseCutscene = true;
                }

                if (!shouldCancelMatchBecauseCutscene)
                {
                    this.NavigateTo(this.versus.CreateGameState(GameStateType.Playing, null), GameStateChangeType.Push);
                }
            }
        }

        public bool IsCleared(int levelId)
        {
            return IsCleared(levelId, false);
        }

        public bool IsCleared(int levelId, bool ignoreHop)
        {
            // UnlockEverythingHack makes every level count as cleared before the profile is looked
            // at.
            if (UnlockEverythingHack)
            {
                return true;
            }

            // The selected level reads as uncleared while its hop is pending, so the map keeps its
            // pre-hop look until the hop finishes. Passing ignoreHop as true skips this.
            if (levelId == this.SelectedLevelId && SelectedLevel.IsPendingHop && !ignoreHop)
            {
                return false;
            }

            LevelStatus levelStatus = profile.GetLevelStatus(levelId);
            // A skipped level counts as cleared for unlocking.
            return levelStatus.IsCleared() || levelStatus.IsSkipped;
        }

        public bool IsSkipped(int levelId)
        {
            LevelStatus levelStatus = profile.GetLevelStatus(levelId);
            return levelStatus.IsSkipped;
        }

        public bool ShowPointyFinger(int levelId)
        {
            // Only level 100 in free-to-play builds gets the pointer, and only until it is
            // cleared.
            return this.settings.GameServiceSettings.IsFreeToPlay && levelId == 100 && !IsCleared(levelId, true);
        }

        public int TimeSquashed(int levelId)
        {
            // Only the selected level reports its squash count. Every other id gets 0.
            if (levelId != this.SelectedLevelId)
            {
                return 0;
            }

            return this.SelectedLevel.TimesSquashed;
        }

        /// <summary>
        /// Handles a tap on a level, and the world-switch actions that pass -1 or 100. Despite its
        /// name, levelId is an index within the world here, or 99 for the practice puzzle.
        /// </summary>
        public void TakeActionOnLevel(int levelId)
        {
            if (this.IsComplete)
            {
                return;
            }

            // A level is out of reach until the one before it is cleared. For example, index 5
            // needs index 4 cleared. Index 0, negative values and values at or past the end skip
            // this check.
            if (levelId > 0 && levelId < this.SelectedWorld.Levels.Length && !IsCleared(this.SelectedWorld.Levels[levelId - 1].LevelIdWithOverride))
            {
                return;
            }

            // If its the practice puzzle, see if we should do anything
            if (levelId == 99)
            {
                if (!IsCurrentWorldPracticePuzzleUnlocked())
                {
                    return;
                }

                // Tapping the practice puzzle a second time starts it. The first tap sends the
                // avatar to the connecting level if needed, and then on to the puzzle.
                if (targetLevel == levelId)
                {
                    PlayerAvatar.Enqueue(new StartLevel(this));
                }
                else
                {
                    if (targetLevel != SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex)
                    {
                        TakeActionOnLevelInternal(SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex);
                    }
                    MoveToPracticePuzzle();
                }

                targetLevel = levelId;
                return;
            }

            // Discard all of the levels past the last unlocked one
            if (levelId >= this.SelectedWorld.Levels.Length && !IsCleared(this.SelectedWorld.Levels[this.SelectedWorld.Levels.Length - 1].LevelIdWithOverride))
            {
                for (int i = 0; i < this.SelectedWorld.Levels.Length; i++)
                {
                    levelId = i;
                    if (!IsCleared(this.SelectedWorld.Levels[i].LevelIdWithOverride))
                    {
                        break;
                    }
                }
            }
            
            // If the avatar is free, the request acts now. If it is busy, a repeat tap on the
            // current target queues a start, and any other tap only changes the target.
            if (this.ActivelyMovingAvatar.CanAct && !this.IsTransitioning && !this.isChangingWorlds)
            {
                TakeActionOnLevelInternal(levelId);
            }
            else if (targetLevel == levelId)
            {
                PlayerAvatar.Enqueue(new StartLevel(this));
            }
            else 
            {
                targetLevel = levelId;
            }
        }
        
        public bool IsLatestLevel(int levelId)
        {
            // The first level of a world, with an id ending in 00, always counts as latest.
            if (levelId % 100 == 0)
            {
                return true;
            }

            int prevLevelId = levelId % 100 != 0 ? levelId - 1 : (levelId / 100) + 29;
            // Otherwise a level is latest when the one before it is cleared and it is not. For
            // example, 305 is latest when 304 is cleared and 305 is not.
            return IsCleared(prevLevelId) && !IsCleared(levelId);
        }


        public bool IsCurrentWorldPracticePuzzleUnlocked()
        {
            // The trial world never offers a practice puzzle.
            if (this.SelectedWorld != null && this.SelectedWorld.IsTrialWorld)
            {
                return false;
            }

            int lastLevelInWorld = (this.SelectedWorld.Index + 1) * 100 + 19;
            // Needs level index 19 cleared, ignoring any pending hop, and also
            // ShouldShowPracticePuzzle. That flag is only refreshed on Enter and ChangeWorld,
            // using the hop-aware check.
            return IsCleared(lastLevelInWorld, true) && this.ShouldShowPracticePuzzle;
        }

        internal bool MoveToNextWorld(int targetWorld)
        {
            // Trial players see the upsell instead of moving on, and get false.
            if (profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly)
            {
                ShowTrialExpired();
                return false;
            }

            // Only the world directly after the current one is accepted, and not while a change is
            // already running.
            if (profile.SelectedWorld + 1  != targetWorld || isChangingWorlds)
            {
                return false;
            }

            // From the last world (index 11), nothing changes and false is returned.
            bool movingAhead = profile.SelectedWorld + 1 < NumberOfWorlds;
            if (movingAhead)
            {
                World destinationWorld = GetWorld(settings.GameServiceSettings, profile.SelectedWorld + 1, profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly);
                Vector2 destinationLevelPosition = GetPositionFor(destinationWorld.Levels[0]);

                switch (this.SelectedWorld.TransitionOutType)
                {
                    case TransitionType.SlideDown:
                        destinationLevelPosition.Y += TileSize * 9;
                        break;

                    case TransitionType.SlideUp:
                        destinationLevelPosition.Y -= TileSize * 9;
                        break;

                    case TransitionType.SlideLeft:
                        destinationLevelPosition.X += TileSize * 16;
                        break;

                    case TransitionType.SlideRight:
                        destinationLevelPosition.X -= TileSize * 16;
                        break;
                }

                ShouldHighlightLevel = false;
                // ChangeWorld points ActivelyMovingAvatar at the boss before rebuilding the avatar
                // list. Setting it to PlayerAvatar afterwards makes it refer to an avatar in the
                // new list.
                ChangeWorld(true);
                ActivelyMovingAvatar = PlayerAvatar;
            }

            return movingAhead;
        }

        internal bool MoveToPreviousWorld(int targetWorld)
        {
            // Only the world directly before the current one is accepted, and not while a change
            // is already running. There is no trial check, because trial players are kept in world
            // 0.
            if (profile.SelectedWorld - 1 != targetWorld || isChangingWorlds)
            {
                return false;
            }

            // From world 0, nothing changes and false is returned.
            bool movingAhead = profile.SelectedWorld > 0;
            if (movingAhead)
            {
                World destinationWorld = GetWorld(settings.GameServiceSettings, profile.SelectedWorld - 1, profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly);
                Vector2 destinationLevelPosition = GetPositionFor(destinationWorld.Levels[destinationWorld.Levels.Length - 1]);

                switch (destinationWorld.TransitionInType)
                {
                    case TransitionType.SlideDown:
                        destinationLevelPosition.Y += TileSize * 9;
                        destinationLevelPosition.Y -= 0.5f;
                        break;

                    case TransitionType.SlideUp:
                        destinationLevelPosition.Y -= TileSize * 9;
                        destinationLevelPosition.Y += 0.5f;
                        break;

                    case TransitionType.SlideLeft:
                        destinationLevelPosition.X += TileSize * 16;
                        destinationLevelPosition.X -= 0.6f;
                        break;

                    case TransitionType.SlideRight:
                        destinationLevelPosition.X -= TileSize * 16;
                        destinationLevelPosition.X += 0.6f;
                        break;
                }

                ShouldHighlightLevel = false;
                ChangeWorld(false);
                ActivelyMovingAvatar = PlayerAvatar;
            }

            return movingAhead;
        }

        internal void ChangeWorld(bool shouldAdvance)
        {
            // Blocks input and further world changes until TransitionFinished or Exit clears it.
            isChangingWorlds = true;

            // Going forward takes the current world's exit transition and lands on index 0. Going
            // back takes the entered world's entry transition and lands on index 29.
            if (shouldAdvance)
            {
                this.transitionType = SelectedWorld.TransitionOutType;

                profile.SelectedWorld++;
                CurrentLevel = 0;
                targetLevel = 0;
                ActivelyMovingAvatar = MainBossAvatar;
            }
            else
            {
                World oldWorld = GetWorld(settings.GameServiceSettings, profile.SelectedWorld - 1, profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly);
                this.transitionType = oldWorld.TransitionInType;
                
                profile.SelectedWorld--;
                CurrentLevel = 29;
                targetLevel = CurrentLevel;
            }

            // Runs after SelectedWorld has changed, so the rebuilt avatars use the new world's
            // player and tile positions.
            ResetAvatars(!shouldAdvance, shouldAdvance);

            int lastLevelInWorld = (this.SelectedWorld.Index + 1) * 100 + 19;
            ShouldShowPracticePuzzle = IsCleared(lastLevelInWorld);
            
            avatarSelector.CurrentWorld = SelectedWorld;
            // Keeps the profile, the avatar selector and the puzzle settings pointed at the new
            // world's landing level.
            profile.SelectedLevelId = SelectedLevelId;
            UpdatePuzzleSettings();
        }

        internal void ChangeLevel(bool shouldAdvance, bool shouldGoToPracticeLevelFromNeighboringLevel)
        {
            // Plays the move sound that matches the player's avatar type.
            soundPlayer.Play(Ship.CalculateMoveSound((int)PlayerAvatar.AvatarType.Value));

            // Order of cases: entering the practice puzzle, then leaving it for its connecting
            // level (for example, 99 becomes 19 when the connecting index is 19), then a single
            // step forward or back. No bounds are checked here.
            if (shouldGoToPracticeLevelFromNeighboringLevel)
            {
                CurrentLevel = 99;
            }
            else if (CurrentLevel == 99)
            {
                CurrentLevel = SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex;
            }
            else if (shouldAdvance)
            {
                CurrentLevel++;
            }
            else
            {
                CurrentLevel--;
            }

            profile.SelectedLevelId = SelectedLevelId;
            IsCleared(SelectedLevelId);

            // The profile id and puzzle settings follow the new level before the avatar is placed.
            UpdatePuzzleSettings();

            // Update the player's position so that the next hop goes to the right level
            for (int i = 0; i < avatars.Count; i++)
            {
                if (avatars[i].IsPlayer)
                {
                    avatars[i].AvatarPosition = GetPositionForCurrentLevel();
                }
            }
        }

        internal Vector2 GetPositionForCurrentLevel()
        {
            Vector2 position = GetPositionFor(SelectedLevel);
            Vector2 offset = Vector2.Zero;
            // Uses the hop-aware IsCleared, so the player keeps the uncleared offset until a
            // pending hop finishes.
            bool cleared = IsCleared(SelectedLevel.LevelIdWithOverride);
            IsSkipped(SelectedLevel.LevelIdWithOverride);

            switch (SelectedLevel.LevelType)
            {
                case LevelType.Standard:
                    // A standard tile lifts the avatar by TileSize × 0.5 × 0.75, which is 1.2 ×
                    // 0.375 = 0.45 below the tile centre when uncleared, and 0.4 when cleared.
                    offset = new Vector2(0, -Overworld.TileSize * 0.5f * 0.75f);

                    if (cleared)
                    {
                        offset = new Vector2(0, -0.4f);
                    }

                    break;

                case LevelType.InfinipuzzleThreeSegment:
                case LevelType.InfinipuzzleFourSegment:
                case LevelType.InfinipuzzleTwelveSegments:
                    offset = new Vector2(0, -0.55f);

                    if (cleared)
                    {
                        offset = new Vector2(0, -0.45f);
                    }

                    break;

                // Boss battles and any other level type, the practice puzzle included, use a fixed
                // 0.5 offset.
                case LevelType.BossBattle:
                default:
                    offset = new Vector2(0, -0.5f);
                    break;
            }

            return position + offset;
        }

        private bool OnInputInternal(ActionType inputType)
        {
            if (this.isLevelSelected || this.ShowSilhouette)
            {
                return true;
            }

            if (this.IsTransitioning)
            {
                return true;
            }

            if (this.isChangingWorlds)
            {
                return true;
            }

            bool didHandleInput = false;

            // Confirm selects the current level at once, without moving the avatar.
            if (ActionTypeHelpers.Matches(inputType, ActionType.SelectOption))
            {
                StartLevel();
                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.MenuUp))
            {
                if (IsValidMove(0, -1) && CanMove(0, -1))
                {
                    Move(0, -1);
                }
                else
                {
                    Bump(0, -1);
                }

                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.MenuDown))
            {
                if (IsValidMove(0, 1) && CanMove(0, 1))
                {
                    Move(0, 1);
                }
                else
                {
                    Bump(0, 1);
                }

                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.MenuLeft))
            {
                if (IsValidMove(-1, 0) && CanMove(-1, 0))
                {
                    Move(-1, 0);
                }
                else
                {
                    Bump(-1, 0);
                }

                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.MenuRight))
            {
                if (IsValidMove(1, 0) && CanMove(1, 0))
                {
                    Move(1, 0);
                }
                else
                {
                    Bump(1, 0);
                }

                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.CloseMenu) || ActionTypeHelpers.Matches(inputType, ActionType.KeyboardCloseMenu))
            {
                var totalVictories = profile.Stats.Get(Stats.StatType.TotalMatchVictoriesStoryLevel);
                if (!this.settings.GameServiceSettings.IsFreeToPlay || totalVictories > 0)
                {
                    NavigateBack();
                    soundPlayer.Play(SoundEffect.BackToMapStinger);
                }
                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.Change) && SupportsCutscenes && IsCleared(SelectedLevelId) && SelectedLevel.Cutscenes.Length > 0)
            {
                GameStateChangeRequest replayRequest = new GameStateChangeRequest(GameStateType.Overworld, GameStateChangeType.Pop);

                NavigateTo(new CutscenePlayer(hostController, this.versus, this.soundPlayer, this.profile, CutscenePlayer.Merge(SelectedLevel.Cutscenes), replayRequest, settings), GameStateChangeType.Push);
                didHandleInput = true;
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.PreviousWorld))
            {
                TakeActionOnLevel(-1);
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.NextWorld))
            {
                TakeActionOnLevel(100);
            }

            return didHandleInput;
        }

        private void TakeActionOnLevelInternal(int levelId)
        {
            // When the player is on the practice puzzle, distances are measured from its
            // connecting level.
            int currentLevel = (CurrentLevel == 99) ? SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex : CurrentLevel;

            int offset = (CurrentLevel == 99 || levelId == 99) ? 1 : 0;

            // Negative or 100-plus targets always count as quick. Otherwise the target is reduced
            // modulo 30. For example, from index 3 a target of 10 gives |3 − 10| = 7, which is
            // quick, while a target of 5 gives 2, which is not.
            IsMovingQuickly = levelId < 0 || levelId >= 100 || Math.Abs(currentLevel - ((levelId + 30) % 30)) + offset >= LevelsToMoveQuickly;

            // Acting on the level the player is already on starts it. When ExpoSettings skips boss
            // battles, standing on index 29 moves to the next world instead.
            if (CurrentLevel == levelId)
            {
                if (this.settings.ExpoSettings.SkipBossBattleInOverworld)
                {
                    if (CurrentLevel == 29)
                    {
                        MoveToNextWorld(SelectedWorldIndex + 1);
                        return;
                    }

                    PlayerAvatar.Enqueue(new StartLevel(this));
                    return;
                }

                PlayerAvatar.Enqueue(new StartLevel(this));
            }
            else
            {
                bool triedToGoForward = levelId >= SelectedWorld.Levels.Length;
                bool triedToGoBackward = levelId < 0;

                // Clamps the request into the world. For example, 100 becomes 29 and -1 becomes 0.
                levelId = Math.Min(SelectedWorld.Levels.Length - 1, Math.Max(0, levelId));

                // Use highest unlocked level as destination
                int targetCandidate = 0;
                
                // A request that lands on the last index heads for the first uncleared level
                // instead, or 29 if all are cleared. For example, in world 1 with ids 200–212
                // cleared, the target becomes 13.
                if (levelId == SelectedWorld.Levels.Length - 1)
                {
                    for (int i = 0; i < 30; i++)
                    {
                        targetCandidate = i;
                        int nextLevelId = 100 * (this.SelectedWorldIndex + 1) + i;
                        if (!IsCleared(nextLevelId))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    targetCandidate = levelId;
                }

                this.targetLevel = targetCandidate;

                // If the avatar is already at the clamped target, a forward request moves to the
                // next world only from the last index. A backward request tries the previous
                // world.
                if (targetLevel == CurrentLevel)
                {
                    if (triedToGoForward)
                    {
                        if (targetLevel == (SelectedWorld.Levels.Length - 1))
                        {
                            MoveToNextWorld(SelectedWorldIndex + 1);
                        }
                    }
                    else if (triedToGoBackward)
                    {
                        MoveToPreviousWorld(SelectedWorldIndex - 1);
                    }
                }
                else
                {
                    // The world index is shifted by one in the direction of the request and passed
                    // to ChangingLevel together with the target.
                    int wakkaWakkaWorld = this.SelectedWorld.Index;

                    if (triedToGoForward)
                    {
                        wakkaWakkaWorld++;
                    }
                    else if (triedToGoBackward)
                    {
                        wakkaWakkaWorld--;
                    }

                    PlayerAvatar.Enqueue(new ChangingLevel(this, targetLevel, triedToGoForward, triedToGoBackward, wakkaWakkaWorld));
                }
            }

            DrainActionQueue();
        }

        private void DrainActionQueue()
        {
        }

        private ActionType ConvertTransitionTypeToAction(TransitionType transitionType)
        {
            switch (transitionType)
            {
                case TransitionType.SlideDown:
                    return ActionType.MenuUp;
                case TransitionType.SlideLeft:
                    return ActionType.MenuLeft;
                case TransitionType.SlideRight:
                    return ActionType.MenuRight;
                case TransitionType.SlideUp:
                    return ActionType.MenuDown;
                default:
                    throw new NotImplementedException("TransitionType " + transitionType + " not implemented in Overworld.ConvertTransitionTypeToAction");
            }
        }

        private Level GetNextLevel()
        {
            // Returns null at index 29 and beyond, which includes the practice puzzle's 99.
            if (CurrentLevel >= 29)
            {
                return null;
            }

            return SelectedWorld.Levels[CurrentLevel + 1];
        }

        private Level GetPreviousLevel()
        {
            // From the practice puzzle, the previous level is its connecting level.
            if (CurrentLevel == 99)
            {
                return SelectedWorld.Levels[SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex];
            }

            if (CurrentLevel <= 0)
            {
                return null;
            }

            return SelectedWorld.Levels[CurrentLevel - 1];
        }

        private bool IsMoveOntoPracticePuzzle(int column, int row)
        {
            // Compares the grid offset from the current tile to the practice puzzle with the
            // pressed direction. For example, a puzzle at (4, 3) seen from (4, 2) gives (0, 1),
            // which matches down.
            Vector2 difference = SelectedWorld.PracticePuzzleInfo.Level.Position - SelectedLevel.Position;
            return difference.X == column && difference.Y == row;
        }

        private bool IsValidMove(int column, int row)
        {
            return IsMoveBackward(column, row) || IsMoveForward(column, row) || IsMoveOntoPracticePuzzle(column, row);
        }

        private bool IsMoveBackward(int column, int row)
        {
            // At index 0 there is no previous level, so backward is taken as the reverse of the
            // way to the next level. For example, level 0 at (2, 5) with level 1 at (3, 5) makes
            // backward (-1, 0).
            Vector2 difference = (GetPreviousLevel() != null) ? GetPreviousLevel().Position - SelectedLevel.Position : SelectedLevel.Position - GetNextLevel().Position;
            return difference.X == column && difference.Y == row;
        }

        private bool IsMoveForward(int column, int row)
        {
            // The practice puzzle has no forward direction.
            if (SelectedLevel.LevelIdWithOverride % 100 == 99)
            {
                return false;
            }

            // At the last level, forward keeps the direction of the last step, so pressing it
            // again leads on to the next world.
            Vector2 difference = (GetNextLevel() != null) ? GetNextLevel().Position - SelectedLevel.Position : SelectedLevel.Position - GetPreviousLevel().Position;
            return difference.X == column && difference.Y == row;
        }

        private bool CanMove(int column, int row)
        {
            // The practice puzzle needs its unlock. Forward needs the current level cleared and
            // blocks only index 29 of the last world. Backward is blocked only at world 0, index
            // 0.
            if (IsMoveOntoPracticePuzzle(column, row))
            {
                return IsCurrentWorldPracticePuzzleUnlocked();
            }
            else if (IsMoveForward(column, row))
            {
                return IsCleared(SelectedLevelId) && (SelectedWorldIndex < NumberOfWorlds - 1 || CurrentLevel < 29);
            }
            else
            {
                return SelectedWorldIndex > 0 || CurrentLevel > 0;
            }
        }

        private void Move(int column, int row)
        {
            // Checks forward, then backward, then the practice puzzle, repeating the conditions
            // from CanMove.
            if (IsMoveForward(column, row))
            {
                if (IsCleared(SelectedLevelId) && (SelectedWorldIndex < NumberOfWorlds - 1 || CurrentLevel < 29))
                {
                    MoveToNextLevel();
                }
            }
            else if (IsMoveBackward(column, row))
            {
                if (SelectedWorldIndex > 0 || CurrentLevel > 0)
                {
                    MoveToPreviousLevel();
                }
            }
            else if (IsMoveOntoPracticePuzzle(column, row))
            {
                MoveToPracticePuzzle();
            }
        }

        private void Bump(int col, int row)
        {
            // Queues a bump animation toward the blocked direction.
            PlayerAvatar.Enqueue(new Bumping(PlayerAvatar, col, row, soundPlayer));
        }
        
        private bool MoveToNextLevel()
        {
            // From the practice puzzle this does nothing and returns false.
            if (CurrentLevel == 99)
            {
                return false;
            }

            // From the last index, it tries the next world and returns false even when the world
            // change starts.
            if (CurrentLevel >= SelectedWorld.Levels.Length - 1)
            {
                MoveToNextWorld(SelectedWorldIndex + 1);
                return false;
            }

            // Steps from targetLevel, so repeated presses queue further hops. For example, with
            // CurrentLevel 3 and a pending target of 4, a second press targets 5.
            targetLevel += 1;
            PlayerAvatar.Enqueue(new ChangingLevel(this, targetLevel, false, false, SelectedWorld.Index));

            return true;
        }

        private void MoveToPreviousLevel()
        {
            // Index 0 goes to the previous world. The practice puzzle's 99 fails this test and is
            // handled next, going back to its connecting level.
            if (CurrentLevel < 1)
            {
                MoveToPreviousWorld(SelectedWorldIndex - 1);
                return;
            }
            else if (CurrentLevel == 99)
            {
                targetLevel = SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex;
                PlayerAvatar.Enqueue(new ChangingLevel(this, targetLevel, false, false, SelectedWorld.Index));
            }
            else
            {
                targetLevel -= 1;
                PlayerAvatar.Enqueue(new ChangingLevel(this, targetLevel, false, false, SelectedWorld.Index));
            }
        }

        private void MoveToPracticePuzzle()
        {
            PlayerAvatar.Enqueue(new ChangingLevel(this, 99, false, false, SelectedWorld.Index));
        }

        private void UpdatePuzzleSettings()
        {
            // Nothing is prepared while the practice puzzle is selected.
            if (CurrentLevel != 99)
            {
                if (SelectedWorld.Levels[CurrentLevel].PuzzleIdOverride == -1)
                {
                    // Without an override, the puzzle id is world × 30 + index. For example, world
                    // 2, index 5 gives 65.
                    puzzleSettings.PuzzleId = profile.SelectedWorld * 30 + CurrentLevel;
                }
                else
                {
                    puzzleSettings.PuzzleId = SelectedWorld.Levels[CurrentLevel].PuzzleIdOverride;
                }

                puzzleSettings.PuzzleFormat = SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].PuzzleFormat;

                // Only standard levels are preloaded. Boss and infinipuzzle levels choose a puzzle
                // when TryStartGame runs.
                if (SelectedWorld.Levels[CurrentLevel].LevelType == LevelType.Standard)
                {
                    versus.PuzzleFactory.PreloadPuzzle(puzzleSettings, SelectedWorld.LevelSpecificMatchModeSettings[CurrentLevel].MatchLimitSetting.ConfigurationModifierSettings);
                }
            }
        }

        private void ShowTrialExpired()
        {
            // After a successful purchase, the upsell replaces itself with Playing. Closing it
            // pops back to the Overworld.
            GameStateChangeRequest nextStackAfterEndOfSuccess = new GameStateChangeRequest(GameStateType.Playing, GameStateChangeType.Replace);
            GameStateChangeRequest exitRequest = new GameStateChangeRequest(GameStateType.Overworld, GameStateChangeType.Pop);

            // ViralSku players get the story upsell, which accepts any entitlement with story
            // unlocked.
            if (profile.Entitlement.Name == StringId.ViralSku)
            {
                NavigateTo(new TrialExpired(
                    soundPlayer,
                    versus,
                    profile,
                    hostController,
                    e => e.CanPlayStory == FeatureAvailability.Unlocked,
                    nextStackAfterEndOfSuccess,
                    exitRequest,
                    entitlementManager,
                    /*headerId*/ StringId.StarterPackUpgrade,
                    /*description*/ profile.Entitlement.Name == StringId.ViralSku ? StringId.ViralPackOriginalUpgradeDescription : StringId.StarterPackOriginalUpgradeDescription,
                    StringId.TrialModRushUpgrade,
                    new IconId[]
                    {
                        IconId.UpsellStory,
                        IconId.UpsellArcade,
                        IconId.UpsellModifiers,
                        IconId.UpsellExtras
                    },
                    new StringId[]
                    {
                        StringId.TrialStoryBlurb,
                        StringId.TrialArcadeBlurb,
                        StringId.TrialModifiersBlurb,
                        StringId.TrialExtrasBlurb
                    },
                    /*isRootState*/ true,
                    /*reason*/ TrialExpired.UpsellReason.StoryModeComplete), GameStateChangeType.Push);
            }
            else
            {
                // Any other trial gets the thanks-for-playing upsell. It replaces the non-overlay
                // states, with this Overworld as its confirm state, and accepts entitlements other
                // than ViralSku and StartArcade.
                NavigateTo(new TrialExpired(
                    soundPlayer,
                    versus,
                    profile,
                    hostController,
                    e => e.Name != StringId.ViralSku && e.Name != StringId.StartArcade,
                    /*result*/ null,
                    /*exitRequest*/ null,
                    profile.EntitlementManager,
                    /*headerId*/ StringId.ThanksForPlaying,
                    /*description*/ StringId.TrialExitUpsellDescription,
                    StringId.BackKeyPrompt,
                    StringId.TrialArcadeUpgrade,
                    StringId.StarterPackerUpgradeBullet1,
                    StringId.StarterPackerUpgradeBullet2,
                    StringId.StarterPackerUpgradeBullet3,
                    StringId.ViralPackUpgradeBullet2,
                    new IconId[]
                    {
                        IconId.UpsellNoLimit,
                        IconId.UpsellExtras,
                        IconId.UpsellStory,
                        IconId.UpsellArcade,
                        IconId.UpsellModifiers
                    },
                    new StringId[]
                    {
                        StringId.TrialNoLimitsBlurb,
                        StringId.TrialExtrasBlurb,
                        StringId.TrialStoryBlurb,
                        StringId.TrialArcadeBlurb,
                        StringId.TrialModifiersBlurb
                    },
                    /*isRootState*/ true,
                    /*reason*/ TrialExpired.UpsellReason.Unknown) { IsRootState = true, ConfirmState = this }, GameStateChangeType.ReplaceNonOverlay);
            }
        }
    }
}
