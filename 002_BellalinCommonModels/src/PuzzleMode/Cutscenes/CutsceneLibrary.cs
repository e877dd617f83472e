namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// Builds the story cutscenes by id.  Only scenes with a definition class (their panels and
    /// lines) can be played; for the others there is nothing to show yet, and null is returned.
    /// </summary>
    public static class CutsceneLibrary
    {
        /// <summary>
        /// Builds a cutscene, or gives null when the scene has no panels yet
        /// </summary>
        public static Cutscene Create(CutsceneId cutsceneId, bool playBeforeLevel)
        {
            switch (cutsceneId)
            {
                case CutsceneId.World10Cutscene1:
                    return new World10Cutscene1Definition().Create();
                default:
                    return null;
            }
        }
    }
}
