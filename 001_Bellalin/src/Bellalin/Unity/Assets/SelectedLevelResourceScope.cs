/*
 * Resource scope bound to the level selected in an overworld when the scope was created, unloading
 * once a different level is selected. It also unloads at level completion on low-end devices and
 * in the all-vs-all overworld. When story_2 assets are released it sets a static flag that
 * UnloadWhenDoneWithFirstPanel reads.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets {
    public class SelectedLevelResourceScope : ResourceScope {
        /// <summary>
        /// Shared across all instances and only ever set to true here.
        /// </summary>
        public static bool UnloadFirstStoryImageHack = false;

        private Overworld overworld;
        private int currentLevel;
        private string name;

        public SelectedLevelResourceScope(Overworld overworld, string name) {
            this.overworld = overworld;
            // Snapshot of the selection at construction, compared later against the live overworld
            // value.
            currentLevel = overworld.SelectedLevelId;
            this.name = name;
        }

        public override bool ShouldUnloadAsset(Game game) {
            // Nothing unloads during a transition; this check comes before all others.
            if(game.ActiveTransitionCount > 0) {
                return false;
            }
            if(ResourceLoader.IsLowEndDevice && game.CurrentState.GameStateType == GameStateType.LEVEL_COMPLETE) {
                if(name.StartsWith("story_2")) {
                    UnloadFirstStoryImageHack = true;
                }
                return true;
            }
            if(game.CurrentState.GameStateType == GameStateType.ALL_VS_ALL_OVERWORLD) {
                // The only asset kept in the all-vs-all overworld.
                if(name.Equals("story_1.1.1")) {
                    return false;
                }
                return true;
            }
            bool unload = currentLevel != overworld.SelectedLevelId;
            if(unload && name.StartsWith("story_2")) {
                UnloadFirstStoryImageHack = true;
            }
            return unload;
        }
    }
}
