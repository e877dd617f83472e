using System.Collections.Generic;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Simulations;
using Bellalin.Unity.Assets.Simulations;
using UnityEngine;

namespace Bellalin.Unity.Assets.Matches
{
    /// <summary>
    /// The boards of one match: one simulation view per simulation, side by side in list order
    /// and centred. The gameplay views ask it to catch up with simulations added since; it goes
    /// away when its match ends.
    /// </summary>
    public class MatchView : ViewBase<IMatch>
    {
        /// <summary>
        /// Distance between the centres of two neighbouring boards, in world units.
        /// </summary>
        private const float SimulationSpacing = 7f;

        public GameObject SimulationPrefab;

        private readonly Dictionary<ISimulation, SimulationView> simulationViews = new Dictionary<ISimulation, SimulationView>();

        protected override void OnInitialize()
        {
            this.TryCreateSimulations();
        }

        /// <summary>
        /// Makes views for simulations that have none yet and places every board by its index.
        /// </summary>
        public void TryCreateSimulations()
        {
            if (this.DataContext == null || this.DataContext.Simulations == null)
            {
                return;
            }

            List<ISimulation> simulations = this.DataContext.Simulations;
            for (int i = 0; i < simulations.Count; i++)
            {
                ISimulation simulation = simulations[i];
                SimulationView view;
                if (!this.simulationViews.TryGetValue(simulation, out view) || view == null)
                {
                    GameObject viewObject = ViewFactory.Create<ISimulation, SimulationView>(simulation, this.SimulationPrefab, this.transform);
                    view = viewObject.GetComponent<SimulationView>();
                    this.simulationViews[simulation] = view;
                }

                view.Position = new Vector3((i - (simulations.Count - 1) / 2f) * SimulationSpacing, 0f, 0f);
            }
        }

        public void Update()
        {
            if (this.DataContext != null && !this.DataContext.IsActive)
            {
                this.simulationViews.Clear();
                Destroy(this.gameObject);
            }
        }
    }
}
