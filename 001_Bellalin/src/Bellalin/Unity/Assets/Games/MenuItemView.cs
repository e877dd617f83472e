/*
 * Drives one touchable command item and also a shared set of global on-screen buttons. Each frame,
 * Update hit-tests first-contact touch points against TouchBounds and turns a press followed by
 * all touches lifting into MouseDown and MouseUp; MouseUp executes the bound command. Command
 * state changes flow through UpdateOption into the collider and UpdateOpacity, while focus and
 * press flow through UpdatePosition into offset and scale. The static half looks up named scene
 * buttons in horizontal and vertical variants and picks the variant for the current orientation.
 * It also binds commands to their click events and clears them, and UpdateGlobalButtons shows the
 * button containers or moves them away based on recent touch or key input.
 */
namespace Bellalin.Unity.Assets.Games
{
    using System;
    using Common.Models.Commands;
    using Bellalin.Unity.Assets.Input;
    using Bellalin.Unity.Assets.Layout;
    using Bellalin.Unity.Assets.Resources;
    using UnityEngine;
    using UnityEngine.UI;
    using Common.Models.Games;
    using Common.Models.Games.States;

    public class MenuItemView : ViewBase<ICommand>
    {
        /// <summary>
        /// Added to the item's local position while it is pressed, on top of any focus offset; each
        /// instance starts with it unless a view assigns its own.
        /// </summary>
        private static readonly Vector3 DefaultPressedOptionOffset = new Vector3(0.2f, -0.2f, 0.2f);
        /// <summary>
        /// Local scale applied while pressed; UpdatePosition restores Vector3.one on release.
        /// </summary>
        private static readonly Vector3 DefaultPressedScale = new Vector3(0.9f, 0.9f, 1.0f);
        /// <summary>
        /// Layout containers for the global buttons, found and given layout groups on the first
        /// UpdateGlobalButtons call.
        /// </summary>
        private static RectTransform horizontalGlobalButtonsContainer = null;
        private static RectTransform verticalGlobalButtonsContainer = null;
        /// <summary>
        /// Horizontal global buttons, found by scene name in InitializeGlobalButtons and shared by
        /// all instances; a null globalBack means the lookup has not yet succeeded.
        /// </summary>
        private static GameObject globalBack = null;
        private static GameObject globalMenu = null;
        private static GameObject globalReset = null;
        private static GameObject globalHome = null;
        private static GameObject globalPlay = null;
        private static GameObject globalAvatar = null;
        private static GameObject globalLeaderboard = null;
        private static GameObject globalModifiers = null;
        private static GameObject globalRight = null;
        private static GameObject globalUp = null;
        private static GameObject globalDown = null;
        private static GameObject globalClose = null;
        /// <summary>
        /// Vertical twins used when UseVertical is true; Close has no twin and serves both layouts.
        /// </summary>
        private static GameObject globalBackVert = null;
        private static GameObject globalMenuVert = null;
        private static GameObject globalResetVert = null;
        private static GameObject globalHomeVert = null;
        private static GameObject globalPlayVert = null;
        private static GameObject globalAvatarVert = null;
        private static GameObject globalLeaderboardVert = null;
        private static GameObject globalModifiersVert = null;
        private static GameObject globalRightVert = null;
        private static GameObject globalUpVert = null;
        private static GameObject globalDownVert = null;
        /// <summary>
        /// Seconds left before the global buttons are moved off screen; any touch resets it to 10.
        /// </summary>
        private static float touchTimer = 0;
        /// <summary>
        /// Last orientation applied to the containers, so they are toggled only when UseVertical
        /// changes.
        /// </summary>
        private static bool lastPortraitGlobalButtonsShouldBeVertical = false;

