/*
 * Contract for a control in a menu: selection state, layout size and padding, an icon, the input
 * and services platforms it shows, and hooks to place it, bind data, activate it and refresh text.
 */
using Bellalin.Common.Models;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public interface IMenuControl
    {
        bool IsSelected { get; set; }

        Vector3 Dimensions { get; }

        float Padding { get; }

        IconId Icon { get; }

        PlatformType PlatformInputType { get; set; }

        PlatformServicesType PlatformSystemType { get; set; }

		/// <summary>
		/// Places the control inside its owning menu state at the given coordinates and width.
		/// </summary>
		void Setup(MenuGameStateBase menu, float x, float y, float width);

        void Initialize(object dataContext);

        void SelectOption();

        /// <summary>
        /// Called when the display language changes, so a control can rebuild any localized text it
        /// shows.
        /// </summary>
        void OnLanguageChanged();
    }
}
