using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Unity.Assets.AnimationManagement;
using Bellalin.Unity.Assets.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets.BoardPieces
{
    /// <summary>
    /// Draws one block: its sprite is animated from the animation view of the block's colour, and
    /// it sits at the block's board position, one cell being CellSize (board Y grows downwards). A hidden block is drawn
    /// transparent.
    /// </summary>
    public class BlockView : ViewBase<IBlock>
    {
        /// <summary>
        /// The size of one board cell in world units.
        /// </summary>
        public const float CellSize = 0.6f;

        /// <summary>
        /// The scene's animation views by block type, found once by CacheAnimationViews.
        /// </summary>
        private static readonly Dictionary<BlockType, BlockAnimationView> animationViews = new Dictionary<BlockType, BlockAnimationView>();

        private SpriteRenderer spriteRenderer;
        private BlockAnimationAssistant animationAssistant;
        private BlockAnimationView animationView;

        /// <summary>
        /// Finds every block animation view in the scene and files it under the block type its
        /// Color names (e.g. "Red", "Wildcard"); views naming no block type are skipped.
        /// </summary>
        public static void CacheAnimationViews()
        {
            animationViews.Clear();
            foreach (BlockAnimationView view in UnityEngine.Object.FindObjectsOfType<BlockAnimationView>())
            {
                BlockType blockType;
                if (!string.IsNullOrEmpty(view.Color) && Enum.TryParse(view.Color, true, out blockType))
                {
                    animationViews[blockType] = view;
                }
            }
        }

        /// <summary>
        /// The animation view for a block type, or null when the scene has none.
        /// </summary>
        public static BlockAnimationView GetAnimationView(BlockType blockType)
        {
            BlockAnimationView view;
            return animationViews.TryGetValue(blockType, out view) ? view : null;
        }

        protected override void OnInitialize()
        {
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            if (this.spriteRenderer == null)
            {
                this.spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            }
            this.animationView = GetAnimationView(this.DataContext.BlockType);
            this.animationAssistant = null;
            if (this.animationView != null)
            {
                this.animationAssistant = new BlockAnimationAssistant(this.DataContext.BlockState, this.Transparency, this.spriteRenderer, this.animationView, this.ShouldAnimate);
            }
            this.UpdatePosition();
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            // A block can change type (e.g. a wildcard settling), which changes its sprites.
            BlockAnimationView view = GetAnimationView(this.DataContext.BlockType);
            if (view != null && this.animationAssistant == null)
            {
                this.animationAssistant = new BlockAnimationAssistant(this.DataContext.BlockState, this.Transparency, this.spriteRenderer, view, this.ShouldAnimate);
            }
            this.animationView = view;
            if (this.animationAssistant != null && this.animationView != null)
            {
                this.animationAssistant.IsEnabled = this.ShouldAnimate;
                this.animationAssistant.UpdateAnimation(GameView.IsPaused ? 0 : 1, this.DataContext.BlockState, this.Transparency, this.spriteRenderer, this.animationView);
            }

            this.UpdatePosition();
        }

        private float Transparency
        {
            get { return this.DataContext.IsHidden ? 0f : 1f; }
        }

        private bool ShouldAnimate
        {
            get
            {
                var profile = Bellalin.Common.Models.Players.Profiles.PlayerProfileManager.Instance != null
                    ? Bellalin.Common.Models.Players.Profiles.PlayerProfileManager.Instance.PrimaryProfile
                    : null;
                return profile == null || profile.ShouldAnimateBlocks;
            }
        }

        private void UpdatePosition()
        {
            this.transform.localPosition = new Vector3(this.DataContext.X * CellSize, -(this.DataContext.Y + this.DataContext.YOffset) * CellSize, this.transform.localPosition.z);
            this.transform.localEulerAngles = new Vector3(0f, this.DataContext.YRotation, 0f);
        }
    }
}
