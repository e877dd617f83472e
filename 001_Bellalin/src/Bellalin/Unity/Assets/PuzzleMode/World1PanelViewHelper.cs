using Bellalin.Common.Models.PuzzleMode.Cutscenes;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// Resource names of the cutscene panels of world 1: the first panel, which every plain world's scenes open with.
    /// </summary>
    public static class World1PanelViewHelper
    {
        /// <summary>
        /// Gets the resource name of a panel of this world, or null for a panel of another world
        /// </summary>
        public static string PanelIdToName(PanelId panelId)
        {
            switch (panelId)
            {
                case PanelId.First:
                    return "First";
                default:
                    return null;
            }
        }
    }
}
