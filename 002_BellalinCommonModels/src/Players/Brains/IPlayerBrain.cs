using System;
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Players.Brains
{
    /// <summary>
    /// Decides what a player's ship does: a local controller, a robot or nothing at all
    /// </summary>
    public interface IPlayerBrain : IDisposable
    {
        /// <summary>
        /// Gets a name for the kind of brain
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Forgets the actions queued so far
        /// </summary>
        void Clear(PlayerClearReason clearReason);

        /// <summary>
        /// Attaches the brain to the simulation it controls
        /// </summary>
        /// <param name="position">Column for the ship, or null for the default</param>
        void SetSimulation(ISimulation simulation, int? position);

        /// <summary>
        /// Runs the brain for one frame
        /// </summary>
        void Think(float elapsedTime);

        /// <summary>
        /// Called just before the second shot of a double shot is fired
        /// </summary>
        void OnBeforeDoubleShotSecondShotFired(ISimulation simulation, int columnIndex);
    }
}
