namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// The cutscenes of world 12
    /// </summary>
    public static class World12CutscenesHelper
    {
        /// <summary>
        /// Gets the scene played after a world 12 level is cleared, or null while it has nothing to show
        /// </summary>
        public static Cutscene SceneForLevel(CutsceneId cutsceneId)
        {
            return CutsceneLibrary.Create(cutsceneId, false);
        }
    }
}
