using System.Collections.Generic;
using Bellalin.Common.Models.Lobby;
using Bellalin.Unity.Assets.Simulations;
using UnityEngine;

namespace Bellalin.Unity.Assets.Lobby
{
    /// <summary>
    /// The lobby before and after a game: one configure slot per seat of the lobby (the last game's
    /// results, medals and experience, and the seat's options), in seat order.
    /// </summary>
    public class ConfiguringView : ViewBase<Configuring>
    {
        public GameObject SimulationPrefab;

        private readonly List<ArcadeConfigureSimulationView> slotViews = new List<ArcadeConfigureSimulationView>();

        protected override void OnInitialize()
        {
            for (int i = 0; i < this.DataContext.Simulations.Count; i++)
            {
                var simulation = (SimulationToConfigure)this.DataContext.Simulations[i];
                GameObject slot = ViewFactory.Create<SimulationToConfigure, ArcadeConfigureSimulationView>(simulation, this.SimulationPrefab, this.transform);
                var view = slot.GetComponent<ArcadeConfigureSimulationView>();
                // The slot's profile card is made when it is initialized, and SetConfiguring uses it.
                view.SetConfiguring(this.DataContext);
                this.slotViews.Add(view);
            }
        }

        /// <summary>
        /// The slots hand their pooled children (the profile cards) back before the screen goes.
        /// </summary>
        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();
            for (int i = 0; i < this.slotViews.Count; i++)
            {
                this.slotViews[i].SoftDestroyChildren();
            }
        }
    }
}