        /// <summary>
        /// The Hand child of the horizontal GlobalRight button; it is hidden on lookup and again
        /// whenever the Right button is resolved.
        /// </summary>
        public static Transform FirstRunHand;
        /// <summary>
        /// Vertical spacing in local units; MenuViewBase reads it from the template item to stack
        /// the clones.
        /// </summary>
        public float DistanceBetweenMenuItems = 1.0f;
        public bool ColorOnlyOnPress { get; set; }
        /// <summary>
        /// When false, UpdatePosition leaves position and scale untouched, so focus and press cause
        /// no movement.
        /// </summary>
        public bool UpdatePositionOnTouch = true;
        public bool MouseBasedOpacity = false;
        public bool IsCentered = false;
        public bool ShouldMuteColor = false;
        /// <summary>
        /// Hit area in the units of transform.position: x and y shift the area left and down from
        /// the position, and width and height give its size; ContainsTouch shows the centred and
        /// corner layouts.
        /// </summary>
        public Rect TouchBounds = new Rect(0.0f, 0.0f, 2.3f, 0.3f);
        /// <summary>
        /// Last scale written, so localScale is set only when it changes.
        /// </summary>
        private Vector3 currentScale = Vector3.one;
        public Vector3 SelectedOptionOffset { get; set; }

        public Vector3 PressedOptionOffset = DefaultPressedOptionOffset; 
        /// <summary>
        /// The command state last applied, after any ShouldMuteColor mapping; it drives the
        /// collider, the opacity and whether touches count.
        /// </summary>
        private CommandState optionsState;
        private bool hasFocus;
        private bool hasHover;

        public bool HasFocus
        {
            get
            {
                return this.hasFocus;
            }

            set
            {
                // Repositions only on a real change, so repeated assignments of the same value do
                // nothing.
                if (this.hasFocus != value)
                {
                    this.hasFocus = value;
                    this.UpdatePosition();
                }
            }
        }

        public bool HasHover 
        {
            get
            {
                return this.hasHover;
            }
            set
            {
                if (this.hasHover != value)
                {
                    this.hasHover = value;
                    // Re-applies the stored state so that opacity is recomputed with the new hover
                    // flag.
                    this.UpdateOption(this.optionsState);
                }
            }
        }

        private bool hasPress;
        public bool HasPress
        {
            get
            {
                return this.hasPress;
            }
            set
            {
                if (this.hasPress != value)
                {
                    // A press changes the offset and scale and, with ColorOnlyOnPress, also the
                    // visibility.
                    this.hasPress = value;
                    this.UpdatePosition();
                    this.UpdateOpacity();
                }
            }
        }
        /// <summary>
        /// Set on press and consumed on release; the command runs only when a release follows a
        /// press recorded here.
        /// </summary>
        private bool hasPressAndHover = false;

        private float currentOpacity = 1.0f; // Used to prevent unnecessary material.color calls
        /// <summary>
        /// Offset currently baked into localPosition; it is subtracted before a new one is added,
        /// so the base position is kept.
        /// </summary>
        private Vector3 currentOffset;
        private TMPro.TextMeshPro textMesh;

        #region Static Methods

        /// <summary>
        /// Wraps the action in a command whose state is Visible when showMenu is true and
        /// NotAllowed otherwise, then wires its Execute to the button click.
        /// </summary>
        private static void BindActionToMenu(GameObject menuGameObject, bool showMenu, Action clickAction)
        {
            var menuCommand = new SimpleCommand(Common.Models.Resources.StringId.ButtonInteraction_Exit, clickAction, () => { return showMenu ? CommandState.Visible : CommandState.NotAllowed; });
            Button menuButton = menuGameObject.GetComponent<Button>();
            menuButton.onClick.AddListener(menuCommand.Execute);
        }

        /// <summary>
        /// Adds the command's Execute as one more click listener on the button.
        /// </summary>
        private static void BindActionToMenu(GameObject menuGameObject, bool showMenu, ICommand command)
        {
            Button menuButton = menuGameObject.GetComponent<Button>();
            menuButton.onClick.AddListener(command.Execute);
        }

