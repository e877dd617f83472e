/*
 * Drives the on-screen overworld avatar from an OverworldAvatar model, polling the model every
 * frame rather than reacting to events. Update reapplies the model's offsets, watches for state
 * changes to start the level-move or avatar-swap coroutines, calls UpdateTexture and retints the
 * sprites. UpdateTexture builds the child sprite planes lazily on first use, swaps the base sprite
 * when the avatar type changes, and advances the shooting animation, writing its state back to the
 * model. The cached fields (position, offsets, state, colour, shown type) hold the last applied
 * values so each step runs only when the model differs from them.
 */
using System.Collections;
using UnityEngine;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Unity.Assets.AnimationManagement;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// Parts of the avatar live on separate child GameObjects so hands, feet and the shooting frame
    /// can be animated independently of the base body sprite.
    /// </summary>
    public class AvatarView : ViewBase<OverworldAvatar>
    {
        private CharacterAnimationView characterAnimationManager;
        private CharacterAnimationAssistant animationAssistant;

        private GameObject baseCharacterPlane;
        private GameObject shootingAnimationPlane;

        private GameObject rightFootPlane;
        private GameObject leftFootPlane;

        private GameObject rightHandPlane;
        private GameObject leftHandPlane;

        /// <summary>
        /// Base Unity-space position of the avatar, before the model's X/Y offsets are added in
        /// Update.
        /// </summary>
        private Vector3 position = new Vector3();
        /// <summary>
        /// Last model state seen by Update; comparing by reference against the model's current
        /// state is what triggers the per-state handling exactly on change.
        /// </summary>
        private IOverworldState currentState = null;

        /// <summary>
        /// Cached offsets; Update moves the avatar only when one of the model's three offsets
        /// differs from these.
        /// </summary>
        private float avatarXOffset = 0;
        private float avatarYOffset = 0;
        private float avatarZOffset;

        /// <summary>
        /// Tint last applied to the part sprites, so they are recoloured only when AvatarColor
        /// changes.
        /// </summary>
        private Color avatarColor;

        private SpriteRenderer baseCharacterSprite;
        private SpriteRenderer shootingAnimationSprite;
        private SpriteRenderer rightHandSprite;
        private SpriteRenderer leftHandSprite;
        private SpriteRenderer rightFootSprite;
        private SpriteRenderer leftFootSprite;

        private GameObject shadowPlane;
        private SpriteRenderer shadowSprite;
        /// <summary>
        /// Avatar type the base sprite currently shows; null means none, which forces the next
        /// UpdateTexture with a type to reassign the sprite and reactivate the parts.
        /// </summary>
        private AvatarType? shownAvatarType;

        /// <summary>
        /// White (untinted) when the model is the player or is unlocked, otherwise black, so a
        /// locked non-player avatar shows as a silhouette.
        /// </summary>
        private Color AvatarColor
        {
            get
            {
                var model = DataContext;

                return model.IsPlayer || model.IsUnlocked ? Color.white : Color.black;
            }
        }
        /// <summary>
        /// Unity calls this every frame; with no model bound it does nothing.
        /// </summary>
        public void Update()
        {
            var model = DataContext;

            if (model == null)
            {
                return;
            }

            if (this.avatarXOffset != model.AvatarXOffset || 
                this.avatarYOffset != model.AvatarYOffset || 
                this.avatarZOffset !=  model.AvatarZOffset)
            {
                this.avatarXOffset = model.AvatarXOffset;
                this.avatarYOffset = model.AvatarYOffset;
                this.avatarZOffset = model.AvatarZOffset;
                // The offsets are added to the stored base position, not to the current transform,
                // so repeated offset changes do not accumulate. SetPosition then replaces z with
                // avatarZOffset.
                var newPosition = this.position;
                newPosition.x += this.avatarXOffset;
                newPosition.y += this.avatarYOffset;
                newPosition.z += this.avatarZOffset;
                
                this.SetPosition(newPosition);
            }

            if (this.currentState != model.CurrentState)
            {
                var old = currentState;
                this.currentState = model.CurrentState;
                // A level change animates via the MoveToPosition coroutine, which runs until the
                // state reports IsComplete.
                if (this.currentState != null && this.currentState.Id == OverworldState.ChangingLevel)
                {
                    ChangingLevel changeLevel = model.CurrentState as ChangingLevel;
                    
                    StartCoroutine(this.MoveToPosition(changeLevel));
                }
                else if (this.currentState != null && this.currentState.Id == OverworldState.Idle)
                {
                    //do nothing
                }
                else if (this.currentState != null && this.currentState.Id == OverworldState.ChangingAvatar)
                {
                    // The avatar swap runs as a short coroutine that marks the ChangingAvatar
                    // state complete when done.
                    StartCoroutine(this.UpdateAvatar(model.CurrentState as ChangingAvatar));
                }
                else if (this.currentState != null && this.currentState.Id == OverworldState.MovingAround)
                {
                    // While moving around, the avatar jumps straight to the model position; the
                    // stored base position is left as it was.
                    this.SetPosition((Vector3)ToUnityPosition(model.AvatarPosition));
                }
                else if (this.currentState == null && old != null && old.Id == OverworldState.ChangingAvatar)
                {
                    this.position = (Vector3)ToUnityPosition(model.AvatarPosition);
                    this.SetPosition(this.position);
                }
            }

            // Runs every frame, which also keeps the shooting animation advancing.
            UpdateTexture();

            // AvatarColor is recomputed from the model each frame; sprites are only written when
            // the result differs from the cached tint. Null checks cover frames before
            // UpdateTexture has built the planes.
            if (this.avatarColor != this.AvatarColor)
            {
                this.avatarColor = this.AvatarColor;

                if(this.baseCharacterSprite != null)
                {
                    this.baseCharacterSprite.color = this.avatarColor;
                }

                if(this.shootingAnimationSprite != null)
                {
                    this.shootingAnimationSprite.color = this.avatarColor;
                }

                if (this.leftHandSprite != null)
                {
                    this.leftHandSprite.color = this.avatarColor;
                }

                if (this.rightHandSprite != null)
                {
                    this.rightHandSprite.color = this.avatarColor;
                }

                if (this.leftFootSprite != null)
                {
                    this.leftFootSprite.color = this.avatarColor;
                }

                if (this.rightFootSprite != null)
                {
                    this.rightFootSprite.color = this.avatarColor;
                }
            }
        }

        /// <summary>
        /// Without a model or an avatar type it returns early, so nothing is built or animated
        /// until the model has a type; hiding a removed type is done by UpdateAvatar instead.
        /// </summary>
        private void UpdateTexture()
        {
            var model = DataContext;

            if(model == null)
            {
                return;
            }

            if (false == model.AvatarType.HasValue)
            {
                return;
            }

            var needsLayerUpdate = false;

            if (animationAssistant == null)
            {
                // The animation view is looked up by GameObject name in the scene; the sprite
                // assets for every part come from it.
                this.characterAnimationManager = GameObject.Find("CharacterAnimationManager").GetComponent<CharacterAnimationView>();
                this.animationAssistant = new CharacterAnimationAssistant();

                // add baseFrame plane
                var basePlane = new GameObject("BaseCharacterPlane");
                basePlane.transform.SetParent(this.transform, false);
                basePlane.transform.localScale = Vector3.one;
                // Each part gets its own local z (base -2, shooting -3, hands -2.04, feet -2.03,
                // shadow 0.01), which sets their depth relative to one another under the avatar.
                basePlane.transform.localPosition = new Vector3(0, 0, -2);

                this.baseCharacterSprite = basePlane.AddComponent<SpriteRenderer>();
                var baseFrames = characterAnimationManager.CharacterBaseFrames;
                // The enum value is used directly as an index, so CharacterBaseFrames must have an
                // entry for every AvatarType value.
                this.baseCharacterSprite.sprite = baseFrames[(int)model.AvatarType.Value];
                this.baseCharacterSprite.color = this.AvatarColor;

                basePlane.SetActive(true);
                this.baseCharacterPlane = basePlane;

                needsLayerUpdate = true;
            }

            // The shooting plane starts hidden; the animation assistant is handed it each frame
            // and handles it from then on.
            if (this.shootingAnimationPlane == null)
            {
                var plane = new GameObject("ShootingAnimationPlane");
                plane.transform.SetParent(this.transform, false);
                plane.transform.localScale = Vector3.one;
                plane.transform.localPosition = new Vector3(0, 0, -3);

                this.shootingAnimationSprite = plane.AddComponent<SpriteRenderer>();
                this.shootingAnimationSprite.color = this.AvatarColor;

                plane.SetActive(false);
                this.shootingAnimationPlane = plane;

                // Add all other parts

                this.rightHandPlane = new GameObject("RightHandPlane");
                this.rightHandPlane.transform.SetParent(this.transform, false);
                this.rightHandPlane.transform.localScale = Vector3.one;
                this.rightHandPlane.transform.localPosition = new Vector3(-0.215f, -0.215f, -2.04f);

                this.rightHandSprite = this.rightHandPlane.AddComponent<SpriteRenderer>();
                this.rightHandSprite.sprite = characterAnimationManager.RightHandSprite;
                this.rightHandSprite.color = this.AvatarColor;

                this.rightHandPlane.SetActive(true);

                this.leftHandPlane = new GameObject("LeftHandPlane");
                this.leftHandPlane.transform.SetParent(this.transform, false);
                this.leftHandPlane.transform.localScale = Vector3.one;
                this.leftHandPlane.transform.localPosition = new Vector3(0.215f, -0.201f, -2.04f);

                this.leftHandSprite = this.leftHandPlane.AddComponent<SpriteRenderer>();
                this.leftHandSprite.sprite = characterAnimationManager.LeftHandSprite;
                this.leftHandSprite.color = this.AvatarColor;

                this.leftHandPlane.SetActive(true);

                this.rightFootPlane = new GameObject("RightFootPlane");
                this.rightFootPlane.transform.SetParent(this.transform, false);
                this.rightFootPlane.transform.localScale = Vector3.one;
                this.rightFootPlane.transform.localPosition = new Vector3(-0.096f, -0.264f, -2.03f);

                this.rightFootSprite = this.rightFootPlane.AddComponent<SpriteRenderer>();
                this.rightFootSprite.sprite = characterAnimationManager.RightFootSprite;
                this.rightFootSprite.color = this.AvatarColor;

                // The feet are hidden only for LichKing; every other type shows them.
                this.rightFootPlane.SetActive(model.AvatarType != AvatarType.LichKing || null == model.AvatarType);
                
                this.leftFootPlane = new GameObject("LeftFootPlane");
                this.leftFootPlane.transform.SetParent(this.transform, false);
                this.leftFootPlane.transform.localScale = Vector3.one;
                this.leftFootPlane.transform.localPosition = new Vector3(0.096f, -0.264f, -2.03f);

                this.leftFootSprite = this.leftFootPlane.AddComponent<SpriteRenderer>();
                this.leftFootSprite.sprite = characterAnimationManager.LeftFootSprite;
                this.leftFootSprite.color = this.AvatarColor;

                this.leftFootPlane.SetActive(model.AvatarType != AvatarType.LichKing || null == model.AvatarType);

                this.shadowPlane = new GameObject("ShadowPlane");
                this.shadowPlane.transform.SetParent(this.transform, false);
                this.shadowPlane.transform.localScale = new Vector3(0.25f, 0.25f, 1);
                this.shadowPlane.transform.localPosition = new Vector3(0, -0.3f, 0.01f);

                this.shadowSprite = this.shadowPlane.AddComponent<SpriteRenderer>();
                this.shadowSprite.sprite = characterAnimationManager.ShadowSprite;
                this.shadowSprite.color = Color.white;

                // Positions the avatar once its parts exist, using the model position as the new
                // base.
                this.position = (Vector3)ToUnityPosition(model.AvatarPosition);
                this.SetPosition(this.position);

                needsLayerUpdate = true;
            }

            // Also runs right after the first build, because shownAvatarType starts as null.
            // Swapping type reactivates the parts that UpdateAvatar may have hidden and hides the
            // feet again for LichKing.
            if (this.shownAvatarType != model.AvatarType)
            {
                this.shownAvatarType = model.AvatarType;
                this.baseCharacterSprite.sprite = characterAnimationManager.CharacterBaseFrames[(int)model.AvatarType.Value];
                this.baseCharacterPlane.SetActive(true);
                this.rightHandPlane.SetActive(true);
                this.leftHandPlane.SetActive(true);
                this.rightFootPlane.SetActive(model.AvatarType != AvatarType.LichKing);
                this.leftFootPlane.SetActive(model.AvatarType != AvatarType.LichKing);
            }

            // Newly created child objects are moved to the Overworld layer together with the
            // avatar, so this is only needed after something was built.
            if (needsLayerUpdate)
            {
                GameObjectPlus.SetLayerRecursively(this.gameObject, "Overworld");
            }

            if (model.AvatarType != null)
            {
                // Update shooting animation
                CharacterAnimationState animationState = model.AnimationState;

                // The animation state is passed by ref and written back to the model, so the model
                // carries the animation's progress from one frame to the next.
                this.animationAssistant.UpdateAnimation(
                    1,
                    model.AvatarType.Value,
                    this.shootingAnimationPlane,
                    this.rightFootPlane,
                    this.leftFootPlane,
                    this.rightHandPlane,
                    this.leftHandPlane,
                    ref animationState,
                    characterAnimationManager);

                model.AnimationState = animationState;
            }
        }

        /// <summary>
        /// Only builds the parts when the model already has a type; the colour is cached here so
        /// the first Update does not retint sprites that were just created with that colour.
        /// </summary>
        protected override void OnInitialize()
        {
            var model = DataContext;

            if (model.AvatarType.HasValue)
            {
                this.UpdateTexture();

                this.avatarColor = AvatarColor;

                this.position = (Vector3)ToUnityPosition(model.AvatarPosition);
                this.SetPosition(this.position);
            }
        }

        /// <summary>
        /// Converts a model position into a unity position.
        /// </summary>
        /// <param name="modelPosition">The model position.</param>
        /// <returns>
        /// A <see cref="Vector2"/> that represents the 
        /// <paramref name="modelPosition"/> in unity space.
        /// </returns>
        private static Vector2 ToUnityPosition(Common.Models.Utilities.Vector2 modelPosition)
        {
            // Model Y grows the other way from Unity Y, so it is negated, e.g. model (3, 4)
            // becomes Unity (3, -4).
            return new Vector2(modelPosition.X, -modelPosition.Y);
        }

        /// <summary>
        /// Runs for about 0.2 seconds of frames; changes are applied only past the 0.1 second mark,
        /// and IsComplete is set after the loop so the state ends after the full span.
        /// </summary>
        private IEnumerator UpdateAvatar(ChangingAvatar changeAvatar)
        {
            var executed = false;
            
            for (float t = 0; t < 0.2f; t += Time.deltaTime)
            {
                if (!executed && t > 0.1f)
                {
                    // With a type the parts are built or refreshed through UpdateTexture; without
                    // one, shownAvatarType is cleared so a later type is re-applied, and every
                    // part plane is hidden.
                    if (this.DataContext.AvatarType.HasValue)
                    {
                        this.UpdateTexture();
                    }
                    else
                    {
                        this.shownAvatarType = null;
                        if (this.shootingAnimationPlane != null)
                        {
                            this.shootingAnimationPlane.SetActive(false);
                            this.leftFootPlane.SetActive(false);
                            this.rightFootPlane.SetActive(false);
                            this.leftHandPlane.SetActive(false);
                            this.rightHandPlane.SetActive(false);
                        }

                        if (this.baseCharacterPlane != null)
                        {
                            this.baseCharacterPlane.SetActive(false);
                        }
                    }
                }

                yield return null;
            }
            changeAvatar.IsComplete = true;
        }

        /// <summary>
        /// Moves the player toward the next position.
        /// </summary>
        /// <returns>An enumerator that iterates through the movement.</returns>
        private IEnumerator MoveToPosition(IOverworldState changeLevel)
        {
            // Each pass re-reads the model position, so if Refresh on the state moves the target,
            // the avatar keeps travelling until the state reports completion.
            while (!changeLevel.IsComplete)
            {
                Vector2 target = ToUnityPosition(this.DataContext.AvatarPosition);
                Vector2 position = (Vector2)this.transform.localPosition;
                Vector2 delta = target - position;

                var duration = 2f;

                // Long moves take 2 seconds; moves of at most 2 units during a level change take
                // MovementSpeedIncrease × 0.1 seconds, e.g. an increase of 3 gives 0.3 seconds.
                if (delta.magnitude <= 2 && changeLevel.Id == OverworldState.ChangingLevel)
                {
                    var movementTime = 0.1f;
                    duration = this.DataContext.MovementSpeedIncrease * movementTime;
                }                

                var particleTimer = 0f;

                for (float t = 0; t < duration; t += Time.deltaTime)
                {
                    // Linear interpolation: p runs from 0 towards 1, e.g. at t = 0.15 of 0.3 the
                    // avatar is halfway along delta.
                    var p = t / duration;

                    particleTimer += Time.deltaTime;

                    // An after-image particle is added once more than 0.01 seconds of frame time
                    // has built up since the last one, and never while the state reports Idle.
                    if (particleTimer > 0.01f && changeLevel.Id != OverworldState.Idle)
                    {
                        // The Unity-space point is scaled by 1/0.6 and its y negated back before
                        // being handed to the particle system, with a -0.5 shift on x and y.
                        var particlePosition = (position + delta * p) / 0.6f;
                        this.DataContext.Particles.AddAfterImageParticle((int)DataContext.AvatarType.GetValueOrDefault(), particlePosition.x - 0.5f, -particlePosition.y - 0.5f, -4f, 0, 0.333f);
                        particleTimer = 0;
                    }
                    
                    this.position = target;
                    this.SetPosition(position + delta * p);
                    
                    yield return null;
                }
                
                this.position = target;

                // Snaps exactly onto the target after the timed loop, then lets the state refresh
                // before the completion check.
                this.SetPosition(target);
                changeLevel.Refresh();
            }
        }

        public void Refresh()
        {}

        /// <summary>
        /// Sets the current the position of the avatar.
        /// </summary>
        /// <param name="position">The new position of the avatar.</param>
        private void SetPosition(Vector3 position)
        {
            position.z = avatarZOffset;

            this.transform.localPosition = position;
        }
    }
}
