/*
 * Drives one slot of the pre-game configure screen for the SimulationToConfigure it is bound to,
 * showing a header, a pooled player profile, option and ready buttons, a stats-and-medals panel,
 * an avatar picker and a modifier label. OnInitialize has to run before SetConfiguring, because
 * SetConfiguring dereferences the profile view that OnInitialize creates. After that, Update polls
 * every frame and calls UpdateVisuals. UpdateVisuals rebuilds buttons only when the configuring
 * state, or the permissions and player state cached in fields, differ from the last pass. Tweens
 * started here are killed in OnDisable and SoftDestroy, and SoftDestroyChildren releases the child
 * views so a pooled instance can be reused.
 */
using System.Collections.Generic;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Leaderboards;
using Bellalin.Unity.Assets.Lobby;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Bellalin.Unity.Assets.Layout;

namespace Bellalin.Unity.Assets.Simulations
{
    public class ArcadeConfigureSimulationView : ViewBase<SimulationToConfigure>
    {
        /// <summary>
        /// Hex RGBA colour string; the same value appears inside the colour tag of
        /// STAT_STRING_FORMAT.
        /// </summary>
        public const string NORMAL_LABEL_COLOR = "#FFAE5FFF";

        /// <summary>
        /// TextMeshPro rich-text line with a coloured label and a plain value, e.g. formatting
        /// "Score" and 120 gives the coloured "Score:" followed by " 120" and a newline.
        /// </summary>
        private const string STAT_STRING_FORMAT = "<color=#FFAE5FFF>{0}:</color> {1}\n";
        private const int MAX_NUMBER_OF_MEDALS = 3;

        /// <summary>
        /// Sized to MAX_NUMBER_OF_MEDALS (3); every element starts null.
        /// </summary>
        private ArcadeConfigureSimulationMedalView[] medalViews = new ArcadeConfigureSimulationMedalView[MAX_NUMBER_OF_MEDALS];

        /// <summary>
        /// Timings and easing tuned in the Inspector.
        /// </summary>
        [Header("Exp Animation")]
        public float DelayBeforeScorePop;
        public float DelayBeforeFirstMedal;
        public float DurationBetweenMedals;
        public float ExpRaiseDuration;
        public Ease ExpRaiseEase;

        /// <summary>
        /// Prefabs instantiated at runtime; ProfilePrefab goes through the view pool instead of
        /// Instantiate.
        /// </summary>
        [Header("Prefabs")]
        public GameObject MedalPrefab;
        public GameObject OptionPrefab;
        public GameObject ProfilePrefab;
        public GameObject SlotButtonPrefab;
        public GameObject AvatarSelectPrefab;
        public GameObject MedalsAndStatsPrefab;

        /// <summary>
        /// Scene references assigned in the Inspector.
        /// </summary>
        [Header("Links")]
        public TMP_Text HeaderText;
        public TMP_Text FirstOptionText;
        public TMP_Text SecondOptionText;
        public TMP_Text ThirdOptionText;
        public TMP_Text FourthOptionText;
        public GameObject ScoreContainer;
        public TMP_Text ScoreLabelText;
        public TMP_Text ScoreAmountText;
        public GameObject StatsContainer;
        public TMP_Text StatsText;
        public Transform OptionsParent;
        public Transform MedalsParent;
        public Transform Panel;
        public TMP_Text ReadyText;
        public Transform ReadyContainer;
        public TMP_Text ModifierText;
        public Button Background;
        public Transform SideContainer;
        public Button ReplayButton;
        public Transform ReplayContainer;
        public UIPanelAnimation TransitionAnimation;

        /// <summary>
        /// Cleared in OnInitialize and set on the first Update after a DataContext exists.
        /// </summary>
        private bool launchedAnimations;
        /// <summary>
        /// Makes sure the exit animation in Update starts only once.
        /// </summary>
        private bool playingExitAnimation;
        private ConfigureAvatarSelectionView selectAvatar;

        /// <summary>
        /// Assigned by SetConfiguring; several paths below check it for null before use.
        /// </summary>
        private Configuring configuring;
        /// <summary>
        /// Nullable so the first multiplayer comparison always counts as a change and forces a
        /// build.
        /// </summary>
        private PlayerType? playerType;
        /// <summary>
        /// Last configuring state UpdateVisuals acted on, used to detect transitions.
        /// </summary>
        private ConfiguringState currentState;
        private PlayerProfileView profile;

