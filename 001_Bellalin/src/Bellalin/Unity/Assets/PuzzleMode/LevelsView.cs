/*
 * Builds and runs the overworld level-select screen. OnInitialize places a pooled view for each
 * level of the selected world, plus the practice level when it is unlocked. It also adds one
 * avatar view per avatar, a particle container and an optional growing silhouette, and it derives
 * camera clamp bounds from the orthographic size and the screen aspect. Each Update shakes the
 * view, eases the camera after the active avatar, lets the player drag it sideways, snaps it back
 * after a delay and hit-tests the last touch points against level positions. The "camera" is this
 * component's own transform: UpdateCameraPosition sets cameraTarget and Update eases
 * cameraPosition toward it.
 */
using System.Collections;
using System.Collections.Generic;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Tweens.Easings;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Boards;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using UnityEngine;
using System.Linq;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    public class LevelsView : ViewBase<Overworld>
    {
        public GameObject LevelPrefab;
        public GameObject MaskPrefab;
        public GameObject SilhouettePrefab;

        /// <summary>
        /// Aspect ratio (width over height) that, outside portrait, decides between following the
        /// avatar and keeping the camera centred at the origin.
        /// </summary>
        private const float MinScrollingResolution = 16f / 9f;

        /// <summary>
        /// Transform of the followed avatar view, taken from avatarViews by SetActiveAvatar; while
        /// it is null, Update returns before the camera, drag and selection steps.
        /// </summary>
        private Transform avatar;
        /// <summary>
        /// Avatar X seen at the last scroll retarget; float.MaxValue makes the next
        /// UpdatePositionForScrolling jump the camera instead of easing it.
        /// </summary>
        private float avatarX;
        /// <summary>
        /// Eased camera offset written to this transform; shake jitters around it without changing
        /// it.
        /// </summary>
        private Vector3 cameraPosition;
        private Transform cameraObject;
        /// <summary>
        /// Clamped offset that cameraPosition eases toward; easing stops only when the two are
        /// exactly equal.
        /// </summary>
        private Vector3 cameraTarget;

        // spaces on all edges of the screen that will be visible even if camera tries to go farther
        private float leftBound;
        private float rightBound;
        private float bottomBound;
        private float topBound;

        /// <summary>
        /// Amount taken off the base damping of 0.925 while the avatar has moved far, so the camera
        /// catches up faster; reset to 0 once the target is reached.
        /// </summary>
        private float laggedDamping;

        /// <summary>
        /// Avatar position when the camera last settled; moving more than 2 units from it (squared
        /// distance 4) grows laggedDamping.
        /// </summary>
        private Vector2 lastAvatarStillPosition;
        private bool shouldScroll;

        /// <summary>
        /// Screen position of the last drag sample, or null when no drag is in progress.
        /// </summary>
        private Vector3? tappedPosition;

        /// <summary>
        /// Seconds before the camera returns to the avatar after a drag; it counts down only after
        /// release, and level selection is ignored while it is above 2.9.
        /// </summary>
        private float snapBackTimer;

        private OverworldAvatar activeAvatar;
        private bool showingPuzzleLevel;
        /// <summary>
        /// Maps each avatar model to its view transform; filled once in OnInitialize and used by
        /// SetActiveAvatar.
        /// </summary>
        private Dictionary<OverworldAvatar, Transform> avatarViews = new Dictionary<OverworldAvatar, Transform>();

        protected override void OnInitialize()
        {
            background = transform.FindChild("Background").gameObject;
            // Levels, avatars and particles are parented to this transform, so moving it scrolls
            // all of them together.
            this.cameraObject = transform;

            Vector3 lastPosition = Vector3.zero;
            Vector3 connectingLevelPosition = Vector3.zero;
            int levelCount = 0;

            foreach (var level in DataContext.SelectedWorld.Levels)
            {

                var levelGameObject = CreateLevelGameObject(level, lastPosition);
                lastPosition = levelGameObject.transform.localPosition;

                // Remembers where the level at the practice puzzle's ConnectingLevelIndex sits; it
                // stays at zero if no index matches.
                if (levelCount == DataContext.SelectedWorld.PracticePuzzleInfo.ConnectingLevelIndex)
                {
                    connectingLevelPosition = lastPosition;
                }

                levelCount++;
            }

            // showingPuzzleLevel marks the practice level as created so CreatePracticeLevel will
            // not add a second one.
            if (DataContext.IsCurrentWorldPracticePuzzleUnlocked())
            {
                showingPuzzleLevel = true;
                var levelGameObject = CreateLevelGameObject(DataContext.SelectedWorld.PracticePuzzleInfo.Level, connectingLevelPosition);
            }

            this.cameraPosition = cameraObject.transform.localPosition;

            // Every avatar gets a view at z = -2, in front of levels at z = -1, but only the
            // active one drives the camera.
            for (var i = 0; i < DataContext.Avatars.Count; i++)
            {
                var avatar = DataContext.Avatars[i];

                var avatarObject = new GameObject("Avatar");
                var avatarView = avatarObject.AddComponent<AvatarView>();
                avatarObject.transform.SetParent(transform, false);
                avatarObject.transform.localScale = Vector3.one;
                avatarObject.transform.localPosition = new Vector3(0, 0, -2);
                avatarView.Initialize(avatar);

                avatarViews[avatar] = avatarObject.transform;
            }

            // Half-height and half-width of the scrollable area in world units, used with the
            // camera's half-extents to get the clamp ranges.
            var baseSize = 5.4f;
            var width = 9.6f;

            //[HACK] Since we don't know the best position to calculate the bound limits from, and because
            // it's not really relevant for the full frame case which is the main case, we'll just adjust
            // it so that the units in the side seem to fit better.
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                width *= 0.85f;
            }

            var cameraSize = Camera.main.GetComponent<Camera>().orthographicSize;
            var xBaseSize = cameraSize * Screen.width / Screen.height;

            // X range is [xBaseSize - width, width - xBaseSize]; e.g. orthographic size 5.4 at 4:3
            // gives xBaseSize 7.2 and bounds [-2.4, 2.4], while 16:9 gives xBaseSize 9.6 and both
            // bounds 0.
            this.leftBound = xBaseSize - width;
            this.rightBound = width - xBaseSize;
            // Same for Y: an orthographic size of exactly 5.4 makes both bounds 0, so the camera
            // cannot move vertically.
            this.bottomBound = cameraSize - baseSize;
            this.topBound = baseSize - cameraSize;

            this.laggedDamping = 0f;

            var resolution = Screen.width / Screen.height;
            this.shouldScroll = LayoutManager.Instance.IsInPortraitMode() || resolution > LevelsView.MinScrollingResolution;

            // Without scrolling, the target is the origin after clamping, and Update eases there.
            if (!this.shouldScroll)
            {
                this.UpdateCameraPosition(Vector3.zero);
            }

            // Copies an object found in the scene by name, then puts it at z = -6, in front of
            // avatars and levels, on the Overworld layer.
            var particleContainerPrefab = GameObject.Find("ParticleContainerPrefab");

            var particleContainer = (GameObject)Instantiate(particleContainerPrefab);
            particleContainer.name = "ParticleContainer";
            particleContainer.transform.SetParent(transform, false);
            particleContainer.transform.localScale = Vector3.one;
            particleContainer.transform.localPosition = new Vector3(0, 0, -6);

            particleContainer.GetComponent<BoardParticleContainerView>().Initialize(DataContext.Particles);

            particleContainer.SetLayerRecursively("Overworld");

            // SetActiveAvatar picks the avatar transform and recomputes shouldScroll; avatarX is
            // then forced to float.MaxValue so the first scroll update jumps straight to the
            // avatar.
            this.SetActiveAvatar();
            this.avatarX = float.MaxValue;

            // The silhouette is placed at avatar.localPosition, so an active avatar must already
            // be set here.
            if (DataContext.ShowSilhouette)
            {
                var maskGameObject = (GameObject)Instantiate(MaskPrefab);
                maskGameObject.transform.SetParent(transform);

                var silhouetteGameObject = (GameObject)Instantiate(SilhouettePrefab);
                silhouetteGameObject.transform.SetParent(transform);
                var referencePosition = avatar.localPosition;
                silhouetteGameObject.gameObject.transform.localPosition = referencePosition;
                // 3/5 gives a scale of 0.6, the value AnimateSilhouette grows from.
                silhouetteGameObject.transform.localScale = new Vector3(3, 3, 1) / 5f;

                StartCoroutine(AnimateSilhouette(maskGameObject, silhouetteGameObject));
            }

            // -1 makes the first Update toggle the background once, unless the context tick is
            // also -1.
            previousEnterOrExitTick = -1;

            if (this.shouldScroll)
            {
                this.UpdatePositionForScrolling();
            }
        }

        /// <summary>
        /// Coroutine: clears SilhouetteStarting, waits 0.5 s, sets ResourceLoader.ShouldUnloadAll
        /// and waits 0.7 s more. It then grows the silhouette from 0.6 toward 10 with a cubic ease
        /// while t rises 0.8 per second (about 1.25 s), and finally destroys mask and silhouette.
        /// </summary>
        private IEnumerator AnimateSilhouette(GameObject maskGameObject, GameObject silhouetteGameObject)
        {
            DataContext.SilhouetteStarting = false;

            yield return new WaitForSeconds(0.5f);

            ResourceLoader.ShouldUnloadAll = true;

            yield return new WaitForSeconds(0.7f);

            var scale = 0.6f;
            var targetScale = 10;
            var t = 0f;

            while (t < 1)
            {
                silhouetteGameObject.transform.localScale = CubicEasing.Ease(scale, targetScale, 1f, t) * Vector3.one;

                // ShowSilhouette is cleared once t reaches 0.4, about half a second into the
                // growth, and is set to false again on every later frame.
                if (t >= 0.4f)
                {
                    DataContext.ShowSilhouette = false;
                }

                yield return null;
                t += Time.deltaTime * 0.8f;
            }

            Destroy(maskGameObject);
            Destroy(silhouetteGameObject);
        }

        private int previousEnterOrExitTick;
        private GameObject background;

        /// <summary>
        /// Order matters: the shake uses cameraPosition before easing updates it, and the avatar
        /// checks come before follow, drag and snap-back. Level selection runs last, and only when
        /// an active, visible avatar exists.
        /// </summary>
        protected void Update()
        {
            if (DataContext == null)
            {
                return;
            }

            // While ShakeTimer is positive, each axis is offset by 0.025 minus a value drawn
            // between 0 and 0.05; when it runs out, the exact cameraPosition is restored.
            if (DataContext.ShakeTimer > 0)
            {
                DataContext.ShakeTimer -= Time.deltaTime;

                if (DataContext.ShakeTimer > 0)
                {
                    var xOffset = 0.025f - RandomHelper.RandomBetween(0, 0.05f);
                    var yOffset = 0.025f - RandomHelper.RandomBetween(0, 0.05f);
                    transform.localPosition = cameraPosition + new Vector3(xOffset, yOffset);
                }
                else
                {
                    transform.localPosition = cameraPosition;
                }
            }

            // Reference comparison, so switching to a different moving avatar (or to none)
            // reselects and retargets.
            if (activeAvatar != DataContext.ActivelyMovingAvatar)
            {
                this.SetActiveAvatar();
            }

            if (avatar == null || activeAvatar == null || activeAvatar.IsHidden)
            {
                return;
            }

            // Retargets only when the avatar's X has changed since the last retarget; otherwise it
            // records where the avatar is standing.
            if (this.shouldScroll && this.avatarX != avatar.localPosition.x)
            {
                this.UpdatePositionForScrolling();
            }
            else
            {
                lastAvatarStillPosition = avatar.localPosition;
            }

            // Vector3.Equals compares exactly, which is why the snap below copies the target in to
            // end easing.
            if (this.cameraTarget.Equals(cameraPosition))
            {
                this.laggedDamping = 0f;
                this.lastAvatarStillPosition = avatar.localPosition;
            }
            else
            {
                var currentAvatarStillPosition = (Vector2)avatar.localPosition;

                // Each far frame moves laggedDamping toward its fixed point 0.02/0.025 = 0.8, so
                // damping falls from 0.925 toward 0.125; e.g. one such frame gives laggedDamping
                // 0.02 and damping 0.905.
                if ((this.lastAvatarStillPosition - currentAvatarStillPosition).sqrMagnitude > 4)
                {
                    this.laggedDamping = 0.975f * this.laggedDamping + 0.02f;
                }

                var damping = Mathf.Clamp(0.925f - this.laggedDamping, 0f, 1f);
                // Each frame keeps the damping share of the old offset; e.g. with damping 0.925
                // the camera covers 7.5% of the remaining distance.
                this.cameraPosition = damping * this.cameraPosition + (1f - damping) * this.cameraTarget;

                // Snapping within 0.015 units lets the exact equality test above succeed, which
                // stops easing.
                if ((this.cameraPosition - this.cameraTarget).sqrMagnitude <= 0.015f * 0.015f)
                {
                    this.cameraPosition = this.cameraTarget;
                }

                this.cameraObject.transform.localPosition = this.cameraPosition;
            }

            if (this.shouldScroll)
            {
                // A press that lands on a level does not start a drag, so the tap can still select
                // that level.
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    var touchPoint = LayoutManager.Instance.ScreenToWorldPoint(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
                    bool isTappingLevel = this.IsTappingLevel(touchPoint, this.transform.localPosition);

                    if (!isTappingLevel)
                    {
                        this.tappedPosition = UnityEngine.Input.mousePosition;
                    }
                }
                else if (this.tappedPosition != null)
                {
                    // if still holding down
                    if (UnityEngine.Input.GetMouseButton(0))
                    {
                        var mousePosition = UnityEngine.Input.mousePosition;

                        if (mousePosition != this.tappedPosition)
                        {
                            // Each move restarts the 3 s snap-back; after release, selection stays
                            // blocked until the timer falls below 2.9, that is for 0.1 s.
                            this.snapBackTimer = 3f;

                            var newPosition = (this.tappedPosition.Value - mousePosition) / 100f;
                            this.tappedPosition = mousePosition;

                            // Pixels become world units at 100 per unit. UpdateCameraPosition
                            // negates X, so the content follows the pointer: with camera x 0.5 and
                            // a 50 px drag right, newPosition.x is -0.5, this gives -1, and the
                            // target x becomes 1 if the bounds allow.
                            var y = new Vector3(newPosition.x, 0f) - cameraPosition;

                            this.UpdateCameraPosition(y, true);
                        }
                    }
                    else
                    {
                        this.tappedPosition = null;
                    }

                }
            }

            // The countdown runs only after release; at zero the camera eases back to the avatar,
            // or to the origin when not scrolling.
            if (this.snapBackTimer > 0 && this.tappedPosition == null)
            {
                this.snapBackTimer -= Time.deltaTime;

                if (this.snapBackTimer <= 0)
                {
                    if (this.shouldScroll)
                    {
                        this.UpdateCameraPosition(this.avatar.localPosition);
                    }
                    else
                    {
                        this.UpdateCameraPosition(Vector3.zero);
                    }
                }
            }

            // Turning the background off and on re-runs its components' OnDisable and OnEnable
            // each time the context's enter/exit tick changes.
            if (DataContext.LastEnterOrExitUpdateTick != previousEnterOrExitTick)
            {
                previousEnterOrExitTick = DataContext.LastEnterOrExitUpdateTick;
                background.SetActive(false);
                background.SetActive(true);
            }

            TestForLevelSelect();
        }

        /// <summary>
        /// Retargets the camera at the avatar and, when avatarX is still float.MaxValue as set at
        /// the end of OnInitialize, moves it there at once. It then records X so that Update
        /// retargets only after the avatar moves.
        /// </summary>
        private void UpdatePositionForScrolling()
        {
            this.UpdateCameraPosition(this.avatar.localPosition);

            if (this.avatarX == float.MaxValue)
            {
                this.cameraPosition = this.cameraTarget;
                this.cameraObject.transform.localPosition = this.cameraPosition;
            }

            this.avatarX = this.avatar.localPosition.x;
        }

        /// <summary>
        /// Takes a pooled LevelView under this transform and places it at
        /// Overworld.GetPositionFor(level) with Y negated and z = -1. It also sets the view's ids
        /// and points its Container back at this view.
        /// </summary>
        private GameObject CreateLevelGameObject(Level level, Vector3 previousPosition)
        {
            var levelGameObject = ViewFactory.CreateFromPool<Overworld, LevelView>(DataContext, LevelPrefab, ViewType.LevelType, transform);
            levelGameObject.SetLayerRecursively("Overworld");

            var position = Overworld.GetPositionFor(level);

            levelGameObject.name = "Level " + level.Id;
            levelGameObject.transform.localPosition = new Vector3(position.X, -position.Y, -1);

            var levelView = levelGameObject.GetComponent<LevelView>();
            levelView.LevelIdOverride = level.LevelIdOverride;
            levelView.LevelId = level.Id;
            levelView.Container = this;

            return levelGameObject;
        }

        /// <summary>
        /// Children are gathered first and soft-destroyed afterwards, so the child-index loop has
        /// finished reading before any SoftDestroy runs; if several children carry a particle
        /// container, only the last one found is soft-destroyed.
        /// </summary>
        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();

            BoardParticleContainerView particleContainerView = null;
            var levelViews = new List<LevelView>();

            for (var i = 0; i < this.transform.childCount; i++)
            {
                var levelChild = this.transform.GetChild(i);
                var levelView = levelChild.GetComponent<LevelView>();

                if (levelView != null)
                {
                    levelViews.Add(levelView);
                }

                var containerView = levelChild.GetComponent<BoardParticleContainerView>();
                if (containerView != null)
                {
                    particleContainerView = containerView;
                }
            }

            for (int idx = 0; idx < levelViews.Count; idx++)
            {
                levelViews[idx].SoftDestroy();
            }

            if (particleContainerView != null)
            {
                particleContainerView.SoftDestroy();
            }
        }


        /// <summary>
        /// Adds the practice level view only if it is unlocked and not yet shown, so repeated
        /// calls, or a call after OnInitialize already added it, create nothing.
        /// </summary>
        public void CreatePracticeLevel()
        {
            if (DataContext.IsCurrentWorldPracticePuzzleUnlocked())
            {
                if (!showingPuzzleLevel)
                {
                    showingPuzzleLevel = true;
                    var levelGameObject = CreateLevelGameObject(DataContext.SelectedWorld.PracticePuzzleInfo.Level, Vector3.zero);
                }
            }
        }



        /// <summary>
        /// With a known moving avatar, follows its view, records its X and rest position,
        /// recomputes shouldScroll and retargets the camera. Otherwise scrolling is switched off
        /// and avatar keeps its previous transform.
        /// </summary>
        private void SetActiveAvatar()
        {
            this.activeAvatar = DataContext.ActivelyMovingAvatar;
            this.shouldScroll = false;

            if (this.activeAvatar != null && avatarViews.ContainsKey(activeAvatar))
            {
                this.avatar = avatarViews[activeAvatar];
                this.avatarX = avatar.localPosition.x;
                this.lastAvatarStillPosition = avatar.localPosition;

                var resolution = Screen.width / Screen.height;
                this.shouldScroll = LayoutManager.Instance.IsInPortraitMode() || resolution > LevelsView.MinScrollingResolution;
                this.UpdateCameraPosition(avatar.localPosition);
            }
            else
            {
                shouldScroll = false;
            }
        }

        private void UpdateCameraPosition(Vector3 position)
        {
            UpdateCameraPosition(position, updateImmediately: false);
        }

        /// <summary>
        /// Keeps the current camera Y, clamps X to [leftBound, rightBound] and negates it, clamps Y
        /// to [bottomBound, topBound] and keeps the camera Z; e.g. bounds [-2.4, 2.4] and avatar x
        /// = 3 give target x = -2.4. With updateImmediately the transform jumps there; otherwise
        /// Update eases toward it.
        /// </summary>
        private void UpdateCameraPosition(Vector3 position, bool updateImmediately)
        {
            var _position = position;
            _position.y = this.cameraPosition.y;

            // This reversal of X keeps the gameplay avatar and the overworld avatars moving in the same direction for a given X.
            var target = new Vector3(_position.x, _position.y, _position.z);

            target.x = -Mathf.Clamp(target.x, this.leftBound, this.rightBound);
            target.y = Mathf.Clamp(target.y, this.bottomBound, this.topBound);

            this.cameraTarget = new Vector3(target.x, target.y, this.cameraPosition.z);

            if (updateImmediately)
            {
                this.cameraPosition = cameraTarget;
                this.cameraObject.transform.localPosition = this.cameraPosition;
            }
        }

        /// <summary>
        /// Each last contact point is tested against every level, and every level whose box
        /// contains it gets TakeActionOnLevel, so overlapping boxes can act more than once.
        /// </summary>
        private void TestForLevelSelect()
        {
            if (this.snapBackTimer > 2.9f)
            {
                return;
            }

            Vector3 transformOffset = base.transform.localPosition;

            foreach (Vector3 inputLocation in TouchController.Instance.PointsOfLastContact)
            {
                for (int levelIndex = 0; levelIndex < this.DataContext.SelectedWorld.Levels.Length; levelIndex++)
                {
                    TestClickOnLevel(inputLocation, transformOffset, this.DataContext.SelectedWorld.Levels[levelIndex],
                        levelIndex);
                }
                // The practice level is tested on every pass, with 99 as its index.
                TestClickOnLevel(inputLocation, transformOffset, this.DataContext.SelectedWorld.PracticePuzzleInfo.Level, 99);
            }
        }

        /// <summary>
        /// Moves the touch into this view's local space by subtracting the scroll offset, then
        /// compares it with the level position, adding position.Y because levels are drawn with Y
        /// negated.
        /// </summary>
        private void TestClickOnLevel(Vector3 touchPoint, Vector3 transformOffset, Level level, int levelIndex)
        {

            Vector3 lastPosition = touchPoint - transformOffset;

            var position = Overworld.GetPositionFor(level);

            float LevelHalfSize = .75f;

            // Box of 1.5 by 1.5 units; e.g. a level at (2, 1) is hit by local points with x in
            // [1.25, 2.75] and y in [-1.75, -0.25].
            if ((Mathf.Abs(lastPosition.x - position.X) <= LevelHalfSize &&
                 Mathf.Abs(lastPosition.y + position.Y) <= LevelHalfSize))
            {
                this.DataContext.TakeActionOnLevel(levelIndex);
            }

        }

        /// <summary>
        /// Like TestClickOnLevel but with a narrower 1.2 by 0.6 box and without the practice level;
        /// returns on the first hit and only decides whether a press may start a drag.
        /// </summary>
        private bool IsTappingLevel(Vector3 touchPoint, Vector3 transformOffset)
        {
            var result = false;

            for (var levelIndex = 0; levelIndex < this.DataContext.SelectedWorld.Levels.Length; levelIndex++)
            {
                var level = this.DataContext.SelectedWorld.Levels[levelIndex];

                Vector3 lastPosition = touchPoint - transformOffset;

                var position = Overworld.GetPositionFor(level);

                float LevelHalfWidth = .60f;
                float LevelHalfHeight = .30f;

                if ((Mathf.Abs(lastPosition.x - position.X) <= LevelHalfWidth &&
                     Mathf.Abs(lastPosition.y + position.Y) <= LevelHalfHeight))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