        /// <summary>
        /// Resolves the named button for the current orientation, adds the action as a click
        /// listener, then shows or hides the button according to showMenu. Listeners accumulate, so
        /// binding the same name twice runs both actions until ClearGlobalButton or
        /// ClearGlobalButtons removes them.
        /// </summary>
        public static void BindActionToMenu(GameObject parentGameObject, string menuName, bool showMenu, Action clickAction)
        {
            InitializeGlobalButtons();
            GameObject menuItem = GetMenuItem(menuName);

            // A button that was not found in the scene leaves nothing to bind.
            if (null == menuItem)
            {
                return;
            }

            BindActionToMenu(menuItem, showMenu, clickAction);
            menuItem.SetActive(showMenu);
        }

        /// <summary>
        /// Looks the buttons up once. GameObject.Find returns only active objects, so the buttons
        /// must be active at the first call; if GlobalBack is not found, the whole lookup repeats
        /// on the next call.
        /// </summary>
        private static void InitializeGlobalButtons()
        {
            if (null == globalBack)
            {
                globalBack = GameObject.Find("GlobalBack");
                globalHome = GameObject.Find("GlobalHome");
                globalMenu = GameObject.Find("GlobalMenu");
                globalPlay = GameObject.Find("GlobalPlay");
                globalAvatar = GameObject.Find("GlobalAvatar");
                globalLeaderboard = GameObject.Find("GlobalLeaderboard");
                globalModifiers = GameObject.Find("GlobalModifier");
                globalRight = GameObject.Find("GlobalRight");
                // The hand hint starts hidden; GetMenuItem hides it again whenever Right is
                // requested.
                FirstRunHand = globalRight.transform.FindChild("Hand");
                if (FirstRunHand != null)
                {
                    FirstRunHand.gameObject.SetActive(false);
                }
                globalUp = GameObject.Find("GlobalUp");
                globalDown = GameObject.Find("GlobalDown");
                globalClose = GameObject.Find("GlobalClose");

                globalBackVert = GameObject.Find("GlobalBackVert");
                globalHomeVert = GameObject.Find("GlobalHomeVert");
                globalMenuVert = GameObject.Find("GlobalMenuVert");
                globalPlayVert = GameObject.Find("GlobalPlayVert");
                globalAvatarVert = GameObject.Find("GlobalAvatarVert");
                globalLeaderboardVert = GameObject.Find("GlobalLeaderboardVert");
                globalModifiersVert = GameObject.Find("GlobalModifierVert");
                globalRightVert = GameObject.Find("GlobalRightVert");
                globalUpVert = GameObject.Find("GlobalUpVert");
                globalDownVert = GameObject.Find("GlobalDownVert");
            }

            // Reset is checked on its own, so a reset button that was absent at the first lookup
            // is retried on later calls.
            if (null == globalReset)
            {
                globalReset = GameObject.Find("GlobalReset");
                globalResetVert = GameObject.Find("GlobalResetVert");
            }
        }

        /// <summary>
        /// Uses the command state read once, at bind time: NotAllowed hides the button and adds no
        /// listener, while any other state shows it and adds Execute as a listener.
        /// </summary>
        public static void BindActionToMenu(string menuName, ControllerCommand command)
        {
             InitializeGlobalButtons();

            GameObject menuItem = GetMenuItem(menuName);

            if (null == menuItem)
            {
                return;
            }

            if (command.GetCommandState() == CommandState.NotAllowed)
            {
                menuItem.gameObject.SetActive(false);
                return;
            }

            menuItem.gameObject.SetActive(true);

            Button menuButton = menuItem.GetComponent<Button>();
             
            menuButton.onClick.AddListener(command.Execute);
        }

