/*
 * Tracks how many top rows the marathon glass keeps filled, and eases its drawn position towards
 * that count. Reset caps the count one row short of the board height and makes that cap the
 * ceiling for PushDown. PushUp lowers the count but never below zero. Each push that changes the
 * count plays the divider sound. Update then moves Y towards the count at four rows a second.
 */
using System;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// The marathon glass of a board
    /// </summary>
    public class RequiredRowGuide : IRequiredRowGuide
    {
        /// <summary>
        /// Rows a second the drawn glass moves
        /// </summary>
        private const float Speed = 4f;

        private readonly int numberOfColumns;
        private readonly int numberOfRows;
        private readonly ISimulation simulation;
        private readonly ISoundPlayer soundPlayer;
        /// <summary>
        /// Set by Reset; PushDown never lets the count grow past it.
        /// </summary>
        private int maximumRequiredRows;

        public RequiredRowGuide(int requiredNumberOfRows, int numberOfColumns, int numberOfRows, ISimulation simulation, ISoundPlayer soundPlayer)
        {
            this.numberOfColumns = numberOfColumns;
            this.numberOfRows = numberOfRows;
            this.simulation = simulation;
            this.soundPlayer = soundPlayer;
            Reset(requiredNumberOfRows);
        }

        public bool IsVisible
        {
            get { return RequiredNumberOfRows > 0; }
        }

        public int RequiredNumberOfRows { get; private set; }

        public float Y { get; private set; }

        public bool ShouldAddRow(int row)
        {
            return IsVisible && row < RequiredNumberOfRows;
        }

        public void PushUp()
        {
            if (RequiredNumberOfRows > 0)
            {
                RequiredNumberOfRows--;
                soundPlayer.Play(SoundEffect.MarathonDividerPushed);
            }
        }

        public void PushDown()
        {
            if (RequiredNumberOfRows < maximumRequiredRows)
            {
                RequiredNumberOfRows++;
                soundPlayer.Play(SoundEffect.MarathonDividerPushed);
            }
        }

        public void Reset(int requiredNumberOfRows)
        {
            // Keeps at least one row free: on a 12-row board, a request of 15 rows gives 11.
            maximumRequiredRows = Math.Min(requiredNumberOfRows, numberOfRows - 1);
            RequiredNumberOfRows = maximumRequiredRows;
            // Y jumps straight to the new count, so a reset is not animated.
            Y = RequiredNumberOfRows;
        }

        public void Update(float elapsedTime)
        {
            var step = Speed * elapsedTime;
            // Snapping to the count once within one step stops Y from overshooting; at 60 frames a
            // second, a step is about 0.067 rows.
            if (Math.Abs(RequiredNumberOfRows - Y) <= step)
                Y = RequiredNumberOfRows;
            else
                Y += Math.Sign(RequiredNumberOfRows - Y) * step;
        }
    }
}
