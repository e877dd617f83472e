namespace Bellalin.Common.Models.Boards
{
    using System;
    using System.Linq;
    using Bellalin.Common.Models.BoardPieces;
    using Bellalin.Common.Models.Pooling;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Utilities;

    /// <summary>
    /// Fire and forget particle that poofs away.
    /// </summary>
    internal class DustParticle : IBoardParticle, ISpatial
    {
        /// <summary>
        /// Acceleration on the x axis.
        /// </summary>
        private float accelerationX;

        /// <summary>
        /// Acceleration on the y axis.
        /// </summary>
        private float accelerationY;

        /// <summary>
        /// Velocity on the x axis.
        /// </summary>
        private float velocityX;

        /// <summary>
        /// Velocity on the y axis.
        /// </summary>
        private float velocityY;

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
        /// Gets or sets how transparent the effect of the particle should be.
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Gets the scale.
        /// </summary>
        public float Scale { get; private set; }
        
        /// <summary>
        /// Gets the particle type.
        /// </summary>
        public ParticleType ParticleType
        {
            get { return ParticleType.Celebration; }
        }

        /// <summary>
        /// Gets how long the particle still should be alive.  If false, this will be removed from the board.
        /// </summary>
        public bool IsActive
        {
            get { return this.Opacity > 0; }
        }

        /// <summary>
        /// Gets the color mask of the board particle.
        /// </summary>
        public byte ColorMask { get; private set; }

        /// <summary>
        /// Gets the string label to draw.  Unused.
        /// </summary>
        public StringId Text
        {
            get { return StringId.Empty; }
        }

        /// <summary>
        /// Replaces the given particle with a new dust particle.
        /// </summary>
        /// <param name="id">ID we should mark this as.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="fireLeft">If true, dust should be fired leftwards.</param>
        public void Reset(
            uint id,
            float x,
            float y,
            bool fireLeft)
        {
            this.Id = id;
            this.X = x;
            this.Y = y;
            // Z is fixed at 7 for all dust, regardless of caller.
            this.Z = 7;
            // Starting at 0.5 and losing 3 per second, the dust lives about 0.17 seconds.
            this.Opacity = 0.5f;
            this.XRotation = 0;
            this.YRotation = 0;
            // Horizontal speed is 1 to 6 units per second in the fire direction.
            float minX = fireLeft ? -6 : 1;
            float maxX = fireLeft ? -1 : 6;
            this.Scale = 1;
            this.velocityX = RandomHelper.RandomBetween(minX, maxX);
            this.velocityY = RandomHelper.RandomBetween(0, 1);
            // Acceleration opposes the fire direction; 0.1 divided by one 60 fps frame is 6 units
            // per second squared.
            this.accelerationX = (fireLeft ? .1f : -.1f) / .016666668f;
            this.accelerationY = -18;
        }

        /// <summary>
        /// Updates time offsets and the position of the particle.
        /// </summary>
        /// <param name="elapsedTime">Seconds since the last frame.</param>
        public void Update(float elapsedTime)
        {
            this.X += this.velocityX * elapsedTime;
            this.Y += this.velocityY * elapsedTime;

            // Clamped at zero so IsActive turns false and the opacity never goes negative.
            this.Opacity = Math.Max(0, this.Opacity - (elapsedTime * 3f));

            // Once speed is small the braking stops, so it does not reverse the dust's direction;
            // it can still overshoot past zero in one step.
            if (Math.Abs(this.velocityX) > .005f)
            {
                this.velocityX += this.accelerationX * elapsedTime;
            }

            this.velocityY += this.accelerationY * elapsedTime;
        }

        /// <summary>
        /// Forces the particle to be inactive no matter what.
        /// </summary>
        public void ForceInactive()
        {
            this.Opacity = 0;
        }
    }
}