        /// <summary>
        /// Maps a name to the horizontal or vertical button, choosing by UseVertical on every call,
        /// so a binding made in one orientation lands only on that orientation's object. Unknown
        /// names fall through default to the Menu button; for example "Settings" returns globalMenu
        /// or globalMenuVert.
        /// </summary>
        private static GameObject GetMenuItem(string menuName)
        {
            switch (menuName)
            {
                default:
                case "Menu":
                    return UseVertical() ? globalMenuVert : globalMenu;
                case "Back":
                    return UseVertical() ? globalBackVert : globalBack;
                case "Home":
                    return UseVertical() ? globalHomeVert : globalHome;
                case "Reset":
                    return UseVertical() ? globalResetVert : globalReset;
                case "Play":
                    return UseVertical() ? globalPlayVert : globalPlay;
                case "Avatar":
                    return UseVertical() ? globalAvatarVert : globalAvatar;
                case "Leaderboard":
                    return UseVertical() ? globalLeaderboardVert : globalLeaderboard;
                case "Modifier":
                    return UseVertical() ? globalModifiersVert : globalModifiers;
                case "Right":
                    // Requesting Right hides the first-run hand hint as a side effect.
                    if (FirstRunHand != null)
                    {
                        FirstRunHand.gameObject.SetActive(false);
                    }
                    return UseVertical() ? globalRightVert : globalRight;
                case "Up":
                    return UseVertical() ? globalUpVert : globalUp;
                case "Down":
                    return UseVertical() ? globalDownVert : globalDown;
                case "Close":
                    // Close is one object used by both layouts.
                    return UseVertical() ? globalClose : globalClose;
            }
        }