        /// <summary>
        /// These flags hold the values used at the last multiplayer button rebuild;
        /// UpdateMultiplayerOptions compares fresh values against them to decide whether to
        /// rebuild.
        /// </summary>
        private bool canChangeCharacter;
        private bool canChangeSettings;
        private bool canChangeDifficulty;
        private bool canChangeHandicap;
        /// <summary>
        /// Null until the first rebuild, which makes that first comparison report a change.
        /// </summary>
        private PlayerState? previousPlayerState;
        private JoinState joinState;
        private bool canViewProfile;
        private ArcadeMedalsAndStats statsAndMedals;
        /// <summary>
        /// Mirrors GameStateBase.TakingScreenshot so LateUpdate toggles SideContainer only when the
        /// flag flips.
        /// </summary>
        private bool hideSideContainer;

        /// <summary>
        /// Listeners are added on every call, so this is meant to be called once per binding.
        /// </summary>
        public void SetConfiguring(Configuring configuring)
        {
            this.configuring = configuring;
            // The header is written only for single-player slots; multiplayer slots keep whatever
            // text HeaderText already has.
            if (DataContext.IsSinglePlayer)
            {
                if (DataContext.IsStoryMode)
                {
                    // Without story entitlement a generic Story title replaces the world/level
                    // header.
                    if (DataContext.Profile.Entitlement.CanPlayStory == FeatureAvailability.NotAvailable)
                    {
                        HeaderText.text = Strings.Localize(StringId.Story);
                    }
                    else
                    {
                        // World and level come from the level id, e.g. 203 gives world 2 and level
                        // 1 + 3 = 4, and 100 gives world 1, level 1.
                        int world = DataContext.Profile.SelectedLevelId / 100;
                        int level = 1 + (DataContext.Profile.SelectedLevelId % 100);
                        // The localized world/level string is passed as the argument of the
                        // mode-name format.
                        HeaderText.text = Strings.Localize(configuring.ModeName, Strings.Localize(StringId.WorldLevel, world, level));
                    }
                }
                else
                {
                    HeaderText.text = Strings.Localize(configuring.ModeName);
                }
            }

            // First pass caches the current state and may build the stats panel and single-player
            // options.
            UpdateVisuals(true);

            RectTransform panelTransform = Panel.GetComponent<RectTransform>();
            RectTransform profileTransform = profile.GetComponent<RectTransform>();
            // Centred pivot so the width change below grows or shrinks evenly about the centre.
            profileTransform.pivot = new Vector2(0.5f, 0.5f);

            if (this.configuring.IsMultiplayerMenu)
            {
                // Multiplayer profiles take the panel width minus 40; clicking the background
                // tries to select this slot.
                profileTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, panelTransform.sizeDelta.x - 40.0f);
                Background.onClick.AddListener(SelectSlot);
            }
            else
            {
                // Single-player profiles get a fixed width of 462.
                profileTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 462.0f);
            }

            ReplayButton.onClick.AddListener(ShareReply);
            ReplayContainer.gameObject.SetActive(this.configuring.IsRecordingEnabled);
            // Moving it to last sibling draws it above the other UI children.
            ReplayContainer.SetAsLastSibling();
            // On non-tablet layouts the replay button is moved to y = 340.
            if (!AssetBundles.AssetBundleLoader.IsTablet())
            {
                RectTransform rawTransform = ReplayContainer.GetComponent<RectTransform>();
                Vector2 pos = rawTransform.anchoredPosition;
                pos.y = 340;
                rawTransform.anchoredPosition = pos;
            }

