/*
 * Menu view for a mode-selection state that stores whether ads are disabled in the static
 * SelectMode.HasDisabledAds before base initialization runs, so the flag is set while the menu is
 * built.
 */
namespace Bellalin.Unity.Assets.Games
{
    using Bellalin.Unity.Assets.Ads;
    using Bellalin.Unity.Assets.Input;
    using UnityEngine;
    using Common.Models.Games.States;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Games;
    using Input;
    using Layout;
    using Ads;

    public class SelectModeView : UnityMenuViewBase<MenuGameStateBase>
    {
        public SelectModeView() : base()
        {

        }
        protected override void OnInitialize()
        {
            SelectMode.HasDisabledAds = UnityAdManager.Instance.HasDisabledAds();
            base.OnInitialize();
        }
    }
}
