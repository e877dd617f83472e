using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// Builds the story cutscenes by id.  Scenes with a definition class get its panels; the others
    /// are shown with their world's music and no panels until their pictures and lines are added.
    /// </summary>
    public static class CutsceneLibrary
    {
        /// <summary>
        /// Map music of each world, world 1 first
        /// </summary>
        private static readonly Music[] WorldMusic =
        {
            Music.NileQueenMap, Music.GoblinKingMap, Music.SeaQueenMap, Music.SausageKingMap, Music.QueenBeeMap, Music.JungleKingMap,
            Music.IceQueenMap, Music.LichKingMap, Music.HeartQueenMap, Music.HomecomingKingMap, Music.DancingQueenMap, Music.TheKingMap,
        };

        /// <summary>
        /// Builds a cutscene
        /// </summary>
        public static Cutscene Create(CutsceneId cutsceneId, bool playBeforeLevel)
        {
            if (cutsceneId == CutsceneId.World10Cutscene1)
                return new World10Cutscene1Definition().Create();

            return new Cutscene(cutsceneId, WorldMusic[WorldIndexOf(cutsceneId)], playBeforeLevel, CutsceneIconPosition.Right, new Panel[0]);
        }

        /// <summary>
        /// Gets the index of the world a cutscene belongs to, from its name (World07_... is 6)
        /// </summary>
        public static int WorldIndexOf(CutsceneId cutsceneId)
        {
            var name = cutsceneId.ToString();
            return int.Parse(name.Substring(5, 2)) - 1;
        }
    }
}
