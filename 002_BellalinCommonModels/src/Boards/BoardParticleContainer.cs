namespace Bellalin.Common.Models.Boards
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.BoardPieces;
    using Bellalin.Common.Models.Pooling;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Responsible for maintaining a collection of board particles for a board.
    /// </summary>
    public class BoardParticleContainer : IBoardParticleContainer
    {
        /// <summary>
        /// List of all particles currently in the board.
        /// </summary>
        private List<IBoardParticle> particles;

        /// <summary>
        /// List of all particles new this frame.
        /// </summary>
        private List<IBoardParticle> newParticles;

        /// <summary>
        /// For clearing the newParticles list.
        /// </summary>
        private bool resetNewParticles;

        // For unique IDs
        private uint lastId;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardParticleContainer" /> class.
        /// </summary>
        public BoardParticleContainer()
        {
            this.lastId = 0;

            this.particles = new List<IBoardParticle>();
            this.newParticles = new List<IBoardParticle>();
            this.IsEnabled = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this board element is currently visible and updateable.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the new particles added this frame.
        /// </summary>
        /// <returns>All new particles added this frame.</returns>
        public IEnumerable<IBoardParticle> GetNewParticlesAdded()
        {
            // A list handed out last frame is cleared only on the next request or add, so callers
            // can read it until then.
            if (this.resetNewParticles)
            {
                this.resetNewParticles = false;
                this.newParticles.Clear();
            }

            // Marks the returned list as consumed; the next call or the next added particle starts
            // a fresh list.
            this.resetNewParticles = true;

            // The same list instance is returned each time and is later cleared in place, so
            // callers should not keep it across frames.
            return this.newParticles;
        }

        /// <summary>
        /// Updates the particles container, removing no longer active particles.
        /// </summary>
        /// <param name="elapsedTime">Time since the last frame, in seconds.</param>
        public void Update(float elapsedTime)
        {
            // Walks backwards so RemoveAt does not shift the indexes still to be visited.
            for (int i = this.particles.Count - 1; i >= 0; i--)
            {
                IBoardParticle particle = this.particles[i];

                // An inactive particle is removed without a final update; an active one is updated
                // even if this update makes it inactive.
                if (particle.IsActive)
                {
                    particle.Update(elapsedTime);
                }
                else
                {
                    this.particles.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds an after image wherever a shark was.
        /// </summary>
        /// <param name="characterIndex">Index of the character.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="z">Z position.</param>
        /// <param name="rotationZ">Z rotation.</param>
        /// <param name="startingTransparency">Starting transparency.</param>
        public void AddAfterImageParticle(int characterIndex, float x, float y, float z, float rotationZ, float startingTransparency)
        {
            // When disabled, no particle is created and lastId is not advanced.
            if (this.IsEnabled)
            {
                // Pre-increment makes the first ID 1, so 0 is never handed out; IDs wrap after
                // uint.MaxValue.
                this.AddParticle(PoolManager.GetNewAfterImageParticle(
                    ++this.lastId,
                    characterIndex,
                    x,
                    y,
                    z,
                    rotationZ,
                    startingTransparency));
            }
        }

        /// <summary>
        /// Adds an after image wherever a block type was.
        /// </summary>
        /// <param name="blockType">Type of block to add an after image for.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="z">Z position.</param>
        /// <param name="rotationZ">Z rotation.</param>
        public void AddBlockAfterImageParticle(BlockType blockType, float x, float y, float z, float rotationZ)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewBlockAfterImageParticle(
                    ++this.lastId,
                    blockType,
                    x,
                    y,
                    z,
                    rotationZ));
            }
        }

        /// <summary>
        /// Adds a board particle at the given location.
        /// </summary>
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
        public void AddBoardParticle(float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, byte colorMask, float scale, float opacityMultiplier)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewBoardParticle(
                    ++this.lastId,
                    x,
                    y,
                    z,
                    vx,
                    vy,
                    vz,
                    rotation,
                    rotationalVelocity,
                    colorMask,
                    scale,
                    opacityMultiplier));
            }
        }

        /// <summary>
        /// Adds a dust particle.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="fireLeft">If true, the dust is fired towards the left.</param>
        public void AddDustParticle(float x, float y, bool fireLeft)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewDustParticle(++this.lastId, x, y, fireLeft));
            }
        }

        /// <summary>
        /// Adds a match3 particle.
        /// </summary>
        /// <param name="colorMask">Color of the particle.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="text">String to display.</param>
        /// <param name="value">Value to display.</param>
        public void AddMatch3Particle(byte colorMask, float x, float y, StringId text, int value)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewMatch3Particle(++this.lastId, colorMask, x, y, text, value));
            }
        }

        /// <summary>
        /// Adds a color identifier particle.
        /// </summary>
        /// <param name="colorMask">Color of the particle.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="text">String to display.</param>
        public void AddColorIdentifierParticle(byte colorMask, float x, float y, StringId text)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewColorIdentifierParticle(++this.lastId, colorMask, x, y, text));
            }
        }

        /// <summary>
        /// Adds a sequence count particle.
        /// </summary>
        /// <param name="colorMask">Color of the particle.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="text">String to display.</param>
        public void AddSequenceCountParticle(byte colorMask, float x, float y, StringId text)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(PoolManager.GetNewSequenceCountParticle(++this.lastId, colorMask, x, y, text));
            }
        }

        /// <summary>
        /// Adds a shockwave dust particle.
        /// </summary>
        /// <param name="shockWaveSettings">Settings for the shock wave.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="z">Z position.</param>
        /// <param name="vx">X velocity.</param>
        /// <param name="vy">Y velocity.</param>
        /// <param name="vz">Z velocity.</param>
        /// <param name="rotation">Rotation.</param>
        /// <param name="rotationalVelocity">Rotational velocity.</param>
        /// <param name="isFront">If true, dust is in the front.</param>
        public void AddShockWaveDustParticle(ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(
                    PoolManager.GetNewShockWaveDust(
                        ++this.lastId,
                        shockWaveSettings,
                        x,
                        y,
                        z,
                        vx,
                        vy,
                        vz,
                        rotation,
                        rotationalVelocity,
                        isFront));
            }
        }
        
        /// <summary>
        /// Adds a poof dust particle.
        /// </summary>
        /// <param name="shockWaveSettings">Settings for the shock wave.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="z">Z position.</param>
        /// <param name="vx">X velocity.</param>
        /// <param name="vy">Y velocity.</param>
        /// <param name="vz">Z velocity.</param>
        /// <param name="rotation">Rotation.</param>
        /// <param name="rotationalVelocity">Rotational velocity.</param>
        /// <param name="isFront">If true, dust is in the front.</param>
        public void AddPoofDustParticle(ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(
                    PoolManager.GetNewPoofDust(
                        ++this.lastId,
                        shockWaveSettings,
                        x,
                        y,
                        z,
                        vx,
                        vy,
                        vz,
                        rotation,
                        rotationalVelocity,
                        isFront));
            }
        }
        
        /// <summary>
        /// Adds a pattern complete particle.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="order">The order of the matches collected.</param>
        public void AddPatternCompleteParticle(float x, float y, int order)
        {
            if (this.IsEnabled)
            {
                // The order argument is not passed on, so it has no effect on the particle.
                this.AddParticle(
                    PoolManager.GetNewPatternCompleteParticle(
                        ++this.lastId,
                        x,
                        y));
            }
        }

        /// <summary>
        /// Adds a pattern broken particle.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="order">The order the match was broken.</param>
        public void AddPatternBrokenParticle(float x, float y, int order)
        {
            if (this.IsEnabled)
            {
                // The order argument is not passed on here either.
                this.AddParticle(
                    PoolManager.GetNewPatternBrokenParticle(
                        ++this.lastId,
                        x,
                        y));
            }
        }
        
        /// <summary>
        /// Adds a sparkle particle.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="theta">The pattern completion angle.</param>
        public void AddSparkleParticle(float x, float y, float theta)
        {
            if (this.IsEnabled)
            {
                this.AddParticle(
                    PoolManager.GetNewSparkleParticle(
                        ++this.lastId,
                        x,
                        y,
                        theta));
            }
        }

        /// <summary>
        /// Clears the newly added particles.
        /// </summary>
        public void Clear()
        {
            // Only particles added since the list was last reset are removed; older ones keep
            // running.
            foreach (IBoardParticle particle in this.newParticles)
            {
                this.particles.Remove(particle);
                // Forcing inactive also matters for any reference held elsewhere, since the
                // particle is no longer in this container.
                particle.ForceInactive();
            }

            this.newParticles.Clear();
        }

        /// <summary>
        /// Adds a particle to the container.
        /// </summary>
        /// <param name="particle">Particle to add.</param>
        private void AddParticle(IBoardParticle particle)
        {
            // A null from the pool is dropped, though an ID has already been consumed for it.
            if (particle == null)
            {
                return;
            }

            // The first add after a read clears the old batch, so the new list holds only
            // particles added since that read.
            if (this.resetNewParticles)
            {
                this.resetNewParticles = false;
                this.newParticles.Clear();
            }

            this.particles.Add(particle);
            this.newParticles.Add(particle);
        }
    }
}
