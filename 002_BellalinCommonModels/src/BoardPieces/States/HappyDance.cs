namespace Bellalin.Common.Models.BoardPieces.States
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.States;
    using Bellalin.Common.Models.Tweens;
    using Bellalin.Common.Models.Utilities;

    /// <summary>
    /// State for, uh, looking happy.  It's a ship and some sharks, so just go with it.
    /// </summary>
    internal class HappyDance : TweenBasedState
    {
        /// <summary>
        /// Horizontal jumps should be enough to get us from one column to another and back again.
        /// </summary>
        private float[] jumps;

        /// <summary>
        /// The ship we're applying to.
        /// </summary>
        private IShip ship;

        /// <summary>
        /// The maximum number of rows.
        /// </summary>
        private float maxRows;

        /// <summary>
        /// Time of each jump.
        /// </summary>
        private float movementTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="HappyDance" /> class.
        /// </summary>
        /// <param name="ship">Ship to go nuts.</param>
        /// <param name="maxColumns">Maximum number of columns.</param>
        /// <param name="maxRows">Maximum number of rows.</param>
        /// <param name="numberOfJumps">Number of jumps we should go through.</param>
        /// <param name="movementTime">The movement time.</param>
        public HappyDance(IShip ship, int maxColumns, int maxRows, int numberOfJumps, float movementTime)
        {
            this.ship = ship;

            // The array holds the start column, numberOfJumps - 1 random columns and a final
            // middle column, so numberOfJumps + 1 entries in all.
            this.jumps = new float[numberOfJumps + 1];
            this.jumps[0] = this.ship.Column;
            for (int i = 0; i < numberOfJumps - 1; i++)
            {
                this.jumps[i + 1] = this.jumps[i];

                // Rerolls until the target differs from the previous column, so no jump lands
                // where it started; with maxColumns of 1 this loop never ends.
                while (this.jumps[i + 1] == this.jumps[i])
                {
                    // Next(maxColumns) yields 0 to maxColumns - 1, so every random target is a
                    // valid column.
                    this.jumps[i + 1] = RandomHelper.SharedRandom.Next(maxColumns);
                }
            }

            // Always end in the middle.
            this.jumps[numberOfJumps] = maxColumns / 2;
            // Integer division floors the middle: 7 columns end at column 3, 6 columns end at
            // column 3.
            this.maxRows = maxRows;
            this.movementTime = movementTime;
        }

        /// <summary>
        /// Releases memory before being garbage collected.
        /// </summary>
        public override void GCFlush()
        {
            // Clears references after the base flush so the ship and jump table can be collected
            // while this state object is still held.
            base.GCFlush();
            this.ship = null;
            this.jumps = null;
        }

        /// <summary>
        /// Create a tween that will happily dance the ship around.
        /// </summary>
        /// <returns>Tweens for the horizontal movement and for the vertical movement up and down of each jump.</returns>
        protected override Tween[] CreateTween()
        {
            List<Tween> tweens = new List<Tween>();
            // Each jump spends half its time rising and half falling, so the up and down tweens
            // each take halfDuration.
            float halfDuration = this.movementTime / 2;

            for (int i = 1; i < this.jumps.Length; i++)
            {
                // The final entry is the middle column; its jump moves across while rising, then
                // falls back.
                if (i + 1 == this.jumps.Length)
                {
                    // Last jump.
                    Tween xMover = TweenFactory.Tween(this.jumps[i - 1], this.jumps[i], halfDuration);
                    // Jumps run one after another: jump i starts after i - 1 full movement times.
                    xMover.PreDelay = this.movementTime * (i - 1);
                    xMover.UpdateHandler = value => this.ship.X = value;
                    tweens.Add(xMover);

                    // The last jump rises to a quarter of the rows instead of the distance-based
                    // height used by the other jumps.
                    Tween yUp = TweenFactory.Tween(this.ship.Y, this.maxRows / 4, halfDuration);
                    yUp.PreDelay = this.movementTime * (i - 1);
                    yUp.UpdateHandler = value => this.ship.Y = value;
                    tweens.Add(yUp);

                    Tween yDown = TweenFactory.Tween(this.maxRows / 4, this.ship.Y, halfDuration);
                    yDown.PreDelay = (this.movementTime * (i - 1)) + halfDuration;
                    yDown.UpdateHandler = value => this.ship.Y = value;
                    tweens.Add(yDown);
                }
                else
                {
                    Tween xMover = TweenFactory.Tween(this.jumps[i - 1], this.jumps[i], this.movementTime);
                    xMover.PreDelay = this.movementTime * (i - 1);
                    xMover.UpdateHandler = value => this.ship.X = value;
                    tweens.Add(xMover);

                    // The further the jump, the lower we jump, starting from 2/3 of the rows.
                    float maxOffset = (this.maxRows * 2 / 3) - Math.Abs(this.jumps[i - 1] - this.jumps[i]);
                    // this.ship.Y is read when the tweens are built, so every jump starts and ends
                    // at the ship's Y at that moment.
                    Tween yUp = TweenFactory.Tween(this.ship.Y, maxOffset, halfDuration);
                    yUp.PreDelay = this.movementTime * (i - 1);
                    yUp.UpdateHandler = value => this.ship.Y = value;
                    tweens.Add(yUp);

                    Tween yDown = TweenFactory.Tween(maxOffset, this.ship.Y, halfDuration);
                    // The fall starts exactly when the rise ends, halfway through the same jump.
                    yDown.PreDelay = (this.movementTime * (i - 1)) + halfDuration;
                    yDown.UpdateHandler = value => this.ship.Y = value;
                    tweens.Add(yDown);
                }
            }

            return tweens.ToArray();
        }
    }
}
