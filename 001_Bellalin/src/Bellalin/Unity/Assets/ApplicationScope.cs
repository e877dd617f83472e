/*
 * Resource scope whose assets are never unloaded: ShouldUnloadAsset returns false in every game
 * state.
 */
using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets {
    public class ApplicationScope : ResourceScope {
        public ApplicationScope() {}

        public override bool ShouldUnloadAsset(Game game) {
            return false;
        }
    }
}
