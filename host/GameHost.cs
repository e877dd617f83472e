/*
 * Runs the game outside the Unity editor, one fixed step at a time. The constructor resets Engine
 * and points it at the resource folder and the optional save folders. Start loads the first scene
 * with StartView and makes BuildMenuLevel the loader for the next level; RunFrames and RunUntil
 * then advance Engine by steps of FrameTime. Execute turns one text command into input on Engine
 * or the touch controller, followed by one frame, or into a Screen report. BuildMenuLevel and its
 * helpers create the named objects and prefabs the game's views look up, filling sprite, clip and
 * prefab fields by reflection, while Click and Screen act on the live object tree through
 * slash-separated paths that start at Engine.RootObjects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Players;
using Bellalin.Unity.Assets.Backgrounds;
using Bellalin.Unity.Assets.Boards;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.Games.States;
using Bellalin.Unity.Assets.Leaderboards;
using Bellalin.Unity.Assets.Network.Voice;
using Bellalin.Unity.Assets.Particles;
using Bellalin.Unity.Assets.Sounds;
using Bellalin.Unity.Assets.Trials;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Bellalin.Host
{
    /// <summary>
    /// Does Unity's part: builds the objects that the scenes would hold, starts the game with
    /// StartView, runs the frame loop and shows what a player would see.
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// Every frame passes the same time, about 0.0167 s, so 60 frames are one second of game
        /// time and 3600 frames are one minute, whatever the real speed.
        /// </summary>
        private const float FrameTime = 1f / 60f;

        /// <summary>
        /// Sets the stand-in's folders: resources from 001_Bellalin/Resources, saves in dataFolder
        /// (under the system temp folder when null).
        /// </summary>
        public GameHost(string dataFolder = null)
        {
            Engine.Reset();
            // FindResourceRoot throws DirectoryNotFoundException when no folder is found, so the
            // host cannot be built without the resources.
            Engine.ResourceRoot = FindResourceRoot();
            // Only the variable's presence is tested; its content is never read.
            Engine.Verbose = Environment.GetEnvironmentVariable("BELLALIN_VERBOSE") != null;
            if (dataFolder != null)
            {
                // Both folders sit under dataFolder: for example "/tmp/run1" gives
                // "/tmp/run1/persistent" and "/tmp/run1/cache", using the platform's separator.
                Engine.PersistentDataPath = Path.Combine(dataFolder, "persistent");
                Engine.TemporaryCachePath = Path.Combine(dataFolder, "cache");
            }
        }

        /// <summary>The game's current states, as GameView shows them.</summary>
        public IGameState MainState { get { return GameView.Game == null ? null : GameView.Game.CurrentMainState; } }
        /// <summary>
        /// Like MainState, these are null until GameView.Game exists; Describe prints null as "-".
        /// </summary>
        public IGameState OverlayState { get { return GameView.Game == null ? null : GameView.Game.CurrentOverlayState; } }
        public IGameState AlertState { get { return GameView.Game == null ? null : GameView.Game.CurrentAlertState; } }

        /// <summary>The first scene: the splash with StartView. It loads the "Menu" level.</summary>
        public void Start()
        {
            // The loader ignores the level it is given, so any level load builds the menu level.
            // It is set before LoadScene so that it is already in place when StartView asks for
            // its level.
            Engine.LevelLoader = level => this.BuildMenuLevel();
            Engine.LoadScene(() =>
            {
                new GameObject("Start", typeof(StartView));
            });
        }

        /// <summary>
        /// Runs up to count frames and stops early once Engine asks to quit; a count of zero or
        /// less runs no frame.
        /// </summary>
        public void RunFrames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
            {
                Engine.RunFrame(FrameTime);
            }
        }

        /// <summary>Runs frames until the condition holds; false when it did not within maxFrames.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            // The condition is checked before each frame and once more after the loop. A condition
            // already true returns without running a frame, and one that turns true during the
            // last allowed frame still returns true. With maxFrames 0 it is evaluated once.
            for (int i = 0; i < maxFrames && !Engine.QuitRequested; i++)
            {
                if (condition())
                {
                    return true;
                }
                Engine.RunFrame(FrameTime);
            }
            return condition();
        }

        /// <summary>Carries out one command line; false when the game should end.</summary>
        public bool Execute(string line, TextWriter output)
        {
            // With at most three pieces, anything after the second word stays together in
            // parts[2]. For example, "axis Horizontal 0.5" gives "axis", "Horizontal" and "0.5".
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and lets the session go on.
            if (parts.Length == 0)
            {
                return true;
            }
            switch (parts[0])
            {
                case "frames":
                    // A missing argument throws IndexOutOfRangeException and a non-number throws
                    // FormatException; both leave Execute without running a frame.
                    this.RunFrames(int.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "button":
                    // Each input is set first and then one frame runs, so the game's update can
                    // read it during that frame.
                    Engine.Input.SetButton(parts[1]);
                    this.RunFrames(1);
                    break;
                case "axis":
                    // The invariant culture makes "0.5" parse with a dot whatever the machine's
                    // locale is.
                    Engine.Input.SetAxis(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture));
                    this.RunFrames(1);
                    break;
                case "key":
                    // Case is ignored, so "space" and "Space" both give KeyCode.Space; a name that
                    // is not a KeyCode throws ArgumentException.
                    Engine.Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                    this.RunFrames(1);
                    break;
                case "touch":
                    // An action from the touch controller, as the views send one when the player
                    // taps (e.g. touch Fire): a new Android player's host controller is touch.
                    Bellalin.Unity.Assets.Input.TouchController.Instance.AddInput((Bellalin.Common.Models.Input.ActionType)Enum.Parse(typeof(Bellalin.Common.Models.Input.ActionType), parts[1], true));
                    this.RunFrames(1);
                    break;
                case "click":
                    // The path is cut from the trimmed raw line after "click " (six characters),
                    // not from parts, so a path holding spaces stays whole. A frame runs even when
                    // nothing was found.
                    if (!this.Click(line.Trim().Substring(6).Trim()))
                    {
                        output.WriteLine("no active object at that path");
                    }
                    this.RunFrames(1);
                    break;
                case "screen":
                    // Screen advances no frame, but it clears the recorded native calls, so each
                    // dialog is printed by only one screen command.
                    output.Write(this.Screen());
                    break;
                case "quit":
                    // Quit ends the session without running a frame.
                    return false;
                default:
                    output.WriteLine("unknown command: " + parts[0]);
                    break;
            }
            // Any other command reports false once the game asked to quit during its frames.
            return !Engine.QuitRequested;
        }

        /// <summary>Presses and releases the active object at a scene path.</summary>
        public bool Click(string path)
        {
            GameObject target = FindByPath(path);
            if (target == null)
            {
                return false;
            }
            // Every IPointerDownHandler component on the target gets its own fresh event. After
            // that come the OnMouseDown and OnMouseUp messages, and last the Button's onClick.
            // DontRequireReceiver lets objects without those methods pass silently.
            foreach (Component handler in target.GetComponents(typeof(IPointerDownHandler)))
            {
                ((IPointerDownHandler)handler).OnPointerDown(new PointerEventData());
            }
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.Invoke();
            }
            // True means only that the object was found, not that any component responded.
            return true;
        }

        /// <summary>The current states, the native dialogs shown since the last screen and the text of every active text component, by scene path.</summary>
        public string Screen()
        {
            // The report runs in a fixed order: the three states, the native calls, the lives, the
            // match, then the texts of every active object.
            var text = new StringBuilder();
            text.AppendLine("main: " + Describe(this.MainState));
            text.AppendLine("overlay: " + Describe(this.OverlayState));
            text.AppendLine("alert: " + Describe(this.AlertState));
            // Native dialogs (Android Java calls such as NativeAlert.ShowAlert) shown since the last screen.
            foreach (string call in Engine.JavaCalls)
            {
                text.AppendLine("native: " + call);
            }
            Engine.JavaCalls.Clear();
            // The hearts are images: while the lives indicator is on screen, its full ones are counted.
            var livesIndicator = GameObject.Find("LivesIndicator");
            // BuildMenuLevel places the indicator at y -1, so the count only appears once the
            // indicator is moved above -0.5. For example, y 0 is reported and y -1 is not.
            if (livesIndicator != null && livesIndicator.transform.localPosition.y > -0.5f)
            {
                int full = 0, shown = 0;
                foreach (Transform heart in livesIndicator.transform)
                {
                    // The hearts, not the copies that play a heart's change over it.
                    if (heart.gameObject.activeSelf && heart.name.StartsWith("Heart", StringComparison.Ordinal) && !heart.name.EndsWith(" Animation", StringComparison.Ordinal))
                    {
                        shown++;
                        // Each counted heart needs a FullLife child, as the heart built in
                        // BuildMenuLevel has. For example, three hearts with two FullLife images
                        // active print "lives: 2 of 3".
                        full += heart.Find("FullLife").gameObject.activeSelf ? 1 : 0;
                    }
                }
                text.AppendLine("lives: " + full + " of " + shown);
            }
            // The boards are drawn, not text: the match's mode, then each seated board by its
            // avatar, player type, state, blocks and modifiers.
            var match = GameView.Versus == null ? null : GameView.Versus.Match;
            if (match != null)
            {
                text.AppendLine("match: " + GameView.Versus.MatchSettings.ModeType);
                foreach (var simulation in match.Simulations)
                {
                    // Slots whose player type is None are empty seats and print nothing.
                    if (simulation.Player.PlayerType != PlayerType.None)
                    {
                        // CharacterIndex is cast to AvatarType so that the avatar's name prints;
                        // an index with no matching value prints as its number.
                        text.AppendLine("board " + simulation.Slot + ": " + (AvatarType)simulation.CharacterIndex + ", " + simulation.Player.PlayerType + ", " + simulation.SimulationState + ", " + simulation.NumberOfBlocks + " blocks, modifiers " + simulation.ConfigurationModifierSettings.EnabledModifiers);
                    }
                }
            }
            // AppendTexts skips inactive roots along with everything below them.
            foreach (GameObject root in Engine.RootObjects)
            {
                AppendTexts(root, root.name, text);
            }
            return text.ToString();
        }

        /// <summary>The "Menu" level: the objects that the game finds by name.</summary>
        private void BuildMenuLevel()
        {
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(UnitySoundPlayer), typeof(UnityVoiceChannelFactory), typeof(ScreenOverlay));
            // The scene gives the sound player one slot per music track (loaded on request) and a
            // silent clip for each sound effect.
            var soundPlayer = camera.GetComponent<UnitySoundPlayer>();
            // Reflection reaches public fields only. Every public AudioClip[] field of the sound
            // player is filled, so a new array field is filled without changes here.
            foreach (var field in typeof(UnitySoundPlayer).GetFields())
            {
                if (field.FieldType == typeof(AudioClip[]))
                {
                    // The music array's entries stay null, one per value of Music. Every other
                    // array gets one clip named after its field, with zero samples, one channel,
                    // 44100 Hz and no streaming.
                    field.SetValue(soundPlayer, field.Name == "MusicClips"
                        ? new AudioClip[Enum.GetValues(typeof(Bellalin.Common.Models.Sounds.Music)).Length]
                        : new[] { AudioClip.Create(field.Name, 0, 1, 44100, false) });
                }
            }
            // The free-to-play lives below the camera: a heart with its full and empty images,
            // copied once per life, and the time to the next life; it starts off screen.
            var lives = new GameObject("LivesIndicator");
            lives.transform.SetParent(camera.transform, false);
            // At y -1 the indicator counts as off screen for Screen's check of y > -0.5.
            lives.transform.localPosition = new Vector3(0, -1, 0);
            new GameObject("LivesText", typeof(TMPro.TextMeshPro)).transform.SetParent(lives.transform, false);
            var heart = new GameObject("Heart");
            heart.transform.SetParent(lives.transform, false);
            new GameObject("FullLife", typeof(SpriteRenderer)).transform.SetParent(heart.transform, false);
            new GameObject("EmptyLife", typeof(SpriteRenderer)).transform.SetParent(heart.transform, false);
            // The prefab the view copies is this same "Heart" child, which stays in the tree under
            // LivesIndicator.
            lives.AddComponent<Bellalin.Unity.Assets.LivesIndicatorView>().HeartPrefab = heart;
            var globalCanvas = new GameObject("GlobalCanvas", typeof(Canvas));
            var popupCanvas = new GameObject("PopupCanvas", typeof(Canvas), typeof(Bellalin.Unity.Assets.Notifications.NotificationsView));
            var popup = new GameObject("Popup", typeof(PopupManagerView));
            popup.transform.SetParent(popupCanvas.transform, false);
            var buttons = new GameObject("GlobalButtons", typeof(RectTransform));
            buttons.transform.SetParent(globalCanvas.transform, false);
            var buttonsVert = new GameObject("GlobalButtonsVert", typeof(RectTransform));
            buttonsVert.transform.SetParent(globalCanvas.transform, false);
            // Twelve names give twelve "Global" buttons under GlobalButtons and eleven "Vert" ones
            // under GlobalButtonsVert, since Close has no vertical copy. For example,
            // GlobalCanvas/GlobalButtons/GlobalPlay is a path for click.
            foreach (string name in new[] { "Avatar", "Back", "Close", "Down", "Home", "Leaderboard", "Menu", "Modifier", "Play", "Reset", "Right", "Up" })
            {
                new GameObject("Global" + name, typeof(Button)).transform.SetParent(buttons.transform, false);
                if (name != "Close")
                {
                    new GameObject("Global" + name + "Vert", typeof(Button)).transform.SetParent(buttonsVert.transform, false);
                }
            }
            new GameObject("LayoutManager", typeof(Bellalin.Unity.Assets.Layout.LayoutManager));
            new GameObject("AnalyticsReporter", typeof(Bellalin.Unity.Assets.AnalyticsReporter));
            new GameObject("BackgroundImage", typeof(BackgroundView));
            new GameObject("ViewPoolRoot", typeof(Bellalin.Unity.Assets.ViewPoolRootManager));
            // The atlas: as the scene holds them, every sprite list of it holds blank images (the
            // views index them by quest image, countdown step, block face, medal, ...).
            var atlases = new GameObject("Atlases", typeof(Atlases)).GetComponent<Atlases>();
            // Every public Sprite[] field gets sixteen sprites, so indices 0 to 15 are valid and
            // index 16 is out of range.
            foreach (var field in typeof(Atlases).GetFields())
            {
                if (field.FieldType == typeof(Sprite[]))
                {
                    var sprites = new Sprite[16];
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        // Each slot gets a sprite of its own; none are shared.
                        sprites[i] = BlankSprite();
                    }
                    field.SetValue(atlases, sprites);
                }
            }
            new GameObject("Fonts", typeof(Fonts));
            new GameObject("GlobalParticles", typeof(ParticleContainerView));
            // The avatars' body frames (one per avatar type) and shooting frames, blank.
            var animations = new GameObject("CharacterAnimationManager", typeof(Bellalin.Unity.Assets.AnimationManagement.CharacterAnimationView))
                .GetComponent<Bellalin.Unity.Assets.AnimationManagement.CharacterAnimationView>();
            // The array's length is the number of AvatarType values, so the body frames grow with
            // the enum.
            animations.CharacterBaseFrames = new Sprite[Enum.GetValues(typeof(Bellalin.Common.Models.Players.AvatarType)).Length];
            for (int i = 0; i < animations.CharacterBaseFrames.Length; i++)
            {
                animations.CharacterBaseFrames[i] = BlankSprite();
            }
            animations.ShootingFrames = new[] { BlankSprite(), BlankSprite(), BlankSprite() };
            // This container's ParticlePrefab is set in BuildBoardParticles and shared with the
            // boards.
            var mapParticles = new GameObject("ParticleContainerPrefab", typeof(BoardParticleContainerView)).GetComponent<BoardParticleContainerView>();

            var game = new GameObject("Game");
            var versus = new GameObject("Versus", typeof(VersusView), typeof(AvatarsView));
            versus.transform.SetParent(game.transform, false);
            // BuildBoardParticles needs mapParticles made first; it also sets the VersusView's
            // MatchPrefab.
            BuildBoardParticles(versus.GetComponent<VersusView>(), mapParticles);
            game.AddComponent<BackgroundManager>();
            var gameView = game.AddComponent<GameView>();
            // Each public GameObject field of GameView ending in "Prefab" becomes a new prefab
            // named after the field. Its view components come from ViewOfPrefab, looked up without
            // "Portrait", so "TitlePortraitPrefab" gets TitleView just as "TitlePrefab" does. A
            // name missing from the table gets no view components.
            foreach (var field in typeof(GameView).GetFields())
            {
                if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Prefab", StringComparison.Ordinal))
                {
                    Type[] views;
                    ViewOfPrefab.TryGetValue(field.Name.Replace("Portrait", string.Empty), out views);
                    GameObject prefab = Engine.NewPrefab(field.Name, views ?? new Type[0]);
                    prefab.IsPlaceholder = true;
                    field.SetValue(gameView, prefab);
                }
            }

            // These three run after the loop because they read ChallengesPrefab,
            // PlayerOutOfLivesPrefab and ConfiguringPrefab, which the loop sets, and they call
            // GetComponent for the views the table gives those prefabs.
            BuildChallengesSlots(gameView);
            BuildOutOfLivesSubheader(gameView);
            BuildConfiguringSlot(gameView);

            // What the scene's objects hold below them is blank content, made when it is asked for.
            foreach (GameObject root in Engine.RootObjects)
            {
                // This runs last, so it marks everything built above that hangs under a root, down
                // to the deepest child.
                MarkPlaceholder(root);
            }
        }

        /// <summary>
        /// The challenges screen's slot prefabs, each holding its slot view, and the rows those
        /// slots copy for each quest, medal or leaderboard entry, holding the row's view.
        /// </summary>
        private static void BuildChallengesSlots(GameView gameView)
        {
            // The array holds one prefab, so the body runs once. ChallengePrefab also carries
            // ChallengesView but gets no slots here.
            foreach (GameObject screen in new[] { gameView.ChallengesPrefab })
            {
                var view = screen.GetComponent<ChallengesView>();
                // An active-challenges slot gets QuestPrefab and, if the slot view has the field,
                // QuestPortraitPrefab rows holding ChallengesSlotQuestView.
                view.ActiveChallengesPrefab = SlotPrefab("ActiveChallengesPrefab", typeof(Bellalin.Unity.Assets.Lobby.ChallengesSlotView), "QuestPrefab", typeof(Bellalin.Unity.Assets.Lobby.ChallengesSlotQuestView));
                view.ActiveChallengesPortraitPrefab = SlotPrefab("ActiveChallengesPortraitPrefab", typeof(Bellalin.Unity.Assets.Lobby.ChallengesSlotView), "QuestPrefab", typeof(Bellalin.Unity.Assets.Lobby.ChallengesSlotQuestView));
                view.EarnedMedalsPrefab = SlotPrefab("EarnedMedalsPrefab", typeof(Bellalin.Unity.Assets.Lobby.EarnedMedalsSlotView), "MedalPrefab", typeof(Bellalin.Unity.Assets.Lobby.MedalStatEntry));
                view.EarnedMedalsPortraitPrefab = SlotPrefab("EarnedMedalsPortraitPrefab", typeof(Bellalin.Unity.Assets.Lobby.EarnedMedalsSlotView), "MedalPrefab", typeof(Bellalin.Unity.Assets.Lobby.MedalStatEntry));
                // Stats slots have no row field, so they get no rows.
                view.StatsPrefab = SlotPrefab("StatsPrefab", typeof(Bellalin.Unity.Assets.Lobby.StatsSlotView), null, null);
                view.StatsPortraitPrefab = SlotPrefab("StatsPortraitPrefab", typeof(Bellalin.Unity.Assets.Lobby.StatsSlotView), null, null);
                view.LeaderboardPrefab = SlotPrefab("LeaderboardPrefab", typeof(Bellalin.Unity.Assets.Lobby.LeaderboardSlotView), "LeaderboardEntryPrefab", typeof(ArcadeLeaderboardEntry));
                view.LeaderboardPortraitPrefab = SlotPrefab("LeaderboardPortraitPrefab", typeof(Bellalin.Unity.Assets.Lobby.LeaderboardSlotView), "LeaderboardEntryPrefab", typeof(ArcadeLeaderboardEntry));
            }
        }

        /// <summary>
        /// The out-of-lives screen's subheader text sits in a panel of its own, which the view hides
        /// when there is no subheader (the screen itself stays).
        /// </summary>
        private static void BuildOutOfLivesSubheader(GameView gameView)
        {
            GameObject panel = Engine.NewPrefab("SubheaderPanel", typeof(RectTransform));
            // Only the panel is marked here; the subheader object below it is not.
            panel.IsPlaceholder = true;
            panel.transform.SetParent(gameView.PlayerOutOfLivesPrefab.transform, false);
            GameObject subheader = Engine.NewPrefab("Subheader", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
            subheader.transform.SetParent(panel.transform, false);
            // The view holds the text component, whose object sits inside the panel, so hiding the
            // panel hides the text.
            gameView.PlayerOutOfLivesPrefab.GetComponent<PlayerOutOfLivesView>().Subheader = subheader.GetComponent<TMPro.TextMeshProUGUI>();
        }

        /// <summary>
        /// The particle prefab, holding its view, that the map's particle container and each board's
        /// "ParticleContainer" (in the match's simulation prefab) show their particles with.
        /// </summary>
        private static void BuildBoardParticles(VersusView versus, BoardParticleContainerView mapParticles)
        {
            // The map's container and every board's container share this one particle prefab.
            mapParticles.ParticlePrefab = Engine.NewPrefab("ParticlePrefab", typeof(BoardParticleView));
            GameObject simulation = Engine.NewPrefab("SimulationPrefab", typeof(Bellalin.Unity.Assets.Simulations.SimulationView));
            simulation.IsPlaceholder = true;
            GameObject particles = Engine.NewPrefab("ParticleContainer", typeof(BoardParticleContainerView));
            // The board's container goes under the simulation's "Board" child, keeping its local
            // transform.
            particles.transform.SetParent(simulation.transform.Find("Board"), false);
            particles.GetComponent<BoardParticleContainerView>().ParticlePrefab = mapParticles.ParticlePrefab;
            versus.MatchPrefab = Engine.NewPrefab("MatchPrefab", typeof(Bellalin.Unity.Assets.Matches.MatchView));
            versus.MatchPrefab.IsPlaceholder = true;
            // Every board a match builds comes from this simulation prefab, each with its own
            // "ParticleContainer".
            versus.MatchPrefab.GetComponent<Bellalin.Unity.Assets.Matches.MatchView>().SimulationPrefab = simulation;
        }

        /// <summary>
        /// The lobby's seat prefab, holding its configure view. The modifier label and the ready
        /// label sit in containers of their own, which the view hides or presses as a whole.
        /// </summary>
        private static void BuildConfiguringSlot(GameView gameView)
        {
            // Its name matches the board's simulation prefab, but it is a separate object carrying
            // the lobby's configure view.
            GameObject slot = Engine.NewPrefab("SimulationPrefab", typeof(RectTransform), typeof(Bellalin.Unity.Assets.Simulations.ArcadeConfigureSimulationView));
            slot.IsPlaceholder = true;
            var view = slot.GetComponent<Bellalin.Unity.Assets.Simulations.ArcadeConfigureSimulationView>();
            GameObject modifier = Engine.NewPrefab("ModifierContainer", typeof(RectTransform));
            modifier.transform.SetParent(slot.transform, false);
            GameObject modifierText = Engine.NewPrefab("ModifierText", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
            modifierText.transform.SetParent(modifier.transform, false);
            view.ModifierText = modifierText.GetComponent<TMPro.TextMeshProUGUI>();
            GameObject ready = Engine.NewPrefab("ReadyContainer", typeof(RectTransform), typeof(Button));
            ready.transform.SetParent(slot.transform, false);
            GameObject readyText = Engine.NewPrefab("ReadyText", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
            readyText.transform.SetParent(ready.transform, false);
            // ReadyContainer is the Button-bearing object, and ReadyText sits inside it.
            view.ReadyContainer = ready.transform;
            view.ReadyText = readyText.GetComponent<TMPro.TextMeshProUGUI>();
            // ConfiguringView is on this prefab only because ViewOfPrefab lists it for
            // "ConfiguringPrefab".
            gameView.ConfiguringPrefab.GetComponent<Bellalin.Unity.Assets.Lobby.ConfiguringView>().SimulationPrefab = slot;
        }

        /// <summary>A slot prefab holding its view; the view's row prefab fields (name, and name with Portrait) hold the row's view.</summary>
        private static GameObject SlotPrefab(string name, Type slotView, string rowField, Type rowView)
        {
            GameObject slot = Engine.NewPrefab(name, typeof(RectTransform), slotView);
            slot.IsPlaceholder = true;
            if (rowField != null)
            {
                Component view = slot.GetComponent(slotView);
                // Both the field and its portrait variant are tried; for example
                // "LeaderboardEntryPrefab" and "LeaderboardEntryPortraitPrefab". A field the slot
                // view lacks, where GetField returns null, is skipped.
                foreach (string field in new[] { rowField, rowField.Replace("Prefab", "PortraitPrefab") })
                {
                    var info = slotView.GetField(field);
                    if (info != null)
                    {
                        // Each row is named after the field it fills, so the two rows of one slot
                        // have different names.
                        GameObject row = Engine.NewPrefab(field, typeof(RectTransform), rowView);
                        row.IsPlaceholder = true;
                        info.SetValue(view, row);
                    }
                }
            }
            return slot;
        }

        private static void MarkPlaceholder(GameObject gameObject)
        {
            gameObject.IsPlaceholder = true;
            // Recursion goes as deep as the tree, and every child is marked, active or not.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                MarkPlaceholder(gameObject.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>The view components that each GameView prefab carries.</summary>
        private static readonly Dictionary<string, Type[]> ViewOfPrefab = new Dictionary<string, Type[]>
        {
            { "AttractingPrefab", new[] { typeof(AttractingView) } },
            { "ConfiguringPrefab", new[] { typeof(Bellalin.Unity.Assets.Lobby.ConfiguringView) } },
            { "PausingPrefab", new[] { typeof(PausingView) } },
            { "PlayingPrefab", new[] { typeof(PlayingView) } },
            { "SelectModePrefab", new[] { typeof(SelectModeView) } },
            { "SelectMultiplayerModePrefab", new[] { typeof(SelectMultiplayerModeView) } },
            { "TitlePrefab", new[] { typeof(TitleView) } },
            { "ChallengesPrefab", new[] { typeof(ChallengesView) } },
            { "ChallengePrefab", new[] { typeof(ChallengesView) } },
            { "WaitingOnSessionPrefab", new[] { typeof(WaitingOnSessionView) } },
            { "LobbySettingsPrefab", new[] { typeof(LobbySettingsView) } },
            { "OverworldPrefab", new[] { typeof(OverworldView), typeof(Bellalin.Unity.Assets.PuzzleMode.LevelsView) } },
            { "LobbyMenuPrefab", new[] { typeof(LobbyMenuView) } },
            { "PlayerListMenuPrefab", new[] { typeof(PlayerListMenuView) } },
            { "PlayerSettingsMenuPrefab", new[] { typeof(PlayerSettingsMenuView) } },
            { "OnlineSettingsMenuPrefab", new[] { typeof(OnlineSettingsMenuView) } },
            { "PopupMenuPrefab", new[] { typeof(PopupMenu) } },
            { "ChallengeUnlockedMenuPrefab", new[] { typeof(ChallengeUnlockedMenuView) } },
            { "SkipTokenUnlockedPrefab", new[] { typeof(SkipTokenUnlockedView) } },
            { "ModifierUnlockedPrefab", new[] { typeof(ModifierUnlockedView) } },
            { "MaxModifierUnlockedPrefab", new[] { typeof(MaxModifierUnlockedView) } },
            { "PracticePuzzlesDifficultySelectionPrefab", new[] { typeof(PracticePuzzlesDifficultySelectionMenuView) } },
            { "AvatarUnlockedMenuPrefab", new[] { typeof(AvatarUnlockedMenuView) } },
            { "OptionsMenuPrefab", new[] { typeof(OptionsMenuView) } },
            { "CutscenePlayerPrefab", new[] { typeof(CutscenePlayerView) } },
            { "EngagementPrefab", new[] { typeof(EngagementView) } },
            { "AlertPrefab", new[] { typeof(AlertMenuView) } },
            { "SigningInPrefab", new[] { typeof(SigningInView) } },
            { "ArcadeLeaderboardPrefab", new[] { typeof(ArcadeLeaderboardView) } },
            { "RateGameMenuPrefab", new[] { typeof(RateGameMenuView) } },
            { "PlayerOutOfLivesPrefab", new[] { typeof(PlayerOutOfLivesView) } },
            { "ArcadeTrialExpiredPrefab", new[] { typeof(TrialExpiredView) } },
        };

        private static Sprite BlankSprite()
        {
            // The texture is 1×1, the rect covers all of it and the pivot sits at the bottom-left
            // corner.
            return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }

        private static string Describe(IGameState state)
        {
            // A missing state prints "-" and any other state prints its type name, such as "main:
            // Overworld".
            return state == null ? "-" : state.GameStateType.ToString();
        }

        private static void AppendTexts(GameObject gameObject, string path, StringBuilder text)
        {
            // Only the object's own active flag is tested, and an inactive object hides its whole
            // subtree.
            if (!gameObject.activeSelf)
            {
                return;
            }
            // TMP_Text covers both TextMeshPro and TextMeshProUGUI. Line breaks are shown as " /
            // ", so "Play\nNow" prints as "Play / Now".
            foreach (TMPro.TMP_Text label in gameObject.GetComponents(typeof(TMPro.TMP_Text)))
            {
                if (label.enabled && !string.IsNullOrEmpty(label.text))
                {
                    text.AppendLine(path + ": " + label.text.Replace("\n", " / "));
                }
            }
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                // The path grows one name per level, in the same form FindByPath reads, so a
                // printed path can be passed to click.
                AppendTexts(child, path + "/" + child.name, text);
            }
        }

        private static GameObject FindByPath(string path)
        {
            // The first name picks the root and the rest is handed to Transform.Find as a relative
            // path. For example, "Game/Versus" finds root Game and then Find("Versus").
            string[] names = path.Split('/');
            foreach (GameObject root in Engine.RootObjects)
            {
                // When several active roots share the name, each is tried in order until one holds
                // the rest of the path.
                if (root.name == names[0] && root.activeSelf)
                {
                    // A path with a single name returns the root itself.
                    Transform found = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names, 1, names.Length - 1));
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        private static string FindResourceRoot()
        {
            // The search climbs from the current directory to the filesystem root, then does the
            // same from the application's base directory; the first folder found wins, so a nearer
            // one shadows any higher one.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                {
                    string candidate = Path.Combine(folder.FullName, "001_Bellalin", "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            throw new DirectoryNotFoundException("001_Bellalin/Resources not found above " + Directory.GetCurrentDirectory());
        }
    }
}
