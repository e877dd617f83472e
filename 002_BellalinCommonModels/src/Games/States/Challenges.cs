/*
 * Shows the player's quests, stats or leaderboards as a horizontal row of slots; the LobbyState
 * passed to the constructor picks which set is shown. Enter builds the slots for that state, hides
 * any running match simulations, may add a dancing avatar and shifts the versus view left. Exit
 * undoes these steps. Both skip all of this when the neighbouring state is an alert. OnInput
 * offers each input to the selected slot first, and only unhandled left, right and close inputs
 * move the selection or leave the menu. Show pushes another instance of this class with a
 * different lobby state on top of this one.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Games.States
{
    /// <summary>
    /// Menu state whose content is picked by lobbyState; one class serves the quests, stats and
    /// leaderboards screens.
    /// </summary>
    public sealed class Challenges : VersusMenuGameStateBase
    {
        private readonly IPlayerProfile player;
        private readonly IVersus versus;
        private readonly ISettings settings;
        private readonly IScoreboardService scoreboardService;
        private readonly IPlatformOverlay platformOverlay;
        private readonly LobbyState lobbyState;
        private readonly ISoundPlayer soundPlayer;
        /// <summary>
        /// Index into Slots. It starts at 0, and each slot builder marks Slots[selectedIndex] as
        /// selected once it has filled the list.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Set to true by Show just before a submenu is pushed, and cleared when the menu is closed
        /// with CloseMenu.
        /// </summary>
        private bool isRecursing;
        /// <summary>
        /// When true, Enter recomputes the player's active challenges. It is also passed on to
        /// every submenu that Show creates.
        /// </summary>
        private bool shouldRecalculateChallenges;

        public Challenges(
            ISoundPlayer soundPlayer,
            IPlayerProfile player,
            IVersus versus,
            ISettings settings,
            IScoreboardService scoreboardService,
            IPlatformOverlay platformOverlay,
            LobbyState lobbyState,
            IController hostController,
            bool shouldRecalculateChallenges)
            : base(
                GameStateType.Challenges,
                hostController,
                settings,
                soundPlayer,
                versus,
                StringId.Null)
        {
            this.player = player;
            this.versus = versus;
            this.settings = settings;
            this.scoreboardService = scoreboardService;
            this.platformOverlay = platformOverlay;
            this.lobbyState = lobbyState;
            this.soundPlayer = soundPlayer;
            // This menu is not an overlay.
            this.SetIsOverlay(false);
            this.shouldRecalculateChallenges = shouldRecalculateChallenges;
            // Starts empty and is filled only when Enter runs one of the CreateSlotsFor methods.
            this.Slots = new List<ILobbySlot>();
        }

        /// <summary>
        /// Panels shown side by side. SelectedIndex points into this list, and each entry is built
        /// with its own position (Slots.Count at insertion) as its index.
        /// </summary>
        public List<ILobbySlot> Slots { get; private set; }

        public override Music? Music
        {
            get
            {
                return Sounds.Music.Title;
            }
        }

        public override bool BringAvatarToForeground
        {
            get
            {
                return true;
            }
        }

        public override ForegroundType? ForegroundType
        {
            get
            {
                // With menu zoom on, the foreground stays Normal; otherwise the Thrashing
                // foreground is used.
                return this.settings.GameServiceSettings.ShouldZoomInMenus ? Games.ForegroundType.Normal : Games.ForegroundType.Thrashing;
            }
        }

        public override BackgroundType? BackgroundType
        {
            get
            {
                // The background follows the avatar chosen by the player, found by casting the
                // character index to AvatarType.
                return ((AvatarType)this.player.CharacterIndex).GetBackgroundForAvatar();
            }
        }

        public override bool IsGui
        {
            get
            {
                return true;
            }
        }

        public LobbyState CurrentLobbyState
        {
            get
            {
                return this.lobbyState;
            }
        }

        public bool IsRootChallenges
        {
            get
            {
                // Only the quests screen counts as the root; the stats and leaderboards screens
                // return false.
                return this.lobbyState == LobbyState.Quests;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                // Setting the same index again does nothing, so a scoreboard is not fetched a
                // second time.
                if (this.selectedIndex != value)
                {
                    // Bounds check, because the index can point past the end of the list, for
                    // example while it is still empty.
                    if (this.Slots.Count > this.SelectedIndex)
                    {
                        this.Slots[this.SelectedIndex].IsSelected = false;
                    }

                    // We came from the far left. Inform the scoreboard
                    bool previousIndexWasFarLeft = value - this.selectedIndex == 1 ||
                        (value == 0 && this.selectedIndex == this.Slots.Count - 1);
                    // Counts as arriving from the left when moving one step right, or when
                    // wrapping from the last slot to 0. With 5 slots, 2→3 and 4→0 give true, but
                    // 3→2 gives false.
                    this.selectedIndex = value;

                    // Update scoreboards to use the highlighted version of the slot
                    if (this.Slots.Count > this.SelectedIndex)
                    {
                        // The newly selected slot takes the highlight, and a scoreboard also
                        // learns the direction it was entered from and starts loading its scores.
                        this.Slots[this.SelectedIndex].IsSelected = true;
                        if (this.Slots[this.selectedIndex] is Scoreboard)
                        {
                            Scoreboard scoreboard = (Scoreboard)this.Slots[this.selectedIndex];
                            scoreboard.SelectedFromLeft = previousIndexWasFarLeft;
                            scoreboard.FetchScores();
                        }
                    }
                }
            }
        }

        public float XOffset { get; set; }

        public override void Enter(IGameState previousGameState)
        {
            // Base setup runs first, whether or not an alert is involved.
            base.Enter(previousGameState);
            // When coming back from an alert, none of the setup below runs, so the existing slots,
            // selection and avatar are kept as they were. Exit checks the same condition in the
            // same way.
            if (previousGameState == null || !previousGameState.IsAlert)
            {
                // Only bring current player into foreground if there
                // is no overlay above this game state
                if (!this.settings.GameServiceSettings.ShouldZoomInMenus)
                {
                    // This avatar is added only when menu zoom is off. It is brought to the
                    // foreground with Slot -1 and starts after a 0.1 delay.
                    var dancingAvatar = new DancingAvatar()
                    {
                        IsEnabled = true,
                        BringAvatarToForeground = true,
                        CharacterIndex = this.player.CharacterIndex,
                        Slot = -1,
                        Delay = 0.1f
                    };
                    // DancingAvatars is reached through the static Games.Versus, not through the
                    // injected versus field.
                    Games.Versus.DancingAvatars.Add(dancingAvatar);
                }

                if (this.versus.Match != null)
                {
                    for (var i = 0; i < this.versus.Match.Simulations.Count; i++)
                    {
                        // Match simulations are hidden while the menu is open. Exit sets ForceHide
                        // back to false.
                        this.versus.Match.Simulations[i].ForceHide = true;
                    }
                }

                // A stored sync date of 0 also forces the recalculation, not just the constructor
                // flag.
                if (this.shouldRecalculateChallenges || this.player.Stats.DateLastSynced == 0)
                {
                    this.player.Challenges.RecalculateActiveChallenges();
                }

                // Each branch first clears any old slots and then fills Slots. Any LobbyState
                // other than these three throws.
                switch (this.lobbyState)
                {
                    case LobbyState.Quests:
                        this.CreateSlotsForQuests();
                        break;
                    case LobbyState.Stats:
                        this.CreateSlotsForStats();
                        break;
                    case LobbyState.Leaderboards:
                        this.CreateSlotsForLeaderboards();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Slides the versus view to -4 while the menu is open; Exit sets it back to 0.
                this.versus.TargetXOffset = -4;
            }
        }

        /// <summary>
        /// Adds nothing to the base update.
        /// </summary>
        public override void OnUpdate(ref float elapsedTime)
        {
            base.OnUpdate(ref elapsedTime);
        }

        public override void Exit(IGameState nextGameState)
        {
            // As in Enter, the cleanup below is skipped when the next state is an alert, so the
            // menu stays as it is underneath.
            base.Exit(nextGameState);
            if (nextGameState == null || !nextGameState.IsAlert)
            {
                // Every dancing avatar in the shared list is marked to hide, not only the one that
                // Enter added.
                foreach (var dancingAvatar in Games.Versus.DancingAvatars)
                {
                    dancingAvatar.ShouldHide = true;
                }

                if (this.versus.Match != null)
                {
                    for (var i = 0; i < this.versus.Match.Simulations.Count; i++)
                    {
                        this.versus.Match.Simulations[i].ForceHide = false;
                    }
                }

                // Emptied so that the next full Enter builds the slots again from scratch.
                this.Slots.Clear();

                this.versus.TargetXOffset = 0;
            }
        }
        public override bool OnInput(IController controller, ActionType inputType)
        {
            // The selected slot gets the input first. This needs Slots to be non-empty, which
            // holds only after Enter has built it.
            var handled = this.Slots[this.SelectedIndex].OnInput(inputType);
            if (!handled)
            {
                // With one slot or none, left and right fall through and are reported as
                // unhandled.
                if (inputType.Matches(ActionType.MenuLeft) && this.Slots.Count > 1)
                {
                    // Moves left and wraps around; adding Count keeps the value from going
                    // negative. With 5 slots, from 0: (0-1+5)%5 = 4.
                    this.SelectedIndex = (this.SelectedIndex - 1 + this.Slots.Count) % this.Slots.Count;
                    this.soundPlayer.Play(SoundEffect.ChangePlayerDown);
                    handled = true;
                }
                else if (inputType.Matches(ActionType.MenuRight) && this.Slots.Count > 1)
                {
                    // Moves right and wraps around. With 5 slots, from 4: (4+1+5)%5 = 0, and the
                    // setter then treats this as arriving from the left.
                    this.SelectedIndex = (this.SelectedIndex + 1 + this.Slots.Count) % this.Slots.Count;
                    this.soundPlayer.Play(SoundEffect.ChangePlayer);
                    handled = true;
                }
                else if (inputType.Matches(ActionType.CloseMenu))
                {
                    this.SoundPlayer.Play(SoundEffect.CancelOption);

                    // The recursion flag is cleared before the back command leaves this state.
                    this.isRecursing = false;
                    this.Back.Execute();
                    handled = true;
                }
            }

            return handled;
        }

        /// <summary>
        /// The only option is Go Back, and it is always enabled.
        /// </summary>
        protected override ICommand[] GetOptions()
        {
            return new ICommand[]
            {
                new SimpleCommand(StringId.GoBack, NavigateBack, () => CommandState.Enabled),
            };
        }

        /// <summary>
        /// Same command as the option above, so the back input and the menu option both call
        /// NavigateBack.
        /// </summary>
        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, NavigateBack, () => CommandState.Enabled);
        }

        private void Show(LobbyState lobbyState)
        {
            // Flagged before the push so the state can tell that a submenu was opened from it.
            this.isRecursing = true;

            // Same dependencies and recalculation flag, but a different lobby state. Push keeps
            // this instance on the stack underneath.
            var submenu = new Challenges(
                this.SoundPlayer,
                this.player,
                this.versus,
                this.settings,
                this.scoreboardService,
                this.platformOverlay,
                lobbyState,
                this.HostController,
                this.shouldRecalculateChallenges);

            this.NavigateTo(submenu, GameStateChangeType.Push);
        }

        /// <summary>
        /// The quests screen has a single ChallengesSlot, so left and right never move the
        /// selection here.
        /// </summary>
        private void CreateSlotsForQuests()
        {
            this.ClearCurrentSlots();

            this.Slots.Add(new ChallengesSlot(
                this.HostController,
                this.player,
                this.player.Challenges,
                this.settings,
                this.Slots.Count,
                this.soundPlayer));

            // This relies on selectedIndex being 0 or some other valid index after the list has
            // been rebuilt.
            this.Slots[this.SelectedIndex].IsSelected = true;
        }

        /// <summary>
        /// Leaderboard order is XP, quests, marathon, heartbeat and then Infinipuzzle. Each call
        /// adds at most one Scoreboard.
        /// </summary>
        private void CreateSlotsForLeaderboards()
        {
            this.ClearCurrentSlots();
            this.AddScoreboards(ScoreboardId.OverallXp);
            this.AddScoreboards(ScoreboardId.Quests);
            this.AddScoreboards(ScoreboardId.Marathon);
            this.AddScoreboards(ScoreboardId.Heartbeat);
            // When the modifier boards are hidden, a single plain Infinipuzzle board is added.
            // Otherwise one board covers the base id plus eleven modifier ids, twelve in all.
            if (this.settings.GameServiceSettings.HideInfinipuzzleModifierLeaderboards)
            {
                this.AddScoreboards(ScoreboardId.Infinipuzzle);
            }
            else
            {
                this.AddScoreboards(new ScoreboardId[]
                {
                    ScoreboardId.Infinipuzzle,
                    ScoreboardId.InfinipuzzleShotBlockers,
                    ScoreboardId.InfinipuzzleFloatingBlockers,
                    ScoreboardId.InfinipuzzleWildcards,
                    ScoreboardId.InfinipuzzleRepeatedColorLock,
                    ScoreboardId.InfinipuzzleSprouts,
                    ScoreboardId.InfinipuzzleStaggeredBlockLock,
                    ScoreboardId.InfinipuzzleRowShift,
                    ScoreboardId.InfinipuzzleDoubleShot,
                    ScoreboardId.InfinipuzzleColumnFlip,
                    ScoreboardId.InfinipuzzleSecondShotPassThrough,
                    ScoreboardId.InfinipuzzleNoRepeatedColumns3,
                });
            }

            this.Slots[this.SelectedIndex].IsSelected = true;
            // Scores are fetched here because the SelectedIndex setter fetches only when the index
            // changes, and the first selection does not go through it.
            if (this.Slots[this.selectedIndex] is Scoreboard)
            {
                Scoreboard scoreboard = (Scoreboard)this.Slots[this.selectedIndex];
                scoreboard.FetchScores();
            }
        }

        /// <summary>
        /// Stats slots in order: overall, medals if enabled, the multiplayer group, marathon,
        /// heartbeat, Infinipuzzle, then story stats if enabled. Each slot's HiddenString is
        /// CaretPlayer once the matching mode has been played, and a prompt to play otherwise.
        /// </summary>
        private void CreateSlotsForStats()
        {
            this.ClearCurrentSlots();
            this.Slots.Add(new StatsSlot(
                StringId.OverallStats,
                this.HostController,
                this.player,
                this.player.Challenges,
                this.settings,
                this.Slots.Count,
                StatGroups.OverallStats,
                this.settings.GameServiceSettings.ShouldZoomInMenus)
            {
                HiddenString = this.player.Stats.HasPlayed() ? StringId.CaretPlayer : StringId.PlayFirstModeToSeeStats,
                HiddenStringArg = StringId.TugOfWar,
            });
            // The medals slot is added only when the settings enable it, which shifts the index of
            // every slot after it by one.
            if (this.settings.GameServiceSettings.ShowMedalsStatsScreen)
            {
                this.Slots.Add(new EarnedMedalsSlot(
                    this.HostController,
                    this.player,
                    this.player.Challenges,
                    this.settings,
                    this.Slots.Count,
                    soundPlayer,
                    this.settings.GameServiceSettings.ShouldZoomInMenus));
            }

            // The three multiplayer slots are added together, and only if local or online
            // multiplayer is available.
            if (this.settings.GameServiceSettings.LocalMultiplayerAvailable ||
                this.settings.GameServiceSettings.OnlineMultiplayerAvailable)
            {
                // If we have multiplayer available, we're supposed to have multiplayer modes that let you
                // generate stats
                this.Slots.Add(new StatsSlot(
                    StringId.PuzzleRaceStats,
                    this.HostController,
                    this.player,
                    this.player.Challenges,
                    this.settings,
                    this.Slots.Count,
                    StatGroups.PuzzleRaceStats,
                    this.settings.GameServiceSettings.ShouldZoomInMenus)
                {
                    HiddenString = this.player.Stats.HasPlayed(ModeType.PuzzleRace) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                    HiddenStringArg = StringId.PuzzleRace,
                });
                // Battle stats count as played if either Freeplay or Elimination has been played.
                this.Slots.Add(new StatsSlot(
                    StringId.BattleStats,
                    this.HostController,
                    this.player,
                    this.player.Challenges,
                    this.settings,
                    this.Slots.Count,
                    StatGroups.BattleStats,
                    this.settings.GameServiceSettings.ShouldZoomInMenus)
                {
                    HiddenString = (this.player.Stats.HasPlayed(ModeType.Freeplay) || this.player.Stats.HasPlayed(ModeType.Elimination)) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                    HiddenStringArg = StringId.Battle,
                });
                this.Slots.Add(new StatsSlot(
                    StringId.TugOfWarStats,
                    this.HostController,
                    this.player,
                    this.player.Challenges,
                    this.settings,
                    this.Slots.Count,
                    StatGroups.TugOfWarStats,
                    this.settings.GameServiceSettings.ShouldZoomInMenus)
                {
                    HiddenString = this.player.Stats.HasPlayed(ModeType.TugOfWar) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                    HiddenStringArg = StringId.TugOfWar,
                });
            }

            this.Slots.Add(new StatsSlot(
                StringId.MarathonStats,
                this.HostController,
                this.player,
                this.player.Challenges,
                this.settings,
                this.Slots.Count,
                StatGroups.MarathonStats,
                this.settings.GameServiceSettings.ShouldZoomInMenus)
            {
                HiddenString = this.player.Stats.HasPlayed(ModeType.Marathon) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                HiddenStringArg = StringId.Marathon
            });
            this.Slots.Add(new StatsSlot(
                StringId.HeartbeatStats,
                this.HostController,
                this.player,
                this.player.Challenges,
                this.settings,
                this.Slots.Count,
                StatGroups.HeartbeatStats,
                this.settings.GameServiceSettings.ShouldZoomInMenus)
            {
                HiddenString = this.player.Stats.HasPlayed(ModeType.Heartbeat) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                HiddenStringArg = StringId.Heartbeat
            });
            this.Slots.Add(new StatsSlot(
                StringId.InfinipuzzleStats,
                this.HostController,
                this.player,
                this.player.Challenges,
                this.settings,
                this.Slots.Count,
                StatGroups.InfinipuzzleStats,
                this.settings.GameServiceSettings.ShouldZoomInMenus)
            {
                HiddenString = this.player.Stats.HasPlayed(ModeType.InfinitePuzzle) ? StringId.CaretPlayer : StringId.PlayAModeToGenerateStats,
                HiddenStringArg = StringId.Infinipuzzle
            });

            // Story stats add one overall slot plus one slot per world, giving 13 slots when
            // enabled.
            if (this.settings.GameServiceSettings.ShowStoryStats)
            {
                this.Slots.Add(new StatsSlot(
                    StringId.OverallStoryStats,
                    this.HostController,
                    this.player,
                    this.player.Challenges,
                    this.settings,
                    this.Slots.Count,
                    StatGroups.StoryGeneralStats,
                    this.settings.GameServiceSettings.ShouldZoomInMenus)
                {
                    HiddenString = this.player.Stats.HasPlayed(ModeType.StandardStoryPuzzle) ? StringId.CaretPlayer : StringId.PlayStoryModeToGenerateStats,
                });

                // worldNames, subtitles, stats and hasPlayedStories are parallel arrays read with
                // the same index i. All four hold 12 entries in world order, and the loop runs
                // over worldNames.Length, so they must stay the same length.
                StringId[] worldNames = new StringId[]
                {
                    StringId.World1Stats,
                    StringId.World2Stats,
                    StringId.World3Stats,
                    StringId.World4Stats,
                    StringId.World5Stats,
                    StringId.World6Stats,
                    StringId.World7Stats,
                    StringId.World8Stats,
                    StringId.World9Stats,
                    StringId.World10Stats,
                    StringId.World11Stats,
                    StringId.World12Stats,
                };

                // Worlds 1 and 12 have their own subtitles, while worlds 2 to 11 are labelled with
                // a configuration modifier name.
                StringId[] subtitles = new StringId[]
                {
                    StringId.World1SubTitle,
                    StringId.ConfigurationModifierTogglingBlockers,
                    StringId.ConfigurationModifierWildcards,
                    StringId.ConfigurationModifierRepeatedColorLock,
                    StringId.ConfigurationModifierSprouts,
                    StringId.ConfigurationModifierStaggeredBlockLock,
                    StringId.ConfigurationModifierRowShift,
                    StringId.ConfigurationModifierDoubleShot,
                    StringId.ConfigurationModifierColumnFlip,
                    StringId.ConfigurationModifierSecondShotPassThrough,
                    StringId.ConfigurationModifierNoRepeatedColumns3,
                    StringId.World12SubTitle,
                };

                StatValuePair[][] stats = new StatValuePair[][]
                {
                    StatGroups.StoryWorld1Stats,
                    StatGroups.StoryWorld2Stats,
                    StatGroups.StoryWorld3Stats,
                    StatGroups.StoryWorld4Stats,
                    StatGroups.StoryWorld5Stats,
                    StatGroups.StoryWorld6Stats,
                    StatGroups.StoryWorld7Stats,
                    StatGroups.StoryWorld8Stats,
                    StatGroups.StoryWorld9Stats,
                    StatGroups.StoryWorld10Stats,
                    StatGroups.StoryWorld11Stats,
                    StatGroups.StoryWorld12Stats,
                };

                // Story numbers start at 1, so entry i holds HasPlayedStory(i + 1).
                var hasPlayedStories = new bool[]
                {
                    this.player.Stats.HasPlayedStory(1),
                    this.player.Stats.HasPlayedStory(2),
                    this.player.Stats.HasPlayedStory(3),
                    this.player.Stats.HasPlayedStory(4),
                    this.player.Stats.HasPlayedStory(5),
                    this.player.Stats.HasPlayedStory(6),
                    this.player.Stats.HasPlayedStory(7),
                    this.player.Stats.HasPlayedStory(8),
                    this.player.Stats.HasPlayedStory(9),
                    this.player.Stats.HasPlayedStory(10),
                    this.player.Stats.HasPlayedStory(11),
                    this.player.Stats.HasPlayedStory(12),
                };

                for (var i = 0; i < worldNames.Length; i++)
                {
                    // The 1-based world number goes into the unplayed prompt; for example i = 0
                    // gives story 1.
                    var storyNumber = i + 1;
                    // An unplayed world shows the prompt, and its subtitle stays CaretPlayer until
                    // the world is played.
                    this.Slots.Add(new StatsSlot(
                        worldNames[i],
                        this.HostController,
                        this.player,
                        this.player.Challenges,
                        this.settings,
                        this.Slots.Count,
                        stats[i],
                        this.settings.GameServiceSettings.ShouldZoomInMenus)
                    {
                        HiddenString = hasPlayedStories[i] ? StringId.CaretPlayer : StringId.PlayXStoriesToGenerateStats,
                        HiddenStringArg = storyNumber,
                        Subtitle = hasPlayedStories[i] ? subtitles[i] : StringId.CaretPlayer
                    });
                }
            }

            // Slots is never empty here, because the overall stats slot is always added.
            this.Slots[this.SelectedIndex].IsSelected = true;
        }

        /// <summary>
        /// Each old slot is flagged to hide before the list is emptied, so slots from an earlier
        /// build are hidden rather than just dropped.
        /// </summary>
        private void ClearCurrentSlots()
        {
            for (var i = 0; i < this.Slots.Count; i++)
            {
                this.Slots[i].ShouldHide = true;
            }

            this.Slots.Clear();
        }

        /// <summary>
        /// Wraps a single id in a one-element array, giving a board with no modifier variants.
        /// </summary>
        private void AddScoreboards(ScoreboardId scoreboardId)
        {
            this.AddScoreboards(new ScoreboardId[] { scoreboardId });
        }

        private void AddScoreboards(ScoreboardId[] scoreboardIds)
        {
            // With no display types configured, nothing is added at all, so the leaderboard list
            // can end up shorter or empty.
            if (this.settings.GameServiceSettings.ScoreboardTypesToDisplay == null ||
                this.settings.GameServiceSettings.ScoreboardTypesToDisplay.Length == 0)
            {
                return;
            }

            // The title comes from the first id and the first display type, and the subtitle from
            // the first id alone. Any further ids only go into the Scoreboard.
            StringId title = Scoreboard.ScoreboardIdToTitle(scoreboardIds[0], this.settings.GameServiceSettings.ScoreboardTypesToDisplay[0]);
            StringId subtitle = Scoreboard.ScoreboardIdAndModifierToSubtitle(scoreboardIds[0]);
            StringId statType = StringId.StatValue;
            // StatValue is the default label; only the XP and quests boards use the rank and quest
            // labels.
            switch (scoreboardIds[0])
            {
                case ScoreboardId.OverallXp:
                    statType = StringId.RankStat;
                    break;
                case ScoreboardId.Quests:
                    statType = StringId.QuestStat;
                    break;
            }

            // The board receives the full id array and every display type. Its index is its
            // position in Slots.
            this.Slots.Add(new Scoreboard(
                this.scoreboardService,
                title,
                scoreboardIds,
                this.settings.GameServiceSettings.ScoreboardTypesToDisplay,
                this.platformOverlay,
                this.HostController,
                this.player,
                this.player.Challenges,
                this.Slots.Count,
                statType,
                this.settings,
                this.soundPlayer)
            {
                ModifierName = subtitle
            });
        }
    }
}
