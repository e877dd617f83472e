/*
 * A PopupMenu subclass with only an empty constructor, adding no behavior of its own.
 */
using Bellalin.Common.Models.Games.States;

namespace Bellalin.Unity.Assets.Games.States
{
    public class PracticePuzzlesDifficultySelectionMenuView : PopupMenu
    {
        public PracticePuzzlesDifficultySelectionMenuView()
        {
        }
    }
}
