/*
 * Base class for the popup menu views here, built over MenuGameStateBase.
 */
using Bellalin.Common.Models.Games.States;

namespace Bellalin.Unity.Assets.Games.States
{
    public class PopupMenu : UnityMenuViewBase<MenuGameStateBase>
    {
        public PopupMenu()
        {
        }
    }
}
