/*
 * Displays a versus match by driving the Versus model each frame from Update. Update first
 * advances the model by the frame time. While the match is counting down, it creates a scene
 * object for each countdown animation the first time it appears. It then moves, rotates and fades
 * that object from the animation's keyframes, and destroys it when the animation finishes. When
 * the countdown ends, every remaining countdown object is destroyed. A MatchView is created
 * whenever the model's match reference changes. The main camera zooms toward the board of a
 * simulation whose final shot has fired, and zooms back out once that flag clears.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Matches.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Matches;
using Bellalin.Unity.Assets.Particles;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.UI.ModernUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    public class VersusView : ViewBase<Versus>
    {
        /// <summary>
        /// Prefabs assigned in the Unity inspector. The countdown and match views are instantiated
        /// from them.
        /// </summary>
        public GameObject MatchPrefab;
        public GameObject CountdownBlockPrefab;
        public GameObject DancingAvatarPrefab;
        public GameObject FireworkPrefab;
        public GameObject ModifierPrefab;

        private Vector3 originalPosition;
        private IMatch match;
        /// <summary>
        /// Maps each countdown animation to its spawned scene object. Entries are added on first
        /// sight and removed when the animation finishes or the countdown ends.
        /// </summary>
        private Dictionary<AnimationDescription, GameObjectPlus> countDownSprites = new Dictionary<AnimationDescription, GameObjectPlus>();
        private Transform secondGroupTransform;
        private Transform modeNameView;
        private ParticleContainerView particles;

        /// <summary>
        /// Zoom progress from 0 (camera at home size and position) to 1 (fully zoomed on the target
        /// board).
        /// </summary>
        private float zoomTime;
        /// <summary>
        /// Simulation the camera is zoomed toward; it is cleared once the camera has fully zoomed
        /// back out.
        /// </summary>
        private Bellalin.Common.Models.Simulations.ISimulation simulationToZoomTo;
        /// <summary>
        /// Clone of the hidden "Mode" child, used for the SelectMode countdown animation. It is
        /// built once per countdown and set to null when the countdown ends.
        /// </summary>
        private GameObject cachedSprite;

        public VersusView()
            : base()
        { }

        public void Update()
        {
            // Unity calls Update before initize for some reason.
            if (this.DataContext == null)
            {
                return;
            }

            // The model advances before any of its state is read, so this frame's view matches
            // this frame's model.
            this.DataContext.Update(Time.deltaTime);

            if (this.DataContext.Match != null && this.DataContext.Match.CountingDown != null)
            {
                if (this.cachedSprite == null)
                {
                    // Clones the "Mode" child, which OnInitialize deactivated, and activates the
                    // copy. Parenting with worldPositionStays false keeps its local values
                    // relative to this view.
                    this.cachedSprite = UnityEngine.Object.Instantiate(this.modeNameView.gameObject);
                    this.cachedSprite.SetActive(true);
                    this.cachedSprite.transform.SetParent(this.transform, false);
                    this.cachedSprite.transform.localScale = new Vector3(1, 1, 1);
                    this.cachedSprite.transform.eulerAngles = Vector3.zero;
                    // Centred at the origin but keeps the template's z, so its depth ordering
                    // matches the "Mode" child.
                    this.cachedSprite.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, this.modeNameView.localPosition.z);

                    // Special icon sprites.
                    if (this.DataContext.MatchSettings.ModeType.IsMultiplayer() || this.DataContext.MatchSettings.ModeType == ModeType.Ranked)
                    {
                        // Zero means "no icon". A mode name other than the three below leaves it
                        // at zero, so the plain clone stays visible.
                        IconId iconId = 0;
                        switch (this.DataContext.Match.ModeName)
                        {
                            case StringId.RankedMode:
                                iconId = IconId.RankedPawsRightAlt;
                                break;
                            case StringId.MultiplayerMode:
                                iconId = IconId.DogPawPrints;
                                break;
                            case StringId.QuickPlayMode:
                                iconId = IconId.QuickPlayDefault;
                                break;
                        }

                        if (iconId != 0)
                        {
                            // The clone is hidden until LoadIconSprite has assigned the icon and
                            // shows it again.
                            this.cachedSprite.SetActive(false);
                            this.StartCoroutine(this.LoadIconSprite(iconId));
                        }
                    }
                }

                AnimationDescription animation;
                GameObjectPlus countdownObject;
                CountingDown countingDown = this.DataContext.Match.CountingDown;

                // Finished animations are removed only from the dictionary, not from this list, so
                // indexing by i stays valid during the loop.
                for (int i = 0; i < countingDown.Animations.Count; i++)
                {
                    animation = countingDown.Animations[i];

                    // The first time an animation appears, its object is built according to the
                    // kind of Id it has.
                    if (!this.countDownSprites.ContainsKey(animation))
                    {
                        switch (animation.Id)
                        {
                            case StringId.Countdown3:
                            case StringId.Countdown2:
                            case StringId.Countdown1:
                                var newSprite = UnityEngine.Object.Instantiate(this.CountdownBlockPrefab);
                                newSprite.transform.SetParent(this.transform, false);
                                newSprite.transform.localScale = new Vector3(animation.Scale, animation.Scale, 1);
                                newSprite.transform.eulerAngles = Vector3.zero;
                                var localPosition = this.CountdownBlockPrefab.transform.localPosition;
                                // Each number block's depth is the prefab's z multiplied by its
                                // position in the list plus one. For example, a prefab z of 2 at
                                // index 2 gives 6, so blocks do not share a depth.
                                localPosition.z *= i + 1;
                                newSprite.transform.localPosition = localPosition;
                                newSprite.GetComponent<CountdownSpriteLoader>().Setup(animation.Id);
                                countdownObject = new GameObjectPlus(newSprite);
                                break;
                            case StringId.SelectMode:
                                // SelectMode reuses the cached mode clone rather than
                                // instantiating anything.
                                countdownObject = new GameObjectPlus(this.cachedSprite);
                                this.cachedSprite.transform.localScale = new Vector3(animation.Scale, animation.Scale, 1);
                                break;
                            case StringId.ForcedVirusFlavor:
                            case StringId.Sliding:
                            case StringId.DiagonalSliding:
                            case StringId.Falling:
                            case StringId.RisingWater:
                            case StringId.Null:
                            case StringId.NoGravity:
                            case StringId.SearingHeat:
                            case StringId.Backwards:
                            case StringId.Cascading:
                            case StringId.FastPace:
                                // Modifier names use the modifier prefab, which starts fully
                                // transparent at the origin until keyframes set its opacity and
                                // position.
                                countdownObject = new GameObjectPlus(UnityEngine.Object.Instantiate(this.ModifierPrefab));
                                countdownObject.GameObject.transform.SetParent(this.transform, false);
                                countdownObject.GameObject.transform.localScale = new Vector3(animation.Scale, animation.Scale, 1);
                                countdownObject.GameObject.transform.eulerAngles = Vector3.zero;
                                countdownObject.GameObject.transform.localPosition = Vector3.zero;
                                countdownObject.GameObject.SetActive(true);
                                countdownObject.SetOpacity(0f);
                                countdownObject.GameObject.GetComponent<ModifierCountdownView>().SetModifier(animation.Id, animation);
                                break;
                            case StringId.DogWalk:
                            case StringId.DogPlayDead:
                            case StringId.DogFetch:
                            case StringId.DogSit:
                            case StringId.DogRolling:
                            case StringId.DogWhine:
                            case StringId.DogBark:
                            case StringId.DogChase:
                            case StringId.DogTreedRacoon:
                            case StringId.DogRunningInWheel:
                            case StringId.DogWildcard:
                            case StringId.DogFrozenFlame:
                            case StringId.DancingAvatar:
                                // The animation's Argument must hold a DancingAvatar; otherwise
                                // the cast throws.
                                Common.Models.DancingAvatars.DancingAvatar cutter = (Common.Models.DancingAvatars.DancingAvatar)animation.Argument;
                                var firstGroup = ViewFactory.Create<Common.Models.DancingAvatars.DancingAvatar, DancingAvatarView>(cutter, this.DancingAvatarPrefab, this.transform);
                                firstGroup.transform.SetParent(this.transform, false);
                                // Avatars are drawn at twice the animation's scale.
                                firstGroup.transform.localScale = new Vector3(2 * animation.Scale, 2 * animation.Scale, 1);
                                firstGroup.transform.eulerAngles = Vector3.zero;
                                // Parked far away at (1000, 1000) until the keyframe update later
                                // in this same iteration writes its x and y. Depth is -10 per list
                                // position, e.g. -20 at index 1.
                                Vector3 localpos = new Vector3(1000, 1000);
                                localpos.z = -10 * (i + 1);
                                firstGroup.transform.localPosition = localpos;
                                // Moves the avatar and all of its children to the "AboveBoards"
                                // sorting layer.
                                GameObjectPlus.SetSortLayerRecursively(firstGroup.gameObject, "AboveBoards", true);
                                firstGroup.SetActive(true);
                                countdownObject = new GameObjectPlus(firstGroup);
                                break;
                            default:
                                // Any other Id is treated as a challenge. It is built the same way
                                // as a modifier but set up with SetChallenge.
                                countdownObject = new GameObjectPlus(UnityEngine.Object.Instantiate(this.ModifierPrefab));
                                countdownObject.GameObject.transform.SetParent(this.transform, false);
                                countdownObject.GameObject.transform.localScale = new Vector3(animation.Scale, animation.Scale, 1);
                                countdownObject.GameObject.transform.eulerAngles = Vector3.zero;
                                countdownObject.GameObject.transform.localPosition = Vector3.zero;
                                countdownObject.GameObject.SetActive(true);
                                countdownObject.SetOpacity(0f);
                                countdownObject.GameObject.GetComponent<ModifierCountdownView>().SetChallenge(animation.Id, animation);
                                break;
                        }
                        // Stored so later frames reuse the object instead of creating another.
                        this.countDownSprites[animation] = countdownObject;
                    }
                    else
                    {
                        countdownObject = this.countDownSprites[animation];
                    }

                    // Update x/y/rotation for this frame
                    if (!animation.IsFinished())
                    {
                        KeyFrame currentFrame = animation.GetFrame();
                        KeyFrame nextFrame = animation.GetNextFrame();
                        float timeSinceStartFrame = animation.ElapsedTime - currentFrame.Time;
                        float timeSpanBetweenFrames = nextFrame.Time - currentFrame.Time;
                        // Fraction of the way from the current keyframe to the next. For example,
                        // frames at 1.0 s and 1.5 s with 1.2 s elapsed give (1.2 - 1.0) / 0.5 =
                        // 0.4. Mathf.Lerp clamps this to 0..1.
                        float pctBetweenFrames = timeSinceStartFrame / timeSpanBetweenFrames;

                        // Update position
                        float xVal = Mathf.Lerp(currentFrame.X, nextFrame.X, pctBetweenFrames);
                        float x = xVal;
                        float yVal = Mathf.Lerp(currentFrame.Y, nextFrame.Y, pctBetweenFrames);
                        float y = yVal;

                        Vector3 pos = countdownObject.GameObject.transform.localPosition;
                        // Keyframe coordinates are scaled by 0.6 and y is negated. A keyframe at
                        // (5, 2) lands at (3, -1.2).
                        pos.x = x * 0.6f;
                        pos.y = -y * 0.6f;
                        countdownObject.GameObject.transform.localPosition = pos;

                        // Update rotation
                        float rotation = Mathf.Lerp(currentFrame.Rotation, nextFrame.Rotation, pctBetweenFrames);
                        // Sets the world z rotation; x and y keep their current values.
                        Vector3 rotations = countdownObject.GameObject.transform.eulerAngles;
                        rotations.z = rotation;
                        countdownObject.GameObject.transform.eulerAngles = rotations;

                        // opacity
                        if (currentFrame.Opacity != nextFrame.Opacity)
                        {
                            float opacity = Mathf.Lerp(currentFrame.Opacity, nextFrame.Opacity, pctBetweenFrames);
                            countdownObject.SetOpacity(opacity);
                        }

                        // Check to see if we've passed the point in time where we need to play a sound
                        if (currentFrame.HasPlayedSoundEffect == false)
                        {
                            if (currentFrame.SoundEffect.HasValue)
                            {
                                currentFrame.HasPlayedSoundEffect = true;
                                countingDown.SoundPlayer.Play(currentFrame.SoundEffect.Value);
                            }
                        }

                        // Check to see if we are done with a resource, if so clean up memory.
                        if (currentFrame.FlushGarbage)
                        {
                            // Sweeps resources for the current game and unloads only if the sweep
                            // left something pending. Clearing the flag afterwards keeps this to
                            // once per keyframe.
                            ResourceLoader.Sweep(GameView.Game);
                            if (ResourceLoader.ResourcesPendingUnload > 0)
                            {
                                ResourceLoader.UnloadUnusedResources();
                            }

                            currentFrame.FlushGarbage = false;
                        }
                    }
                    else
                    {
                        // A finished animation's object is destroyed and its entry removed. The
                        // animation itself stays in the model's list, and the next frame finds no
                        // entry for it.
                        this.countDownSprites.Remove(animation);
                        UnityEngine.Object.Destroy(countdownObject.GameObject);
                    }
                }
            }
            else
            {
                // Outside a countdown, any leftover countdown objects are destroyed. Nulling the
                // cache makes the next countdown build a fresh mode clone.
                foreach (var sprite in this.countDownSprites)
                {
                    UnityEngine.Object.Destroy(sprite.Value.GameObject);
                }

                this.countDownSprites.Clear();

                this.cachedSprite = null;
            }

            // Reference comparison: a new MatchView is created only when the model switches to a
            // different match object.
            if (this.DataContext.Match != this.match)
            {
                this.match = this.DataContext.Match;

                if (this.match != null)
                {
                    var matchView = ViewFactory.Create<IMatch, MatchView>(this.DataContext.Match, this.MatchPrefab, this.transform);
                    // Quick hack
                    matchView.transform.localPosition = this.MatchPrefab.transform.localPosition;
                }
            }

            // Fireworks run only when the platform settings allow them.
            if (PlatformServicesView.Instance.GameServiceSettings.AllowFireworks)
            {
                // The coroutine zeroes both static counters before its first yield. StartCoroutine
                // runs it up to that point immediately, so the same batch does not start it again
                // next frame.
                if (Versus.FireworksToLaunch > 0 || Versus.WildcardFireworksToLaunch > 0)
                {
                    this.StartCoroutine(this.LaunchFireworks());
                }
            }

            {
                const float OriginalCameraSize = 5.39f;
                // The zoomed size is 5.39 - 1.5 = 3.89; a smaller orthographic size shows less of
                // the scene.
                const float ZoomedCameraSize = OriginalCameraSize - 1.5f; // lower numbers = more zoomed
                Vector3 OriginalPosition = new Vector3(0, 0, -100); // standard right now

                // If in portrait mode, the camera is NOT zoomed.
                if (this.DataContext.IsPaused == false)
                {
                    // A target is picked only in landscape layout and when none is held. It is the
                    // first simulation in list order whose final shot has fired.
                    if (this.simulationToZoomTo == null && this.DataContext.Match != null && LayoutManager.Instance.IsInPortraitMode() == false)
                    {
                        for (int i = 0; i < this.DataContext.Match.Simulations.Count; i++)
                        {
                            if (this.DataContext.Match.Simulations[i].FinalShotFired)
                            {
                                this.simulationToZoomTo = this.DataContext.Match.Simulations[i];
                                break;
                            }
                        }
                    }

                    if (this.simulationToZoomTo != null)
                    {
                        Vector3 ZoomTargetPosition = Vector3.zero;
                        if (this.DataContext.Match != null && this.DataContext.Match.Players.Count > 1)
                        {
                            // Offsets the camera by slot: 2 × (Slot - 1.5) gives -3, -1, 1 and 3
                            // for slots 0 to 3. Adding OriginalPosition yields (offset, 0, -100).
                            // With one player, the target stays at Vector3.zero.
                            float slotOffset = 2f * (this.simulationToZoomTo.Slot - 1.5f);
                            ZoomTargetPosition = new Vector3(OriginalPosition.x + slotOffset, 0f) + OriginalPosition;
                        }

                        // Zooms in while the target's final shot stays fired and zooms out once
                        // the flag clears.
                        if (this.simulationToZoomTo.FinalShotFired)
                        {
                            if (this.zoomTime < 1)
                            {
                                // 8 seconds to zoom fully in/out.
                                this.zoomTime = Mathf.Min(1, this.zoomTime + (Time.deltaTime * 0.125f));
                                float size = Mathf.Lerp(OriginalCameraSize, ZoomedCameraSize, this.zoomTime);
                                Vector3 position = Vector3.Lerp(OriginalPosition, ZoomTargetPosition, this.zoomTime);

                                Camera.main.orthographicSize = size;
                                Camera.main.transform.localPosition = position;
                            }
                        }
                        else
                        {
                            if (this.zoomTime > 0)
                            {
                                // Zooming out runs at 0.5 per second, so a full zoom-out takes 2
                                // seconds against 8 to zoom in.
                                this.zoomTime = Mathf.Max(0, this.zoomTime - (Time.deltaTime * 0.5f));
                                float size = Mathf.Lerp(OriginalCameraSize, ZoomedCameraSize, this.zoomTime);
                                Vector3 position = Vector3.Lerp(OriginalPosition, ZoomTargetPosition, this.zoomTime);

                                Camera.main.orthographicSize = size;
                                Camera.main.transform.localPosition = position;
                                // Once fully zoomed out, the target is released so a later final
                                // shot can be chosen again.
                                if (this.zoomTime <= 0)
                                {
                                    this.simulationToZoomTo = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        private IEnumerator LoadIconSprite(IconId modeIndex)
        {
            // Requests the icon with false first. If no asset came back and the clone still
            // exists, it retries with true.
            ResourceRequest resourceLoader = Icons.LocalizeAsync(modeIndex, false);
            yield return resourceLoader;
            if (resourceLoader.asset == null && this.cachedSprite != null)
            {
                resourceLoader = Icons.LocalizeAsync(modeIndex, true);
                yield return resourceLoader;
            }

            try
            {
                // The countdown may have ended and nulled the clone while the load was in
                // progress, so the clone and this view are checked before use.
                if (this.cachedSprite != null && this.cachedSprite.gameObject != null && this.gameObject != null)
                {
                    // The icon goes on the clone's first child's SpriteRenderer, and the clone
                    // that Update hid is shown again.
                    this.cachedSprite.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = (Sprite)resourceLoader.asset;
                    this.cachedSprite.SetActive(true);
                }
            }
            catch (Exception e)
            {
            }
        }

        private IEnumerator AnimateInModeType(Transform transform)
        {
            GameObjectPlus modeTypeObject = new GameObjectPlus(transform.gameObject);
            modeTypeObject.SetOpacity(0f);
            Vector3 position = transform.localPosition;
            Vector3 start = position + new Vector3(0f, 0.4f);

            float t = 0;
            while (t < 1)
            {
                modeTypeObject.SetOpacity(t);
                transform.localPosition = Vector3.Lerp(start, position, t);

                yield return null;
                t += Time.deltaTime * 2;
            }

            modeTypeObject.SetOpacity(1f);
            transform.localPosition = position;
        }

        private IEnumerator AnimateOutModeType(Transform transform)
        {
            GameObjectPlus modeTypeObject = new GameObjectPlus(transform.gameObject);
            modeTypeObject.SetOpacity(1f);

            float t = 0;
            while (t < 1)
            {
                modeTypeObject.SetOpacity(1 - t);
                yield return null;
                t += Time.deltaTime * 4;
            }

            modeTypeObject.SetOpacity(0f);
            transform.gameObject.SetActive(false);
        }

        protected override void OnInitialize()
        {
            // Cleared so the Update call below sees the model's match as new and creates its
            // MatchView.
            this.match = null;
            this.originalPosition = this.gameObject.transform.localPosition;

            this.secondGroupTransform = this.transform.FindChild("SecondGroup");
            // The "Mode" child serves only as a hidden template for the countdown's mode clone.
            this.modeNameView = this.transform.FindChild("Mode");
            this.modeNameView.gameObject.SetActive(false);

            // Runs one update immediately so the countdown objects and match view exist before the
            // first frame renders.
            this.Update();

            this.particles = this.GetComponent<ParticleContainerView>();
        }

        private IEnumerator LaunchFireworks()
        {
            int howMany = Versus.FireworksToLaunch;
            int howManyWildcards = Versus.WildcardFireworksToLaunch;
            Versus.FireworksToLaunch = 0;
            Versus.WildcardFireworksToLaunch = 0;

            yield return null;
        }
    }
}
