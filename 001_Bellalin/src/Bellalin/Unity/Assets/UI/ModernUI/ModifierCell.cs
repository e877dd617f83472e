/*
 * Shows one option of a configuration modifier command as a square cell made of three stacked
 * images. Setup casts the setting to a ConfigurationModifier, builds the icon, status and frame
 * children, and picks the icon sprite from Atlases. Refresh asks the command for the modifier's
 * status, shows the matching sprite, and applies the shared alpha. Update calls Refresh every
 * frame once a command is set, and SetAlpha calls it at once. Setup must run before SetAlpha,
 * because Refresh reads the command and the images that Setup creates.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    /// <summary>
    /// One cell of a modifier row: the modifier's icon, with its status (enabled, disabled, random,
    /// locked) over it, and the selection frame while the row is selected and this is the cell
    /// chosen. Reads the command's status every frame.
    /// </summary>
    public class ModifierCell : MonoBehaviour
    {
        /// <summary>
        /// The option this cell stands for; the command's status handler is queried with it on
        /// every refresh.
        /// </summary>
        private ConfigurationModifier modifier;
        private ConfigurationModifierCommand command;
        private Image icon;
        private Image status;
        private Image frame;
        /// <summary>
        /// The opacity given to the icon and the status. The frame uses it only while the cell is
        /// both selected and active. It starts at 1, which is fully opaque.
        /// </summary>
        private float alpha = 1f;

        /// <summary>
        /// Gets or sets whether the row the cell is in is selected
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets whether this is the row's chosen cell
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// The menu the row is in
        /// </summary>
        private MenuGameStateBase menu;

        /// <summary>
        /// Builds the cell for one of the command's options; its images are size by size
        /// </summary>
        public void Setup(object setting, float size, ConfigurationModifierCommand command)
        {
            this.modifier = (ConfigurationModifier)setting;
            this.command = command;
            this.gameObject.name = "Modifier " + this.modifier;
            // Children are drawn in sibling order, so creating them in this order puts the status
            // over the icon and the frame on top.
            this.icon = this.AddImage("Icon", size);
            this.status = this.AddImage("Status", size);
            this.frame = this.AddImage("Frame", size);
            this.icon.sprite = GetIcon(this.modifier);
            this.frame.sprite = Atlases.Instance.CellSelected;
            this.Refresh();
        }

        public void SetMenu(MenuGameStateBase menu)
        {
            this.menu = menu;
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
            this.Refresh();
        }

        public void Update()
        {
            // Before Setup there is no command to query, so the cell is not refreshed yet.
            if (this.command != null)
            {
                this.Refresh();
            }
        }

        private void Refresh()
        {
            // Enabled and Active share one sprite. Any value not listed here, including unknown
            // ones, shows the disabled sprite.
            switch (this.command.GetStatusHandler(this.modifier))
            {
                case ConfigurationModifierAvailability.Locked:
                    this.status.sprite = Atlases.Instance.ModifierLocked;
                    break;
                case ConfigurationModifierAvailability.Random:
                    this.status.sprite = Atlases.Instance.ModifierRandom;
                    break;
                case ConfigurationModifierAvailability.Enabled:
                case ConfigurationModifierAvailability.Active:
                    this.status.sprite = Atlases.Instance.ModifierEnabled;
                    break;
                default:
                    this.status.sprite = Atlases.Instance.ModifierDisabled;
                    break;
            }

            this.icon.color = new Color(1f, 1f, 1f, this.alpha);
            this.status.color = new Color(1f, 1f, 1f, this.alpha);
            // The frame is hidden with zero alpha rather than deactivated. For example, IsSelected
            // true and IsActive false gives 0, while both true with alpha 0.5 gives 0.5.
            this.frame.color = new Color(1f, 1f, 1f, this.IsSelected && this.IsActive ? this.alpha : 0f);
        }

        private Image AddImage(string name, float size)
        {
            var child = new GameObject(name);
            // Passing false keeps the child's local position, rotation and scale instead of its
            // world ones, so it sits at the cell's origin.
            child.transform.SetParent(this.transform, false);
            var image = child.AddComponent<Image>();
            // Adding an Image gives the new object a RectTransform with centred anchors, so this
            // sizeDelta is the actual square size.
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
            return image;
        }

        /// <summary>
        /// Each listed modifier has its own sprite. Any other value falls back to the
        /// ModifierMaxModifiers sprite.
        /// </summary>
        private static Sprite GetIcon(ConfigurationModifier modifier)
        {
            Atlases atlases = Atlases.Instance;
            switch (modifier)
            {
                case ConfigurationModifier.ShotBlockers:
                    return atlases.ModifierShotBlockers;
                case ConfigurationModifier.RepeatedColorLock:
                    return atlases.ModifierRepeatedColorLock;
                case ConfigurationModifier.Sprouts:
                    return atlases.ModifierSprouts;
                case ConfigurationModifier.StaggeredBlockLock:
                    return atlases.ModifierStaggeredBlockLock;
                case ConfigurationModifier.ColumnFlip:
                    return atlases.ModifierColumnFlip;
                case ConfigurationModifier.SecondShotPassThrough:
                    return atlases.ModifierSecondShotPassThrough;
                case ConfigurationModifier.NoRepeatedColumns3:
                    return atlases.ModifierNoRepeatedColumns3;
                case ConfigurationModifier.RowShift:
                    return atlases.ModifierRowShift;
                case ConfigurationModifier.Wildcards:
                    return atlases.ModifierWildcards;
                case ConfigurationModifier.FloatingBlockers:
                    return atlases.ModifierFloatingBlockers;
                case ConfigurationModifier.DoubleShot:
                    return atlases.ModifierDoubleShot;
                default:
                    return atlases.ModifierMaxModifiers;
            }
        }
    }
}
