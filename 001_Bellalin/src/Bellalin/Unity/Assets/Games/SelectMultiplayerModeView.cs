namespace Bellalin.Unity.Assets.Games
{
    using Bellalin.Unity.Assets.Ads;
    using Bellalin.Unity.Assets.Input;
    using UnityEngine;
    using Common.Models.Games.States;
    using Common.Models.Spawners;
    using Common.Settings;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Games;
    using Bellalin.Common.Models.Maps;
    using Bellalin.Common.Models.Spawners.Totems;
    using Input;
    using Layout;
    using Libraries;
    using Bellalin.Common.Models.Games.Modifiers;
    using Bellalin.Common.Models.Games.Challenges;
    using Ads;
    using Saving;
    using Bellalin.Common.Models.Games.Chimes;

    public class SelectMultiplayerModeView : UnityMenuViewBase<SelectMultiplayerMode>
    {
        public SelectMultiplayerModeView() : base()
        {

        }
        /// <summary>
        /// Only delegates to the base. Unlike SelectModeView, it does not refresh
        /// SelectMode.HasDisabledAds first.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }
    }
}
