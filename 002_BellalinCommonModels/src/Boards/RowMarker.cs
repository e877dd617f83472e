namespace Bellalin.Common.Models.Boards
{
    using Bellalin.Common.Models.BoardPieces;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Marker for keeping track of this row.
    /// </summary>
    public sealed class RowMarker : ISpatial
    {
        /// <summary>
        /// Settings for the game.
        /// </summary>
        private readonly BlockSettings settings;

        /// <summary>
        /// Board that the marker is for.
        /// </summary>
        private readonly IBoard board;
        
        /// <summary>
        /// If true, the marker fades when any column is too short to reach its row.
        /// </summary>
        private readonly bool shouldRemoveWhenBlockAboveIsCleared;

        /// <summary>
        /// If true, this row marker is a lattice otherwise it is at a specific row.
        /// </summary>
        private bool isLattice = false;

        /// <summary>
        /// The current shot index.
        /// </summary>
        private int currentShot;
        
        /// <summary>
        /// This is the amount of distance the lattice needs to travel.
        /// Reason for not using a boolean but rather a float:
        /// this amount actually simulates "moving" as it is in realtime, whereas a boolean lets it teleport.
        /// This way we can have sound follow an extremely realistic animation/
        /// </summary>
        private float? distanceToTravel = null;

        /// <summary>
        /// Velocity of the lattice if it just "moved".
        /// </summary>
        private float xVelocity;

        /// <summary>
        /// Manages sounds.
        /// </summary>
        private ISoundPlayer soundPlayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowMarker" /> class.
        /// </summary>
        /// <param name="settings">Settings for blocks.</param>
        /// <param name="demarkedRow">Row the marker was previously at.</param>
        /// <param name="startingRow">Row the marker will be at.</param>
        /// <param name="startingY">Y position to start at.</param>
        /// <param name="isMarathon">If true, this marker is for a marathon board.</param>
        /// <param name="board">Board that the marker will help represent.</param>
        /// <param name="shouldRemoveWhenBlockAboveIsCleared">If true, remove the marker when there are no blocks remaining.</param>
        /// <param name="soundPlayer">Used for playing sounds.</param>
        public RowMarker(BlockSettings settings, int demarkedRow, int startingRow, float startingY, bool isMarathon, IBoard board, bool shouldRemoveWhenBlockAboveIsCleared, ISoundPlayer soundPlayer)
        {
            this.settings = settings;
            this.DemarkedRow = demarkedRow;
            this.IsMarathon = isMarathon;

            this.Row = startingRow;

            // Marathon boards place the marker at column 3, others at column 2.
            this.Column = isMarathon ? 3 : 2;
            // X is the float position in column units and starts equal to Column.
            this.X = this.Column;

            //// This causes the marker to drop in from off screen
            this.Y = startingY;

            // Slightly behind the board plane.
            this.Z = -0.1f;
            this.Opacity = 0.33f;
            this.board = board;
            this.currentShot = -1;
            this.shouldRemoveWhenBlockAboveIsCleared = shouldRemoveWhenBlockAboveIsCleared;
            this.soundPlayer = soundPlayer;
        }

        /// <summary>
        /// Gets the row that was previously demarked.
        /// </summary>
        public int DemarkedRow { get; private set; }

        /// <summary>
        /// Gets a value indicating whether if the board is marathon.
        /// </summary>
        public bool IsMarathon { get; private set; }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Gets or sets the x axis position.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Gets or sets the y axis position.
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Gets or sets the z axis position.
        /// </summary>
        public float Z { get; set; }

        /// <summary>
        /// Gets or sets the z offset.
        /// </summary>
        public float ZOffset { get; set; }

        /// <summary>
        /// Gets or sets the y offset.
        /// </summary>
        public float YOffset { get; set; }

        /// <summary>
        /// Gets or sets the rotation on the x axis.
        /// </summary>
        public float XRotation { get; set; }

        /// <summary>
        /// Gets or sets the rotation on the y axis.
        /// </summary>
        public float YRotation { get; set; }

        /// <summary>
        /// Gets or sets the rotation on the z axis.
        /// </summary>
        public float ZRotation { get; set; }

        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this marker is attached to a staggered row.
        /// </summary>
        public bool IsStaggered { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this marker is lattice or not.
        /// </summary>
        public bool IsLattice
        {
            get
            {
                return this.isLattice;
            }

            set
            {
                this.isLattice = value;

                // Turning lattice on resets it to column 0 at full opacity; turning it off changes
                // nothing else.
                if (this.IsLattice)
                {
                    this.Opacity = 1;
                    this.Z = 1;
                    this.X = 0;
                    this.Column = 0;

                    // Column was just set to 0, so staggered lattices always start at column -2
                    // and X -2.
                    if (this.IsStaggered && this.Column >= 0)
                    {
                        this.Column -= 2;
                        this.X -= 2;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is the last lattice on the board.
        /// </summary>
        public bool IsLastLattice
        {
            get
            {
                // A marker at or below Y 0 always counts as the last lattice.
                if (this.Y <= 0)
                {
                    return true;
                }

                bool lastLattice = false;
                // Row is one-based here; Row - 1 indexes the block in column 0. A Row of 0 with Y
                // above 0 would index -1.
                if (this.board.Columns.Length > 0 && this.board.Columns[0].Count >= this.Row && this.board.Columns[0][this.Row - 1] != null)
                {
                    if (this.board.Columns[0][this.Row - 1].IsPuzzleSegmentDivider)
                    {
                        lastLattice = true;
                    }
                }

                return lastLattice;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this marker is used for a row shift.
        /// </summary>
        public bool IsRowShift
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the speed that this marker will fall. If this is zero, it will fall normally.
        /// </summary>
        public float ShiftingSpeed
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the segment at which this row marker will appear.
        /// </summary>
        public int Segment
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this marker should move down or not during a turn.
        /// </summary>
        public bool IsSimulationPlaying
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the current shot.
        /// </summary>
        public int CurrentShot
        {
            get
            {
                return this.currentShot;
            }

            set
            {
                // Only a real change moves the lattice, so setting the same shot twice does
                // nothing.
                if (this.currentShot != value)
                {
                    this.currentShot = value;
                    // Only the lattice on the board's current segment advances with the shot.
                    if (this.IsLattice && this.board.CurrentSegment == this.Segment)
                    {
                        this.Column += 1;

                        //// setting the distance to 1 will cause the marker to snap forward but play the sound as it is moving
                        //// if there has been an old animation and the current is less than it, this will cause the marker to move forward
                        //// and then snap back to the current column, which is what we want
                        this.distanceToTravel = (this.distanceToTravel ?? 0) + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Update the Marker so that it smoothly animates down the screen.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time in Seconds.</param>
        public void Update(float elapsedTime)
        {
            // The marker only moves down while the simulation is playing and it is still short of
            // its row.
            if (this.Row > this.Y && this.IsSimulationPlaying)
            {
                // Speed is one row per FallTime seconds; the step is clamped so Y stops exactly at
                // Row.
                float Movement = (1f / this.settings.FallTime) * elapsedTime;
                float delta = this.Row - this.Y;
                if (delta < Movement)
                {
                    Movement = delta;
                }

                this.Y += Movement;
            }

            // Above Y 10 a plain marker fades linearly: at 10.5 it has 0.25 opacity, at 11 zero,
            // and beyond 11 the value goes negative.
            if (this.Y > 10 && !this.IsLattice && !this.IsRowShift)
            {
                float delta = 11 - this.Y;
                float span = 1;
                float ratio = delta / span;
                this.Opacity = 0.5f * ratio;
            }

            if (this.shouldRemoveWhenBlockAboveIsCleared)
            {
                bool shouldOpacityFade = false;
                // Converts the one-based row to a column list index.
                int textureRow = this.Row - 1;

                for (int i = 0; i < this.board.Columns.Length; i++)
                {
                    // A column shorter than the row means the blocks at this row are gone there,
                    // so the marker fades by one unit per second.
                    if (this.board.Columns[i].Count <= textureRow)
                    {
                        shouldOpacityFade = true;
                        break;
                    }
                }

                if (shouldOpacityFade)
                {
                    this.Opacity = System.Math.Max(0, this.Opacity - elapsedTime);
                }
            }

            if (this.IsLattice)
            {
                if (this.distanceToTravel.HasValue)
                {
                    // Moves along the accumulated distance at the current speed; once it is used
                    // up, X snaps to Column.
                    float newDistanceToTravel = elapsedTime * this.xVelocity;
                    this.X += newDistanceToTravel;
                    this.distanceToTravel -= newDistanceToTravel;

                    // isWaitingToSnap is never set to true, so the wrap step below always runs.
                    bool isWaitingToSnap = false;

                    if (this.distanceToTravel <= 0 && this.distanceToTravel.HasValue)
                    {
                        this.X = this.Column;
                        this.distanceToTravel = null;
                        this.xVelocity = 0;
                    }
                    else
                    {
                        // Speed grows by 20 per second each second up to a cap of 50 units per
                        // second.
                        this.xVelocity += 20 * elapsedTime;

                        if (this.xVelocity > 50)
                        {
                            this.xVelocity = 50;
                        }
                    }

                    if (!isWaitingToSnap)
                    {
                        if (this.IsStaggered)
                        {
                            // Staggered lattices wrap back by two columns from column 1; others
                            // from column 2, keeping Column in a two-column cycle.
                            if (this.Column >= 1)
                            {
                                this.Column -= 2;
                                this.X -= 2;
                            }
                        }
                        else
                        {
                            if (this.Column >= 2)
                            {
                                this.Column -= 2;
                                this.X -= 2;
                            }
                        }
                    }
                }

                // The lattice fades at twice per second once no block remains at or above its row.
                bool shouldOpacityFade = true;

                for (int i = 0; i < this.board.Columns.Length; i++)
                {
                    for (int j = 0; j < this.board.Columns[i].Count; j++)
                    {
                        if (this.board.Columns[i][j] != null && this.board.Columns[i][j].Row >= this.Row)
                        {
                            shouldOpacityFade = false;
                            break;
                        }
                    }
                }

                if (shouldOpacityFade)
                {
                    this.Opacity = System.Math.Max(0, this.Opacity - (elapsedTime * 2));
                }
            }
            else if (this.IsRowShift)
            {
                bool shouldOpacityFade = true;
                // Speed is recomputed every frame as the largest speed of row-shifting pieces on
                // this row, or zero.
                this.ShiftingSpeed = 0;

                for (int i = 0; i < this.board.Columns.Length; i++)
                {
                    for (int j = 0; j < this.board.Columns[i].Count; j++)
                    {
                        if (this.board.Columns[i][j] != null && this.board.Columns[i][j].Row == this.Row && this.board.Columns[i][j].RowShiftingType == RowShiftingType.RowShiftingPiece)
                        {
                            this.ShiftingSpeed = System.Math.Max(this.ShiftingSpeed, this.board.Columns[i][j].RowShiftingSpeed);
                            shouldOpacityFade = false;
                        }
                        else if (this.board.Columns[i][j] != null && this.board.Columns[i][j].Row == this.Row + 1 && this.board.Columns[i][j].RowShiftingType == RowShiftingType.None && !this.board.Columns[i][j].BlockType.IsFloatingBlocker())
                        {
                            shouldOpacityFade = false;
                        }
                    }
                }

                if (shouldOpacityFade)
                {
                    this.Opacity = System.Math.Max(0, this.Opacity - (elapsedTime * 2));
                }
            }
        }

        /// <summary>
        /// Occurs when the player removes a block within the range of the lattice.
        /// </summary>
        internal void PlayerRemovedBlock()
        {
            if (this.IsLattice)
            {
                this.Column += 1;
                this.distanceToTravel = (this.distanceToTravel ?? 0) + 1;

                // A pending move never starts from a backward speed.
                if (this.xVelocity < 0)
                {
                    this.xVelocity = 0;
                }
                
                this.soundPlayer.Play(SoundEffect.LatticeMoved);
            }
        }
    }
}
