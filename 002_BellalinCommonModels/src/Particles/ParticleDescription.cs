using System;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Particles
{
    /// <summary>
    /// Describes a burst of standard particles: how many, for how long, and the ranges their
    /// position, speed, scale, colour and opacity are drawn from. Built with the chained setters
    /// (Emit(30).Over(0.5f).RunFor(4f)...)
    /// </summary>
    public class ParticleDescription
    {
        /// <summary>
        /// Creates a description of one particle for one second, full opacity and unit scale
        /// </summary>
        /// <param name="particleName">The shape of the particles</param>
        /// <param name="coordinatesAreInLogicalSpace">True when positions are in board (logical) space, false for world space</param>
        public ParticleDescription(ParticleName particleName, bool coordinatesAreInLogicalSpace)
        {
            this.ParticleName = particleName;
            this.CoordinatesAreInLogicalSpace = coordinatesAreInLogicalSpace;
            this.NumberOfParticles = 1;
            this.Lifetime = 1f;
            this.StartingOpacity = 1f;
            this.ScaleRange = new Vector2(1f, 1f);
            this.ColorRGB = new Vector3(1f, 1f, 1f);
            this.RandomizedColorMask = 255;
        }

        public ParticleName ParticleName { get; private set; }

        public bool CoordinatesAreInLogicalSpace { get; private set; }

        public int NumberOfParticles { get; private set; }

        /// <summary>Seconds over which the particles are created</summary>
        public float CreateOverTime { get; private set; }

        /// <summary>Seconds before the first particle starts</summary>
        public float Delay { get; private set; }

        /// <summary>Seconds each particle lives</summary>
        public float Lifetime { get; private set; }

        public float Torque { get; private set; }

        public float Damping { get; private set; }

        /// <summary>Added to the velocity every frame</summary>
        public Vector3 Acceleration { get; private set; }

        public float StartingOpacity { get; private set; }

        /// <summary>Opacity lost per second</summary>
        public float OpacityVelocity { get; private set; }

        /// <summary>Range the opacity lost per second is drawn from; zero to use OpacityVelocity</summary>
        public Vector2 OpacityVelocityRange { get; private set; }

        /// <summary>Scale lost per second</summary>
        public float ScaleRate { get; private set; }

        public Vector2 ScaleRange { get; private set; }

        /// <summary>Gives the scale from the speed drawn on the theta path, when set</summary>
        public Func<float, float> ScaleWithVelocityFunction { get; private set; }

        /// <summary>Colour mask the colour is drawn from; 255 tints ColorRGB instead</summary>
        public byte RandomizedColorMask { get; private set; }

        public Vector3 ColorRGB { get; private set; }

        public Vector2 HorizontalPositionRange { get; private set; }

        public Vector2 VerticalPositionRange { get; private set; }

        public float Z { get; private set; }

        public Vector2 HorizontalVelocityRange { get; private set; }

        public Vector2 VerticalVelocityRange { get; private set; }

        /// <summary>Range of directions, in degrees (90 is up); zero to use the horizontal and vertical ranges</summary>
        public Vector2 VelocityTheta { get; private set; }

        /// <summary>Range of speeds along VelocityTheta</summary>
        public Vector2 VelocityMagnitude { get; private set; }

        public ParticleDescription Emit(int numberOfParticles)
        {
            this.NumberOfParticles = numberOfParticles;
            return this;
        }

        public ParticleDescription Over(float seconds)
        {
            this.CreateOverTime = seconds;
            return this;
        }

        public ParticleDescription RunFor(float seconds)
        {
            this.Lifetime = seconds;
            return this;
        }

        public ParticleDescription Spin(float torque)
        {
            this.Torque = torque;
            return this;
        }

        public ParticleDescription WithFriction(float damping)
        {
            this.Damping = damping;
            return this;
        }

        /// <summary>
        /// Fades a fully opaque particle out over the given seconds
        /// </summary>
        public ParticleDescription FadeOut(float seconds)
        {
            this.OpacityVelocity = seconds > 0f ? 1f / seconds : 0f;
            return this;
        }

        public ParticleDescription StartingSpeedUsingTheta(float minimumTheta, float maximumTheta, float minimumSpeed, float maximumSpeed)
        {
            this.VelocityTheta = new Vector2(minimumTheta, maximumTheta);
            this.VelocityMagnitude = new Vector2(minimumSpeed, maximumSpeed);
            return this;
        }

        public ParticleDescription StartingSpeedsBetween(float minimumHorizontal, float maximumHorizontal, float minimumVertical, float maximumVertical)
        {
            this.HorizontalVelocityRange = new Vector2(minimumHorizontal, maximumHorizontal);
            this.VerticalVelocityRange = new Vector2(minimumVertical, maximumVertical);
            return this;
        }

        public ParticleDescription WithGravity(float gravity)
        {
            this.Acceleration = new Vector3(0f, gravity, 0f);
            return this;
        }

        public ParticleDescription WithStartingOpacity(float opacity)
        {
            this.StartingOpacity = opacity;
            return this;
        }

        public ParticleDescription WithRandomStartingColor(byte colorMask)
        {
            this.RandomizedColorMask = colorMask;
            return this;
        }

        public ParticleDescription ScaleBetween(float minimum, float maximum)
        {
            this.ScaleRange = new Vector2(minimum, maximum);
            return this;
        }

        public ParticleDescription StartingBetween(float minimumX, float minimumY, float maximumX, float maximumY)
        {
            this.HorizontalPositionRange = new Vector2(minimumX, maximumX);
            this.VerticalPositionRange = new Vector2(minimumY, maximumY);
            return this;
        }

        public ParticleDescription AtZ(float z)
        {
            this.Z = z;
            return this;
        }
    }
}
