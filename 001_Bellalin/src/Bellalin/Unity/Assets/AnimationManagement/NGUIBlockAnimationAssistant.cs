/*
 * Animates a block on a UI Image with the same timing and set selection as
 * BlockAnimationAssistant: ten frames per second of scaled game time, idle or alternate sets,
 * fixed fail and dead sprites, and overrides that apply on the next update. Reset also sizes the
 * Image's RectTransform to 50 by 50. Unlike the SpriteRenderer version, finishing a cycle leaves
 * an animation override in place, and there is no IsPlaying query.
 */
using UnityEngine;
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Utilities;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.AnimationManagement
{
    public class NGUIBlockAnimationAssistant
    {
        private const float InverseFramesPerSecond = 1f / 10f;
        /// <summary>
        /// 0 means the idle set and 1 to 3 mean the alternates; this is used only when
        /// animationOverride is -1.
        /// </summary>
        private int currentAnimationSetIndex;
        private float nextAnimationFrameSwitchTime;
        private float elapsedTime;
        private int currentFrame;
        /// <summary>
        /// Elapsed time after which a completed cycle may switch to a random alternate set.
        /// </summary>
        private float nextAnimationSetSwitchTime;
        /// <summary>
        /// -1 means no override. Any other value stays in force until SetAnimationOverride changes
        /// it, since cycle ends do not reset it here.
        /// </summary>
        private int animationOverride;
        /// <summary>
        /// -1 lets frames advance; any other value pins the frame.
        /// </summary>
        private int frameOverride;
        /// <summary>
        /// -1 matches no view ID, which forces a redraw on the first update.
        /// </summary>
        private int previousAnimationViewID;
        /// <summary>
        /// Starting at -1 makes the first update write the alpha.
        /// </summary>
        private float previousTransparency;
        
        public NGUIBlockAnimationAssistant (
            BlockState blockState, 
            float transparency, 
            Image spriteRenderer,
            BlockAnimationView blockAnimationView, bool shouldAnimate)
        {
            this.Reset(blockState, transparency, spriteRenderer, blockAnimationView, shouldAnimate);
        }
        
        public bool IsEnabled { get; set; }
        
        public void Reset(
            BlockState blockState, 
            float transparency, 
            Image spriteRenderer,
            BlockAnimationView blockAnimationView, bool shouldAnimate)
        {
            this.IsEnabled = shouldAnimate;
            this.currentAnimationSetIndex = 0;
            this.nextAnimationFrameSwitchTime = 0f;
            this.elapsedTime = 0f;
            this.animationOverride = -1;
            this.frameOverride = -1;
            this.previousAnimationViewID = -1;
            // Starts at a random frame index below the length of the currently selected array.
            this.currentFrame = RandomHelper.SharedRandom.Next(this.GetTextureArray(blockAnimationView).Length);
            // Passes 0 as the lower bound when Min is below 10000, otherwise Min; for example, Min
            // 3 and Max 6 pass (0, 6). Later intervals use Min to Max as given.
            this.nextAnimationSetSwitchTime = RandomHelper.RandomBetween(blockAnimationView.MinSecondsBetweenAnimationStates < 10000f ? 0f : blockAnimationView.MinSecondsBetweenAnimationStates, blockAnimationView.MaxSecondsBetweenAnimationStates);
            this.previousTransparency = -1f;
            // One update at speed 1 from time 0 advances at least one frame and assigns the sprite
            // and alpha immediately.
            this.UpdateAnimation(1, blockState, transparency, spriteRenderer, blockAnimationView);

            RectTransform rt = spriteRenderer.GetComponent<RectTransform>();
            // Runs after the first sprite is set and resets the rect size on every Reset.
            rt.sizeDelta = new UnityEngine.Vector2(50, 50);
        }

        public void UpdateAnimation(
            int gameSpeed,
            BlockState blockState, 
            float transparency, 
            Image spriteRenderer, 
            BlockAnimationView blockAnimationView)
        {
            if (this.IsEnabled)
            {
                // Time accumulates only while enabled; a disabled block moves a frame only when an
                // override pulls the switch time back to the current time.
                float deltaTime = Time.deltaTime;
                this.elapsedTime += deltaTime * gameSpeed;
            }

            if (blockState != BlockState.Alive)
            {
                if (blockState == BlockState.HasFailed)
                {
                    spriteRenderer.sprite = blockAnimationView.FailTexture;
                }
                else
                {
                    spriteRenderer.sprite = blockAnimationView.DeadTexture;
                }
            }
            else if (blockState == BlockState.Alive)
            {
                bool mustUpdateSprete = false;

                // Processes each elapsed 0.1 s step; for example, 0.32 s from a switch time of 0
                // advances four frames, unless a wrap breaks out earlier.
                while (this.elapsedTime >= this.nextAnimationFrameSwitchTime)
                {
                    this.nextAnimationFrameSwitchTime += InverseFramesPerSecond;

                    // A pinned frame is applied once, and no redraw is requested while the frame
                    // already equals it.
                    if (this.frameOverride == -1)
                    {
                        this.currentFrame++;
                        mustUpdateSprete = true;
                    }
                    else if (this.frameOverride != this.currentFrame)
                    {
                        this.currentFrame = frameOverride;
                        mustUpdateSprete = true;
                    }
                    
                    // Passing the end restarts at frame 0 and ends the loop, limiting each update
                    // to a single wrap.
                    if (currentFrame >= this.GetTextureArray(blockAnimationView).Length)
                    {
                        this.currentFrame = 0;

                        // Should we switch to an idle secondary animation?
                        if (blockAnimationView.NumberOfAlternatives != 0 && this.elapsedTime >= this.nextAnimationSetSwitchTime)
                        {
                            // Adding 1 keeps the pick off 0, the idle set, and the next switch
                            // time moves out by another random interval.
                            this.currentAnimationSetIndex = RandomHelper.SharedRandom.Next(blockAnimationView.NumberOfAlternatives) + 1;
                            this.nextAnimationSetSwitchTime += RandomHelper.RandomBetween(blockAnimationView.MinSecondsBetweenAnimationStates, blockAnimationView.MaxSecondsBetweenAnimationStates);
                        }
                        else
                        {
                            // Only the set index returns to idle; animationOverride is left as it
                            // is.
                            this.currentAnimationSetIndex = 0;
                        }

                        break;
                    }
                }

                // A different view instance forces a redraw even without a frame change.
                if (this.previousAnimationViewID != blockAnimationView.GetID())
                {
                    this.previousAnimationViewID = blockAnimationView.GetID();
                    mustUpdateSprete = true;
                }

                if (mustUpdateSprete)
                {
                    var textureArray = this.GetTextureArray(blockAnimationView);
                    // Skips drawing for an empty array. The modulo covers a frame index beyond a
                    // shorter array; for example, frame 5 in a 4-sprite array shows sprite 1.
                    if (textureArray.Length > 0)
                    {
                        // Get the frame
                        var frame = currentFrame % textureArray.Length;
                        spriteRenderer.sprite = textureArray[frame];
                    }
                }
                
            }

            // Rewrites only alpha, keeping the Image's RGB, and only when the value changed.
            if (transparency != this.previousTransparency)
            {
                spriteRenderer.color = new Color(
                    spriteRenderer.color.r,
                    spriteRenderer.color.g,
                    spriteRenderer.color.b,
                    transparency
                );
                this.previousTransparency = transparency;
            }
        }

        public void SetAnimationOverride(int value)
        {
            // A new value resets the switch time to the current elapsed time so the next update
            // applies it; the same value is ignored.
            if (this.animationOverride != value)
            {
                this.animationOverride = value;
                
                this.nextAnimationFrameSwitchTime = this.elapsedTime;
            }
        }

        public void SetFrameOverride(int value)
        {
            // Works like SetAnimationOverride for the pinned frame.
            if (this.frameOverride != value)
            {
                this.frameOverride = value;

                this.nextAnimationFrameSwitchTime = this.elapsedTime;
            }
        }

        /// <summary>
        /// With no override and every alternate array empty, idle is used. Otherwise the override,
        /// or the set index when there is no override, chooses: 1 to 3 give the alternates, and any
        /// other value gives idle.
        /// </summary>
        private Sprite[] GetTextureArray(BlockAnimationView blockAnimationView)
        {
            if (this.animationOverride == -1
                && blockAnimationView.Alt1Textures.Length == 0
                && blockAnimationView.Alt2Textures.Length == 0
                && blockAnimationView.Alt3Textures.Length == 0)
            {
                return blockAnimationView.IdleTextures;
            }
            
            switch (this.animationOverride == -1 ? this.currentAnimationSetIndex : this.animationOverride)
            {
                case 1:
                    return blockAnimationView.Alt1Textures;
                case 2:
                    return blockAnimationView.Alt2Textures;
                case 3:
                    return blockAnimationView.Alt3Textures;
                default:
                    return blockAnimationView.IdleTextures;
            }
        }
    }
}
