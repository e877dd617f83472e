/*
 * Stands in for the marathon glass on boards that have none: it is never visible, keeps zero rows
 * filled, never asks for a new row, and does nothing when pushed, reset or updated.
 */
namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// The marathon glass of a mode that has none
    /// </summary>
    public class NullRequiredRowGuide : IRequiredRowGuide
    {
        public bool IsVisible
        {
            get { return false; }
        }

        public int RequiredNumberOfRows
        {
            get { return 0; }
        }

        public float Y
        {
            get { return 0f; }
        }

        /// <summary>
        /// Returning false means removing a block never leads to a new row being added.
        /// </summary>
        public bool ShouldAddRow(int row)
        {
            return false;
        }

        public void PushUp()
        {
        }

        public void PushDown()
        {
        }

        public void Reset(int requiredNumberOfRows)
        {
        }

        public void Update(float elapsedTime)
        {
        }
    }
}
