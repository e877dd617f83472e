using Bellalin.Common.Models.Games.States;

namespace Bellalin.Unity.Assets.Games.States
{
    /// <summary>
    /// Popup menu for online settings. All behaviour comes from PopupMenu.
    /// </summary>
    public class OnlineSettingsMenuView : PopupMenu
    {
        public OnlineSettingsMenuView()
        {
        }
    }
}
