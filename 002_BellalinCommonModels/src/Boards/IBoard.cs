using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// The blocks, walls, ship and missiles of one simulation, arranged in rows and columns
    /// </summary>
    public interface IBoard
    {
        /// <summary>
        /// Fires when a row of blocks is added to the board
        /// </summary>
        event EventHandler<RowAddedEventArgs> RowAdded;

        /// <summary>
        /// Fires when a projectile is removed
        /// </summary>
        event EventHandler<MissileRemovedEventArgs> MissileRemoved;

        /// <summary>
        /// Fires when all shot blockers have been removed
        /// </summary>
        event EventHandler<EventArgs> ShotBlockerRemoved;

        /// <summary>
        /// Fires when all puzzle segment dividers have been removed
        /// </summary>
        event EventHandler<EventArgs> PuzzleSegmentRemoved;

        /// <summary>
        /// Fires when the board has been cleared
        /// </summary>
        event EventHandler<EventArgs> Emptied;

        /// <summary>
        /// Gets the number of pieces being tracked on this board
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the total symbol columns in this Board
        /// </summary>
        int NumberOfColumns { get; }

        /// <summary>
        /// Gets the total symbol rows in this board
        /// </summary>
        int NumberOfRows { get; }

        /// <summary>
        /// The number of rows since a wildcard was added
        /// </summary>
        int RowAddsSinceLastWildcard { get; set; }

        /// <summary>
        /// Gets all of the pieces on the board
        /// </summary>
        List<IBoardPiece> Pieces { get; }

        /// <summary>
        /// Gets all of the row markers on the board
        /// </summary>
        List<RowMarker> Markers { get; }

        /// <summary>
        /// Gets all of the row markers waiting to be placed
        /// </summary>
        List<RowMarker> MarkersToAdd { get; }

        /// <summary>
        /// Gets the set of columns, which consist of blocks ordered by row
        /// </summary>
        List<IBlock>[] Columns { get; }

        /// <summary>
        /// Gets the set of pieces to add to the board.  Used for representing data
        /// before it gets added to prevent cyclic collections.
        /// </summary>
        List<IBoardPiece> BoardPiecesToAdd { get; }

        /// <summary>
        /// The horizontal offset for the board
        /// </summary>
        float XOffset { get; }

        /// <summary>
        /// The vertical offset for the board
        /// </summary>
        float YOffset { get; }

        /// <summary>
        /// Gets whether there are no blocks or walls in the board
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets whether the ship is on the board
        /// </summary>
        bool HasShip { get; }

        /// <summary>
        /// Determines whether the board is almost full
        /// </summary>
        bool IsAlmostFull { get; }

        /// <summary>
        /// Determines whether the board should be drawn.  Makes it possible
        /// to see what's behind the game
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Gets whether this board currently has missiles
        /// </summary>
        bool HasMissiles { get; }

        /// <summary>
        /// Determines which character should be used by the ship that is on
        /// this Board.
        /// </summary>
        int CharacterIndex { get; set; }

        /// <summary>
        /// Gets the shock wave associated with this board
        /// </summary>
        IShockWave ShockWave { get; }

        /// <summary>
        /// Gets the particle container associated with this board
        /// </summary>
        IBoardParticleContainer ParticleContainer { get; }

        /// <summary>
        /// Determines whether this board is in puzzle mode
        /// </summary>
        bool IsInPuzzleMode { get; set; }

        /// <summary>
        /// Determines whether there is a set of blocks yet to be added to complete the initial
        /// configuration of the board
        /// </summary>
        bool HasPendingRowToAddForInitialConfiguration { get; }

        /// <summary>
        /// Determines whether this BoardSet is in the process of new pieces being added
        /// </summary>
        bool IsAddingRows { get; }

        /// <summary>
        /// Gets the RowShiftManager for this Board
        /// </summary>
        RowShiftManager RowShiftManager { get; }

        /// <summary>
        /// Gets the ConfigurationModifierSettings for this match.
        /// </summary>
        ConfigurationModifierSettings ConfigurationModifierSettings { get; set; }

        /// <summary>
        /// Gets the block which was shot at this frame
        /// </summary>
        IBlock BlockShotAtLastFrame { get; }

        /// <summary>
        /// Gets details about what is happening with tug of war mode
        /// </summary>
        BoardTugOfWarDetails BoardTugOfWarDetails { get; }

        /// <summary>
        /// Represents the collection of floating blockers
        /// </summary>
        IBlock[] FloatingBlockers { get; }

        /// <summary>
        /// Gets the lowest row among blocks and floating blockers that are visible
        /// </summary>
        float LowestRowWithBlockers { get; }

        /// <summary>
        /// Gets the block type of the previous triplet
        /// </summary>
        BlockType PreviousTripletColor { get; }

        /// <summary>
        /// Gets whether board is full (i.e. can't put a ship on the board)
        /// </summary>
        bool IsFull { get; }

        /// <summary>
        /// Grabs whether this board is used only for displaying thumbnail images
        /// </summary>
        bool IsThumbnail { get; set; }

        /// <summary>
        /// Grabs the sound player for this board
        /// </summary>
        ISoundPlayer SoundPlayer { get; set; }

        /// <summary>
        /// Gets/sets whether this board should have its confetti emitted from the top row,
        /// instead of the bottom
        /// </summary>
        bool EmitConfettiFromTop { get; set; }

        /// <summary>
        /// Returns true if particles should display
        /// </summary>
        bool ShouldDisplayShotParticles { get; }

        /// <summary>
        /// Fetches the current segment we are on starting at 0
        /// </summary>
        int CurrentSegment { get; }

        /// <summary>
        /// Fetches the amount that the ship would have shot if it were to fire at this moment
        /// </summary>
        int CurrentShot { get; }

        /// <summary>
        /// Fetches how many horizontal movements have occurred on this board when ConfigurationModifier.ReducedMovement
        /// is enabled
        /// </summary>
        int HorizontalMovements { get; }

        /// <summary>
        /// Grabs any newly added pieces that have been added since the previous pop
        /// </summary>
        IBoardPiece PopNewBoardPiecesAdded();

        /// <summary>
        /// Determines whether the pattern can be used as a start of a triplet, or complete any existing matches.
        /// </summary>
        bool CanStartOrCompleteTriplet(PatternMatch patternMatch);

        /// <summary>
        /// Determines whether the pattern can be used as a start of a triplet, or complete any existing matches.
        /// </summary>
        bool CanStartOrCompleteTriplet(PatternMatch patternMatch, byte specificCollisionMask, int specificColumn);

        /// <summary>
        /// Fetches whether any single block can be removed
        /// </summary>
        bool CanRemoveAnySingleBlock(BlockType? targetBlockInSequence);

        /// <summary>
        /// Adds a ship to the board
        /// </summary>
        IShip AddShip(int column);

        /// <summary>
        /// Adds the starting board to the board.
        /// </summary>
        void AddStartingBoard(int startingNumberOfColors, int startingNumberOfRows, RubberBandingType rubberBandingType, PuzzleSettings puzzleSettings, bool forColumnsOnly);

        /// <summary>
        /// Adds the next puzzle segment to the top of the board
        /// </summary>
        bool AddNextPuzzleSegment(ISimulation simulation, bool onlyAddUntilLimit);

        /// <summary>
        /// Adds the next segment for a tug of war.  If this is a tiny box segment and there are still blocks on previous rows, will also
        /// add a sprout block.
        /// </summary>
        void AddNextTugOfWarSegment(ISimulation simulation);

        /// <summary>
        /// Adds a row to the board (essentially the same thing as a wildcard)
        /// </summary>
        void AddRow(BlockType? blockTypeToUseInEveryColumn, byte maskToUseForEveryBlock, bool makeMiddleBlockShotBlocker, int rowIndexOffsetForAddingStaggerOffset, RubberBandingType rubberBanding);

        /// <summary>
        /// Updates the board
        /// </summary>
        void Update(ISimulation simulation, float elapsedTime);

        /// <summary>
        /// Updates when there is a menu on top the game
        /// </summary>
        void UpdateWhenPaused(float elapsedTime);

        /// <summary>
        /// Causes the board to start shaking
        /// </summary>
        void Shake(float timeToShake);

        /// <summary>
        /// Causes the board to start wiggling
        /// </summary>
        void Wiggle(float timeToWiggle);

        /// <summary>
        /// Destroys the ship on the board quickly and tries to do this without a fade if possible
        /// </summary>
        void DestroyShip();

        /// <summary>
        /// Stops the board if there is a pending replay and cancels the assets out
        /// </summary>
        void Stop(RestartReason reason);

        /// <summary>
        /// Clears the entire board of blocks, but keeps the ship
        /// </summary>
        void Clear();

        /// <summary>
        /// Starts a new board using random blocks.
        /// </summary>
        void NewBoard(bool repeatRound);

        /// <summary>
        /// Adds a piece to the board
        /// </summary>
        void Add(IBoardPiece boardPiece);

        /// <summary>
        /// Removes a piece
        /// </summary>
        void Remove(IBoardPiece boardPiece);

        /// <summary>
        /// Gets the number of active blocks that are alive on the board
        /// </summary>
        int GetAliveBlockCount(BlockType blockType);

        /// <summary>
        /// Gets whether the specified column has a block of a specific type within a certain distance from the top
        /// </summary>
        bool HasAliveBlockTypeInColumn(BlockType blockType, int column, int maxDepthFromTop, bool considerWildcardsAsSame);

        /// <summary>
        /// Fires when a block gets destroyed on the board
        /// </summary>
        void OnBlockShot(ISimulation simulation, IBoardPiece destroyedBlock);

        /// <summary>
        /// Marks the blocks on the board as hidden or visible
        /// </summary>
        void MarkAsHidden(bool isHidden);

        /// <summary>
        /// Removing a block from the given column
        /// </summary>
        bool OnRemovingFromColumn(bool runLean, ISimulation simulation, int columnIndex, ref PatternMatch pattern, ref BlockType? previousVirtualBlockType, ref int mistakesRemaining, List<BoardAlteration> alterations, ref IBlock removedBlock);

        /// <summary>
        /// Notifies all of the pieces of the specified Actualization Type
        /// </summary>
        void Actualize(ActualizationType actualizationType);

        /// <summary>
        /// Notifies all of the pieces of the specified Actualization Type
        /// </summary>
        void Actualize(ActualizationType actualizationType, int column, int maxRow);

        /// <summary>
        /// Recalculates the shipGuide target
        /// </summary>
        void RecalculateShipTarget();

        /// <summary>
        /// Gets the GuideColorMask of the ship on this board, if present.
        /// </summary>
        byte GetShipGuideColorMask(bool forDoubleShotSecondShotHighlight);

        /// <summary>
        /// Fetches whether a given column has any block in it that can be smashed
        /// </summary>
        bool HasSmashableBlockInColumns();

        /// <summary>
        /// Adds remaining puzzle segment to the lastSegment divider
        /// </summary>
        void AddRemainingPuzzleSegments(ISimulation simulation, bool addWildcardBonusBlocks);

        /// <summary>
        /// Determines which rows are occupied by blocks
        /// </summary>
        bool[] GetOccupiedRows();

        /// <summary>
        /// Reverse the board alterations that were created while running the lean algorithms that are applicable for path finding.
        /// </summary>
        void ReverseBoardAlterations(PatternMatch patternMatch, List<BoardAlteration> alterations);

        /// <summary>
        /// Adds a new board set with the specified number of rows and columns.
        /// </summary>
        void AddNewBoardSet(int startingNumberOfColors, int startingNumberOfRows, RubberBandingType rubberBandingType, PuzzleSettings puzzleSettings, bool forColumnsOnly, bool forInitialSegmentOnly);

        /// <summary>
        /// Adds another bunch of bonus rows
        /// </summary>
        void AddBonus(int numberOfWildcardRows, byte wildcardMask, int numberOfMainRows, PuzzleSettings puzzleSettings);

        /// <summary>
        /// Adds a decoration block.  Will clear up existing or pending blocks.
        /// </summary>
        void AddDecorationBlock(IBlock block);

        /// <summary>
        /// Gets whether the number of movements is under the specified value
        /// </summary>
        bool IsNumberOfMovesUnder(int value);

        /// <summary>
        /// Calculates the Y offset for a block based on its column
        /// </summary>
        float GetYOffsetFor(IBlock block);
    }
}
