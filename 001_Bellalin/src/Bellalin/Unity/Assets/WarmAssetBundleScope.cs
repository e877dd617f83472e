/*
 * Resource scope that unloads its asset as soon as the Request it holds reports being done.
 */
using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets {
    public class WarmAssetBundleScope : ResourceScope {
        public WarmAssetBundleScope() {}

        public override bool ShouldUnloadAsset(Game game) {
            return Request.IsDone;
        }
    }
}
