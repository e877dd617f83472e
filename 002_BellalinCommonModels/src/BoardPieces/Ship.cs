/*
 * Represents the player's ship, which keeps its column on the board, picks the lowest hittable
 * block in that column, and fires missiles or duds at it. Each change to Column and each
 * FireWeapon call runs RecalculateTargetedBlock. FireWeapon marks the hit block as scheduled for
 * removal, so the recalculation that follows aims at the next block up. Update moves the guide
 * every frame, then either plays any queued dance states or runs the base update. While a dance is
 * queued, CanMove and CanFire are false.
 */
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// The player's ship: it sits on the bottom row, moves between columns and fires at the
    /// lowest block of its column
    /// </summary>
    public class Ship : BoardPiece, IShip
    {
        /// <summary>
        /// Rows a second a missile flies
        /// </summary>
        public const float MissileSpeed = 30f;

        /// <summary>
        /// Board the ship sits on
        /// </summary>
        private readonly IBoard board;

        /// <summary>
        /// Animations such as the victory dance
        /// </summary>
        private readonly StateManager<IState> stateManager;

        /// <summary>
        /// Backing field for <see cref="Column"/>
        /// </summary>
        private int column;

        /// <summary>
        /// Creates a ship on the board
        /// </summary>
        public Ship(IBoard board, int column, int row, int characterIndex, bool isThumbnail)
        {
            // The constructor writes the backing field rather than Column, so no target is worked
            // out here: TargetedBlock stays null until Column is assigned or
            // RecalculateTargetedBlock is called. X and Y start equal to Column and Row, so the
            // boot-up check in Update passes on the first update that isn't dancing, unless X or Y
            // change before then.
            this.board = board;
            this.stateManager = new StateManager<IState>();
            this.column = column;
            Row = row;
            X = column;
            Y = row;
            CharacterIndex = characterIndex;
            IsThumbnail = isThumbnail;
            ShipGuide = new ShipGuide();
            NumberOfShotsPerFire = 1;
            AnimationState = CharacterAnimationState.BootUp;
        }

        /// <inheritdoc />
        public override PieceType PieceType
        {
            get { return PieceType.Ship; }
        }

        /// <inheritdoc />
        public override int Column
        {
            get
            {
                return column;
            }

            set
            {
                column = value;
                // Recalculates on every assignment, even when the value is unchanged, so assigning
                // the same column refreshes a stale target.
                RecalculateTargetedBlock();
            }
        }

        /// <inheritdoc />
        public int CharacterIndex { get; private set; }

        /// <summary>
        /// Gets whether the ship belongs to a thumbnail board
        /// </summary>
        public bool IsThumbnail { get; private set; }

        /// <inheritdoc />
        public ShipGuide ShipGuide { get; private set; }

        /// <inheritdoc />
        public bool HideGuide { get; set; }

        /// <inheritdoc />
        public IBlock TargetedBlock { get; private set; }

        /// <inheritdoc />
        public IBlock DoubleShotTargetedBlock { get; private set; }

        /// <inheritdoc />
        public CharacterAnimationState AnimationState { get; set; }

        /// <summary>
        /// Gets whether the ship is dancing
        /// </summary>
        public bool IsDancing
        {
            // True while the state manager holds any queued state, not only a HappyDance.
            get { return stateManager.Count > 0; }
        }

        /// <inheritdoc />
        public bool CanMove
        {
            // All four conditions must hold. A ship that has fired its final shot stays frozen
            // until Update clears that flag.
            get { return IsActive && IsAlive && !HasFiredFinalShot && !IsDancing; }
        }

        /// <inheritdoc />
        public bool CanFire
        {
            get { return CanMove; }
        }

        /// <inheritdoc />
        public bool HasFiredFinalShot { get; set; }

        /// <inheritdoc />
        public int NumberOfShotsPerFire { get; set; }

        /// <inheritdoc />
        public SoundEffect FireSound
        {
            // The last shot always plays its own sound, whatever the character.
            get { return HasFiredFinalShot ? SoundEffect.LastShotFired : CalculateFireSound(CharacterIndex); }
        }

        /// <summary>
        /// Gets the sound of the character's ship moving on the map
        /// </summary>
        public static SoundEffect CalculateMoveSound(int characterIndex)
        {
            // The index is cast without a range check. Any value with no case, including
            // negatives, falls through to the gray blob sound, and CalculateFireSound does the
            // same.
            switch ((AvatarType)characterIndex)
            {
                case AvatarType.GoblinKing:
                    return SoundEffect.GoblinKingMove;
                case AvatarType.LichKing:
                    return SoundEffect.LichKingMove;
                case AvatarType.JungleKing:
                    return SoundEffect.JungleKingMove;
                case AvatarType.SausageKing:
                    return SoundEffect.SausageKingMove;
                case AvatarType.QueenBee:
                    return SoundEffect.QueenBeeMove;
                case AvatarType.QueenOfTheNile:
                    return SoundEffect.NileQueenMove;
                case AvatarType.SeaQueen:
                    return SoundEffect.SeaQueenMove;
                case AvatarType.SnowQueen:
                    return SoundEffect.IceQueenMove;
                case AvatarType.DancingQueen:
                    return SoundEffect.DancingQueenMove;
                case AvatarType.HomecomingKing:
                    return SoundEffect.HomecomingKingMove;
                case AvatarType.QueenOfHearts:
                    return SoundEffect.HeartsMove;
                case AvatarType.TheKing:
                    return SoundEffect.TheKingMove;
                default:
                    return SoundEffect.GrayBlobMove;
            }
        }

        /// <summary>
        /// Gets the sound of the character's ship firing
        /// </summary>
        public static SoundEffect CalculateFireSound(int characterIndex)
        {
            switch ((AvatarType)characterIndex)
            {
                case AvatarType.GoblinKing:
                    return SoundEffect.GoblinFireWeapon;
                case AvatarType.LichKing:
                    return SoundEffect.LichFireWeapon;
                case AvatarType.JungleKing:
                    return SoundEffect.JungleFireWeapon;
                case AvatarType.SausageKing:
                    return SoundEffect.SausageFireWeapon;
                case AvatarType.QueenBee:
                    return SoundEffect.QueenBeeFireWeapon;
                case AvatarType.QueenOfTheNile:
                    return SoundEffect.QueenOfTheNileFireWeapon;
                case AvatarType.SeaQueen:
                    return SoundEffect.SeaQueenFireWeapon;
                case AvatarType.SnowQueen:
                    return SoundEffect.SnowQueenFireWeapon;
                case AvatarType.DancingQueen:
                    return SoundEffect.DancingQueenFireWeapon;
                case AvatarType.HomecomingKing:
                    return SoundEffect.HomecomingKingFireWeapon;
                case AvatarType.QueenOfHearts:
                    return SoundEffect.QueenOfHeartsFireWeapon;
                case AvatarType.TheKing:
                    return SoundEffect.TheKingFireWeapon;
                default:
                    return SoundEffect.GrayBlobFireWeapon;
            }
        }

        /// <inheritdoc />
        public void RecalculateTargetedBlock()
        {
            TargetedBlock = null;
            DoubleShotTargetedBlock = null;
            // Both targets were cleared just above, so a missing board or an out-of-range column
            // leaves the ship with no target.
            if (board == null || column < 0 || column >= board.Columns.Length)
                return;

            // Columns run top to bottom, so the ship's target is the lowest block it can hit.
            var blocks = board.Columns[column];
            // Walks from the last index, the bottom of the column, upward. For example, with
            // blocks [A, B, C] where C is already scheduled for a missile, C is skipped, B becomes
            // TargetedBlock and A becomes DoubleShotTargetedBlock, and the loop stops.
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                var block = blocks[i];
                if (!block.IsAlive || block.IsPassThrough || block.IsScheduledToBeRemovedByMissile)
                    continue;

                if (TargetedBlock == null)
                {
                    TargetedBlock = block;
                }
                else
                {
                    DoubleShotTargetedBlock = block;
                    break;
                }
            }
        }

        /// <inheritdoc />
        public void FireWeapon(IBlock targetedBlock, bool isFinalShot, bool isFinalLosingShot)
        {
            // Firing with no target does nothing: no animation and no missile.
            if (targetedBlock == null)
                return;

            AnimationState = CharacterAnimationState.JustShot;
            // Only destroyable blocks are marked. An indestructible target stays eligible, so the
            // next recalculation picks it again.
            targetedBlock.IsScheduledToBeRemovedByMissile = targetedBlock.CanBeDestroyed;
            // A final shot flies at half speed, 15 rows a second instead of 30.
            board.Add(new Missile(board, this, targetedBlock, isFinalShot ? MissileSpeed / 2f : MissileSpeed));
            // Runs after the block is marked, so the recalculation skips it and the guide moves to
            // the block above.
            RecalculateTargetedBlock();
        }

        /// <inheritdoc />
        public void MisfireWeapon(IBlock targetedBlock)
        {
            if (targetedBlock == null)
                return;

            AnimationState = CharacterAnimationState.JustShot;
            // A dud leaves the block unmarked and skips recalculation, so the target does not
            // change.
            board.Add(new Dud(board, this, targetedBlock, MissileSpeed));
        }

        /// <inheritdoc />
        public void SlideLeft()
        {
            // Goes through the Column setter, so the target is recalculated for the edge column.
            Column = 0;
        }

        /// <inheritdoc />
        public void SlideRight()
        {
            // Uses NumberOfColumns - 1, the last valid index, assuming the board has at least one
            // column.
            Column = board.NumberOfColumns - 1;
        }

        /// <inheritdoc />
        public void PulseGuide()
        {
            ShipGuide.Pulse();
        }

        /// <inheritdoc />
        public void Dance(int numberOfColumns, int numberOfRows)
        {
            // Queues rather than replaces, so repeated calls play several dances in turn.
            // IsDancing stays true, and movement and firing stay blocked, until the queue empties.
            stateManager.Enqueue(new HappyDance(this, numberOfColumns, numberOfRows, 4, 0.5f));
        }

        /// <inheritdoc />
        public override void Update(float elapsedTime)
        {
            // The guide pulse and fade advance even while dancing. The guide is shown only when it
            // isn't hidden and a target exists.
            ShipGuide.Update(elapsedTime);
            ShipGuide.ShowGuide = !HideGuide && TargetedBlock != null;
            if (IsDancing)
            {
                // While dancing, the base update, the final-shot reset and the boot-up check are
                // all skipped for this frame.
                stateManager.Update(elapsedTime);
                return;
            }

            base.Update(elapsedTime);
            // A losing shot with a mistake to spare does not end the round: once it has landed
            // the ship may move and fire again.
            if (HasFiredFinalShot && !board.HasMissiles)
                HasFiredFinalShot = false;
            // Uses exact float equality. Boot-up completes only once X and Y land exactly on the
            // column and row values.
            if (AnimationState == CharacterAnimationState.BootUp && X == Column && Y == Row)
                AnimationState = CharacterAnimationState.BootUpComplete;
        }
    }
}
