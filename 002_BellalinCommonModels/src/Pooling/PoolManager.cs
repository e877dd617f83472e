/*
 * Builds board blocks, board particles, player-brain states and simulation states on request. Each
 * getter constructs a new object and puts it into its starting state before handing it back.
 * Initialize copies one platform setting into static state that the particle getters read; until
 * it is called, that flag stays false and every particle is built. Eight particle getters return
 * null while the flag is set and four always build, so callers of the gated ones must accept null.
 * Brain states are set up through Reset after construction, while simulation states take
 * everything through their constructors.
 */
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Brains.States;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Simulations.States;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Pooling
{
    /// <summary>
    /// Hands out blocks, particles and states, set up and ready to use.  On platforms that turn
    /// noncritical particles off, those particles are not handed out (null), and the particle
    /// container drops them.
    /// </summary>
    public static class PoolManager
    {
        /// <summary>
        /// True when the platform turns noncritical particles off
        /// </summary>
        private static bool disableNoncriticalParticles;

        /// <summary>
        /// Sets the pools up for the platform
        /// </summary>
        public static void Initialize(GameServiceSettings gameServiceSettings)
        {
            // Stored statically, so one call affects every later getter in the process; passing
            // null settings throws here before anything is stored.
            disableNoncriticalParticles = gameServiceSettings.DisableNoncriticalParticles;
        }

        #region Board pieces

        /// <summary>
        /// Gets a block set up for a board
        /// </summary>
        public static IBlock GetNewBlock(ISettings settings, IPlayerProfile profile, int column, int row, IBoard board, IBoardParticleContainer particleContainer, BlockType blockType, bool isPuzzleSegmentDivider, bool isPassThrough, bool isInPuzzleMode, bool isThumbnail, bool isBonusBlock)
        {
            // The block is set up entirely by Reset, with its movement time read from
            // settings.BlockSettings, so settings and its BlockSettings must be non-null or the
            // call throws after the block is constructed.
            var block = new Block();
            block.Reset(board, column, row, blockType, isPuzzleSegmentDivider, isPassThrough, isInPuzzleMode, isThumbnail, isBonusBlock, settings.BlockSettings.MovementTime);
            return block;
        }

        #endregion

        #region Particles

        public static IBoardParticle GetNewAfterImageParticle(uint id, int characterIndex, float x, float y, float z, float rotationZ, float startingTransparency)
        {
            // Gated particle: with noncritical particles off, the caller gets null instead of an
            // after image, and no object is built.
            if (disableNoncriticalParticles)
                return null;

            var particle = new AfterImageParticle();
            particle.Reset(id, characterIndex, x, y, z, rotationZ, startingTransparency);
            return particle;
        }

        public static IBoardParticle GetNewBlockAfterImageParticle(uint id, BlockType blockType, float x, float y, float z, float rotationZ)
        {
            // Not gated by the platform flag, so block after images are built on every platform.
            var particle = new BlockAfterImageParticle();
            particle.Reset(id, blockType, x, y, z, rotationZ);
            return particle;
        }

        public static IBoardParticle GetNewBoardParticle(uint id, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, byte colorMask, float scale, float opacityMultiplier)
        {
            // Gated like the after image; colorMask, scale and opacityMultiplier go to Reset
            // unchanged, along with position, velocity and rotation.
            if (disableNoncriticalParticles)
                return null;

            var particle = new BoardParticle();
            particle.Reset(id, x, y, z, vx, vy, vz, rotation, rotationalVelocity, colorMask, scale, opacityMultiplier);
            return particle;
        }

        public static IBoardParticle GetNewDustParticle(uint id, float x, float y, bool fireLeft)
        {
            // Dust is always built, so it still reaches the container on platforms with
            // noncritical particles off.
            var particle = new DustParticle();
            particle.Reset(id, x, y, fireLeft);
            return particle;
        }

        public static IBoardParticle GetNewMatch3Particle(uint id, byte colorMask, float x, float y, StringId text, int value)
        {
            // Gated; the text id and value reach Reset only when the particle is built, so nothing
            // is done with them when null is returned.
            if (disableNoncriticalParticles)
                return null;

            var particle = new Match3Particle();
            particle.Reset(id, colorMask, x, y, text, value);
            return particle;
        }

        public static IBoardParticle GetNewColorIdentifierParticle(uint id, byte colorMask, float x, float y, StringId text)
        {
            // Not gated: colour identifier text is handed out on every platform, unlike the
            // sequence count particle below, which takes the same arguments.
            var particle = new ColorIdentifierParticle();
            particle.Reset(id, colorMask, x, y, text);
            return particle;
        }

        public static IBoardParticle GetNewSequenceCountParticle(uint id, byte colorMask, float x, float y, StringId text)
        {
            if (disableNoncriticalParticles)
                return null;

            var particle = new SequenceCountParticle();
            particle.Reset(id, colorMask, x, y, text);
            return particle;
        }

        public static IBoardParticle GetNewShockWaveDust(uint id, ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            // Gated, while GetNewPoofDust below takes the same arguments and is always built, so
            // choosing between the two decides whether the dust appears on restricted platforms.
            if (disableNoncriticalParticles)
                return null;

            var particle = new ShockWaveDust();
            particle.Reset(id, shockWaveSettings, x, y, z, vx, vy, vz, rotation, rotationalVelocity, isFront);
            return particle;
        }

        public static IBoardParticle GetNewPoofDust(uint id, ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            var particle = new PoofDust();
            particle.Reset(id, shockWaveSettings, x, y, z, vx, vy, vz, rotation, rotationalVelocity, isFront);
            return particle;
        }

        public static IBoardParticle GetNewPatternCompleteParticle(uint id, float x, float y)
        {
            // Pattern complete, pattern broken and sparkle particles are all gated and carry only
            // an id and a position, plus an angle for sparkles.
            if (disableNoncriticalParticles)
                return null;

            var particle = new PatternCompleteParticle();
            particle.Reset(id, x, y);
            return particle;
        }

        public static IBoardParticle GetNewPatternBrokenParticle(uint id, float x, float y)
        {
            if (disableNoncriticalParticles)
                return null;

            var particle = new PatternBrokenParticle();
            particle.Reset(id, x, y);
            return particle;
        }

        public static IBoardParticle GetNewSparkleParticle(uint id, float x, float y, float theta)
        {
            if (disableNoncriticalParticles)
                return null;

            var particle = new SparkleParticle();
            particle.Reset(id, x, y, theta);
            return particle;
        }

        #endregion

        #region Brain states

        /// <summary>
        /// Brain states are internal, so only this assembly can ask for them; each is constructed
        /// empty and then given its arguments through Reset, in the same order as the getter's
        /// parameters.
        /// </summary>
        internal static IState GetNewThinking(float thinkTime)
        {
            var state = new Thinking();
            state.Reset(thinkTime);
            return state;
        }

        internal static IState GetNewWaitingForMissiles(ISimulation simulation)
        {
            var state = new WaitingForMissiles();
            state.Reset(simulation);
            return state;
        }

        internal static IState GetNewWaitingForSimulation(ISimulation simulation, InputConstraint inputConstraint)
        {
            var state = new WaitingForSimulation();
            state.Reset(simulation, inputConstraint);
            return state;
        }

        internal static IState GetNewWaitingForShip(BasePlayerBrain brain, ISimulation simulation, uint tick, ActionType action, bool isFromNetwork)
        {
            var state = new WaitingForShip();
            state.Reset(brain, simulation, tick, action, isFromNetwork);
            return state;
        }

        internal static IState GetNewExecuting(BasePlayerBrain brain, uint tick, ActionType action, float delay)
        {
            var state = new Executing();
            state.Reset(brain, tick, action, delay);
            return state;
        }

        /// <summary>
        /// Every targeting flag (fire, fireAndMiss, fireAndWhiff, useSnapIfAvailable) is forwarded
        /// to Reset as given; no combination is checked here.
        /// </summary>
        internal static IState GetNewSeekAndDestroy(BasePlayerBrain brain, ISimulation simulation, int destinationColumn, int numberOfColumns, bool isFromNetwork, bool fire, bool fireAndMiss, bool fireAndWhiff, bool useSnapIfAvailable, uint tick)
        {
            var state = new SeekAndDestroy();
            state.Reset(brain, simulation, destinationColumn, numberOfColumns, isFromNetwork, fire, fireAndMiss, fireAndWhiff, useSnapIfAvailable, tick);
            return state;
        }

        #endregion

        #region Simulation states

        /// <summary>
        /// Simulation states get all their arguments through the constructor, and no Reset call
        /// follows.
        /// </summary>
        internal static IState GetNewEntering(ISimulation simulation, float groundY, float delay, ISoundPlayer soundPlayer)
        {
            return new Entering(simulation, groundY, delay, soundPlayer);
        }

        internal static IState GetNewClearing(IBoard board, IPlayer player, SimulationStalemate simulationStalemate, ISoundPlayer soundPlayer, bool clearForRespawn)
        {
            return new Clearing(board, player, simulationStalemate, soundPlayer, clearForRespawn);
        }

        #endregion
    }
}
