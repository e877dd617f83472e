using System;
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A block on the board
    /// </summary>
    public class Block : BoardPiece, IBlock
    {
        /// <summary>
        /// Rows a second a flying or dropping block travels
        /// </summary>
        private const float LeavingSpeed = 12f;

        /// <summary>
        /// Seconds a flying or dropping block stays on the board
        /// </summary>
        private const float LeavingTime = 0.6f;

        /// <summary>
        /// Board the block belongs to
        /// </summary>
        private IBoard board;

        /// <summary>
        /// Direction the block leaves the board in: -1 up (fly), 1 down (drop), 0 not leaving
        /// </summary>
        private int leavingDirection;

        /// <summary>
        /// Time left before a leaving block is gone
        /// </summary>
        private float leavingTimer;

        /// <summary>
        /// Time left on a bounce or stutter
        /// </summary>
        private float wobbleTimer;

        /// <summary>
        /// Creates a block; <see cref="Reset"/> sets it up
        /// </summary>
        public Block()
        {
        }

        /// <summary>
        /// Sets the block up for (re)use
        /// </summary>
        public void Reset(IBoard board, int column, int row, BlockType blockType, bool isPuzzleSegmentDivider, bool isPassThrough, bool isInPuzzleMode, bool isThumbnail, bool isBonusBlock, float movementTime)
        {
            this.board = board;
            Id = NextId();
            IsActive = true;
            IsAlive = true;
            Column = column;
            Row = row;
            X = column;
            Y = row;
            YOffset = 0f;
            YRotation = 0f;
            StartingYRotation = 0f;
            BlockType = blockType;
            BlockTypeCollisionMask = BlockTypeCollisionMaskHelper.GetCollisionMask(blockType);
            BlockState = BlockState.Alive;
            BlockHighlightType = BlockHighlightType.None;
            RemovalInformation = new BlockRemovalInformation();
            CanBeDestroyed = blockType.IsSmashable();
            IsPassThrough = isPassThrough;
            IsPuzzleSegmentDivider = isPuzzleSegmentDivider;
            IsBonusBlock = isBonusBlock;
            IsVirtualBlock = false;
            StaggeredOffset = false;
            RowShiftingType = RowShiftingType.None;
            RowShiftingSpeed = 0f;
            CountdownBlockerNumber = 0;
            NumberOfOtherBlocksInRowForShotBlocker = 0;
            DisplayNumber = 0;
            IsScheduledToBeRemovedByMissile = false;
            DestroyWhenAnyOtherBoardPieceIsRemoved = false;
            IsSproutPeek = false;
            IsSproutSprung = false;
            ShouldEmitSparkles = false;
            ActualizeRowPositionWhenAboveBlockRemoved = false;
            ActualizeRowPositionWhenTripletRemoved = false;
            IsHeldByView = false;
            IsExpanded = false;
            IsFlipping = false;
            IsHidden = false;
            IsInPuzzleMode = isInPuzzleMode;
            IsThumbnail = isThumbnail;
            leavingDirection = 0;
            leavingTimer = 0f;
            wobbleTimer = 0f;
            // A block crosses one cell in movementTime seconds.
            Speed = movementTime > 0f ? 1f / movementTime : 10f;
        }

        /// <inheritdoc />
        public override PieceType PieceType
        {
            get { return PieceType.Block; }
        }

        /// <inheritdoc />
        public override bool CanPushDown
        {
            get { return !IsVirtualBlock && leavingDirection == 0; }
        }

        /// <summary>
        /// Gets whether the block was made for a puzzle
        /// </summary>
        public bool IsInPuzzleMode { get; private set; }

        /// <summary>
        /// Gets whether the block belongs to a thumbnail board
        /// </summary>
        public bool IsThumbnail { get; private set; }

        /// <inheritdoc />
        public BlockType BlockType { get; set; }

        /// <inheritdoc />
        public byte BlockTypeCollisionMask { get; set; }

        /// <inheritdoc />
        public BlockState BlockState { get; set; }

        /// <inheritdoc />
        public BlockHighlightType BlockHighlightType { get; set; }

        /// <inheritdoc />
        public BlockRemovalInformation RemovalInformation { get; set; }

        /// <inheritdoc />
        public bool CanBeDestroyed { get; set; }

        /// <inheritdoc />
        public bool IsPuzzleSegmentDivider { get; set; }

        /// <inheritdoc />
        public bool IsBonusBlock { get; set; }

        /// <inheritdoc />
        public bool IsVirtualBlock { get; set; }

        /// <inheritdoc />
        public bool StaggeredOffset { get; set; }

        /// <inheritdoc />
        public RowShiftingType RowShiftingType { get; set; }

        /// <inheritdoc />
        public float RowShiftingSpeed { get; set; }

        /// <inheritdoc />
        public int CountdownBlockerNumber { get; set; }

        /// <inheritdoc />
        public int NumberOfOtherBlocksInRowForShotBlocker { get; set; }

        /// <inheritdoc />
        public int DisplayNumber { get; set; }

        /// <inheritdoc />
        public float StartingYRotation { get; set; }

        /// <inheritdoc />
        public bool IsScheduledToBeRemovedByMissile { get; set; }

        /// <inheritdoc />
        public bool DestroyWhenAnyOtherBoardPieceIsRemoved { get; set; }

        /// <inheritdoc />
        public bool IsSproutPeek { get; set; }

        /// <inheritdoc />
        public bool IsSproutSprung { get; set; }

        /// <inheritdoc />
        public bool ShouldEmitSparkles { get; set; }

        /// <inheritdoc />
        public bool ActualizeRowPositionWhenAboveBlockRemoved { get; set; }

        /// <inheritdoc />
        public bool ActualizeRowPositionWhenTripletRemoved { get; set; }

        /// <inheritdoc />
        public bool IsHeldByView { get; set; }

        /// <inheritdoc />
        public bool IsDropping
        {
            get { return leavingDirection > 0; }
        }

        /// <summary>
        /// Gets whether the block is flying off the board
        /// </summary>
        public bool IsFlying
        {
            get { return leavingDirection < 0; }
        }

        /// <inheritdoc />
        public bool IsFlipping { get; private set; }

        /// <inheritdoc />
        public bool IsExpanded { get; private set; }

        /// <inheritdoc />
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets the offset of a bounce or stutter, for drawing
        /// </summary>
        public float WobbleOffset
        {
            get { return wobbleTimer > 0f ? (float)Math.Sin(wobbleTimer * 40f) * 0.1f * wobbleTimer : 0f; }
        }

        /// <inheritdoc />
        public byte GetBoardsShipGuideColorMask(bool forDoubleShotSecondShotHighlight)
        {
            return board != null ? board.GetShipGuideColorMask(forDoubleShotSecondShotHighlight) : (byte)255;
        }

        /// <inheritdoc />
        public StringId ToSequenceStringId()
        {
            switch (RemovalInformation.BlocksShotInSequenceWhenRemoved)
            {
                case 1:
                    return StringId.Countdown1;
                case 2:
                    return StringId.Countdown2;
                case 3:
                    return StringId.Countdown3;
                default:
                    return StringId.Empty;
            }
        }

        /// <inheritdoc />
        public void OnModifierSwitchingRows(int newRow, int numberOfBlocksInColumn, bool animate)
        {
            IsFlipping = animate;
            if (!animate)
                Y = Row;
        }

        /// <inheritdoc />
        public void ImmediatelyApplyShifting()
        {
            X = Column;
            Y = Row;
        }

        /// <inheritdoc />
        public override void Update(float elapsedTime)
        {
            if (leavingDirection != 0)
            {
                // Once its time is up the block stops; it dies then, unless the missile that sent
                // it off (a losing shot) is still on its way, which destroys it when it arrives.
                if (leavingTimer > 0f)
                    Y += leavingDirection * LeavingSpeed * elapsedTime;
                leavingTimer -= elapsedTime;
                if (leavingTimer <= 0f && !IsScheduledToBeRemovedByMissile)
                {
                    IsAlive = false;
                }

                return;
            }

            base.Update(elapsedTime);

            if (IsFlipping && Y == Row)
                IsFlipping = false;

            if (wobbleTimer > 0f)
                wobbleTimer = Math.Max(0f, wobbleTimer - elapsedTime);
        }

        /// <inheritdoc />
        public void UpdateWhenPaused(float elapsedTime)
        {
            if (wobbleTimer > 0f)
                wobbleTimer = Math.Max(0f, wobbleTimer - elapsedTime);
        }

        /// <inheritdoc />
        public void MarkAsHidden(bool isHidden)
        {
            IsHidden = isHidden;
        }

        /// <inheritdoc />
        public void Fly()
        {
            LeaveBoard(-1);
        }

        /// <inheritdoc />
        public void Drop()
        {
            LeaveBoard(1);
        }

        /// <inheritdoc />
        public void Bounce()
        {
            wobbleTimer = 0.25f;
        }

        /// <inheritdoc />
        public void Stutter()
        {
            wobbleTimer = 0.4f;
        }

        /// <inheritdoc />
        public void Expand(int numberOfBlocksInColumn)
        {
            IsExpanded = true;
        }

        /// <inheritdoc />
        public void Collapse(int numberOfBlocksInColumn)
        {
            IsExpanded = false;
        }

        /// <summary>
        /// Gets the place of the block in a hinted triplet, or -1
        /// </summary>
        public int SparkleOrder { get; private set; }

        /// <inheritdoc />
        public void Sparkle(int order, bool isLast)
        {
            SparkleOrder = order;
            ShouldEmitSparkles = true;
        }

        /// <inheritdoc />
        public void CancelSparkle()
        {
            ShouldEmitSparkles = false;
            SparkleOrder = -1;
        }

        /// <inheritdoc />
        public override void Destroy(bool animate)
        {
            // CanBeDestroyed stays as it was: the shot that destroyed the block reads it
            // afterwards to tell a destroyed block from one that stood.
            IsScheduledToBeRemovedByMissile = false;
            base.Destroy(animate);
        }

        /// <summary>
        /// Starts the block leaving the board in a direction; it stops being alive once gone
        /// </summary>
        private void LeaveBoard(int direction)
        {
            if (leavingDirection != 0 || !IsAlive)
                return;

            // A leaving block is no longer part of the board (it is out of its column): it cannot
            // fill it, but it stays alive, and keeps being updated, until it has left. It keeps
            // CanBeDestroyed, which the shot that sent it off reads afterwards.
            leavingDirection = direction;
            leavingTimer = LeavingTime;
            IsActive = false;
        }
    }
}
