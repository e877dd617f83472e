/*
 * Resource scope that releases its assets once the game reaches the overworld, any all-vs-all
 * state or multiplayer, and keeps them in every other state.
 */
using Bellalin.Common.Models.Games;

namespace Bellalin.Unity.Assets {
    public class ChallengeUnlockedScope : ResourceScope {
        public ChallengeUnlockedScope() {}

        public override bool ShouldUnloadAsset(Game game) {
            // Reads CurrentState without a null check, so the game and its state must be set.
            switch(game.CurrentState.GameStateType) {
                case GameStateType.OVERWORLD:
                case GameStateType.ALL_VS_ALL_GAME:
                case GameStateType.ALL_VS_ALL_END:
                case GameStateType.ALL_VS_ALL_OVERWORLD:
                case GameStateType.MULTIPLAYER:
                    return true;
                default:
                    return false;
            }
        }
    }
}
