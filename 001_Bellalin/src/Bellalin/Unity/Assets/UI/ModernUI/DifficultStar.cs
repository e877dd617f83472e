/*
 * Marks one difficulty star: hovering over it or pressing it writes its Difficulty value into the
 * shared static PracticePuzzleDifficultySelectionMenu.DifficultyIndex, which DifficultyButton
 * polls each frame to redraw its stars.
 */
using Bellalin.Common.Models.Games.States;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    class DifficultStar: MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
    {
        public int Difficulty;

        #region IPointerEnterHandler Methods

        public void OnPointerEnter(PointerEventData eventData)
        {
            PracticePuzzleDifficultySelectionMenu.DifficultyIndex = Difficulty;
        }

        #endregion

        #region IPointerDownHandler Methods

        public void OnPointerDown(PointerEventData eventData)
        {
            PracticePuzzleDifficultySelectionMenu.DifficultyIndex = Difficulty;
        }

        #endregion
    }
}
