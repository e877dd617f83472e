using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A particle that drifts with a velocity and fades out over a fixed lifetime
    /// </summary>
    public abstract class TimedBoardParticle : IBoardParticle
    {
        /// <summary>
        /// Velocity in rows a second
        /// </summary>
        protected float VelocityX;

        /// <summary>
        /// Velocity in rows a second
        /// </summary>
        protected float VelocityY;

        /// <summary>
        /// Velocity in rows a second
        /// </summary>
        protected float VelocityZ;

        /// <summary>
        /// Rotation speed in radians a second
        /// </summary>
        protected float RotationalVelocity;

        /// <summary>
        /// Age of the particle in seconds
        /// </summary>
        protected float Age;

        /// <summary>
        /// Opacity at the start of the particle's life
        /// </summary>
        protected float StartingOpacity = 1f;

        public uint Id { get; private set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public float YOffset { get; set; }

        public float ZOffset { get; set; }

        public float XRotation { get; set; }

        public float YRotation { get; set; }

        public float ZRotation { get; set; }

        public float Opacity { get; set; }

        public float Scale { get; protected set; }

        public byte ColorMask { get; protected set; }

        public StringId Text { get; protected set; }

        /// <summary>
        /// Gets a number shown with the text, if any
        /// </summary>
        public int Value { get; protected set; }

        /// <summary>
        /// Gets whether the particle is drawn in front of the board
        /// </summary>
        public bool IsFront { get; protected set; }

        public abstract ParticleType ParticleType { get; }

        /// <summary>
        /// Gets how long the particle lives, in seconds
        /// </summary>
        protected abstract float Lifetime { get; }

        public bool IsActive
        {
            get { return Age < Lifetime; }
        }

        /// <summary>
        /// Starts the particle's life at a position
        /// </summary>
        protected void Start(uint id, float x, float y, float z)
        {
            Id = id;
            X = x;
            Y = y;
            Z = z;
            YOffset = 0f;
            ZOffset = 0f;
            XRotation = 0f;
            YRotation = 0f;
            ZRotation = 0f;
            Scale = 1f;
            ColorMask = 255;
            Text = StringId.Empty;
            Value = 0;
            VelocityX = 0f;
            VelocityY = 0f;
            VelocityZ = 0f;
            RotationalVelocity = 0f;
            Age = 0f;
            Opacity = StartingOpacity;
        }

        public virtual void Update(float elapsedTime)
        {
            Age += elapsedTime;
            X += VelocityX * elapsedTime;
            Y += VelocityY * elapsedTime;
            Z += VelocityZ * elapsedTime;
            ZRotation += RotationalVelocity * elapsedTime;
            Opacity = IsActive ? StartingOpacity * (1f - Age / Lifetime) : 0f;
        }

        public void ForceInactive()
        {
            Age = Lifetime;
            Opacity = 0f;
        }
    }
}
