/*
 * Resource scope that keeps assets until the primary profile's selected world is above 0 or
 * SelectedLevelResourceScope has set its story_2 flag. A running transition, a null game, profile
 * manager or profile all keep them loaded.
 */
using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets {
    public class UnloadWhenDoneWithFirstPanel : ResourceScope {
        public UnloadWhenDoneWithFirstPanel() {}

        public override bool ShouldUnloadAsset(Game game) {
            if(game != null && game.ActiveTransitionCount > 0) {
                return false;
            }
            if(game == null || game.ProfileManager == null ||
               game.ProfileManager.PrimaryProfile == null) {
                return false;
            }
            if(game.ProfileManager.PrimaryProfile.SelectedWorld > 0 ||
               SelectedLevelResourceScope.UnloadFirstStoryImageHack) {
                return true;
            }
            return false;
        }
    }
}
