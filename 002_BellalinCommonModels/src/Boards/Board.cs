/*
 * Keeps one player's field of blocks in two forms: Columns, per-column lists that the shot rules
 * read and change at once, and boardPieces, the pieces that get updated and drawn. New rows enter
 * Columns immediately but wait in rowsToAdd until UpdateRowTimer hands one row per tick to
 * boardPiecesToAdd, and Update applies pending adds before pending removals. OnRemovingFromColumn
 * runs each shot and its modifiers, either fully or in lean mode, logging BoardAlterations that
 * ReverseBoardAlterations undoes so RecursiveSearchForBlocks can look ahead. Modifier steps key
 * off numberOfBlocksShot modulo 3 and 2, so the order in which that counter changes matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Utilities;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Represents the set of Blocks and walls arranged in rows and columns
    /// </summary>
    public class Board : IBoard
    {
        #region Constants

        /// <summary>
        /// Vertical offset used for storage
        /// </summary>
        public const float StorageOffset = -2.5f;

        /// <summary>
        /// Segment at which the row shift modifier starts in the twelve segment level
        /// </summary>
        private const int RowShiftLevel1229Segment = 8;

        /// <summary>
        /// Modifier that comes before the row shift modifier
        /// </summary>
        private const ConfigurationModifier ModifierBeforeRowShift = ConfigurationModifier.StaggeredBlockLock;

        /// <summary>
        /// Used only by RemovePendingPieces to sort the removal list by ascending Id, so removal
        /// callbacks and MissileRemoved events run in a fixed order rather than in the order Remove
        /// was called.
        /// </summary>
        static readonly IComparer<IBoardPiece> BlockComparer = new IdComparer();
        static readonly List<IBoardPiece> EmptyBoardPieceList = new List<IBoardPiece>();

        #endregion

        #region Events

        /// <summary>
        /// Fires when a row of blocks is added to the board
        /// </summary>
        public event EventHandler<RowAddedEventArgs> RowAdded;

        /// <summary>
        /// Fires when a projectile is removed
        /// </summary>
        public event EventHandler<MissileRemovedEventArgs> MissileRemoved;

        /// <summary>
        /// Fires when all shot blockers have been removed
        /// </summary>
        public event EventHandler<EventArgs> ShotBlockerRemoved;

        /// <summary>
        /// Fires when all puzzle segment dividers have been removed
        /// </summary>
        public event EventHandler<EventArgs> PuzzleSegmentRemoved;

        /// <summary>
        /// Fires when the board has been cleared
        /// </summary>
        public event EventHandler<EventArgs> Emptied;

        #endregion

        #region Fields

        #region Private Readonly

        /// <summary>
        /// Settings used by the board
        /// </summary>
        private readonly ISettings settings;

        /// <summary>
        /// Factory used to create board pieces
        /// </summary>
        private readonly IBoardPieceFactory boardPieceFactory;

        /// <summary>
        /// Factory used to create puzzles
        /// </summary>
        private readonly IPuzzleModeFactory puzzleModeFactory;

        /// <summary>
        /// Backing field for <see cref="Pieces"/>
        /// </summary>
        private readonly List<IBoardPiece> boardPieces;

        /// <summary>
        /// Backing field for <see cref="Markers"/>
        /// </summary>
        private readonly List<RowMarker> markers;

        /// <summary>
        /// Backing field for <see cref="MarkersToAdd"/>
        /// </summary>
        private readonly List<RowMarker> markersToAdd;

        /// <summary>
        /// Represents the list of non-physical pieces that need to be added to the board
        /// </summary>
        private readonly List<IBoardPiece> boardPiecesToAdd;

        /// <summary>
        /// Represents the list of non-physical pieces that need to be added to the board
        /// once a specific IBlock with a specific id has been shot
        /// </summary>
        private readonly List<BoardPieceIDPair> boardPiecesToAddWhenASpecificBlockHasBeenShot;

        /// <summary>
        /// Represents the set of non-physical pieces that need to be removed 
        /// </summary>
        private readonly List<IBoardPiece> boardPiecesToRemove;

        /// <summary>
        /// Represents the set of blocks yet to be simulated onto the board
        /// </summary>
        private readonly Queue<IBoardPiece> rowsToAdd;

        /// <summary>
        /// Represents the pieces that have been added to the board from simulations
        /// </summary>
        private readonly Queue<IBoardPiece> newBoardPieces;

        /// <summary>
        /// Determines whether the board should shake when it is almost full
        /// </summary>
        private readonly bool shouldShakeWhenAlmostFull;

        #endregion

        #region Private

        /// <summary>
        /// Time until the next row should be added to the board
        /// </summary>
        private float rowTimer;

        /// <summary>
        /// Amount of time until we stop shaking the board
        /// </summary>
        private float shakeTimer;

        /// <summary>
        /// Amount of time until we stop wiggling the board
        /// </summary>
        private float wiggleTimer;

        /// <summary>
        /// Backing field for <see cref="Ship"/>
        /// </summary>
        private IShip ship;

        /// <summary>
        /// Backing field for <see cref="RowsAdded"/>
        /// </summary>
        private int rowsAdded;

        /// <summary>
        /// Tracks how many puzzle rows have been added to the board assuming virtual puzzle rows are never added
        /// </summary>
        private int realRowsAdded;

        /// <summary>
        /// Backing field for <see cref="RowsAddedInternally"/>
        /// </summary>
        private int rowsAddedInternally;

        /// <summary>
        /// Backing field for <see cref="SegmentsAdded"/>
        /// </summary>
        private int segmentsAdded;

        /// <summary>
        /// Tracks how many dividers were added
        /// </summary>
        private int dividerRowsAdded;

        /// <summary>
        /// Backing field for <see cref="NumberOfActiveMissiles"/>
        /// </summary>
        private int numberOfActiveMissiles;

        /// <summary>
        /// Backing field for <see cref="IsAlmostFull"/>
        /// </summary>
        private bool? isAlmostFull;

        /// <summary>
        /// Number of blocks that have been shot
        /// </summary>
        private int numberOfBlocksShot;

        /// <summary>
        /// Used to allow the odd-count alternator adjust for when there is an even count in a 
        /// single segment
        /// </summary>
        private int oddRowCountSegmentBlockShotOffset;

        /// <summary>
        /// Time until the player should see the ship guide
        /// </summary>
        private float timeToShowGuide = 0;

        /// <summary>
        /// Cached array of Columns[i].Count
        /// </summary>
        bool[] tempColumnsFloatingBlockerRemovalArray;

        /// <summary>
        /// Tracks the initial staggering orientation for the new board
        /// </summary>
        private bool staggeredOffsetInitial;

        /// <summary>
        /// Tracks the initial staggering orientation for the new board specifically for physicalizing the lattice
        /// </summary>
        private bool staggeredOffsetInitialForLattice;

        /// <summary>
        /// Tracks the current staggering orientation when adding segments for infinipuzzle
        /// </summary>
        private bool staggeredOffsetForInfinipuzzleSegments;

        /// <summary>
        /// Tracks the number of rows added for just the current infinipuzzle segment
        /// </summary>
        private int infinipuzzleRowsAddedSinceLastSegment;

        /// <summary>
        /// Backing field for floating blocker noRepeatedColumnBlockerRow
        /// </summary>
        private int noRepeatedColumnBlockerRow;

        /// <summary>
        /// True to add the initial board immediately
        /// </summary>
        private bool addInitialBoardImmediately;

        /// <summary>
        /// True to fire ShotBlockerRemoved when next block gets removed
        /// </summary>
        private bool fireShotBlockerRemovedEventWhenNextBlockRemoved;

        /// <summary>
        /// True to fire PuzzleDividerRemoved when next block gets removed
        /// </summary>
        private bool firePuzzleDividerRemovedEventWhenNextBlockRemoved;

        /// <summary>
        /// Tracks the previous repeated lock color that existed
        /// </summary>
        private BlockType previousRepeatedColorLockColor;

        /// <summary>
        /// Cached temporary array for blocktype counts
        /// </summary>
        private int[] tempBlockTypeCountArray;

        /// <summary>
        /// Tracks how many times the player has moved the ship horizontally when
        /// ConfigurationModifier.ReducedMovement is enabled
        /// </summary>
        private int totalHorizontalMovements;

        /// <summary>
        /// Tracks the previous column index for horizontal movements for when 
        /// ConfigurationModifier.ReducedMovement is enabled
        /// </summary>
        private int previousColumnIndexForHorizontalMovements;

        /// <summary>
        /// Tracks whether a tug of war segment has been added since the cleared state
        /// </summary>
        private bool hasAddedTugOfWarSegmentSinceClear;

        /// <summary>
        /// Cached array of sprouted patterns in the columns
        /// </summary>
        IBlock[] sproutedBlocks;

        /// <summary>
        /// Y offsets for sprouted patterns in the columns
        /// </summary>
        float[] blockYOffsets;

        /// <summary>
        /// Y offset that should be applied to the board
        /// </summary>
        private float globalYOffset;

        /// <summary>
        /// Whether the board is adding a starting board
        /// </summary>
        private bool isAddingStartingBoard;

        /// <summary>
        /// Describes the player's profile
        /// </summary>
        private IPlayer profile;

        /// <summary>
        /// True after the board almost full sound effect has played
        /// </summary>
        private bool hasPlayedAlmostFullSound;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="Board"/>
        /// </summary>
        public Board(ISettings settings, IPlayer profile, IBoardPieceFactory boardPieceFactory, IPuzzleModeFactory puzzleModeFactory, int characterIndex, bool shouldShakeWhenAlmostFull, bool addInitialBoardImmediately)
        {
            // The settings object is kept, not read once: most methods go back to it, and
            // OnRemovingFromColumn writes BlockSettings.FallTime into it, so every other holder of
            // the same settings sees that change.
            this.settings = settings;
            this.profile = profile;

            this.boardPieceFactory = boardPieceFactory;
            this.puzzleModeFactory = puzzleModeFactory;

            // Column and row counts are fixed here. FloatingBlockers, Columns and
            // tempColumnsFloatingBlockerRemovalArray are all sized from NumberOfColumns below, so
            // it must not change after construction.
            this.NumberOfColumns = settings.MatchModeSettings.NumberOfColumns;
            this.NumberOfRows = settings.MatchModeSettings.NumberOfRows;
            this.RowAddsSinceLastWildcard = 0;
            this.CharacterIndex = characterIndex;
            this.shouldShakeWhenAlmostFull = shouldShakeWhenAlmostFull;
            this.addInitialBoardImmediately = addInitialBoardImmediately;

            ParticleContainer = new BoardParticleContainer();

            this.ShockWave = new ShockWave(settings.ShockWaveSettings, this.ParticleContainer);

            // Reserves room for a full grid plus two more rows before the list grows; for example
            // 6 columns and 14 rows reserve 96 entries.
            this.boardPieces = new List<IBoardPiece>(this.NumberOfColumns * (this.NumberOfRows + 2));
            this.boardPiecesToAdd = new List<IBoardPiece>();
            this.boardPiecesToAddWhenASpecificBlockHasBeenShot = new List<BoardPieceIDPair>();
            this.boardPiecesToRemove = new List<IBoardPiece>();
            this.rowsToAdd = new Queue<IBoardPiece>();
            this.newBoardPieces = new Queue<IBoardPiece>();

            this.IsInPuzzleMode = false;
            this.numberOfBlocksShot = 0;
            this.oddRowCountSegmentBlockShotOffset = 0;

            // One flag per column. OnRemovingFromColumn clears all of them at the start of each
            // shot and sets one when it pulls a floating blocker out of that column, so the later
            // re-add step skips that column.
            tempColumnsFloatingBlockerRemovalArray = new bool[NumberOfColumns];

            staggeredOffsetInitial = false;
            staggeredOffsetInitialForLattice = false;
            staggeredOffsetForInfinipuzzleSegments = false;
            infinipuzzleRowsAddedSinceLastSegment = 0;

            // The row shift manager is given this board and the configured shift index.
            // OnRemovingFromColumn and ReverseBoardAlterations call ShiftColumns on it whenever
            // the RowShift modifier is on.
            RowShiftManager = new RowShiftManager(this, this.settings.MatchModeSettings.RowShiftIndex);

            this.FloatingBlockers = new IBlock[this.NumberOfColumns];

            // Starts true and is cleared only by AddRowInternal once rowsToAdd runs dry. Clear
            // sets it back to true, and so does AddRemainingPuzzleSegments when it adds more than
            // one segment.
            HasPendingRowToAddForInitialConfiguration = true;
            BlockShotAtLastFrame = null;

            BoardTugOfWarDetails = new BoardTugOfWarDetails();

            this.fireShotBlockerRemovedEventWhenNextBlockRemoved = false;
            this.firePuzzleDividerRemovedEventWhenNextBlockRemoved = false;
            // ShotBlocker serves as the "no locked colour" value for the repeated colour lock.
            // Clear and segment resets return to it, and alterations are only logged when the
            // previous value differs from it.
            this.previousRepeatedColorLockColor = BlockType.ShotBlocker;

            // Indexed by (int)BlockType in TrySetWildcardSpecficColorStates, so every smashable
            // block type counted there must have an integer value below this length.
            this.tempBlockTypeCountArray = new int[7];

            // Both arrays are indexed by column number and looped over NumberOfColumns in Update,
            // Stop and Clear, so this length caps how many columns the board can have.
            this.blockYOffsets = new float[7];
            this.sproutedBlocks = new IBlock[7];

            this.totalHorizontalMovements = 0;
            // Horizontal movement is measured from the middle column, the same column AddShip uses
            // when asked for column -1; 7 columns give column 3.
            this.previousColumnIndexForHorizontalMovements = this.NumberOfColumns / 2;

            this.hasAddedTugOfWarSegmentSinceClear = false;

            // Segment numbering starts at 1, and Clear resets it to 1. It is compared against
            // ScoreToWin before more segments or markers are added, and it is the number shown on
            // the next segment marker.
            this.segmentsAdded = 1;

            this.markers = new List<RowMarker>();
            this.markersToAdd = new List<RowMarker>();

            // Each list runs from top to bottom: index 0 holds the smallest Row, and the last
            // entry is the block nearest the ship, which a shot reaches first. New rows are
            // inserted at index 0.
            this.Columns = new List<IBlock>[this.NumberOfColumns];
            for (int i = 0; i < this.Columns.Length; i++)
                this.Columns[i] = new List<IBlock>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of pieces being tracked on this board
        /// </summary>
        public int Count
        {
            // Pending adds and deferred adds count as present, and queued removals are taken off.
            // Rows still waiting in rowsToAdd are not counted. For example, 40 live pieces, 2
            // pending, 1 deferred and 3 queued for removal give 40.
            get
            {
                return this.boardPieces.Count +
                        this.boardPiecesToAdd.Count +
                        this.boardPiecesToAddWhenASpecificBlockHasBeenShot.Count -
                        this.boardPiecesToRemove.Count;
            }
        }

        /// <summary>
        /// Gets the total symbol columns in this Board
        /// </summary>
        public int NumberOfColumns { get; private set; }

        /// <summary>
        /// Gets the total symbol rows in this board
        /// </summary>
        public int NumberOfRows
        {
            get; private set;
        }

        /// <summary>
        /// The number of rows since a wildcard was added
        /// </summary>
        public int RowAddsSinceLastWildcard
        {
            get; set;
        }

        /// <summary>
        /// Gets all of the pieces on the board
        /// </summary>
        public List<IBoardPiece> Pieces
        {
            get { return this.boardPieces; }
        }

        /// <summary>
        /// Gets all of the row markers on the board
        /// </summary>
        public List<RowMarker> Markers
        {
            get { return this.markers; }
        }

        /// <summary>
        /// Gets all of the row markers waiting to be placed
        /// </summary>
        public List<RowMarker> MarkersToAdd
        {
            get { return this.markersToAdd; }
        }

        /// <summary>
        /// Gets the set of columns, which consist of blocks ordered by row
        /// </summary>
        public List<IBlock>[] Columns
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the set of pieces to add to the board.  Used for representing data 
        /// before it gets added to prevent cyclic collections.
        /// </summary>
        public List<IBoardPiece> BoardPiecesToAdd
        {
            get { return this.boardPiecesToAdd; }
        }

        /// <summary>
        /// The horizontal offset for the board
        /// </summary>
        public float XOffset { get; private set; }

        /// <summary>
        /// The vertical offset for the board
        /// </summary>
        public float YOffset { get; private set; }

        /// <summary>
        /// Gets whether there are no blocks or walls in the board
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Any queued removal keeps the board non-empty until the next Update applies it.
                if (boardPiecesToRemove.Count > 0)
                    return false;

                // && binds tighter than ||, so this reads as "no pieces, or the single piece is a
                // ship".
                var isEmpty = boardPieces.Count == 0 || boardPieces.Count == 1 && boardPieces[0].PieceType == PieceType.Ship;
                // Under the FloatingBlockers modifier, and only while fewer than six pieces
                // remain, the board also counts as empty when every piece is a ship or a floating
                // blocker. For example, a ship plus three floating blockers gives 4 of 4 and so
                // counts as empty.
                if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.FloatingBlockers) && boardPieces.Count < 6)
                {
                    var numberOfNonBlockerOrShipPieces = 0;
                    for (int j = 0; j < boardPieces.Count; j++)
                    {
                        if (boardPieces[j].PieceType == PieceType.Ship || (boardPieces[j].PieceType == PieceType.Block &&
                            ((IBlock)boardPieces[j]).BlockType.IsFloatingBlocker()))
                        {
                            numberOfNonBlockerOrShipPieces++;
                        }
                    }

                    isEmpty = numberOfNonBlockerOrShipPieces == boardPieces.Count;
                }
                return isEmpty;
            }
        }

        /// <summary>
        /// Gets whether the ship is on the board
        /// </summary>
        public bool HasShip
        {
            get
            {
                if (boardPieces.Count == 0)
                    return false;

                // Checks by reference for the current ship field. AddShip puts a new ship into
                // boardPieces straight away through AddBoardPieceImmediate, so this is true from
                // that call on.
                return boardPieces.Contains(ship);
            }
        }

        /// <summary>
        /// Determines whether the board is almost full
        /// </summary>
        public bool IsAlmostFull
        {
            get
            {
                // The result is cached, and null means the cache is stale. Remove,
                // RemovePendingPieces and AddRowInternal reset it to null. It is true when an
                // active block that is not queued for removal sits at visual Y of NumberOfRows - 3
                // or more; with 14 rows that is Y 11 or more.
                if (isAlmostFull == null)
                {
                    isAlmostFull = false;
                    foreach (IBoardPiece piece in boardPieces)
                    {
                        if (piece.IsActive && piece.PieceType == PieceType.Block && piece.Y >= NumberOfRows - 3 && !boardPiecesToRemove.Contains(piece))
                        {
                            isAlmostFull = true;
                            break;
                        }
                    }
                }

                // At this point isAlmostFull has been filled either just now or by an earlier
                // call.
                return isAlmostFull.Value;
            }
        }

        /// <summary>
        /// Determines whether the board should be drawn.  Makes it possible
        /// to see what's behind the game
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets whether this board currently has missiles
        /// </summary>
        public bool HasMissiles
        {
            // The counter goes up in Add, down in RemovePendingPieces, and is rebuilt from the
            // held pieces in Clear.
            get { return numberOfActiveMissiles > 0; }
        }

        /// <summary>
        /// Determines which character should be used by the ship that is on 
        /// this Board.
        /// </summary>
        public int CharacterIndex { get; set; }

        /// <summary>
        /// Gets the shock wave associated with this board
        /// </summary>
        public IShockWave ShockWave { get; private set; }

        /// <summary>
        /// Gets the particle container associated with this board
        /// </summary>
        public IBoardParticleContainer ParticleContainer { get; private set; }

        /// <summary>
        /// Determines whether this board is in puzzle mode
        /// </summary>
        public bool IsInPuzzleMode { get; set; }

        /// <summary>
        /// Determines whether there is a set of blocks yet to be added to complete the initial
        /// configuration of the board
        /// </summary>
        public bool HasPendingRowToAddForInitialConfiguration { get; private set; }

        /// <summary>
        /// Determines whether this BoardSet is in the process of new pieces being added
        /// </summary>
        public bool IsAddingRows
        {
            // Stays true while rows wait for the timer or pieces wait for the next Update, and
            // Update uses it to hold isAddingStartingBoard and new sprouts back.
            get { return this.rowsToAdd.Count > 0 || this.boardPiecesToAdd.Count > 0; }
        }

        /// <summary>
        /// Gets the RowShiftManager for this Board
        /// </summary>
        public RowShiftManager RowShiftManager { get; private set; }

        /// <summary>
        /// Gets the ConfigurationModifierSettings for this match.
        /// </summary>
        public ConfigurationModifierSettings ConfigurationModifierSettings 
        {
            get
            {
                // Reads through to the match settings, so the setter replaces the modifier
                // settings for everything sharing this settings object.
                return settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
            }
            set
            {
                // Assigns the new modifier settings on the shared match settings object, so other
                // holders of that object see them too.
                settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings = value;
            }
        }

        /// <summary>
        /// Gets the block which was shot at this frame
        /// </summary>
        public IBlock BlockShotAtLastFrame { get; private set; }

        /// <summary>
        /// Gets details about what is happening with tug of war mode
        /// </summary>
        public BoardTugOfWarDetails BoardTugOfWarDetails { get; private set; }

        /// <summary>
        /// Represents the collection of floating blockers
        /// </summary>
        public IBlock[] FloatingBlockers { get; private set; }

        /// <summary>
        /// Gets the lowest row among blocks and floating blockers that are visible
        /// </summary>
        public float LowestRowWithBlockers
        {
            get
            {
                // Starts at 0, so the result is never negative. It takes the largest visual row (Y
                // plus YOffset) of active blocks and placed floating blockers; a larger value is
                // lower, nearer the ship. Update uses it to rearm the almost-full sound below 8.
                float lowestRowWithBlockers = 0f;
                for (int i = 0; i < this.boardPieces.Count; i++)
                {
                    if (this.boardPieces[i].IsActive && this.boardPieces[i].PieceType == PieceType.Block)
                    {
                        lowestRowWithBlockers = Math.Max(
                            lowestRowWithBlockers,
                            this.boardPieces[i].Y + this.boardPieces[i].YOffset);
                    }
                }
                for (int i = 0; i < FloatingBlockers.Length; i++)
                {
                    if (FloatingBlockers[i] != null)
                    {
                        lowestRowWithBlockers = Math.Max(
                            lowestRowWithBlockers,
                            FloatingBlockers[i].Y + FloatingBlockers[i].YOffset);
                    }
                }

                return lowestRowWithBlockers;
            }
        }

        /// <summary>
        /// Gets the block type of the previous triplet
        /// </summary>
        public BlockType PreviousTripletColor { get; private set; }

        /// <summary>
        /// Gets whether board is full (i.e. can't put a ship on the board)
        /// </summary>
        public bool IsFull
        {
            get
            {
                foreach (IBoardPiece piece in boardPieces)
                {
                    // True when any active block's visual row reaches NumberOfRows - 1, the row
                    // AddShip gives the ship; with 14 rows that is 13.
                    if (piece.IsActive && piece.Y + piece.YOffset >= NumberOfRows - 1 && piece.PieceType == PieceType.Block)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Grabs whether this board is used only for displaying thumbnail images
        /// </summary>
        public bool IsThumbnail { get; set; }

        /// <summary>
        /// Grabs the sound player for this board
        /// </summary>
        public ISoundPlayer SoundPlayer { get; set; }

        /// <summary>
        /// Gets/sets whether this board should have its confetti emitted from the top row,
        /// instead of the bottom
        /// </summary>
        public bool EmitConfettiFromTop { get; set; }

        #endregion  

        /// <summary>
        /// Returns true if particles should display
        /// </summary>
        public bool ShouldDisplayShotParticles
        {
            get
            {
                // Reads as (particles enabled and allowed in multiplayer) or not multiplayer, so a
                // single-player board shows shot particles even when the container is disabled.
                return ParticleContainer.IsEnabled && settings.GameServiceSettings.AllowShotAndAfterImageParticlesInMultiplayer ||
                    !settings.MatchModeSettings.MatchPlayerSettings.IsMultiplayer;
            }
        }

        /// <summary>
        /// Fetches the current segment we are on starting at 0
        /// </summary>
        public int CurrentSegment
        {
            get
            {
                // dividerRowsAdded counts divider rows that AddRowInternal has brought into play.
                // Each list index that still holds a divider in some column is taken off once. For
                // example, 3 divider rows added with 1 still on the board gives segment 2.
                int currentSegment = this.dividerRowsAdded;
                int danglingDividersToConsider = 0;
                for (int row = 0; row < this.NumberOfRows; row++)
                {
                    for (int column = 0; column < this.NumberOfColumns; column++)
                    {
                        // The scan moves left to right per index and stops at the first column too
                        // short to have that index, so later columns are not checked for that
                        // index.
                        if (this.Columns[column].Count <= row)
                            break;

                        if (this.Columns[column][row] == null)
                            continue;

                        IBlock block = this.Columns[column][row];
                        if (block.IsPuzzleSegmentDivider)
                        {
                            danglingDividersToConsider++;
                            // One divider at this index is enough; the break stops it being
                            // counted once per column.
                            break;
                        }
                    }
                }

                return currentSegment - danglingDividersToConsider;
            }
        }

        /// <summary>
        /// Fetches the amount that the ship would have shot if it were to fire at this moment
        /// </summary>
        public int CurrentShot { get; private set; }

        /// <summary>
        /// Fetches how many horizontal movements have occurred on this board when ConfigurationModifier.ReducedMovement
        /// is enabled
        /// </summary>
        public int HorizontalMovements
        {
            get
            {
                // Adds the distance between the ship's current column and the column of the last
                // shot to the running total. For example, a total of 4, last shot in column 3 and
                // ship in column 1 give 6.
                int currentRow = ship != null ? Math.Abs(ship.Column - previousColumnIndexForHorizontalMovements) : 0;

                return totalHorizontalMovements + currentRow;
            }
        }

        /// <summary>
        /// Grabs any newly added pieces that have been added since the previous pop
        /// </summary>
        /// <returns>The newly added board pieces</returns>
        public IBoardPiece PopNewBoardPiecesAdded()
        {
            // A hidden board hands out nothing but keeps its queue, so pieces added while hidden
            // come out once it is shown. Each call yields one piece from AddBoardPieceImmediate's
            // queue.
            if (IsHidden)
                return null;

            if (newBoardPieces.Count == 0)
                return null;

            var toReturn = newBoardPieces.Dequeue();

            return toReturn;
        }

        /// <summary>
        /// Determines whether the pattern can be used as a start of a triplet, or complete any existing matches.
        /// </summary>
        public bool CanStartOrCompleteTriplet(PatternMatch patternMatch)
        {
            // Uses the pattern's representative mask, with column -1 meaning any column may start
            // the search.
            return CanStartOrCompleteTriplet(patternMatch, patternMatch.GetRepresentativeBlockTypeCollisionMask(), -1);
        }

        /// <summary>
        /// Determines whether a specific blocktype in the pattern can be used as a start of a triplet, or complete any existing matches.
        /// </summary>
        public bool CanStartOrCompleteTriplet(PatternMatch patternMatch, byte specificCollisionMask, int specificColumn)
        {
            // Blocks still needed to finish the current triplet; with one block already shot, 2
            // more are needed.
            int blocksUntilEndOfTriplet = 3 - patternMatch.CurrentBlocksShotInSequence;

            for (int i = 0; i < PatternMatch.Colors.Length; i++)
            {
                // A mask of 255 tries every colour; otherwise only colours the mask collides with
                // are tried, each as the colour the remaining blocks must match.
                if (specificCollisionMask == 255 ||
                    BlockTypeCollisionMaskHelper.CollidesWith(specificCollisionMask, PatternMatch.Colors[i]))
                {
                    // Pretending we extracted [i] from the pattern, search for the required number of blocksUntilEndOfTriplet blocks
                    if (RecursiveSearchForBlocks(PatternMatch.Colors[i], specificColumn, patternMatch, blocksUntilEndOfTriplet, 0, false))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches whether any single block can be removed
        /// </summary>
        /// <returns>True if possible to remove a block</returns>
        public bool CanRemoveAnySingleBlock(BlockType? targetBlockInSequence)
        {
            // With no target colour, or a wildcard target, any block fits.
            if (targetBlockInSequence == null || targetBlockInSequence.Value == BlockType.Wildcard)
                return true;

            // Holds, for each column, the lowest block that isn't pass-through; a column holding
            // only pass-through blocks, or nothing, stays null.
            var bottomBlocks = new IBlock[this.NumberOfColumns];

            // Get all of the bottom blocks on each column, ignoring pass-through blocks
            for (var i = 0; i < this.Columns.Length; i++)
            {
                for (int j = this.Columns[i].Count - 1; j >= 0; j--)
                {
                    if (this.Columns[i][j].IsPassThrough)
                        continue;

                    bottomBlocks[i] = this.Columns[i][j];
                    break;
                }
            }

            // If we have wildcards, allow it
            for (int i = 0; i < bottomBlocks.Length; i++)
            {
                // A wildcard at the bottom of any column can always be shot into the sequence.
                if (bottomBlocks[i] != null && bottomBlocks[i].BlockType == BlockType.Wildcard)
                {
                    return true;
                }
            }

            // If we only have one row left, allow it since it's effectively a wildcard
            int numberOfColumnsWithBlocksInLastRow = 0;
            for (int i = 0; i < bottomBlocks.Length; i++)
            {
                // Counts columns whose lowest solid block sits on NumberOfRows - 2, the row just
                // above the ship; with 14 rows that is row 12. Fewer than two such columns lets
                // the shot through.
                if (bottomBlocks[i] != null && bottomBlocks[i].Row == this.NumberOfRows - 2)
                {
                    numberOfColumnsWithBlocksInLastRow++;
                }
            }
            if (numberOfColumnsWithBlocksInLastRow < 2)
                return true;

            // See if we have a bottom block of the specified type
            for (int i = 0; i < bottomBlocks.Length; i++)
            {
                // Otherwise a shot is only possible when some column's lowest solid block is
                // exactly the target type.
                if (bottomBlocks[i] != null && bottomBlocks[i].PieceType == PieceType.Block && bottomBlocks[i].BlockType == targetBlockInSequence.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a ship to the board
        /// </summary>
        /// <param name="column">The column</param>
        /// <returns>The ship that was added</returns>
        public IShip AddShip(int column)
        {
            // -1 means the middle column, for example column 3 of 7.
            if (column == -1)
                column = this.NumberOfColumns / 2;

            // Only one ship is kept; an active earlier ship is destroyed before its replacement is
            // created.
            if (ship != null && ship.IsActive)
                ship.Destroy(false);

            // The ship always starts on the last row, NumberOfRows - 1, which IsFull treats as the
            // full line.
            ship = boardPieceFactory.CreateShip(this, column, this.NumberOfRows - 1, CharacterIndex, IsThumbnail);
            AddBoardPieceImmediate(ship);

            return ship;
        }

        /// <summary>
        /// Adds the starting board to the board.
        /// </summary>
        /// <param name="startingNumberOfColors">The number of colors to use when adding the board</param>
        /// <param name="startingNumberOfRows">The number of rows to use when adding the board</param>
        /// <param name="rubberBandingType">How much rubber banding to use when adding the starting board</param>
        /// <param name="puzzleSettings">Puzzle settings</param>
        /// <param name="forColumnsOnly">True to use for columns only, false to also assign rows</param>
        public void AddStartingBoard(int startingNumberOfColors, int startingNumberOfRows, RubberBandingType rubberBandingType, PuzzleSettings puzzleSettings, bool forColumnsOnly)
        {
            // On a non-empty board, every active ship piece other than the current ship is
            // destroyed; blocks are left to the new board set and to Clear.
            if (!this.IsEmpty)
            {
                for (int i = 0; i < this.boardPieces.Count; i++)
                {
                    if (boardPieces[i].PieceType != PieceType.Ship)
                        continue;

                    if (boardPieces[i] != ship && this.boardPieces[i].IsActive)
                        this.boardPieces[i].Destroy(false);
                }
            }

            ParticleContainer.Clear();

            // Runs before AddNewBoardSet because it may change PuzzleId and the modifiers that
            // GetPuzzle reads there.
            TryUpdatePuzzleIdOnReset();

            // The starting set is built as an initial segment, so blank bottom rows are kept and
            // puzzle floating blockers are placed.
            AddNewBoardSet(startingNumberOfColors, startingNumberOfRows, rubberBandingType, puzzleSettings, forColumnsOnly, true);

            // Set last; Update clears it once every queued row is in and each smashable block's Y
            // has reached its Row.
            isAddingStartingBoard = true;
        }

        /// <summary>
        /// Adds the next puzzle segment to the top of the board
        /// </summary>
        /// <returns>True if the segment contains any block other than shot blockers</returns>
        public bool AddNextPuzzleSegment(ISimulation simulation, bool onlyAddUntilLimit)
        {
            // Create the next set of blocks
            List<BlockType?> puzzleSegment;
            // Filled by the factory through ref; at 999 its low four bits become the mask of each
            // wildcard in the segment.
            byte blockTypeCollisionMask = 0;

            // Past the win limit no factory segment is made; a full-width row of shot blockers is
            // used instead.
            if (onlyAddUntilLimit && segmentsAdded > settings.MatchModeSettings.MatchLimitSetting.ScoreToWin)
            {
                puzzleSegment = new List<BlockType?>();

                for (var i = 0; i < NumberOfColumns; i++)
                {
                    puzzleSegment.Add(BlockType.ShotBlocker);
                }
            }
            else
            {
                // This is the last segment when no smashable, non-bonus block remains in Columns.
                bool lastSegment = !HasSmashableNonBonusBlockInColumns();
                bool willContinueFurtherBeyondThis;
                if (onlyAddUntilLimit)
                {
                    // In limited mode, more segments follow only while segmentsAdded is below
                    // ScoreToWin; in unlimited mode they always do.
                    willContinueFurtherBeyondThis = segmentsAdded < settings.MatchModeSettings.MatchLimitSetting.ScoreToWin;
                }
                else
                {
                    willContinueFurtherBeyondThis = true;
                }

                puzzleSegment = boardPieceFactory.CreateNextPuzzleSegment(puzzleModeFactory, settings.PuzzleSettings, ConfigurationModifierSettings, NumberOfColumns, lastSegment, willContinueFurtherBeyondThis, ref blockTypeCollisionMask);
            }

            // Add to the bottom of the columns immediately to make the board logic work, but have an
            // offline queue that will control the visuals of adding them
            var containsRegularBlock = false;
            var column = 0;
            var isEmptySegment = true;
            // The segment counts as empty only if every entry is a ShotBlocker. A null entry ends
            // the scan as non-empty; for example [ShotBlocker, null, ...] is not empty.
            for (int i = 0; i < puzzleSegment.Count; i++)
            {
                if (puzzleSegment[i] != null)
                {
                    if (puzzleSegment[i].Value == BlockType.ShotBlocker)
                    {
                        continue;
                    }
                }
                isEmptySegment = false;
                break;
            }

            if (!isEmptySegment)
            {
                // Only non-empty segments count toward the rows of the current infinipuzzle
                // segment. The count is reset at 1078 when an empty separator row arrives.
                infinipuzzleRowsAddedSinceLastSegment++;
            }

            // New entries go one row above the current top row (GetTopRow caps at 0), so they sit
            // above everything already in Columns.
            var topRow = GetTopRow() - 1;

            for (int i = 0; i < puzzleSegment.Count; i++)
            {
                // The stagger flag flips once per entry for real rows. For an empty row it flips
                // only when an odd number of real rows has been added in this segment, which
                // carries the alternation across the separator.
                if (!isEmptySegment || infinipuzzleRowsAddedSinceLastSegment % 2 != 0)
                {
                    staggeredOffsetForInfinipuzzleSegments = !staggeredOffsetForInfinipuzzleSegments;
                }

                BlockType? blockType = puzzleSegment[i];
                if (blockType != null)
                {
                    // Entries past the board width wrap onto the next row up: with 6 columns,
                    // entry 8 lands in column 2 and, at 1012, on row topRow - 1.
                    var block = PoolManager.GetNewBlock(settings, this.profile.Profile, column % this.NumberOfColumns, -1, this, ParticleContainer, blockType.Value, isEmptySegment, false, true, IsThumbnail, false);

                    if (blockType.Value == BlockType.Wildcard)
                        block.BlockTypeCollisionMask = (byte)(blockTypeCollisionMask & 15);

                    if (!isEmptySegment)
                    {
                        block.StaggeredOffset = staggeredOffsetForInfinipuzzleSegments;

                        if (block.BlockType.IsSmashable() && (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock)))
                        {
                            // Under the staggered lock, a block starts unlocked when its offset
                            // equals ((shots even) == staggeredOffsetInitial). For example, with 4
                            // shots and an initial value of false the target is false, so blocks
                            // with offset false are unlocked.
                            block.CanBeDestroyed = block.StaggeredOffset == ((numberOfBlocksShot % 2 == 0) == staggeredOffsetInitial);
                            block.Actualize(ActualizationType.ForceLockState);
                        }
                    }

                    // Integer division by width gives the wrap row offset; entries 0 to 5 of a
                    // 6-wide segment all get topRow.
                    block.Row = topRow - (int)Math.Floor((float)column / NumberOfColumns);

                    // For example, a RowShiftIndex of 10 gives 34.
                    int startingRowShiftIndex = 45 - settings.MatchModeSettings.RowShiftIndex - 1;

                    // Leeway of 4 puzzle rows
                    var testIndex = startingRowShiftIndex;
                    // Compares the count of non-empty puzzle rows added so far against that index.
                    var testValue = realRowsAdded;
                    // True within four rows either side of the index.
                    var isNearPotentialRowShiftRange = Math.Abs(testIndex - testValue) <= 4;
                    // Only the twelve-segment story infinipuzzle with the staggered lock
                    // classifies blocks ahead of time, relative to realRowsAdded.
                    if (settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock) &&
                        settings.PuzzleSettings.SelectedWorld.Levels[settings.PuzzleSettings.SelectedLevelIndex].LevelType == LevelType.InfinipuzzleTwelveSegments &&
                        isNearPotentialRowShiftRange)
                    {
                        // The row at the index holds the shifting pieces; rows added later lie
                        // above and earlier rows below.
                        if (testValue == testIndex)
                        {
                            block.RowShiftingType = RowShiftingType.RowShiftingPiece;
                        }
                        else if (testValue > testIndex)
                        {
                            block.RowShiftingType = RowShiftingType.AboveRowShiftingPiece;
                        }
                        else
                        {
                            block.RowShiftingType = RowShiftingType.BelowRowShiftingPiece;
                        }
                    }
                    else if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
                    {
                        // Elsewhere the RowShift modifier classifies by position within the
                        // current segment.
                        if (settings.MatchModeSettings.ModeType != ModeType.InfinitePuzzleStory ||
                            settings.PuzzleSettings.SelectedWorld.Levels[settings.PuzzleSettings.SelectedLevelIndex].LevelType != LevelType.InfinipuzzleTwelveSegments)
                        {
                            // For example, 2 rows into a segment gives 4, which is compared with
                            // StandardRowShiftIndex.
                            var segmentToUse = 6 - infinipuzzleRowsAddedSinceLastSegment;

                            if (segmentToUse == RowShiftManager.StandardRowShiftIndex)
                            {
                                block.RowShiftingType = RowShiftingType.RowShiftingPiece;
                            }
                            else if (segmentToUse < RowShiftManager.StandardRowShiftIndex)
                            {
                                block.RowShiftingType = RowShiftingType.AboveRowShiftingPiece;
                            }
                            else
                            {
                                block.RowShiftingType = RowShiftingType.BelowRowShiftingPiece;
                            }
                        }
                    }

                    // Each block goes into Columns at once, so shot rules and look-ahead see it,
                    // and into rowsToAdd, which controls when it appears on screen.
                    block.Actualize(ActualizationType.TotalRefresh);
                    this.rowsToAdd.Enqueue(block);
                    Columns[column % this.NumberOfColumns].Insert(0, block);
                }
                else
                {
                    // A null placeholder keeps the queue in step with the columns, so
                    // AddRowInternal still takes exactly one row's worth of entries.
                    this.rowsToAdd.Enqueue(null);
                }

                if (blockType != null && blockType.Value != BlockType.ShotBlocker)
                {
                    containsRegularBlock = true;
                }

                column++;
            }
            // rowsAdded counts every segment. realRowsAdded counts only non-empty ones, and an
            // empty separator restarts the per-segment count.
            rowsAdded++;
            if (isEmptySegment)
            {
                infinipuzzleRowsAddedSinceLastSegment = 0;
            }
            else
            {
                realRowsAdded++;
            }

            // False when the segment held only shot blockers or nulls; AddRemainingPuzzleSegments
            // stops looping on that.
            return containsRegularBlock;
        }

        /// <summary>
        /// Adds the next segment for a tug of war.  If this is a tiny box segment and there are still blocks on previous rows, will also
        /// add a sprout block.
        /// </summary>
        /// <param name="simulation">Simulation that is running this board</param>
        public void AddNextTugOfWarSegment(ISimulation simulation)
        {
            // Leftover smashable blocks from the previous segment are separated from the new set
            // by a full row of shot blockers.
            if (HasSmashableBlockInColumns())
            {
                AddRow(
                    BlockType.ShotBlocker,
                    255,
                    false, -1, RubberBandingType.None);
            }

            // Flipping both stagger orientations keeps the new set's lock pattern alternating from
            // the previous set's.
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
            {
                staggeredOffsetInitial = !staggeredOffsetInitial;
                staggeredOffsetInitialForLattice = !staggeredOffsetInitialForLattice;
            }

            var nextId = BoardTugOfWarDetails.GetNextPuzzleId(puzzleModeFactory);
            // Builds a fresh set from the next tug-of-war puzzle. Only the first segment since
            // Clear is treated as an initial segment that places floating blockers and keeps blank
            // rows.
            this.AddNewBoardSet(6, 14, RubberBandingType.None, BoardTugOfWarDetails.TugOfWarPuzzleManager.GetPuzzleSettings(nextId), false, !hasAddedTugOfWarSegmentSinceClear);
            hasAddedTugOfWarSegmentSinceClear = true;
            isAddingStartingBoard = true;
        }

        /// <summary>
        /// Adds a row to the board (essentially the same thing as a wildcard)
        /// </summary>
        /// <param name="blockTypeToUseInEveryColumn">Block type to use in every column, null to use random for each column</param>
        /// <param name="maskToUseForEveryBlock">The mask to use for every block</param>
        /// <param name="makeMiddleBlockShotBlocker">Whether to make the middle block a shot blocker</param>
        /// <param name="rowIndexOffsetForAddingStaggerOffset">If >= 0 value, then will be active for lock staggered modifier calculation</param>
        /// <param name="rubberBanding">Determines how much rubber banding to add</param>
        public void AddRow(BlockType? blockTypeToUseInEveryColumn, byte maskToUseForEveryBlock, bool makeMiddleBlockShotBlocker, int rowIndexOffsetForAddingStaggerOffset, RubberBandingType rubberBanding)
        {
            // One row above the current top, or -1 on an empty board.
            int initialRow = GetTopRow() - 1;
            if (blockTypeToUseInEveryColumn != null)
            {
                for (var i = 0; i < this.NumberOfColumns; i++)
                {
                    BlockType blockTypeToUse = blockTypeToUseInEveryColumn.Value;
                    byte collisionMask = maskToUseForEveryBlock;
                    // The middle column is NumberOfColumns / 2, column 3 for both 6 and 7 columns.
                    if (makeMiddleBlockShotBlocker && i == NumberOfColumns / 2)
                    {
                        blockTypeToUse = BlockType.ShotBlocker;
                        collisionMask = BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.ShotBlocker);
                    }

                    IBlock block = PoolManager.GetNewBlock(settings, this.profile.Profile, i, -1, this, ParticleContainer, blockTypeToUse, blockTypeToUse == BlockType.ShotBlocker, false, false, IsThumbnail, blockTypeToUse == BlockType.Wildcard);
                    if (rowIndexOffsetForAddingStaggerOffset >= 0)
                    {
                        // Builds a checkerboard across the row: the offset is true, and the block
                        // unlocked, when the column plus the given offset is even. With offset 1,
                        // column 1 gives 2 and is unlocked, and column 2 is locked.
                        block.StaggeredOffset = ((i + rowIndexOffsetForAddingStaggerOffset) % 2 == 0);
                        block.CanBeDestroyed = block.StaggeredOffset;
                    }
                    // A mask of 255 leaves the mask the pool assigned.
                    if (collisionMask != 255)
                        block.BlockTypeCollisionMask = collisionMask;

                    block.Row = initialRow;
                    block.Actualize(ActualizationType.TotalRefresh);
                    rowsToAdd.Enqueue(block);
                    Columns[i].Insert(0, block);
                }
            }
            else
            {
                // Asks the factory for a random row, passing rowsAdded. The i-th piece goes into
                // column i, so the list must not be longer than NumberOfColumns.
                List<IBoardPiece> pieces = boardPieceFactory.CreateRow(this, this.NumberOfColumns, rowsAdded, -1, IsThumbnail, rubberBanding);
                for (int i = 0; i < pieces.Count; i++)
                {
                    IBoardPiece piece = pieces[i];
                    piece.Row = initialRow;
                    piece.Actualize(ActualizationType.TotalRefresh);
                    rowsToAdd.Enqueue(piece);
                    // Columns holds IBlock, so each factory piece is stored through a cast to
                    // IBlock.
                    Columns[i].Insert(0, piece as IBlock);
                }
            }
            // Each call adds one row, counted with the segments in rowsAdded.
            rowsAdded++;

            // Tells every tracked piece that a block was added, even though this row is only
            // queued.
            this.Actualize(ActualizationType.AnyBlockAdded);
        }

        /// <summary>
        /// Updates the board
        /// </summary>
        /// <param name="simulation">Simulation that is using the board</param>
        /// <param name="elapsedTime">Duration of time that has passed since last update</param>
        public void Update(ISimulation simulation, float elapsedTime)
        {
            // Update needs a non-null simulation, because later steps read IsActivelyPlaying from
            // it.
            CurrentShot = simulation != null ? simulation.CurrentBlocksShotInSequence : 0;
            // Cleared every frame; OnRemovingFromColumn sets it again when a shot lands.
            BlockShotAtLastFrame = null;

            // Adds run before removals so that a piece added and removed in the same frame is in
            // boardPieces when RemovePendingPieces removes it. Dead pieces are swept out last.
            AddPendingPieces();
            RemovePendingPieces();
            RemoveZombiePieces();

            if (simulation.IsActivelyPlaying && !simulation.FinalShotFired)
            {
                // Counts columns, from the left, whose lowest entry is a live, active divider. The
                // count stops at the first column that doesn't have one.
                var numberOfConsecutiveDividers = 0;
                for (var i = 0; i < Columns.Count(); i++)
                {
                    if (Columns[i].Count > 0)
                    {
                        if (Columns[i][Columns[i].Count - 1].IsPuzzleSegmentDivider &&
                            Columns[i][Columns[i].Count - 1].IsAlive && Columns[i][Columns[i].Count - 1].IsActive)
                        {
                            numberOfConsecutiveDividers++;
                            continue;
                        }
                    }
                    break;
                }

                // Only when every column ends in a divider, that is the whole bottom row is a
                // divider row, do those dividers fly away.
                if (numberOfConsecutiveDividers == NumberOfColumns)
                {
                    for (var i = 0; i < Columns.Count(); i++)
                    {
                        if (Columns[i].Count > 0)
                        {
                            if (Columns[i][Columns[i].Count - 1].IsPuzzleSegmentDivider &&
                                Columns[i][Columns[i].Count - 1].IsAlive && Columns[i][Columns[i].Count - 1].IsActive)
                            {
                                Columns[i][Columns[i].Count - 1].Fly();
                            }
                        }
                    }
                }
            }

            if (settings.BlockSettings.FallTime > 0f && simulation.IsActivelyPlaying)
            {
                // AddRowInternal pulls globalYOffset down by 1 per row, and here it eases back
                // toward 0 at 1/FallTime rows per second. With a FallTime of 0.25, an offset of -1
                // returns to 0 in 0.25 s and is then capped at 0.
                var fallRate = 1.0f / settings.BlockSettings.FallTime;
                var newValue = globalYOffset + (fallRate * elapsedTime);
                globalYOffset = Math.Min(0, newValue);
            }

            for (int i = 0; i < boardPieces.Count; i++)
            {
                IBoardPiece piece = boardPieces[i];
                piece.Update(elapsedTime);
            }

            // Markers keep updating while they fade and are dropped once Opacity reaches 0. The
            // i-- keeps the index on the next marker after a removal.
            for (int i = 0; i < markers.Count; i++)
            {
                markers[i].IsSimulationPlaying = simulation.IsActivelyPlaying;
                markers[i].Update(elapsedTime);

                if (markers[i].Opacity <= 0.0f)
                {
                    this.markers.RemoveAt(i);
                    i--;
                }
            }
            if (simulation.IsActivelyPlaying)
            {
                // Rows are only added while the simulation is actively playing.
                UpdateRowTimer(simulation, elapsedTime);
            }

            if (this.shakeTimer > 0)
            {
                this.shakeTimer -= elapsedTime;

                // Shake beats wiggle. Each axis gets halfShake - shakeDistance * r for r in [0,
                // 1), so offsets fall between 0 and 2 × ShakeDistance; a ShakeDistance of 0.05
                // gives 0 to 0.1.
                var shakeDistance = this.settings.BoardSettings.ShakeDistance * 2;
                var halfShake = shakeDistance / 1.0;

                this.XOffset = (float)(halfShake - (shakeDistance * RandomHelper.SharedRandom.NextDouble()));
                this.YOffset = (float)(halfShake - (shakeDistance * RandomHelper.SharedRandom.NextDouble()));
            }
            else if (wiggleTimer > 0.0f)
            {
                // Wiggle moves only X, between 0 and ShakeDistance.
                wiggleTimer -= elapsedTime;

                var shakeDistance = this.settings.BoardSettings.ShakeDistance;
                var halfShake = shakeDistance / 1.0f;

                this.XOffset = (float)(halfShake - (shakeDistance * RandomHelper.SharedRandom.NextDouble()));
            }
            else
            {
                // With no timer running, the board sits at rest.
                this.XOffset = 0;
                this.YOffset = 0;
            }

            // Check to see if we're low on blocks and need to start doing a slight shake of the board
            if (shouldShakeWhenAlmostFull && this.IsAlmostFull && !this.IsFull)
            {
                // The warning sound plays once per fill in Heartbeat and the two infinite puzzle
                // modes. The flag rearms when LowestRowWithBlockers falls below 8, and Clear also
                // resets it.
                if (!hasPlayedAlmostFullSound)
                {
                    if (settings.MatchModeSettings.ModeType == ModeType.Heartbeat || settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle || settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory)
                    {
                        hasPlayedAlmostFullSound = true;
                        this.SoundPlayer.Play(SoundEffect.BoardAlmostFull);
                    }
                }

                // Extra jitter is added on top of any shake, between 0 and ShakeDistance / 2 per
                // axis; a ShakeDistance of 0.1 adds up to 0.05.
                var shakeDistance = this.settings.BoardSettings.ShakeDistance / 4.0f * 2;
                var halfShake = shakeDistance / 1.0f;

                this.XOffset += (float)(halfShake - (shakeDistance * RandomHelper.SharedRandom.NextDouble()));
                this.YOffset += (float)(halfShake - (shakeDistance * RandomHelper.SharedRandom.NextDouble()));
            }

            else if (LowestRowWithBlockers < 8)
            {
                hasPlayedAlmostFullSound = false;
            }

            // Update the particles
            ParticleContainer.Update(elapsedTime);

            // The starting-board flag stays set until all queued rows are in and every smashable
            // block's Y has caught up to its Row.
            if (isAddingStartingBoard && !IsAddingRows)
            {
                // Make sure all of the blocks drop
                bool allBlocksInPlace = true;
                for (int i = 0; i < NumberOfColumns; i++)
                {
                    for (int j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].Y != Columns[i][j].Row && Columns[i][j].BlockType.IsSmashable()) // check to see if this block is doing the "drop to top" animation
                        {
                            allBlocksInPlace = false;
                            break;
                        }
                    }
                }

                isAddingStartingBoard = !allBlocksInPlace;
            }

            // Update Sprout Modifier
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts) && IsEmpty == false)
            {
                // A block in the middle of a flip holds back sprouting this frame.
                var containsPendingRowToAdd = false;
                for (int i = 0; i < NumberOfColumns; i++)
                {
                    for (int j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].PieceType == PieceType.Block)
                        {
                            IBlock block = Columns[i][j];
                            if (block.IsFlipping)
                            {
                                containsPendingRowToAdd = true;
                                break;
                            }
                        }
                    }
                }

                // Sprouts show on the first shot of a triplet (shots modulo 3 equal to 0). With
                // DoubleShot they also show on the third (modulo 3 equal to 2), where the
                // double-shot target is used; for example, 5 shots with DoubleShot takes
                // DoubleShotTargetedBlock.
                var shouldSprout = ship != null && !isAddingStartingBoard && !containsPendingRowToAdd && ((numberOfBlocksShot % 3 == 0) ||
                    (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) && numberOfBlocksShot > 0 && numberOfBlocksShot % 3 == 2));

                IBlock shipGuideBlock = null;
                if (shouldSprout && ship != null)
                {
                    shipGuideBlock = ship.TargetedBlock;
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) && numberOfBlocksShot > 0 && numberOfBlocksShot % 3 == 2)
                    {
                        shipGuideBlock = ship.DoubleShotTargetedBlock;
                    }
                }

                for (var i = 0; i < NumberOfColumns; i++)
                {
                    var hasSprout = shouldSprout && shipGuideBlock != null && ship.Column == i && !shipGuideBlock.IsScheduledToBeRemovedByMissile && shipGuideBlock.BlockType.IsSmashable();
                    if (hasSprout)
                    {
                        // The lift eases toward 0.5 row at 4 rows per second in the ship's column,
                        // reaching full height in 0.125 s, and sinks back to 0 elsewhere.
                        blockYOffsets[i] = Math.Min(0.5f, blockYOffsets[i] + (elapsedTime * 4.0f));
                    }
                    else
                    {
                        blockYOffsets[i] = Math.Max(0, blockYOffsets[i] - (elapsedTime * 4.0f));
                    }
                }

                for (var i = 0; i < NumberOfColumns; i++)
                {
                    var hasSprout = shouldSprout && shipGuideBlock != null && ship.Column == i && !shipGuideBlock.IsScheduledToBeRemovedByMissile && shipGuideBlock.BlockType.IsSmashable();

                    if (sproutedBlocks[i] != null)
                    {
                        // A peek sprout that is no longer wanted is removed only once its column
                        // has sunk fully back to 0 and it hasn't been sprung by AddSprout.
                        if (!hasSprout && blockYOffsets[i] == 0.0f && !sproutedBlocks[i].IsSproutSprung)
                        {
                            boardPieces.Remove(sproutedBlocks[i]);
                            sproutedBlocks[i].OnRemoved();
                            sproutedBlocks[i] = null;
                        }
                    }
                    else if (hasSprout && !IsAddingRows)
                    {
                        int startingRow;
                        int startingIndex;
                        // The sprout starts at the row of the column's last divider, or at row -1
                        // when there is none.
                        GetLowestRowAfterDivider(ship.Column, out startingRow, out startingIndex);

                        IBlock sproutSource = shipGuideBlock;
                        // The peek copies the targeted block's type, rotation and collision mask,
                        // so it previews what AddSprout will insert.
                        IBlock pooledBlock = PoolManager.GetNewBlock(settings, this.profile.Profile, ship.Column, startingRow, this, ParticleContainer, sproutSource.BlockType, sproutSource.BlockType == BlockType.ShotBlocker, false, IsInPuzzleMode, IsThumbnail, sproutSource.IsBonusBlock);
                        pooledBlock.IsSproutPeek = true;
                        pooledBlock.StartingYRotation = sproutSource.StartingYRotation;
                        pooledBlock.YRotation = sproutSource.StartingYRotation;

                        pooledBlock.BlockTypeCollisionMask = sproutSource.BlockTypeCollisionMask;

                        AddBoardPieceImmediate(pooledBlock);
                        sproutedBlocks[i] = pooledBlock;

                        SoundPlayer.Play(SoundEffect.SproutAppear);

                        // The lowest block in the column that isn't a floating blocker bounces to
                        // mark the sprout.
                        var column = Columns[ship.Column];
                        if (column.Count > 0)
                        {
                            for (int k = column.Count - 1; k >= 0; k--)
                            {
                                if (column[k].BlockType.IsFloatingBlocker())
                                    continue;

                                column[k].Bounce();
                                break;
                            }
                        }
                    }
                }
            }

            // Update Column Flipping Modifier
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.ColumnFlip) && IsEmpty == false)
            {
                for (var i = 0; i < NumberOfColumns; i++)
                {
                    // Previews the column flip: when the next shot would end a triplet in the
                    // ship's column and the targeted block could still start or finish one, that
                    // column's blocks below the nearest divider expand; everywhere else they
                    // collapse.
                    bool useFlippedRow = ship != null && ship.TargetedBlock != null && ((numberOfBlocksShot % 3) == 2) && ship.Column == i && CanStartOrCompleteTriplet(simulation.Pattern, ship.TargetedBlock.GetBoardsShipGuideColorMask(false), ship.Column) &&
                        !isAddingStartingBoard && !ship.TargetedBlock.IsScheduledToBeRemovedByMissile && ship.TargetedBlock.BlockType.IsSmashable();

                    List<IBlock> column = Columns[i];
                    if (column.Count > 0)
                    {
                        // Go upwards
                        for (int k = column.Count - 1; k >= 0; k--)
                        {
                            // The walk goes upward from the bottom and stops at the first divider,
                            // so only the current segment changes.
                            if (column[k].IsPuzzleSegmentDivider)
                            {
                                break;
                            }

                            if (!column[k].IsExpanded && useFlippedRow)
                            {
                                column[k].Expand(column.Count);
                            }
                            else if (column[k].IsExpanded && !useFlippedRow)
                            {
                                column[k].Collapse(column.Count);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates when there is a menu on top the game
        /// </summary>
        /// <param name="elapsedTime">Duration time that has elapsed</param>
        public void UpdateWhenPaused(float elapsedTime)
        {
            // While paused, only blocks that are active or still dropping keep animating.
            foreach (IBoardPiece piece in this.boardPieces)
            {
                if (piece.PieceType == PieceType.Block)
                {
                    IBlock block = piece as IBlock;
                    if (block.IsActive || block.IsDropping)
                        block.UpdateWhenPaused(elapsedTime);
                }
            }
        }

        /// <summary>
        /// Causes the board to start shaking
        /// </summary>
        public void Shake(float timeToShake)
        {
            shakeTimer = timeToShake;
        }

        /// <summary>
        /// Causes the board to start wiggling
        /// </summary>
        public void Wiggle(float timeToWiggle)
        {
            wiggleTimer = timeToWiggle;
        }

        /// <summary>
        /// Destroys the ship on the board quickly and tries to do this without a fade if possible
        /// </summary>
        public void DestroyShip()
        {
            if (ship != null)
            {
                ship.Destroy(false);
                ship = null;
            }
        }

        /// <summary>
        /// Stops the board if there is a pending replay and cancels the assets out
        /// </summary>
        /// <param name="reason">The reason for the stop call</param>
        public void Stop(RestartReason reason)
        {
            // Queued rows are dropped, the row timer reset, and immediate initial adding turned
            // off, so nothing more enters the board.
            this.rowsToAdd.Clear();
            this.rowTimer = 0;
            addInitialBoardImmediately = false;
            EmitConfettiFromTop = false;

            // Any reason other than a loss stops movement at once.
            if (reason != RestartReason.GameLost)
            {
                this.shakeTimer = 0;
                this.wiggleTimer = 0;
            }
            else
            {
                // A loss shakes for 1.5 s and launches the shock wave from the board's centre, x
                // 3.5 on 7 columns.
                shakeTimer = 1.5f;
                ShockWave.LaunchParticles((NumberOfColumns / 2.0f));
                SoundPlayer.Play(SoundEffect.BoardRumbled);
            }

            // Every block, live or pending, is marked destroyed by loss; only a dropped player
            // also has them released through OnRemoved.
            foreach (IBoardPiece piece in this.Pieces)
            {
                if (piece.PieceType == PieceType.Block)
                {
                    IBlock block = piece as IBlock;
                    block.BlockState = BlockState.DestroyedFromLoss;

                    if (reason == RestartReason.PlayerDropped)
                    {
                        block.OnRemoved();
                    }
                }
            }

            foreach (IBoardPiece piece in this.boardPiecesToAdd)
            {
                if (piece.PieceType == PieceType.Block)
                {
                    IBlock block = piece as IBlock;
                    block.BlockState = BlockState.DestroyedFromLoss;

                    if (reason == RestartReason.PlayerDropped)
                    {
                        block.OnRemoved();
                    }
                }
            }

            // Sprout peeks and column lifts are cleared for every reason.
            for (int i = 0; i < NumberOfColumns; i++)
            {
                if (sproutedBlocks[i] != null)
                {
                    boardPieces.Remove(sproutedBlocks[i]);
                    sproutedBlocks[i].OnRemoved();
                    sproutedBlocks[i] = null;
                }

                blockYOffsets[i] = 0.0f;
            }

            // For a dropped player, pending removals, alive column blocks and alive floating
            // blockers are released, then the piece list is emptied.
            if (reason == RestartReason.PlayerDropped)
            {
                foreach (IBoardPiece removedPiece in boardPiecesToRemove)
                    removedPiece.OnRemoved();

                for (int j = 0; j < this.Columns.Length; j++)
                {
                    for (int k = 0; k < this.Columns[j].Count; k++)
                    {
                        if (this.Columns[j][k].IsAlive)
                            this.Columns[j][k].OnRemoved();
                    }
                }

                foreach (IBlock block in FloatingBlockers)
                {
                    if (block != null && block.IsAlive)
                        block.OnRemoved();
                }

                this.boardPieces.Clear();
            }
        }

        /// <summary>
        /// Clears the entire board of blocks, but keeps the ship
        /// </summary>
        public void Clear()
        {
            // Picks the next puzzle ID, if the mode asks for one, before counters and columns are
            // reset.
            TryUpdatePuzzleIdOnReset();

            this.rowsAdded = 0;
            this.realRowsAdded = 0;
            this.rowsAddedInternally = 0;

            this.dividerRowsAdded = 0;
            this.segmentsAdded = 1;
            this.numberOfActiveMissiles = 0;
            // The missile count is rebuilt from missiles still in boardPieces or
            // boardPiecesToRemove; pending adds are discarded below, so their missiles are left
            // out.
            for (int i = 0; i < this.boardPieces.Count; i++)
            {
                IBoardPiece piece = this.boardPieces[i];
                if (piece.PieceType.IsMissile())
                    this.numberOfActiveMissiles++;
            }
            for (int i = 0; i < this.boardPiecesToRemove.Count; i++)
            {
                IBoardPiece piece = this.boardPiecesToRemove[i];
                if (piece.PieceType.IsMissile())
                    this.numberOfActiveMissiles++;
            }

            // Queued row blocks are released; null placeholders are skipped.
            while (this.rowsToAdd.Count > 0)
            {
                var piece = this.rowsToAdd.Dequeue();
                if (piece != null)
                    piece.OnRemoved();
            }

            // Pending and deferred pieces are released here, and the lists are emptied at 1635 and
            // 1636.
            for (int i = 0; i < this.boardPiecesToAdd.Count; i++)
            {
                IBoardPiece piece = this.boardPiecesToAdd[i];
                piece.OnRemoved();
            }
            for (int i = 0; i < this.boardPiecesToAddWhenASpecificBlockHasBeenShot.Count; i++)
            {
                this.boardPiecesToAddWhenASpecificBlockHasBeenShot[i].BoardPiece.OnRemoved();
            }

            for (int i = 0; i < NumberOfColumns; i++)
            {
                if (sproutedBlocks[i] != null)
                {
                    boardPieces.Remove(sproutedBlocks[i]);
                    sproutedBlocks[i].OnRemoved();
                    sproutedBlocks[i] = null;
                }

                blockYOffsets[i] = 0.0f;
            }

            // Resets the visual drop, the staggering and segment counters, and movement tracking
            // to their constructor values.
            globalYOffset = 0.0f;
            isAddingStartingBoard = false;
            addInitialBoardImmediately = false;
            this.boardPiecesToAdd.Clear();
            this.boardPiecesToAddWhenASpecificBlockHasBeenShot.Clear();
            this.RowAddsSinceLastWildcard = 0;
            this.numberOfBlocksShot = 0;
            this.oddRowCountSegmentBlockShotOffset = 0;
            staggeredOffsetInitial = false;
            staggeredOffsetInitialForLattice = false;
            staggeredOffsetForInfinipuzzleSegments = false;
            infinipuzzleRowsAddedSinceLastSegment = 0;
            this.HasPendingRowToAddForInitialConfiguration = true;
            previousRepeatedColorLockColor = BlockType.ShotBlocker;
            PreviousTripletColor = BlockType.ShotBlocker;
            totalHorizontalMovements = 0;
            previousColumnIndexForHorizontalMovements = NumberOfColumns / 2;
            hasAddedTugOfWarSegmentSinceClear = false;
            hasPlayedAlmostFullSound = false;
            // Alive column blocks are released unless a view still holds them. Each column is then
            // emptied and its floating blocker forgotten.
            for (int i = 0; i < this.Columns.Length; i++)
            {
                for (int j = 0; j < this.Columns[i].Count; j++)
                {
                    if (!this.Columns[i][j].IsHeldByView && this.Columns[i][j].IsAlive)
                        this.Columns[i][j].OnRemoved();
                }

                this.Columns[i].Clear();
                this.FloatingBlockers[i] = null;
            }
            // Every tracked piece is destroyed without removing it from boardPieces; Update's
            // removal passes handle it afterwards.
            for (int i = 0; i < this.boardPieces.Count; i++)
            {
                IBoardPiece boardPiece = this.boardPieces[i];
                boardPiece.Destroy(false);
            }
            // i-- followed by i++ leaves i at 0, so each pass zeroes and removes the first marker
            // until the list is empty.
            for (int i = 0; i < this.markers.Count; i--, i++)
            {
                this.markers[i].Opacity = 0;
                this.markers.RemoveAt(i);
            }

            // Tells the remaining pieces that the board is clearing.
            Actualize(ActualizationType.BoardClearing);
        }

        /// <summary>
        /// Starts a new board using random blocks.
        /// </summary>
        /// <param name="repeatRound">True to use the last streak settings of the previous board to create a new target for this new board.</param>
        public void NewBoard(bool repeatRound)
        {
            // Puzzle mode builds boards from puzzle data, so the random factory is only reset
            // outside it.
            if (!IsInPuzzleMode)
                this.boardPieceFactory.NewBoard(repeatRound);
        }

        /// <summary>
        /// Adds a piece to the board
        /// </summary>
        /// <param name="boardPiece">The piece to add</param>
        public void Add(IBoardPiece boardPiece)
        {
            // Takes effect at the next Update's AddPendingPieces. Missiles are counted now, so
            // HasMissiles is true at once.
            boardPiecesToAdd.Add(boardPiece);
            if (boardPiece.PieceType.IsMissile())
                numberOfActiveMissiles++;
        }

        /// <summary>
        /// Removes a piece
        /// </summary>
        /// <param name="boardPiece">The piece to remove</param>
        public void Remove(IBoardPiece boardPiece)
        {
            // Takes effect at the next Update. The almost-full cache is dropped when the removed
            // block, or the block a missile destroyed, is on row NumberOfRows - 3 or below; with
            // 14 rows that is row 11 or more.
            boardPiecesToRemove.Add(boardPiece);
            if (boardPiece.PieceType == PieceType.Block && boardPiece.Row >= NumberOfRows - 3)
                isAlmostFull = null;
            else if (boardPiece.PieceType.IsMissile())
            {
                IMissile missile = boardPiece as IMissile;
                if (missile.BoardPieceDestroyed != null)
                {
                    // The missile's destroyed piece is read as a block for its Row.
                    IBlock block = missile.BoardPieceDestroyed as IBlock;

                    if (block.Row >= NumberOfRows - 3)
                        isAlmostFull = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of active blocks that are alive on the board
        /// </summary>
        /// <param name="blockType">The block type to evaluate</param>
        /// <returns>The number of alive blocks</returns>
        public int GetAliveBlockCount(BlockType blockType)
        {
            // Counts entries of that type in the logical Columns, not in boardPieces.
            int blockCount = 0;

            for (int i = 0; i < this.Columns.Length; i++)
            {
                for (int j = 0; j < this.Columns[i].Count; j++)
                {
                    if (this.Columns[i][j].BlockType == blockType)
                        blockCount++;
                }
            }

            return blockCount;
        }

        /// <summary>
        /// Gets whether the specified column has a block of a specific type within a certain distance from the top
        /// </summary>
        /// <param name="blockType">Block type to search for</param>
        /// <param name="column">Column to search in</param>
        /// <param name="maxDepthFromTop">Maximum depth from top (top is zero, each row adds 1)</param>
        /// <returns>True if found alive block at this max depth or shallower</returns>
        public bool HasAliveBlockTypeInColumn(BlockType blockType, int column, int maxDepthFromTop, bool considerWildcardsAsSame)
        {
            // The top reference is the first entry's Row capped at 0, and depth is Row minus it.
            // For example, a top at row -2 with maxDepthFromTop 3 accepts rows -2, -1 and 0.
            List<IBlock> columnOfBlocks = Columns[column];
            var topMostRow = 0;
            if (columnOfBlocks.Count > 0)
            {
                topMostRow = Math.Min(columnOfBlocks[0].Row, topMostRow);
            }

            for (int i = 0; i < columnOfBlocks.Count; i++)
            {
                if (columnOfBlocks[i].Row - topMostRow < maxDepthFromTop)
                {
                    // A wildcard can stand in for the wanted type when considerWildcardsAsSame is
                    // set.
                    if (columnOfBlocks[i].BlockType == blockType || (considerWildcardsAsSame && columnOfBlocks[i].BlockType == BlockType.Wildcard))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fires when a block gets destroyed on the board
        /// </summary>
        public void OnBlockShot(ISimulation simulation, IBoardPiece destroyedBlock)
        {
            // The first deferred piece keyed to the destroyed block's Id is released to the next
            // Update, unless it is a countdown blocker whose number has reached 0. Only one pair
            // is released per shot.
            for (int i = 0; i < this.boardPiecesToAddWhenASpecificBlockHasBeenShot.Count; i++)
            {
                if (this.boardPiecesToAddWhenASpecificBlockHasBeenShot[i].ID == destroyedBlock.Id)
                {
                    if (ShouldBoardPieceBeAddedFromPendingToQueued(boardPiecesToAddWhenASpecificBlockHasBeenShot[i].BoardPiece))
                        this.boardPiecesToAdd.Add(this.boardPiecesToAddWhenASpecificBlockHasBeenShot[i].BoardPiece);

                    this.boardPiecesToAddWhenASpecificBlockHasBeenShot.RemoveAt(i);
                    break;
                }
            }

            // Refreshes each shot blocker's count of neighbouring columns holding blocks on its
            // row.
            SetShotBlockerHorzontalNeighborCounts();

            // A ship must be on the board when a block is shot.
            ship.RecalculateTargetedBlock();

            // Searches Columns first, then live pieces, for any smashable block.
            bool hasConfirmed = false;
            for (int i = 0; i < this.Columns.Length && !hasConfirmed; i++)
            {
                for (int j = 0; j < this.Columns[i].Count; j++)
                {
                    if (this.Columns[i][j].BlockType.IsSmashable())
                    {
                        hasConfirmed = true;
                        break;
                    }
                }
            }
            if (!hasConfirmed)
            {
                foreach (IBoardPiece piece in this.Pieces)
                {
                    if (piece.IsAlive && piece.IsActive && piece.PieceType == PieceType.Block)
                    {
                        IBlock block = piece as IBlock;
                        if (block.BlockType.IsSmashable())
                        {
                            hasConfirmed = true;
                            break;
                        }
                    }
                }
            }

            if (!hasConfirmed)
            {
                // With nothing smashable left, burst modes bring in more segments while allowed;
                // other modes raise Emptied.
                if (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                    (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit && segmentsAdded < settings.MatchModeSettings.MatchLimitSetting.ScoreToWin))
                {
                    bool checkFinalSegmentDivider = false;
                    // When exactly one row is queued, the queue is rotated once around, which
                    // leaves its order intact, to see whether it holds any real block. A row made
                    // only of shot blockers, nulls or non-blocks is discarded.
                    if (this.rowsToAdd.Count == NumberOfColumns)
                    {
                        for (int i = 0; i < this.NumberOfColumns; i++)
                        {
                            var block = this.rowsToAdd.Dequeue();
                            if (block != null && block.PieceType == PieceType.Block && (block as IBlock).BlockType != BlockType.ShotBlocker)
                            {
                                checkFinalSegmentDivider = true;
                            }
                            this.rowsToAdd.Enqueue(block);
                        }

                        if (!checkFinalSegmentDivider)
                        {
                            this.rowsToAdd.Clear();
                        }
                    }

                    // If every column's lowest entry is a shot blocker, or the column is empty,
                    // that bottom row is taken out of Columns.
                    checkFinalSegmentDivider = false;
                    for (int i = 0; i < this.NumberOfColumns; i++)
                    {
                        if (this.Columns[i].Count > 0 && this.Columns[i][this.Columns[i].Count - 1].BlockType != BlockType.ShotBlocker)
                        {
                            checkFinalSegmentDivider = true;
                            break;
                        }
                    }
                    if (!checkFinalSegmentDivider)
                    {
                        for (int i = 0; i < this.NumberOfColumns; i++)
                        {
                            if (this.Columns[i].Count > 0)
                            {
                                this.Columns[i].RemoveAt(this.Columns[i].Count - 1);
                            }
                        }
                    }

                    // New segments are added only when no rows are still waiting.
                    if (this.rowsToAdd.Count == 0)
                    {
                        AddRemainingPuzzleSegments(simulation, false);
                    }
                }
                else if (Emptied != null)
                {
                    Emptied(this, EventArgs.Empty);
                }
            }

            // These flags are set during the full shot pass, and the events fire here, after the
            // block is confirmed shot. Floating blockers first move in next to the remaining
            // blocks.
            if (fireShotBlockerRemovedEventWhenNextBlockRemoved)
            {
                fireShotBlockerRemovedEventWhenNextBlockRemoved = false;
                for (var i = 0; i < FloatingBlockers.Length; i++)
                {
                    if (FloatingBlockers[i] != null)
                    {
                        MoveFloatingBlockersIn(i);
                    }
                }


                if (ShotBlockerRemoved != null)
                    ShotBlockerRemoved(this, EventArgs.Empty);
            }

            if (firePuzzleDividerRemovedEventWhenNextBlockRemoved)
            {
                firePuzzleDividerRemovedEventWhenNextBlockRemoved = false;

                for (var i = 0; i < FloatingBlockers.Length; i++)
                {
                    if (FloatingBlockers[i] != null)
                    {
                        MoveFloatingBlockersIn(i);
                    }
                }

                // Infinite puzzle modes also play the segment-cleared sound.
                if (settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle || settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory)
                    SoundPlayer.Play(SoundEffect.SegmentCleared);

                if (PuzzleSegmentRemoved != null)
                    PuzzleSegmentRemoved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks the blocks on the board as hidden or visible
        /// </summary>
        /// <param name="isHidden">True to hide the blocks</param>
        public void MarkAsHidden(bool isHidden)
        {
            // Only blocks that are active or dropping change visibility.
            foreach (IBoardPiece piece in this.boardPieces)
                if (piece.PieceType == PieceType.Block)
                {
                    if (piece.IsActive || (piece as IBlock).IsDropping)
                        (piece as IBlock).MarkAsHidden(isHidden);
                }

            foreach (IBoardPiece piece in this.boardPiecesToAdd)
                if (piece.PieceType == PieceType.Block && piece.IsActive)
                    (piece as IBlock).MarkAsHidden(isHidden);

            // Rotates the queue exactly once around, so every waiting row block is updated and the
            // order is unchanged.
            var count = this.rowsToAdd.Count;
            for (int i = 0; i < count; i++)
            {
                var piece = this.rowsToAdd.Dequeue();
                if (piece != null && piece.PieceType == PieceType.Block && piece.IsActive)
                    (piece as IBlock).MarkAsHidden(isHidden);
                this.rowsToAdd.Enqueue(piece);
            }
        }

        /// <summary>
        /// Removing a block from the given column
        /// </summary>
        /// <param name="runLean">True to lightly remove.  False otherwise.</param>
        /// <param name="simulation">The simulation to use for rules.</param>
        /// <param name="columnIndex">The column index to remove the block from</param>
        /// <param name="pattern">The pattern to remove it from (and base current type off of), or match blocks to</param>
        /// <param name="previousVirtualBlockType">The previous virtual block type</param>
        /// <param name="mistakesRemaining">Mistakes remaining that the player has</param>
        /// <param name="alterations">Output list of scripted block alterations that can be used to undo the results of running</param>
        /// <param name="removedBlock">The removed block</param>
        /// <returns>True if a block was removed, false otherwise.</returns>
        public bool OnRemovingFromColumn(bool runLean, ISimulation simulation, int columnIndex, ref PatternMatch pattern, ref BlockType? previousVirtualBlockType, ref int mistakesRemaining, List<BoardAlteration> alterations, ref IBlock removedBlock)
        {
            // runLean skips sounds, stats, events and visuals. A non-null alterations list logs
            // every change so ReverseBoardAlterations can undo it. Lean mode with no list, as
            // AddNewBoardSet's priming uses, makes permanent changes and releases helper blocks
            // immediately.
            var column = Columns[columnIndex];
            // An empty column takes no shot.
            if (column.Count == 0)
            {
                if (!runLean)
                {
                    BlockShotAtLastFrame = null;
                }
                return false;
            }

            // Skip shooting the floating blockers
            if (column[column.Count - 1].BlockType.IsFloatingBlocker())
            {
                if (!runLean)
                {
                    BlockShotAtLastFrame = column[column.Count - 1];
                }
                return false;
            }

            // Loop backwards looking for the next block that we should remove
            IBlock lastBlock = null;
            var removedBlockColumnIndex = -1;
            // Walking up from the bottom, pass-through blocks are skipped. A locked block or a
            // blocker stops the walk and becomes lastBlock without being removed, and
            // removedBlockColumnIndex stays -1. The first other block is removed; for example,
            // pass-through, then locked, removes nothing.
            for (int i = column.Count - 1; i >= 0; i--)
            {
                var block = column[i];
                if (!block.CanBeDestroyed && !block.IsPassThrough)
                {
                    lastBlock = block;
                    break;
                }

                if (!block.IsPassThrough)
                {
                    if (block.BlockType.IsBlocker())
                    {
                        lastBlock = block;
                        break;
                    }

                    lastBlock = block;
                    if (!runLean)
                        lastBlock.BlockHighlightType = BlockHighlightType.None;
                    removedBlockColumnIndex = columnIndex;
                    column.RemoveAt(i);
                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.RemoveBlock, columnIndex, i, lastBlock));
                    }
                    break;
                }
            }

            // Checking block removal modifiers
            if (removedBlockColumnIndex != -1)
            {
                // Modifier follow-ups run only when a block actually left the column.
                for (var i = 0; i < tempColumnsFloatingBlockerRemovalArray.Length; i++)
                {
                    tempColumnsFloatingBlockerRemovalArray[i] = false;
                }

                // Recording the extra horizontal movements that have occurred
                if (!runLean)
                {
                    // Lean look-ahead passes must not count toward the ship's movement total.
                    totalHorizontalMovements += Math.Abs(columnIndex - previousColumnIndexForHorizontalMovements);
                    previousColumnIndexForHorizontalMovements = columnIndex;
                }

                // Flipping column
                if (((numberOfBlocksShot % 3) == 2) && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.ColumnFlip))
                {
                    FlipColumn(runLean, removedBlockColumnIndex);
                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.ColumnFlip, removedBlockColumnIndex, -1, null));
                    }
                }

                // Moving bottom block up one row and making it pass through
                if (((numberOfBlocksShot % 3) == 1) && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                {
                    MoveBottomBlockUpOneRowForSecondShotPassThrough(runLean, lastBlock, alterations);
                }

                // Adding sprout
                if (((numberOfBlocksShot % 3) == 0) && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts))
                {
                    AddSprout(runLean, removedBlockColumnIndex, lastBlock, alterations);
                }

                // Shot blockers are cleared from each column's bottom run of non-smashable
                // entries. A blocker is removed when no other column's lowest smashable block lies
                // on its row or below. For example, a blocker on row 8 stays while another
                // column's lowest smashable block is on row 9, and goes if that block is on row 7.
                var isMatchWithPuzzleSegmentDivider = false;
                for (var i = 0; i < Columns.Length; i++)
                {
                    var currentColumn = Columns[i];
                    for (var j = currentColumn.Count - 1; j >= 0; j--)
                    {
                        var block = currentColumn[j];
                        if (block.BlockType.IsSmashable())
                            break;
                        if (block.BlockType == BlockType.ShotBlocker)
                        {
                            var otherColumnContainsBlocksBelow = false;
                            for (var k = 0; k < Columns.Length; k++)
                            {
                                if (k != i)
                                {
                                    var otherColumn = Columns[k];
                                    for (int l = otherColumn.Count - 1; l >= 0; l--)
                                    {
                                        var otherBlock = otherColumn[l];
                                        if (otherBlock.BlockType.IsSmashable())
                                        {
                                            // Only the lowest smashable block of each other column
                                            // is compared; if it is above the blocker, that column
                                            // cannot hold one below it.
                                            if (otherBlock.Row < block.Row)
                                            {
                                                break;
                                            }

                                            otherColumnContainsBlocksBelow = true;
                                            break;
                                        }
                                    }

                                    if (otherColumnContainsBlocksBelow)
                                        break;
                                }
                            }

                            if (!otherColumnContainsBlocksBelow)
                            {
                                if (block.IsPuzzleSegmentDivider)
                                {
                                    // A divider among the cleared blockers means a whole segment
                                    // was finished.
                                    isMatchWithPuzzleSegmentDivider = true;
                                }

                                if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                                    SetSecondShotPassThroughStates(runLean, block, ((numberOfBlocksShot % 3) == 1), alterations);

                                if (!runLean)
                                {
                                    // In full play the blocker's visual is destroyed together with
                                    // the next removed piece, and the event fires from
                                    // OnBlockShot.
                                    fireShotBlockerRemovedEventWhenNextBlockRemoved = true;
                                    block.DestroyWhenAnyOtherBoardPieceIsRemoved = true;
                                }

                                // Removing it just sets it as a virtual block
                                if (alterations != null)
                                {
                                    alterations.Add(new BoardAlteration(AlterationType.RemoveBlock, i, j, block));
                                }
                                // Only the logical column loses it; the piece stays in boardPieces
                                // until that deferred destroy.
                                currentColumn.RemoveAt(j);

                                // Lean mode with no log makes the removal permanent, so the block
                                // is released now.
                                if (runLean && alterations == null)
                                    block.OnRemoved();
                            }
                        }
                    }
                }

                if (!runLean)
                {
                    // The shot column's floating blocker moves to sit just below the remaining
                    // blocks.
                    if (FloatingBlockers[columnIndex] != null)
                    {
                        MoveFloatingBlockersIn(columnIndex);
                    }
                }

                // A puzzle segment divider was cleared
                if (isMatchWithPuzzleSegmentDivider)
                {
                    if (!runLean)
                    {
                        // With a win limit, segments count only while CurrentSegmentInRound is
                        // below ScoreToWin, except in TugOfWar where they always count.
                        if (this.settings.MatchModeSettings.MatchLimitSetting.ScoreToWin > 0)
                        {
                            var currentSegment = simulation.Player.Stats.Get(StatType.CurrentSegmentInRound);
                            if (currentSegment < this.settings.MatchModeSettings.MatchLimitSetting.ScoreToWin ||
                                settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
                            {
                                simulation.Player.Stats.Increment(StatType.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.TotalSegmentsCleared);
                            }
                        }
                        else
                        {
                            simulation.Player.Stats.Increment(StatType.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.TotalSegmentsCleared);
                        }
                    }

                    // Reset the repeated color lock for the new segment
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RepeatedColorLock))
                    {
                        // The old lock colour is logged before resetting so an undo can restore
                        // it.
                        if (alterations != null && previousRepeatedColorLockColor != BlockType.ShotBlocker)
                            alterations.Add(new BoardAlteration(AlterationType.RepeatedColorLockPreviousColorChanged, (int)this.previousRepeatedColorLockColor, -1, null));
                        this.previousRepeatedColorLockColor = BlockType.ShotBlocker;
                    }
                }
                else
                {
                    // Track whether the segment has been cleared
                    if (!runLean && (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                        settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit))
                    {
                        // In burst modes, a shot that empties the board of smashable blocks also
                        // counts as clearing a segment.
                        if (!HasSmashableBlockInColumns())
                        {
                            simulation.Player.Stats.Increment(StatType.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.SegmentsClearedInRound, settings.MatchModeSettings.MatchStatSettings.TotalSegmentsCleared);
                            var currentSegment = simulation.Player.Stats.Get(StatType.CurrentSegmentInRound);
                            if (settings.MatchModeSettings.MatchLimitSetting.ScoreToWin > 0)
                                currentSegment = Math.Min(currentSegment, settings.MatchModeSettings.MatchLimitSetting.ScoreToWin);
                        }
                    }
                }

                // Set false when odd-row-count segments absorb a divider clear. That skips
                // floating-blocker removal and re-adding, the repeated colour lock, the staggered
                // lock and the even/odd states for this shot.
                var isNotDividingFromOtherModifier = true;

                if (!runLean)
                {
                    // Taken before any refill, so a new marker lands one row below column 0's
                    // current bottom block.
                    var column0Count = Columns[0].Count;
                    var lastRowYValueInColumn = column0Count == 0 ? -1 : Columns[0][column0Count - 1].Y;

                    if (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                        settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit)
                    {
                        // True while smashable blocks remain, despite the variable name.
                        var containsPuzzleSegmentDivider = HasSmashableBlockInColumns();
                        if (!containsPuzzleSegmentDivider)
                        {
                            simulation.Player.Stats.Increment(StatType.BoardEmptiedInSession, settings.MatchModeSettings.MatchStatSettings.AllBlocksCleared, settings.MatchModeSettings.MatchStatSettings.TotalAllBlocksCleared);
                        }

                        if (isMatchWithPuzzleSegmentDivider || !containsPuzzleSegmentDivider)
                        {
                            // Only when column 0 holds no divider: the segment event is armed,
                            // FallTime in the shared settings becomes 0.1, and the remaining
                            // segments are added. Wildcard bonus rows come first when an infinite
                            // burst board was emptied.
                            if (!ContainsPuzzleSegmentDivider())
                            {
                                firePuzzleDividerRemovedEventWhenNextBlockRemoved = true;
                                settings.BlockSettings.FallTime = 0.1f;
                                AddRemainingPuzzleSegments(simulation, !containsPuzzleSegmentDivider && settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite);
                            }
                        }
                    }

                    if (isMatchWithPuzzleSegmentDivider || firePuzzleDividerRemovedEventWhenNextBlockRemoved)
                    {
                        firePuzzleDividerRemovedEventWhenNextBlockRemoved = true;

                        if (settings.PuzzleSettings.SelectedWorld != null && settings.PuzzleSettings.SelectedLevelIndex < settings.PuzzleSettings.SelectedWorld.Levels.Length &&
                            settings.PuzzleSettings.SelectedWorld.Levels[settings.PuzzleSettings.SelectedLevelIndex].LevelType == LevelType.InfinipuzzleTwelveSegments)
                        {
                            // Updating 12 piece Infinipuzzle
                            var newModifierType = UpdateConfigurationModifierForTwelvePieceInfinipuzzleSegment(ConfigurationModifierSettings, simulation.Player.Stats.Get(StatType.CurrentSegmentInRound));

                            if (newModifierType != ConfigurationModifier.None)
                                simulation.MessageQueue.Show(new ModifierNotificationMessage(newModifierType));
                        }

                        if (settings.MatchModeSettings.UsesSegmentsWithOddRowCount)
                        {
                            isNotDividingFromOtherModifier = false;
                            // Adding 1 to the offset flips the parity used by the even/odd and
                            // staggered locks. For example, 6 shots with an offset of 1 gives 7,
                            // so the odd phase applies.
                            oddRowCountSegmentBlockShotOffset++;
                        }

                        if (settings.MatchModeSettings.ShowMarkerBeforeSegments)
                        {
                            if (settings.MatchModeSettings.MatchLimitSetting.ScoreToWin == 0 ||
                                segmentsAdded < settings.MatchModeSettings.MatchLimitSetting.ScoreToWin)
                            {
                                // Each further segment gets a numbered marker, up to the win
                                // limit, placed one row below column 0's last Y.
                                segmentsAdded++;
                                var marker = new RowMarker(settings.BlockSettings, segmentsAdded, column0Count, lastRowYValueInColumn + 1, NumberOfColumns > 5, this, true, SoundPlayer);
                                markers.Add(marker);
                                markersToAdd.Add(marker);
                            }
                        }
                    }
                }

                if (isNotDividingFromOtherModifier)
                {
                    // Removing all floating blockers
                    for (var i = 0; i < Columns.Length; i++)
                    {
                        // Even and odd floating blockers are pulled out of every column, and the
                        // column is flagged so the re-add step at 2402 skips it.
                        var currentColumn = Columns[i];
                        for (var j = currentColumn.Count - 1; j >= 0; j--)
                        {
                            var block = currentColumn[j];
                            if (block.BlockType == BlockType.FloatingBlockerEven || block.BlockType == BlockType.FloatingBlockerOdd)
                            {
                                if (alterations != null)
                                {
                                    alterations.Add(new BoardAlteration(AlterationType.RemoveBlock, i, j, block));
                                }
                                currentColumn.RemoveAt(j);
                                tempColumnsFloatingBlockerRemovalArray[i] = true;
                            }
                        }
                    }
                }

                // Track the color of the completed triplet
                if (!runLean && ((numberOfBlocksShot % 3) == 2))
                {
                    // ShotBlocker stands for "no colour". A standard-coloured last block wins;
                    // otherwise the pattern's colour is used.
                    PreviousTripletColor = BlockType.ShotBlocker;
                    if (lastBlock.BlockType.IsStandardColor())
                    {
                        PreviousTripletColor = lastBlock.BlockType;
                    }
                    else if (pattern.Color != null && pattern.Color.Value.IsStandardColor())
                    {
                        PreviousTripletColor = pattern.Color.Value;
                    }
                }

                // Repeated Color Lock
                if (((numberOfBlocksShot % 3) == 2) && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RepeatedColorLock))
                {
                    // On a triplet's third shot, every block is unlocked first. Then every
                    // smashable block of the triplet's colour is locked, and that colour is
                    // remembered for the staggered lock and for undo.
                    UnlockAllBlocks(alterations, BlockType.ShotBlocker);
                    if (isNotDividingFromOtherModifier)
                    {
                        BlockType? enforcedColor = null;

                        if (lastBlock.BlockType.IsStandardColor())
                        {
                            enforcedColor = lastBlock.BlockType;
                        }
                        else if (pattern.Color != null && pattern.Color.Value.IsStandardColor())
                        {
                            enforcedColor = pattern.Color.Value;
                        }

                        if (enforcedColor != null)
                        {
                            if (alterations == null)
                            {
                                for (int l = 0; l < Columns.Length; l++)
                                {
                                    var currentColumn = Columns[l];
                                    for (int j = 0; j < currentColumn.Count; j++)
                                    {
                                        var block = Columns[l][j];
                                        if (block.BlockType.IsSmashable())
                                        {
                                            // Without a log, locks are applied directly. &= only
                                            // ever locks, so other locks already set stay in
                                            // place.
                                            block.CanBeDestroyed &= (block.BlockType != enforcedColor.Value);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With a log, only real changes are recorded, so the undo toggles
                                // exactly those blocks back.
                                if (enforcedColor.Value != this.previousRepeatedColorLockColor)
                                    alterations.Add(new BoardAlteration(AlterationType.RepeatedColorLockPreviousColorChanged, (int)enforcedColor.Value, -1, null));

                                for (int l = 0; l < Columns.Length; l++)
                                {
                                    var currentColumn = Columns[l];
                                    for (int j = 0; j < currentColumn.Count; j++)
                                    {
                                        var block = Columns[l][j];
                                        if (block.BlockType.IsSmashable())
                                        {
                                            bool toState = block.CanBeDestroyed && (block.BlockType != enforcedColor.Value);
                                            if (block.CanBeDestroyed != toState)
                                            {
                                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockCanBeDestroyedState, l, j, block));
                                                block.CanBeDestroyed = toState;
                                            }
                                        }
                                    }
                                }
                            }

                            this.previousRepeatedColorLockColor = enforcedColor.Value;
                        }
                        else
                        {
                            // Without a standard colour, the lock colour returns to the
                            // ShotBlocker "none" value.
                            if (alterations != null && previousRepeatedColorLockColor != BlockType.ShotBlocker)
                                alterations.Add(new BoardAlteration(AlterationType.RepeatedColorLockPreviousColorChanged, (int)this.previousRepeatedColorLockColor, -1, null));
                            this.previousRepeatedColorLockColor = BlockType.ShotBlocker;
                        }

                    }
                }

                // Staggered Lock
                if (isNotDividingFromOtherModifier)
                {
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
                    {
                        // Blocks are unlocked except those of the repeated-lock colour, then
                        // staggered parity locks are laid back on.
                        UnlockAllBlocks(alterations, this.previousRepeatedColorLockColor);
                        SetStaggeredBlockLockStates(alterations);
                    }
                }

                // Countdown blockers
                if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.NoRepeatedColumns3))
                {
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        var currentColumn = Columns[i];
                        // Looks only at each column's bottom run of non-smashable entries, and
                        // handles at most the first countdown blocker found there.
                        for (int k = currentColumn.Count - 1; k >= 0; k--)
                        {
                            var block = currentColumn[k];
                            if (block.BlockType.IsSmashable())
                                break;

                            if (block.BlockType == BlockType.FloatingBlockerCountdown)
                            {
                                // Each shot counts every countdown blocker down by one. It leaves
                                // the column at 0, or at once when a divider was cleared; for
                                // example, a new blocker at 3 is gone after three more shots.
                                block.CountdownBlockerNumber--;

                                if (alterations != null)
                                {
                                    alterations.Add(new BoardAlteration(AlterationType.DecrementCountdownBlockerNumber, i, k, block));
                                }

                                // Remove expired blockers, or all of them when a puzzle divider was cleared
                                if (block.CountdownBlockerNumber <= 0 || isMatchWithPuzzleSegmentDivider)
                                {
                                    if (alterations != null)
                                    {
                                        if (!block.IsPassThrough)
                                            alterations.Add(new BoardAlteration(AlterationType.ToggleBlockPassThroughState, i, k, block));

                                        alterations.Add(new BoardAlteration(AlterationType.RemoveBlock, i, k, block));
                                    }

                                    if (!runLean)
                                        block.DestroyWhenAnyOtherBoardPieceIsRemoved = true;
                                    // Made pass-through before removal; in full play its visual
                                    // goes with the next removed piece.
                                    block.IsPassThrough = true;
                                    Columns[i].RemoveAt(k);

                                    if (runLean && alterations == null)
                                        block.OnRemoved();
                                }
                                break;
                            }
                        }
                    }

                    if (!isMatchWithPuzzleSegmentDivider)
                    {
                        // A new countdown blocker starting at 3 goes into the shot column. It is
                        // appended as that column's bottom entry, and in full play its visual
                        // waits until the shot block is removed.
                        int rowForCountdownBlocker = GetRowForCountdownBlocker(columnIndex);

                        var countdownBlocker = PoolManager.GetNewBlock(settings, this.profile.Profile, removedBlockColumnIndex, rowForCountdownBlocker, this, ParticleContainer, BlockType.FloatingBlockerCountdown, false, false, IsInPuzzleMode, IsThumbnail, false);
                        countdownBlocker.CountdownBlockerNumber = 3;
                        countdownBlocker.DisplayNumber = 3;
                        Columns[countdownBlocker.Column].Add(countdownBlocker);

                        if (alterations != null)
                        {
                            alterations.Add(new BoardAlteration(AlterationType.AddBlock, countdownBlocker.Column, Columns[countdownBlocker.Column].Count - 1, countdownBlocker));
                        }

                        if (!runLean)
                            boardPiecesToAddWhenASpecificBlockHasBeenShot.Add(new BoardPieceIDPair(lastBlock.Id, countdownBlocker));
                    }
                }

                // Re-add old floating row/column blockers
                if (isNotDividingFromOtherModifier)
                {
                    for (int i = 0; i < FloatingBlockers.Length; i++)
                    {
                        // Floating blockers come back as the bottom entry of their columns, except
                        // in columns where one was just pulled out.
                        if (FloatingBlockers[i] != null && !tempColumnsFloatingBlockerRemovalArray[i])
                        {
                            Columns[i].Add(FloatingBlockers[i]);
                            if (alterations != null)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.AddFloatingBlock, i, Columns[i].Count - 1, FloatingBlockers[i]));
                            }
                        }
                    }
                }

                // Row Shift modifier
                if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
                {

                    // Burst and odd-row-count modes shift rows at once instead of animating them.
                    bool instantlyAdjust = settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                        settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit ||
                        settings.MatchModeSettings.UsesSegmentsWithOddRowCount;

                    if (!runLean)
                        SoundPlayer.Play(SoundEffect.RowShifted);
                    // Passes whether a divider was cleared so the manager can treat that shot
                    // differently.
                    this.RowShiftManager.ShiftColumns(runLean, instantlyAdjust, false, isMatchWithPuzzleSegmentDivider);

                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.RowShift, -1, -1, null));
                    }
                }

                // A matching block joins the pattern. In SecondShotPassThrough, lowest blocks
                // become pass-through when the pattern is on its second shot and solid again
                // otherwise.
                if (pattern.Matches(lastBlock))
                {
                    pattern.Add(runLean, lastBlock, ref previousVirtualBlockType, alterations);

                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                        SetSecondShotPassThroughStates(runLean, lastBlock, ((numberOfBlocksShot % 3) == 0), alterations);

                    if (pattern.IsComplete)
                    {
                        if (runLean)
                        {
                            // Lean passes release the completed triplet's blocks themselves; full
                            // play hands the pattern to the simulation.
                            foreach (IBlock block in pattern.Pattern)
                                block.OnRemoved();
                        }
                        else
                        {
                            simulation.CollectPattern(pattern);

                            if (!simulation.HasMadeMismatch)
                            {
                                simulation.Player.Stats.Increment(this.settings.MatchModeSettings.MatchStatSettings.TripletStreakBeforeMismatch);
                            }

                            if (pattern.IsComplete)
                                lastBlock.ShouldEmitSparkles = true;

                            // Counts the triplet toward match and streak stats and raises the
                            // session's best streak if this one is longer.
                            simulation.Player.Stats.Increment(this.settings.MatchModeSettings.MatchStatSettings.TripletMade, StatType.MatchesInRound, StatType.MatchesInSession, StatType.ConsecutiveMatchesInRound, StatType.CurrentConsecutiveMatchesInSession, this.settings.MatchModeSettings.MatchStatSettings.TripletStreak);
                            simulation.Player.Stats.TrySetMax(StatType.ConsecutiveMatchesInSession, simulation.Player.Stats.Get(StatType.CurrentConsecutiveMatchesInSession));

                            lastBlock.RemovalInformation = new BlockRemovalInformation(BlockRemovalType.SuccessfulRemovalAndEndOfTriplet, pattern.GetRepresentativeBlockTypeCollisionMask(), pattern.CurrentBlocksShotInSequence,
                                simulation.Player.Stats.Get(StatType.CurrentConsecutiveMatchesInSession), pattern.ContainsBonusBlock());
                        }

                        // A null simulation, as in AddNewBoardSet's priming, gets a pattern with
                        // no ship or stalemate tracking.
                        if (simulation == null)
                            pattern = new PatternMatch(this, false, null, null, new RandomHelper());
                        else
                            pattern = new PatternMatch(this, true, simulation.Ship, simulation.SimulationStalemate, new RandomHelper());
                    }
                    else if (!runLean)
                    {
                        // A good shot that doesn't end the triplet records its removal type for
                        // the view.
                        lastBlock.RemovalInformation = new BlockRemovalInformation(BlockRemovalType.SuccessfulRemovalButNotEndOfTriplet, pattern.GetRepresentativeBlockTypeCollisionMask(), pattern.CurrentBlocksShotInSequence,
                            simulation.Player.Stats.Get(StatType.CurrentConsecutiveMatchesInSession), pattern.ContainsBonusBlock());
                    }
                }
                else
                {
                    // A mismatch makes every block solid again under SecondShotPassThrough.
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                        SetNoBlocksToPassThrough(alterations);

                    if (!runLean)
                    {
                        simulation.HasMadeMismatch = true;

                        simulation.Player.Stats.Increment(this.settings.MatchModeSettings.MatchStatSettings.TripletMissed, StatType.MismatchesInRound, StatType.MismatchesInSession);
                        simulation.Player.Stats.Reset(StatType.ConsecutiveMatchesInRound, StatType.CurrentConsecutiveMatchesInSession, this.settings.MatchModeSettings.MatchStatSettings.TripletStreakBeforeMismatch, this.settings.MatchModeSettings.MatchStatSettings.TripletStreak);

                        lastBlock.RemovalInformation = new BlockRemovalInformation(BlockRemovalType.Mismatch, pattern.GetRepresentativeBlockTypeCollisionMask(), pattern.CurrentBlocksShotInSequence,
                            simulation.Player.Stats.Get(StatType.CurrentConsecutiveMatchesInSession), pattern.ContainsBonusBlock());

                        pattern.Disperse();

                        var listDied = false;

                        // A negative allowance means no limit. Otherwise each mismatch spends one,
                        // and reaching 0 ends the list; for example, 1 remaining becomes 0 and
                        // ends it.
                        if (settings.MatchModeSettings.NumberOfMistakesAllowed >= 0)
                        {
                            mistakesRemaining = mistakesRemaining - 1;
                            listDied = mistakesRemaining <= 0;
                        }

                        if (!listDied)
                        {
                            // While the list lives on, a virtual, already-destroyed copy of the
                            // mismatched block's type fills its pattern slot, so the sequence goes
                            // on.
                            IBlock wildcard = PoolManager.GetNewBlock(settings, profile.Profile, -1, -1, this, ParticleContainer, lastBlock.BlockType, false, false, IsInPuzzleMode, IsThumbnail, false);
                            wildcard.IsVirtualBlock = true;
                            wildcard.Destroy(true);
                            Add(wildcard);
                            pattern.Add(runLean, wildcard, ref previousVirtualBlockType, alterations);
                        }

                        if (listDied)
                        {
                            // An ended list sends the block flying and, in puzzle mode, counts a
                            // reset, and an extra one while the level is not yet cleared.
                            lastBlock.Fly();
                            if (simulation.IsPuzzleMode)
                            {
                                simulation.Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.ResetsInRound, settings.MatchModeSettings.MatchStatSettings.ResetsInSession, settings.MatchModeSettings.MatchStatSettings.TotalResets);

                                if (!simulation.Player.Profile.GetCurrentLevelStatus().IsCleared())
                                {
                                    simulation.Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.TotalResetseBeforeSolving);
                                }
                            }
                        }
                        else
                        {
                            lastBlock.Drop();
                        }
                    }
                }

                // Incremented only after every modifier above has used the old count. The logged
                // entry lets the undo step it back.
                numberOfBlocksShot++;

                if (alterations != null)
                {
                    alterations.Add(new BoardAlteration(AlterationType.IncrementNumberOfBlocksShot, -1, -1, null));
                }

                if (isNotDividingFromOtherModifier)
                {
                    // Refreshes floating-blocker pass-through and staggered locks for the new shot
                    // count.
                    SetEvenOddBlockStates(alterations);
                }

                // Set wildcard bonus type
                TrySetWildcardSpecficColorStates(pattern, alterations, true);

                if (!runLean && ship != null)
                    ship.RecalculateTargetedBlock();

                // Notify the markers of the current segment
                if (!runLean || alterations == null)
                {
                    if (!isMatchWithPuzzleSegmentDivider && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
                    {
                        var toPull = CurrentSegment;
                        for (var i = 0; i < markers.Count; i++)
                        {
                            if (markers[i].Segment == toPull)
                            {
                                markers[i].PlayerRemovedBlock();
                            }
                        }
                    }
                }
            }

            if (!runLean)
            {
                // Set even when the shot stopped on a locked block or blocker, so the view knows
                // what was hit.
                BlockShotAtLastFrame = lastBlock;

                if (removedBlockColumnIndex != -1)
                {
                    if (lastBlock != null && ship != null)
                        ship.PulseGuide();
                }
            }

            // removedBlock is lastBlock even when nothing was removed, so callers must rely on the
            // return value to know whether a removal happened.
            removedBlock = lastBlock;
            return removedBlockColumnIndex != -1;
        }

        /// <summary>
        /// Notifies all of the pieces of the specified Actualization Type
        /// </summary>
        /// <param name="actualizationType">The actualization type to use</param>
        public void Actualize(ActualizationType actualizationType)
        {
            // Every tracked piece hears the change.
            for (int i = 0; i < this.Pieces.Count; i++)
            {
                IBoardPiece piece = this.Pieces[i];
                piece.Actualize(actualizationType);
            }

            // Countdown blockers sit in Columns before their deferred visual enters Pieces, so
            // they are told about removals directly.
            if (actualizationType == ActualizationType.AnyBlockRemoved)
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].BlockType == BlockType.FloatingBlockerCountdown)
                        {
                            Columns[i][j].Actualize(actualizationType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Notifies all pieces, specified column, with top row, of specified actualization type
        /// </summary>
        /// <param name="actualizationType">Actualization type to use</param>
        /// <param name="column">Column of pieces to notify</param>
        /// <param name="maxRow">First Row of pieces to start at</param>
        public void Actualize(ActualizationType actualizationType, int column, int maxRow)
        {
            // Reaches only pieces in that column at maxRow or below.
            foreach (var piece in this.Pieces)
            {
                if (piece.Column == column && piece.Row >= maxRow)
                {
                    piece.Actualize(actualizationType);
                }
            }
        }

        /// <summary>
        /// Recalculates the shipGuide target
        /// </summary>
        public void RecalculateShipTarget()
        {
            if (ship != null)
                ship.RecalculateTargetedBlock();
        }

        /// <summary>
        /// Gets the GuideColorMask of the ship on this board, if present.
        /// </summary>
        /// <param name="forDoubleShotSecondShotHighlight">True to get the color mask used for the double shot highlight</param>
        /// <returns>The GuideColorMask, or 255 if this board isn't the players active board</returns>
        public byte GetShipGuideColorMask(bool forDoubleShotSecondShotHighlight)
        {
            // 255 is returned when no ship is present.
            if (ship == null)
                return 255;
            if (forDoubleShotSecondShotHighlight)
                return ship.ShipGuide.DoubleShotSecondaryGuideColorMask;
            return ship.ShipGuide.GuideColorMask;
        }

        /// <summary>
        /// Fetches whether a given column has any block in it that can be smashed
        /// </summary>
        /// <returns>True for there to still be smashable blocks in the columns</returns>
        public bool HasSmashableBlockInColumns()
        {
            // Checks logical columns only, bonus blocks included, unlike
            // HasSmashableNonBonusBlockInColumns.
            for (var i = 0; i < Columns.Length; i++)
            {
                for (int j = 0; j < Columns[i].Count; j++)
                {
                    if (Columns[i][j].BlockType.IsSmashable())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds remaining puzzle segment to the lastSegment divider
        /// </summary>
        /// <param name="addWildcardBonusBlocks">True to add wildcard bonus blocks before</param>
        public void AddRemainingPuzzleSegments(ISimulation simulation, bool addWildcardBonusBlocks)
        {
            if (addWildcardBonusBlocks)
            {
                // Bonus wildcard rows are added: 2 with Sprouts, 3 otherwise. Their middle block
                // is a shot blocker under the staggered lock or while a floating blocker exists,
                // and under the staggered lock each row alternates its checkerboard by row index.
                // A shot blocker row then separates them from what follows.
                var numberOfWildcardRows = ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts) ? 2 : 3;

                var containsFloatingBlocker = false;
                for (var i = 0; i < FloatingBlockers.Length; i++)
                {
                    if (FloatingBlockers[i] != null)
                    {
                        containsFloatingBlocker = true;
                        break;
                    }
                }

                for (var i = 0; i < numberOfWildcardRows; i++)
                {
                    AddRow(
                        BlockType.Wildcard,
                        255,
                        (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock) || containsFloatingBlocker),
                        (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock)) ? i : -1,
                        RubberBandingType.None);
                }

                AddRow(
                    BlockType.ShotBlocker,
                    BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.ShotBlocker),
                    false, -1, RubberBandingType.None);

                SoundPlayer.Play(SoundEffect.BonusSegmentAdded);
            }

            var statIterations = 0;
            // Burst-infinite always adds more; burst-until-limit adds more only while
            // segmentsAdded is below ScoreToWin.
            var shouldCreateMoreSegments = (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit && segmentsAdded < settings.MatchModeSettings.MatchLimitSetting.ScoreToWin));
            // Keeps adding while the factory has pending puzzle rows, or while more segments are
            // wanted and no smashable non-bonus block remains. A segment with no regular block
            // ends the loop.
            while (boardPieceFactory.ContainsPendingPuzzleRows() || (shouldCreateMoreSegments && !HasSmashableNonBonusBlockInColumns()))
            {
                statIterations++;

                if (!AddNextPuzzleSegment(simulation, settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit))
                    break;
            }

            // More than one segment added means rows are again pending for the initial
            // configuration.
            if (statIterations > 1)
                HasPendingRowToAddForInitialConfiguration = true;
        }

        /// <summary>
        /// Determines which rows are occupied by blocks
        /// </summary>
        /// <returns>An array of length NumberOfRows, with booleans set to true where rows are occupied</returns>
        public bool[] GetOccupiedRows()
        {
            // Floating blockers and rows outside 0 to NumberOfRows - 1 are ignored.
            var rowOccupation = new bool[NumberOfRows];
            for (var i = 0; i < Columns.Length; ++i)
            {
                for (int j = 0; j < Columns[i].Count; j++)
                {
                    var block = Columns[i][j];
                    if (!block.BlockType.IsFloatingBlocker() && block.Row >= 0 && block.Row < NumberOfRows)
                        rowOccupation[block.Row] = true;
                }
            }

            return rowOccupation;
        }

        /// <summary>
        /// Reverse the board alterations that were created while running the lean algorithms that are applicable for path finding.
        /// </summary>
        /// <param name="alterations">The saved out list of all the alterations that were created.</param>
        public void ReverseBoardAlterations(PatternMatch patternMatch, List<BoardAlteration> alterations)
        {
            // Undo runs newest first because each entry's index refers to the column as it was
            // when that entry was logged. For example, a removal at index 3 followed by an append
            // is undone by dropping the append first.
            for (int i = alterations.Count - 1; i >= 0; i--)
            {
                var alteration = alterations[i];

                switch (alteration.AlterationType)
                {
                    case AlterationType.RemoveBlock:
                        // Puts a removed block back at its old index.
                        Columns[alteration.Column].Insert(alteration.Row, alteration.Block);
                        break;
                    case AlterationType.AddBlock:
                    case AlterationType.AddFloatingBlock:
                        // Both ordinary and floating-blocker additions are taken out at their
                        // recorded index.
                        Columns[alteration.Column].RemoveAt(alteration.Row);
                        break;
                    case AlterationType.ColumnFlip:
                        // The flip undoes itself: each row maps to min + max - row, so with min 2
                        // and max 5, row 3 goes to 4 and back to 3, and the list order reverses
                        // twice.
                        FlipColumn(true, alteration.Column);
                        break;
                    case AlterationType.RowShift:
                        bool instantlyAdjust = settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite ||
                            settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit ||
                            settings.MatchModeSettings.UsesSegmentsWithOddRowCount;

                        // Shifts back with the reverse flag and the same instant setting the
                        // forward shift used.
                        this.RowShiftManager.ShiftColumns(true, instantlyAdjust, true, false);
                        break;
                    case AlterationType.ToggleBlockPassThroughState:
                        alteration.Block.IsPassThrough = !alteration.Block.IsPassThrough;
                        break;
                    case AlterationType.ToggleBlockCanBeDestroyedState:
                        alteration.Block.CanBeDestroyed = !alteration.Block.CanBeDestroyed;
                        break;
                    case AlterationType.ToggleStaggeredState:
                        alteration.Block.StaggeredOffset = !alteration.Block.StaggeredOffset;
                        break;
                    case AlterationType.DecrementRow:
                        // DecrementRow had moved the block up one row, so adding 1 restores it.
                        alteration.Block.Row += 1;
                        break;
                    case AlterationType.IncrementRow:
                        // IncrementRow had moved the block down one row, so taking 1 off restores
                        // it.
                        alteration.Block.Row -= 1;  
                        break;
                    case AlterationType.DecrementCountdownBlockerNumber:
                        alteration.Block.CountdownBlockerNumber += 1;
                        break;
                    case AlterationType.IncrementNumberOfBlocksShot:
                        // Restores the shot count so modulo-based modifiers line up again.
                        numberOfBlocksShot--;
                        break;
                    case AlterationType.AddBlockToPattern:
                        patternMatch.RemoveLastBlockFromPattern();
                        break;
                    case AlterationType.PatternColorChanged:
                        // The Column slot holds the old colour as an integer, or -1 for no colour.
                        if (alteration.Column == -1)
                        {
                            patternMatch.Color = null;
                        }
                        else
                        {
                            patternMatch.Color = (BlockType)(alteration.Column);
                        }
                        break;
                    case AlterationType.RepeatedColorLockPreviousColorChanged:
                        // The Column slot carries the old lock colour.
                        previousRepeatedColorLockColor = (BlockType)(alteration.Column);
                        break;
                    case AlterationType.WildcardBlockTypeMaskChanged:
                        // The Column slot carries the old wildcard mask.
                        alteration.Block.BlockTypeCollisionMask = (byte)(alteration.Column);
                        break;
                }
            }

            // After the columns are back, blocks created during the lean pass are released.
            for (int i = alterations.Count - 1; i >= 0; i--)
            {
                var alteration = alterations[i];
                if (alteration.AlterationType == AlterationType.AddBlock && alteration.Block != null)
                {
                    alteration.Block.OnRemoved();
                }
            }

            // Emptied so the caller can reuse the list for the next trial.
            alterations.Clear();
        }

        /// <summary>
        /// Adds a new board set with the specified number of rows and columns.
        /// </summary>
        /// <param name="startingNumberOfColors">The number of colors to use when adding the board</param>
        /// <param name="startingNumberOfRows">The number of rows to use when adding the board</param>
        /// <param name="rubberBandingType">How much rubber banding to use when adding the starting board</param>
        /// <param name="puzzleSettings">Puzzle settings</param>
        /// <param name="forColumnsOnly">True to use for columns only, false to also assign rows</param>
        /// <param name="forInitialSegmentOnly">True to only add initial for first segments</param>
        public void AddNewBoardSet(int startingNumberOfColors, int startingNumberOfRows, RubberBandingType rubberBandingType, PuzzleSettings puzzleSettings, bool forColumnsOnly, bool forInitialSegmentOnly)
        {
            List<BlockType?>[] columnsOfBlockSetData;
            PuzzleData? puzzle = null;
            int[] targetedIndicies = null;
            // Puzzle mode builds from puzzle data and may get back, through ref, the column
            // indexes to pre-shoot. Other modes use a random board.
            if (IsInPuzzleMode)
            {
                puzzle = this.puzzleModeFactory.GetPuzzle(puzzleSettings, ConfigurationModifierSettings);
                columnsOfBlockSetData = boardPieceFactory.CreateStartingBoardFromPuzzleData(puzzle.Value, startingNumberOfRows, ref targetedIndicies);
            }
            else
            {
                columnsOfBlockSetData = this.boardPieceFactory.CreateStartingBoard(this.NumberOfColumns, startingNumberOfColors, startingNumberOfRows);
            }

            // The set's height is its tallest column.
            int numberOfRows = 0;
            for (int i = 0; i < columnsOfBlockSetData.Length; i++)
            {
                if (columnsOfBlockSetData[i].Count > numberOfRows)
                    numberOfRows = columnsOfBlockSetData[i].Count;
            }

            // Discards blank bottom rows
            if (!forInitialSegmentOnly)
            {
                // Outside an initial segment, the set is cut after the first row holding only
                // nulls and shot blockers, keeping that row. For example, real rows 0 to 3 and a
                // blank row 4 give 5 rows.
                for (int row = 0; row < numberOfRows; row++)
                {
                    bool rowIsEmpty = true;
                    for (int column = 0; column < columnsOfBlockSetData.Length; column++)
                    {
                        if (row < columnsOfBlockSetData[column].Count && columnsOfBlockSetData[column][row] != null &&
                            columnsOfBlockSetData[column][row].Value != BlockType.ShotBlocker)
                        {
                            rowIsEmpty = false;
                            break;
                        }
                    }

                    if (rowIsEmpty)
                    {
                        numberOfRows = row + 1;
                        break;
                    }
                }
            }

            // Both counters restart at the new set's height.
            realRowsAdded = numberOfRows;
            infinipuzzleRowsAddedSinceLastSegment = numberOfRows;

            if (puzzle != null)
            {
                var resolvedPuzzle = puzzle.Value;

                if (resolvedPuzzle.HasFloatingBlocker())
                {
                    if (forInitialSegmentOnly)
                    {
                        // Floating blockers are placed only with an initial segment. An even
                        // blocker wins over an odd one in the same column, and only even blockers
                        // enter the column's top now.
                        for (int column = 0; column < this.NumberOfColumns; column++)
                        {
                            IBlock floatingBlock = null;

                            if (puzzle.Value.FloatingBlockersEven[column])
                            {
                                floatingBlock = PoolManager.GetNewBlock(settings, this.profile.Profile, column, -1, this, ParticleContainer, BlockType.FloatingBlockerEven, false, false, true, IsThumbnail, false);
                            }
                            else
                            {
                                if (puzzle.Value.FloatingBlockersOdd[column])
                                {
                                    floatingBlock = PoolManager.GetNewBlock(settings, this.profile.Profile, column, -1, this, ParticleContainer, BlockType.FloatingBlockerOdd, false, true, true, IsThumbnail, false);
                                }
                            }

                            FloatingBlockers[column] = floatingBlock;

                            if (floatingBlock != null && floatingBlock.BlockType == BlockType.FloatingBlockerEven)
                            {
                                Columns[column].Insert(0, floatingBlock);
                            }
                        }

                        int placementOffset = (NumberOfColumns % 2);
                        if (placementOffset == 1) // Use middle
                        {
                            // Adjust for the fact that the middle floating blocker is more considered on the left
                            noRepeatedColumnBlockerRow--;
                        }
                    }
                }
            }

            // Add blocks
            var bottomRow = -1;
            // Read before inserting so the set goes above what is already in Columns.
            var topRow = GetTopRow() - 1;

            // Rows are walked from the bottom up and each is inserted at index 0, so row 0 of the
            // data ends at index 0. Rows hold data indexes until 3133 renumbers them.
            for (int row = numberOfRows - 1; row >= 0; row--)
            {
                // A row of only nulls and shot blockers creates its blocks with this flag set.
                var isNotOddAdjustingExtraRow = true;
                for (int i = 0; i < columnsOfBlockSetData.Length; i++)
                {
                    if (row < columnsOfBlockSetData[i].Count)
                    {
                        var value = columnsOfBlockSetData[i][row];
                        if (value != null && value != BlockType.ShotBlocker)
                        {
                            isNotOddAdjustingExtraRow = false;
                            break;
                        }
                    }
                }

                for (int column = 0; column < columnsOfBlockSetData.Length; column++)
                {
                    // Both stagger flags flip once per column slot, empty or not, and each block
                    // takes the value after the flip. Starting from false, column 0 gets true and
                    // column 1 gets false.
                    this.staggeredOffsetInitial = !this.staggeredOffsetInitial;
                    this.staggeredOffsetInitialForLattice = !this.staggeredOffsetInitialForLattice;
                    if (row < columnsOfBlockSetData[column].Count)
                    {
                        BlockType? value = columnsOfBlockSetData[column][row];
                        if (value != null)
                        {
                            var block = PoolManager.GetNewBlock(settings, this.profile.Profile, column, -1, this, ParticleContainer, value.Value, isNotOddAdjustingExtraRow, false, true, IsThumbnail, false);
                            block.Row = row;
                            if (row > bottomRow)
                                bottomRow = row;

                            block.StaggeredOffset = staggeredOffsetInitial;

                            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
                            {
                                // Classifies blocks against the shift row by data row, before
                                // renumbering.
                                if (row == RowShiftManager.StandardRowShiftIndex)
                                {
                                    block.RowShiftingType = RowShiftingType.RowShiftingPiece;
                                }
                                else if (row < RowShiftManager.StandardRowShiftIndex)
                                {
                                    block.RowShiftingType = RowShiftingType.AboveRowShiftingPiece;
                                }
                                else
                                {
                                    block.RowShiftingType = RowShiftingType.BelowRowShiftingPiece;
                                }
                            }

                            Columns[column].Insert(0, block);
                        }
                    }
                }
            }

            // Infinipuzzle segments continue the alternation where this set ended.
            this.staggeredOffsetForInfinipuzzleSegments = staggeredOffsetInitial;

            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
            {
                // Adjust for lock modifiers
                for (var column = 0; column < Columns.Length; column++)
                {
                    // Only the first numberOfRows entries of each column, the new set, get their
                    // lock from the stagger flag.
                    for (int row = 0; row < Math.Min(Columns[column].Count, numberOfRows); row++)
                    {
                        if (Columns[column][row].BlockType.IsSmashable())
                        {
                            Columns[column][row].CanBeDestroyed = (Columns[column][row].StaggeredOffset == staggeredOffsetInitial);

                        }
                    }
                }
            }

            // Remove the targeted blocks to prime the board
            if (targetedIndicies != null)
            {
                var patternMatchType = new PatternMatch(this, false, null, null, new RandomHelper());

                BlockType? previousVirtualBlockType = null;
                IBlock removedBlock = null;
                var diedCount = 0;

                // The pre-shot count comes from rubber banding, but in puzzle mode outside boss
                // battles it is every target when free to play and none otherwise. The count must
                // not exceed targetedIndicies.Length.
                var iterations = this.ConfigurationModifierSettings.GetNumberOfBlocksToRemoveForRubberBanding(rubberBandingType);

                if (IsInPuzzleMode && settings.MatchModeSettings.ModeType != ModeType.SpecialPortraitModeBossBattle)
                {
                    if (settings.GameServiceSettings.IsFreeToPlay)
                        iterations = targetedIndicies.Length;
                    else
                        iterations = 0;
                }

                if (iterations > 0)
                {
                    for (int i = 0; i < iterations; i++)
                    {
                        this.staggeredOffsetInitialForLattice = !this.staggeredOffsetInitialForLattice;
                        // Lean with no log, so these pre-shots permanently remove blocks and make
                        // a fresh pattern per triplet.
                        OnRemovingFromColumn(true, null, targetedIndicies[i], ref patternMatchType, ref previousVirtualBlockType, ref diedCount, null, ref removedBlock);
                        if (removedBlock != null)
                        {
                            removedBlock.OnRemoved();
                        }
                    }

                    // Remove the temporarily added countdown blocker
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.NoRepeatedColumns3))
                    {
                        // Each lean pre-shot left a countdown blocker. The first one found from
                        // the bottom of each column is removed, and the search stops at a
                        // smashable block.
                        for (var column = 0; column < Columns.Length; column++)
                        {
                            for (var row = Columns[column].Count - 1; row >= 0; row--)
                            {
                                if (Columns[column][row].BlockType == BlockType.FloatingBlockerCountdown)
                                {
                                    var countdownBlocker = Columns[column][row];
                                    Columns[column].RemoveAt(row);
                                    countdownBlocker.OnRemoved();
                                    break;
                                }

                                if (Columns[column][row].BlockType.IsSmashable())
                                    break;
                            }
                        }
                    }

                    // Repeated Color Lock
                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RepeatedColorLock))
                    {
                        // Pre-shots may have locked a colour, so the lock is cleared and the
                        // staggered locks are reapplied.
                        this.previousRepeatedColorLockColor = BlockType.ShotBlocker;
                        UnlockAllBlocks(null, BlockType.ShotBlocker);

                        // Staggered Lock
                        if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
                            SetStaggeredBlockLockStates(null);
                    }
                }
            }

            // Find the row below the lowest smashable block
            numberOfRows = 0;
            // Recomputes the height as one past the lowest smashable row in any column.
            for (var i = 0; i < Columns.Length; i++)
            {
                for (int j = Columns[i].Count - 1; j >= 0; j--)
                {
                    if (Columns[i][j].BlockType.IsSmashable())
                    {
                        numberOfRows = Math.Max(numberOfRows, Columns[i][j].Row + 1);
                        break;
                    }
                }
            }

            // For example, a lowest smashable row of 5 gives 6 and then 7; with an odd column
            // count and floating blockers it drops to 6 below.
            noRepeatedColumnBlockerRow = numberOfRows + 1;

            if (puzzle != null)
            {
                var resolvedPuzzle = puzzle.Value;

                // Handle floating blocker placement
                if (resolvedPuzzle.HasFloatingBlocker())
                {
                    if (forInitialSegmentOnly)
                    {
                        if (!forColumnsOnly)
                        {
                            for (int column = 0; column < this.NumberOfColumns; column++)
                            {
                                if (FloatingBlockers[column] != null)
                                    FloatingBlockers[column].Actualize(ActualizationType.TotalRefresh);

                                // Floating blockers, nulls included, take the first row of queue
                                // slots, one per column.
                                rowsToAdd.Enqueue(FloatingBlockers[column]);
                            }
                        }

                        int placementOffset = (NumberOfColumns % 2);
                        if (placementOffset == 1) // Use middle
                        {
                            // Adjust for the fact that the middle floating blocker is more considered on the left
                            noRepeatedColumnBlockerRow--;
                        }
                    }
                }
            }

            // Add pending blocks in
            if (!forColumnsOnly)
            {
                // Queues one slot per column per data row, bottom row first. A block with that Row
                // above the column's topmost divider is renumbered to topRow - (bottomRow - row);
                // for example, with topRow -1 and bottomRow 4, row 4 becomes -1 and row 0 becomes
                // -5.
                for (int row = bottomRow; row >= 0; row--)
                {
                    for (int column = 0; column < Columns.Length; column++)
                    {
                        // Only entries above the topmost divider, which are the new set, are
                        // renumbered and queued.
                        var topMostRightPuzzleDivider = Columns[column].Count;
                        for (int i = 0; i < Columns[column].Count; i++)
                        {
                            if (Columns[column][i].IsPuzzleSegmentDivider)
                            {
                                topMostRightPuzzleDivider = i;
                                break;
                            }
                        }

                        IBlock piece = null;
                        for (int i = topMostRightPuzzleDivider - 1; i >= 0; i--)
                        {
                            if (Columns[column][i].Row == row)
                            {
                                piece = Columns[column][i];
                                piece.Row = -1 * (bottomRow - row) + topRow;
                                piece.Actualize(ActualizationType.TotalRefresh);
                                break;
                            }
                        }
                        // Null is queued when the column has no block on that row, keeping one
                        // full row of slots.
                        rowsToAdd.Enqueue(piece);
                    }
                }
            }

            // Check to see if we need to add a wildcard block
            var wildcardCheckPattern = new PatternMatch(this, false, null, null, null);
            // Wildcard masks are set against an empty pattern, within the bottom segment for
            // initial sets and above the first divider otherwise.
            TrySetWildcardSpecficColorStates(wildcardCheckPattern, null, forInitialSegmentOnly);

            MoveFloatingBlockersUpInBoardSet();

            // With RowShift on, shifting is applied at once to every block in Columns.
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j] != null)
                            Columns[i][j].ImmediatelyApplyShifting();
                    }
                }
            }
        }

        /// <summary>
        /// Adds another bunch of bonus rows
        /// </summary>
        /// <param name="numberOfWildcardRows">Number of wildcard rows to add</param>
        /// <param name="wildcardMask">The collision mask to use for wildcards</param>
        /// <param name="numberOfMainRows">Number of rows to add</param>
        /// <param name="puzzleSettings">Puzzle settings</param>
        public void AddBonus(int numberOfWildcardRows, byte wildcardMask, int numberOfMainRows, PuzzleSettings puzzleSettings)
        {
            // Bonus wildcard rows use the given mask, then a shot blocker row separates them from
            // a new main set built with 4 colours.
            for (int i = 0; i < numberOfWildcardRows; i++)
            {
                AddRow(
                    BlockType.Wildcard,
                    wildcardMask,
                    false, -1, RubberBandingType.None);
            }

            SoundPlayer.Play(SoundEffect.BonusSegmentAdded);

            AddRow(
                BlockType.ShotBlocker,
                255,
                false, -1, RubberBandingType.None);

            AddNewBoardSet(4, numberOfMainRows, RubberBandingType.None, puzzleSettings, false, true);

            // Arcade modes emit confetti from the top row after a bonus.
            if (settings.MatchModeSettings.ModeType.IsArcade())
            {
                EmitConfettiFromTop = true;
            }
        }

        /// <summary>
        /// Adds a decoration block.  Will clear up existing or pending blocks.
        /// </summary>
        /// <param name="block">Block to add</param>
        public void AddDecorationBlock(IBlock block)
        {
            // Added straight to the board and then destroyed with true.
            AddBoardPieceImmediate(block);
            block.Destroy(true);
        }

        /// <summary>
        /// Gets whether the number of movements is under the specified value
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>True if under that value, false if over or equal to</returns>
        public bool IsNumberOfMovesUnder(int value)
        {
            return totalHorizontalMovements < value;
        }

        /// <summary>
        /// Calculates the Y offset for a block based on its column
        /// </summary>
        /// <param name="block">Block to consider</param>
        /// <returns>The y offset</returns>
        public float GetYOffsetFor(IBlock block)
        {
            // startingRow is the row of the last divider in the ship's column, or -1 with no ship
            // or no divider.
            int startingRow = -1;
            int startingIndex = -1;
            if (ship != null)
            {
                GetLowestRowAfterDivider(ship.Column, out startingRow, out startingIndex);
            }

            // Blocks in the lifted column at or below that row rise with the sprout; dividers and
            // column -1 do not. Floating blockers always sit half a row lower.
            float yOffset = globalYOffset;
            if (block.Column >= 0 && block.Row >= startingRow && !block.IsPuzzleSegmentDivider)
                yOffset += blockYOffsets[block.Column];

            if (block.BlockType.IsFloatingBlocker())
                yOffset += 0.5f;

            return yOffset;
        }

        /// <summary>
        /// Fetches whether a given column has any block in it that can be smashed and does not contain the bonus texture
        /// </summary>
        /// <returns>True for there to still be smashable blocks in the columns</returns>
        private bool HasSmashableNonBonusBlockInColumns()
        {
            for (var i = 0; i < Columns.Length; i++)
            {
                for (int j = 0; j < Columns[i].Count; j++)
                {
                    // Bonus blocks don't count, so bonus-only boards can bring the next segment
                    // in.
                    if (Columns[i][j].BlockType.IsSmashable() && !Columns[i][j].IsBonusBlock)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries to update the puzzle id
        /// </summary>
        void TryUpdatePuzzleIdOnReset()
        {
            // Only modes that take a new puzzle ID on clear reset difficulty, reset the
            // twelve-segment modifier to segment 0, and randomise boss-battle modifiers before
            // picking the next ID.
            if (settings.MatchModeSettings.GetNewPuzzleIDWhenBoardCleared)
            {
                settings.PuzzleSettings.ResetPuzzleDifficulty();

                if (settings.PuzzleSettings.SelectedWorld != null && settings.PuzzleSettings.SelectedLevelIndex < settings.PuzzleSettings.SelectedWorld.Levels.Length &&
                            settings.PuzzleSettings.SelectedWorld.Levels[settings.PuzzleSettings.SelectedLevelIndex].LevelType == LevelType.InfinipuzzleTwelveSegments)
                {
                    // Updating 12 piece Infinipuzzle
                    UpdateConfigurationModifierForTwelvePieceInfinipuzzleSegment(ConfigurationModifierSettings, 0);
                }

                RandomHelper helper = new RandomHelper();
                if (!settings.GameServiceSettings.Level30IsPuzzleRace && settings.PuzzleSettings.IsBossBattle)
                {
                    ConfigurationModifierSettings.UpdateToRandom(helper);
                }

                settings.PuzzleSettings.PuzzleId = puzzleModeFactory.GetNextPuzzleID(helper, settings.PuzzleSettings,
                    ConfigurationModifierSettings);
            }
        }

        /// <summary>
        /// Fetches whether the board contains a puzzle divider
        /// </summary>
        /// <returns>True if a puzzle divider exists</returns>
        private bool ContainsPuzzleSegmentDivider()
        {
            // Only column 0 is checked.
            for (var i = 0; i < Columns[0].Count; i++)
            {
                if (Columns[0][i].IsPuzzleSegmentDivider)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the bottom block up one row in the swap column.
        /// </summary>
        /// <param name="runLean">True to run it lightly, false otherwise.</param>
        /// <param name="destroyedBlock">Block that was last destroyed</param>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void MoveBottomBlockUpOneRowForSecondShotPassThrough(bool runLean, IBlock destroyedBlock, List<BoardAlteration> alterations)
        {
            // Without RowShift the move always happens, limited to row 1000 or above in number.
            bool performBottomRowCheck = true;

            int maxRowForBlockMoveDownCheck = 1000;
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
            {
                // Above the shift row, the move is limited to rows above StandardRowShiftIndex.
                // For example, index 6 with the destroyed block on row 4 limits it to row 5.
                if (destroyedBlock.Row < RowShiftManager.StandardRowShiftIndex)
                {
                    maxRowForBlockMoveDownCheck = RowShiftManager.StandardRowShiftIndex - 1;
                }

                // Check for column bottom left
                for (int i = Columns[destroyedBlock.Column].Count - 1; i >= 0; i--)
                {
                    // The lowest non-floating block within the limit decides. The move goes ahead
                    // only when that block is off the shift row and the row below it and lies at
                    // or below the destroyed block's row.
                    if (!Columns[destroyedBlock.Column][i].BlockType.IsFloatingBlocker() &&
                        Columns[destroyedBlock.Column][i].Row <= maxRowForBlockMoveDownCheck)
                    {
                        if (Columns[destroyedBlock.Column][i].Row != RowShiftManager.StandardRowShiftIndex &&
                            Columns[destroyedBlock.Column][i].Row != RowShiftManager.StandardRowShiftIndex + 1 &&
                            Columns[destroyedBlock.Column][i].Row >= destroyedBlock.Row)
                        {
                            break;
                        }

                        performBottomRowCheck = false;
                        break;
                    }
                }
            }

            if (performBottomRowCheck)
                MoveBottomBlockUpOneRow(runLean, destroyedBlock.Column, maxRowForBlockMoveDownCheck, alterations);
        }

        /// <summary>
        /// Adds a board piece to the list of boardpieces and newboardpieces immediately
        /// </summary>
        /// <param name="boardPiece">BoardPiece to add immediately</param>
        void AddBoardPieceImmediate(IBoardPiece boardPiece)
        {
            // Also queues the piece for PopNewBoardPiecesAdded so a view can pick it up.
            boardPieces.Add(boardPiece);
            newBoardPieces.Enqueue(boardPiece);
        }

        /// <summary>
        /// Sets the second shot pass through states
        /// </summary>
        /// <param name="runLean">True to run light.  False otherwise.</param>
        /// <param name="destroyedBlock">Destroyed block</param>
        /// <param name="isOnSecondShot">True if on second shot.  False otherwise.</param>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void SetSecondShotPassThroughStates(bool runLean, IBlock destroyedBlock, bool isOnSecondShot, List<BoardAlteration> alterations)
        {
            // The second shot of a triplet makes the lowest blocks pass-through; any other shot
            // makes them solid again.
            if (isOnSecondShot)
            {
                SetBottomBlocksToPassThrough(alterations);
            }
            else
            {
                SetNoBlocksToPassThrough(alterations);
            }
        }

        /// <summary>
        /// Sets the bottom blocks to pass through
        /// </summary>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void SetBottomBlocksToPassThrough(List<BoardAlteration> alterations)
        {
            // Make the bottom blocks pass through
            for (int i = 0; i < Columns.Length; i++)
            {
                // Per column, the lowest non-floating entry becomes pass-through unless it is a
                // divider. Only blocks not already pass-through are logged.
                for (int j = Columns[i].Count - 1; j >= 0; j--)
                {
                    if (Columns[i][j].BlockType.IsFloatingBlocker())
                        continue;

                    if (Columns[i][j].IsPuzzleSegmentDivider)
                    {
                        break;
                    }

                    if (alterations != null)
                    {
                        if (!Columns[i][j].IsPassThrough)
                            alterations.Add(new BoardAlteration(AlterationType.ToggleBlockPassThroughState, i, j, Columns[i][j]));
                    }
                    Columns[i][j].IsPassThrough = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets no blocks to pass through
        /// </summary>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void SetNoBlocksToPassThrough(List<BoardAlteration> alterations)
        {
            // Make all blocks not pass through
            for (int i = 0; i < Columns.Length; i++)
            {
                // Every smashable block and shot blocker becomes solid; only changed ones are
                // logged.
                for (int j = 0; j < Columns[i].Count; j++)
                {
                    if (Columns[i][j].BlockType.IsSmashable() || Columns[i][j].BlockType == BlockType.ShotBlocker)
                    {
                        if (alterations != null)
                        {
                            if (Columns[i][j].IsPassThrough)
                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockPassThroughState, i, j, Columns[i][j]));
                        }
                        Columns[i][j].IsPassThrough = false;
                    }
                }
            }
        }

        /// <summary>
        /// Moves a bottom block up one row in column.
        /// </summary>
        /// <param name="runLean">True to run light.  False otherwise.</param>
        /// <param name="column">Column index to move up bottom block</param>
        /// <param name="maxRowForBlockMoveDownCheck">Max row that can be considered for block move down check</param>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void MoveBottomBlockUpOneRow(bool runLean, int column, int maxRowForBlockMoveDownCheck, List<BoardAlteration> alterations)
        {
            // Move the bottom block one row up
            for (int i = Columns[column].Count - 1; i >= 0; i--)
            {
                if (Columns[column][i].BlockType.IsFloatingBlocker())
                    continue;

                if (Columns[column][i].Row <= maxRowForBlockMoveDownCheck)
                {
                    Columns[column][i].Row -= 1;
                    if (!runLean && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                        Columns[column][i].Bounce();

                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.DecrementRow, column, i, Columns[column][i]));
                    }

                    if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
                    {
                        Columns[column][i].StaggeredOffset = !Columns[column][i].StaggeredOffset;

                        if (alterations != null)
                        {
                            alterations.Add(new BoardAlteration(AlterationType.ToggleStaggeredState, column, i, Columns[column][i]));
                        }
                    }

                    // Lean passes skip flagging the view to reposition it.
                    if (runLean)
                    {
                        break;
                    }
                    Columns[column][i].ActualizeRowPositionWhenAboveBlockRemoved = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Adds sprout in the location of removed block.
        /// </summary>
        /// <param name="runLean">True to run light.  False otherwise.</param>
        /// <param name="column">Column to find the sprout at</param>
        /// <param name="removedBlock">Block that was removed and will serve as the makings of the sprout</param>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void AddSprout(bool runLean, int column, IBlock removedBlock, List<BoardAlteration> alterations)
        {
            int startingRow;
            int startingIndex;
            // The sprout goes just below the column's last divider, or at the top when there is
            // none.
            GetLowestRowAfterDivider(column, out startingRow, out startingIndex);

            IBlock pooledBlock;
            if (!runLean)
            {
                // Full play reuses the peek sprout if one is showing and marks it sprung, so
                // Update keeps it while the column lowers.
                pooledBlock = sproutedBlocks[column];
                if (pooledBlock == null)
                {
                    pooledBlock = PoolManager.GetNewBlock(settings, this.profile.Profile, column, startingRow, this, ParticleContainer, removedBlock.BlockType, removedBlock.BlockType == BlockType.ShotBlocker, false, IsInPuzzleMode, IsThumbnail, removedBlock.IsBonusBlock);
                    pooledBlock.IsSproutPeek = true;
                    pooledBlock.StartingYRotation = removedBlock.StartingYRotation;
                    pooledBlock.YRotation = removedBlock.StartingYRotation;
                }
                sproutedBlocks[column] = null;

                pooledBlock.IsSproutSprung = true;
            }
            else
            {
                pooledBlock = PoolManager.GetNewBlock(settings, this.profile.Profile, column, startingRow, this, ParticleContainer, removedBlock.BlockType, removedBlock.BlockType == BlockType.ShotBlocker, false, IsInPuzzleMode, IsThumbnail, removedBlock.IsBonusBlock);
            }

            // Full play defers the sprout's visual until the shot block is removed.
            if (!runLean)
                boardPiecesToAddWhenASpecificBlockHasBeenShot.Add(new BoardPieceIDPair(removedBlock.Id, pooledBlock));

            // For example, with a divider at index 2 on row 3, the sprout goes to index 3 on row
            // 4, and each non-floating entry below it moves down one row.
            Columns[column].Insert(startingIndex + 1, pooledBlock);

            if (alterations != null)
            {
                alterations.Add(new BoardAlteration(AlterationType.AddBlock, column, startingIndex + 1, pooledBlock));
                alterations.Add(new BoardAlteration(AlterationType.IncrementRow, column, startingIndex + 1, pooledBlock));
            }

            pooledBlock.Row += 1;
            if (!runLean)
                pooledBlock.OnModifierSwitchingRows(startingRow, Columns[pooledBlock.Column].Count, false);

            for (int i = startingIndex + 2; i < Columns[column].Count; i++)
            {
                if (Columns[column][i].BlockType.IsFloatingBlocker())
                    continue;

                Columns[column][i].Row += 1;

                if (alterations != null)
                {
                    alterations.Add(new BoardAlteration(AlterationType.IncrementRow, column, i, Columns[column][i]));
                }

                if (!runLean)
                    Columns[column][i].OnModifierSwitchingRows(Columns[column][i].Row - 1, Columns[column].Count, false);
            }

            // The column's lift is dropped because the sprout is now part of the column.
            if (!runLean)
                blockYOffsets[pooledBlock.Column] = 0;

            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
            {
                // Under the staggered lock, the sprout's offset becomes true when shots, plus 1 if
                // the removed block wasn't offset, plus column is even. Every entry from index 1
                // down then flips, since the rows below moved by one.
                if ((numberOfBlocksShot + (removedBlock.StaggeredOffset ? 0 : 1) + pooledBlock.Column) % 2 == 0)
                {
                    pooledBlock.StaggeredOffset = true;
                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.ToggleStaggeredState, column, 0, pooledBlock));
                    }
                }

                for (int i = 1; i < Columns[column].Count; i++)
                {
                    Columns[column][i].StaggeredOffset = !Columns[column][i].StaggeredOffset;
                    if (alterations != null)
                    {
                        alterations.Add(new BoardAlteration(AlterationType.ToggleStaggeredState, column, i, Columns[column][i]));
                    }
                }
            }
        }

        /// <summary>
        /// Gets lowest row after the divider in column.
        /// </summary>
        /// <param name="column">Column to check</param>
        /// <param name="startingRow">Lowest row found</param>
        /// <param name="startingRowIndex">Index of lowest row found</param>
        void GetLowestRowAfterDivider(int column, out int startingRow, out int startingRowIndex)
        {
            // Keeps the greatest index holding a divider and its Row; both stay -1 when the column
            // has none.
            startingRow = -1;
            startingRowIndex = -1;
            for (var i = 0; i < Columns[column].Count; i++)
            {
                if (i > startingRowIndex && Columns[column][i].IsPuzzleSegmentDivider)
                {
                    startingRow = Columns[column][i].Row;
                    startingRowIndex = i;
                }
            }
        }

        /// <summary>
        /// Unlocks all blocks
        /// </summary>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        /// <param name="blockTypeToNotUnlock">Block type that is the same as the most recently completed triplet, to prevent from unlocking</param>
        void UnlockAllBlocks(List<BoardAlteration> alterations, BlockType blockTypeToNotUnlock)
        {
            // Unlocks every smashable block except those of the given type; ShotBlocker matches no
            // smashable type, so it unlocks all. With a log, only blocks that were locked are
            // recorded.
            if (alterations == null)
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].BlockType.IsSmashable() && Columns[i][j].BlockType != blockTypeToNotUnlock)
                        {
                            Columns[i][j].CanBeDestroyed = true;
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].BlockType.IsSmashable() && Columns[i][j].BlockType != blockTypeToNotUnlock)
                        {
                            if (!Columns[i][j].CanBeDestroyed)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockCanBeDestroyedState, i, j, Columns[i][j]));
                            }
                            Columns[i][j].CanBeDestroyed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets staggered Block Lock states
        /// </summary>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void SetStaggeredBlockLockStates(List<BoardAlteration> alterations)
        {
            // Only locks, never unlocks: a block stays open when its offset equals ((shots +
            // offset) odd). For example, 3 shots and offset 0 keep only true-offset blocks open.
            if (alterations == null)
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].BlockType.IsSmashable() && Columns[i][j].BlockType != previousRepeatedColorLockColor)
                        {
                            Columns[i][j].CanBeDestroyed &= (Columns[i][j].StaggeredOffset == (((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 1));
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (var j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].BlockType.IsSmashable() && Columns[i][j].BlockType != previousRepeatedColorLockColor)
                        {
                            var toState = Columns[i][j].CanBeDestroyed && (Columns[i][j].StaggeredOffset == (((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 1));
                            if (Columns[i][j].CanBeDestroyed != toState)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockCanBeDestroyedState, i, j, Columns[i][j]));
                                Columns[i][j].CanBeDestroyed = toState;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates rowTimer state.  Adds a row whenever the timer runs out, or every pending row when the initial board is added immediately.
        /// </summary>
        /// <param name="simulation">Simulation that is using the board</param>
        /// <param name="elapsedTime">Update time</param>
        private void UpdateRowTimer(ISimulation simulation, float elapsedTime)
        {
            // Normally at most one row is added per Update, when the timer runs out. While the
            // initial board is being added immediately, every queued row goes in within the same
            // call.
            while (rowsToAdd.Count > 0)
            {
                this.rowTimer -= elapsedTime;

                if (rowTimer > 0 && !addInitialBoardImmediately)
                {
                    break;
                }

                AddRowInternal(simulation);

                if (!addInitialBoardImmediately)
                    return;
            }
        }

        /// <summary>
        /// Removes pending pieces from the board
        /// </summary>
        private void RemovePendingPieces()
        {
            // Sorted by Id so removals and events run in a fixed order; toSign records that
            // anything was removed.
            bool toSign = false;
            this.boardPiecesToRemove.Sort(BlockComparer);

            for (int i = 0; i < this.boardPiecesToRemove.Count; i++)
            {
                toSign = true;
                IBoardPiece piece = this.boardPiecesToRemove[i];
                this.boardPieces.Remove(piece);

                IMissile missile = piece as IMissile;
                if (missile != null)
                {
                    // Missile counts and MissileRemoved fire here, when the removal actually
                    // happens.
                    this.numberOfActiveMissiles--;
                    if (MissileRemoved != null)
                        this.MissileRemoved(this, new MissileRemovedEventArgs(missile));
                }

                if (piece.PieceType == PieceType.Block)
                {
                    isAlmostFull = null;
                    IBlock block = piece as IBlock;
                    // Removing a blocker can change what the ship aims at.
                    if (block.BlockType.IsBlocker() && ship != null)
                        ship.RecalculateTargetedBlock();
                }

                piece.OnRemoved();
            }

            this.boardPiecesToRemove.Clear();

            if (toSign)
            {
                // When nothing pushable and live remains besides blockers, the row timer is zeroed
                // so the next queued row comes in on the next timed update.
                var anyNonBlockerItemsPresent = false;
                foreach (IBoardPiece piece in boardPieces)
                {
                    if (piece.IsActive && piece.IsAlive && piece.CanPushDown)
                    {
                        if (piece.PieceType != PieceType.Block || !((piece as IBlock).BlockType.IsBlocker()))
                        {
                            anyNonBlockerItemsPresent = true;
                            break;
                        }
                    }
                }

                if (!anyNonBlockerItemsPresent)
                {
                    rowTimer = 0;
                }
            }
        }

        /// <summary>
        /// Removes pieces that are no longer alive
        /// </summary>
        private void RemoveZombiePieces()
        {
            // Dead pieces leave the list; the i-- keeps the index in place after a removal.
            for (var i = 0; i < this.Pieces.Count; i++)
            {
                if (!this.Pieces[i].IsAlive)
                {
                    this.Pieces.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Flips a column
        /// </summary>
        /// <param name="runLean">True to run light, false otherwise.</param>
        /// <param name="columnToFlip">Column to flip</param>
        private void FlipColumn(bool runLean, int columnToFlip)
        {
            if (!runLean)
            {
                SoundPlayer.Play(SoundEffect.ColumnFlipped);
            }

            // Only a section below the last divider with more than one entry flips, and not when
            // the bottom entry is itself a divider.
            if (Columns[columnToFlip].Count > 1 && !Columns[columnToFlip][Columns[columnToFlip].Count - 1].IsPuzzleSegmentDivider)
            {
                // Get the starting row
                int startingRow = 0;
                int minRow = 100;
                // Finds the section start, the index after the last divider, and the smallest Row
                // in it; 100 only seeds the minimum.
                for (int i = Columns[columnToFlip].Count - 1; i >= 0; i--)
                {
                    if (Columns[columnToFlip][i].IsPuzzleSegmentDivider)
                    {
                        startingRow = i + 1;
                        break;
                    }

                    if (Columns[columnToFlip][i].Row < minRow)
                        minRow = Columns[columnToFlip][i].Row;
                }

                int maxRow = minRow;
                for (int i = startingRow; i < Columns[columnToFlip].Count; i++)
                {
                    if (Columns[columnToFlip][i].Row > maxRow)
                        maxRow = Columns[columnToFlip][i].Row;
                }

                // Needs at least two entries in the section.
                if (startingRow < Columns[columnToFlip].Count - 1)
                {
                    int doubleMinRow = maxRow - minRow;
                    for (int i = startingRow; i < Columns[columnToFlip].Count; i++)
                    {
                        IBlock block = Columns[columnToFlip][i];
                        // Floating and countdown blockers keep their rows.
                        if (block.IsActive && block.IsAlive && !block.BlockType.IsFloatingBlocker() && block.BlockType != BlockType.FloatingBlockerCountdown)
                        {
                            var previousRow = block.Row;
                            // Mirrors each row inside the section's range: row becomes min + max -
                            // row. With rows 2 to 5, row 2 becomes 5 and row 3 becomes 4.
                            block.Row = (doubleMinRow - block.Row) + (2 * minRow);

                            // A change of row parity flips the stagger so the staggered lock
                            // follows the block.
                            if (previousRow % 2 != block.Row % 2)
                            {
                                block.StaggeredOffset = !block.StaggeredOffset;
                            }
         
                            if (!runLean)
                            {
                                block.ActualizeRowPositionWhenTripletRemoved = true;
                                block.OnModifierSwitchingRows(previousRow, Columns[block.Column].Count, true);
                            }
                        }
                    }

                    // Then the list order of the section is reversed: with a start of 2 and 6
                    // entries, index 2 swaps with 5 and 3 swaps with 4.
                    doubleMinRow = Columns[columnToFlip].Count - 1 - startingRow;
                    for (int i = startingRow; i < Columns[columnToFlip].Count; i++)
                    {
                        var bottomIndex = (doubleMinRow - i) + (2 * startingRow);
                        if (i < bottomIndex)
                        {
                            var temp = Columns[columnToFlip][i];
                            Columns[columnToFlip][i] = Columns[columnToFlip][bottomIndex];
                            Columns[columnToFlip][bottomIndex] = temp;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds any pending pieces
        /// </summary>
        private void AddPendingPieces()
        {
            // Takes pieces from the end, so they go in in reverse order of Add.
            bool needsToRecalculateTarget = false;
            while (this.boardPiecesToAdd.Count > 0)
            {
                IBoardPiece addedPiece = this.boardPiecesToAdd[this.boardPiecesToAdd.Count - 1];
                this.boardPiecesToAdd.RemoveAt(this.boardPiecesToAdd.Count - 1);
                // A piece showing as its column's peek sprout is skipped, and so is a peek sprout
                // already in boardPieces. Column -1 marks virtual pieces, which have no sprout
                // slot.
                if (addedPiece.Column < 0 || sproutedBlocks[addedPiece.Column] != addedPiece)
                {
                    var skipAdd = false;

                    if (addedPiece.PieceType == PieceType.Block && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts) && ((IBlock)addedPiece).IsSproutPeek)
                    {
                        for (var i = 0; i < boardPieces.Count; ++i)
                        {
                            if (boardPieces[i] == addedPiece)
                            {
                                skipAdd = true;
                                break;
                            }
                        }
                    }

                    if (!skipAdd)
                    {
                        AddBoardPieceImmediate(addedPiece);
                    }
                }

                // Adding into the ship's column means the target is recalculated once after the
                // loop.
                if (ship != null && addedPiece.Column == ship.Column)
                    needsToRecalculateTarget = true;

                addedPiece.Actualize(ActualizationType.SelfBlockAdded);

                // Only pieces in that column at row 0 or below hear the block-added notice.
                if (addedPiece.PieceType == PieceType.Block)
                    this.Actualize(ActualizationType.AnyBlockAdded, addedPiece.Column, 0);
            }

            if (needsToRecalculateTarget && ship != null)
            {
                ship.RecalculateTargetedBlock();
            }
        }

        /// <summary>
        /// Adds another row of Blocks to the bottom of the board
        /// </summary>
        private void AddRowInternal(ISimulation simulation)
        {
            float verticalStartingPosition = 0;
            int currentRow = 0;
            bool addedRemainingPuzzleDivider = false;

            var hasRowShift = false;

            // Takes up to one row's worth of slots from the queue; null slots add nothing.
            for (var i = 0; i < this.NumberOfColumns; i++)
            {
                if (this.rowsToAdd.Count > 0)
                {
                    var addedPiece = this.rowsToAdd.Dequeue();
                    if (addedPiece != null)
                    {
                        this.boardPiecesToAdd.Add(addedPiece);

                        if (addedPiece.PieceType == PieceType.Block)
                        {
                            var addedBlock = (IBlock)addedPiece;
                            // A divider row sets the marker position and counts toward
                            // dividerRowsAdded.
                            if (addedBlock.IsPuzzleSegmentDivider)
                            {
                                verticalStartingPosition = addedBlock.Y;
                                currentRow = addedBlock.Row;
                                addedRemainingPuzzleDivider = true;
                            }

                            if (addedBlock.RowShiftingType == RowShiftingType.RowShiftingPiece)
                            {
                                hasRowShift = true;
                            }
                        }
                    }
                }
            }

            // The last queued row ends the initial configuration and immediate adding.
            if (this.rowsToAdd.Count == 0)
            {
                this.HasPendingRowToAddForInitialConfiguration = false;
                addInitialBoardImmediately = false;
            }
            else // Update row for next added piece
            {
                // Queued blocks above row -1 move down one, so the next row to appear reaches -1.
                // For example, a block queued at -3 becomes -2.
                var rowToCheck = rowsToAdd.ToArray();
                foreach (var i in rowToCheck)
                {
                    if (i != null && i.PieceType == PieceType.Block && i.Row < -1)
                    {
                        i.Row += 1;
                    }
                }
                if (currentRow < -1)
                    currentRow++;
            }

            // Showing guide when there are no more rows left to add
            if (this.HasPendingRowToAddForInitialConfiguration == false && this.ship != null &&
                this.ship.ShipGuide.ShowGuide == false && this.timeToShowGuide <= 0)
            {
                this.timeToShowGuide = 0.2f;
            }

            // Lifts everything by one row so Update can animate the drop back.
            this.globalYOffset -= 1f;

            // A row holding row-shifting pieces adds an unnumbered marker tagged with the current
            // divider count, with no bar drawn.
            if (hasRowShift)
            {
                // Adding an empty marker to represent the row shifting update, but not display bar
                var rowShiftMarker = new RowMarker(settings.BlockSettings, 0, -1, -1, NumberOfColumns > 5, this, false, SoundPlayer);
                rowShiftMarker.IsRowShift = true;
                rowShiftMarker.Segment = dividerRowsAdded;
                rowShiftMarker.Opacity = 1.0f;

                markers.Add(rowShiftMarker);
                markersToAdd.Add(rowShiftMarker);
            }

            this.isAlmostFull = null;
            int maxRow = PushPiecesDown();

            // The timer restarts at the configured interval for the next row.
            this.rowTimer = this.settings.BoardSettings.TimeToAddRow;

            // The event reports whether any piece reached the last row.
            if (RowAdded != null)
                this.RowAdded(this, new RowAddedEventArgs(maxRow >= this.NumberOfRows - 1));

            this.rowsAddedInternally++;
            if (addedRemainingPuzzleDivider)
            {
                this.dividerRowsAdded++;
            }

            if (settings.MatchModeSettings.ShowMarkerAfterInterval)
            {
                // Interval markers appear every 10 rows and show rows × columns; for example, 20
                // rows of 6 columns show 120.
                if (this.rowsAddedInternally % 10 == 0)
                {
                    var marker = new RowMarker(this.settings.BlockSettings, this.rowsAddedInternally * this.NumberOfColumns, -1, -1, this.NumberOfColumns > 5, this, false, this.SoundPlayer);
                    this.markers.Add(marker);
                    this.markersToAdd.Add(marker);
                }
            }
            else if (settings.MatchModeSettings.ShowMarkerBeforeSegments)
            {
                if (settings.MatchModeSettings.MatchLimitSetting.ScoreToWin == 0 ||
                    segmentsAdded < settings.MatchModeSettings.MatchLimitSetting.ScoreToWin)
                {
                    // With segment markers, the first added row gets marker 1, one row below the
                    // divider row it came with.
                    if (this.rowsAddedInternally == 1)
                    {
                        ++currentRow;
                        var marker = new RowMarker(this.settings.BlockSettings, 1, currentRow, verticalStartingPosition, this.NumberOfColumns > 5, this, true, this.SoundPlayer);
                        this.markers.Add(marker);
                        this.markersToAdd.Add(marker);
                    }
                }
            }

            this.Actualize(ActualizationType.AnyBlockAdded);
        }

        /// <summary>
        /// Pushes pieces down one row.  Should be called after removing any pieces.
        /// </summary>
        /// <returns>Max row</returns>
        int PushPiecesDown()
        {
            // Pending, live and deferred pieces and all markers move down together, so deferred
            // sprouts and countdown blockers still line up when released. The largest resulting
            // row is returned.
            int maxRow = 0;
            foreach (IBoardPiece piece in this.boardPiecesToAdd)
            {
                PushPieceDown(piece, ref maxRow);
            }

            foreach (IBoardPiece piece in this.boardPieces)
            {
                PushPieceDown(piece, ref maxRow);
            }

            foreach (RowMarker marker in this.markers)
            {
                marker.Row += 1;
            }

            foreach (BoardPieceIDPair pair in boardPiecesToAddWhenASpecificBlockHasBeenShot)
            {
                PushPieceDown(pair.BoardPiece, ref maxRow);
            }

            return maxRow;
        }

        /// <summary>
        /// Pushes a specific piece down one row.
        /// </summary>
        /// <param name="piece">Piece to potentially push down</param>
        /// <param name="maxRow">Out max row that got found</param>
        private void PushPieceDown(IBoardPiece piece, ref int maxRow)
        {
            if (piece.CanPushDown && piece.IsActive)
            {
                IBlock blockPiece = piece as IBlock;
                // A floating blocker on row 12 or lower stays put while its column holds 13
                // entries or fewer.
                if (blockPiece != null && blockPiece.BlockType.IsFloatingBlocker() && piece.Row >= 12)
                {
                    // Don't push the floating blockers if it's close to the other rows
                    if (Columns[piece.Column].Count <= 13)
                        return;
                }

                if (blockPiece != null)
                    blockPiece.MoveDown();

                // Only active, pushable pieces move; the largest new Row is tracked for RowAdded.
                piece.Row += 1;

                maxRow = Math.Max(maxRow, piece.Row);
            }
        }

        /// <summary>
        /// Sets the even and odd locks on the floating blocker states
        /// </summary>
        /// <param name="alterations">Alterations to make, or null if we don't need any</param>
        void SetEvenOddBlockStates(List<BoardAlteration> alterations)
        {
            // Even floating blocker states
            for (var i = 0; i < FloatingBlockers.Length; i++)
            {
                if (FloatingBlockers[i] != null)
                {
                    if (FloatingBlockers[i].BlockType == BlockType.FloatingBlockerEven)
                    {
                        // Even blockers pass through when (shots + offset) is odd, and odd
                        // blockers when it is even. With 4 shots and offset 0, the even blocker is
                        // solid and the odd one pass-through.
                        var toState = !(((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 0);
                        if (FloatingBlockers[i].IsPassThrough != toState)
                        {
                            FloatingBlockers[i].IsPassThrough = toState;
                            if (alterations != null)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockPassThroughState, i, -1, FloatingBlockers[i]));
                            }
                        }
                    }
                    else if (FloatingBlockers[i].BlockType == BlockType.FloatingBlockerOdd)
                    {
                        var toState = ((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 0;
                        if (FloatingBlockers[i].IsPassThrough != toState)
                        {
                            FloatingBlockers[i].IsPassThrough = toState;
                            if (alterations != null)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.ToggleBlockPassThroughState, i, -1, FloatingBlockers[i]));
                            }
                        }
                    }
                }
            }

            // Staggered Lock States
            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
            {
                // Sets staggered locks outright, so it can also unlock: a block is open when its
                // offset equals ((shots + offset) even) == staggeredOffsetInitial. Blocks of the
                // repeated-lock colour are left alone.
                if (alterations == null)
                {
                    for (var j = 0; j < Columns.Length; j++)
                    {
                        for (var k = 0; k < Columns[j].Count; k++)
                        {
                            if (Columns[j][k].PieceType == PieceType.Block && Columns[j][k].BlockType.IsSmashable() && Columns[j][k].BlockType != previousRepeatedColorLockColor)
                            {
                                Columns[j][k].CanBeDestroyed = (Columns[j][k].StaggeredOffset == ((((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 0) == staggeredOffsetInitial));
                            }
                        }
                    }
                }
                else
                {
                    for (var j = 0; j < Columns.Length; j++)
                    {
                        for (var k = 0; k < Columns[j].Count; k++)
                        {
                            if (Columns[j][k].PieceType == PieceType.Block && Columns[j][k].BlockType.IsSmashable() && Columns[j][k].BlockType != previousRepeatedColorLockColor)
                            {
                                var toState = (Columns[j][k].StaggeredOffset == ((((numberOfBlocksShot + oddRowCountSegmentBlockShotOffset) % 2) == 0) == staggeredOffsetInitial));
                                if (toState != Columns[j][k].CanBeDestroyed)
                                {
                                    Columns[j][k].CanBeDestroyed = toState;
                                    alterations.Add(new BoardAlteration(AlterationType.ToggleBlockCanBeDestroyedState, j, k, Columns[j][k]));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether a board piece should be added from the pending queue to the
        /// queue of board pieces afterwards.
        /// </summary>
        /// <param name="boardPiece">Board piece that is in the pending queue</param>
        /// <returns>True if board piece should be added, false otherwise</returns>
        private bool ShouldBoardPieceBeAddedFromPendingToQueued(IBoardPiece boardPiece)
        {
            // Non-blocks are always released; a countdown blocker that already reached 0 is not.
            if (boardPiece.PieceType != PieceType.Block)
                return true;

            var block = boardPiece as IBlock;
            if (block.BlockType == BlockType.FloatingBlockerCountdown && block.CountdownBlockerNumber <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Fetches the neighbor counts for all shot blockers
        /// </summary>
        void SetShotBlockerHorzontalNeighborCounts()
        {
            // Each shot blocker learns how many other columns hold a non-blocker on its row.
            for (int i = 0; i < Columns.Length; i++)
            {
                for (int j = 0; j < Columns[i].Count; j++)
                {
                    if (Columns[i][j].BlockType == BlockType.ShotBlocker)
                    {
                        Columns[i][j].NumberOfOtherBlocksInRowForShotBlocker = GetCountOfOtherNonShotBlockerBlocksInRow(Columns[i][j]);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the number of other non shot blocker types in the same row that is not in the same column as block.
        /// </summary>
        /// <param name="block">Block of shot blocker type</param>
        /// <returns>Number of other blocks in row</returns>
        int GetCountOfOtherNonShotBlockerBlocksInRow(IBlock block)
        {
            // Counts columns, not blocks, so at most NumberOfColumns - 1.
            int count = 0;
            for (int i = 0; i < Columns.Length; i++)
            {
                if (block.Column != i)
                {
                    for (int j = 0; j < Columns[i].Count; j++)
                    {
                        if (Columns[i][j].Row == block.Row && !Columns[i][j].BlockType.IsBlocker())
                        {
                            count++;
                            break;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Searches for blocks
        /// </summary>
        /// <param name="blockType">Block type to search for</param>
        /// <param name="specificColumn">Specific column to check first</param>
        /// <param name="patternMatch">Pattern to check for completion</param>
        /// <param name="blocksToRemove">Number of blocks to search for</param>
        /// <param name="recursiveDepth">Iteration number for the search (for doubleshot tracking)</param>
        /// <param name="isDoubleShotSecondShot">True if second shot because of doubleshot tracking, false otherwise</param>
        /// <returns>True if can find</returns>
        private bool RecursiveSearchForBlocks(BlockType blockType, int specificColumn, PatternMatch patternMatch, int blocksToRemove, int recursiveDepth, bool isDoubleShotSecondShot)
        {
            // One alteration log serves this level. For each allowed column, the lowest
            // non-pass-through block is tried; if that block is locked, the column is skipped.
            var lightListOfAlterations = new List<BoardAlteration>();
            for (int i = 0; i < NumberOfColumns; i++)
            {
                if (specificColumn < 0 || specificColumn == i)
                {
                    IBlock block = null;
                    for (int j = Columns[i].Count - 1; j >= 0; j--)
                    {
                        if (Columns[i][j].IsPassThrough)
                            continue;

                        if (!Columns[i][j].CanBeDestroyed)
                            break;

                        block = Columns[i][j];
                        break;
                    }

                    if (block == null)
                    {
                        // The second shot of a double shot with nothing in its column falls back
                        // to any column, one level deeper.
                        if (isDoubleShotSecondShot)
                            return RecursiveSearchForBlocks(blockType, -1, patternMatch, blocksToRemove, recursiveDepth + 1, false);
                        continue;
                    }

                    if (!BlockTypeCollisionMaskHelper.CollidesWith(block.BlockTypeCollisionMask, blockType))
                        continue;

                    // The final needed block only has to match the colour.
                    if (blocksToRemove <= 1)
                        return true;

                    BlockType? previousVirtualBlockType = null;
                    var mistakesRemaining = 0;
                    IBlock removedBlock = null;
                    // Otherwise the removal is simulated in lean mode with logging, and the search
                    // continues for one fewer block.
                    OnRemovingFromColumn(true, null, i, ref patternMatch, ref previousVirtualBlockType, ref mistakesRemaining, lightListOfAlterations, ref removedBlock);

                    // With DoubleShot, the shot after an even depth must stay in the same column.
                    // For example, depth 0 in column 2 forces depth 1 into column 2.
                    var doubleShotSecondShot = ((recursiveDepth % 2) == 0) && ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot);
                    var column = doubleShotSecondShot ? i : -1;
                    bool result = RecursiveSearchForBlocks(blockType, column, patternMatch, blocksToRemove - 1, recursiveDepth + 1, doubleShotSecondShot);

                    // Every trial is undone before the next one, so the board is unchanged
                    // whatever the result.
                    ReverseBoardAlterations(patternMatch, lightListOfAlterations);

                    if (result)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the states for the wildcards to use for bonus blocks they aren't a part of
        /// </summary>
        void TrySetWildcardSpecficColorStates(PatternMatch pattern, List<BoardAlteration> alterations, bool considerBottomSegment)
        {
            // Only puzzle mode adjusts wildcard masks.
            if (IsInPuzzleMode == false)
                return;

            // Check to see if there are any Wildcards
            int topmostLeftPuzzleDivider = 0;
            int bottommostLeftPuzzleDivider = 100;

            // The range is either the bottom segment, below column 0's last divider, or everything
            // above its first divider.
            if (considerBottomSegment)
            {
                for (var i = Columns[0].Count - 1; i >= 0; i--)
                {
                    if (Columns[0][i].IsPuzzleSegmentDivider)
                    {
                        topmostLeftPuzzleDivider = i + 1;
                        break;
                    }
                }
            }
            else
            {
                for (var i = 0; i < Columns[0].Count; i++)
                {
                    if (Columns[0][i].IsPuzzleSegmentDivider)
                    {
                        bottommostLeftPuzzleDivider = i;
                        break;
                    }
                }

            }

            bool hasWildcard = false;
            for (int i = 0; i < Columns.Length && !hasWildcard; i++)
            {
                for (int j = topmostLeftPuzzleDivider; j < Math.Min(bottommostLeftPuzzleDivider, Columns[i].Count); j++)
                {
                    if (Columns[i][j].BlockType == BlockType.Wildcard && !Columns[i][j].IsBonusBlock)
                    {
                        hasWildcard = true;
                        break;
                    }
                }
            }

            // Nothing changes without a non-bonus wildcard in range.
            if (!hasWildcard)
                return;

            // Gather block type counts in pattern
            for (var i = 0; i < tempBlockTypeCountArray.Length; i++)
            {
                tempBlockTypeCountArray[i] = 0;
            }

            // Find out which types are clear
            bool foundWildcardInPattern = false;
            // Counts the pattern's smashable types.
            foreach (IBlock block in pattern.Pattern)
            {
                if (block.BlockType.IsSmashable())
                {
                    ++tempBlockTypeCountArray[(int)block.BlockType];

                    if (block.BlockType == BlockType.Wildcard && !block.IsBonusBlock)
                        foundWildcardInPattern = true;
                }
            }

            // A colour is completable in multiples of 3, or 2 with Sprouts. With Sprouts the
            // pattern colour also gets the pattern's length, or 1, added.
            int requiredMultpleCount = 3;

            if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts))
            {
                requiredMultpleCount = 2;
                if (pattern.Color != null && pattern.Color.Value.IsStandardColor())
                {
                    if (foundWildcardInPattern)
                        tempBlockTypeCountArray[(int)pattern.Color.Value] += pattern.Pattern.Count;
                    else
                        tempBlockTypeCountArray[(int)pattern.Color.Value]++;
                }
            }

            // True with Sprouts when the pattern starts with a non-bonus wildcard that isn't
            // followed by another non-bonus wildcard.
            bool matchesWithStartingBonusWildcard = ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts) && pattern.Pattern.Count > 0 &&
                pattern.Pattern[0].BlockType == BlockType.Wildcard && !pattern.Pattern[0].IsBonusBlock && (pattern.Pattern.Count == 1 || pattern.Pattern[1].BlockType != BlockType.Wildcard || pattern.Pattern[1].IsBonusBlock);

            if (pattern.Color != null && (pattern.Color.Value.IsStandardColor() || matchesWithStartingBonusWildcard))
            {
                // When a wildcard was just shot into a coloured pattern, column counts are added
                // to the pattern counts. Bit i is set for each colour whose count isn't a
                // multiple, except the pattern colour, unless the pattern starts with a bonus
                // wildcard.
                if (foundWildcardInPattern)
                {
                    // This means current shot is the wildcard and we can set those appropriately
                    byte mask = 0;

                    SetTempBlockTypeCountArrayFromColumns(topmostLeftPuzzleDivider, bottommostLeftPuzzleDivider);

                    // Ensure that the color the player is guiding towards is enabled
                    for (int i = 0; i < 6; i++)
                    {
                        if (tempBlockTypeCountArray[i] > 0 && (tempBlockTypeCountArray[i] % requiredMultpleCount) != 0)
                            if (i != (int)pattern.Color.Value || matchesWithStartingBonusWildcard)
                                mask |= (byte)(1 << i);
                    }

                    SetAllRemainingWildcardsToSpecificMask(mask, topmostLeftPuzzleDivider, bottommostLeftPuzzleDivider, alterations);
                    return;
                }
            }

            // A wildcard-coloured pattern sets every wildcard in range to mask 0.
            if (pattern.Color != null && pattern.Color.Value == BlockType.Wildcard)
            {
                // Set all wildcards to all colors
                for (var i = 0; i < Columns.Length; i++)
                {
                    for (int j = topmostLeftPuzzleDivider; j < Math.Min(bottommostLeftPuzzleDivider, Columns[i].Count); j++)
                    {
                        if (Columns[i][j].BlockType == BlockType.Wildcard && !Columns[i][j].IsBonusBlock && Columns[i][j].BlockTypeCollisionMask != 0)
                        {
                            if (alterations != null)
                            {
                                alterations.Add(new BoardAlteration(AlterationType.WildcardBlockTypeMaskChanged, Columns[i][j].BlockTypeCollisionMask, j, Columns[i][j]));
                            }
                            Columns[i][j].BlockTypeCollisionMask = 0;
                        }
                    }
                }

                return;
            }

            // This means we need to compute the pattern colors it needs to avoid, and prevent those options
            // from happening by setting the wildcards appropriately
            SetTempBlockTypeCountArrayFromColumns(topmostLeftPuzzleDivider, bottommostLeftPuzzleDivider);

            // Get the enforced mask, based on block counts in columns
            byte enforcedMask = 0;
            for (int i = 0; i < 6; i++)
            {
                // Ensure that if there are any block types remaining, we can't complete a triplet of that type.
                if (tempBlockTypeCountArray[i] > 0 && (tempBlockTypeCountArray[i] % requiredMultpleCount) != 0)
                    enforcedMask |= (byte)(1 << i);
            }

            SetAllRemainingWildcardsToSpecificMask(enforcedMask, topmostLeftPuzzleDivider, bottommostLeftPuzzleDivider, alterations);
        }

        /// <summary>
        /// Sets the global block count array from columns
        /// </summary>
        /// <param name="bottomRowIndex">Bottom row index to consider.</param>
        /// <param name="maxTopRowIndex">Top row index to consider.</param>
        private void SetTempBlockTypeCountArrayFromColumns(int bottomRowIndex, int maxTopRowIndex)
        {
            // Adds to the existing counts rather than resetting them, so pattern counts stay
            // included.
            for (int i = 0; i < Columns.Length; i++)
            {
                for (int j = bottomRowIndex; j < Math.Min(maxTopRowIndex, Columns[i].Count); j++)
                {
                    if (Columns[i][j].BlockType.IsSmashable())
                    {
                        ++tempBlockTypeCountArray[(int)Columns[i][j].BlockType];
                    }
                }
            }
        }

        /// <summary>
        /// Moves floating blockers in the pending rows up by one row when a block follows them in the same column.
        /// </summary>
        void MoveFloatingBlockersUpInBoardSet()
        {
            // The queue is drained to a list where slot i belongs to column i % NumberOfColumns.
            var pendingColumns = new List<IBoardPiece>();
            while (rowsToAdd.Count > 0)
            {
                pendingColumns.Add(rowsToAdd.Dequeue());
            }

            var controlList = new IBlock[7];
            for (var i = 0; i < pendingColumns.Count; i++)
            {
                if (pendingColumns[i] != null && pendingColumns[i].PieceType == PieceType.Block)
                {
                    var column = i % NumberOfColumns;
                    var badBlock = pendingColumns[i] as IBlock;
                    // A floating blocker leaves its slot and waits. It is placed one row's slots
                    // before the next block in its column; for example, with 6 columns, a blocker
                    // at 2, null at 8 and block at 14 ends at 8. With no later block it stays out
                    // of the queue.
                    if (badBlock.BlockType.IsFloatingBlocker())
                    {
                        controlList[column] = badBlock;
                        pendingColumns[i] = null;
                    }
                    else if (controlList[column] != null)
                    {
                        var tempI = i - NumberOfColumns;
                        pendingColumns[tempI] = controlList[column];
                        controlList[column] = null;
                    }
                }
            }

            // The rearranged slots go back in the same order.
            for (var i = 0; i < pendingColumns.Count; i++)
            {
                rowsToAdd.Enqueue(pendingColumns[i]);
            }
        }

        /// <summary>
        /// Sets all remaining wildcards to specific mask
        /// </summary>
        /// <param name="blockTypeMask">Block type mask to set</param>
        void SetAllRemainingWildcardsToSpecificMask(byte blockTypeMask, int bottomRowIndex, int maxTopRowIndex, List<BoardAlteration> alterations)
        {
            for (var i = 0; i < Columns.Length; i++)
            {
                for (int j = bottomRowIndex; j < Math.Min(Columns[i].Count, maxTopRowIndex); j++)
                {
                    // Only non-bonus wildcards whose mask differs change. The log keeps the old
                    // mask in the Column slot for undo.
                    if (Columns[i][j].BlockType == BlockType.Wildcard && !Columns[i][j].IsBonusBlock && blockTypeMask != Columns[i][j].BlockTypeCollisionMask)
                    {
                        if (alterations != null)
                        {
                            alterations.Add(new BoardAlteration(AlterationType.WildcardBlockTypeMaskChanged, Columns[i][j].BlockTypeCollisionMask, j, Columns[i][j]));
                        }
                        Columns[i][j].BlockTypeCollisionMask = blockTypeMask;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the top row (minimum row index) of the columns
        /// </summary>
        private int GetTopRow()
        {
            // The smallest first-entry Row, capped at 0; with top rows 2 and -3 the result is -3,
            // so a new row goes at -4.
            int topRow = 0;
            for (var i = 0; i < Columns.Length; i++)
            {
                if (Columns[i].Count > 0)
                    topRow = Math.Min(Columns[i][0].Row, topRow);
            }
            return topRow;
        }

        /// <summary>
        /// Updates the configuration modifier for the twelve piece Infinipuzzle
        /// </summary>
        /// <param name="configurationModifierSettings">The configuration modifiers to modify</param>
        /// <param name="currentSegmentNumber">The number of segments shot</param>
        /// <returns>The new modifier type that was enabled</returns>
        ConfigurationModifier UpdateConfigurationModifierForTwelvePieceInfinipuzzleSegment(ConfigurationModifierSettings configurationModifierSettings, int currentSegmentNumber)
        {
            var newModifierType = ConfigurationModifier.None;
            // Each segment number from 2 to 12 switches on a single modifier; any other number
            // gives None.
            switch (currentSegmentNumber)
            {
                case 2:
                    newModifierType = ConfigurationModifier.ShotBlockers;
                    break;
                case 3:
                    newModifierType = ConfigurationModifier.FloatingBlockers;

                    // Get the next block row index
                    var currentSegmentDividerRow = 0;
                    // Uses the lowest divider among active, alive pieces as the new floating
                    // blocker's row.
                    foreach (IBoardPiece p in Pieces)
                    {
                        if (p.PieceType == PieceType.Block && p.Row > currentSegmentDividerRow && p.IsActive && p.IsAlive && (p as IBlock).IsPuzzleSegmentDivider)
                        {
                            currentSegmentDividerRow = p.Row;
                        }
                    }

                    // Add in new floating blocker
                    FloatingBlockers[2] = PoolManager.GetNewBlock(settings, this.profile.Profile, 2, currentSegmentDividerRow, this, ParticleContainer, BlockType.FloatingBlockerEven, false, false, true, IsThumbnail, false);
                    boardPiecesToAdd.Add(FloatingBlockers[2]);
                    break;
                case 4:
                    newModifierType = ConfigurationModifier.Wildcards;
                    // Relies on the segment-3 blocker in column 2 still being there.
                    FloatingBlockers[2].Destroy(false);
                    FloatingBlockers[2] = null;
                    break;
                case 5:
                    newModifierType = ConfigurationModifier.RepeatedColorLock;
                    break;
                case 6:
                    newModifierType = ConfigurationModifier.Sprouts;

                    UnlockAllBlocks(null, BlockType.ShotBlocker);
                    break;
                case 7:
                    newModifierType = ConfigurationModifier.StaggeredBlockLock;
                    break;
                case RowShiftLevel1229Segment:
                    newModifierType = ConfigurationModifier.RowShift;

                    UnlockAllBlocks(null, BlockType.ShotBlocker);
                    break;
                case 9:
                    newModifierType = ConfigurationModifier.DoubleShot;
                    break;
                case 10:
                    newModifierType = ConfigurationModifier.ColumnFlip;
                    break;
                case 11:
                    newModifierType = ConfigurationModifier.SecondShotPassThrough;
                    break;
                case 12:
                    newModifierType = ConfigurationModifier.NoRepeatedColumns3;
                    break;
            }

            // Every other modifier is turned off before the new one is enabled.
            configurationModifierSettings.TurnOffAllModifiersAndProps();
            configurationModifierSettings.SetModifier(newModifierType, ConfigurationModifierAvailability.Enabled);

            return newModifierType;
        }

        /// <summary>
        /// Moves the floating blockers in
        /// </summary>
        void MoveFloatingBlockersIn(int columnIndex)
        {
            // Get the new row
            int newRowY = 0;
            // Without RowShift, the blocker goes one row below the lowest active non-floating
            // block in its column.
            bool movedInSuccessfully = false;
            if (!ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
            {
                for (int i = 0; i < Columns[columnIndex].Count; i++)
                {
                    if (Columns[columnIndex][i] == null)
                        continue;

                    if (Columns[columnIndex][i].IsActive && !Columns[columnIndex][i].BlockType.IsFloatingBlocker())
                    {
                        movedInSuccessfully = true;
                        newRowY = Math.Max(newRowY, Columns[columnIndex][i].Row);
                    }
                }
            }
            else
            {
                // With RowShift, every column matters. The blocker also goes below the lowest
                // shifting piece and at or below the row above the highest below-shift piece.
                var topMostRowShiftingPiece = -1;
                var bottomMostBelowRowShiftingPiece = Int32.MaxValue;

                for (var testColumnIndex = 0; testColumnIndex < NumberOfColumns; ++testColumnIndex)
                {
                    for (int i = 0; i < Columns[testColumnIndex].Count; i++)
                    {
                        if (Columns[testColumnIndex][i] == null)
                            continue;

                        if (!Columns[testColumnIndex][i].BlockType.IsFloatingBlocker())
                        {
                            if (testColumnIndex == columnIndex)
                            {
                                movedInSuccessfully = true;
                                newRowY = Math.Max(newRowY, Columns[testColumnIndex][i].Row);
                            }

                            if (Columns[testColumnIndex][i].RowShiftingType == RowShiftingType.RowShiftingPiece)
                            {
                                movedInSuccessfully = true;
                                topMostRowShiftingPiece = Math.Max(topMostRowShiftingPiece, Columns[testColumnIndex][i].Row);
                            }
                            else if (Columns[testColumnIndex][i].RowShiftingType == RowShiftingType.BelowRowShiftingPiece)
                            {
                                bottomMostBelowRowShiftingPiece = Math.Min(bottomMostBelowRowShiftingPiece, Columns[testColumnIndex][i].Row - 1);
                            }
                        }
                    }
                }

                newRowY = Math.Max(newRowY, topMostRowShiftingPiece);
                if (bottomMostBelowRowShiftingPiece < Int32.MaxValue)
                {
                    newRowY = Math.Max(newRowY, bottomMostBelowRowShiftingPiece);
                }
            }

            // For example, a lowest block on row 6 moves the blocker to row 7.
            if (movedInSuccessfully)
            {
                // Then move it in
                var oldRow = FloatingBlockers[columnIndex].Row;
                var newRow = newRowY + 1;

                if (oldRow != newRow)
                {
                    FloatingBlockers[columnIndex].Row = newRow;
                    FloatingBlockers[columnIndex].OnModifierSwitchingRows(oldRow, Columns[columnIndex].Count, false);
                }
            }
            else if (settings.MatchModeSettings.ModeType != ModeType.InfinitePuzzle &&
                settings.MatchModeSettings.ModeType != ModeType.InfinitePuzzleStory && settings.MatchModeSettings.ModeType != ModeType.TugOfWar)
            {
                // Then lose it
                FloatingBlockers[columnIndex].Fly();
                FloatingBlockers[columnIndex].Actualize(ActualizationType.TotalRefresh);
                FloatingBlockers[columnIndex] = null;
            }
        }
    
        /// <summary>
        /// Gets the Row that a countdown blocker should be in based on its column index and the floating and shifting blockers in play
        /// </summary>
        /// <param name="columnIndex">Column index the countdown blocker would be added too</param>
        /// <returns>The row the countdown blocker should be added to</returns>
        int GetRowForCountdownBlocker(int columnIndex)
        {
            // The countdown blocker goes below the column's floating blocker, or else below its
            // lowest entry. With RowShift, it also goes below the shifting rows as in
            // MoveFloatingBlockersIn.
            var selectedBlockRow = 0;

            if (!ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
            {
                if (FloatingBlockers[columnIndex] != null)
                {
                    selectedBlockRow = FloatingBlockers[columnIndex].Row + 1;
                }
                else
                {
                    for (int i = 0; i < Columns[columnIndex].Count; i++)
                    {
                        if (Columns[columnIndex][i] != null)
                            selectedBlockRow = Math.Max(selectedBlockRow, Columns[columnIndex][i].Row + 1);
                    }
                }                
            }
            else
            {
                if (FloatingBlockers[columnIndex] != null)
                {
                    selectedBlockRow = FloatingBlockers[columnIndex].Row + 1;
                }
                else
                {
                    var topMostRowShiftingPiece = -1;
                    var bottomMostBelowRowShiftingPiece = Int32.MaxValue;

                    for (var testColumnIndex = 0; testColumnIndex < NumberOfColumns; ++testColumnIndex)
                    {
                        for (int i = 0; i < Columns[testColumnIndex].Count; i++)
                        {
                            if (Columns[testColumnIndex][i] == null)
                                continue;

                            if (!Columns[testColumnIndex][i].BlockType.IsFloatingBlocker())
                            {
                                if (testColumnIndex == columnIndex)
                                {
                                    selectedBlockRow = Math.Max(selectedBlockRow, Columns[testColumnIndex][i].Row + 1);
                                }

                                if (Columns[testColumnIndex][i].RowShiftingType == RowShiftingType.RowShiftingPiece)
                                {
                                    topMostRowShiftingPiece = Math.Max(topMostRowShiftingPiece, Columns[testColumnIndex][i].Row + 1);
                                }
                                else if (Columns[testColumnIndex][i].RowShiftingType == RowShiftingType.BelowRowShiftingPiece)
                                {
                                    bottomMostBelowRowShiftingPiece = Math.Min(bottomMostBelowRowShiftingPiece, Columns[testColumnIndex][i].Row);
                                }
                            }
                        }
                    }

                    selectedBlockRow = Math.Max(selectedBlockRow, topMostRowShiftingPiece);
                    if (bottomMostBelowRowShiftingPiece < Int32.MaxValue)
                    {
                        selectedBlockRow = Math.Max(selectedBlockRow, bottomMostBelowRowShiftingPiece);
                    }
                }
            }

            return selectedBlockRow;
        }

        /// <summary>
        /// Orders board pieces by their id
        /// </summary>
        private class IdComparer : IComparer<IBoardPiece>
        {
            public int Compare(IBoardPiece x, IBoardPiece y)
            {
                // Orders by ascending Id, using the difference of the two Ids.
                return x.Id - y.Id;
            }
        }
    }
}
