/*
 * Menu row for a ConfigurationModifierCommand: it lays out one ModifierCell per option in a grid,
 * with a TextMeshPro caption below them. Each frame, OnUpdate passes the row's opacity to the
 * caption and every cell and marks the cell at the command's SelectedIndex active. The caption is
 * rewritten only when something it depends on changes: the selected index, the selected option's
 * availability, the row's selection, or the active description's dirty flag. When unselected, the
 * caption shows the active description; when selected, it describes the selected option's
 * availability. The fields selectedIndex, currentStatus and wasSelected hold the values the
 * caption was last built from.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal class ModifierButton : MenuControlBase
    {
        public const float OPTION_SIZE = 102f;
        public const float OPTION_PADDING = 13f;

        private readonly List<ModifierCell> options = new List<ModifierCell>();
        private TextMeshProUGUI label;
        private ConfigurationModifierCommand command;
        private float timer;
        private int selectedIndex;
        private ConfigurationModifierAvailability currentStatus;
        private bool wasSelected;

        /// <summary>
        /// One cell plus padding above and below plus 48 for the caption, all scaled by
        /// PortraitMenuScale, and doubled in portrait. With a scale of 1 that is 102 + 26 + 48 =
        /// 176 in landscape and 352 in portrait.
        /// </summary>
        protected override float Height
        {
            get
            {
                var height = (OPTION_SIZE * Constants.PortraitMenuScale) + (2 * OPTION_PADDING * Constants.PortraitMenuScale) + (48f * Constants.PortraitMenuScale);
                return LayoutManager.Instance.IsInPortraitMode() ? height * 2 : height;
            }
        }

        /// <summary>
        /// Selection is shown through the cells' IsSelected and IsActive flags, so the base cursor
        /// and portrait background are both switched off.
        /// </summary>
        protected override bool ShouldHaveBackgroundInPortrait => false;
        protected override bool ShouldHaveCursor => false;

        protected override void OnUpdate()
        {
            this.CopyFromModel();

            for (int i = 0; i < options.Count; i++)
            {
                // Every cell receives the row's selection state, while only the cell at the
                // command's SelectedIndex is active.
                bool currentlyActive = i == command.SelectedIndex;

                options[i].IsSelected = IsSelected;
                options[i].IsActive = currentlyActive;
            }

            float diff = this.IsSelected ? 1 : -1;
            this.timer = Mathf.Min(1f, Mathf.Max(0f, this.timer + (Time.deltaTime * diff * 8f)));
            label.alpha = DataContext.Opacity;

            // This local shadows the field of the same name; the condition below compares it
            // against this.currentStatus, the value the caption was last built from.
            var currentStatus = command.GetStatusHandler(command.SelectedOption);
            if (selectedIndex != command.SelectedIndex || currentStatus != this.currentStatus || wasSelected != IsSelected || command.ActiveDescription.IsDirty)
            {
                this.wasSelected = IsSelected;
                selectedIndex = command.SelectedIndex;
                this.currentStatus = currentStatus;
                // The dirty flag is cleared before rebuilding, so a description change is handled
                // once.
                this.command.ActiveDescription.IsDirty = false;
                SetLabelText(this.label);
            }
        }

        /// <summary>
        /// Hands the owning menu state to every cell; Setup assigns Menu before calling this.
        /// </summary>
        protected override void OnSetPosition()
        {
            this.PositionCells();

            for (int i = 0; i < options.Count; i++)
            {
                options[i].SetMenu(this.Menu);
            }
        }

        protected override void OnInitialize()
        {
            // Precondition: InnerCommand must be a ConfigurationModifierCommand, since command is
            // dereferenced on the next line.
            command = this.DataContext.InnerCommand as ConfigurationModifierCommand;
            this.name = command.Id.ToString();

            // The vertical layout reserves 40 units of bottom padding.
            var mainLayout = this.gameObject.AddComponent<VerticalLayoutGroup>();
            mainLayout.padding = new RectOffset(0, 0, 0, 40);

            var gridGo = new GameObject();
            gridGo.transform.SetParent(this.transform);
            var grid = gridGo.AddComponent<GridLayoutGroup>();
            // Grid cells are 100 scaled units, while each cell is set up with the scaled
            // OPTION_SIZE of 102.
            grid.cellSize = new Vector2(100,100) * Constants.PortraitMenuScale;
            var rt = gridGo.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0, 0);
            rt.anchorMax = new Vector2(1, 1);

            // Stretches the grid over the row, inset 130 from the bottom and 10 from the top.
            rt.offsetMin = new Vector2(0, 130);
            rt.offsetMax = new Vector2(0, -10);
            // Cells are added in the order of command.Options, so a list index equals the option
            // index, which OnUpdate compares with SelectedIndex.
            for (int i = 0; i < command.Options.Length; i++)
            {
                var setting = command.Options[i];
                var go = new GameObject();
                var option = go.AddComponent<ModifierCell>();
                option.Setup(setting, (OPTION_SIZE * Constants.PortraitMenuScale), this.command);
                option.transform.SetParent(gridGo.transform, false);
                options.Add(option);
            }

            // The label must exist before CopyFromModel writes its alpha. SelectedIndex must lie
            // within Options, or the indexer throws.
            CreateLabelForModifier();
            options[this.command.SelectedIndex].IsActive = true;
            this.selectedIndex = this.command.SelectedIndex;
            this.currentStatus = command.GetStatusHandler(command.SelectedOption);
            CopyFromModel();

            // Applies the row's layer to the children created above.
            this.gameObject.SetLayerRecursively(this.gameObject.layer);
        }

        private void CreateLabelForModifier()
        {
            var textGo = new GameObject();
            textGo.transform.SetParent(this.transform, false);

            var label = textGo.AddComponent<TextMeshProUGUI>();
            label.name = command.Id + "Label";
            label.font = Fonts.Instance.MainTMPFont;
            label.fontSize = FONT_SIZE;
            label.fontSizeMax = FONT_SIZE;
            // Auto-sizing lets long localized captions shrink from FONT_SIZE down to 8.
            label.fontSizeMin = 8;
            label.enableAutoSizing = true;
            label.fontStyle = TMPro.FontStyles.Bold;
            label.transform.SetParent(this.transform, false);
            label.color = UNHIGHLIGHTED_FONT_COLOR;
            label.alignment = TextAlignmentOptions.Bottom;
            label.transform.localScale = Vector3.one;
            // The caption is not a raycast target, so pointer events pass through it.
            label.raycastTarget = false;

            SetLabelText(label);

            this.label = label;
            this.label.gameObject.layer = this.gameObject.layer;


            // layout
            var layoutComp = textGo.GetComponent<RectTransform>();
            // Anchors the caption along the row's bottom edge across the full width, 60 units
            // tall, then resets localPosition to the parent's origin.
            layoutComp.pivot = new Vector2(0.5f, 0);
            layoutComp.anchorMin = new Vector2(0, 0);
            layoutComp.anchorMax = new Vector2(1, 0);
            layoutComp.offsetMin = new Vector2(0, -60f);
            layoutComp.offsetMax = new Vector2(0, 0);
            layoutComp.localPosition = Vector3.zero;
        }

        /// <summary>
        /// When unselected, the caption shows the localized active description. When selected,
        /// Active, Available and Unlocked pass the option's display string. Locked also passes the
        /// world that unlocks the option, and ChallengeAvailable reuses the Challenge string. A
        /// status without a case throws ArgumentException.
        /// </summary>
        private void SetLabelText(TextMeshProUGUI label)
        {
            string text;

            if (!IsSelected)
            {
                var desc = command.ActiveDescription;
                text =  Strings.Localize(desc.StringId, desc.Arguments);
            }
            else
            {
                // StatusToStringId maps ChallengeAvailable to StringId.ChallengeAvailable, so that
                // status is captioned with the challenge text for the option.
                var status = StatusToStringId(command.GetStatusHandler(command.SelectedOption));
                var selectedOptionText = ConfigurationModifierDescription.GetDisplayString(command.SelectedOption);

                switch (status)
                {
                    case StringId.Active:
                        text = Strings.Localize(StringId.Active, selectedOptionText);
                        break;
                    case StringId.Available:
                        text = Strings.Localize(StringId.Available, selectedOptionText);
                        break;
                    case StringId.Unlocked:
                        text = Strings.Localize(StringId.Unlocked, selectedOptionText);
                        break;
                    case StringId.Locked:
                        var requiredWorld = UnlockableSettings.WorldIdToUnlockModifier(this.command.SelectedOption);
                        text = Strings.Localize(StringId.Locked, selectedOptionText, requiredWorld);
                        break;
                    case StringId.Challenge:
                    case StringId.ChallengeMissed:
                        var desc = command.GetCommandDescription();
                        text = Strings.Localize(desc.StringId, desc.Arguments);
                        break;
                    case StringId.ChallengeAvailable:
                        text = Strings.Localize(StringId.Challenge, selectedOptionText);
                        break;
                    default:
                        throw new ArgumentException("Unable to create string for: " + status);
                }
            }

            label.text = text;
        }

        /// <summary>
        /// Maps each availability to the StringId of the same name, and unknown values throw. A new
        /// availability therefore needs a case both here and in SetLabelText.
        /// </summary>
        private StringId StatusToStringId(ConfigurationModifierAvailability status)
        {
            switch (status)
            {
                case ConfigurationModifierAvailability.Active:
                    return StringId.Active;
                case ConfigurationModifierAvailability.ChallengeAvailable:
                    return StringId.ChallengeAvailable;
                case ConfigurationModifierAvailability.Available:
                    return StringId.Available;
                case ConfigurationModifierAvailability.Unlocked:
                    return StringId.Unlocked;
                case ConfigurationModifierAvailability.Locked:
                    return StringId.Locked;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerator RemoveLabel(TextMeshProUGUI label)
        {
            var alpha = label.alpha;
            var internalAlpha = alpha;
            while (internalAlpha > 0)
            {
                label.alpha = internalAlpha;
                yield return null;
                internalAlpha -= (Time.deltaTime * 10f);
            }

            UnityEngine.Object.Destroy(label.gameObject);
        }

        private void PositionCells()
        {
        }

        /// <summary>
        /// Fades the caption and every cell to the command's opacity; this runs every frame and
        /// once during initialization.
        /// </summary>
        private void CopyFromModel()
        {
            label.alpha = DataContext.Opacity;

            for (int i = 0; i < options.Count; i++)
            {
                options[i].SetAlpha(this.DataContext.Opacity);
            }
        }
    }
}