            // The animated hand hint shows only in free-to-play story mode on level id 100 (world
            // 1, level 1 by the formula above) while the tutorial stat equals 100 and the hand
            // exists.
            if (DataContext.Settings.GameServiceSettings.IsFreeToPlay && DataContext.Settings.MatchModeSettings.ModeType.IsStoryMode()
                && DataContext.Profile.SelectedLevelId == 100 && DataContext.Profile.Stats.Get(StatType.ExpoFTUETutorialPart) == 100
                && MenuItemView.FirstRunHand != null)
            {
                MenuItemView.FirstRunHand.gameObject.SetActive(true);
                // Relative move of -33 on x over 0.35 s, looping back and forth forever; OnDisable
                // and SoftDestroy kill it.
                MenuItemView.FirstRunHand.DOLocalMove(new Vector3(-33, 0), 0.35f).SetRelative().SetLoops(-1, LoopType.Yoyo);
            }
        }

        private void ShareReply()
        {
            Everyplay.ShowSharingModal();
        }

        /// <summary>
        /// Only the view whose DataContext is the host simulation changes the selection; clicks on
        /// other slots do nothing.
        /// </summary>
        private void SelectSlot()
        {
            if (configuring.HostSimulation == DataContext)
            {
                configuring.SelectedIndex = DataContext.Slot;
            }
        }

        /// <summary>
        /// Has no body, so the view's position is left as layout sets it.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
        }

        public void Update()
        {
            // Views can be updated before a DataContext is bound; nothing runs until then.
            if (DataContext == null)
            {
                return;
            }

            if (!launchedAnimations)
            {
                launchedAnimations = true;
            }

            // Cheap when nothing changed: the multiplayer path compares cached flags and the rest
            // only reacts to a state transition.
            UpdateVisuals(false);

            // Plays the out animation once configuring completes, unless the player is moving on
            // to settings.
            if (configuring != null && configuring.IsComplete && !configuring.IsNavigatingToSettings && !playingExitAnimation)
            {
                playingExitAnimation = true;
                TransitionAnimation.AnimateOut(false, 0.25f);
            }

            // A dirty modifier in EndlessPuzzle (with modifier entitlement) restarts the flip.
            // Running flip tweens are completed first so a half-finished flip snaps to its end.
            // Clearing IsDirty keeps the flip from restarting every frame. ModifierMidFlip swaps
            // the text and starts the second half.
            if (configuring != null && DataContext.Settings.MatchModeSettings.ModeType == ModeType.EndlessPuzzle && DataContext.Profile.Entitlement.CanUseInfinipuzzleModifiers &&
                configuring.ActiveModifiers.IsDirty)
            {
                DOTween.Complete("ModifierFlipPre");
                DOTween.Complete("ModifierFlipPost");

                configuring.ActiveModifiers.IsDirty = false;
                DOTween.Restart("ModifierFlipPre");
            }
        }

        public void LateUpdate()
        {
            // Hides the side buttons while a screenshot is being taken and shows them again
            // afterwards.
            if (SideContainer != null && GameStateBase.TakingScreenshot != hideSideContainer)
            {
                hideSideContainer = GameStateBase.TakingScreenshot;
                SideContainer.gameObject.SetActive(!hideSideContainer);
            }
        }

        /// <summary>
        /// DOKill(false) stops the tweens where they are without jumping them to their end values.
        /// </summary>
        public void OnDisable()
        {
            transform.DOKill(false);

            if (ScoreContainer != null)
            {
                ScoreContainer.transform.DOKill(false);
            }

            if (ModifierText != null)
            {
                ModifierText.transform.parent.DOKill(false);
            }

            if (MenuItemView.FirstRunHand != null)
            {
                MenuItemView.FirstRunHand.DOKill(false);
            }
        }

        /// <summary>
        /// Same tween cleanup as OnDisable, done before the base teardown.
        /// </summary>
        public override void SoftDestroy()
        {
            transform.DOKill(false);

            if (ScoreContainer != null)
            {
                ScoreContainer.transform.DOKill(false);
            }

            if (ModifierText != null)
            {
                ModifierText.transform.parent.DOKill(false);
            }

            if (MenuItemView.FirstRunHand != null)
            {
                MenuItemView.FirstRunHand.DOKill(false);
            }

            base.SoftDestroy();
        }

        /// <summary>
        /// The base teardown runs first, then each child view created by this one is released.
        /// </summary>
        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();
            if (profile != null)
            {
                profile.SoftDestroy();
            }

            // The avatar picker is dropped and Panel shown again so a reused view starts from the
            // normal layout.
            if (selectAvatar != null)
            {
                selectAvatar.SoftDestroy();
                selectAvatar.gameObject.SetActive(false);
                selectAvatar = null;
                Panel.gameObject.SetActive(true);
            }

            // Nulling it lets the next UpdateVisuals(true) build a fresh stats panel.
            if (statsAndMedals != null)
            {
                statsAndMedals.SoftDestroy();
                statsAndMedals = null;
            }
        }

        /// <summary>
        /// Updates the modifier label to the current modifiers and starts the second half of the
        /// flip.
        /// </summary>
        public void ModifierMidFlip()
        {
            ConfigurationModifierDescription modDesc = configuring.ActiveModifiers;
            ModifierText.text = Strings.Localize(modDesc.StringId, modDesc.Arguments);
            DOTween.Restart("ModifierFlipPost");
        }

        /// <summary>
        /// With firstTime it only caches the state and builds the initial panels. Otherwise it
        /// reacts when DataContext.CurrentConfiguringState differs from currentState. Multiplayer
        /// options are refreshed on every call.
        /// </summary>
        private void UpdateVisuals(bool firstTime)
        {
            if (configuring != null && configuring.IsMultiplayerMenu)
            {
                UpdateMultiplayerOptions();
            }

            if (firstTime)
            {
                // Caching here keeps the next frame from treating the starting state as a
                // transition.
                currentState = DataContext.CurrentConfiguringState;
                // Stats and medals appear only when the slot is showing the last game's results and
                // shows a human or robot player.
                if (DataContext.CurrentConfiguringState == ConfiguringState.Showing && DataContext.PlayerTypeForDisplay.IsHumanOrRobot())
                {
                    if (statsAndMedals == null)
                    {
                        // The panel stretches over Panel's full area except 320 units off the top
                        // (offsetMax y = -320).
                        ArcadeMedalsAndStats stats = Instantiate(MedalsAndStatsPrefab).GetComponent<ArcadeMedalsAndStats>();
                        stats.transform.SetParent(Panel);
                        stats.transform.localScale = Vector3.one;
                        RectTransform rt = stats.GetComponent<RectTransform>();
                        rt.pivot = new Vector2(0.5f, 0.5f);
                        rt.anchorMin = new Vector2(0, 0);
                        rt.anchorMax = new Vector2(1, 1);
                        rt.offsetMin = new Vector2(0, 0);
                        rt.offsetMax = new Vector2(0, -320);
                        stats.Initialize(DataContext);
                        stats.SetConfiguring(configuring);
                        this.statsAndMedals = stats;
                    }

                    if (DataContext.IsSinglePlayer)
                    {
                        CreateSinglePlayerOptions();
                    }
                }
            }
            else if (currentState != DataContext.CurrentConfiguringState)
            {
                currentState = DataContext.CurrentConfiguringState;

                if (DataContext.CurrentConfiguringState == ConfiguringState.ChoosingAvatar)
                {
                    // The picker is created lazily on first entry and reused for later visits.
                    if (selectAvatar == null)
                    {
                        selectAvatar = Instantiate(AvatarSelectPrefab).GetComponent<ConfigureAvatarSelectionView>();
                        // Parented to this view rather than Panel so it stays visible when Panel
                        // is hidden.
                        selectAvatar.transform.SetParent(transform);
                        selectAvatar.transform.localScale = Vector3.one;
                        // Zero offsets make it fill its anchors in portrait; in landscape it sits
                        // 25 units below centre.
                        if (LayoutManager.Instance.IsInPortraitMode())
                        {
                            RectTransform rt = selectAvatar.GetComponent<RectTransform>();
                            rt.offsetMin = new Vector2(0, 0);
                            rt.offsetMax = new Vector2(0, 0);
                        }
                        else
                        {
                            selectAvatar.transform.localPosition = new Vector3(0, -25);
                        }
                        selectAvatar.Initialize(DataContext.AvatarSelector);
                    }

                    // Global buttons are replaced with Home, Up and Down, which inject UI actions
                    // through TouchController.
                    MenuItemView.ClearGlobalButtons();
                    MenuItemView.BindActionToMenu(gameObject, "Home", true, () => TouchController.Instance.AddInput(ActionType.UIProfile));
                    MenuItemView.BindActionToMenu(null, "Up", true, () => TouchController.Instance.AddInput(ActionType.UIUp));
                    MenuItemView.BindActionToMenu(null, "Down", true, () => TouchController.Instance.AddInput(ActionType.UIDown));
                }
                else if (DataContext.IsSinglePlayer)
                {
                    MenuItemView.ClearGlobalButtons();
                    CreateSinglePlayerOptions();
                }

                // The avatar picker and Panel are shown one at a time: the picker during
                // ChoosingAvatar, Panel otherwise.
                if (selectAvatar != null)
                {
                    selectAvatar.gameObject.SetActive(DataContext.CurrentConfiguringState == ConfiguringState.ChoosingAvatar);
                    Panel.gameObject.SetActive(DataContext.CurrentConfiguringState != ConfiguringState.ChoosingAvatar);
                }
                else
                {
                    Panel.gameObject.SetActive(currentState != ConfiguringState.ChoosingAvatar);
                }

                // Medals are hidden once the slot goes back to Connecting.
                if (currentState == ConfiguringState.Connecting)
                {
                    if (MedalsParent != null && MedalsParent.gameObject.activeSelf)
                    {
                        MedalsParent.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// In portrait, global menu buttons are bound. Then two parallel lists are filled, where
        /// label i goes with action i. In landscape those lists become SlotButtonView buttons in
        /// SideContainer. The modifier label is hidden unless an Infinipuzzle modifier is active.
        /// </summary>
        private void CreateSinglePlayerOptions()
        {
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                MenuItemView.ClearGlobalButtons();
                if (DataContext.IsStoryMode)
                {
                    MenuItemView.BindActionToMenu(gameObject, "Home", true, () => TouchController.Instance.AddInput(ActionType.UIProfile));
                    MenuItemView.BindActionToMenu(gameObject, "Right", true, () => TouchController.Instance.AddInput(ActionType.UIRight));
                }
                else
                {
                    MenuItemView.BindActionToMenu(gameObject, "Home", true, () => TouchController.Instance.AddInput(ActionType.UIProfile));
                    if (DataContext.SupportsLeaderboard)
                    {
                        MenuItemView.BindActionToMenu(gameObject, "Leaderboard", true, () => TouchController.Instance.AddInput(ActionType.UIGSignIn));
                    }

                    MenuItemView.BindActionToMenu(gameObject, "Right", true, () => TouchController.Instance.AddInput(ActionType.UIRight));
                    MenuItemView.BindActionToMenu(gameObject, "Avatar", true, () => TouchController.Instance.AddInput(ActionType.UIX));
                    if (DataContext.IsInfinipuzzle)
                    {
                        MenuItemView.BindActionToMenu(gameObject, "Modifier", true, () => TouchController.Instance.AddInput(ActionType.RightTrigger));
                    }
                }
            }

            bool hasModifier = false;

            // Without a configuring object no brag button is offered.
            StringId startLocalizeString = configuring != null ? configuring.BragButtonString : StringId.NoBragString;
            List<StringId> optionButtonStrings = new List<StringId>();
            List<ActionType> optionButtonActions = new List<ActionType>();

            // Story mode lists brag (if any), accessibility options, then exit.
            if (DataContext.IsStoryMode)
            {
                if (startLocalizeString != StringId.NoBragString)
                {
                    optionButtonStrings.Add(configuring.BragButtonString);
                    optionButtonActions.Add(ActionType.UIStart);
                }

                optionButtonStrings.Add(StringId.AccessibilityOptionsButton);
                optionButtonActions.Add(ActionType.UIProfile);

                optionButtonStrings.Add(StringId.ButtonInteraction_Exit);
                optionButtonActions.Add(ActionType.UIRight);
            }
            else if (DataContext.IsSinglePlayer)
            {
                // With the modifier entitlement, the change-modifier option comes first and the
                // modifier label is filled now.
                if (DataContext.IsInfinipuzzle && DataContext.Profile.Entitlement.CanUseInfinipuzzleModifiers)
                {
                    hasModifier = true;
                    // Clearing IsDirty stops Update from starting a flip for text that was just
                    // written.
                    configuring.ActiveModifiers.IsDirty = false;
                    ConfigurationModifierDescription modDesc = configuring.ActiveModifiers;
                    ModifierText.text = Strings.Localize(modDesc.StringId, modDesc.Arguments);

                    optionButtonStrings.Add(StringId.ButtonInteraction_ChangeMod);
                    // Kindle uses UITabNext for this option; other platforms use RightTrigger.
                    optionButtonActions.Add(DataContext.PlatformType == PlatformType.Kindle ? ActionType.UITabNext : ActionType.RightTrigger);

                    if (startLocalizeString != StringId.NoBragString)
                    {
                        optionButtonStrings.Add(startLocalizeString);
                        optionButtonActions.Add(ActionType.UIStart);
                    }

                    optionButtonStrings.Add(StringId.ButtonInteraction_ChangeAvatar);
                    optionButtonActions.Add(ActionType.UIX);

                    if (DataContext.SupportsLeaderboard)
                    {
                        optionButtonStrings.Add(StringId.AccessibilityLeaderboardButton);
                        optionButtonActions.Add(ActionType.UIGSignIn);
                    }

                    optionButtonStrings.Add(StringId.ButtonInteraction_Back);
                    optionButtonActions.Add(ActionType.UIRight);
                }
                else
                {
                    // The modifier label is hidden when modifiers are not available.
                    ModifierText.gameObject.SetActive(false);

                    if (startLocalizeString != StringId.NoBragString)
                    {
                        optionButtonStrings.Add(startLocalizeString);
                        optionButtonActions.Add(ActionType.UIStart);
                    }

                    optionButtonStrings.Add(StringId.ButtonInteraction_ChangeAvatar);
                    optionButtonActions.Add(ActionType.UIX);

                    if (DataContext.SupportsLeaderboard)
                    {
                        optionButtonStrings.Add(StringId.AccessibilityLeaderboardButton);
                        optionButtonActions.Add(ActionType.UIGSignIn);
                    }

                    optionButtonStrings.Add(StringId.ButtonInteraction_Back);
                    optionButtonActions.Add(ActionType.UIRight);
                }
            }

            if (!LayoutManager.Instance.IsInPortraitMode())
            {
                // Walks backwards because detaching children shifts the remaining indices. Only
                // SlotButtonView children are removed, so other children of SideContainer stay.
                for (int i = SideContainer.childCount - 1; i >= 0; --i)
                {
                    Transform oldChild = SideContainer.GetChild(i);
                    if (oldChild.GetComponent<SlotButtonView>() != null)
                    {
                        // Destroy takes effect at the end of the frame, so detaching first removes
                        // the old button from the layout right away.
                        oldChild.SetParent(null);
                        Destroy(oldChild.gameObject);
                    }
                }

                for (int i = 0; i < optionButtonStrings.Count; ++i)
                {
                    StringId optionString = optionButtonStrings[i];

                    // A no-brag entry gets no button.
                    if (optionString == StringId.NoBragString)
                    {
                        continue;
                    }

                    SlotButtonView newButton = Instantiate(SlotButtonPrefab).GetComponent<SlotButtonView>();
                    newButton.Label.text = Strings.Localize(optionString, DataContext.PlatformType, DataContext.PlatformServicesType);
                    // Registers each button with the action at the same index.
                    ChallengesView.RegisterButtons(new GameObject[] { newButton.gameObject }, new ActionType[] { optionButtonActions[i] });
                    // Passing false keeps the prefab's local position, rotation and scale instead
                    // of preserving world values.
                    newButton.transform.SetParent(SideContainer.transform, false);
                    newButton.transform.localScale = Vector3.one;
                }
            }

            // Hides the whole modifier box, not just its text.
            if (!hasModifier && ModifierText != null)
            {
                ModifierText.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Every permission below requires the Connecting state, so leaving it removes all option
        /// buttons on the next rebuild.
        /// </summary>
        private void UpdateMultiplayerOptions()
        {
            bool canLeaveSim = DataContext.CurrentConfiguringState == ConfiguringState.Connecting;
            bool canChangeCharacter = DataContext.Player.PlayerType == PlayerType.Local && canLeaveSim;
            bool canChangeSettings = this.canChangeCharacter && !DataContext.IsSinglePlayer && canLeaveSim;
            bool canChangeDifficulty = !DataContext.Player.PlayerType.IsHuman() && DataContext.IsSelected && canLeaveSim;
            bool canViewProfile = DataContext.Player.Profile != null && DataContext.Player.Profile.HasNetworkProfile && DataContext.IsSelected && configuring != null && configuring.ShowSelectProfileButton && canLeaveSim;
            bool canChangeHandicap = this.canChangeCharacter && !DataContext.IsSinglePlayer && ExpoSettings.Instance.AllowChangingHandicap && canLeaveSim;
            // The leave option follows the same rule as changing character.
            bool canViewMedalsAndStats = canChangeCharacter;
            PlayerState playerState = DataContext.Player.PlayerState;
            JoinState joinState = JoinState.None;

            // Non-human slots with a bound controller show join-progress text.
            if (!DataContext.Player.IsHuman && DataContext.Player.LocalController.Id != ControllerId.None && canLeaveSim)
            {
                joinState = DataContext.Player.LocalController.IsJoining ? JoinState.CurrentlyJoining : JoinState.HaveNotJoined;
            }

            if (configuring != null)
            {
                // A rebuild happens when any permission, the display player type, the player state
                // or the join state differs from the cached value. It also happens on the first
                // call, because playerType and previousPlayerState start null.
                if (canChangeCharacter != this.canChangeCharacter || canChangeSettings != this.canChangeSettings || canChangeDifficulty != this.canChangeDifficulty ||
                    canChangeHandicap != this.canChangeHandicap || !(playerType != null && playerType == DataContext.PlayerTypeForDisplay) || !(canViewProfile == this.canViewProfile) ||
                    !(previousPlayerState != null && previousPlayerState == playerState) || joinState != this.joinState)
                {
                    // only rebuild if we need to
                    List<GameObject> buttonList = new List<GameObject>();
                    List<ActionType> buttonActions = new List<ActionType>();

                    this.canChangeCharacter = canChangeCharacter;
                    this.canChangeSettings = canChangeSettings;
                    this.canChangeDifficulty = canChangeDifficulty;
                    this.canChangeHandicap = canChangeHandicap;
                    this.canViewProfile = canViewProfile;
                    this.joinState = joinState;
                    this.previousPlayerState = playerState;
                    this.playerType = DataContext.PlayerTypeForDisplay;

                    // Destroy old text
                    while (OptionsParent.childCount > 0)
                    {
                        Transform child = OptionsParent.GetChild(0);
                        child.SetParent(null);
                        Destroy(child.gameObject);
                    }

                    // Humans get labels for their own controller; other slots use the platform
                    // stored on configuring.
                    PlatformType platform = DataContext.Player.IsHuman ? DataContext.Player.LocalController.PlatformInputType : configuring.PlatformInputType;

                    // Options are added in a fixed order, with each label and its action appended
                    // together so the indices match at registration.
                    if (canViewProfile)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        slotText.text = Strings.Localize(StringId.AccessibilityEditProfileButton, configuring.PlatformInputType, DataContext.PlatformServicesType);

                        buttonList.Add(slotText.gameObject);
                        buttonActions.Add(ActionType.RightBumper);
                    }

                    if (canChangeDifficulty)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        slotText.text = Strings.Localize(StringId.ButtonInteraction_ChangeDifficulty, platform, DataContext.PlatformServicesType);

                        buttonList.Add(slotText.gameObject);
                        buttonActions.Add(ActionType.UIUp);
                    }

                    if (canChangeCharacter)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        slotText.text = Strings.Localize(StringId.ButtonInteraction_ChangeAvatar, platform, DataContext.PlatformServicesType);

                        buttonList.Add(slotText.gameObject);
                        buttonActions.Add(ActionType.UIX);
                    }

                    if (canChangeSettings)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        slotText.text = Strings.Localize(StringId.ButtonInteraction_ChangeSettings, platform, DataContext.PlatformServicesType);

                        buttonList.Add(slotText.gameObject);
                        buttonActions.Add(ActionType.RightTrigger);
                    }

                    if (canChangeHandicap)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        slotText.text = Strings.Localize(StringId.ButtonInteraction_ChangeHandicap, platform, DataContext.PlatformServicesType);

                        buttonList.Add(slotText.gameObject);
                        buttonActions.Add(ActionType.UIGSignIn);
                    }

                    //check ready
                    if (ReadyContainer != null)
                    {
                        if (!DataContext.Player.PlayerTypeForDisplay.IsHumanOrRobot())
                        {
                            ReadyContainer.gameObject.SetActive(false);
                        }
                        else
                        {
                            ReadyContainer.gameObject.SetActive(true);
                        }
                    }

                    if (playerState == PlayerState.Ready)
                    {
                        // A ready network player gets only a cross sprite and no button, since
                        // this device cannot undo their ready state.
                        if (DataContext.Player.PlayerType == PlayerType.Network)
                        {
                            ReadyText.text = "<sprite=\"PlatformButtons\" name=\"Cross\" />";
                        }
                        else
                        {
                            ReadyText.text = Strings.Localize(StringId.ButtonInteraction_DeclineReady, platform, DataContext.PlatformServicesType);
                            buttonList.Add(ReadyText.transform.parent.gameObject);
                            buttonActions.Add(ActionType.UIRight);
                        }
                    }
                    else
                    {
                        // A player who is not ready gets a checkmark bound to UIProfile through
                        // the ready box (ReadyText's parent).
                        ReadyText.text = "<sprite=\"PlatformButtons\" name=\"Checkmark\" />";
                        buttonList.Add(ReadyText.transform.parent.gameObject);
                        buttonActions.Add(ActionType.UIProfile);
                    }

                    if (canViewMedalsAndStats)
                    {
                        TextMeshProUGUI slotText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        slotText.transform.SetParent(OptionsParent);
                        slotText.transform.localScale = Vector3.one;
                        // Both branches show the same label; only the action differs, matching the
                        // ready button's action for the same state.
                        if (playerState == PlayerState.Ready)
                        {
                            slotText.text = Strings.Localize(StringId.AccessibilityLeaveButton, platform, DataContext.PlatformServicesType);
                            buttonList.Add(slotText.gameObject);
                            buttonActions.Add(ActionType.UIRight);
                        }
                        else
                        {
                            slotText.text = Strings.Localize(StringId.AccessibilityLeaveButton, platform, DataContext.PlatformServicesType);
                            buttonList.Add(slotText.gameObject);
                            buttonActions.Add(ActionType.UIProfile);
                        }
                    }

                    //liftup text
                    if (joinState != JoinState.None)
                    {
                        TextMeshProUGUI joinText = Instantiate(OptionPrefab).GetComponent<TextMeshProUGUI>();
                        joinText.transform.SetParent(OptionsParent);
                        joinText.transform.localScale = Vector3.one;
                        joinText.text = joinState == JoinState.CurrentlyJoining ? Strings.Localize(StringId.ReleaseToJoin) : Strings.Localize(StringId.KeepHolding, DataContext.PlatformType, DataContext.PlatformServicesType);
                    }

                    // All buttons are registered in one call with the parallel arrays built above.
                    ChallengesView.RegisterButtons(buttonList.ToArray(), buttonActions.ToArray());
                }
            }
        }

        /// <summary>
        /// Hides the score, takes a profile view from the pool under Panel, resets the animation
        /// flag and plays the in animation over 0.25 s.
        /// </summary>
        protected override void OnInitialize()
        {
            if (ScoreContainer != null)
            {
                ScoreContainer.SetActive(false);
            }
            profile = ViewFactory.CreateFromPool<ILobbySlot, PlayerProfileView>(DataContext, ProfilePrefab, ViewType.PlayerProfileView, Panel).GetComponent<PlayerProfileView>();
            // Despite its name, xPos sets the profile's y position: -230 in single-player, -244
            // otherwise.
            float xPos = DataContext.IsSinglePlayer ? -230 : -244;
            profile.transform.transform.localPosition = new Vector3(0, xPos);
            RectTransform profileTransform = profile.GetComponent<RectTransform>();

            launchedAnimations = false;
            TransitionAnimation.AnimateIn(false, 0.25f);
        }
    }
}
