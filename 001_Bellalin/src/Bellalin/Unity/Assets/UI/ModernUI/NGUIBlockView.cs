using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Unity.Assets.AnimationManagement;
using Bellalin.Unity.Assets.BoardPieces;
using Bellalin.Unity.Assets.Games;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    /// <summary>
    /// An animated block drawn by the UI Image on the same object (e.g. a menu cursor): it plays
    /// the idle animation of the block type's animation view, as a live block would.
    /// </summary>
    public class NGUIBlockView : MonoBehaviour
    {
        /// <summary>
        /// The block type whose animation is shown
        /// </summary>
        public BlockType BlockType;

        private Image image;
        private NGUIBlockAnimationAssistant animationAssistant;
        private BlockAnimationView animationView;

        public void Update()
        {
            if (this.image == null)
            {
                this.image = this.GetComponent<Image>();
                if (this.image == null)
                {
                    return;
                }
            }

            BlockAnimationView view = BlockView.GetAnimationView(this.BlockType);
            if (view == null)
            {
                return;
            }

            // The transparency follows the Image's own alpha, which the owner fades.
            float transparency = this.image.color.a;
            if (this.animationAssistant == null || view != this.animationView)
            {
                this.animationView = view;
                this.animationAssistant = new NGUIBlockAnimationAssistant(BlockState.Alive, transparency, this.image, view, true);
            }
            else
            {
                this.animationAssistant.UpdateAnimation(GameView.IsPaused ? 0 : 1, BlockState.Alive, transparency, this.image, view);
            }
        }
    }
}
