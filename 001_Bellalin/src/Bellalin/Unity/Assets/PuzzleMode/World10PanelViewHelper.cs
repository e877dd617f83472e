using Bellalin.Common.Models.PuzzleMode.Cutscenes;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    /// <summary>
    /// Resource names of the cutscene panels of world 10: the six panels of World10Cutscene1.
    /// </summary>
    public static class World10PanelViewHelper
    {
        /// <summary>
        /// Gets the resource name of a panel of this world, or null for a panel of another world
        /// </summary>
        public static string PanelIdToName(PanelId panelId)
        {
            switch (panelId)
            {
                case PanelId.World1011:
                    return "World1011";
                case PanelId.World1012:
                    return "World1012";
                case PanelId.World1013:
                    return "World1013";
                case PanelId.World1014:
                    return "World1014";
                case PanelId.World1015:
                    return "World1015";
                case PanelId.World1016:
                    return "World1016";
                default:
                    return null;
            }
        }
    }
}
