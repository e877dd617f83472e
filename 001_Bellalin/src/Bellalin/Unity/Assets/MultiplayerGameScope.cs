/*
 * Resource scope that unloads its assets in all-vs-all and multiplayer states, and in the
 * overworld unless the selected level is of type AVA. Every other state keeps them loaded.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Games.States;
using UnityEngine;

namespace Bellalin.Unity.Assets {
    public class MultiplayerGameScope : ResourceScope {
        public MultiplayerGameScope() {}

        public override bool ShouldUnloadAsset(Game game) {
            switch(game.CurrentState.GameStateType) {
                case GameStateType.ALL_VS_ALL_GAME:
                case GameStateType.ALL_VS_ALL_END:
                case GameStateType.ALL_VS_ALL_OVERWORLD:
                case GameStateType.MULTIPLAYER:
                    return true;
                case GameStateType.OVERWORLD:
                    // The cast requires an OVERWORLD state to be an Overworld instance; any other
                    // type throws InvalidCastException.
                    Overworld overworld = (Overworld)game.CurrentState;
                    return overworld.SelectedLevel.LevelType != LevelType.AVA;
                default:
                    return false;
            }
        }
    }
}
