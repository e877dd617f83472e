namespace Bellalin.Common.Models.Boards
{
    using System;
    using System.Linq;
    using Bellalin.Common.Models.BoardPieces;
    using Bellalin.Common.Models.Pooling;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Common functionality for all board particles.
    /// </summary>
    public class BoardParticle : IBoardParticle, ISpatial
    {
        /// <summary>
        /// Velocity in the x axis.
        /// </summary>
        private float velocityX;

        /// <summary>
        /// Velocity in the y axis.
        /// </summary>
        private float velocityY;

        /// <summary>
        /// Velocity in the z axis.
        /// </summary>
        private float velocityZ;

        /// <summary>
        /// Rotational velocity.
        /// </summary>
        private float rotationalVelocity;

        /// <summary>
        /// Opacity multiplier.
        /// </summary>
        private float opacityMultiplier;

        /// <summary>
        /// Current age of this particle.
        /// </summary>
        private float totalTimeSinceParticleCreation;

        /// <summary>
        /// Gets the ID of the particle.
        /// </summary>
        public uint Id { get; private set; }

        /// <summary>
        /// Gets or sets the x position.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Gets or sets the y position.
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Gets or sets the z position.
        /// </summary>
        public float Z { get; set; }

        /// <summary>
        /// Gets or sets the offset in the y axis to apply just to the model.
        /// </summary>
        public float YOffset { get; set; }

        /// <summary>
        /// Gets or sets the offset in the z axis to apply just to the model.
        /// </summary>
        public float ZOffset { get; set; }

        /// <summary>
        /// Gets or sets the x axis rotation.
        /// </summary>
        public float XRotation { get; set; }

        /// <summary>
        /// Gets or sets the y axis rotation.
        /// </summary>
        public float YRotation { get; set; }

        /// <summary>
        /// Gets or sets the z axis rotation.
        /// </summary>
        public float ZRotation { get; set; }

        /// <summary>
        /// Gets the color mask of the board particle.
        /// </summary>
        public byte ColorMask { get; private set; }
        
        /// <summary>
        /// Gets the scale.
        /// </summary>
        public float Scale { get; private set; }

        /// <summary>
        /// Gets how transparent the effect of the particle should be.
        /// </summary>
        public float Opacity
        {
            get
            {
                // Lifetime is fixed at half a second; the multiplier turns age into progress from
                // 0 to 1.
                float progress = this.totalTimeSinceParticleCreation / 0.5f;
                if (progress >= 1)
                {
                    // Past the lifetime the opacity is zero, which also makes IsActive false and
                    // lets the container remove it.
                    return 0;
                }

                // There's something about x^4 that just feels good, so playing up the low end of that: (1 - x)^4
                float oneMinusProgressFourth = 1 - progress;
                oneMinusProgressFourth *= oneMinusProgressFourth;
                oneMinusProgressFourth *= oneMinusProgressFourth;

                // progress * (1 - progress)^4 peaks at progress 0.2 with 0.2 * 0.4096 = 0.08192;
                // 12.207031 is about 1 / 0.08192, scaling that peak to 1 before the multiplier.
                return progress * oneMinusProgressFourth * 12.207031f * this.opacityMultiplier;
            }

            set
            {
                // Opacity is derived from age only; ForceInactive is the way to end the particle
                // early.
                throw new NotImplementedException("Opacity for BoardParticle cannot be set directly.");
            }
        }

        /// <summary>
        /// Gets the particle type.
        /// </summary>
        public ParticleType ParticleType
        {
            get { return ParticleType.Missile; }
        }

        /// <summary>
        /// Gets how long the particle still should be alive.  If false, this will be removed from the board.
        /// </summary>
        public bool IsActive
        {
            get { return this.Opacity > 0; }
        }
        
        /// <summary>
        /// Gets the string label to draw.  Unused.
        /// </summary>
        public StringId Text
        {
            get { return StringId.Empty; }
        }
        
        /// <summary>
        /// Replaces the given particle with a new board particle.
        /// </summary>
        /// <param name="id">ID we should mark this as.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="z">Z position.</param>
        /// <param name="vx">X velocity.</param>
        /// <param name="vy">Y velocity.</param>
        /// <param name="vz">Z velocity.</param>
        /// <param name="rotation">Rotation.</param>
        /// <param name="rotationalVelocity">Rotational velocity.</param>
        /// <param name="colorMask">Color of the particle.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="opacityMultiplier">A multiplier to apply to the opacity.</param>
        public void Reset(uint id, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, byte colorMask, float scale, float opacityMultiplier)
        {
            this.Id = id;
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.velocityX = vx;
            this.velocityY = vy;
            this.velocityZ = vz;
            // YRotation is cleared again a few lines below, so the rotation argument has no
            // lasting effect.
            this.YRotation = rotation;
            this.rotationalVelocity = rotationalVelocity;
            this.ColorMask = colorMask;
            this.XRotation = 0;
            this.YRotation = 0;
            this.Scale = scale;
            this.opacityMultiplier = opacityMultiplier;
            // Starts at 0.1 s of age, so the first frame opacity is already rising rather than
            // zero, and IsActive is true at once.
            this.totalTimeSinceParticleCreation = 0.1f;
        }

        /// <summary>
        /// Updates time offsets and the position of the particle.
        /// </summary>
        /// <param name="elapsedTime">Seconds since the last frame.</param>
        public void Update(float elapsedTime)
        {
            // Velocity is per frame, not per second, so movement speed depends on frame rate while
            // age uses elapsedTime.
            this.X += this.velocityX;
            this.Y += this.velocityY;
            this.Z += this.velocityZ;

            // Each frame keeps 98% of the velocity; after 50 frames about 36% remains.
            this.velocityX *= 0.98f;
            this.velocityY *= 0.98f;
            this.velocityZ *= 0.98f;

            this.YRotation += this.rotationalVelocity;
            this.rotationalVelocity *= 0.98f;

            this.totalTimeSinceParticleCreation += elapsedTime;
        }

        /// <summary>
        /// Forces the particle to be inactive no matter what.
        /// </summary>
        public void ForceInactive()
        {
            // Any age of 0.5 s or more makes opacity zero; this large value does that regardless
            // of later updates.
            this.totalTimeSinceParticleCreation = 10000;
        }
    }
}
