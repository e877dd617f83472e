/*
 * Builds and animates the text of one menu command. Setup creates the label with its localized
 * text and, for title commands, either two Tumbleblock cursors beside it in landscape or a
 * LabelBackground plus JuicyButton in portrait. SetDimensions must follow Setup to place the
 * cursors around the measured text. Each Update moves three timers toward 1 while IsSelected and
 * toward 0 otherwise, drives the cursors' fade, tilt and elastic slide from those timers, and
 * copies the externally set Opacity to the label and background. Refresh rebuilds the text.
 */
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Tweens.Easings;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Trials;
using Bellalin.Unity.Assets.UI.Title;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Resources = Bellalin.Unity.Assets.Resources;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    class LabelMenuOption : MonoBehaviour
    {
        #region Members

        public bool IsSelected { get; set; }
        public float Opacity { get; set; }
        /// <summary>
        /// Forwards to the label, so it can be used only after Setup has created it.
        /// </summary>
        public bool RaycastTarget
        {
            get
            {
                return label.raycastTarget;
            }
            set
            {
                label.raycastTarget = value;
            }
        }

        #endregion

        #region Private Members

        private TextMeshProUGUI label;
        /// <summary>
        /// True only for title commands outside portrait mode; decides whether the cursor arrays
        /// are filled and animated.
        /// </summary>
        private bool showTumbleblockCursor;
        private float alphaTimer;
        private float thetaTimer;
        private float positionTimer;
        private float colorTimer;
        private LabelBackground background;
        /// <summary>
        /// Index 0 is the left cursor and 1 the right; cursorPositions holds their resting
        /// positions from SetDimensions.
        /// </summary>
        private Image[] cursor = new Image[2];
        private Vector3[] cursorPositions = new Vector3[2];

        #endregion

        #region Unity Implementation

        public void Update()
        {
            // The timers fill at different rates: alpha in 0.1 s, tilt in 0.5 s and slide in 2 s,
            // and they drain at the same rates once deselected. At 60 fps a step is about 0.0167,
            // so alphaTimer gains about 0.167 per frame.
            float step = this.IsSelected ? Time.deltaTime : -Time.deltaTime;
            alphaTimer = Mathf.Max(0, Mathf.Min(1, alphaTimer + (step * 10.0f)));
            thetaTimer = Mathf.Max(0, Mathf.Min(1, thetaTimer + (step * 2.0f)));
            positionTimer = Mathf.Max(0, Mathf.Min(1, positionTimer + (step * 0.5f)));

            // Once fully faded, tilt and slide reset, so the next selection replays the whole
            // animation instead of resuming midway.
            if (alphaTimer == 0)
            {
                thetaTimer = 0;
                positionTimer = 0;
            }

            // Updated the cursor to reflect its new position, alpha, and angle
            if (showTumbleblockCursor)
            {
                for (int i = 0; i < cursor.Length; i++)
                {
                    // Cursors start inactive from Setup and are switched on in the first frame
                    // with any alpha; after that they stay active and only fade.
                    if (!cursor[i].gameObject.activeSelf && alphaTimer > 0)
                        cursor[i].gameObject.SetActive(true);

                    cursor[i].CrossFadeAlpha(alphaTimer, 0, false);
                    Vector3 euler = cursor[i].transform.localEulerAngles;
                    // At thetaTimer 1 the left cursor is tilted 15 degrees and the right -15,
                    // mirroring each other.
                    euler.z = Mathf.Lerp(0, i == 0 ? 15 : -15, thetaTimer);
                    cursor[i].transform.localEulerAngles = euler;

                    // Update at precalculated position
                    Vector3 startPosition = cursorPositions[i] + new Vector3(i == 0 ? 20 : -20, 0);
                    Vector3 endPosition = cursorPositions[i];
                    // Each cursor starts 20 units closer to the label and eases outward to its
                    // resting position as positionTimer rises.
                    float x = ElasticEasing.Ease(startPosition.x, endPosition.x, 1, positionTimer);
                    Vector3 position = endPosition;
                    position.x = x;
                    cursor[i].transform.localPosition = position;
                }
            }

            // Update copies Opacity to the label every frame, so the 0 written by SetDimensions
            // lasts only until the next Update, and the caller's Opacity decides visibility.
            label.alpha = Opacity;

            if (background != null)
            {
                background.Image.CrossFadeAlpha(Opacity, 0, true);
            }
        }

        #endregion

        public void Setup(int depth, bool isTitleCommand, ICommand command, PlatformType platformInputType, PlatformServicesType platformSystemType)
        {
            // Portrait title commands get the background and JuicyButton branch instead of
            // cursors.
            showTumbleblockCursor = isTitleCommand && !LayoutManager.Instance.IsInPortraitMode();

            GameObject textObj = new GameObject();
            textObj.transform.SetParent(this.transform, false);
            TextMeshProUGUI text = textObj.AddComponent<TextMeshProUGUI>();
            text.name = "Label";
            text.font = isTitleCommand ? Fonts.Instance.TitleTMPFont : Fonts.Instance.DefaultTitleTMPFont;
            // Title commands use Constants.FontSize and others use 36. In portrait the auto-size
            // ceiling grows, for example from 36 to 72 for a non-title option, while 8 stays the
            // floor.
            text.fontSize = isTitleCommand ? Constants.FontSize : 36;
            text.fontSizeMax = isTitleCommand ? Constants.FontSize : 36;
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                if (isTitleCommand)
                {
                    text.fontSizeMax *= 3.0f;
                }
                else
                {
                    text.fontSizeMax *= 2.0f;
                }
            }

            text.fontSizeMin = 8;
            text.enableAutoSizing = true;
            text.color = isTitleCommand ? MenuOption.NormalFontColor : MenuControlBase.UNHIGHLIGHTED_FONT_COLOR;
            text.alignment = isTitleCommand ? TextAlignmentOptions.Center : TextAlignmentOptions.Left;
            text.transform.localScale = Vector3.one;
            text.enableWordWrapping = false;
            text.OverflowMode = TextOverflowModes.Overflow;
            label = text;
            RectTransform trans = text.GetComponent<RectTransform>();

            trans.pivot = new Vector2(0.5f, 0.5f);
            // The label spans the middle 90% of the row's width and its full height.
            trans.anchorMin = new Vector2(0.05f, 0);
            trans.anchorMax = new Vector2(0.95f, 1);
            trans.offsetMin = new Vector2(0, 0);
            trans.offsetMax = new Vector2(0, 0);

            var inputType = platformInputType;
            var systemType = platformSystemType;
            var stringArgs = command.GetStringArg;
            // The format gets the input and system types in slots 0 and 1, then the command's own
            // arguments shifted by two. Arguments {"A","B"} give [input, system, "A", "B"], and
            // null gives only the two platform values.
            var finalStringArgs = new object[(stringArgs != null) ? stringArgs.Length + 2 : 2];
            finalStringArgs[0] = inputType;
            finalStringArgs[1] = systemType;
            for (int i = 2; i < finalStringArgs.Length; i++)
            {
                finalStringArgs[i] = stringArgs[i - 2];
            }

            text.text = Resources.Strings.LocalizeDirect(command.Id, finalStringArgs);

            if (showTumbleblockCursor)
            {
                // Add matching cursors on each side
                GameObject cursorObject0 = new GameObject();
                // Both cursors are tinted with the title text color and drawn as Tumbleblock
                // pieces by NGUIBlockView.
                cursorObject0.transform.SetParent(transform, false);
                Image cursorBlock0 = cursorObject0.AddComponent<Image>();
                cursorBlock0.name = "LeftCursor";
                cursorBlock0.color = MenuOption.NormalFontColor;
                cursorBlock0.transform.localScale = Vector3.one;
                NGUIBlockView cursorBlockView0 = cursorObject0.AddComponent<NGUIBlockView>();
                cursorBlockView0.BlockType = BlockType.Tumbleblock;
                cursor[0] = cursorBlock0;

                GameObject cursorObject1 = new GameObject();
                cursorObject1.transform.SetParent(transform, false);
                Image cursorBlock1 = cursorObject1.AddComponent<Image>();
                cursorBlock1.name = "RightCursor";
                cursorBlock1.color = MenuOption.NormalFontColor;
                cursorBlock1.transform.localScale = Vector3.one;
                NGUIBlockView cursorBlockView1 = cursorObject1.AddComponent<NGUIBlockView>();
                cursorBlockView1.BlockType = BlockType.Tumbleblock;
                cursor[1] = cursorBlock1;

                // Hidden until Update fades them in on selection.
                for (int i = 0; i < cursor.Length; ++i)
                {
                    cursor[i].gameObject.SetActive(false);
                }
            }
            else
            {
                if (isTitleCommand)
                {
                    // Add the background on top to have proper touch event propagation
                    GameObject backgroundObject = new GameObject();
                    backgroundObject.name = "Background";
                    LabelBackground backgroundImage = backgroundObject.AddComponent<LabelBackground>();
                    backgroundObject.transform.SetParent(transform, false);
                    // First sibling, so it draws behind the label.
                    backgroundObject.transform.SetAsFirstSibling();
                    background = backgroundImage;

                    this.gameObject.AddComponent<JuicyButton>();
                }
            }
        }

        /// <summary>
        /// Places the cursors from the label's measured text width and stores their resting
        /// positions for Update's slide. With text 300 wide and the label at x 0, the left cursor
        /// rests at -190 and the right at 190, both 5 units lower.
        /// </summary>
        public void SetDimensions(float x, float y)
        {
            RectTransform trans = label.GetComponent<RectTransform>();

            if (showTumbleblockCursor)
            {
                // Make sure the label contains the proper mesh information before computing preferred values.
                label.ForceMeshUpdate();
                Vector2 preferred = label.GetPreferredValues(label.text);

                // Position the cursors to not overlap with the title
                Vector3 leftPosition = label.transform.localPosition;
                leftPosition.x -= preferred.x * 0.5f;
                leftPosition.x -= 40; // subtract width of cursor
                leftPosition.y -= 5;
                cursor[0].transform.localPosition = leftPosition;
                cursorPositions[0] = leftPosition;

                Vector3 rightPosition = label.transform.localPosition;
                rightPosition.x += preferred.x * 0.5f;
                rightPosition.x += 40; // add width of cursor
                rightPosition.y -= 5;
                cursor[1].transform.localPosition = rightPosition;
                cursorPositions[1] = rightPosition;
            }

            // Hide it initially until the animation fades it in.
            label.alpha = 0;
        }

        /// <summary>
        /// Rebuilds the argument array with the same layout as Setup and re-localizes the existing
        /// label; Setup must have run first.
        /// </summary>
        internal void Refresh(ICommand command, PlatformType platformInputType, PlatformServicesType platformSystemType)
        {
            var stringArgs = command.GetStringArg;
            var finalStringArgs = new object[(stringArgs != null) ? stringArgs.Length + 2 : 2];
            finalStringArgs[0] = platformInputType;
            finalStringArgs[1] = platformSystemType;
            for (int i = 2; i < finalStringArgs.Length; i++)
            {
                finalStringArgs[i] = stringArgs[i - 2];
            }

            label.text = Resources.Strings.Localize(command.Id, finalStringArgs);
        }
    }
}
