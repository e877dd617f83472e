/*
 * Binds the shared Unity menu view to the SelectMultiplayerMode state; its constructor and
 * initialization only defer to the base class and add no behaviour of their own.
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

    public class SelectMultiplayerModeView : UnityMenuViewBase<SelectMultiplayerMode>
    {
        public SelectMultiplayerModeView() : base()
        {

        }
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }
    }
}
