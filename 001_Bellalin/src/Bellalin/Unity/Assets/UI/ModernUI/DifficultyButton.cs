/*
 * Builds a menu row with a localized difficulty caption and three star images, each carrying a
 * DifficultStar that writes its own index into the static
 * PracticePuzzleDifficultySelectionMenu.DifficultyIndex on hover or press. OnInitialize creates
 * the caption and the stars, lays the stars out in a centered row through PositionStar, and paints
 * them from the current index. OnUpdate compares that static index with a cached copy each frame
 * and repaints only when it has changed. The first star is always filled; index 1 fills two stars
 * and index 2 fills all three.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    class DifficultyButton : MenuControlBase
    {
        protected override float Height
        {
            get
            {
                return 150f;
            }
        }

        public override Vector2 CursorSize
        {
            get
            {
                return new Vector2(1073f, 150f);
            }
        }

        private Image middlteInput1;
        private Image middlteInput2;
        private Image middlteInput3;
        /// <summary>
        /// Last DifficultyIndex the sprites were drawn for; OnUpdate compares against it so sprites
        /// are reassigned only on a change.
        /// </summary>
        private int previousDifficultySelection;

        /// <summary>
        /// Moves the child named "Cursor", when one exists, to 25 units above the row's anchor; a
        /// row without that child is left as it is.
        /// </summary>
        protected override void OnSetPosition()
        {
            Transform cursor = this.transform.FindChild("Cursor");
            if (cursor != null)
            {
                RectTransform rect = cursor.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(0, 25);
            }
        }

        protected override void OnInitialize()
        {
            GameObject backgroundObject = new GameObject();
            backgroundObject.transform.SetParent(this.transform, false);
            backgroundObject.transform.localPosition = Vector3.zero;
            backgroundObject.transform.localScale = Vector3.one;
            TextMeshProUGUI text = backgroundObject.AddComponent<TextMeshProUGUI>();
            text.name = "Difficulty";
            text.text = Strings.Localize(StringId.Level_Difficulty);
            text.font = Fonts.Instance.DefaultTitleTMPFont;
            text.fontStyle = FontStyles.Bold;
            text.fontSize = 36;
            text.fontSizeMax = 36;
            text.fontSizeMin = 8;
            text.enableAutoSizing = true;
            text.color = UNHIGHLIGHTED_FONT_COLOR;
            text.alignment = TextAlignmentOptions.Center;
            // Stretched across the bottom edge, one line of text high
            RectTransform trans = backgroundObject.GetComponent<RectTransform>();
            trans.sizeDelta = new Vector2(0, text.fontSize);
            trans.pivot = new Vector2(1, 0);
            trans.anchorMin = new Vector2(0, 0);
            trans.anchorMax = new Vector2(1, 0);

            GameObject starLeftObject = new GameObject();
            starLeftObject.transform.SetParent(this.transform, false);
            starLeftObject.transform.localPosition = Vector3.zero;
            starLeftObject.transform.localScale = Vector3.one;
            // Each star gets a DifficultStar with its own index (0, 1, 2), so pointer events on
            // that image select that difficulty.
            starLeftObject.AddComponent<DifficultStar>().Difficulty = 0;
            middlteInput1 = starLeftObject.AddComponent<Image>();
            middlteInput1.name = "Star0";
            // The leftmost star keeps the filled sprite; only the other two switch with the index.
            middlteInput1.sprite = Atlases.Instance.Star;

            // Center it to the Middle one
            PositionStar(middlteInput1, 0);

            GameObject starMiddle1 = new GameObject();
            starMiddle1.transform.SetParent(this.transform, false);
            starMiddle1.transform.localPosition = Vector3.zero;
            starMiddle1.transform.localScale = Vector3.one;
            starMiddle1.AddComponent<DifficultStar>().Difficulty = 1;
            middlteInput2 = starMiddle1.AddComponent<Image>();
            middlteInput2.name = "Star1";
            middlteInput2.sprite = Atlases.Instance.StarEmpty;

            // Center it to the Middle one
            PositionStar(middlteInput2, 1);

            GameObject starRight = new GameObject();
            starRight.transform.SetParent(this.transform, false);
            starRight.transform.localPosition = Vector3.zero;
            starRight.transform.localScale = Vector3.one;
            starRight.AddComponent<DifficultStar>().Difficulty = 2;
            middlteInput3 = starRight.AddComponent<Image>();
            middlteInput3.name = "Star2";
            middlteInput3.sprite = Atlases.Instance.StarEmpty;

            // Center it to the Middle one
            PositionStar(middlteInput3, 2);

            // Show the current difficulty selection
            previousDifficultySelection = PracticePuzzleDifficultySelectionMenu.DifficultyIndex;
            // Index 0 leaves stars 1 and 2 empty, index 1 fills star 1, and index 2 or higher
            // fills both.
            middlteInput2.sprite = PracticePuzzleDifficultySelectionMenu.DifficultyIndex > 0 ? Atlases.Instance.Star : Atlases.Instance.StarEmpty;
            middlteInput3.sprite = PracticePuzzleDifficultySelectionMenu.DifficultyIndex > 1 ? Atlases.Instance.Star : Atlases.Instance.StarEmpty;
        }

        /// <summary>
        /// Places star i (0 left, 1 middle, 2 right) in a row centered on the top-center anchor,
        /// with 20 units between neighbours. For a sprite 100 wide the half-width is 50, so i=0
        /// spans -170 to -70, i=1 spans -50 to 50 and i=2 spans 70 to 170.
        /// </summary>
        private void PositionStar(Image starImage, int i)
        {
            // Sizing to the sprite first makes preferredWidth report the sprite's width, which the
            // offset math below depends on.
            starImage.SetNativeSize();
            float altLeftHalfWidth = starImage.preferredWidth / 2f;
            float starSeparation = 20;
            float start = (i - 1) * 2 * altLeftHalfWidth + (i - 1) * starSeparation - altLeftHalfWidth;
            float end = start + 2 * altLeftHalfWidth;
            RectTransform trans = starImage.gameObject.GetComponent<RectTransform>();
            trans.pivot = new Vector2(0.5f, 1);
            trans.anchorMin = new Vector2(0.5f, 1);
            trans.anchorMax = new Vector2(0.5f, 1);
            trans.offsetMin = new Vector2(start, 0);
            trans.offsetMax = new Vector2(end, 0);
            starImage.SetNativeSize();
        }

        protected override void OnUpdate()
        {
            // Polling the static index is how this row learns of selections made through any
            // DifficultStar.
            if (previousDifficultySelection != PracticePuzzleDifficultySelectionMenu.DifficultyIndex)
            {
                previousDifficultySelection = PracticePuzzleDifficultySelectionMenu.DifficultyIndex;
                middlteInput2.sprite = PracticePuzzleDifficultySelectionMenu.DifficultyIndex > 0 ? Atlases.Instance.Star : Atlases.Instance.StarEmpty;
                middlteInput3.sprite = PracticePuzzleDifficultySelectionMenu.DifficultyIndex > 1 ? Atlases.Instance.Star : Atlases.Instance.StarEmpty;
            }
        }
    }
}
