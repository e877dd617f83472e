/*
 * Base behaviour for one menu row bound to an AnimatedCommand. Setup stores the owning menu state,
 * computes the row's size and anchors its RectTransform to the top centre of the parent. It then
 * adds a landscape selection cursor or a portrait background overlay before letting the subclass
 * lay out its content through OnSetPosition. Each frame, Update runs the subclass hook OnUpdate
 * and mirrors IsSelected onto whichever overlay exists. Hovering writes the row's index into the
 * menu's SelectedOptionsIndex, and clicking executes the command through the touch controller.
 * Setup reads DataContext.Id and IsTitleCommand, so it must run after DataContext is assigned.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal abstract class MenuControlBase : ViewBase<AnimatedCommand>, IPointerEnterHandler, IMenuControl
    {
        public const float TITLE_SIZE = 60f;
        public const float FONT_SIZE = 36f;

        private SelectableMenuOption overlayCursor;
        private MenuOptionBackground background;
        private RectTransform rectTransform;
        private PortraitMenuOptionBackground overlayBackground;

        public static readonly Color UNHIGHLIGHTED_FONT_COLOR = new Color(255f / 255f, 247f / 255f, 229f / 255f);
        public static readonly Color HIGHLIGHTED_FONT_COLOR = new Color(89f / 255f, 74f / 255f, 68f / 255f);
        public static readonly Color TITLE_FONT_COLOR = new Color(255 / 255f, 247f / 255f, 229f / 255f);
        public const float DefaultPadding = 16f;

        private Vector3 basePosition;

        /// <summary>
        /// Set from outside through IsSelected; Update copies it onto the overlays every frame.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Unscaled cursor size; CursorSize multiplies it by Constants.PortraitMenuScale.
        /// </summary>
        private static readonly Vector2 SELECTED_SIZE_DELTA = new Vector2(900f, 94f);

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        public Vector3 Dimensions { get; protected set; }
        /// <summary>
        /// Starts from DefaultPadding scaled by PortraitMenuScale; in portrait mode, title rows add
        /// 5 and other rows add 25, both scaled. For example, with a scale of 1 a portrait
        /// non-title row gets 16 + 25 = 41.
        /// </summary>
        public virtual float Padding
        {
            get
            {
                var result = DefaultPadding * Constants.PortraitMenuScale;
                if (LayoutManager.Instance.IsInPortraitMode())
                {
                    result += this.DataContext.IsTitleCommand ? 5f * Constants.PortraitMenuScale : 25f * Constants.PortraitMenuScale;
                }

                return result;
            }
        }

        public PlatformType PlatformInputType { get; set; }
        public PlatformServicesType PlatformSystemType { get; set; }
        public IconId Icon { get; protected set; }

        protected Common.Models.Games.States.MenuGameStateBase Menu { get; private set; }

        protected abstract void OnSetPosition();

        protected MenuControlBase()
        {
            this.Icon = IconId.None;
        }

        /// <summary>
        /// Nothing runs until a data context is bound. An overlay shows only while the row is
        /// selected and its command's opacity is above zero, so a fully faded row hides its cursor
        /// even if still selected.
        /// </summary>
        public void Update()
        {
            if (this.DataContext == null)
            {
                return;
            }

            this.OnUpdate();

            if (this.overlayCursor != null)
            {
                overlayCursor.IsSelected = (isSelected && (DataContext.Opacity > 0));
            }

            if (this.overlayBackground != null)
            {
                overlayBackground.IsSelected = (isSelected && DataContext.Opacity > 0);
            }
        }

        protected virtual bool ShouldHaveBackgroundInPortrait => true;

        /// <summary>
        /// Order matters here. Menu is assigned before CalculateDimensions, which reads
        /// Menu.UsesStrip in landscape. OnSetPosition runs after the RectTransform and overlays
        /// exist, so subclasses can size children against Dimensions.
        /// </summary>
        public void Setup(Common.Models.Games.States.MenuGameStateBase menu, float x, float y, float width)
        {
            this.Menu = menu;

            this.Dimensions = CalculateDimensions(width);

            this.basePosition = new Vector3(x, y);
            this.gameObject.name = this.DataContext.Id.ToString();

            // Reuses the RectTransform cached by an earlier Setup call, so repeating Setup only
            // re-anchors the row.
            var rt = this.rectTransform;
            if (this.rectTransform == null)
            {
                rt = this.gameObject.AddComponent<RectTransform>();
                if (rt == null)
                {
                    rt = this.gameObject.GetComponent<RectTransform>();
                }
            }

            // With pivot and anchors at the parent's top centre, offsetMax.y is the row's top at
            // basePosition.y and offsetMin.y lies Height below it. For example, y = -100 with
            // Height 36 spans -136 to -100, centred horizontally over the given width.
            rt.pivot = new Vector2(0.5f, 1);
            rt.anchorMin = new Vector2(0.5f, 1);
            rt.anchorMax = new Vector2(0.5f, 1);

            rt.offsetMin = new Vector2(-width / 2, basePosition.y - this.Height);
            rt.offsetMax = new Vector2(width / 2, basePosition.y);
            this.rectTransform = rt;

            // The null check keeps repeated Setup calls from adding a second cursor; subclasses
            // can opt out through ShouldHaveCursor.
            if (this.overlayCursor == null && ShouldHaveCursor && !LayoutManager.Instance.IsInPortraitMode())
            {
                var cursor = this.gameObject.AddComponent<SelectableMenuOption>();
                cursor.Setup(4, Atlases.Instance.RegularSelected, this.CursorSize);
                this.overlayCursor = cursor;
            }

            // Portrait rows get a background overlay instead of a cursor, except title rows and
            // subclasses that return false from ShouldHaveBackgroundInPortrait.
            if (this.overlayBackground == null && !this.DataContext.IsTitleCommand && LayoutManager.Instance.IsInPortraitMode() && ShouldHaveBackgroundInPortrait)
            {
                var b = this.gameObject.AddComponent<PortraitMenuOptionBackground>();
                b.Setup(4, Atlases.Instance.RegularSelected, CursorSize);
                this.overlayBackground = b;
            }

            this.OnSetPosition();

            // Overlays are sized 8 units larger than the row in both directions, so they frame its
            // content.
            if (this.overlayCursor != null)
            {
                this.overlayCursor.SetDimensions(this.Dimensions.x + 8, this.Height + 8);
            }

            if (this.overlayBackground != null)
            {
                this.overlayBackground.SetDimensions(this.Dimensions.x + 8, this.Height + 8);
            }

            if (this.background != null)
            {
                this.background.SetDimensions(this.Dimensions.x + 8, this.Height + 8);
            }
        }

        /// <summary>
        /// Landscape rows are one Constants.FontSize tall; portrait rows are three times that,
        /// scaled by PortraitMenuScale.
        /// </summary>
        protected virtual float Height
        {
            get
            {
                if (LayoutManager.Instance.IsInPortraitMode())
                {
                    if (this.DataContext.IsTitleCommand)
                    {
                        return (Constants.FontSize * 3) * Constants.PortraitMenuScale;
                    }

                    return (Constants.FontSize * 3) * Constants.PortraitMenuScale;
                }

                return Constants.FontSize;
            }
        }

        public virtual Vector2 CursorSize { get { return MenuControlBase.SELECTED_SIZE_DELTA * Constants.PortraitMenuScale; } }

        protected virtual bool ShouldHaveCursor => true;

        protected virtual bool ShouldHaveBackground => LayoutManager.Instance.IsInPortraitMode();

        /// <summary>
        /// Routes the command through TouchController before executing it, and does nothing where
        /// touch or mouse use is unavailable.
        /// </summary>
        public virtual void OnClick()
        {
            if (PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable)
            {
                DataContext.SetController(TouchController.Instance);
                DataContext.Execute();
            }
        }

        /// <summary>
        /// Skips events already consumed by another handler, and marks the event used after
        /// selecting so overlapping rows do not also react. Only enabled or highlighted commands
        /// take hover selection, and only while MouseManager reports itself active.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if(eventData.used)
            {
                return;
            }

            if (PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable && MouseManager.Instance.IsActive)
            {
                if (this.DataContext.GetCommandState() == CommandState.Enabled || DataContext.GetCommandState() == CommandState.Highlighted)
                {
                    SelectOption();
                    eventData.Use();
                }
            }
        }

        /// <summary>
        /// Finds this row's command in Menu.Options by equality and writes its index to the menu.
        /// If the command is absent, the selection is left unchanged. Requires Menu, which Setup
        /// assigns.
        /// </summary>
        public void SelectOption()
        {
            for (var i = 0; i < Menu.Options.Length; i++)
            {
                if (Menu.Options[i] == this.DataContext)
                {
                    this.Menu.SelectedOptionsIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Portrait rows fill the parent width. Landscape rows use 800, or 600 when the menu uses a
        /// strip, capped by the parent; for example, a parent of 700 with no strip gives 700. The
        /// height component is Height.
        /// </summary>
        protected virtual Vector3 CalculateDimensions(float parentSize)
        {
            float width = 0;
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                width = parentSize;
            }
            else
            {
                width = (this.Menu != null && this.Menu.UsesStrip ? 600 : 800);
                width = Math.Min(parentSize, width);
            }

            return new Vector3(width, this.Height);
        }

        protected virtual void OnUpdate()
        {

        }

        public virtual void OnLanguageChanged()
        {

        }

        void IMenuControl.Initialize(object dataContext)
        {
            this.Initialize(dataContext);
        }
    }
}
