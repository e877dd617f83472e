/*
 * Resource scope for story assets tied to a world background. The constructor records the
 * overworld background and its paired game background. ShouldUnloadAsset keeps the assets while
 * the current background is either of those or VIDEO, and releases them otherwise. Active
 * transitions always block unloading, and low-end devices unload at level completion whatever the
 * background.
 */
using System;
using Bellalin.Common.Models.Games;

namespace Bellalin.Unity.Assets {
    public class StoryResourceScope : ResourceScope {
        private BackgroundType currentOverworld;
        /// <summary>
        /// Partner of the overworld background: odd worlds pair with the next even world, even
        /// worlds with the previous odd one.
        /// </summary>
        private BackgroundType currentGame;

        public StoryResourceScope(BackgroundType currentOverworld) {
            this.currentOverworld = currentOverworld;
            // Throws ArgumentException for a non-world background, so construction fails on such
            // input.
            currentGame = ToCorrespondingBackground(currentOverworld);
        }

        public override bool ShouldUnloadAsset(Game game) {
            // Transitions in progress take precedence over every other rule.
            if(game.ActiveTransitionCount > 0) {
                return false;
            }
            // Low-end devices release story assets as soon as the level completes.
            if(ResourceLoader.IsLowEndDevice && game.CurrentState.GameStateType == GameStateType.LEVEL_COMPLETE) {
                return true;
            }
            // Example: created with WORLD_3, the assets stay for WORLD_3, WORLD_4 and VIDEO and
            // unload on WORLD_5.
            return game.CurrentBackground != currentOverworld && game.CurrentBackground != currentGame
                && game.CurrentBackground != BackgroundType.VIDEO;
        }

        /// <summary>
        /// WORLD_2 gives WORLD_1 and WORLD_1 gives WORLD_2, so applying it twice returns the input.
        /// </summary>
        private BackgroundType ToCorrespondingBackground(BackgroundType currentWorld) {
            switch(currentWorld) {
                case BackgroundType.WORLD_2:            return BackgroundType.WORLD_1;
                case BackgroundType.WORLD_4:            return BackgroundType.WORLD_3;
                case BackgroundType.WORLD_6:            return BackgroundType.WORLD_5;
                case BackgroundType.WORLD_8:            return BackgroundType.WORLD_7;
                case BackgroundType.WORLD_10:           return BackgroundType.WORLD_9;
                case BackgroundType.WORLD_12:           return BackgroundType.WORLD_11;
                case BackgroundType.WORLD_14:           return BackgroundType.WORLD_13;
                case BackgroundType.WORLD_16:           return BackgroundType.WORLD_15;
                case BackgroundType.WORLD_18:           return BackgroundType.WORLD_17;
                case BackgroundType.WORLD_20:           return BackgroundType.WORLD_19;
                case BackgroundType.WORLD_22:           return BackgroundType.WORLD_21;
                case BackgroundType.WORLD_24:           return BackgroundType.WORLD_23;
                case BackgroundType.WORLD_1:            return BackgroundType.WORLD_2;
                case BackgroundType.WORLD_3:            return BackgroundType.WORLD_4;
                case BackgroundType.WORLD_5:            return BackgroundType.WORLD_6;
                case BackgroundType.WORLD_7:            return BackgroundType.WORLD_8;
                case BackgroundType.WORLD_9:            return BackgroundType.WORLD_10;
                case BackgroundType.WORLD_11:           return BackgroundType.WORLD_12;
                case BackgroundType.WORLD_13:           return BackgroundType.WORLD_14;
                case BackgroundType.WORLD_15:           return BackgroundType.WORLD_16;
                case BackgroundType.WORLD_17:           return BackgroundType.WORLD_18;
                case BackgroundType.WORLD_19:           return BackgroundType.WORLD_20;
                case BackgroundType.WORLD_21:           return BackgroundType.WORLD_22;
                case BackgroundType.WORLD_23:           return BackgroundType.WORLD_24;
                // Only the 24 WORLD values are mapped; any other background throws.
                default:                                throw new ArgumentException(
                        "Cannot convert BackgroundType to game background: " + currentWorld);
            }
        }
    }
}
