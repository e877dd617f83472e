using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// A story scene: panels shown one after another, before or after a level
    /// </summary>
    public class Cutscene
    {
        public Cutscene(CutsceneId id, Music music, bool playBeforeLevel, CutsceneIconPosition iconPosition, Panel[] panels)
        {
            Id = id;
            Music = music;
            PlayBeforeLevel = playBeforeLevel;
            IconPosition = iconPosition;
            Panels = panels;
        }

        public CutsceneId Id { get; private set; }

        public Music Music { get; private set; }

        /// <summary>
        /// Gets whether the scene plays before its level (otherwise after it is cleared)
        /// </summary>
        public bool PlayBeforeLevel { get; private set; }

        public CutsceneIconPosition IconPosition { get; private set; }

        public Panel[] Panels { get; private set; }
    }
}
