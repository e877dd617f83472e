using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A short-lived effect drawn on a board
    /// </summary>
    public interface IBoardParticle : ISpatial
    {
        /// <summary>
        /// Gets the id of the particle, unique in its container
        /// </summary>
        uint Id { get; }

        /// <summary>
        /// Gets the kind of particle
        /// </summary>
        ParticleType ParticleType { get; }

        /// <summary>
        /// Gets whether the particle is still shown
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets the colours of the particle
        /// </summary>
        byte ColorMask { get; }

        /// <summary>
        /// Gets the size of the particle
        /// </summary>
        float Scale { get; }

        /// <summary>
        /// Gets the text shown by the particle, if any
        /// </summary>
        StringId Text { get; }

        /// <summary>
        /// Advances the particle
        /// </summary>
        void Update(float elapsedTime);

        /// <summary>
        /// Ends the particle at once
        /// </summary>
        void ForceInactive();
    }
}
