/*
 * Title-screen view that queues sprite loads before the base menu view initializes. It loads the
 * current overworld background into a scope tied to that background, and may load the first story
 * panel. It also copies the ad-disable setting into a static on the SelectMode model.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets.Ads;
using Bellalin.Unity.Assets.Backgrounds;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    public class TitleView : UnityMenuViewBase<Title>
    {
        /// <summary>
        /// Static flag set to true once OnInitialize has queued its loads; nothing shown here
        /// resets it.
        /// </summary>
        public static bool HasPreloaded = false;

        public TitleView()
            : base()
        { }

        protected override void OnInitialize()
        {
            BackgroundType backgroundType = this.DataContext.CurrentOverworldBackground;

            // Set up overworld backgrounds.
            string selectedSpriteName = BackgroundView.ToSpriteName(backgroundType);
            // The resource path is "<folder>/<sprite name>", with both parts derived from the
            // current background type.
            string path = string.Format("{0}/{1}", BackgroundView.ToFolderName(backgroundType), selectedSpriteName);
            
            ResourceLoader.LoadResource<Sprite>(selectedSpriteName, path, new SelectedWorldResourceScope(this.DataContext.CurrentOverworldBackground), true);
            
            UnloadWhenDoneWithFirstPanel resourceUnloader = new UnloadWhenDoneWithFirstPanel();

            // Background
            if (resourceUnloader.ShouldUnloadAsset(GameView.Game) == false)
            {
                ResourceLoader.LoadResource<Sprite>("story_1.1.1", "QueenOfTheNile/story_1.1.1", resourceUnloader, true);
            }

            TitleView.HasPreloaded = true;

            // Copies the ad manager's answer into a static that the SelectMode model reads.
            Common.Models.Games.States.SelectMode.HasDisabledAds = UnityAdManager.Instance.HasDisabledAds();

            // The base initialization runs last, after the loads above are queued.
            base.OnInitialize();
        }
    }
}
