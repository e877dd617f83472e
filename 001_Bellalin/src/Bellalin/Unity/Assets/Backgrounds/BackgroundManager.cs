using Bellalin.Common.Models.Games;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Bellalin.Unity.Assets.Backgrounds
{
    /// <summary>
    /// Looks after the backgrounds' memory and the camera's screen overlay. When the game moves to
    /// another background, assets that are no longer needed are swept; the overlay is kept off
    /// unless something (e.g. a caption's flash) takes it over with OverrideScreenOverlay.
    /// </summary>
    public class BackgroundManager : MonoBehaviour
    {
        /// <summary>
        /// While set, the screen overlay is left to whoever set it.
        /// </summary>
        public static bool OverrideScreenOverlay { get; set; }

        private Game game;
        private BackgroundType background;

        public void Initialize(Game game)
        {
            this.game = game;
            this.background = game.CurrentBackground;
        }

        public void Update()
        {
            if (this.game == null)
            {
                return;
            }

            if (this.game.CurrentBackground != this.background)
            {
                this.background = this.game.CurrentBackground;
                ResourceLoader.Sweep(this.game);
            }

            if (!OverrideScreenOverlay && Camera.main != null)
            {
                var screenOverlay = Camera.main.GetComponent<ScreenOverlay>();
                if (screenOverlay != null && screenOverlay.enabled)
                {
                    screenOverlay.enabled = false;
                }
            }
        }
    }
}
