using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A block on the board: a colour, a wildcard or a blocker
    /// </summary>
    public interface IBlock : IBoardPiece
    {
        /// <summary>
        /// Gets or sets the kind of block
        /// </summary>
        BlockType BlockType { get; set; }

        /// <summary>
        /// Gets or sets the colours the block matches (see <see cref="BlockTypeCollisionMaskHelper"/>)
        /// </summary>
        byte BlockTypeCollisionMask { get; set; }

        /// <summary>
        /// Gets or sets the block's life stage
        /// </summary>
        BlockState BlockState { get; set; }

        /// <summary>
        /// Gets or sets how the block is highlighted
        /// </summary>
        BlockHighlightType BlockHighlightType { get; set; }

        /// <summary>
        /// Gets or sets what the pattern looked like when the block was shot
        /// </summary>
        BlockRemovalInformation RemovalInformation { get; set; }

        /// <summary>
        /// Gets or sets whether a shot may destroy the block
        /// </summary>
        bool CanBeDestroyed { get; set; }

        /// <summary>
        /// Gets or sets whether the block divides two puzzle segments
        /// </summary>
        bool IsPuzzleSegmentDivider { get; set; }

        /// <summary>
        /// Gets or sets whether the block is a bonus block
        /// </summary>
        bool IsBonusBlock { get; set; }

        /// <summary>
        /// Gets or sets whether the block stands for a block that is not on the board
        /// </summary>
        bool IsVirtualBlock { get; set; }

        /// <summary>
        /// Gets or sets whether the block sits half a row lower (staggered rows)
        /// </summary>
        bool StaggeredOffset { get; set; }

        /// <summary>
        /// Gets or sets the block's part in the row shift modifier
        /// </summary>
        RowShiftingType RowShiftingType { get; set; }

        /// <summary>
        /// Gets or sets how fast the block's row shifts
        /// </summary>
        float RowShiftingSpeed { get; set; }

        /// <summary>
        /// Gets or sets the number shown on a countdown blocker
        /// </summary>
        int CountdownBlockerNumber { get; set; }

        /// <summary>
        /// Gets or sets the number of other blocks in a shot blocker's row
        /// </summary>
        int NumberOfOtherBlocksInRowForShotBlocker { get; set; }

        /// <summary>
        /// Gets or sets the number shown on the block
        /// </summary>
        int DisplayNumber { get; set; }

        /// <summary>
        /// Gets or sets the rotation the block started with
        /// </summary>
        float StartingYRotation { get; set; }

        /// <summary>
        /// Gets or sets whether a missile is on its way to destroy the block
        /// </summary>
        bool IsScheduledToBeRemovedByMissile { get; set; }

        /// <summary>
        /// Gets or sets whether the block goes when any other piece is removed
        /// </summary>
        bool DestroyWhenAnyOtherBoardPieceIsRemoved { get; set; }

        /// <summary>
        /// Gets or sets whether the block is a sprout peeking out of its column
        /// </summary>
        bool IsSproutPeek { get; set; }

        /// <summary>
        /// Gets or sets whether the sprout has become a real block
        /// </summary>
        bool IsSproutSprung { get; set; }

        /// <summary>
        /// Gets or sets whether the block gives off sparkles
        /// </summary>
        bool ShouldEmitSparkles { get; set; }

        /// <summary>
        /// Gets or sets whether the block moves to its new row once a block above it is removed
        /// </summary>
        bool ActualizeRowPositionWhenAboveBlockRemoved { get; set; }

        /// <summary>
        /// Gets or sets whether the block moves to its new row once a triplet is removed
        /// </summary>
        bool ActualizeRowPositionWhenTripletRemoved { get; set; }

        /// <summary>
        /// Gets or sets whether a view still holds the block for an animation
        /// </summary>
        bool IsHeldByView { get; set; }

        /// <summary>
        /// Gets whether the block is falling off the board
        /// </summary>
        bool IsDropping { get; }

        /// <summary>
        /// Gets whether the block is flipping over
        /// </summary>
        bool IsFlipping { get; }

        /// <summary>
        /// Gets whether the block is shown expanded
        /// </summary>
        bool IsExpanded { get; }

        /// <summary>
        /// Gets or sets whether the block is hidden
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Gets the colours the ship guide shows for this block
        /// </summary>
        byte GetBoardsShipGuideColorMask(bool forDoubleShotSecondShotHighlight);

        /// <summary>
        /// Gets the text shown for the block's place in its triplet
        /// </summary>
        StringId ToSequenceStringId();

        /// <summary>
        /// Moves the block to a new row because of a modifier
        /// </summary>
        void OnModifierSwitchingRows(int newRow, int numberOfBlocksInColumn, bool animate);

        /// <summary>
        /// Moves the block straight to its row and column
        /// </summary>
        void ImmediatelyApplyShifting();

        /// <summary>
        /// Advances the block's animations while the game is paused
        /// </summary>
        void UpdateWhenPaused(float elapsedTime);

        /// <summary>
        /// Hides or shows the block
        /// </summary>
        void MarkAsHidden(bool isHidden);

        /// <summary>
        /// Sends the block flying off the board
        /// </summary>
        void Fly();

        /// <summary>
        /// Drops the block off the board
        /// </summary>
        void Drop();

        /// <summary>
        /// Bounces the block in place
        /// </summary>
        void Bounce();

        /// <summary>
        /// Shakes the block when a shot cannot destroy it
        /// </summary>
        void Stutter();

        /// <summary>
        /// Spreads the column out
        /// </summary>
        void Expand(int numberOfBlocksInColumn);

        /// <summary>
        /// Closes the column up again
        /// </summary>
        void Collapse(int numberOfBlocksInColumn);

        /// <summary>
        /// Makes the block sparkle as part of a hint
        /// </summary>
        /// <param name="order">Place of the block in the hinted triplet</param>
        /// <param name="isLast">True for the last block of the hint</param>
        void Sparkle(int order, bool isLast);

        /// <summary>
        /// Stops the block's sparkles
        /// </summary>
        void CancelSparkle();
    }
}
