using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// The player's ship at the bottom of the board
    /// </summary>
    public interface IShip : IBoardPiece
    {
        /// <summary>
        /// Gets the character flying the ship
        /// </summary>
        int CharacterIndex { get; }

        /// <summary>
        /// Gets the guide from the ship to its target
        /// </summary>
        ShipGuide ShipGuide { get; }

        /// <summary>
        /// Gets or sets whether the guide is hidden
        /// </summary>
        bool HideGuide { get; set; }

        /// <summary>
        /// Gets the block the ship aims at, or null
        /// </summary>
        IBlock TargetedBlock { get; }

        /// <summary>
        /// Gets the block the second shot of a double shot would hit, or null
        /// </summary>
        IBlock DoubleShotTargetedBlock { get; }

        /// <summary>
        /// Gets or sets the character's animation
        /// </summary>
        CharacterAnimationState AnimationState { get; set; }

        /// <summary>
        /// Gets whether the ship may move
        /// </summary>
        bool CanMove { get; }

        /// <summary>
        /// Gets whether the ship may fire
        /// </summary>
        bool CanFire { get; }

        /// <summary>
        /// Gets whether the ship is dancing
        /// </summary>
        bool IsDancing { get; }

        /// <summary>
        /// Gets or sets whether the final shot of the round has been fired
        /// </summary>
        bool HasFiredFinalShot { get; set; }

        /// <summary>
        /// Gets or sets the number of shots fired at once
        /// </summary>
        int NumberOfShotsPerFire { get; set; }

        /// <summary>
        /// Gets the sound of the ship firing
        /// </summary>
        SoundEffect FireSound { get; }

        /// <summary>
        /// Works out which block the ship aims at
        /// </summary>
        void RecalculateTargetedBlock();

        /// <summary>
        /// Fires a missile at the block
        /// </summary>
        void FireWeapon(IBlock targetedBlock, bool isFinalShot, bool isFinalLosingShot);

        /// <summary>
        /// Fires a dud that bounces off the block
        /// </summary>
        void MisfireWeapon(IBlock targetedBlock);

        /// <summary>
        /// Slides the ship to the leftmost column
        /// </summary>
        void SlideLeft();

        /// <summary>
        /// Slides the ship to the rightmost column
        /// </summary>
        void SlideRight();

        /// <summary>
        /// Pulses the guide
        /// </summary>
        void PulseGuide();

        /// <summary>
        /// Makes the ship dance around the board in victory
        /// </summary>
        void Dance(int numberOfColumns, int numberOfRows);
    }
}
