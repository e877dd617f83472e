namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// The marathon glass: a line that keeps a number of rows filled at the top of the board
    /// </summary>
    public interface IRequiredRowGuide
    {
        /// <summary>
        /// Gets whether the glass is in play
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the number of rows the glass keeps filled
        /// </summary>
        int RequiredNumberOfRows { get; }

        /// <summary>
        /// Gets the drawn position of the glass, in rows from the top, moving towards <see cref="RequiredNumberOfRows"/>
        /// </summary>
        float Y { get; }

        /// <summary>
        /// Gets whether removing a block from the row means a new row must be added
        /// </summary>
        bool ShouldAddRow(int row);

        /// <summary>
        /// Raises the glass one row
        /// </summary>
        void PushUp();

        /// <summary>
        /// Lowers the glass one row
        /// </summary>
        void PushDown();

        /// <summary>
        /// Puts the glass back at the given number of rows
        /// </summary>
        void Reset(int requiredNumberOfRows);

        /// <summary>
        /// Moves the drawn glass
        /// </summary>
        void Update(float elapsedTime);
    }
}
