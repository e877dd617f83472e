/*
 * Builds and lays out a menu for a MenuGameStateBase data context. On initialize it creates a
 * container and makes one control per option, choosing the control type from the option's inner
 * command. A title label goes first and, for non-touch input, a footer button goes last, when the
 * menu has a title. ReflowMenus lays the controls out vertically or horizontally, positions the
 * container, places the footer and sizes the RectTransform. It runs again on each LayoutManager
 * layout change while the view is enabled. Update keeps each control's selection in step with the
 * data context's selected index, shifting by one when a title occupies the first slot.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    public class UnityMenuViewBase<T> : ViewBase<T> where T : MenuGameStateBase
    {
        /// <summary>
        /// Order is the title label if HasTitle, then one control per option, then the footer if
        /// HasTitle and input is not touch.
        /// </summary>
        private IMenuControl[] controls;
        private int selectedIndex;
        protected readonly int SelectionWidth = 620;
        private GameObject menuContainer = null;
        private Transform canvas = null;

        /// <summary>
        /// Height of the most recent layout, truncated to an int.
        /// </summary>
        public int MenuHeight { get; private set; }

        public GameStateType GameStateType
        {
            get { return DataContext.GameStateType; }
        }

        protected GameObject MenuContainer
        {
            get { return menuContainer; }
        }

        protected virtual bool HasTitle
        {
            get { return DataContext.Title != StringId.GameState_MenuView_Title_Blank; }
        }

        private static float GetScale()
        {
            // Screen.dpi reports 0 when unknown, so the scale falls back to 1; otherwise it is
            // relative to 96 dpi, so 192 dpi gives 2.
            if (Screen.dpi == 0) return 1;
            return Screen.dpi/96f;
        }

        public virtual void Update()
        {
            if (DataContext == null) return;

            // ToIndex maps the title's slot to -1 and the footer's slot to the option count, so
            // neither is selected while the index lies within the options.
            for (var i = 0; i < controls.Length; i++)
            {
                controls[i].IsSelected = ToIndex(i) == DataContext.SelectedOptionsIndex;
            }
        }

        public void OnEnable()
        {
            // Subscribed only while enabled; OnDisable removes the same handler, so a disabled
            // view is not reflowed.
            LayoutManager.Instance.LayoutChanged += OnLayoutChanged;
        }

        public void OnDisable()
        {
            LayoutManager.Instance.LayoutChanged -= OnLayoutChanged;
        }

        public void OnLanguageChanged()
        {
            for (var i = 0; i < controls.Length; i++)
            {
                controls[i].OnLanguageChanged();
            }
        }

        protected override void OnInitialize()
        {
            CreateButtons();
        }

        protected virtual String GetLabelFor(ICommand command)
        {
            return Strings.Localize(command.Id);
        }

        protected virtual float AddedHeight
        {
            get { return 0f; }
        }

        protected float CalculateMenuWidth()
        {
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                return Constants.PortraitMenuWidth;
            }
            // Strip menus get 1000 units and others 800; portrait mode overrides both with a
            // constant.
            var menuWidth = (DataContext != null && DataContext.UsesStrip) ? 1000f : 800f;
            return menuWidth;
        }

        protected virtual Vector3 SetupMenu(IMenuControl[] controls)
        {
            if (DataContext.IsHorizontal) return SetupHorizontalMenu(controls);
            else return SetupVerticalMenu(controls);
        }

        private void CreateButtons()
        {
            var solarMenu = new GameObject();
            solarMenu.name = "Menu";
            solarMenu.AddComponent<CanvasRenderer>();
            var rectTransform = solarMenu.AddComponent<RectTransform>();

            // Only the container's layer is set here; each child gets its layer in CreateControls.
            solarMenu.gameObject.SetLayerRecursively(this.gameObject.layer);

            menuContainer = solarMenu;
            controls = CreateControls(HasTitle, DataContext.Options, solarMenu);
            ReflowMenus();

            // scroll through the menu to the last known selection
            selectedIndex = DataContext.SelectedOptionsIndex;
            // A negative index marks nothing; title menus and portrait mode also skip this, and
            // ToPath adds one to step over the title label.
            if (selectedIndex >= 0)
            {
                if (DataContext.IsTitleMenu == false && LayoutManager.Instance.IsInPortraitMode() == false)
                {
                    controls[ToPath(DataContext.SelectedOptionsIndex)].IsSelected = true;
                }
            }

            // Passing false keeps the local position and size that ReflowMenus already set.
            rectTransform.SetParent(this.transform, false);
            // This pass uses the computed menu width, whereas ReflowMenus passes the widest
            // measured control.
            RefreshRectTransform(rectTransform, DataContext.UsesStrip, DataContext.IsTitleMenu, CalculateMenuWidth());
        }

        private Vector3 SetupVerticalMenu(IMenuControl[] controls)
        {
            // top grows downward: each control is placed at -top, and then top increases by its
            // height and padding.
            var top = 0f;
            var width = CalculateMenuWidth();

            if (HasTitle == false)
            {
                if (DataContext.UsesStrip)
                {
                    // Strip menus without a title start 16 units down.
                    top = 16f;
                }
            }

            for (var i = 0; i < controls.Length; i++)
            {
                if (HasTitle)
                {
                    // For non-touch input the last control is the footer, which ReflowMenus places
                    // separately.
                    if (DataContext.IsTouch == false && i == this.controls.Length - 1) continue;
                }

                controls[i].Setup(DataContext, 0, -top, width);
                // Width becomes the larger of the menu width and any control, so an 800-unit menu
                // with a 900-unit control reports 900.
                width = Mathf.Max(controls[i].Dimensions.x, width);
                top += controls[i].Dimensions.y;
                top += controls[i].Padding;
            }

            top += AddedHeight;

            if (HasTitle)
            {
                // Reserves 80 units for the title.
                top += 80;
            }

            return new Vector3(width, top);
        }

        private Vector3 SetupHorizontalMenu(IMenuControl[] controls)
        {
            // Counts only the option slots; a title, 3 options and a footer give 5 - 2 = 3.
            var options = HasTitle ? controls.Length - (DataContext.IsTouch ? 1 : 2) : controls.Length;

            var width = CalculateMenuWidth();
            var top = 0f;
            var slotReserve = 20f;
            // Example: width 800 with 3 slots gives (800 - 40) / 3, about 253.3 units per slot.
            var slotWidth = (width - 2*slotReserve)/options;

            if (HasTitle == false)
            {
                if (DataContext.UsesStrip)
                {
                    top = 16f;
                }
            }

            var left = 0f;

            if (HasTitle == false)
            {
                top += AddedHeight;
            }

            for (var i = 0; i < controls.Length; i++)
            {
                if (HasTitle)
                {
                    if (DataContext.IsTouch == false && i == this.controls.Length - 1) continue;
                }

                // Every control after the first sits 36 units lower; with a title, the first
                // control is the title and advances only top, not left.
                var neckPadding = i == 0 ? 0 : 36;
                controls[i].Setup(DataContext, left, -top + neckPadding, slotWidth);
                if (i > 0 || !HasTitle)
                {
                    left += slotWidth + slotReserve;
                }

                // Only the title row uses vertical space; the options share one row beneath it.
                if (i == 0 && HasTitle)
                {
                    top += controls[i].Dimensions.y;
                    top += controls[i].Padding;
                    top += AddedHeight;
                }
            }

            if (HasTitle)
            {
                top += 20;
            }

            return new Vector3(width, top);
        }

        private void OnLayoutChanged(object sender, EventArgs e)
        {
            ReflowMenus();
        }

        private void ReflowMenus()
        {
            var menuDimensions = SetupMenu(controls);
            MenuHeight = (int)menuDimensions.y;
            menuContainer.transform.localPosition = CalculatePositionForMenu(menuDimensions, DataContext.UsesStrip);

            if (HasTitle)
            {
                if (DataContext.IsTouch == false)
                {
                    if (DataContext.GameStateType != GameStateType.Loading && controls.Length > 0)
                    {
                        // The footer sits 32 units above the menu's bottom edge, with half the
                        // screen width in dpi-scaled units.
                        var footer = controls[controls.Length - 1];
                        footer.Setup(DataContext, 0,
                            menuContainer.transform.localPosition.y - MenuHeight + 32,
                            LayoutManager.Instance.Width/GetScale()/2f);
                    }
                }
            }

            var rectTransform = menuContainer.GetComponent<RectTransform>();
            RefreshRectTransform(rectTransform, DataContext.UsesStrip, DataContext.IsTitleMenu, menuDimensions.x);
        }

        private static void RefreshRectTransform(RectTransform rectTransform, bool isPopup, bool isTitle, float width)
        {
            // These defaults inset the stretched rect by 100 units on every side.
            float top = -100;
            float bottom = 100;
            float right = -100;
            float left = 100;

            if (isTitle)
            {
                // This is so that the Title text can be larger.
                top = -500f;

                if (LayoutManager.Instance.IsInPortraitMode())
                {
                    // Portrait title menus inset the top by a third of the screen height instead.
                    top = -Screen.height/3f;
                }
            }
            else if (isPopup)
            {
                top = -10;
                bottom = 0;
                left = -width/2;
                right = width/2;
            }

            var xRight = 0f;
            var xLeft = 1.00f;
            // Popups anchor at the horizontal center, and their left and right offsets of half the
            // width give a rect exactly width wide.
            if (isPopup)
            {
                xRight = 0.5f;
                xLeft = 0.5f;
            }


            rectTransform.anchorMin = new Vector2(xRight, 0);
            rectTransform.anchorMax = new Vector2(xLeft, 1);
            rectTransform.offsetMin = new Vector2(left, bottom);
            rectTransform.offsetMax = new Vector2(right, top);
        }

        private IMenuControl[] CreateControls(bool hasTitle, AnimatedCommand[] options, GameObject menuContainer)
        {
            // Null options produce no controls at all, not even a title or footer.
            if (options == null) return new IMenuControl[0];

            var controls = new List<IMenuControl>();
            if (hasTitle)
            {
                var titleLabel = new GameObject();

                var title = titleLabel.AddComponent<TitleLabel>();
                title.transform.SetParent(menuContainer.transform, false);
                title.transform.localScale = Vector3.one;

                titleLabel.gameObject.SetLayerRecursively(this.gameObject.layer);
                controls.Add(title);
            }

            for (var i = 0; i < options.Length; i++)
            {
                var animated = options[i];
                var obj = new GameObject();

                IMenuControl control;
                var argumentCommand = animated.InnerCommand as IArgumentCommand;
                if (argumentCommand != null)
                {
                    var command = argumentCommand;
                    // Argument commands with exactly two options become checkboxes unless
                    // ForceRadioButton is set; all others become radio buttons.
                    if (command.Options.Length == 2 && !command.ForceRadioButton) // A Checkbox
                    {
                        control = obj.AddComponent<Checkbox>();
                        control.Initialize(animated);
                    }
                    else // A RadioButton
                    {
                        control = obj.AddComponent<RadioButton>();
                        control.Initialize(animated);
                    }
                }
                else if (animated.InnerCommand is CompoundCommand)
                {
                    control = obj.AddComponent<CompoundView>();
                    control.Initialize(animated);
                    obj.layer = LayerMask.NameToLayer("Background");
                }
                else if (animated.InnerCommand is ConfigurationModifierCommand)
                {
                    control = obj.AddComponent<ModifierButton>();
                    control.Initialize(animated);
                }
                else if (animated.InnerCommand is PuzzleDifficultyCommand)
                {
                    control = obj.AddComponent<DifficultyButton>();
                    control.Initialize(animated);
                }
                else
                {
                    // Only plain menu options receive the platform input and system types.
                    control = obj.AddComponent<MenuOption>();
                    control.PlatformInputType = DataContext.PlatformInputType;
                    control.PlatformSystemType = DataContext.PlatformSystemType;
                    control.Initialize(animated);
                }

                obj.transform.SetParent(menuContainer.transform, false);
                obj.transform.localScale = Vector3.one;

                obj.gameObject.SetLayerRecursively(this.gameObject.layer);
                controls.Add(control);
            }

            if (hasTitle)
            {
                if (DataContext.IsTouch == false)
                {
                    var menuFooter = new GameObject();
                    var footer = menuFooter.AddComponent<FooterButton>();
                    footer.PlatformInputType = DataContext.PlatformInputType;
                    footer.PlatformSystemType = DataContext.PlatformSystemType;
                    footer.transform.SetParent(menuContainer.transform, false);
                    footer.transform.localScale = Vector3.one;
                    menuFooter.gameObject.SetLayerRecursively(this.gameObject.layer);
                    controls.Add(footer);
                }
            }

            return controls.ToArray();
        }

        private int ToIndex(int i)
        {
            return (HasTitle) ? (i - 1) : i;
        }

        private int ToPath(int selectedIndex)
        {
            return (HasTitle) ? (selectedIndex + 1) : selectedIndex;
        }

        private static Vector3 CalculatePositionForMenu(Vector3 menuDimensions, bool isOverlay)
        {
            Vector3 optionPosition;

            optionPosition = new Vector3();
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                // Every case shifts left by half the width and up by half the height to center the
                // menu; landscape non-overlay menus sit another 100 units lower.
                optionPosition.x = -menuDimensions.x/2;
                optionPosition.y = menuDimensions.y/2;
            }
            else
            {
                if (isOverlay)
                {
                    optionPosition.x = -menuDimensions.x/2;
                    optionPosition.y = menuDimensions.y/2;
                }
                else
                {
                    optionPosition.x = -menuDimensions.x/2;
                    optionPosition.y = menuDimensions.y/2 - 100;
                }
            }

            return optionPosition;
        }
    }
}
