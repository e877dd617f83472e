namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Throws up dust across a board when it is hit hard
    /// </summary>
    public interface IShockWave
    {
        /// <summary>
        /// Throws dust out to both sides from a column position
        /// </summary>
        void LaunchParticles(float x);

        /// <summary>
        /// Throws one puff of dust
        /// </summary>
        void LaunchParticle(float x, float y, float vx, float vy, bool isFront);
    }
}
