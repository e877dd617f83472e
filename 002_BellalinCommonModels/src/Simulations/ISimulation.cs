using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.States;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// One player's playing area: its board, ship, pattern and state within a match
    /// </summary>
    public interface ISimulation
    {
        /// <summary>
        /// Fires when a triplet is completed
        /// </summary>
        event EventHandler<EventArgs> PatternComplete;

        /// <summary>
        /// Fires when a puzzle bonus is earned
        /// </summary>
        event EventHandler<EventArgs> PuzzleBonus;

        /// <summary>
        /// Fires when a puzzle segment divider has been removed
        /// </summary>
        event EventHandler<EventArgs> PuzzleSegmentRemoved;

        /// <summary>
        /// Fires when the simulation is defeated
        /// </summary>
        event EventHandler<EventArgs> Defeated;

        /// <summary>
        /// Fires when the board has been emptied
        /// </summary>
        event EventHandler<EventArgs> Emptied;

        /// <summary>
        /// Fires when the primary stat changes
        /// </summary>
        event EventHandler<EventArgs> PrimaryStatChanged;

        /// <summary>
        /// Fires when the simulation starts respawning or has spawned
        /// </summary>
        event EventHandler<SpawningEventArgs> Spawning;

        /// <summary>
        /// Fires when a pattern is broken by a mismatch
        /// </summary>
        event EventHandler<EventArgs> PatternBroken;

        /// <summary>
        /// Gets or sets the simulation state
        /// </summary>
        SimulationState SimulationState { get; set; }

        /// <summary>
        /// Players should only be able to earn points if:
        /// 1. at least one simulation has <see cref="PlacementNumber"/> = 1.
        /// 2. a simulation is in <see cref="SimulationState"/> == <see cref="SimulationState"/>.GameOverScreen
        /// </summary>
        int PlacementNumber { get; set; }

        /// <summary>
        /// Gets whether the simulation is active
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets the player
        /// </summary>
        IPlayer Player { get; }

        /// <summary>
        /// Gets the mode type
        /// </summary>
        ModeType ModeType { get; }

        /// <summary>
        /// Gets or sets the character index.
        /// </summary>
        /// <value>
        /// The character index.
        /// </value>
        int CharacterIndex { get; set; }

        /// <summary>
        /// Gets the slot
        /// </summary>
        int Slot { get; }

        /// <summary>
        /// Gets or sets the y
        /// </summary>
        float Y { get; set; }

        /// <summary>
        /// Gets or sets the z
        /// </summary>
        float Z { get; set; }

        /// <summary>
        /// Gets or sets the drop out time
        /// </summary>
        float DropOutTime { get; set; }

        /// <summary>
        /// Gets or sets the opacity
        /// </summary>
        float Opacity { get; set; }

        /// <summary>
        /// This returns true if this simulation is using a <see cref="Simulation"/> slot. When they first enter the game, <see cref="UsingSlot"/> will be false.
        /// If they then Sign In and wait for round (for instance) then <see cref="UsingSlot"/> will now be true. Once they leave, <see cref="UsingSlot"/> should be false.
        /// </summary>
        bool UsingSlot { get; }

        /// <summary>
        /// Gets or sets whether the simulation is selected
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets the sub state
        /// </summary>
        IState SubState { get; }

        /// <summary>
        /// Gets the current blocks shot in the sequence. This will be zero if there is no sequence.
        /// </summary>
        /// <value>
        /// The current blocks shot in sequence.
        /// </value>
        int CurrentBlocksShotInSequence { get; }

        /// <summary>
        /// Gets the pattern
        /// </summary>
        PatternMatch Pattern { get; }

        /// <summary>
        /// Gets whether the pattern begins with a virtual block
        /// </summary>
        bool DoesPatternBeginWithVirtualBlock { get; }

        /// <summary>
        /// Gets the board
        /// </summary>
        IBoard Board { get; }

        /// <summary>
        /// Gets the ship
        /// </summary>
        IShip Ship { get; }

        /// <summary>
        /// Gets the simulation stalemate
        /// </summary>
        SimulationStalemate SimulationStalemate { get; }

        /// <summary>
        /// Gets whether the simulation can add rows
        /// </summary>
        bool CanAddRows { get; }

        /// <summary>
        /// Gets whether rainbow is active
        /// </summary>
        bool RainbowIsActive { get; }

        /// <summary>
        /// Gets the seconds till respawn
        /// </summary>
        int SecondsTillRespawn { get; }

        /// <summary>
        /// Gets whether to show countdown
        /// </summary>
        bool ShowCountdown { get; }

        /// <summary>
        /// This is true while the simulation is in <see cref="SimulationState"/> Playing/Paused/Respawning.
        /// It is used by <see cref="IVersus"/> to determine which simulation to look at for relevant information.
        /// </summary>
        bool IsActivelyPlaying { get; }

        /// <summary>
        /// <see cref="IVersus"/> uses this to determine whether the placement numbers can be set and whether this simulation gets any points.
        /// Checking <see cref="CanConsiderForRankings"/> for local players will also allow you to include them in the user count of <see cref="IExpo"/>.
        /// </summary>
        bool CanConsiderForRankings { get; }

        /// <summary>
        /// If this is true the <see cref="IVersus.ReinitializeSimulation(int)"/> should be called for the given simulation.
        /// </summary>
        bool CanSetup { get; }

        /// <summary>
        /// Gets whether the simulation can take input
        /// </summary>
        bool CanTakeInput { get; }

        /// <summary>
        /// Gets whether the simulation can fire weapon
        /// </summary>
        bool CanFireWeapon { get; }

        /// <summary>
        /// This returns false when the simulation is waiting to be removed or is about to leave the game.
        /// </summary>
        bool CanRemove { get; }

        /// <summary>
        /// Gets whether the simulation is animating
        /// </summary>
        bool IsAnimating { get; }

        /// <summary>
        /// Gets whether the simulation is clearing
        /// </summary>
        bool IsClearing { get; }

        /// <summary>
        /// Gets whether hints are enabled
        /// </summary>
        bool AreHintsEnabled { get; }

        /// <summary>
        /// Gets the help state
        /// </summary>
        HelpState HelpState { get; }

        /// <summary>
        /// Gets the help x offset
        /// </summary>
        float HelpXOffset { get; }

        /// <summary>
        /// Gets whether the simulation is in puzzle mode
        /// </summary>
        bool IsPuzzleMode { get; }

        /// <summary>
        /// Gets whether the simulation is a single player one
        /// </summary>
        bool IsSinglePlayer { get; }

        /// <summary>
        /// Gets the speech bubble
        /// </summary>
        SpeechBubble SpeechBubble { get; }

        /// <summary>
        /// Gets the primary stat
        /// </summary>
        int PrimaryStat { get; }

        /// <summary>
        /// Gets the lobby stats
        /// </summary>
        StatType[] LobbyStats { get; }

        /// <summary>
        /// Gets the row guide
        /// </summary>
        IRequiredRowGuide RowGuide { get; }

        /// <summary>
        /// Gets the score to win
        /// </summary>
        int ScoreToWin { get; }

        /// <summary>
        /// Gets the score string id
        /// </summary>
        StringId ScoreStringId { get; }

        /// <summary>
        /// This is true when this simulation is one combo or round away from winning given the current <see cref="ISettings"/>.
        /// </summary>
        bool HasAlmostWonGame { get; }

        /// <summary>
        /// This is true when this simulation has won the game or the round given the current <see cref="ISettings"/>.
        /// </summary>
        bool HasWonGame { get; }

        /// <summary>
        /// Gets whether to show join text
        /// </summary>
        bool ShowJoinText { get; }

        /// <summary>
        /// Gets whether the simulation is paused
        /// </summary>
        bool IsPaused { get; }

        /// <summary>
        /// Use caution setting this as true. Only do it when you are removing it permanently.
        /// </summary>
        bool IsHidden { get; }

        /// <summary>
        /// Gets whether the simulation is rubber banding
        /// </summary>
        bool IsRubberBanding { get; }

        /// <summary>
        /// Gets whether to show board
        /// </summary>
        bool ShowBoard { get; }

        /// <summary>
        /// Gets or sets whether to force it hidden
        /// </summary>
        bool ForceHide { get; set; }

        /// <summary>
        /// Gets the configuration modifier settings
        /// </summary>
        ConfigurationModifierSettings ConfigurationModifierSettings { get; }

        /// <summary>
        /// This indicates if the simulation has successfully fired a block since the last reset, clear, or board swap occurred.
        /// </summary>
        bool HasSuccessfullyFiredSinceLastReset { get; }

        /// <summary>
        /// This indicates the number of blocks shot since the last clear has occurred.
        /// </summary>
        int NumberOfBlocksShotSinceLastClear { get; }

        /// <summary>
        /// Gets the sound player
        /// </summary>
        ISoundPlayer SoundPlayer { get; }

        /// <summary>
        /// Gets the message queue
        /// </summary>
        SimulationMessageQueue MessageQueue { get; }

        /// <summary>
        /// Gets whether the final shot has been fired
        /// </summary>
        bool FinalShotFired { get; }

        /// <summary>
        /// Gets whether to hide score
        /// </summary>
        bool HideScore { get; }

        /// <summary>
        /// Gets the number of blocks
        /// </summary>
        int NumberOfBlocks { get; }

        /// <summary>
        /// Should be used to indicate a simulation that should not be considered for anything. Example: This could be used to denote a simulation that should look like it is not using a player. For instance the simulation used for customizing your color.
        /// </summary>
        bool IsThumbnail { get; set; }

        /// <summary>
        /// Gets the thumbnail slot
        /// </summary>
        int ThumbnailSlot { get; }

        /// <summary>
        /// This stat overrides the default display stat. Used once for ability to show various scoring modifiers
        /// </summary>
        StatType? ActiveDisplayStat { get; }

        /// <summary>
        /// Gets the stat shown on the scoreboard
        /// </summary>
        StatType? StatToShow { get; }

        /// <summary>
        /// Gets the additional stat text
        /// </summary>
        ContentString? AdditionalStatText { get; }

        /// <summary>
        /// This will be true from when a mismatch has occurred during this round until the simulation starts or restarts again.
        /// </summary>
        bool HasMadeMismatch { get; set; }

        /// <summary>
        /// Gets whether blocks reach the last row
        /// </summary>
        bool IsLastRowOccupied { get; }

        /// <summary>
        /// Gets whether staggered block lock is enabled
        /// </summary>
        bool IsStaggeredBlockLockEnabled { get; }

        /// <summary>
        /// Gets the elapsed play time
        /// </summary>
        float ElapsedPlayTime { get; }

        /// <summary>
        /// Gets the puzzle id
        /// </summary>
        int PuzzleId { get; }

        /// <summary>
        /// Adds the ship at a column, -1 for the middle
        /// </summary>
        void AddShip(int column);

        /// <summary>
        /// Takes the ship off the board
        /// </summary>
        void RemoveShip();

        /// <summary>
        /// Ignores input until the next round starts
        /// </summary>
        void DisableInputUntilNextRound();

        /// <summary>
        /// Called when the countdown before a round starts
        /// </summary>
        void OnCountDownStarted();

        /// <summary>
        /// Sets the simulation up for a new round
        /// </summary>
        void Setup();

        /// <summary>
        /// Starts play: builds the starting board and hooks up the board and stat events
        /// </summary>
        void Start(List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Resets the score
        /// </summary>
        void ResetScore();

        /// <summary>
        /// Restarts the simulation, optionally waiting for the player to join or for data
        /// </summary>
        void Restart(bool waitToJoin, bool waitForHasData, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Stops play and unhooks the board and stat events
        /// </summary>
        void Stop(RestartReason reason);

        /// <summary>
        /// Runs the simulation for one frame
        /// </summary>
        void Update(float elapsedTime, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Runs the board while the game is paused
        /// </summary>
        void UpdateWhenPaused(float elapsedTime);

        /// <summary>
        /// Moves the ship one column left; with testingOnly, only tells whether it could
        /// </summary>
        bool MoveLeft(bool testingOnly, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Moves the ship one column right; with testingOnly, only tells whether it could
        /// </summary>
        bool MoveRight(bool testingOnly, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Slides the ship to the first column; with testingOnly, only tells whether it could
        /// </summary>
        bool SlideLeft(bool testingOnly, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Slides the ship to the last column; with testingOnly, only tells whether it could
        /// </summary>
        bool SlideRight(bool testingOnly, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Fires at the ship's column; with testingOnly, only tells what the shot would be
        /// </summary>
        ActionType FireWeapon(bool testingOnly, bool expectedMissOrWhiff);

        /// <summary>
        /// Resets the puzzle; with testingOnly, only tells whether it could
        /// </summary>
        bool ResetPuzzle(bool testingOnly, bool resetEvenIfPaused);

        /// <summary>
        /// Adds one of the rows queued while respawning
        /// </summary>
        void AddPendingRow();

        /// <summary>
        /// Adds a row of blocks to the board
        /// </summary>
        void AddRow(BlockType? blockTypeToUseInEveryColumn, byte maskToUseForEveryBlock);

        /// <summary>
        /// Adds the next puzzle segment to the board
        /// </summary>
        void AddNextPuzzleSegment(bool onlyAddUntilLimit);

        /// <summary>
        /// Makes the next start begin with the pattern of a checkpoint
        /// </summary>
        void StartWithCheckpoint(bool isVirtual, byte firstPatternBlock, byte secondPatternBlock);

        /// <summary>
        /// Clears the board, for a respawn or the next round
        /// </summary>
        void Clear(bool clearForRespawn);

        /// <summary>
        /// Marks the simulation as having lost
        /// </summary>
        void MarkAsLoser();

        /// <summary>
        /// Waits for the data of a network player before starting
        /// </summary>
        void WaitForHasData();

        /// <summary>
        /// Waits for the next round before joining
        /// </summary>
        void WaitForNextRound();

        /// <summary>
        /// Called when a network player's data has arrived
        /// </summary>
        void HasData(bool startIfWaitingForData, List<IPlayer> allPlayersInMatch);

        /// <summary>
        /// Shows the player a triplet they could shoot
        /// </summary>
        void OfferHint();

        /// <summary>
        /// Hides or shows the board
        /// </summary>
        void MarkAsHidden(bool isHidden);

        /// <summary>
        /// Takes the simulation out of the match, fading it out if asked
        /// </summary>
        void Shutdown(bool animateLeave);

        /// <summary>
        /// Fades the simulation out
        /// </summary>
        void Hide();

        /// <summary>
        /// Brings a hidden simulation back in
        /// </summary>
        void Show();

        /// <summary>
        /// Pauses or resumes the simulation
        /// </summary>
        void TogglePaused(bool isPaused);

        /// <summary>
        /// Gets whether the simulation was paused a moment ago
        /// </summary>
        bool HasRecentlyPaused();

        /// <summary>
        /// Marks the simulation as waiting to be removed
        /// </summary>
        void MarkAsRemoved();

        /// <summary>
        /// Marks the simulation as the winner, with a dance and crown if asked
        /// </summary>
        void MarkAsVictor(bool shouldDance, bool showCrown);

        /// <summary>
        /// Raises the Defeated event
        /// </summary>
        void RaiseDefeated();

        /// <summary>
        /// Gets whether the reset prompt should be shown
        /// </summary>
        bool ShouldDisplayResetUI();

        /// <summary>
        /// This will determine the location of the block which is closest to the bottom within a particular column.
        ///
        /// NOTE: This used to subtract 1 from the lowest row that could be touched, but the team feels like this is just as intuitive.
        /// </summary>
        float GetLowestRowOfColumnThatCanBeTouched(int columnIndex);

        /// <summary>
        /// Keeps track of a pattern until it has been collected.
        /// <see cref="Simulation.OnPatternCollected(object, EventArgs)"/> stops tracking it.
        /// </summary>
        void CollectPattern(PatternMatch patternMatch);

        /// <summary>
        /// Gets whether blocks of the colours in the mask can start or complete a triplet, in one column or any (-1)
        /// </summary>
        bool CanStartOrCompleteTriplet(byte blockTypeCollisionMask, int specificColumn);

        /// <summary>
        /// This should be used if you are going to remove blocks without shooting them.
        /// </summary>
        bool EnvokeLeanBoardOnRemovingFromColumn(int columnIndex);

        /// <summary>
        /// <see cref="Board.NewBoard"/>
        /// </summary>
        void NewBoard(bool repeat);

        /// <summary>
        /// This will clear all the blocks we are waiting to collect, and go back to playing normally.
        /// </summary>
        void ResetPattern();

        /// <summary>
        /// Sets the players attacking this simulation
        /// </summary>
        void SetAttackers(params IPlayer[] attackers);

        /// <summary>
        /// Internal logic for returning to the overworld.
        ///
        /// The states of the simulation will be moved around by "Versus.ReturnToOverworld"
        /// </summary>
        void OnReturningToOverworld();
    }
}
