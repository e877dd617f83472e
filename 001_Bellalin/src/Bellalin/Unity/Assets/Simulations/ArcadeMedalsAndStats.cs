using Bellalin.Common.Models.Lobby;
using UnityEngine;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// The panel of a ready slot showing the medals the player won in the match and the slot's
    /// stats: one medal row per medal (up to MaxNumberOfMedals) under MedalsParent, and the stats
    /// through the ConfigureStatsView on the child "Stats".
    /// </summary>
    public class ArcadeMedalsAndStats : ViewBase<SimulationToConfigure>
    {
        private const int MaxNumberOfMedals = 3;

        public GameObject MedalPrefab;
        public Transform MedalsParent;

        private readonly ArcadeConfigureSimulationMedalView[] medalViews = new ArcadeConfigureSimulationMedalView[MaxNumberOfMedals];
        private ConfigureStatsView statsView;

        /// <summary>
        /// The lobby the slot is in
        /// </summary>
        private Configuring configuring;

        public void SetConfiguring(Configuring configuring)
        {
            this.configuring = configuring;
        }

        protected override void OnInitialize()
        {
            Transform parent = this.MedalsParent != null ? this.MedalsParent : this.transform;
            for (int i = 0; i < MaxNumberOfMedals; i++)
            {
                if (this.medalViews[i] == null)
                {
                    GameObject medal = Instantiate(this.MedalPrefab);
                    medal.transform.SetParent(parent, false);
                    medal.transform.localScale = Vector3.one;
                    this.medalViews[i] = medal.GetComponent<ArcadeConfigureSimulationMedalView>();
                }

                if (this.DataContext.Medals != null && i < this.DataContext.Medals.Length)
                {
                    this.medalViews[i].SetMedal(this.DataContext.Medals[i], this.DataContext.Player, this.DataContext.MedalMultiplier);
                }
                else
                {
                    this.medalViews[i].Deactivate();
                }
            }

            Transform stats = this.transform.FindChild("Stats");
            this.statsView = stats != null ? stats.GetComponent<ConfigureStatsView>() : null;
            if (this.statsView != null)
            {
                this.statsView.Initialize(this.DataContext);
                this.statsView.AnimateIn();
            }
        }

        public override void SoftDestroy()
        {
            if (this.statsView != null)
            {
                this.statsView.SoftDestroy();
            }

            base.SoftDestroy();
        }
    }
}
