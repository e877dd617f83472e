/*
 * A menu checkbox made of a LabelMenuOption label and an icon image on the right edge; the icon
 * shows whether the wrapped IArgumentCommand's SelectedIndex is 0 or not. OnInitialize builds the
 * label, the icon and a Unity Button. OnUpdate mirrors opacity and selection each frame and swaps
 * the icon when SelectedIndex changes. OnClick toggles the index for touch or mouse input.
 */
using System;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal class Checkbox : MenuControlBase
    {
        private Image sprite;
        private LabelMenuOption label;
        /// <summary>
        /// Clamped to 0..1; it rises while selected and falls otherwise.
        /// </summary>
        private float timer;
        private IArgumentCommand command;
        /// <summary>
        /// Last SelectedIndex drawn, so the icon sprite is reassigned only on a change.
        /// </summary>
        private int selectedIndex;
        private readonly Color selectedFontColor = Color.black;
        private readonly Color normalFontColor = Color.white;

        public override void OnLanguageChanged()
        {
            label.Refresh(command, PlatformInputType, PlatformSystemType);
        }

        public override void OnClick()
        {
            // Without touch or mouse use the click does nothing, not even base.OnClick.
            if (PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable)
            {
                if (DataContext.GetCommandState() == CommandState.Enabled || DataContext.GetCommandState() == CommandState.Selected)
                {
                    // Toggles between 0 and 1; any index other than 1 becomes 1, so 2 goes to 1.
                    command.SelectedIndex = command.SelectedIndex == 1 ? 0 : 1;
                }
                base.OnClick();
            }
        }

        public override void SoftDestroy()
        {
            base.SoftDestroy();
            
            var button = gameObject.GetComponent<Button>();
            if (button != null)
            {
                // Delegates for the same method and target compare equal, so this removes the
                // listener added in OnInitialize.
                button.onClick.RemoveListener(base.OnClick);
            }
        }
        protected override void OnSetPosition()
        {
            var horizontalPadding = 0f;
            var verticalOffset = 0f;

            if (Layout.LayoutManager.Instance.IsInPortraitMode())
            {
                horizontalPadding = 16f;
                verticalOffset = -4.0f;
            }
            label.SetDimensions(Dimensions.x, Dimensions.y);
        }

        protected override void OnUpdate()
        {
            var mod = IsSelected ? 1 : -1;
            // At 8 per second the timer crosses its full 0..1 range in 0.125 seconds.
            timer = Math.Min(1, Math.Max(0, timer + Time.deltaTime * mod * 8));
            
            label.Opacity = DataContext.Opacity;
            label.IsSelected = IsSelected;
            
            // A zero duration applies the alpha at once instead of fading.
            sprite.CrossFadeAlpha(DataContext.Opacity, 0, true);

            if (command.SelectedIndex != selectedIndex)
            {
                selectedIndex = command.SelectedIndex;
                sprite.sprite = command.SelectedIndex == 0 ? Atlases.Instance.Checkbox : Atlases.Instance.CheckboxChecked;
            }
        }

        protected override void OnInitialize()
        {
            // InnerCommand must implement IArgumentCommand; otherwise command is null and its
            // first use below throws.
            command = DataContext.InnerCommand as IArgumentCommand;
            var wrapper = DataContext;
            label = gameObject.AddComponent<LabelMenuOption>();
            label.Setup(5, false, command, PlatformInputType, PlatformSystemType);

            var iconGameObject = new GameObject();
            var icon = iconGameObject.AddComponent<Image>();
            icon.name = "Icon";
            icon.sprite =  command.SelectedIndex == 0 ? Atlases.Instance.Checkbox : Atlases.Instance.CheckboxChecked;
            icon.transform.SetParent(transform, false);
            icon.transform.localScale = Vector3.one * Layout.Constants.PortraitMenuScale;

            var iconRect = iconGameObject.GetComponent<RectTransform>();
            iconRect.pivot = new Vector2(0.5f, 0.5f);
            // Anchored to the right middle of the control as a 60-unit square, scaled by the
            // portrait menu scale.
            iconRect.anchorMin = new Vector2(1, 0.5f);
            iconRect.anchorMax = new Vector2(1, 0.5f);
            var size = 60f;
            iconRect.offsetMin = new Vector2(-size, 0);
            iconRect.offsetMax = new Vector2(0f, 0);
            iconRect.sizeDelta = new Vector2(size, size);
            sprite = icon;
            selectedIndex = command.SelectedIndex;

            transform.localPosition = new Vector3(DataContext.XOffset, 0);
            sprite.CrossFadeAlpha(DataContext.Opacity, 0, true);

            var button = gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            // A delegate made from base.OnClick is bound non-virtually, so Button clicks call
            // MenuControlBase.OnClick directly and skip the toggle in the override above.
            button.onClick.AddListener(base.OnClick);
        }
    }
}
