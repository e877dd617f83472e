/*
 * Base for cutscene definitions; each subclass builds its cutscene in Create.
 */
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    public abstract class CutsceneDefinition
    {
        protected CutsceneDefinition() { }

        public abstract Cutscene Create();
    }
}