        /// <summary>
        /// Hides and strips listeners only from the named button in the current orientation; the
        /// twin in the other orientation keeps its state.
        /// </summary>
        public static void ClearGlobalButton(string name)
        {
            InitializeGlobalButtons();
            GameObject menuItem = GetMenuItem(name);
            if (null != menuItem)
            {
                menuItem.SetActive(false);
                Button menuButton = menuItem.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Hides both layouts' buttons and removes all their click listeners. The main set is
        /// handled only when GlobalBack was found, and Reset separately when it was found.
        /// </summary>
        public static void ClearGlobalButtons()
        {
            InitializeGlobalButtons();
            if (null != globalBack)
            {
                globalBack.SetActive(false);
                globalMenu.SetActive(false);
                globalHome.SetActive(false);
                globalPlay.SetActive(false);
                globalAvatar.SetActive(false);
                globalLeaderboard.SetActive(false);
                globalModifiers.SetActive(false);
                globalRight.SetActive(false);
                globalUp.SetActive(false);
                globalDown.SetActive(false);
                globalClose.SetActive(false);

                Button menuButton = globalBack.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalMenu.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalHome.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalPlay.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalAvatar.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalLeaderboard.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalModifiers.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalRight.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalUp.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalDown.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalClose.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();

                globalBackVert.SetActive(false);
                globalMenuVert.SetActive(false);
                globalHomeVert.SetActive(false);
                globalPlayVert.SetActive(false);
                globalAvatarVert.SetActive(false);
                globalLeaderboardVert.SetActive(false);
                globalModifiersVert.SetActive(false);
                globalRightVert.SetActive(false);
                globalUpVert.SetActive(false);
                globalDownVert.SetActive(false);

                menuButton = globalBackVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalMenuVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalHomeVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalPlayVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalAvatarVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalLeaderboardVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalModifiersVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalRightVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalUpVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                menuButton = globalDownVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
            }

            if (null != globalReset)
            {
                globalReset.SetActive(false);
                Button menuButton = globalReset.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
                globalResetVert.SetActive(false);
                menuButton = globalResetVert.GetComponent<Button>();
                menuButton.onClick.RemoveAllListeners();
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Unity calls OnMouseDown and OnMouseUp for clicks on the object's collider, so a collider
        /// disabled for NotAllowed also blocks mouse input; both methods forward to the same logic
        /// that touch uses.
        /// </summary>
        public void OnMouseDown()
        {
            this.MouseDown();
        }

        public void OnMouseUp()
        {
            this.MouseUp();
        }

        public void MouseDown()
        {
            this.HasPress = true;
            this.hasPressAndHover = true;
        }

        /// <summary>
        /// Release always clears the press visuals, but the command runs only if a press was
        /// recorded; a ControllerCommand first gets the touch controller assigned.
        /// </summary>
        public void MouseUp()
        {
            this.HasPress = false;

            if (this.hasPressAndHover)
            {
                this.hasPressAndHover = false;

                var controllerCommand = this.DataContext as ControllerCommand;
                if (controllerCommand != null)
                {
                    controllerCommand.Controller = TouchController.Instance;
                }

                this.DataContext.Execute();
            }
        }

        /// <summary>
        /// Runs the per-frame hit test. A first-contact point inside the bounds starts a press, and
        /// an active press ends as a tap once no touch at all remains on screen. Example: a finger
        /// lands on the item and sets HasPress, then it lifts, PointsOfCurrentContact drops to 0,
        /// and MouseUp executes the command.
        /// </summary>
        public void Update()
        {
            if (this.DataContext == null)
            {
                return;
            }

            bool isPressed = false;
            foreach (Vector2 point in TouchController.Instance.PointsOfFirstContact)
            {
                if (this.ContainsTouch(point))
                {
                    isPressed = true;
                    break;
                }
            }

            bool hasTapHappened = false;
            if (!isPressed && this.hasPress)
            {
                hasTapHappened = TouchController.Instance.PointsOfCurrentContact.Count == 0;
            }

            if (isPressed && !HasPress)
            {
                this.MouseDown();
            }
            else if (hasTapHappened && HasPress)
            {
                this.MouseUp();
            }

            // The controller is reassigned every frame before the state is read.
            var controllerCommand = this.DataContext as ControllerCommand;
            if (controllerCommand != null)
            {
                controllerCommand.Controller = TouchController.Instance;
            }

            // Only a state change triggers UpdateOption; otherwise mouse-based opacity is
            // refreshed each frame. Because optionsState holds the mapped value, with
            // ShouldMuteColor set a raw Enabled or Visible state never equals it, so UpdateOption
            // runs every frame.
            var commandState = this.DataContext.GetCommandState();
            if (commandState != this.optionsState)
            {
                this.UpdateOption(commandState);
            }
            else if (this.MouseBasedOpacity)
            {
                this.UpdateOpacity();
            }
        }

        /// <summary>
        /// Counts down with Time.deltaTime, so the hide timer advances only on frames where this
        /// method is called.
        /// </summary>
        public static void UpdateGlobalButtons()
        {
            // On the first call, adds layout groups to both containers, sized 950x80 and 80x950
            // and scaled by Constants.ScreenScale with 20 spacing, and shows only the horizontal
            // one.
            if(null == horizontalGlobalButtonsContainer)
            {
                horizontalGlobalButtonsContainer = GameObject.Find("GlobalButtons").GetComponent<RectTransform>();
                var horizontalContentSizeFitter = horizontalGlobalButtonsContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
                horizontalContentSizeFitter.GetComponent<RectTransform>().sizeDelta = new Vector2(950.0f, 80.0f) * Constants.ScreenScale;
                horizontalContentSizeFitter.spacing = 20.0f * Constants.ScreenScale;
                horizontalContentSizeFitter.childForceExpandWidth = false;
                horizontalContentSizeFitter.childForceExpandHeight = true;
                horizontalGlobalButtonsContainer.gameObject.SetActive(true);

                verticalGlobalButtonsContainer = GameObject.Find("GlobalButtonsVert").GetComponent<RectTransform>();
                var verticalContentSizeFitter = verticalGlobalButtonsContainer.gameObject.AddComponent<VerticalLayoutGroup>();
                verticalContentSizeFitter.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 950.0f) * Constants.ScreenScale;
                verticalContentSizeFitter.spacing = 20.0f * Constants.ScreenScale;
                verticalContentSizeFitter.childForceExpandWidth = true;
                verticalContentSizeFitter.childForceExpandHeight = false;
                verticalGlobalButtonsContainer.gameObject.SetActive(false);
                // False matches the horizontal container now shown, so the check below switches
                // containers only when vertical is needed.
                lastPortraitGlobalButtonsShouldBeVertical = false;
            }

            bool useVerticalMenu = UseVertical();
            if (lastPortraitGlobalButtonsShouldBeVertical != useVerticalMenu)
            {
                lastPortraitGlobalButtonsShouldBeVertical = useVerticalMenu;
                horizontalGlobalButtonsContainer.gameObject.SetActive(!useVerticalMenu);
                verticalGlobalButtonsContainer.gameObject.SetActive(useVerticalMenu);
            }

            // Any touch brings the containers back on screen if the timer had run out, and
            // restarts a 10-second window.
            if (TouchController.Instance.PointsOfCurrentContact.Count > 0)
            {
                if (touchTimer <= 0)
                {
                    horizontalGlobalButtonsContainer.anchoredPosition = new Vector3(50.0f, -50.0f) * Constants.PortraitMenuScale;
                    verticalGlobalButtonsContainer.anchoredPosition = new Vector3(50.0f, -50.0f) * Constants.PortraitMenuScale;
                }
                touchTimer = 10.0f;
            }
            else if (Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2))
            {
                // A non-mouse key press hides the buttons at once by moving them to (1000, 1000),
                // except in portrait mode, and stops the timer.
                if (touchTimer > 0 && !Game.Settings.GameServiceSettings.IsInPortraitMode)
                {
                    horizontalGlobalButtonsContainer.anchoredPosition = new Vector3(1000.0f, 1000.0f);
                    verticalGlobalButtonsContainer.anchoredPosition = new Vector3(1000.0f, 1000.0f);
                }
                touchTimer = 0;
            }
            // Example: a touch sets the timer to 10; with no further touch, about ten seconds of
            // frames bring it to 0 or below, and the containers move off screen unless in portrait
            // mode.
            if (touchTimer > 0)
            {
                touchTimer -= Time.deltaTime;
                if (touchTimer <= 0 && !Game.Settings.GameServiceSettings.IsInPortraitMode)
                {
                   horizontalGlobalButtonsContainer.anchoredPosition = new Vector3(1000.0f, 1000.0f);
                   verticalGlobalButtonsContainer.anchoredPosition = new Vector3(1000.0f, 1000.0f);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Assigns the touch controller and applies the initial command state, which sets the
        /// collider and opacity before the first Update.
        /// </summary>
        protected override void OnInitialize()
        {
            this.textMesh = this.GetComponent<TMPro.TextMeshPro>();

            var controllerCommand = this.DataContext as ControllerCommand;
            if (controllerCommand != null)
            {
                controllerCommand.Controller = TouchController.Instance;
            }

            var commandState = this.DataContext.GetCommandState();
            this.UpdateOption(commandState);
        }

        protected override void MoveToViewPool()
        {
        }

        /// <summary>
        /// The vertical layout needs both portrait orientation and the game state's flag.
        /// </summary>
        private static bool UseVertical()
        {
            return LayoutManager.Instance.IsInPortraitMode() && MenuGameStateBase.PortraitGlobalButtonsShouldBeVertical;
        }

        /// <summary>
        /// With ShouldMuteColor, states shift one step down: Enabled is applied as Disabled and
        /// Visible as Enabled, while other states pass through unchanged.
        /// </summary>
        private void UpdateOption(CommandState commandState)
        {
            if (this.ShouldMuteColor)
            {
                switch(commandState)
                {
                    case CommandState.Enabled:
                        commandState = CommandState.Disabled;
                        break;
                    case CommandState.Visible:
                        commandState = CommandState.Enabled;
                        break;
                }
            }

            // The collider is turned off on entering NotAllowed and back on only when leaving it,
            // so other transitions leave it as it is.
            if (commandState == CommandState.NotAllowed)
            {
                var collider = this.GetComponent<Collider>();
                if (null != collider)
                {
                    collider.enabled = false;
                }
            }
            else if (this.optionsState == CommandState.NotAllowed)
            {
                var collider = this.GetComponent<Collider>();
                if (null != collider)
                {
                    collider.enabled = true;
                }
            }

            this.optionsState = commandState;

            this.UpdateOpacity();
        }

        /// <summary>
        /// Opacity is 1, or the mouse manager's value when mouse-based and not hovered; it becomes
        /// 0 when NotAllowed, or when ColorOnlyOnPress is set and the item is not pressed, and that
        /// later rule wins.
        /// </summary>
        private void UpdateOpacity()
        {
            float targetOpacity = 1.0f;
            if (this.MouseBasedOpacity && !this.HasHover)
            {
                targetOpacity = MouseManager.Instance.Opacity;
            }

            if (this.optionsState == CommandState.NotAllowed || (this.ColorOnlyOnPress && !this.HasPress))
            {
                targetOpacity = 0.0f;
            }

            // Changes under 0.005 are skipped; for example, a move from 1.0 to 0.997 writes
            // nothing.
            if (Math.Abs(targetOpacity - this.currentOpacity) > 0.005f)
            {
                this.currentOpacity = targetOpacity;
                this.GameObjectPlus.SetOpacity(this.currentOpacity);
            }
        }

        /// <summary>
        /// Recomputes the total offset from scratch: focus adds SelectedOptionOffset, and press
        /// adds PressedOptionOffset and shrinks to DefaultPressedScale. Example: a focus offset of
        /// (0, 0.1, 0) while pressed with the default gives (0.2, -0.1, 0.2) and scale (0.9, 0.9,
        /// 1).
        /// </summary>
        private void UpdatePosition()
        {
            if (!this.UpdatePositionOnTouch)
            {
                return;
            }

            var transform = this.gameObject.transform;
            var position = transform.localPosition;

            var offset = Vector3.zero;
            if (this.hasFocus)
            {
                offset += SelectedOptionOffset;
            }

            Vector3 newScale = Vector3.one;
            if (this.hasPress)
            {
                offset += this.PressedOptionOffset;
                newScale = DefaultPressedScale;
            }

            // The old offset is removed before the new one is added, so repeated updates never
            // drift from the base position.
            if (this.currentOffset != offset)
            {
                position -= this.currentOffset;
                position += offset;
                transform.localPosition = position;
                this.currentOffset = offset;
            }

            if (currentScale != newScale)
            {
                transform.localScale = newScale;
                currentScale = newScale;
            }
        }

        /// <summary>
        /// Only Enabled items accept touches; Visible and Disabled items ignore them.
        /// </summary>
        private bool ContainsTouch(Vector2 screenTouchPoint)
        {
            if (this.optionsState != CommandState.Enabled)
            {
                return false;
            }

            var pos = transform.position;
            // In centred mode the area is centred on the position, shifted by xMin and yMin. With
            // the default bounds (0, 0, 2.3, 0.3) and position (1, 2), x spans -0.15 to 2.15 and y
            // spans 1.85 to 2.15.
            if (this.IsCentered)
            {
                return screenTouchPoint.x >= pos.x - (TouchBounds.width / 2.0f) - TouchBounds.xMin &&
                       screenTouchPoint.x <= pos.x + (TouchBounds.width / 2.0f) - TouchBounds.xMin &&
                       screenTouchPoint.y >= pos.y - (TouchBounds.height / 2.0f) - TouchBounds.yMin &&
                       screenTouchPoint.y <= pos.y + (TouchBounds.height / 2.0f) - TouchBounds.yMin;
            }

            // Otherwise the position is the lower-left corner; the same example gives x from 1 to
            // 3.3 and y from 2 to 2.3.
            return screenTouchPoint.x >= pos.x - TouchBounds.xMin &&
                   screenTouchPoint.x <= pos.x + TouchBounds.width - TouchBounds.xMin &&
                   screenTouchPoint.y >= pos.y - TouchBounds.yMin &&
                   screenTouchPoint.y <= pos.y + TouchBounds.height - TouchBounds.yMin;
        }

        #endregion
    }
}
