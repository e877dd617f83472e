/*
 * A brain that gives its player no ship and no behaviour: SetSimulation removes the simulation's
 * ship, and the other members do nothing apart from returning a fixed Id. Think queues no actions,
 * so the player never acts.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Players.Brains
{
    internal class NullBrain : IPlayerBrain
    {
        public string Id { get { return "NullBrain"; } }

        public void Clear(PlayerClearReason clearReason)
        {
            
        }

        public void SetSimulation(ISimulation simulation, int? position)
        {
            simulation.RemoveShip();
        }

        public void Think(float elapsedTime)
        {
        }

        public void Dispose()
        {
        }

        public void OnBeforeDoubleShotSecondShotFired(ISimulation simulation, int columnIndex)
        {
        }
    }
}
