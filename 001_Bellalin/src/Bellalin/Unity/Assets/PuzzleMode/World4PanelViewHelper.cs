using Bellalin.Common.Models.PuzzleMode.Cutscenes;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// Resource names of the cutscene panels of world 4; its scenes use only the shared first
    /// panel, which World1PanelViewHelper names.
    /// </summary>
    public static class World4PanelViewHelper
    {
        /// <summary>
        /// Gets the resource name of a panel of this world, or null for a panel of another world
        /// </summary>
        public static string PanelIdToName(PanelId panelId)
        {
            // This world's scenes have no panels of their own.
            return null;
        }
    }
}
