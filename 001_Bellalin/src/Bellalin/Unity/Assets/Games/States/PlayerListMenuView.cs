/*
 * A PopupMenu subclass that adds nothing beyond an empty constructor.
 */
using Bellalin.Common.Models.Games.States;

namespace Bellalin.Unity.Assets.Games.States
{
    public class PlayerListMenuView : PopupMenu
    {
        public PlayerListMenuView()
        {
        }
    }
}
